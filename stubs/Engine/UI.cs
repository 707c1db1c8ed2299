// Stand-in for the Unity engine's (not rebuilt) UI: UnityEvent, uGUI, TextMeshPro and UI Toolkit with
// UXML read from a file. Nothing is drawn; `Engine.Screen` lists what would be.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        private Action _calls;
        public void AddListener(Action call) => _calls += call;
        public void RemoveListener(Action call) => _calls -= call;
        public void Invoke() => _calls?.Invoke();
    }

    public class UnityEvent<T> : UnityEventBase
    {
        private Action<T> _calls;
        public void AddListener(Action<T> call) => _calls += call;
        public void RemoveListener(Action<T> call) => _calls -= call;
        public void Invoke(T arg) => _calls?.Invoke(arg);
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public Events.UnityEvent onClick = new();
    }
}

namespace TMPro
{
    public class TMP_InputField : UnityEngine.MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}

namespace UnityEngine.UIElements
{
    public enum StyleKeyword { Undefined, Initial }
    public enum DisplayStyle { Flex, None }
    public enum FlexDirection { Column, Row }
    public enum Justify { FlexStart, SpaceBetween }

    public struct StyleEnum<T> where T : struct, Enum
    {
        public T value;
        public StyleKeyword keyword;
        public StyleEnum(StyleKeyword keyword) => (value, this.keyword) = (default, keyword);
        public static implicit operator StyleEnum<T>(T value) => new() { value = value };
    }

    public class Style
    {
        public StyleEnum<DisplayStyle> display { get; set; }
        public StyleEnum<FlexDirection> flexDirection { get; set; }
        public StyleEnum<Justify> justifyContent { get; set; }
    }

    public class VisualElement
    {
        private static VisualElement s_focused;
        private readonly List<VisualElement> _children = new();
        public string name { get; set; }
        public Style style { get; } = new();
        public object userData { get; set; }

        public void Add(VisualElement child) => _children.Add(child);
        public void Clear() => _children.Clear();
        /// <summary>
        /// Any element takes focus here; in Unity an element whose focusable is false ignores
        /// Focus.
        /// </summary>
        public void Focus() => s_focused = this;

        public T Q<T>(string name = null) where T : VisualElement =>
            _children.SelectMany(c => c.Tree()).OfType<T>().FirstOrDefault(e => name == null || e.name == name);

        private IEnumerable<VisualElement> Tree() => _children.SelectMany(c => c.Tree()).Prepend(this);

        /// <summary>
        /// This element and its descendants, leaving out those with display none and all below
        /// them; the focused one is named with a star.
        /// </summary>
        internal IEnumerable<VisualElement> Shown() =>
            style.display.keyword != StyleKeyword.Initial && style.display.value == DisplayStyle.None
                ? Enumerable.Empty<VisualElement>()
                : _children.SelectMany(c => c.Shown()).Prepend(this);

        internal bool focused => s_focused == this;
    }

    public class TextElement : VisualElement
    {
        public string text { get; set; }
    }

    public class Label : TextElement { }

    public class Button : TextElement
    {
        public event Action clicked;
        internal void Click() => clicked?.Invoke();
    }

    public class ListView : VisualElement
    {
        public IList itemsSource { get; set; }
        public Func<VisualElement> makeItem { get; set; }
        public Action<VisualElement, int> bindItem { get; set; }

        public void Rebuild()
        {
            // Makes and binds an element for every item; Unity's ListView makes only enough for
            // the visible rows and reuses them.
            Clear();
            for (var i = 0; i < itemsSource.Count; i++)
            {
                var item = makeItem();
                bindItem(item, i);
                Add(item);
            }
        }
    }

    public class UIDocument : MonoBehaviour
    {
        /// <summary>
        /// Path of the UXML file, read the first time the root is asked for.
        /// </summary>
        public string uxmlPath;
        private VisualElement _root;

        public VisualElement rootVisualElement => _root ??= Parse(XElement.Load(uxmlPath));

        private static VisualElement Parse(XElement xml)
        {
            // Only these three tags get their own type; every other UXML element, such as a text
            // field, becomes a plain VisualElement.
            VisualElement element = xml.Name.LocalName switch
            {
                "Button" => new Button(),
                "Label" => new Label(),
                "ListView" => new ListView(),
                _ => new VisualElement()
            };
            element.name = (string)xml.Attribute("name");
            if (element is TextElement text)
                text.text = (string)xml.Attribute("text");
            // Of inline styles only display:none is read; USS style sheets and classes are not
            // applied, unlike Unity.
            if (((string)xml.Attribute("style"))?.Replace(" ", "").Contains("display:none") == true)
                element.style.display = DisplayStyle.None;
            foreach (var child in xml.Elements())
                element.Add(Parse(child));
            return element;
        }
    }
}
