// A plain stand-in for the Unity engine (not Unity): events, pointer handlers, UI components,
// TextMeshPro's text and input field, and 2D raycasts over the objects' rects.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    /// <summary>
    /// Delegates made with Delegate.CreateDelegate in cloneFor must have these exact types, since
    /// the clone gets a delegate of the same type as the original.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only listeners added at run time are kept here; this stub has no persistent,
        /// inspector-set calls, which Unity's UnityEventBase also stores and invokes.
        /// </summary>
        internal List<Delegate> calls = new List<Delegate>();

        // A listener bound to a component inside a cloned hierarchy is bound to that component's clone.
        internal UnityEventBase cloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate d in calls)
            {
                if (d.Target is Object o && map.TryGetValue(o, out Object clone)) copy.calls.Add(Delegate.CreateDelegate(d.GetType(), clone, d.Method));
                else copy.calls.Add(d);
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke() { foreach (Delegate d in calls.ToArray()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in calls.ToArray()) ((UnityAction<T0>)d)(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 delta;
        public Vector2 scrollDelta;
        public int clickCount;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class RawImage : MaskableGraphic
    {
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white,
                    highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f),
                    pressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f),
                    selectedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f),
                    disabledColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 0.5019608f)
                };
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Any click invokes onClick here. Unity's Button returns early unless eventData.button
            // is the left button, and this stub's PointerEventData has no button field.
            if (isActiveAndEnabled && interactable) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                // Unity's Toggle also updates its checkmark graphic and its ToggleGroup when the
                // value changes. This stub only stores the value and invokes onValueChanged.
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) isOn = !isOn;
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        public float size = 0.2f;
        public ScrollEvent onValueChanged = new ScrollEvent();

        public float value
        {
            get { return m_Value; }
            set
            {
                value = Mathf.Clamp01(value);
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Outline : UIBehaviour { }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();

        internal List<RectTransform> laidChildren()
        {
            var list = new List<RectTransform>();
            foreach (Transform t in transform.children) if (t.gameObject.activeSelf && !t.gameObject.destroyed) list.Add((RectTransform)t);
            return list;
        }

        internal abstract void arrange();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    // Places the active children left to right from the left edge, each at its own width, centred vertically.
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public float minWidth
        {
            get
            {
                List<RectTransform> items = laidChildren();
                float width = padding.horizontal + spacing * Mathf.Max(0, items.Count - 1);
                foreach (RectTransform rt in items) width += rt.sizeDelta.x;
                return width;
            }
        }

        internal override void arrange()
        {
            var self = (RectTransform)transform;
            float x = -self.sizeDelta.x / 2 + padding.left;
            float y = (padding.bottom - padding.top) / 2f;
            foreach (RectTransform rt in laidChildren())
            {
                rt.localPosition = new Vector3(x + rt.sizeDelta.x / 2, y, rt.localPosition.z);
                x += rt.sizeDelta.x + spacing;
            }
        }
    }

    // Places the active children in rows of cellSize cells from the top-left corner.
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;

        internal override void arrange()
        {
            var self = (RectTransform)transform;
            int columns = Mathf.Max(1, Mathf.FloorToInt((self.sizeDelta.x - padding.horizontal + spacing.x) / (cellSize.x + spacing.x)));
            List<RectTransform> items = laidChildren();
            for (int i = 0; i < items.Count; i++)
            {
                float x = -self.sizeDelta.x / 2 + padding.left + (i % columns) * (cellSize.x + spacing.x) + cellSize.x / 2;
                float y = self.sizeDelta.y / 2 - padding.top - (i / columns) * (cellSize.y + spacing.y) - cellSize.y / 2;
                items[i].sizeDelta = cellSize;
                items[i].localPosition = new Vector3(x, y, items[i].localPosition.z);
            }
        }
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    [Flags]
    public enum FontStyles { Normal = 0, Underline = 4 }

    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        public FontStyles fontStyle;

        public string text { get { return m_text; } set { m_text = value; } }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable, IPointerClickHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        public SubmitEvent onEndEdit = new SubmitEvent();
        internal static TMP_InputField focused;

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public bool isFocused { get { return focused == this && isActiveAndEnabled; } }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) focused = this;
        }

        // What typing and Enter do: the text is replaced and the edit ends.
        internal void submit(string typed)
        {
            text = typed;
            focused = null;
            onEndEdit.Invoke(text);
        }
    }
}

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Transform transform { get; internal set; }
    }

    // Hits every active object whose rect holds the point (or overlaps the box), topmost first.
    public static class Physics2D
    {
        /// <summary>
        /// Unity's RaycastAll hits 2D colliders along the ray and sorts them by distance. This stub
        /// ignores the direction and tests each active object's rect at the origin point, ordered
        /// from the last active object to the first.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            return hits(rt => rt.contains(origin));
        }

        /// <summary>
        /// The angle and direction are ignored here, so the box is not rotated or swept as Unity
        /// does. Only rects that overlap the box at the origin are hit.
        /// </summary>
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction)
        {
            return hits(rt => rt.overlaps(origin, size));
        }

        static RaycastHit2D[] hits(Func<RectTransform, bool> test)
        {
            var found = new List<RaycastHit2D>();
            List<GameObject> order = EngineLoop.activeObjects();
            for (int i = order.Count - 1; i >= 0; i--)
            {
                var rt = (RectTransform)order[i].transform;
                if (test(rt)) found.Add(new RaycastHit2D { transform = rt });
            }
            return found.ToArray();
        }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return rect.contains(screenPoint);
        }
    }
}
