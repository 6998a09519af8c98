// Stand-in for the Unity engine API: Object.Instantiate as a deep copy of an object tree. Serialized fields
// are copied (public or [SerializeField], of serializable types); references into the copied tree point at
// the copy; then the copy's Awake/OnEnable run as it becomes active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine.Events;

namespace UnityEngine
{
    static class Instantiation
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
                return original.CloneAsset();

            var map = new Dictionary<object, object>();
            GameObject root = CopyTree(source.transformRef, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
                CopyFields(pair.Key, pair.Value, map, 0);

            Transform rt = root.transformRef;
            if (parent != null)
            {
                rt.parentRef = parent;
                parent.children.Add(rt);
            }
            if (parent == null || worldPositionStays)
            {
                rt.position = source.transformRef.position;
                rt.rotation = source.transformRef.rotation;
            }
            root.isAsset = false;
            FrameLoop.RefreshTree(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(Transform t, Dictionary<object, object> map)
        {
            GameObject src = t.owner;
            // Each copy starts out of the scene, like an asset, until its fields are copied and it is placed.
            var go = new GameObject(src.name, t is RectTransform, true) { tag = src.tag, layer = src.layer, activeSelfFlag = src.activeSelfFlag };
            map[src] = go;
            map[t] = go.transformRef;
            foreach (Component c in src.components)
                if (!(c is Transform) && !c.destroyed)
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(copy);
                    map[c] = copy;
                }
            foreach (Transform child in t.children)
            {
                GameObject childCopy = CopyTree(child, map);
                childCopy.transformRef.parentRef = go.transformRef;
                go.transformRef.children.Add(childCopy.transformRef);
                childCopy.isAsset = false;
            }
            foreach (Component c in go.components)
                if (c is MonoBehaviour mb)
                    FrameLoop.Added(mb);
            return go;
        }

        static bool OwnType(Type t) => t.Assembly == typeof(Object).Assembly;

        // The engine serializes the app's own [Serializable] types by value, not the framework's (Dictionary, ...).
        static bool Custom(Type t) => t.IsSerializable && !(t.Namespace ?? "").StartsWith("System");

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            if (src is GameObject)
                return;
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsNotSerialized || f.IsLiteral)
                        continue;
                    // The stand-in's own fields hold the built-in components' state; the app's follow the engine's rules.
                    if (!OwnType(t) && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !Serializable(f.FieldType)))
                        continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
        }

        static bool Serializable(Type t)
        {
            // A jagged array or a List of Lists passes this check and is copied here, while
            // Unity's serializer does not serialize such nested collections.
            if (t.IsArray)
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && (OwnType(t) || Custom(t)))
                || (t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && (Custom(t) || OwnType(t)));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                // A null field of a serializable custom class stays null in the copy, while
                // Unity's serializer gives such a field a new instance of that class.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out object mapped) ? mapped : o;
                case string _:
                    return v;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        array.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return array;
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object item in list)
                        copy.Add(CopyValue(item, map, depth));
                    return copy;
                case UnityEventBase e:
                    return e.CloneFor(map);
                case Delegate _:
                    return v;
            }
            Type t = v.GetType();
            // Past depth 10, this stub returns the same instance, so the source and the copy share
            // it; Unity's serializer stops at that depth and does not carry the deeper data into
            // the copy.
            if (t.IsPrimitive || t.IsEnum || depth >= 10 || !(Custom(t) || OwnType(t)) || (t.IsValueType && OwnType(t)))
                return v;
            // A serializable class or struct is copied by value, like the engine's serializer does.
            object result = FormatterServices.GetUninitializedObject(t);
            CopyFields(v, result, map, depth + 1);
            return result;
        }
    }
}
