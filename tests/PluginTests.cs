using System;
using System.Collections.Generic;
using System.IO;
using ForgeOfEnchantment.Integration;
using PeltaLix.ForgeReforgedCompat;
using UnityEngine;
using Xunit;
using Hooks = ReforgedPotential.ReforgedPotential.InventoryGuiPatch;

public class PluginTests
{
    // The plug-in is loaded once, as BepInEx loads it; its Harmony patches last for the process.
    private static readonly string StartLog;

    static PluginTests() => StartLog = Output(() => new GameObject().AddComponent<Plugin>());

    private static string Output(Action action)
    {
        var console = Console.Out;
        var text = new StringWriter();
        Console.SetOut(text);
        try { action(); }
        finally { Console.SetOut(console); }
        return text.ToString();
    }

    // Upgrades an item holding the given data as the game's patched DoCrafting does, with the local player
    // at the station; returns the DoCrafting hook's result, the old item and the item now in its slot.
    private static (bool, ItemDrop.ItemData, ItemDrop.ItemData) Upgrade(CraftingStation station, Dictionary<string, string> data)
    {
        var player = Player.m_localPlayer = new Player { m_currentStation = station };
        var item = new ItemDrop.ItemData { m_gridPos = new Vector2i(1, 0), m_customData = data };
        item.m_shared.m_name = "$item_axe";
        player.GetInventory().m_inventory.Add(item);
        var result = Hooks.DoCraftingPrefix(new InventoryGui { m_craftUpgradeItem = item }, player);
        return (result, item, player.GetInventory().GetItemAt(1, 0));
    }

    // Runs the two void hooks, whose tier effect shows only in the log, and returns what they logged.
    private static string ScreenHooks() => Output(() => { Hooks.SetupCraftingPrefix(); Hooks.SetRecipePostfix(); });

    [Fact]
    public void Start_RunsAwakeAndPatchesTheFourHooks()
    {
        Assert.Contains("[Info:ForgeReforgedCompat] 4/4 Reforged Potential hooks patched.", StartLog);
    }

    [Fact]
    public void Carry_CopiesMissingKeysOntoTheNewItemAndKeepsItsOwn()
    {
        var station = new GameObject().AddComponent<CraftingStation>();
        var (result, _, now) = Upgrade(station, new Dictionary<string, string> { ["tier"] = "2", ["enchant"] = "fire" });
        Assert.False(result);
        Assert.Equal(new Dictionary<string, string> { ["tier"] = "3", ["enchant"] = "fire" }, now.m_customData);
    }

    [Fact]
    public void ForgeSkip_AtTheForgeAllFourHooksAreSkipped()
    {
        var forge = new GameObject();
        forge.AddComponent<ForgeStationMarker>();
        var (result, old, now) = Upgrade(forge.AddComponent<CraftingStation>(), new Dictionary<string, string> { ["tier"] = "2" });
        Assert.True(result);
        Assert.Same(old, now);
        Assert.Equal("2", now.m_customData["tier"]);
        Assert.True(Hooks.OnCraftPressedPrefix());
        Assert.Equal("", ScreenHooks());
    }

    [Fact]
    public void AtNoStation_TheHooksRun_AndAnItemWithoutCustomDataGetsOnlyTheTier()
    {
        var (result, _, now) = Upgrade(null, new Dictionary<string, string>());
        Assert.False(result);
        Assert.Equal(new Dictionary<string, string> { ["tier"] = "1" }, now.m_customData);
        Assert.False(Hooks.OnCraftPressedPrefix());
        Assert.Equal(2, ScreenHooks().Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
    }

    [Fact]
    public void ForgeSkip_AFailingForgeCheckWarnsOnceAndLeavesTheHooksActive()
    {
        // A station on no GameObject makes IsForge throw.
        Player.m_localPlayer = new Player { m_currentStation = new CraftingStation() };
        var log = Output(() => { Assert.False(Hooks.OnCraftPressedPrefix()); Assert.False(Hooks.OnCraftPressedPrefix()); });
        Assert.StartsWith("[Warning:ForgeReforgedCompat] Forge check failed, leaving Reforged Potential active: ", log);
        Assert.Single(log.Split('\n', StringSplitOptions.RemoveEmptyEntries));
    }
}
