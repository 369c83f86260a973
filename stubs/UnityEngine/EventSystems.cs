// Stand-in for Unity's EventSystems (EventSystem, pointer events and handlers, EventTrigger), with UIInput: the host's pointer on an object.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    /// <summary>current is the first enabled EventSystem of the world, or null; it holds the selected object.</summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        static EventSystem() { Engine.Resetting += systems.Clear; }

        GameObject selected;

        public static EventSystem current => systems.Count > 0 ? systems[0] : null;
        public GameObject currentSelectedGameObject => selected;
        public void SetSelectedGameObject(GameObject selected) => this.selected = selected;

        void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        void OnDisable() => systems.Remove(this);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public InputButton button { get; }
        public GameObject pointerPress { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public enum EventTriggerType
    {
        PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select,
        Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel
    }

    /// <summary>Runs the callbacks of its entries for the pointer down, up and click it receives.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates = new List<Entry>();
        public List<Entry> triggers => m_Delegates;

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            for (int i = 0; i < m_Delegates.Count; i++)
                if (m_Delegates[i].eventID == id && m_Delegates[i].callback != null) m_Delegates[i].callback.Invoke(eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
    }

    /// <summary>Host side: the left pointer (mouse or finger) on an object, delivered as the EventSystem does it.
    /// Down: the selection is cleared unless the object's selectable is the one selected, then the pointer-down goes
    /// to the first object from NAME upward with an enabled handler (an interactable Selectable there selects itself).
    /// Up: to the object the down went to. Click: down, up, then the click to that object if it is also the first
    /// click handler from NAME upward (Button.onClick, a Toggle flips, EventTrigger PointerClick entries).
    /// Buttons and toggles ignore the click unless active and interactable; EventTrigger entries run regardless, as in
    /// Unity. Each handler's exceptions are logged. Position is Input.mousePosition.</summary>
    public static class UIInput
    {
        static PointerEventData held;
        static UIInput() { Engine.Resetting += () => held = null; }

        /// <summary>A pointer click on go; false if it is inactive or nothing on it or above it handles the pointer.</summary>
        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            var data = Down(go);
            Release(data);
            var clickHandler = Handler<IPointerClickHandler>(go);
            if (clickHandler != null && data.pointerPress == clickHandler) Execute<IPointerClickHandler>(clickHandler, h => h.OnPointerClick(data));
            return !ReferenceEquals(data.pointerPress, null);   // taken, even when the click unloaded its scene
        }

        /// <summary>The pointer pressed down on go (and held), or released: the release goes to the object the held
        /// press went to (else to go's own up handler). No click follows.</summary>
        public static bool Press(GameObject go, bool down)
        {
            if (down)
            {
                if (go == null || !go.activeInHierarchy) return false;
                held = Down(go);
                return held.pointerPress != null;
            }
            var data = held ?? new PointerEventData(EventSystem.current) { position = Input.mousePosition, pointerPress = go != null ? Handler<IPointerUpHandler>(go) : null };
            held = null;
            Release(data);
            return data.pointerPress != null;
        }

        /// <summary>Text typed into the InputField on go (replacing what it held): it is clicked, its text set, then
        /// editing ends (onEndEdit). False if there is none, or it is inactive or not interactable.</summary>
        public static bool Type(GameObject go, string text)
        {
            var field = go != null ? go.GetComponent<InputField>() : null;
            if (field == null || !field.IsActive() || !field.IsInteractable()) return false;
            Click(go);
            try
            {
                field.text = text;
                field.onEndEdit.Invoke(field.text);
            }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        static PointerEventData Down(GameObject go)
        {
            var system = EventSystem.current;
            var data = new PointerEventData(system) { position = Input.mousePosition };
            if (system != null && SelectHandler(go) != system.currentSelectedGameObject) system.SetSelectedGameObject(null);
            var pressed = Handler<IPointerDownHandler>(go);
            if (pressed != null) Execute<IPointerDownHandler>(pressed, h => h.OnPointerDown(data));
            data.pointerPress = pressed ?? Handler<IPointerClickHandler>(go);
            return data;
        }

        static void Release(PointerEventData data)
        {
            if (data.pointerPress != null) Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
        }

        static bool Valid(Component c) => !(c is Behaviour b) || b.isActiveAndEnabled;

        static GameObject SelectHandler(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.GetComponents(typeof(MonoBehaviour)))
                    if ((c is Selectable || c is EventTrigger) && Valid(c)) return t.gameObject;
            return null;
        }

        static GameObject Handler<T>(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.GetComponents(typeof(T)))
                    if (Valid(c)) return t.gameObject;
            return null;
        }

        static void Execute<T>(GameObject go, Action<T> call)
        {
            foreach (var c in go.GetComponents(typeof(T)))
            {
                if (!Valid(c)) continue;
                try { call((T)(object)c); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
