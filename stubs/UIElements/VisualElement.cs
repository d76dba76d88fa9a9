// Stand-in for Unity UIElements (UI Toolkit): the element tree, events and style. Not the real thing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public enum TrickleDown { NoTrickleDown, TrickleDown }
    public enum DisplayStyle { Flex, None }

    public delegate void EventCallback<in TEventType>(TEventType evt);

    public abstract class EventBase { }
    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new() { }
    public class MouseUpEvent : EventBase<MouseUpEvent> { public MouseUpEvent() { } }

    public abstract class CallbackEventHandler
    {
        internal readonly Dictionary<Type, List<Action<EventBase>>> callbacks = new();

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown)
            where TEventType : EventBase<TEventType>, new()
        {
            // useTrickleDown is ignored, so every callback runs in the bubble order of SendEvent.
            // Unity runs TrickleDown callbacks on the way down, parents before the target.
            if (!callbacks.TryGetValue(typeof(TEventType), out var list)) callbacks[typeof(TEventType)] = list = new();
            list.Add(e => callback((TEventType)e));
        }
    }

    public abstract class Focusable : CallbackEventHandler { }

    public struct StyleEnum<T> where T : struct, Enum
    {
        public T value;
        public StyleEnum(T v) { value = v; }
        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
    }

    public struct StyleLength
    {
        /// <summary>
        /// A bare float with no unit or keyword, where Unity's StyleLength holds a Length with its
        /// unit.
        /// </summary>
        public float value;
        public StyleLength(float v) { value = v; }
        public static implicit operator StyleLength(float v) => new StyleLength(v);
    }

    public struct StyleBackground
    {
        public Sprite sprite;
        public StyleBackground(Sprite v) { sprite = v; }
    }

    public interface IStyle
    {
        StyleEnum<DisplayStyle> display { get; set; }
        StyleBackground backgroundImage { get; set; }
        StyleLength height { get; set; }
        StyleLength marginLeft { get; set; }
    }

    internal class InlineStyle : IStyle
    {
        public StyleEnum<DisplayStyle> display { get; set; }
        public StyleBackground backgroundImage { get; set; }
        public StyleLength height { get; set; }
        public StyleLength marginLeft { get; set; }
    }

    public class StyleSheet : Object { }

    public class VisualElementStyleSheetSet
    {
        internal readonly List<StyleSheet> sheets = new();
        // Lenient: a missing (null) sheet is ignored, as nothing is drawn here.
        public void Add(StyleSheet s) { if (s is not null) sheets.Add(s); }
    }

    public class VisualElement : Focusable
    {
        public class UxmlFactory : UxmlFactory<VisualElement> { }

        public struct Hierarchy
        {
            readonly VisualElement owner;
            internal Hierarchy(VisualElement o) { owner = o; }
            public IEnumerable<VisualElement> Children() => owner.children.ToArray();
        }

        internal readonly List<VisualElement> children = new();
        internal readonly List<string> classes = new();
        readonly InlineStyle inlineStyle = new();

        public string name { get; set; }
        public VisualElement parent { get; private set; }
        public int childCount => children.Count;
        public IStyle style => inlineStyle;
        public Hierarchy hierarchy => new Hierarchy(this);
        public VisualElementStyleSheetSet styleSheets { get; } = new();

        public void Add(VisualElement child)
        {
            if (child == null) throw new ArgumentNullException(nameof(child));
            child.parent?.children.Remove(child);
            child.parent = this;
            children.Add(child);
        }

        public void Remove(VisualElement element)
        {
            if (element == null || element.parent != this) throw new ArgumentException("element is not a child of this element");
            children.Remove(element);
            element.parent = null;
        }

        public void Clear()
        {
            foreach (var c in children) c.parent = null;
            children.Clear();
        }

        public void AddToClassList(string className) { if (!classes.Contains(className)) classes.Add(className); }
        public void RemoveFromClassList(string className) => classes.Remove(className);
        public bool ClassListContains(string className) => classes.Contains(className);

        /// <summary>Stand-in dispatch: the callbacks for the event's type on this element, then on each parent (bubbling).</summary>
        public void SendEvent(EventBase e)
        {
            for (var el = this; el != null; el = el.parent)
            {
                if (!el.callbacks.TryGetValue(e.GetType(), out var list)) continue;
                foreach (var cb in list.ToArray())
                {
                    try { cb(e); }
                    catch (Exception ex) { Debug.LogException(ex); }
                }
            }
        }
    }

    public class TextElement : VisualElement
    {
        public virtual string text { get; set; } = "";
    }

    public class Label : TextElement
    {
        public Label() { }
        public Label(string text) { this.text = text; }
    }

    public class Button : TextElement { }

    public class TextField : VisualElement
    {
        public string value { get; set; } = "";
    }

    public class UxmlFactory<TCreatedType> where TCreatedType : VisualElement, new() { }
}
