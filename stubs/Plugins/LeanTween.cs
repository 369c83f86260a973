// Stand-in for the LeanTween tweening library: tweens run in the frame loop on scaled time, going from the value at
// their start to the end value, which they reach at their time, then call onComplete; a time of 0 applies at once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType { linear, easeOutQuad, easeInOutQuad }

public class LTDescr
{
    internal GameObject target;
    internal float time, passed;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Func<Action<float>> begin;   // reads the start values, gives the setter for an eased ratio
    Action<float> apply;
    Action onComplete;
    internal bool done;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    /// <summary>On a tween already finished (time 0) the callback runs at once.</summary>
    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        if (done) onComplete?.Invoke();
        return this;
    }

    internal void Advance(float dt)
    {
        apply ??= begin();
        passed += dt;
        float ratio = passed >= time - 1e-5f ? 1f : passed / time;
        apply(Ease(ratio));
        if (ratio < 1f) return;
        done = true;
        LeanTween.tweens.Remove(this);
        onComplete?.Invoke();
    }

    float Ease(float t) => ease switch
    {
        LeanTweenType.easeOutQuad => 1f - (1f - t) * (1f - t),
        LeanTweenType.easeInOutQuad => t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t),
        _ => t,
    };
}

public static class LeanTween
{
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        Engine.FrameSystems += Update;
        Engine.Resetting += () => tweens.Clear();
    }

    static void Update()
    {
        foreach (var t in tweens.ToList())
        {
            if (!tweens.Contains(t)) continue;   // cancelled by an earlier onComplete
            if (t.target == null) { tweens.Remove(t); continue; }
            try { t.Advance(Time.deltaTime); }
            catch (Exception e) { tweens.Remove(t); Debug.LogException(e); }
        }
    }

    static LTDescr Add(GameObject go, float time, Func<Action<float>> begin)
    {
        var d = new LTDescr { target = go, time = time, begin = begin };
        if (time <= 0f) d.Advance(0f);
        else tweens.Add(d);
        return d;
    }

    // What a colour or alpha tween acts on: a CanvasGroup on the object governs it all; otherwise, on the object and
    // its children, each one's renderer material (a TextMesh's too: it has a MeshRenderer), else its UI graphic.
    static List<(Func<Color> get, Action<Color> set)> ColorTargets(GameObject go)
    {
        var list = new List<(Func<Color>, Action<Color>)>();
        var group = go.GetComponent<CanvasGroup>();
        if (group != null)
        {
            list.Add((() => new Color(1f, 1f, 1f, group.alpha), c => group.alpha = c.a));
            return list;
        }
        foreach (var t in go.GetComponentsInChildren<Transform>(true))
        {
            var r = t.GetComponent<Renderer>();
            var g = t.GetComponent<Graphic>();
            if (r != null) list.Add((() => r.material.color, c => r.material.color = c));
            else if (g != null) list.Add((() => g.color, c => g.color = c));
        }
        return list;
    }

    public static LTDescr alpha(GameObject gameObject, float to, float time) => Add(gameObject, time, () =>
    {
        var targets = ColorTargets(gameObject).Select(t => (t.get, t.set, from: t.get().a)).ToList();
        return k => { foreach (var t in targets) { var c = t.get(); c.a = t.from + (to - t.from) * k; t.set(c); } };
    });

    public static LTDescr color(GameObject gameObject, Color to, float time) => Add(gameObject, time, () =>
    {
        var targets = ColorTargets(gameObject).Select(t => (t.set, from: t.get())).ToList();
        return k => { foreach (var t in targets) t.set(t.from + (to - t.from) * k); };
    });

    public static LTDescr moveY(GameObject gameObject, float to, float time) => Add(gameObject, time, () =>
    {
        var tr = gameObject.transform;
        float from = tr.position.y;
        return k => { var p = tr.position; p.y = from + (to - from) * k; tr.position = p; };
    });

    public static LTDescr rotateY(GameObject gameObject, float to, float time) => Add(gameObject, time, () =>
    {
        var tr = gameObject.transform;
        var start = tr.eulerAngles;
        return k => tr.eulerAngles = new Vector3(start.x, start.y + (to - start.y) * k, start.z);
    });

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) => Add(gameObject, time, () =>
    {
        var tr = gameObject.transform;
        var from = tr.localScale;
        return k => tr.localScale = from + (to - from) * k;
    });

    /// <summary>Stops the object's tweens where they are; no onComplete.</summary>
    public static void cancel(GameObject gameObject) => tweens.RemoveAll(t => t.target == gameObject);

    public static bool isTweening(GameObject gameObject) => tweens.Any(t => t.target == gameObject);
}
