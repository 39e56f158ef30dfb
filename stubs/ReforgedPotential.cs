// Stand-in for the Reforged Potential mod's Harmony hooks on the game's InventoryGui, which the plug-in
// patches by name: DoCrafting upgrades the item itself, keeping only the mod's own tier entry; the tier
// effect on the crafting screen is shown by a log line.
using BepInEx.Logging;

namespace ReforgedPotential
{
    public class ReforgedPotential
    {
        private const string TierKey = "tier";
        private static readonly ManualLogSource Log = new ManualLogSource("ReforgedPotential");

        public static class InventoryGuiPatch
        {
            public static bool DoCraftingPrefix(InventoryGui __instance, Player player)
            {
                var old = __instance.m_craftUpgradeItem;
                if (old == null) return true;
                old.m_customData.TryGetValue(TierKey, out var tier);
                int.TryParse(tier, out var level);
                var upgraded = new ItemDrop.ItemData { m_gridPos = old.m_gridPos, m_shared = old.m_shared };
                upgraded.m_customData[TierKey] = (level + 1).ToString();
                var items = player.GetInventory().m_inventory;
                items.Remove(old);
                items.Add(upgraded);
                return false;
            }

            public static bool OnCraftPressedPrefix() => false;

            public static void SetupCraftingPrefix() => Log.LogInfo("Tier effect applied to the crafting screen.");

            public static void SetRecipePostfix() => Log.LogInfo("Tier effect applied to the recipe.");
        }
    }
}
