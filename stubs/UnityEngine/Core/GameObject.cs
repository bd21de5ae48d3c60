// Stand-in for UnityEngine.GameObject (Unity engine): components, activation with Unity's
// Awake/OnEnable/OnDisable messages, layers, and component lookups. Own implementation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal bool m_ActiveSelf = true;
        /// <summary>True for assets (prefab templates from Resources or bundles): they get no messages.</summary>
        [NonSerialized] internal bool m_IsAsset;
        /// <summary>
        /// Layer is a plain field with no range check here, while Unity accepts only layers 0 to 31
        /// and logs an error for any other value.
        /// </summary>
        [NonSerialized] public int layer;
        /// <summary>
        /// Tag is a plain field that takes any string here, while Unity throws when a tag is set
        /// that is not defined in the tag manager.
        /// </summary>
        [NonSerialized] public string tag = "Untagged";

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_IsAsset = asset;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!asset) EngineLoop.RegisterRoot(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || m_IsAsset) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now) EngineLoop.ActivationChanged(this, now);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return UseRectTransform();
            Component c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c);
            SceneCloner.FillSerializedDefaults(c);
            if (activeInHierarchy) EngineLoop.AwakeComponent(c);
            return c;
        }
        /// <summary>Makes the object's transform a RectTransform (uGUI objects have one), keeping its place in the hierarchy.</summary>
        internal RectTransform UseRectTransform()
        {
            if (m_Transform is RectTransform rt) return rt;
            Transform old = m_Transform;
            rt = new RectTransform();
            rt.m_GameObject = this;
            rt.CopyLocal(old);
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            foreach (Transform c in old.m_Children) { c.m_Parent = rt; rt.m_Children.Add(c); }
            old.m_Children.Clear();
            m_Components[0] = rt;
            m_Transform = rt;
            return rt;
        }
        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(m_Transform, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.m_GameObject.m_ActiveSelf) return;
            foreach (Component c in t.m_GameObject.m_Components)
                if (!c.m_Destroyed && c is T x) list.Add(x);
            foreach (Transform ch in t.m_Children) Collect(ch, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy && !t.m_GameObject.m_IsAsset) continue;
                T c = t.m_GameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        /// <summary>
        /// A message that no component handles is dropped silently here, while Unity's default
        /// SendMessage logs an error when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) Messages.Call(mb, methodName, value);
        }

        internal override void DestroyNow() { EngineLoop.DestroyGameObject(this); }
        internal override Object CloneObject() { return Instantiate(this); }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject == null ? null : m_GameObject.m_Transform; } }
        public override string name
        {
            get { return m_GameObject == null ? base.name : m_GameObject.name; }
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }
        /// <summary>
        /// Only compares the strings, while Unity's CompareTag also reports an error for a tag that
        /// is not defined.
        /// </summary>
        public bool CompareTag(string t) { return m_GameObject.tag == t; }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        internal override void DestroyNow() { EngineLoop.DestroyComponent(this); }
        internal override Object CloneObject() { return Instantiate(this); }
        /// <summary>Called when the component's object becomes active or inactive in the hierarchy (engine components hook here).</summary>
        internal virtual void OnEngineActivate(bool active) { }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && m_GameObject != null && m_GameObject.activeInHierarchy && !m_Destroyed)
                    EngineLoop.EnabledChanged(mb, value);
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
    }
}
