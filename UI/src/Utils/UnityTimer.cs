/*
 * Implements ITimer as a MonoBehaviour that adds unscaled frame time in each Update and calls the
 * registered action once the total exceeds the interval. After firing, it restarts from zero or
 * stops, depending on AutoReset.
 */
using System;
using UnityEngine;

namespace Utils
{
    public class UnityTimer : MonoBehaviour, ITimer
    {
        private double time;
        private bool timerEnabled;
        private bool autoReset;
        private int interval;
        private Action elapsedAction;

        /// <summary>
        /// This property hides UnityEngine.Time inside the class, which is why Update writes the
        /// full name.
        /// </summary>
        public double Time
        {
            get { return time; }
        }

        private void Update()
        {
            if (timerEnabled)
            {
                time += UnityEngine.Time.unscaledDeltaTime;
                // time is in seconds and interval is a whole number, so an interval of 2 fires on
                // the first frame past two seconds.
                if (time > interval)
                {
                    if (elapsedAction != null)
                    {
                        elapsedAction();
                    }
                    if (autoReset)
                    {
                        ResetTimer();
                    }
                    else
                    {
                        // Stop keeps the accumulated time, which already exceeds the interval, so
                        // a later Start fires again on the next frame.
                        Stop();
                    }
                }
            }
        }

        private void ResetTimer()
        {
            time = 0;
        }

        /// <summary>
        /// Unity also calls a public Start as the MonoBehaviour start message, so the timer enables
        /// itself on its first frame without an explicit call.
        /// </summary>
        public void Start()
        {
            timerEnabled = true;
        }

        public void Stop()
        {
            timerEnabled = false;
        }

        public void Enable(bool enable)
        {
            timerEnabled = enable;
        }

        public bool IsEnabled()
        {
            return timerEnabled;
        }

        public void AutoReset(bool autoReset)
        {
            this.autoReset = autoReset;
        }

        public void SetInterval(int interval)
        {
            this.interval = interval;

        }

        public void RegisterElapsedAction(Action action)
        {
            elapsedAction = action;
        }
    }
}
