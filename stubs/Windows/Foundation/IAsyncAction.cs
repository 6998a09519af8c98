// Stand-in for Windows.Foundation.IAsyncAction (WinRT), as the camera process (CameraProcess) uses it:
// awaited, or turned into a Task with AsTask.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public interface IAsyncAction
    {
        Task AsTask();
        TaskAwaiter GetAwaiter();
    }

    internal class AsyncAction : IAsyncAction
    {
        private readonly Task task;

        public AsyncAction(Task task)
        {
            this.task = task;
        }

        public static IAsyncAction Done()
        {
            return new AsyncAction(Task.FromResult(true));
        }

        public Task AsTask()
        {
            return task;
        }

        public TaskAwaiter GetAwaiter()
        {
            return task.GetAwaiter();
        }
    }
}
