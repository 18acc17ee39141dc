// A plain stand-in for the Unity engine (not Unity): objects, game objects and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal string m_Name;
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.m_Name : m_Name; }
            set { if (this is Component c) c.gameObject.m_Name = value; else m_Name = value; }
        }

        internal static bool alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static implicit operator bool(Object o) { return alive(o); }

        public static bool operator ==(Object a, Object b)
        {
            if (!alive(a) || !alive(b)) return !alive(a) && !alive(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !alive(this); }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        /// <summary>
        /// Returns only the name, where Unity's ToString also appends the type in parentheses, as
        /// in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject clone = Cloner.cloneTree(source, map);
            clone.m_Name = source.m_Name + "(Clone)";
            Cloner.copyAll(map);
            EngineLoop.roots.Add(clone);
            if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
            if (clone.activeInHierarchy) EngineLoop.wake(clone);
            return (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            if (alive(obj)) EngineLoop.destroyQueue.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineLoop.destroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            // A null target or one with a parent is ignored silently in this stub, while Unity
            // logs a warning that DontDestroyOnLoad only works for root objects.
            if (go == null || go.transform.parent != null) return;
            EngineLoop.roots.Remove(go);
            if (!EngineLoop.persistent.Contains(go)) EngineLoop.persistent.Add(go);
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool m_Active = true;
        readonly Transform m_Transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            m_Name = name;
            // Every game object gets a RectTransform here, even one not made for UI, where Unity
            // gives a plain Transform unless a RectTransform is asked for.
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            components.Add(m_Transform);
            EngineLoop.roots.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }

        public bool activeInHierarchy
        {
            get { return m_Active && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            EngineLoop.activityChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            Cloner.fillSerialized(c);
            components.Add(c);
            if (activeInHierarchy) EngineLoop.wake(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy) collect(this, found, includeInactive);
            return found.ToArray();
        }

        static void collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if ((!go.m_Active && !includeInactive) || go.destroyed) return;
            foreach (Component c in go.components) if (c is T t && !c.destroyed) found.Add(t);
            foreach (Transform child in go.m_Transform.children) collect(child.m_GameObject, found, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                T found = t.m_GameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool awoken, started, live;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (!value) live = false;
                else if (gameObject.activeInHierarchy) EngineLoop.wake(gameObject);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
    }

    // Copies a hierarchy as Instantiate does: serialised fields, with references inside the copy
    // pointing at their clones.
    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static GameObject cloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.m_Name);
            EngineLoop.roots.Remove(go);
            go.m_Active = source.m_Active;
            var st = (RectTransform)source.transform;
            var t = (RectTransform)go.transform;
            // Local values are copied as they stand, so a clone of a child object that is left at
            // the root takes the child's local position as its world position, unlike Unity, where
            // Instantiate(original) keeps the original's world position.
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            t.sizeDelta = st.sizeDelta;
            map[source] = go;
            map[st] = t;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.m_GameObject.destroyed) continue;
                GameObject cc = cloneTree(child.m_GameObject, map);
                cc.transform.m_Parent = t;
                t.children.Add(cc.transform);
            }
            return go;
        }

        internal static void copyAll(Dictionary<Object, Object> map)
        {
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform)) copyFields(from, pair.Value, map);
            }
        }

        internal static FieldInfo[] serializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            return fieldCache[type] = list.ToArray();
        }

        static void copyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in serializedFields(from.GetType()))
            {
                object value = f.GetValue(from);
                if (serializable(f.FieldType)) f.SetValue(to, cloneValue(value, f.FieldType, map));
            }
        }

        // Unity's serialiser never leaves a list, array, string or [Serializable] field null.
        internal static void fillSerialized(object target)
        {
            foreach (FieldInfo f in serializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null || !serializable(f.FieldType)) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (!typeof(Object).IsAssignableFrom(t) && !t.IsAbstract) f.SetValue(target, Activator.CreateInstance(t, true));
            }
        }

        static bool serializable(Type t)
        {
            // Any value type counts as serialisable here, where Unity serialises a custom struct
            // only if it is marked [Serializable].
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return serializable(t.GetGenericArguments()[0]);
            return t.IsSerializable && t.IsClass;
        }

        static object cloneValue(object value, Type type, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is string || type.IsValueType) return value;
            if (value is Events.UnityEventBase e) return e.cloneFor(map);
            if (value is Array array)
            {
                Type et = type.GetElementType();
                Array copy = Array.CreateInstance(et, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(cloneValue(array.GetValue(i), et, map), i);
                return copy;
            }
            if (value is IList list)
            {
                Type et = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(cloneValue(item, et, map));
                return copy;
            }
            object made = Activator.CreateInstance(value.GetType(), true);
            copyFields(value, made, map);
            return made;
        }
    }
}
