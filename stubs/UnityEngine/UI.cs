// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and pointer event
// interfaces (UnityEngine.EventSystems). Setting a control's value to a new one fires its event.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy(Dictionary<object, object> map);

        // A listener that is a method of an object inside the copied hierarchy calls the copy,
        // as Unity's persistent listeners do.
        internal static T Remap<T>(T call, Dictionary<object, object> map) where T : Delegate
        {
            object target;
            return call.Target is Object && map.TryGetValue(call.Target, out target) ? (T)Delegate.CreateDelegate(typeof(T), target, call.Method) : call;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        private List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) Engine.Guard(() => call());
        }
        internal override UnityEventBase Copy(Dictionary<object, object> map) { var e = new UnityEvent(); foreach (var l in listeners) e.listeners.Add(Remap(l, map)); return e; }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg)
        {
            foreach (UnityAction<T0> call in listeners.ToArray()) Engine.Guard(() => call(arg));
        }
        internal override UnityEventBase Copy(Dictionary<object, object> map) { var e = new UnityEvent<T0>(); foreach (var l in listeners) e.listeners.Add(Remap(l, map)); return e; }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    /// <summary>
    /// Carries only position and delta in this stub, where Unity's also holds the press position,
    /// button, click count and raycast results.
    /// </summary>
    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 delta;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    /// <summary>
    /// Holds only a string and a colour in this stub, where Unity's Text is a graphic that draws
    /// itself.
    /// </summary>
    public class Text : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public Image image { get { return GetComponent<Image>(); } }
    }

    public class Selectable<T> : MonoBehaviour
    {
        public UnityEvent<T> onValueChanged = new UnityEvent<T>();
        [SerializeField] protected T current;
        protected void Change(T value)
        {
            if (EqualityComparer<T>.Default.Equals(current, value)) return;
            current = value;
            onValueChanged.Invoke(value);
        }
    }

    public class Slider : Selectable<float>
    {
        public float minValue = 0f, maxValue = 1f;
        public float value { get { return current; } set { Change(Mathf.Clamp(value, minValue, maxValue)); } }
    }

    public class Toggle : Selectable<bool>
    {
        public bool isOn { get { return current; } set { Change(value); } }
    }

    public class Dropdown : Selectable<int>
    {
        public int value { get { return current; } set { Change(value); } }
    }

    public class InputField : Selectable<string>
    {
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        public InputField() { current = ""; }
        public string text { get { return current; } set { Change(value ?? ""); } }
    }
}
