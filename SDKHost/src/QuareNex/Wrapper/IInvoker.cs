/*
 * Runs a string callback, or an action on the UI thread.
 */
using System;

namespace QuareNex.Wrapper
{
    public interface IInvoker
    {
        void InvokeUnityMethod(Action<string> method, string data);

        void InvokeOnUIThread(Action action);
    }
}
