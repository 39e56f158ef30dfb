using System;
using System.IO;
using PeltaLix.ForgeReforgedCompat;
using UnityEngine;
using Xunit;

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

    [Fact]
    public void Start_RunsAwakeAndLogsWhatItFound()
    {
        Assert.Contains("[Info:ForgeReforgedCompat] Reforged Potential is not installed - nothing to patch.", StartLog);
    }
}
