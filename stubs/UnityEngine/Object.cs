// Stand-in for Unity's engine: objects, game objects, components and transforms, with Unity's
// null rule, cloning and lifecycle hooks (the loop itself is in Engine.cs).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string m_name = "";
        internal bool m_destroyed;

        public virtual string name { get { return m_name; } set { m_name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Clones the whole hierarchy with its components and their field values; references into the
        /// cloned hierarchy are pointed at the clone. Awake runs on the clone at once.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Only a GameObject or a Component can be cloned here. Any other Object, such as a
            // Material, fails with a NullReferenceException, while Unity clones it.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = source.CloneTree(null, map);
            foreach (Object o in map.Values)
            {
                if (o is Component c && !(c is Transform)) c.Remap(map);
            }
            clone.name = source.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.Awaken(clone);
            return original is GameObject ? clone as T : map[original] as T;
        }

        /// <summary>Destroys the object at the end of the frame, or t seconds of game time later.</summary>
        public static void Destroy(Object obj, float t = 0f) { Engine.Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component).gameObject;
            // Any object marks its root as kept. Unity keeps only root objects and ignores a child
            // object with a warning.
            go.transform.root.gameObject.m_keep = true;
        }

        /// <summary>Every component of type T on an active object of the scene.</summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            var found = new List<T>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.activeInHierarchy) found.AddRange(go.GetComponents<T>());
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_keep, m_isAsset;
        bool m_activeSelf = true;
        public Transform transform;
        public string tag = "Untagged";

        /// <summary>A new object of the scene (or of an asset, while the host builds a prefab).</summary>
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        GameObject(string name, bool bare)
        {
            this.name = name;
            m_isAsset = Engine.s_buildingAsset;
            Engine.Register(this);
            if (!bare) Attach(new Transform());
        }

        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            m_activeSelf = value;
            // SetActive(true) runs Awake but never sends OnEnable, and SetActive(false) sends no
            // OnDisable. Unity calls both on enabled behaviours.
            if (value) Engine.Awaken(this);
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            if (c is Transform t)
            {
                if (transform != null) { m_components.Remove(transform); t.CopyFrom(transform); }
                transform = t;
                m_components.Insert(0, t);
            }
            else m_components.Add(c);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            Engine.Awaken(this);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_components)
            {
                if (c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in m_components.ToArray())
            {
                if (c is MonoBehaviour b) Engine.Call(b, methodName, value);
            }
        }

        /// <summary>
        /// The name is matched as a whole. Unity also accepts a path with '/' that walks down the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        /// <summary>
        /// Any tag is accepted, and an unknown one gives null. Unity throws for a tag that is not
        /// defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.tag == tag && go.activeInHierarchy) return go;
            }
            return null;
        }

        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(name, true) { tag = tag, m_activeSelf = m_activeSelf };
            map[this] = go;
            foreach (Component c in m_components)
            {
                Component copy = c is Transform t ? t.CopyPose() : c.CloneRaw();
                go.Attach(copy);
                map[c] = copy;
            }
            go.transform.AttachTo(parent);
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.CloneTree(go.transform, map);
            }
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject == null ? null : gameObject.transform; } }
        /// <summary>
        /// Only the getter is overridden, so setting a component's name changes its own hidden
        /// name. In Unity it would rename its game object.
        /// </summary>
        public override string name { get { return gameObject == null ? base.name : gameObject.name; } }
        public string tag { get { return gameObject.tag; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

        internal virtual Component CloneRaw()
        {
            // MemberwiseClone copies every field, private ones too, and leaves lists and arrays
            // shared with the original. Unity's Instantiate copies only serialised fields and
            // gives the clone its own copies of serialised collections.
            var c = (Component)MemberwiseClone();
            if (c is MonoBehaviour b) b.m_awoken = b.m_started = false;
            return c;
        }

        /// <summary>Points fields that refer into the original hierarchy at the clone's objects.</summary>
        internal void Remap(Dictionary<Object, Object> map)
        {
            for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only fields that hold an Object directly are redirected. References inside
                    // lists or arrays still point into the original hierarchy, unlike in Unity.
                    if (f.GetValue(this) is Object o && map.TryGetValue(o, out Object clone)) f.SetValue(this, clone);
                }
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started;

        public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
    }

    public class Transform : Component
    {
        Vector3 m_localPosition = Vector3.zero, m_localScale = Vector3.one;
        Quaternion m_localRotation = Quaternion.identity;
        Transform m_parent;
        readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        public Transform parent { get { return m_parent; } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }
        public Transform root { get { return m_parent == null ? this : m_parent.root; } }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            return position + rotation * Vector3.Scale(lossyScale, p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }

        /// <summary>Moves the transform under a new parent, keeping its world pose (Unity's default).</summary>
        public void SetParent(Transform parent)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            AttachTo(parent);
            position = pos;
            rotation = rot;
            Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
            m_localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
        }

        internal void AttachTo(Transform parent)
        {
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = parent;
            if (parent != null) parent.m_children.Add(this);
        }

        internal void Detach() { AttachTo(null); }

        public void Rotate(Vector3 eulers) { m_localRotation = m_localRotation * Quaternion.Euler(eulers); }

        public void Rotate(Vector3 axis, float angle) { m_localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis); }

        internal Transform CopyPose()
        {
            var t = (Transform)Activator.CreateInstance(GetType());
            t.CopyFrom(this);
            return t;
        }

        internal void CopyFrom(Transform other)
        {
            m_localPosition = other.m_localPosition;
            m_localRotation = other.m_localRotation;
            m_localScale = other.m_localScale;
        }
    }

    /// <summary>A UI object's transform.</summary>
    public class RectTransform : Transform
    {
    }
}
