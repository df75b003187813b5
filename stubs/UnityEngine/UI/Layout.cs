// Stand-in for the Unity engine's UI scrolling and layout (UnityEngine.UI.ScrollRect, ContentSizeFitter, LayoutRebuilder, LayoutUtility): no layout engine, sizes are the rects' sizeDelta.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        Vector2 m_Position = new Vector2(0f, 1f), m_Reported = new Vector2(0f, 1f), m_Velocity;

        /// <summary>0..1 on each axis (y 1 = top), not clamped. A change is reported through onValueChanged in the next frame's Update,
        /// as the engine reports a moved content once a frame.</summary>
        public Vector2 normalizedPosition
        {
            get { return m_Position; }
            set { m_Position = value; }
        }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        void Update()
        {
            if (m_Position.x == m_Reported.x && m_Position.y == m_Reported.y) return;
            m_Reported = m_Position;
            onValueChanged.Invoke(m_Position);
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        public FitMode horizontalFit;
        public FitMode verticalFit;
    }

    public static class LayoutRebuilder
    {
        /// <summary>Nothing to rebuild: there is no layout engine, a rect's size is its sizeDelta.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public static class LayoutUtility
    {
        static float Size(RectTransform rect, int axis) { return rect == null ? 0f : axis == 0 ? rect.rect.width : rect.rect.height; }
        /// <summary>The rect's size along axis (0 horizontal, 1 vertical).</summary>
        public static float GetMinSize(RectTransform rect, int axis) { return Size(rect, axis); }
        public static float GetPreferredSize(RectTransform rect, int axis) { return Size(rect, axis); }
    }
}
