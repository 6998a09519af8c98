/*
 * Awaits a task but throws TimeoutException if it has not finished within the given milliseconds.
 */
using System;
using System.Threading.Tasks;

namespace QuareNex.Helpers
{
    static class TaskExtensions
    {
        public static async Task TimeoutAfter(this Task task, int millisecondsTimeout)
        {
            using ( var cts = new System.Threading.CancellationTokenSource()) {
                if ( task == await Task.WhenAny ( task, Task.Delay ( millisecondsTimeout, cts.Token ) ) ) {
                    // Cancelling stops the unused delay timer; the awaited task itself is never
                    // cancelled on timeout.
                    cts.Cancel ();
                    // Awaiting again rethrows any exception from the finished task.
                    await task;
                }
                else {
                    throw new TimeoutException ();
                }
            }
        }
    }
}
