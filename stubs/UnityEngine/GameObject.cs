// Stand-in for the Unity engine: GameObject (active state, components, tags, layers, messages)
// (not the real engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each object keeps its components in a list whose first entry is always its Transform, since
    /// the constructor adds it first and SwapToRect replaces it in place. Active state, child and
    /// parent lookups and messages all walk the Transform parent and child links.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, isPrefab, keep;
        Transform tr;

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        // rect: the object gets a RectTransform (UI objects).
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            components.Add(tr);
            Engine.objects.Add(this);
        }

        public Transform transform { get { return tr; } }
        /// <summary>
        /// Any string is accepted here, whereas Unity throws a UnityException when the tag is not
        /// defined in its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; !ReferenceEquals(t, null); t = t.parentT)
                {
                    if (!t.go.active) return false;
                }
                return true;
            }
        }

        // Outside the scene: under a root made by Engine.NewPrefab.
        internal bool InScene { get { return !destroyed && !tr.root.go.isPrefab; } }

        // Active in hierarchy and in the scene: the objects that get messages.
        internal bool IsLive
        {
            get
            {
                Transform t = tr;
                while (true)
                {
                    if (!t.go.active || t.go.destroyed) return false;
                    if (ReferenceEquals(t.parentT, null)) return !t.go.isPrefab;
                    t = t.parentT;
                }
            }
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            active = value;
            Engine.RefreshTree(this);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // Adds the [RequireComponent] types first when missing. AddComponent<RectTransform>
        // replaces the plain Transform.
        public Component AddComponent(Type type)
        {
            // No [DisallowMultipleComponent] check is made, so a second copy of such a component
            // is added here, while Unity refuses to add it.
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform)) SwapToRect();
                return tr;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            }
            Component c = Attach(type);
            Engine.Refresh(c);
            return c;
        }

        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.FillDefaults(c, 0);
            c.go = this;
            components.Add(c);
            Engine.components.Add(c);
            return c;
        }

        void SwapToRect()
        {
            var rect = new RectTransform { go = this, parentT = tr.parentT };
            rect.localPosition = tr.localPosition;
            rect.localRotation = tr.localRotation;
            rect.localScale = tr.localScale;
            rect.children.AddRange(tr.children);
            foreach (Transform child in rect.children) child.parentT = rect;
            if (!ReferenceEquals(tr.parentT, null)) tr.parentT.children[tr.parentT.children.IndexOf(tr)] = rect;
            components[0] = rect;
            tr = rect;
        }

        Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }

        // This object and its children, depth first, active objects only unless includeInactive.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (activeInHierarchy || includeInactive) Collect(this, found, includeInactive);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            foreach (Component c in go.components)
            {
                if (c is T t) found.Add(t);
            }
            foreach (Transform child in go.tr.children)
            {
                if (child.go.active || includeInactive) Collect(child.go, found, includeInactive);
            }
        }

        // This object or its nearest parent with one.
        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too, unlike Unity's GetComponentInParent without
            // includeInactive, which skips components on inactive objects.
            for (Transform t = tr; !ReferenceEquals(t, null); t = t.parentT)
            {
                T found = t.go.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        // Calls the method on every MonoBehaviour of this active object, private methods too.
        public void SendMessage(string methodName) { Send(methodName, null, SendMessageOptions.RequireReceiver, false); }
        public void SendMessage(string methodName, object value) { Send(methodName, value, SendMessageOptions.RequireReceiver, false); }
        public void SendMessage(string methodName, SendMessageOptions options) { Send(methodName, null, options, false); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, value, options, false); }

        // The same on this object and its active children.
        public void BroadcastMessage(string methodName) { Send(methodName, null, SendMessageOptions.RequireReceiver, true); }
        public void BroadcastMessage(string methodName, object value) { Send(methodName, value, SendMessageOptions.RequireReceiver, true); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { Send(methodName, null, options, true); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, value, options, true); }

        void Send(string methodName, object value, SendMessageOptions options, bool children)
        {
            if (!IsLive) return;
            MonoBehaviour[] targets = children ? GetComponentsInChildren<MonoBehaviour>() : GetComponents<MonoBehaviour>();
            bool received = false;
            foreach (MonoBehaviour mb in targets)
            {
                received |= Engine.Call(mb, methodName, value, value != null);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }
}
