// A plain stand-in for the Unity engine (not Unity): Transform and RectTransform. A position is the
// parent's position plus localPosition; rotation and scale are kept but not applied.
using System.Collections.Generic;

namespace UnityEngine
{
    public class UnityException : System.Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
            set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        public int GetSiblingIndex()
        {
            return m_Parent != null ? m_Parent.children.IndexOf(this) : EngineLoop.rootList(gameObject).IndexOf(gameObject);
        }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null)
            {
                List<GameObject> list = EngineLoop.rootList(gameObject);
                list.Remove(gameObject);
                list.Insert(Mathf.Clamp(index, 0, list.Count), gameObject);
                return;
            }
            m_Parent.children.Remove(this);
            m_Parent.children.Insert(Mathf.Clamp(index, 0, m_Parent.children.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.children.Remove(this);
            else EngineLoop.rootList(gameObject).Remove(gameObject);
            m_Parent = p;
            if (p != null) p.children.Add(this);
            else EngineLoop.roots.Add(gameObject);
            if (worldPositionStays) position = world;
            EngineLoop.activityChanged(gameObject, wasActive);
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta = new Vector2(100, 100);

        /// <summary>
        /// The pivot is fixed at the centre, so a size of 100x100 gives a rect from (-50,-50) to
        /// (50,50), where Unity's rect moves with the pivot.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

        public Vector2 anchoredPosition
        {
            // Equal to localPosition here, with anchors ignored, while Unity measures
            // anchoredPosition from the anchor reference point.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta.x = size;
            else sizeDelta.y = size;
        }

        // Bottom-left, top-left, top-right, bottom-right, as Unity orders them.
        public void GetWorldCorners(Vector3[] corners)
        {
            Vector3 p = position;
            float w = sizeDelta.x / 2, h = sizeDelta.y / 2;
            corners[0] = new Vector3(p.x - w, p.y - h, p.z);
            corners[1] = new Vector3(p.x - w, p.y + h, p.z);
            corners[2] = new Vector3(p.x + w, p.y + h, p.z);
            corners[3] = new Vector3(p.x + w, p.y - h, p.z);
        }

        internal bool contains(Vector2 point)
        {
            Vector3 p = position;
            return Mathf.Abs(point.x - p.x) <= sizeDelta.x / 2 && Mathf.Abs(point.y - p.y) <= sizeDelta.y / 2;
        }

        internal bool overlaps(Vector2 centre, Vector2 size)
        {
            Vector3 p = position;
            return Mathf.Abs(centre.x - p.x) <= (sizeDelta.x + size.x) / 2 && Mathf.Abs(centre.y - p.y) <= (sizeDelta.y + size.y) / 2;
        }
    }
}
