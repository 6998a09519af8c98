/*
 * Delays queued actions and runs them from Unity's per-frame loop. DispatchAction stores each
 * action with a start time. Each Update runs and drops every action whose start time is more than
 * MinimalBlockExecutionTime milliseconds past, then ticks the shared WaitForController.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Model;

namespace Execution
{
    public class Dispatcher : MonoBehaviour, IDispatcher
    {   
        private const int MinimalBlockExecutionTime = 300;

        public void Initialize()
        {
        }

		public void Update()
		{
			if (ExecuteOnMainThread.Count > 0)
			{
				// Walks from the end so that removing an entry doesn't shift the ones still to be
				// visited.
				for (int i = ExecuteOnMainThread.Count - 1; i > -1; i--)
				{
					DispatchedAction dispatchedAction = ExecuteOnMainThread[i];

					// Example: an action stamped at 0 ms waits for the first frame that falls
					// after 300 ms.
					if (DateTime.Now.Subtract(dispatchedAction.TimeStamp).TotalMilliseconds > MinimalBlockExecutionTime)
					{
						dispatchedAction.Action();
						ExecuteOnMainThread.Remove(dispatchedAction);
					}
				}
			}
			Model.WaitForController.Instance.Tick();
		}

        public class DispatchedAction
        {
            public DateTime TimeStamp { get; private set; }

            public Action Action { get; private set; }

            public DispatchedAction(Action action, DateTime InstructionStartedTime)
            { 
                this.TimeStamp = InstructionStartedTime;
                this.Action = action;
            }
        }

        public void DispatchAction(Action action, DateTime initialStartTime)
        {
			ExecuteOnMainThread.Add(new DispatchedAction(action, initialStartTime));
        }

		private readonly List<DispatchedAction> ExecuteOnMainThread = new List<DispatchedAction>();
    }
}
