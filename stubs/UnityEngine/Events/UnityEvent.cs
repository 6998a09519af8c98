// Stand-in for the Unity engine API: UnityEngine.Events (UnityAction, UnityEvent), and the editor's
// UnityEventTools, with which a scene saves a call to a method without arguments (or with a string argument) on an event.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() => listeners.Clear();

        // A copy for Instantiate: listeners on objects of the copied tree are pointed at their copies.
        internal UnityEventBase CloneFor(Dictionary<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate d in listeners)
                copy.listeners.Add(d.Target is UnityEditor.Events.StringCall s && map.TryGetValue(s.Call.Target, out object owner)
                    ? new UnityAction(new UnityEditor.Events.StringCall { Call = (UnityAction<string>)Delegate.CreateDelegate(s.Call.GetType(), owner, s.Call.Method), Argument = s.Argument }.Invoke)
                    : d.Target != null && map.TryGetValue(d.Target, out object target)
                    ? Delegate.CreateDelegate(d.GetType(), target, d.Method)
                    : d);
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction a in listeners.ToArray())
                a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in listeners.ToArray())
                if (d is UnityAction<T0> a)
                    a(arg0);
                else
                    ((UnityAction)d)();
        }
    }
}

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddVoidPersistentListener(UnityEngine.Events.UnityEventBase unityEvent, UnityEngine.Events.UnityAction call) => unityEvent.listeners.Add(call);
        public static void AddStringPersistentListener(UnityEngine.Events.UnityEventBase unityEvent, UnityEngine.Events.UnityAction<string> call, string argument) => unityEvent.listeners.Add(new UnityEngine.Events.UnityAction(new StringCall { Call = call, Argument = argument }.Invoke));
    }

    // A saved call with a string argument.
    internal sealed class StringCall
    {
        public UnityEngine.Events.UnityAction<string> Call;
        public string Argument;
        public void Invoke() => Call(Argument);
    }
}
