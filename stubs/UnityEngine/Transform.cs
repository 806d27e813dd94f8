// Stand-in for the Unity engine: Transform and RectTransform, a parent/child hierarchy of local
// position, rotation and scale (not the real engine).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp = Vector3.zero, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        internal Transform() { }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }

        public Vector3 position
        {
            get { return ReferenceEquals(parentT, null) ? lp : parentT.TransformPoint(lp); }
            set { lp = ReferenceEquals(parentT, null) ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return ReferenceEquals(parentT, null) ? lr : parentT.rotation * lr; }
            set { lr = ReferenceEquals(parentT, null) ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        // The product of the scales up the hierarchy (rotations ignored).
        public Vector3 lossyScale
        {
            get { return ReferenceEquals(parentT, null) ? ls : Vector3.Scale(parentT.lossyScale, ls); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = lp + lr * Vector3.Scale(ls, point);
            return ReferenceEquals(parentT, null) ? p : parentT.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (!ReferenceEquals(parentT, null)) point = parentT.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(lr) * (point - lp), ls);
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
        }

        // Setting the parent keeps the world position, rotation and scale.
        public Transform parent { get { return parentT; } set { SetParent(value, true); } }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (!ReferenceEquals(t.parentT, null)) t = t.parentT;
                return t;
            }
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentT)) return;
            for (Transform t = parent; !ReferenceEquals(t, null); t = t.parentT)
            {
                if (t == this)
                {
                    Debug.LogError("SetParent: " + name + " cannot become a child of its own child");
                    return;
                }
            }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (!ReferenceEquals(parentT, null)) parentT.children.Remove(this);
            parentT = parent;
            if (!ReferenceEquals(parent, null)) parent.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                ls = ReferenceEquals(parent, null) ? ws : Divide(ws, parent.lossyScale);
            }
            Engine.RefreshTree(go);
        }

        public int childCount { get { return children.Count; } }
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException in this stub, while
        /// Unity throws a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// A root transform is left where it is in this stub, while Unity moves it last among the
        /// scene's root objects.
        /// </summary>
        public void SetAsLastSibling()
        {
            if (ReferenceEquals(parentT, null)) return;
            parentT.children.Remove(this);
            parentT.children.Add(this);
        }

        // A child by name, or a path of names separated by '/'.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    /// <summary>
    /// Holds no rect, anchors, pivot or size in this stub, unlike Unity's RectTransform; it acts
    /// only as a plain Transform.
    /// </summary>
    public class RectTransform : Transform
    {
        internal RectTransform() { }
    }
}
