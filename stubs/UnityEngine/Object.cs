// Stand-in for the Unity engine: UnityEngine.Object (null semantics, Destroy, Instantiate's deep
// copy, FindObjectsOfType), ScriptableObject and TextAsset (not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Gives engine objects a null test in which a destroyed object equals null and is false as a
    /// bool, and queues Destroy through Engine. Instantiate goes through Cloner, which first builds
    /// the whole copied tree with Engine.hold raised, recording each source object's copy in a map.
    /// Only then does it copy serialized fields through that map, so any reference into the tree is
    /// redirected to the copy. Engine.RefreshTree runs once the hold is released.
    /// </summary>
    [Flags]
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }

    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public HideFlags hideFlags { get; set; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Equals and GetHashCode stay by reference so collections keep working on destroyed objects.
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        /// <summary>
        /// Unity's Equals goes through the same null test as its == operator, so there a destroyed
        /// object equals null; here Equals stays by reference and gives false.
        /// </summary>
        public override int GetHashCode() { return id; }

        static bool Gone(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool ga = Gone(a), gb = Gone(b);
            return ga || gb ? ga && gb : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Gone(o); }

        // At the end of the frame in which the delay (scaled time) has passed.
        public static void Destroy(Object obj) { Engine.QueueDestroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Engine.QueueDestroy(obj, t); }

        // Keeps the object's root through scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Cloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Cloner.Clone(original, parent, true, position, rotation);
        }

        // Components on active scene objects (prefabs are not found).
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            // Only components are scanned, so FindObjectsOfType<GameObject>() returns an empty
            // array here, while Unity returns the active GameObjects.
            foreach (Component c in Engine.components)
            {
                if (c is T t && !c.destroyed && c.gameObject.IsLive) found.Add(t);
            }
            return found.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        /// <summary>
        /// Only the constructor runs here; Unity's CreateInstance also calls the object's Awake and
        /// OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public class TextAsset : Object
    {
        readonly string content;

        public TextAsset(string text) { content = text ?? ""; }

        public string text { get { return content; } }
        public override string ToString() { return content; }
    }

    // Instantiate: copies a GameObject tree. Serialized fields (public or [SerializeField], not
    // [NonSerialized], static, readonly or of a type the engine does not serialize) are copied;
    // references to objects inside the copied tree are pointed at the copies.
    static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> serializable = new Dictionary<Type, bool>();

        internal static T Clone<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original == null ? null : original as GameObject ?? (original as Component)?.gameObject;
            // Unity can also instantiate other objects such as a ScriptableObject, but this stub
            // throws for anything that is not a GameObject or a component.
            if (source == null) throw new ArgumentException("Instantiate: the original is null (or destroyed) or not a GameObject or component");
            var map = new Dictionary<Object, Object>();
            var pairs = new List<Component>();
            GameObject copy;
            Engine.hold++;
            try
            {
                copy = CopyTree(source, map, pairs);
                copy.name = source.name + "(Clone)";
                foreach (Component c in pairs) CopyFields(c, map[c], map, 0);
                copy.transform.SetParent(parent, false);
                if (place)
                {
                    copy.transform.position = position;
                    copy.transform.rotation = rotation;
                }
            }
            finally
            {
                Engine.hold--;
            }
            Engine.RefreshTree(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<Component> pairs)
        {
            Transform s = source.transform;
            var go = new GameObject(source.name, s is RectTransform);
            Transform t = go.transform;
            go.active = source.activeSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            t.localPosition = s.localPosition;
            t.localRotation = s.localRotation;
            t.localScale = s.localScale;
            map[source] = go;
            map[s] = t;
            foreach (Component c in source.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                map[c] = go.Attach(c.GetType());
                pairs.Add(c);
            }
            foreach (Transform child in s.children.ToArray())
            {
                if (!child.destroyed) CopyTree(child.gameObject, map, pairs).transform.SetParent(t, false);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                f.SetValue(to, Copy(f.GetValue(from), map, depth));
            }
        }

        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type type = value.GetType();
            if (value is string || type.IsPrimitive || type.IsEnum) return value;
            if (depth > 10) return null;
            if (value is UnityEventBase e) return e.Copy(target => target is Object t && map.TryGetValue(t, out Object m) ? m : target);
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(Copy(item, map, depth + 1));
                return copy;
            }
            // A boxed struct is already a copy; its reference fields are copied in place.
            object result = type.IsValueType ? value : New(type);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        // A new component gets the serializer's defaults where a serialized field is null: empty
        // arrays, lists and strings, and new UnityEvents and [Serializable] classes.
        internal static void FillDefaults(object target, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(target) != null || t.IsValueType || typeof(Object).IsAssignableFrom(t) || depth > 7) continue;
                object value = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : New(t);
                if (!(value is string || value is IList || value is UnityEventBase)) FillDefaults(value, depth + 1);
                f.SetValue(target, value);
            }
        }

        static object New(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        }

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    if (Serializable(f.FieldType)) fields.Add(f);
                }
            }
            return fieldCache[type] = fields.ToArray();
        }

        // The kinds of field the engine serializes: primitives, strings, enums, structs, engine
        // objects, UnityEvents, [Serializable] classes of the game, and arrays and lists of these.
        static bool Serializable(Type type)
        {
            if (serializable.TryGetValue(type, out bool known)) return known;
            bool result;
            // Custom structs pass here without [Serializable], and arrays or lists nested in each
            // other pass too; Unity serializes neither.
            if (type.IsArray) result = type.GetArrayRank() == 1 && Serializable(type.GetElementType());
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) result = Serializable(type.GetGenericArguments()[0]);
            else if (type == typeof(string) || type.IsPrimitive || type.IsEnum || type.IsValueType) result = true;
            else if (typeof(Object).IsAssignableFrom(type) || typeof(UnityEventBase).IsAssignableFrom(type)) result = true;
            else if (typeof(Delegate).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type == typeof(object)) result = false;
            else result = type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly;
            return serializable[type] = result;
        }
    }
}
