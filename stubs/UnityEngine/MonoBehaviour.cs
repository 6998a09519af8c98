// Stand-in for the Unity engine API: MonoBehaviour, coroutines and their yield instructions, Invoke.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool live;

        public Coroutine StartCoroutine(IEnumerator routine) => FrameLoop.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => FrameLoop.StopCoroutines(this, c => c == routine);
        public void StopAllCoroutines() => FrameLoop.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => FrameLoop.AddInvoke(this, methodName, time);
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        // What the routine waits for: a frame number, a time, a nested coroutine, a polled condition or the end of the frame.
        internal int resumeFrame;
        internal float resumeTime;
        internal Coroutine waitingOn;
        internal Func<bool> waitWhile;
        internal bool endOfFrame;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation
    {
        // Every operation here completes at once.
        public bool isDone => true;
    }
}
