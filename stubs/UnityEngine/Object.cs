// Stand-in for the Unity engine API: UnityEngine.Object (destroyed objects equal null), Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;

        [NonSerialized] internal bool destroyed;
        [NonSerialized] int instanceId = Interlocked.Increment(ref lastId);
        internal string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        public int GetInstanceID() => instanceId;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;

        // A shallow copy for assets; scene objects go through Instantiation.
        internal virtual Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.destroyed = false;
            copy.instanceId = Interlocked.Increment(ref lastId);
            return copy;
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj)
                FrameLoop.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => FrameLoop.DestroyNow(obj);

        /// <summary>
        /// The body is empty, so the object gets no special treatment when scenes change, unlike
        /// Unity, where it is moved so that it survives scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static Object Instantiate(Object original) => Instantiation.Clone(original, null, false);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var clone = Instantiation.Clone(original, null, false);
            Transform t = clone is GameObject g ? g.transform : (clone as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiation.Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiation.Clone(original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);

        // Like the engine: only components of active objects in the scene are found.
        public static T[] FindObjectsOfType<T>() where T : Object => FindAll(typeof(T)).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type type) => FindAll(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindAll(typeof(T)).FirstOrDefault();

        static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in FrameLoop.SceneObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.components.ToArray())
                    if (type.IsInstanceOfType(c) && c)
                        yield return c;
            }
        }
    }
}
