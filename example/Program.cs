// The start: plays the engine's part. It builds the scenes and prefabs in code (Scenes.cs), loads "testmenu", runs the
// frame loop and reads commands from standard input, one a line (README.md lists them); the game's log is printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        Scenes.Servers();
        Engine.LoadScene("testmenu");
        Engine.Step();
        string line;
        while (!Application.isQuitting && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            foreach (var output in Command(line)) Console.WriteLine(output);
        }
    }

    /// <summary>Runs one typed command; returns what it prints (the game's own log goes to the console as it runs).</summary>
    public static IEnumerable<string> Command(string line)
    {
        var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return new string[0];
        string Arg(int i) => words.Length > i ? words[i] : "";
        float Number(int i) => float.Parse(Arg(i), CultureInfo.InvariantCulture);
        GameObject target = null;
        if (new[] { "click", "press", "type", "tap" }.Contains(words[0]) || (words[0] == "look" && words.Length > 1))
        {
            target = Find(Arg(1));
            if (target == null) return new[] { "no active object named " + Arg(1) };
        }
        switch (words[0])
        {
            case "click":
                if (!UIInput.Click(target)) return new[] { Arg(1) + " does not take a click" };
                break;
            case "press":
                UIInput.Press(target, Arg(2) != "up");
                break;
            case "type":
                if (target.GetComponent<Slider>() is Slider slider) slider.value = Number(2);
                else UIInput.Type(target, Arg(2));
                break;
            case "tap":
                Tap(target);
                break;
            case "key":
                if (Enum.TryParse<KeyCode>(Arg(1), true, out var key)) Input.SetKey(key, Arg(2) != "up");
                else Input.SetKey(Arg(1), Arg(2) != "up");
                break;
            case "axis":
                Input.SetAxis(Arg(1), Number(2));
                break;
            case "wait":
                Engine.Run(Number(1));
                return new string[0];
            case "look":
                return Look(target);
            default:
                return new[] { "unknown command: " + words[0] + " (click, press, type, tap, key, axis, wait, look, quit)" };
        }
        Engine.Step();
        return new string[0];
    }

    /// <summary>The first active object with that name, or that path ("a/b"); "NAME#N" the N-th of them, as `look` lists them.</summary>
    public static GameObject Find(string name)
    {
        int hash = name.LastIndexOf('#');
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out var n))
            return Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject)
                .Where(g => g.name == name.Substring(0, hash)).ElementAtOrDefault(n - 1);
        return GameObject.Find(name) ?? Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Transform>())
            .Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
    }

    /// <summary>A tap on a world object: mouse (or touch, on a phone) at its screen point for a frame, and its pointer click.</summary>
    static void Tap(GameObject target)
    {
        // a HUD object is seen through the camera on the HUD layer, the world through the main camera
        var cam = LayerMask.LayerToName(target.layer) == "hud"
            ? UnityEngine.Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.layer == target.layer) : Camera.main;
        var point = cam != null ? cam.WorldToScreenPoint(target.transform.position) : Vector3.zero;
        Input.mousePosition = point;
        bool phone = Application.isMobilePlatform;
        if (phone) Input.SetTouches(new Touch { fingerId = 1, position = point, phase = TouchPhase.Began, tapCount = 1 });
        else Input.SetMouseButton(0, true);
        Engine.Step();
        if (phone) Input.SetTouches(new Touch { fingerId = 1, position = point, phase = TouchPhase.Ended, tapCount = 1 });
        else Input.SetMouseButton(0, false);
        Engine.Step();
        if (phone) Input.SetTouches();
        UIInput.Click(target);
    }

    /// <summary>What the screen shows: each active button, toggle, input field, text, text mesh, slider and image with a
    /// picture, the world items within a tap's reach and the creatures in view; then the labels drawn and the sky's time.</summary>
    public static IEnumerable<string> Look(GameObject only = null)
    {
        var roots = only != null ? new[] { only } : Engine.Roots;
        var cam = Camera.main;
        bool OnScreen(GameObject g, float reach) => cam != null && cam.WorldToScreenPoint(g.transform.position) is var p
            && p.z > 0 && p.z < reach && p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
        string Degrees(float a, string plus, string minus) => Mathf.Abs(a).ToString("0", CultureInfo.InvariantCulture) + " " + (a < 0 ? minus : plus);
        foreach (var t in roots.SelectMany(r => r.GetComponentsInChildren<Transform>()))
        {
            var go = t.gameObject;
            if (go.hideFlags == HideFlags.HideInHierarchy) continue;
            if (go.GetComponent<Button>() is Button b) yield return "button " + go.name + (b.interactable ? "" : " (off)");
            if (go.GetComponent<Toggle>() is Toggle tg) yield return "toggle " + go.name + ": " + (tg.isOn ? "on" : "off");
            if (go.GetComponent<InputField>() is InputField f) yield return "input " + go.name + ": " + f.text;
            if (go.GetComponent<Slider>() is Slider s) yield return "slider " + go.name + ": " + s.value.ToString("0.##", CultureInfo.InvariantCulture);
            if (go.GetComponent<Text>() is Text x && x.text != "") yield return "text " + go.name + ": " + x.text;
            if (go.GetComponent<TextMesh>() is TextMesh m && m.text != "") yield return "text " + go.name + ": " + m.text;
            if (go.GetComponent<Image>() is Image im && im.enabled && im.sprite != null) yield return "image " + go.name + ": " + im.sprite.name;
            // a world item on the screen within a tap's reach (20), by the name `tap` takes
            if (go.layer == LayerMask.NameToLayer("inventory") && OnScreen(go, 20f)) yield return "item " + go.name;
            // a creature on the screen: how far, how many degrees its middle is off the view's centre, what it plays
            if ((go.GetComponent<Zombie>() != null || go.GetComponent<Wildlife>() != null) && OnScreen(go, float.MaxValue))
            {
                var seen = cam.transform.InverseTransformPoint(go.GetComponent<Collider>().bounds.center);
                yield return "creature " + go.name + ": " + seen.magnitude.ToString("0", CultureInfo.InvariantCulture) + " away, "
                    + Degrees(Mathf.Atan2(seen.x, seen.z) * Mathf.Rad2Deg, "right", "left") + ", " + Degrees(Mathf.Atan2(seen.y, seen.z) * Mathf.Rad2Deg, "up", "down") + " (" + go.GetComponent<Animator>().CurrentStateName + ")";
            }
        }
        if (only != null) yield break;
        // the labels the scripts' OnGUI drew in the latest frame (the hint's controls), and the sky's time of day
        foreach (var label in GUI.labels.Where(l => l != "")) yield return "label " + label.Trim().Replace("\n", " / ");
        foreach (var sky in UnityEngine.Object.FindObjectsOfType<uSkyManager>()) yield return "sky " + sky.Timeline.ToString("0.00", CultureInfo.InvariantCulture);
    }
}
