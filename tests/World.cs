// Test support: every test starts from a fresh engine world (the stand-in is one process-wide world), with its own
// PlayerPrefs file; Boot() loads the menu as the example does, Do() types a command into it, Log holds the game's log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World : IDisposable
{
    protected readonly List<string> Log = new List<string>();

    protected World()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "tests-prefs-" + Guid.NewGuid() + ".json"));
        Environment.SetEnvironmentVariable("WEB_HOST", null);
        Engine.Reset();
        // the game's registries and static state, which the objects' OnDestroy would empty (Engine.Reset runs none)
        Zombie.AllZombiesById.Clear(); ZombieAreaManager.AllZonesById.Clear();
        Wildlife.AllAnimalsById.Clear(); WildlifeManager.AllWildlifeManagersById.Clear();
        CraftTree.Definitions.Clear(); CraftTree.WorldResources.Clear(); UI_CraftableItem.Selected = null;
        foreach (var (type, name) in new[] { (typeof(UI_CraftableItem), "OnSelectionChange"), (typeof(CraftWorldResource), "ReceiveItems") })
            type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        UnityEngine.Random.InitState(7);   // the same world each run: spawn points, items, zombies' choices
        Application.logMessageReceived += Keep;
    }

    void Keep(string message, string trace, LogType type) => Log.Add(type == LogType.Log ? message : type + ": " + message);

    /// <summary>The example's start: its scenes registered and the menu loaded.</summary>
    protected static void Boot()
    {
        Scenes.Register();
        Engine.LoadScene("testmenu");
        Engine.Step();
    }

    /// <summary>A solo game from the menu, its world's items cleared (they slow the physics where they play no part).</summary>
    protected static void StartSoloWithoutItems()
    {
        Boot();
        Do("click btnMenuSolo");
        Do("click btnSolo");
        Do("wait 0.05");
        ClearWorldItems();
    }

    /// <summary>A multiplayer game joined from the menu's active games list: room "Dawn", its host player 1.</summary>
    protected static void JoinFromTheList()
    {
        Scenes.Room("Dawn", 1, "16", "0", "", "0", "US");
        Boot();
        foreach (var c in new[] { "wait 0.1", "click btnMenuMulti", "click btnMenuActiveGames", "click btnActiveGame(Clone)", "wait 0.5" }) Do(c);
    }

    protected static void ClearWorldItems()
    {
        foreach (var item in InvManager.instance.GetComponentsInChildren<ItemProps>()) UnityEngine.Object.Destroy(item.gameObject);
    }

    /// <summary>Saved prefs, as an earlier run would have left them.</summary>
    protected static void Prefs(params (string key, object value)[] prefs)
    {
        foreach (var (key, value) in prefs)
            if (value is int i) PlayerPrefs.SetInt(key, i);
            else if (value is float f) PlayerPrefs.SetFloat(key, f);
            else PlayerPrefs.SetString(key, (string)value);
    }

    /// <summary>One typed command, as the example reads it; returns what it printed.</summary>
    protected static List<string> Do(string command) => Program.Command(command).ToList();

    public virtual void Dispose()
    {
        Application.logMessageReceived -= Keep;
        File.Delete(PlayerPrefs.FilePath);
        Engine.Reset();
    }
}
