// Stand-in for Unity's UI (uGUI: Text, Image, Button, Toggle, ToggleGroup, Slider, InputField, CanvasGroup), its UnityEvents and the Sprite/Texture assets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public sealed class Sprite : Object { }

    /// <summary>Its alpha fades what it holds; interactable false makes every Selectable below it non-interactable.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;

        internal static bool AllowsInteraction(Transform t)
        {
            for (; t != null; t = t.parent)
                foreach (CanvasGroup g in t.gameObject.GetComponents(typeof(CanvasGroup)))
                    if (g.enabled && !g.interactable) return false;
            return true;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Persistent listeners (what the inspector wires; Instantiate copies them, pointing them into the clone)
    /// run first, then the runtime ones added by AddListener (not copied by Instantiate, as in Unity).
    /// A listener whose target object is destroyed is skipped.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        internal class PersistentCall
        {
            public Object target;
            public string methodName;
            public bool hasArgument;
            public object argument;

            internal void Invoke(object[] eventArgs)
            {
                if (!target) return;
                var args = hasArgument ? new[] { argument } : eventArgs;
                MethodInfo m = Find(args) ?? (hasArgument ? null : Find(new object[0]));
                if (m == null) { Debug.LogError("Method " + target.GetType().Name + "." + methodName + " not found for a persistent listener"); return; }
                try { m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }

            MethodInfo Find(object[] args)
            {
                for (var t = target.GetType(); t != null; t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != methodName) continue;
                        var ps = m.GetParameters();
                        if (ps.Length == args.Length && ps.Select((p, i) => args[i] == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok))
                            return m;
                    }
                return null;
            }
        }

        [SerializeField] List<PersistentCall> persistentCalls = new List<PersistentCall>();
        static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> runtimeCalls = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();

        List<Delegate> Runtime => runtimeCalls.GetOrCreateValue(this);

        /// <summary>Host side: a listener as the inspector wires one: target's method by name (public or not), given the
        /// event's arguments if it takes them, else none.</summary>
        public void AddPersistentListener(Object target, string methodName) =>
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        /// <summary>Host side: an inspector listener with a fixed argument (string, int, float, bool or an Object).</summary>
        public void AddPersistentListener(Object target, string methodName, object argument) =>
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, hasArgument = true, argument = argument });

        /// <summary>Removes the runtime listeners (AddListener); persistent ones stay, as in Unity.</summary>
        public void RemoveAllListeners() => Runtime.Clear();

        protected void AddCall(Delegate call) => Runtime.Add(call);

        /// <summary>Runs the persistent listeners, then gives the runtime ones to run.</summary>
        protected IEnumerable<T> Calls<T>(params object[] args) where T : Delegate
        {
            foreach (var call in persistentCalls.ToList()) call.Invoke(args);
            return Runtime.ToList().Where(d => !(d.Target is Object o) || o).Cast<T>().ToList();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void Invoke() { foreach (var call in Calls<UnityAction>()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) { foreach (var call in Calls<UnityAction<T0>>(arg0)) call(arg0); }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    /// <summary>Interactable when its own flag is on and no enabled CanvasGroup above it says otherwise. A pointer
    /// down on an interactable one selects it in the EventSystem.</summary>
    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public virtual bool IsInteractable() => m_Interactable && CanvasGroup.AllowsInteraction(transform);

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    /// <summary>Setting isOn to a new value fires onValueChanged. In a group (while active), turning one on turns the
    /// group's other enabled toggles off (firing theirs); the last one on stays on unless the group allows switching off.</summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        // Unity registers a toggle with its group while the toggle is enabled.
        internal static readonly List<Toggle> enabledToggles = new List<Toggle>();
        static Toggle() { Engine.Resetting += enabledToggles.Clear; }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value); }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                var old = m_Group;
                m_Group = value;
                if (value != null && value != old && m_IsOn && IsActive()) value.NotifyToggleOn(this);
            }
        }

        void Set(bool value)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this);
            }
            onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        void OnEnable() { if (!enabledToggles.Contains(this)) enabledToggles.Add(this); }
        void OnDisable() => enabledToggles.Remove(this);
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        List<Toggle> Members => Toggle.enabledToggles.Where(t => t && t.group == this).ToList();

        public bool AnyTogglesOn() => Members.Any(t => t.isOn);
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in Members) if (t != toggle) t.isOn = false;
        }
        public void SetAllTogglesOff()
        {
            bool old = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            try { foreach (var t in Members) t.isOn = false; }
            finally { m_AllowSwitchOff = old; }
        }
    }

    /// <summary>value is kept within minValue..maxValue (rounded with wholeNumbers).
    /// A slider without a fillRect gets a blank "Fill" child with an Image when one is asked for: missing art.</summary>
    public class Slider : Selectable
    {
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] float m_Value;
        [SerializeField] Transform m_FillRect;

        public float minValue { get => m_MinValue; set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value); } }
        public float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value); }
        public Transform fillRect
        {
            get
            {
                if (m_FillRect == null && gameObject != null)
                {
                    var fill = new GameObject("Fill") { layer = gameObject.layer };
                    fill.transform.SetParent(transform, false);
                    fill.AddComponent<Image>();
                    m_FillRect = fill.transform;
                }
                return m_FillRect;
            }
        }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            m_Value = v;
        }
    }

    /// <summary>Setting text shows it in textComponent. UIInput.Type is the host's typing (it fires onEndEdit).</summary>
    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] Text m_TextComponent;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

        public Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }
        public SubmitEvent onEndEdit => m_OnEndEdit;

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                if (m_TextComponent != null) m_TextComponent.text = m_Text;
            }
        }
    }
}
