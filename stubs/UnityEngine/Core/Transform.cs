// Stand-in for UnityEngine.Transform / RectTransform: hierarchy, sibling order and Unity's position maths
// (world position = parent position + parent lossy scale x local position; rotation does not move children).
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Holds each transform's parent, its ordered child list and its local position, rotation and
    /// scale, and gets world values by walking up the parents. SetParent first takes the world
    /// values and then re-solves the local ones so those world values stay. It also moves the
    /// transform between sibling lists, with roots in Engine.s_roots and asset roots in a throwaway
    /// list. A transform that becomes a root carries over the DontDestroyOnLoad mark its old root
    /// had.
    /// </summary>
    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_local_position;
        internal Quaternion m_local_rotation = Quaternion.identity;
        internal Vector3 m_local_scale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get => m_local_position; set => m_local_position = value; }
        public Vector3 localScale { get => m_local_scale; set => m_local_scale = value; }
        public Vector3 localEulerAngles { get => m_local_rotation.eulerAngles; set => m_local_rotation = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_parent == null ? m_local_scale : Vector3.Scale(m_parent.lossyScale, m_local_scale);

        public Vector3 position
        {
            get => m_parent == null ? m_local_position : m_parent.position + Vector3.Scale(m_parent.lossyScale, m_local_position);
            set
            {
                if (m_parent == null) { m_local_position = value; return; }
                Vector3 s = m_parent.lossyScale, d = value - m_parent.position;
                m_local_position = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Quaternion rotation
        {
            get => m_parent == null ? m_local_rotation : m_parent.rotation * m_local_rotation;
            set => m_local_rotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public void Rotate(Vector3 eulers) => m_local_rotation = m_local_rotation * Quaternion.Euler(eulers);

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent) return;
            GameObject go = gameObject;
            bool was_active = go.activeInHierarchy;
            Vector3 world_pos = position, world_scale = lossyScale;
            Quaternion world_rot = rotation;
            bool ddol = root.gameObject.m_dont_destroy;
            Siblings().Remove(this);
            if (m_parent == null) go.m_dont_destroy = false;
            m_parent = p;
            if (p == null) go.m_dont_destroy = ddol;
            Siblings().Add(this);
            if (worldPositionStays)
            {
                position = world_pos;
                rotation = world_rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_local_scale = new Vector3(Div(world_scale.x, ps.x), Div(world_scale.y, ps.y), Div(world_scale.z, ps.z));
            }
            Engine.HierarchyActiveChanged(go, was_active);
        }

        internal List<Transform> Siblings()
        {
            if (m_parent != null) return m_parent.m_children;
            return gameObject.m_asset ? new List<Transform>() : Engine.s_roots;
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> l = Siblings();
            l.Remove(this);
            l.Insert(Mathf.Clamp(index, 0, l.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>Child by name, or by a path "a/b/c" below this transform (inactive ones too).</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.m_children) if (c.gameObject.name == part && !c.m_destroyed) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
    }

    /// <summary>Every transform here is a RectTransform (a UI game). Anchors are not laid out: anchoredPosition is localPosition.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get => (Vector2)localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
    }
}
