using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace PeltaLix.ForgeReforgedCompat
{
    /// <summary>
    /// Makes Reforged Potential and Forge of Enchantment work together by patching Reforged Potential's
    /// own Harmony hooks:
    /// 1) at a Forge station Reforged Potential's DoCrafting, OnCraftPressed, SetupCrafting and SetRecipe
    ///    hooks are skipped, so its tier effect is not applied on top of the Forge's.
    /// 2) elsewhere, before Reforged Potential's DoCrafting runs we note the upgrade item's m_customData,
    ///    and after it runs we copy missing entries onto the item in the same slot.
    /// Which station is the Forge is asked of Forge of Enchantment itself (ForgeStation.IsForge).
    /// </summary>
    [BepInPlugin(Guid, Name, Version)]
    [BepInDependency("akuichi.ReforgedPotential", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInDependency("M2Valheim.ForgeOfEnchantment", BepInDependency.DependencyFlags.SoftDependency)]
    public class Plugin : BaseUnityPlugin
    {
        public const string Guid = "PeltaLix.ForgeReforgedCompat";
        public const string Name = "ForgeReforgedCompat";
        public const string Version = "1.1.0";

        private const string RpHooks = "ReforgedPotential.ReforgedPotential+InventoryGuiPatch";
        private const string FoeStation = "ForgeOfEnchantment.Integration.ForgeStation";

        private static ManualLogSource _log;
        private static Func<CraftingStation, bool> _isForge;
        private static FieldInfo _craftUpgradeItem;
        private static bool _warnedForge;
        private static bool _warnedCarry;

        private sealed class Carry
        {
            public ItemDrop.ItemData Source;
            public Dictionary<string, string> Data;
            public Vector2i Pos;
            public string Name;
        }

        private void Awake()
        {
            _log = Logger;
            var rp = AccessTools.TypeByName(RpHooks);
            if (rp == null)
            {
                _log.LogInfo("Reforged Potential is not installed - nothing to patch.");
                return;
            }
            // If this field is missing, the guard reads null and never notes data, but the Forge
            // skip still works.
            _craftUpgradeItem = AccessTools.Field(typeof(InventoryGui), "m_craftUpgradeItem");
            if (_craftUpgradeItem == null)
                _log.LogWarning("InventoryGui.m_craftUpgradeItem not found; item data will not be carried over.");

            var foeStation = AccessTools.TypeByName(FoeStation);
            if (foeStation != null)
            {
                var isForge = AccessTools.Method(foeStation, "IsForge", new Type[] { typeof(CraftingStation) });
                if (isForge != null) _isForge = (Func<CraftingStation, bool>)Delegate.CreateDelegate(typeof(Func<CraftingStation, bool>), isForge);
                else
                {
                    _log.LogWarning("ForgeStation.IsForge not found; falling back to a marker-component name check.");
                    _isForge = station =>
                    {
                        // Components can be null when their script is missing, hence the null
                        // check before GetType.
                        foreach (var comp in station.GetComponents<Component>())
                            if (comp != null && comp.GetType().Name == "ForgeStationMarker") return true;
                        return false;
                    };
                }
            }
            else _log.LogInfo("Forge of Enchantment is not installed - forge skip disabled, item-data fix still active.");

            var harmony = new Harmony(Guid);
            // Priority.First makes these skip prefixes run before other prefixes on the same hook,
            // so at the Forge nothing else on that hook runs first.
            var skipValueHook = new HarmonyMethod(typeof(Plugin), nameof(SkipWhenForge_Bool)) { priority = Priority.First };
            var skipVoidHook = new HarmonyMethod(typeof(Plugin), nameof(SkipWhenForge_Void)) { priority = Priority.First };
            var craftGuard = new HarmonyMethod(typeof(Plugin), nameof(DoCrafting_Guard)) { priority = Priority.First };
            // Priority.Last runs this postfix after any other postfix on Reforged Potential's
            // DoCrafting hook, so the copy lands on the item in its final state.
            var carry = new HarmonyMethod(typeof(Plugin), nameof(DoCrafting_Carry)) { priority = Priority.Last };

            int patched = 0;
            patched += PatchHook(harmony, rp, "DoCraftingPrefix", craftGuard, carry);
            patched += PatchHook(harmony, rp, "OnCraftPressedPrefix", skipValueHook, null);
            patched += PatchHook(harmony, rp, "SetupCraftingPrefix", skipVoidHook, null);
            patched += PatchHook(harmony, rp, "SetRecipePostfix", skipVoidHook, null);
            _log.LogInfo($"{patched}/4 Reforged Potential hooks patched.");
        }

        private static int PatchHook(Harmony harmony, Type type, string method,
                                     HarmonyMethod prefix, HarmonyMethod postfix)
        {
            // A missing hook means that Reforged Potential version renamed or removed it; the
            // other hooks are still patched.
            var original = AccessTools.Method(type, method);
            if (original == null)
            {
                _log.LogWarning($"Reforged Potential hook '{method}' not found - its version may have changed.");
                return 0;
            }
            harmony.Patch(original, prefix: prefix, postfix: postfix);
            return 1;
        }

        // At the Forge the Reforged Potential hook is skipped and reports true, so the game's own
        // method goes on.
        private static bool SkipWhenForge_Bool(ref bool __result)
        {
            if (!OnForgeStation()) return true;
            // A Harmony prefix that returns true lets the original run; the hook's result is set
            // to true for the same reason, so the game's method still runs.
            __result = true;
            return false;
        }

        /// <summary>
        /// Void hooks have no result to set; returning false just skips them at the Forge.
        /// </summary>
        private static bool SkipWhenForge_Void() => !OnForgeStation();

        // At the Forge Reforged Potential's DoCrafting hook is skipped; elsewhere the upgrade item's
        // custom data is noted before that hook runs.
        private static bool DoCrafting_Guard(ref bool __result, InventoryGui __0, out Carry __state)
        {
            __state = null;
            // Returning false skips Reforged Potential's prefix, and a result of true lets the
            // game's own DoCrafting run; __state stays null so the postfix does nothing.
            if (OnForgeStation()) { __result = true; return false; }
            try
            {
                var current = _craftUpgradeItem?.GetValue(__0) as ItemDrop.ItemData;
                // An item without custom data leaves __state null, so nothing is carried.
                if (current?.m_customData != null && current.m_customData.Count > 0)
                    __state = new Carry
                    {
                        Source = current,
                        Data = new Dictionary<string, string>(current.m_customData),
                        Pos = current.m_gridPos,
                        Name = current.m_shared?.m_name
                    };
            }
            catch (Exception e) { WarnCarry(e); }
            return true;
        }

        private static void DoCrafting_Carry(Carry __state, Player __1)
        {
            if (__state == null || __1 == null) return;
            try
            {
                var inv = __1.GetInventory();
                if (inv == null) return;
                var result = inv.GetItemAt(__state.Pos.x, __state.Pos.y);
                // Only a new item of the same kind in the upgraded item's slot gets the data; keys it
                // already has are kept.
                if (result == null || result == __state.Source || result.m_shared?.m_name != __state.Name) return;
                if (result.m_customData == null) result.m_customData = new Dictionary<string, string>();
                foreach (var kvp in __state.Data)
                    if (!result.m_customData.ContainsKey(kvp.Key)) result.m_customData[kvp.Key] = kvp.Value;
            }
            catch (Exception e) { WarnCarry(e); }
        }

        private static bool OnForgeStation()
        {
            // Without Forge of Enchantment no station counts as the Forge, so only the item-data
            // carry is active.
            if (_isForge == null) return false;
            try
            {
                var player = Player.m_localPlayer;
                if (player == null) return false;
                var station = player.GetCurrentCraftingStation();
                if (station == null) return false;
                return _isForge(station);
            }
            catch (Exception e)
            {
                // The warning is logged once per session; a failing check counts as "not the
                // Forge" and does not stop crafting.
                if (!_warnedForge)
                {
                    _warnedForge = true;
                    _log.LogWarning("Forge check failed, leaving Reforged Potential active: " + e.Message);
                }
                return false;
            }
        }

        private static void WarnCarry(Exception e)
        {
            // Only the first failure is logged, so a repeating error does not flood the log.
            if (_warnedCarry) return;
            _warnedCarry = true;
            _log.LogWarning("Carrying item data across an upgrade failed: " + e.Message);
        }
    }
}
