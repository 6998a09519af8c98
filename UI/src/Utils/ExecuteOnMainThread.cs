using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace DoOnMainThread
{
    /// <summary>
    /// Runs actions queued from any thread on the main thread: each frame, Update runs those queued
    /// before it started, in order. One instance must be in the scene.
    /// </summary>
    public class ExecuteOnMainThread : MonoBehaviour
    {
        private static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

        public static void Enqueue(Action action)
        {
            queue.Enqueue(action);
        }

        void Update()
        {
            Action action;
            for (int count = queue.Count; count > 0 && queue.TryDequeue(out action); count--)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
