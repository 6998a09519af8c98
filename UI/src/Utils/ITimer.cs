/*
 * Abstracts a timer: interval, auto-reset, enable flag, start and stop, and an action for elapsed
 * ticks.
 */
using System;

namespace Utils
{
	public interface ITimer
	{
		void Start();
		void Stop();
		void Enable(bool enable);
		bool IsEnabled();
		void AutoReset(bool autoReset);
		void SetInterval(int interval);
		void RegisterElapsedAction(Action action);
	}
}
