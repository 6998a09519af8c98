// Stand-in for the Unity engine API: the engine's player loop. It calls the message methods (Awake, OnEnable,
// Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, ...) by name, runs coroutines and Invoke timers,
// steps the 2D triggers, destroys objects at the end of the frame and stops on Application.Quit.
// The public members here are the entry points of the app's start.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class FrameLoop
    {
        static readonly List<GameObject> sceneObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Event> pendingEvents = new List<Event>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly object sync = new object();
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static bool quitRequested;
        static bool focusSent;

        class Timer
        {
            public MonoBehaviour owner;
            public string methodName;
            public float due;
        }

        // ---- entry points of the app's start ----

        /// <summary>Points Application.dataPath at <paramref name="dataPath"/>; streamingAssetsPath is its
        /// StreamingAssets folder and persistentDataPath is <paramref name="persistentDataPath"/> (default: its
        /// PersistentData folder). PlayerPrefs are kept in persistentDataPath/PlayerPrefs.txt.</summary>
        public static void SetDataFolder(string dataPath, string persistentDataPath = null)
        {
            Application.dataPath = Path.GetFullPath(dataPath).Replace('\\', '/').TrimEnd('/');
            Application.streamingAssetsPath = Application.dataPath + "/StreamingAssets";
            Application.persistentDataPath = Path.GetFullPath(persistentDataPath ?? Application.dataPath + "/PersistentData").Replace('\\', '/').TrimEnd('/');
            Directory.CreateDirectory(Application.persistentDataPath);
            PlayerPrefs.Reload();
        }

        /// <summary>Makes Resources.Load(path) return <paramref name="asset"/>. A GameObject registered here
        /// becomes a prefab asset: out of the scene, not updated, copied by Instantiate.</summary>
        public static void RegisterResource(string path, Object asset)
        {
            if (asset is GameObject go)
                go.isAsset = true;
            Resources.registered[path] = asset;
        }

        /// <summary>Creates a prefab asset (a GameObject outside the scene whose components get no Awake
        /// until copied by Instantiate), with a RectTransform when <paramref name="components"/> holds one.</summary>
        public static GameObject NewPrefab(string name, params Type[] components)
        {
            var go = new GameObject(name, components.Contains(typeof(RectTransform)), true);
            foreach (Type t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform))
                    go.AddComponent(t);
            return go;
        }

        /// <summary>Runs frames at about <paramref name="framesPerSecond"/> until Application.Quit,
        /// then sends OnApplicationQuit, destroys the scene and saves PlayerPrefs.</summary>
        public static void Run(int framesPerSecond = 60)
        {
            quitRequested = false;
            double frameTime = 1.0 / framesPerSecond;
            while (true)
            {
                double begin = clock.Elapsed.TotalSeconds;
                RunFrame();
                if (quitRequested)
                {
                    Application.cancelled = false;
                    Broadcast("OnApplicationQuit");
                    if (!Application.cancelled)
                        break;
                    quitRequested = false;
                }
                double rest = frameTime - (clock.Elapsed.TotalSeconds - begin);
                if (rest > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
            foreach (GameObject go in SceneObjects())
                if ((object)go.transformRef.parentRef == null)
                    DestroyNow(go);
            PlayerPrefs.Save();
        }

        /// <summary>Runs one frame: Start, FixedUpdate, 2D triggers, Update, Invoke timers, coroutines,
        /// LateUpdate, the canvases' layout, OnGUI (input events, Repaint), end-of-frame coroutines, due
        /// Destroy calls.</summary>
        public static void RunFrame()
        {
            Time.Advance();
            foreach (MonoBehaviour b in Behaviours())
                if (b.live && !b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            // Focus is sent only once, on the first frame; Unity sends OnApplicationFocus again
            // whenever the window gains or loses focus.
            if (!focusSent)
            {
                focusSent = true;
                Broadcast("OnApplicationFocus", true);
            }
            // FixedUpdate and the 2D physics step run exactly once per frame here; Unity runs them
            // on a fixed timestep, zero or more times per frame depending on elapsed time.
            Phase("FixedUpdate");
            Physics2D.Step();
            Phase("Update");
            RunTimers();
            RunCoroutines(false);
            Phase("LateUpdate");
            UI.Layout.Rebuild();
            RunGui();
            RunCoroutines(true);
            RunDestroys();
        }

        // ---- the scene ----

        internal static void Register(GameObject go)
        {
            lock (sync)
                sceneObjects.Add(go);
        }

        internal static GameObject[] SceneObjects()
        {
            lock (sync)
                return sceneObjects.ToArray();
        }

        static MonoBehaviour[] Behaviours()
        {
            lock (sync)
                return behaviours.ToArray();
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject>();
            void Walk(Transform t)
            {
                list.Add(t.owner);
                foreach (Transform child in t.children.ToArray())
                    Walk(child);
            }
            Walk(root.transformRef);
            return list;
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                lock (sync)
                    behaviours.Add(mb);
                Refresh(mb);
            }
        }

        // Brings a behaviour's state in line with its object: Awake once the object is active, then
        // OnEnable/OnDisable as it is enabled and active or not; coroutines stop on an inactive object.
        internal static void Refresh(MonoBehaviour b)
        {
            if (b.destroyed)
                return;
            bool active = b.owner.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
                if (b.destroyed)
                    return;
                active = b.owner.activeInHierarchy;
            }
            bool shouldLive = active && b.enabledFlag;
            if (shouldLive && !b.live)
            {
                b.live = true;
                Call(b, "OnEnable");
            }
            else if (!shouldLive && b.live)
            {
                b.live = false;
                Call(b, "OnDisable");
            }
            if (!active)
                StopCoroutines(b, c => true);
        }

        internal static void RefreshTree(GameObject root)
        {
            foreach (GameObject go in Subtree(root))
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb)
                        Refresh(mb);
        }

        internal static RectTransform ReplaceTransform(GameObject go)
        {
            Transform old = go.transformRef;
            var rt = new RectTransform { owner = go, parentRef = old.parentRef };
            rt.localPos = old.localPos;
            rt.localRot = old.localRot;
            rt.localScl = old.localScl;
            rt.children.AddRange(old.children);
            foreach (Transform child in rt.children)
                child.parentRef = rt;
            if ((object)old.parentRef != null)
                old.parentRef.children[old.parentRef.children.IndexOf(old)] = rt;
            go.components[go.components.IndexOf(old)] = rt;
            go.transformRef = rt;
            old.destroyed = true;
            return rt;
        }

        // ---- messages ----

        static void Phase(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b.live && b.started)
                    Call(b, message);
        }

        static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b.live)
                    Call(b, message, args);
        }

        static MethodInfo FindMethod(Type type, string name, int maxArgs)
        {
            var key = (type, name, maxArgs);
            lock (methods)
                if (methods.TryGetValue(key, out MethodInfo cached))
                    return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= maxArgs && !m.IsGenericMethodDefinition)
                    .OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
            lock (methods)
                methods[key] = found;
            return found;
        }

        // Calls a message method by name (private ones too); one that returns IEnumerator runs as a coroutine.
        internal static bool Call(MonoBehaviour b, string name, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), name, args.Length);
            if (m == null)
                return false;
            if (Invoke(b, m, args) is IEnumerator routine)
                StartCoroutine(b, routine);
            return true;
        }

        internal static object Invoke(MonoBehaviour b, string name, object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), name, args.Length);
            if (m != null)
                return Invoke(b, m, args);
            Debug.LogError("Method " + name + " not found on " + b.GetType().Name);
            return null;
        }

        static object Invoke(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(b, args.Take(m.GetParameters().Length).ToArray());
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void SendMessage(GameObject go, string name, object value)
        {
            bool received = false;
            if (go.activeInHierarchy)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed)
                        received |= value == null ? Call(mb, name) : Call(mb, name, value);
            if (!received)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void PostEvent(Event e)
        {
            lock (sync)
                pendingEvents.Add(e);
        }

        // An OnGUI pass for each queued input event, then Repaint; keys pressed for those events are released.
        static void RunGui()
        {
            Event[] events;
            lock (sync)
            {
                events = pendingEvents.ToArray();
                pendingEvents.Clear();
            }
            // Each queued event and the final Repaint get one OnGUI pass, and no Layout pass is
            // ever sent; Unity's IMGUI sends a Layout event before the others.
            foreach (Event e in events.Append(new Event { type = EventType.Repaint }))
            {
                Event.current = e;
                Phase("OnGUI");
            }
            Event.current = null;
            if (events.Length > 0)
                Input.ReleasePressedKeys();
        }

        // ---- coroutines and timers ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                return null;
            if (!owner.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { routine = routine, owner = owner };
            lock (sync)
                coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            lock (sync)
                foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner && match(c)).ToArray())
                {
                    c.done = true;
                    coroutines.Remove(c);
                }
        }

        static void Step(Coroutine c)
        {
            c.waitingOn = null;
            c.waitWhile = null;
            c.endOfFrame = false;
            c.resumeTime = 0f;
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || c.done)
            {
                c.done = true;
                lock (sync)
                    coroutines.Remove(c);
                return;
            }
            c.resumeFrame = Time.frameCount + 1;
            switch (c.routine.Current)
            {
                case WaitForSeconds w:
                    c.resumeTime = Time.time + w.seconds;
                    break;
                case WaitForEndOfFrame _:
                    c.endOfFrame = true;
                    c.resumeFrame = Time.frameCount;
                    break;
                case Coroutine nested:
                    c.waitingOn = nested;
                    break;
                case CustomYieldInstruction y:
                    c.waitWhile = () => y.keepWaiting;
                    break;
                case AsyncOperation op:
                    c.waitWhile = () => !op.isDone;
                    break;
                case IEnumerator e:
                    c.waitingOn = StartCoroutine(c.owner, e);
                    break;
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.done || c.endOfFrame != endOfFrame || Time.frameCount < c.resumeFrame)
                return false;
            if (c.resumeTime > 0f && Time.time < c.resumeTime)
                return false;
            if (c.waitingOn != null && !c.waitingOn.done)
                return false;
            return c.waitWhile == null || !c.waitWhile();
        }

        static void RunCoroutines(bool endOfFrame)
        {
            Coroutine[] running;
            lock (sync)
                running = coroutines.ToArray();
            foreach (Coroutine c in running)
                if (Ready(c, endOfFrame))
                    Step(c);
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time)
        {
            lock (sync)
                timers.Add(new Timer { owner = owner, methodName = methodName, due = Time.time + time });
        }

        static void RunTimers()
        {
            Timer[] due;
            lock (sync)
            {
                due = timers.Where(t => t.due <= Time.time).ToArray();
                timers.RemoveAll(t => t.due <= Time.time);
            }
            foreach (Timer t in due)
                if (t.owner)
                    Invoke(t.owner, t.methodName, new object[0]);
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            lock (sync)
                pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            KeyValuePair<Object, float>[] due;
            lock (sync)
            {
                due = pendingDestroys.Where(p => p.Value <= Time.time).ToArray();
                pendingDestroys.RemoveAll(p => p.Value <= Time.time);
            }
            foreach (var p in due)
                DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            switch (obj)
            {
                case GameObject go:
                    List<GameObject> all = Subtree(go);
                    foreach (GameObject g in all)
                        foreach (Component c in g.components.ToArray())
                            if (c is MonoBehaviour mb && mb.live)
                            {
                                mb.live = false;
                                Call(mb, "OnDisable");
                            }
                    foreach (GameObject g in all)
                    {
                        foreach (Component c in g.components.ToArray())
                            DestroyComponent(c);
                        g.destroyed = true;
                        lock (sync)
                            sceneObjects.Remove(g);
                    }
                    go.transformRef.parentRef?.children.Remove(go.transformRef);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.owner.components.Remove(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.live)
                {
                    mb.live = false;
                    Call(mb, "OnDisable");
                }
                if (mb.awoken)
                    Call(mb, "OnDestroy");
                StopCoroutines(mb, x => true);
                lock (sync)
                    timers.RemoveAll(t => t.owner == (object)mb);
                lock (sync)
                    behaviours.Remove(mb);
            }
            c.destroyed = true;
        }
    }

    public static class Time
    {
        static double last = -1;

        public static float time { get; private set; }
        // The time scale is never set: scaled and unscaled time are one.
        public static float deltaTime => unscaledDeltaTime;
        public static float unscaledDeltaTime { get; private set; }
        public static float timeSinceLevelLoad => time;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)FrameLoop.clock.Elapsed.TotalSeconds;

        internal static void Advance()
        {
            double now = FrameLoop.clock.Elapsed.TotalSeconds;
            unscaledDeltaTime = last < 0 ? 0.02f : (float)Math.Min(now - last, 1.0 / 3.0);
            last = now;
            time += deltaTime;
            frameCount++;
        }
    }
}
