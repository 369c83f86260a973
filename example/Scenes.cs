// The scenes and prefabs Unity would load, built in code: the layer table, the scenes by name ("testmenu" in
// MenuScene.cs, the game level "main" in LevelScene.cs), the Resources prefabs and game data (Prefabs.cs, GameData.cs),
// and the small builders they share. Only what the jobs need; art is left blank.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    // The layer table: the numbers the code uses (3 and 4 water, 8 inventory, 10 car ground, 24 a player's car trigger, 26 and 27 for punches).
    static readonly string[] layers = {
        "Default", "TransparentFX", "Ignore Raycast", "water", "Water", "UI", "", "",
        "inventory", "inventoryhidden", "carground", "inventoryhand", "hud", "player", "playerhead", "terrain",
        "staticobjects", "Obstacles", "zombie", "zombieRD", "vehicledriver", "vehiclepassenger", "Map Zones", "car",
        "playercarcollider", "", "handtriggers", "animal", "", "", "", "" };

    public static void Register()
    {
        for (int i = 0; i < layers.Length; i++) LayerMask.SetLayerName(i, layers[i]);
        Engine.RegisterScene("testmenu", BuildMenu);
        Engine.RegisterScene("main", BuildLevel);
        RegisterPrefabs();
    }

    // ---- builders ----
    public static GameObject Make(string name, Transform parent = null, string layer = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (layer != null) go.layer = LayerMask.NameToLayer(layer);
        else if (parent != null) go.layer = parent.gameObject.layer;
        return go;
    }

    public static T Make<T>(string name, Transform parent = null, string layer = null) where T : Component =>
        Make(name, parent, layer).AddComponent<T>();

    public static Text Label(string name, Transform parent, string text = "")
    {
        var t = Make<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>A button whose click calls target's method with the given argument, as the inspector wires one.</summary>
    public static Button Button(string name, Transform parent, UnityEngine.Object target, string method, object argument = null)
    {
        var b = Make<Button>(name, parent);
        b.gameObject.AddComponent<Image>();
        if (target != null)
        {
            if (argument != null) b.onClick.AddPersistentListener(target, method, argument);
            else b.onClick.AddPersistentListener(target, method);
        }
        return b;
    }

    public static Toggle Toggle(string name, Transform parent, bool isOn = false, ToggleGroup group = null)
    {
        var t = Make<Toggle>(name, parent);
        t.isOn = isOn;
        if (group != null) t.group = group;
        return t;
    }

    public static InputField Field(string name, Transform parent, string text = "")
    {
        var f = Make<InputField>(name, parent);
        f.textComponent = Label("Text", f.transform);
        f.text = text;
        return f;
    }

    public static Slider Bar(string name, Transform parent, float max = 1f, float value = 1f)
    {
        var s = Make<Slider>(name, parent);
        s.maxValue = max;
        s.value = value;
        return s;
    }

    public static EventSystem Events() => Make<EventSystem>("EventSystem");
}
