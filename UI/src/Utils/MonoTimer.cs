/*
 * Adapts System.Timers.Timer to ITimer and calls one registered action on each Elapsed event; that
 * event is raised on a thread-pool thread, not on Unity's main thread.
 */
using System;
using System.Timers;

namespace Utils
{
    public class MonoTimer : ITimer
    {
        private Timer timer;
        private Action elapsedAction;

        public MonoTimer(int interval)
        {
            // Interval is in milliseconds; the new timer stays disabled until Start or
            // Enable(true).
            timer = new Timer(interval);
            timer.Elapsed += ElapsedHandler;
        }

        private void ElapsedHandler(object sender, ElapsedEventArgs e)
        {
            if (elapsedAction != null)
            {
                elapsedAction();
            }
        }

        public void Start()
        {
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }

        public void Enable(bool enable)
        {
            timer.Enabled = enable;
        }

        public bool IsEnabled()
        {
            return timer.Enabled;
        }

        public void AutoReset(bool autoReset)
        {
            timer.AutoReset = autoReset;
        }

        public void SetInterval(int interval)
        {
            timer.Interval = interval;
        }

        public void RegisterElapsedAction(Action action)
        {
            // Replaces any earlier action instead of adding another, so only the last one
            // registered runs.
            elapsedAction = action;
        }
    }
}
