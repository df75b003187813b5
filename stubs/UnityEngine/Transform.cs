// Stand-in for the Unity engine's scripting API (UnityEngine.Transform, RectTransform): hierarchy, local pose, UI rect.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
            return m_children[index];
        }
        public IEnumerator GetEnumerator() { for (int i = 0; i < m_children.Count; i++) yield return m_children[i]; }

        public void SetParent(Transform p) { SetParent(p, true); }
        // worldPositionStays is accepted; the local pose is kept either way (the UI has no world layout).
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            var go = gameObject;
            bool was = go.LiveActive;
            AttachTo(p, -1);
            bool now = go.LiveActive;
            if (was != now) { if (now) GameObject.Activate(go); else GameObject.Deactivate(go); }
        }

        internal void AttachTo(Transform p, int index)
        {
            Detach();
            m_parent = p;
            if (p != null) { if (index < 0 || index > p.m_children.Count) p.m_children.Add(this); else p.m_children.Insert(index, this); }
        }
        internal void Detach()
        {
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = null;
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.m_children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        /// <summary>
        /// A transform without a parent gets 0 here; Unity gives its position among the scene's
        /// root objects.
        /// </summary>
        public int GetSiblingIndex() { return m_parent == null ? 0 : m_parent.m_children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            // Unity reorders scene roots in this case; here a parentless transform does not move.
            if (m_parent == null) return;
            var p = m_parent; p.m_children.Remove(this);
            p.m_children.Insert(Mathf.Clamp(index, 0, p.m_children.Count), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        internal virtual void CopyFrom(Transform s)
        {
            localPosition = s.localPosition; localRotation = s.localRotation; localScale = s.localScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        // No layout engine: the rect is the node's own size, centred on its pivot.
        public Vector2 pivot = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100, 100), anchoredPosition;

        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }

        internal override void CopyFrom(Transform s)
        {
            base.CopyFrom(s);
            var r = s as RectTransform;
            if (r == null) return;
            pivot = r.pivot; sizeDelta = r.sizeDelta; anchoredPosition = r.anchoredPosition;
        }
    }
}
