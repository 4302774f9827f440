// Stand-in for Unity: UnityEvents (runtime listeners and a view's persistent calls), the UI components the scripts use
// and the event system types. Clicks and pointer presses come from the driver (Engine.Click, Engine.PointerDown).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        [NonSerialized] List<(GameObject target, string method, string arg)> persistent = new List<(GameObject, string, string)>();
        internal void AddPersistentCall(GameObject target, string method, string arg) => persistent.Add((target, method, arg));

        /// <summary>A copy for a cloned object: persistent calls pointing into the copy, no runtime listeners.</summary>
        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var (target, method, arg) in persistent)
                copy.persistent.Add((map.TryGetValue(target, out var t) ? (GameObject)t : target, method, arg));
            return copy;
        }

        protected void InvokePersistent()
        {
            foreach (var (target, method, arg) in persistent.ToList())
            {
                var types = arg == null ? Type.EmptyTypes : new[] { typeof(string) };
                // GameObject.SetActive with a "true"/"false" arg, as a prefab's persistent call can target the object itself.
                if (method == "SetActive" && bool.TryParse(arg, out var on)) { target.SetActive(on); continue; }
                var receiver = target.components.FirstOrDefault(c => c.GetType().GetMethod(method, types) != null)
                    ?? throw new MissingMethodException("No component of " + target.name + " has " + method);
                try { receiver.GetType().GetMethod(method, types).Invoke(receiver, arg == null ? null : new object[] { arg }); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { InvokePersistent(); foreach (var l in listeners.ToList()) l(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg0) { InvokePersistent(); foreach (var l in listeners.ToList()) l(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
    public class EventSystem : UIBehaviour { }
    public class BaseInputModule : UIBehaviour { }
    public class StandaloneInputModule : BaseInputModule { }
    public class BaseEventData { }
    public class PointerEventData : BaseEventData { public PointerEventData(EventSystem eventSystem) { } }
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
}

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public sealed class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }
    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public FontStyle fontStyle { get; set; }
    }
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public void SetNativeSize() { if (sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height); }
    }
    public class RawImage : Graphic { public Texture texture { get; set; } }

    public class Selectable : UIBehaviour { }
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        string value = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        /// <summary>A new text raises onValueChanged.</summary>
        public string text { get => value; set { var v = value ?? ""; if (v == this.value) return; this.value = v; onValueChanged.Invoke(v); } }
    }
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        bool on = true;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
    }
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float current;
        public float minValue { get; set; } = 0;
        public float maxValue { get; set; } = 1;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        /// <summary>Kept between minValue and maxValue; a change raises onValueChanged.</summary>
        public float value { get => current; set { var v = Mathf.Clamp(value, minValue, maxValue); if (v == current) return; current = v; onValueChanged.Invoke(v); } }
    }
    public class ScrollRect : UIBehaviour { }
    public class CanvasScaler : UIBehaviour { public float matchWidthOrHeight { get; set; } }
}
