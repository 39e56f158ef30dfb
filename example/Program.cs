// The host's part: loads the plug-in as BepInEx would, on a GameObject, so that Unity's Awake runs; then
// crafts as the game would, at an ordinary station and at the Forge, running the hooks as the game's
// patched methods run them.
using System;
using ForgeOfEnchantment.Integration;
using PeltaLix.ForgeReforgedCompat;
using UnityEngine;
using Hooks = ReforgedPotential.ReforgedPotential.InventoryGuiPatch;

new GameObject().AddComponent<Plugin>();

var forge = new GameObject();
forge.AddComponent<ForgeStationMarker>();
foreach (var station in new[] { new GameObject().AddComponent<CraftingStation>(), forge.AddComponent<CraftingStation>() })
{
    Console.WriteLine(ForgeStation.IsForge(station) ? "At the Forge:" : "At an ordinary station:");
    var player = Player.m_localPlayer = new Player { m_currentStation = station };
    var item = new ItemDrop.ItemData { m_gridPos = new Vector2i(2, 1) };
    item.m_shared.m_name = "$item_sword_iron";
    item.m_customData["tier"] = "1";
    item.m_customData["enchant"] = "fire";
    player.GetInventory().m_inventory.Add(item);
    Hooks.SetupCraftingPrefix();
    Hooks.SetRecipePostfix();
    Console.WriteLine($"OnCraftPressed hook returned {Hooks.OnCraftPressedPrefix()}");
    Console.WriteLine($"DoCrafting hook returned {Hooks.DoCraftingPrefix(new InventoryGui { m_craftUpgradeItem = item }, player)}");
    var now = player.GetInventory().GetItemAt(2, 1);
    Console.WriteLine($"Slot (2,1) holds {(now == item ? "the same" : "a new")} item: {string.Join(", ", now.m_customData)}");
}
