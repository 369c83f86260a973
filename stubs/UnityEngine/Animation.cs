// Stand-in for Unity's animation: AnimationClip, legacy Animation/AnimationState, Animator and StateMachineBehaviour.
// Nothing is posed: states only keep time, weight and enabled, as the scripts read them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    /// <summary>An animation asset. A blank clip (missing art) lasts 1 s; the host may give another length.</summary>
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }

    // ---------------- legacy Animation ----------------

    public class AnimationState
    {
        internal float fadeTarget = 1f, fadeSpeed;
        internal readonly List<Transform> mixingTransforms = new List<Transform>();

        public AnimationClip clip { get; internal set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 1f;
        public void AddMixingTransform(Transform mix, bool recursive = true) => mixingTransforms.Add(mix);

        internal void Stop() { enabled = false; weight = 0f; time = 0f; fadeSpeed = 0f; }
        internal void FadeTo(float target, float fadeLength)
        {
            fadeTarget = target;
            if (fadeLength <= 0f) { weight = target; fadeSpeed = 0f; }
            else fadeSpeed = Mathf.Abs(target - weight) / fadeLength;
            if (target <= 0f && fadeLength <= 0f) Stop();
        }
    }

    /// <summary>Legacy Animation: states by clip name. A state asked for by a name it lacks is made on the spot with a
    /// blank 1 s clip (the Animation had every clip in the game). Enabled states advance each frame; a Once (or Default)
    /// state turns itself off at its end, Loop wraps, ClampForever holds its last frame.</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name] => State(name);

        /// <summary>Host side (as the inspector's clip list): adds a clip as a state of the given name.</summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            var s = State(newName);
            s.clip = clip;
        }

        AnimationState State(string name)
        {
            if (name == null) return null;
            if (!states.TryGetValue(name, out var s))
                states[name] = s = new AnimationState { clip = new AnimationClip { name = name } };
            return s;
        }

        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            var s = State(animation);
            foreach (var other in states.Values)
                if (other != s && (mode == PlayMode.StopAll || other.layer == s.layer)) other.Stop();
            s.enabled = true;
            s.weight = 1f;
            s.fadeSpeed = 0f;
            return true;
        }

        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
        {
            var s = State(animation);
            foreach (var other in states.Values)
                if (other != s && other.enabled && (mode == PlayMode.StopAll || other.layer == s.layer)) other.FadeTo(0f, fadeLength);
            s.enabled = true;
            s.FadeTo(1f, fadeLength);
        }

        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            var s = State(animation);
            s.enabled = true;
            s.FadeTo(targetWeight, fadeLength);
        }

        public void Stop() { foreach (var s in states.Values) s.Stop(); }
        public void Stop(string name) { if (name != null && states.TryGetValue(name, out var s)) s.Stop(); }
        public bool IsPlaying(string name) => name != null && states.TryGetValue(name, out var s) && s.enabled;

        protected internal override void EngineUpdate()
        {
            float dt = Time.deltaTime;
            foreach (var s in states.Values.ToList())
            {
                if (!s.enabled) continue;
                if (s.fadeSpeed > 0f)
                {
                    s.weight = Mathf.MoveTowards(s.weight, s.fadeTarget, s.fadeSpeed * dt);
                    if (s.weight == s.fadeTarget) s.fadeSpeed = 0f;
                    if (s.weight <= 0f && s.fadeTarget <= 0f) { s.Stop(); continue; }
                }
                s.time += dt * s.speed;
                float len = s.length;
                switch (s.wrapMode)
                {
                    case WrapMode.Loop: if (len > 0f && s.time >= len) s.time %= len; break;
                    case WrapMode.PingPong: break;
                    case WrapMode.ClampForever: if (s.time > len) s.time = len; break;
                    default: if (s.time >= len) s.Stop(); break;
                }
            }
        }
    }

    // ---------------- Animator (Mecanim) ----------------

    public struct AnimatorStateInfo
    {
        internal string shortName;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => shortName != null && (name == shortName || name == "Base Layer." + shortName);
    }

    /// <summary>Base of the scripts a state carries; each Animator gets its own copies of its states' behaviours.</summary>
    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>Animator: one layer of states the host declares (AddState, AddTransition; the first state is the default,
    /// entered on the first frame after the object becomes active). Play/CrossFade take effect at the next animator
    /// update (after the scripts' Update, as in Unity); during a cross-fade the current state is still the source and
    /// IsInTransition is true; CrossFade's duration is a fraction of the source's length. A state named but never declared
    /// is made on the spot (1 s). Scripts on the object get OnAnimatorMove each frame after the states' callbacks.</summary>
    public class Animator : Behaviour
    {
        class State { public string name; public float length = 1f; public StateMachineBehaviour[] behaviours = new StateMachineBehaviour[0]; }
        class Transition { public string from, to; public Func<Animator, bool> when; public float duration; }

        readonly List<State> states = new List<State>();
        readonly List<Transition> transitions = new List<Transition>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        Dictionary<State, StateMachineBehaviour[]> live;
        int liveFor;

        State current, next, requested;
        float currentTime, nextTime, fadeTime, fadeLength, requestDuration, requestTime;
        bool requestFade, requestHasTime;

        public float speed { get; } = 1f;

        // ---- host side ----
        /// <summary>Declares a state of the base layer; the first declared is the default state.</summary>
        public void AddState(string name, float length = 1f, params StateMachineBehaviour[] behaviours)
        {
            var s = Find(name, false) ?? Add(name);
            s.length = length;
            s.behaviours = behaviours ?? new StateMachineBehaviour[0];
        }

        /// <summary>Declares a transition from a state (null: any state) to another, taken when `when` holds (null: once
        /// `from` has played through, its exit time), lasting `duration` seconds.</summary>
        public void AddTransition(string from, string to, Func<Animator, bool> when = null, float duration = 0f) =>
            transitions.Add(new Transition { from = from, to = to, when = when, duration = duration });

        /// <summary>The state playing now (what the screen shows), null before the first update.</summary>
        public string CurrentStateName => current?.name;

        State Add(string name) { var s = new State { name = name }; states.Add(s); return s; }
        State Find(string name, bool make) => states.FirstOrDefault(s => s.name == name || "Base Layer." + s.name == name) ?? (make && name != null ? Add(name) : null);

        // ---- parameters ----
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;

        // ---- states ----
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Request(stateName, true, transitionDuration, normalizedTime);

        void Request(string stateName, bool fade, float duration, float normalizedTime)
        {
            requested = Find(stateName, true);
            requestFade = fade;
            requestDuration = duration;
            requestHasTime = !float.IsNegativeInfinity(normalizedTime);
            requestTime = requestHasTime ? normalizedTime : 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Info(current, currentTime);
        public bool IsInTransition(int layerIndex) => next != null;

        static AnimatorStateInfo Info(State s, float time) => s == null ? default :
            new AnimatorStateInfo { shortName = s.name, normalizedTime = s.length > 0 ? time / s.length : 0f };

        StateMachineBehaviour[] Behaviours(State s)
        {
            if (live == null || liveFor != GetInstanceID()) { live = new Dictionary<State, StateMachineBehaviour[]>(); liveFor = GetInstanceID(); }
            if (!live.TryGetValue(s, out var list))
                live[s] = list = s.behaviours.Where(b => b != null).Select(b => Object.Instantiate(b)).ToArray();
            return list;
        }

        void Enter(State s, float time)
        {
            var info = Info(s, time);
            foreach (var b in Behaviours(s)) Guarded(() => b.OnStateEnter(this, info, 0));
        }
        void Exit(State s, float time)
        {
            var info = Info(s, time);
            foreach (var b in Behaviours(s)) Guarded(() => b.OnStateExit(this, info, 0));
        }
        void Tick(State s, float time)
        {
            var info = Info(s, time);
            foreach (var b in Behaviours(s)) Guarded(() => b.OnStateUpdate(this, info, 0));
        }
        static void Guarded(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        void StartTransition(State to, float seconds, float startTime)
        {
            if (next != null) Exit(next, nextTime);
            if (seconds <= 0f)
            {
                Exit(current, currentTime);
                next = null;
                current = to;
                currentTime = startTime;
                Enter(current, currentTime);
                return;
            }
            next = to;
            nextTime = startTime;
            fadeTime = 0f;
            fadeLength = seconds;
            Enter(next, nextTime);
        }

        protected internal override void EngineActivated(bool active)
        {
            // Deactivating the object resets the Animator: it starts again from its default state.
            if (!active && go != null && !go.activeInHierarchy) { current = next = null; currentTime = nextTime = 0f; }
        }

        protected internal override void EngineUpdate()
        {
            float dt = Time.deltaTime * speed;
            State entered = null;
            if (requested != null)
            {
                var to = requested;
                requested = null;
                float start = requestTime * to.length;
                if (to == current && next == null && !requestHasTime) { }   // already playing: it goes on
                else if (current == null) { current = to; currentTime = start; Enter(current, currentTime); entered = current; }
                else if (!requestFade) { if (next != null) { Exit(next, nextTime); next = null; } StartTransition(to, 0f, start); entered = current; }
                else { StartTransition(to, requestDuration * current.length, start); entered = next ?? current; }
            }
            else if (current == null && states.Count > 0)
            {
                current = states[0];
                currentTime = 0f;
                Enter(current, 0f);
                entered = current;
            }
            if (current == null) return;

            if (entered != current) currentTime += dt;
            if (next != null)
            {
                if (entered != next) nextTime += dt;
                fadeTime += dt;
                if (fadeTime >= fadeLength - 1e-5f)
                {
                    var from = current;
                    Exit(from, currentTime);
                    current = next;
                    currentTime = nextTime;
                    next = null;
                    if (entered != current) Tick(current, currentTime);
                    CallOnAnimatorMove();
                    return;
                }
            }
            else if (entered == null)
            {
                var info = Info(current, currentTime);
                var t = transitions.FirstOrDefault(x => (x.from == null ? x.to != current.name : info.IsName(x.from))
                    && (x.when != null ? x.when(this) : info.normalizedTime >= 1f));
                if (t != null)
                {
                    StartTransition(Find(t.to, true), t.duration, 0f);
                    entered = next ?? current;
                }
            }

            if (entered != current) Tick(current, currentTime);
            if (next != null && entered != next) Tick(next, nextTime);
            CallOnAnimatorMove();
        }

        void CallOnAnimatorMove()
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                if (mb.isActiveAndEnabled && Engine.FindMethod(mb.GetType(), "OnAnimatorMove") != null) Engine.Call(mb, "OnAnimatorMove");
        }
    }
}
