// Stand-in for the Unity engine API: GameObject (components, active state, tags, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform transformRef;
        [NonSerialized] internal bool isAsset;
        internal bool activeSelfFlag = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)), false)
        {
            foreach (Type t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform))
                    AddComponent(t);
        }

        internal GameObject(string name, bool rectTransform, bool asset)
        {
            objectName = name;
            isAsset = asset;
            transformRef = rectTransform ? new RectTransform() : new Transform();
            Attach(transformRef);
            FrameLoop.Register(this);
        }

        public Transform transform => transformRef;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity throws when a tag that is not
        /// defined in the project is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => activeSelfFlag;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfFlag)
                    return false;
                Transform p = transformRef.parentRef;
                return (object)p == null ? !isAsset : p.owner.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
                return;
            activeSelfFlag = value;
            FrameLoop.RefreshTree(this);
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform))
                return transformRef;
            if (type == typeof(RectTransform))
                return transformRef as RectTransform ?? FrameLoop.ReplaceTransform(this);
            // Only the first type of each RequireComponent is added here; Unity also adds the
            // second and third types the attribute names.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null)
                    AddComponent(req.m_Type0);
            // There is no DisallowMultipleComponent check, so another instance is always added,
            // while Unity refuses to add a second one.
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            FrameLoop.Added(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        IEnumerable<Component> All(Type type) => components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive) => InChildren(type, includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            foreach (GameObject go in FrameLoop.Subtree(this))
                if (includeInactive || go.activeInHierarchy)
                    foreach (Component c in go.All(type))
                        yield return c;
        }

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transformRef; (object)t != null; t = t.parentRef)
                if (t.owner.activeInHierarchy)
                    foreach (Component c in t.owner.All(type))
                        return c;
            return null;
        }

        public void SendMessage(string methodName, object value) => FrameLoop.SendMessage(this, methodName, value);

        // Active objects only, like the engine; a name with '/' is a path from a root object.
        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split('/');
            foreach (GameObject go in FrameLoop.SceneObjects())
            {
                if (!go.activeInHierarchy || go.name != path[0] || (path.Length > 1 && (object)go.transformRef.parentRef != null))
                    continue;
                if (path.Length == 1)
                    return go;
                Transform t = go.transformRef.Find(string.Join("/", path, 1, path.Length - 1));
                if (t != null && t.gameObject.activeInHierarchy)
                    return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => FrameLoop.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
    }
}
