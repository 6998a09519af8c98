/*
 * Contract for scheduling an action, together with a start time passed to the dispatcher.
 */
using System;

namespace Execution
{
    public interface IDispatcher
    {
        void DispatchAction(Action action, DateTime initialStartTime);
    }
}
