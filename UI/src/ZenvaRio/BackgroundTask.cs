/*
 * Runs one overridable job on a worker thread and lets the main thread poll for its end. Start
 * clears the done flag and launches Run, which calls DoBackgroundTask and then sets the flag.
 * Update, or the WaitFor coroutine, sees the flag on the main thread and calls OnFinished. The
 * flag is the only state shared between the threads, and it is read and written under doneLock.
 */
using System;
using System.Threading;
using System.Collections;
using UnityEngine;

// Unity Forum: http://forum.unity3d.com/threads/stupid-game-thread-timing-issues.216778/

// main thread updates results from the co-thread
// get the result from a function, and get progress
// from internal values.

namespace ZenvaRio
{
    public class BackgroundTask
    {
        /// <summary>
        /// Assigned by Start; every Start creates a new thread.
        /// </summary>
        Thread m_Thread = null;
        // wrap interlocked where needed
        public bool IsDone
        {
            get
            {
                bool tmp;
                lock (doneLock)
                {
                    tmp = isDone;
                }
                return tmp;
            }
            set
            {
                lock (doneLock)
                {
                    isDone = value;
                }
            }
        }

        public virtual void Start()
        {
            IsDone = false;
            m_Thread = new Thread(Run);
            m_Thread.Start();
        }

        public virtual void Abort()
        {
            m_Thread.Abort();
        }

        protected virtual void DoBackgroundTask()
        {
        }

        protected virtual void OnFinished()
        {
        }

        // may also be wrapped in interlocking
        bool isDone = true;
        /// <summary>
        /// IsDone takes this lock for both reads and writes of isDone, which starts as true before
        /// any Start.
        /// </summary>
        object doneLock = new object();

        /// <summary>
        /// Once the job is done, every call returns true and calls OnFinished again, so callers
        /// should stop polling after the first true.
        /// </summary>
        public virtual bool Update()
        {
            if (IsDone)
            {
                OnFinished();
                return true;
            }
            return false;
        }

        public IEnumerator WaitFor()
        {
            while (!Update())
            {
                yield return null;
            }
        }

        /// <summary>
        /// Exceptions from the job are dropped here, so IsDone still becomes true after a failure.
        /// </summary>
        void Run()
        {
            try
            {
                DoBackgroundTask();
            }
            catch (Exception) { }
            IsDone = true;
        }
    }
}
