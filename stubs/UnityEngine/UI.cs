// Stand-in for the Unity engine's UI: graphics, texts, images, buttons with their click events,
// the scroll view, the canvas and the event-system types. The graphic raycaster finds nothing
// under the pointer; the start taps buttons by name instead.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's UI types mostly as fields that scripts set and read; the canvas and
    /// layout refresh calls do nothing, and Canvas.pixelRect always spans the whole screen.
    /// </summary>
    public sealed class Canvas : Behaviour
    {
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
        public static void ForceUpdateCanvases() { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }

        // A copy whose listeners are passed through map (Instantiate points them into the copy).
        internal UnityEvent Copy(Func<Delegate, object> map)
        {
            UnityEvent copy = (UnityEvent)MemberwiseClone();
            copy.listeners = listeners.ConvertAll(call => (UnityAction)map(call));
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }

    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class MaskableGraphic : Graphic { }

    public sealed class Text : MaskableGraphic
    {
        public string text = "";
    }

    public sealed class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public struct ColorBlock
    {
        public Color disabledColor;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public ColorBlock colors = new ColorBlock { disabledColor = new Color(0.784f, 0.784f, 0.784f, 0.502f) };
        public Image image { get { return GetComponent<Image>(); } }
    }

    public sealed class Button : Selectable
    {
        public sealed class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public sealed class ScrollRect : Behaviour
    {
        public float elasticity = 0.1f;
    }

    public sealed class GraphicRaycaster : Behaviour
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty here, while Unity recomputes the layout under the given root at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
