// Stand-in for UnityEngine.GameObject and Component: components, activation (activeSelf, activeInHierarchy with
// Awake/OnEnable/OnDisable sent as Unity sends them), component lookups, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool dontDestroy;
        Transform transformField;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, true) { }
        public GameObject(string name, params Type[] types) : this(name, types.Contains(typeof(RectTransform)), true)
        {
            foreach (Type t in types) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        internal GameObject(string name, bool rect, bool register)
        {
            this.name = name;
            transformField = rect ? new RectTransform() : new Transform();
            transformField.gameObjectField = this;
            components.Add(transformField);
            if (register) Engine.roots.Add(transformField);
        }

        public Transform transform { get { return transformField; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfField; } }
        public bool activeInHierarchy { get { return !destroyed && activeSelfField && (transformField.parentField == null || transformField.parentField.gameObject.activeInHierarchy); } }
        /// <summary>
        /// The tag starts as null in this stub, unlike Unity, where a new object's tag is
        /// "Untagged". Any string is also taken here, while Unity throws when a tag is set that is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            bool now = activeInHierarchy;
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }

        internal void BecomeRect()
        {
            if (transformField is RectTransform) return;
            RectTransform rect = new RectTransform();
            rect.CopyFrom(transformField);
            rect.gameObjectField = this;
            components[0] = rect;
            foreach (Transform child in rect.children) child.parentField = rect;
            int root = Engine.roots.IndexOf(transformField);
            if (root >= 0) Engine.roots[root] = rect;
            else rect.parentField.children[rect.parentField.children.IndexOf(transformField)] = rect;
            transformField = rect;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) { BecomeRect(); return transformField; }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1 })
                    if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectField = this;
            components.Add(c);
            if (activeInHierarchy) Engine.ActivateComponent(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component own = GetComponent(type);
            if (own != null) return own;
            foreach (Transform child in transformField.children)
            {
                if (!includeInactive && !child.gameObject.activeInHierarchy) continue;
                Component found = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (found != null) return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive, true);
            return found.ToArray();
        }
        void CollectInChildren<T>(List<T> found, bool includeInactive, bool first)
        {
            if (!first && !includeInactive && !activeInHierarchy) return;
            if (first && !includeInactive && !activeInHierarchy) return;
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transformField.children) child.gameObject.CollectInChildren(found, includeInactive, false);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transformField; t != null; t = t.parentField)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>Active objects only, by name or by a path from a root ("a/b/c").</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (Transform root in Engine.roots.ToList())
                {
                    if (root.name != parts[0]) continue;
                    Transform t = root.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Engine.AllGameObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed) Messages.Send(mb, methodName, value);
        }
        /// <summary>
        /// The options argument is ignored in this stub, so RequireReceiver and DontRequireReceiver
        /// act the same. In Unity, RequireReceiver logs an error when no script on the object has
        /// the named method.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value); }
        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null); }
        public void SendMessageUpwards(string methodName, object value)
        {
            for (Transform t = transformField; t != null; t = t.parentField) t.gameObject.SendMessage(methodName, value);
        }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { SendMessageUpwards(methodName, value); }
    }

    public class Component : Object
    {
        internal GameObject gameObjectField;

        public GameObject gameObject { get { return gameObjectField; } }
        public Transform transform { get { return gameObjectField.transform; } }
        public override string name { get { return gameObjectField != null ? gameObjectField.name : base.name; } set { gameObjectField.name = value; } }
        public string tag { get { return gameObjectField.tag; } set { gameObjectField.tag = value; } }

        public T GetComponent<T>() { return gameObjectField.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObjectField.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObjectField.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObjectField.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectField.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObjectField.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectField.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObjectField.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { gameObjectField.SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value) { gameObjectField.SendMessage(methodName, value); }
        public void SendMessageUpwards(string methodName, object value) { gameObjectField.SendMessageUpwards(methodName, value); }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (gameObjectField == null || !gameObjectField.activeInHierarchy) return;
                if (value) Engine.ActivateComponent(this);
                else Engine.DisableComponent(this);
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && gameObjectField.activeInHierarchy; } }
    }
}
