/*
 * Delivers callbacks to the remote client and runs submitted actions one at a time, in the order
 * they were submitted. Each action is wrapped in a task. That task starts directly when nothing
 * has been submitted yet; otherwise it is chained with ContinueWith to the previously submitted
 * task. Exceptions are printed on both paths and never reach the caller.
 */
using ZenvaRio;
using QuareNex.Generic;
using System;
using System.Threading.Tasks;
using RemotableLegoSdk;

namespace QuareNex.Wrapper
{
    internal class Invoker : IInvoker
    {
        RemotableLegoSdk.IEventSinkInvoker remoteUnityInvoker;

        private readonly object taskLock = new object();

        private Task lastTask;

        /// <summary>
        /// This counter is static and shared across instances, so each new Invoker logs its
        /// sequence number: the first logs 0, the second logs 1.
        /// </summary>
        private static int count;

        private const string Tag = "Wrapper:Invoker";
       
        public Invoker(RemotableLegoSdk.IEventSinkInvoker remoteUnityInvoker)
        {
            SdkLogger.I(Tag, string.Format("{0}: Setting up Remote Invoking into Unity", count));
            count++;

            this.remoteUnityInvoker = remoteUnityInvoker;
        }

        public void InvokeUnityMethod(Action<string> method, string data)
        {
            try
            {
                if (method == null) return;
          
                remoteUnityInvoker.Invoke(method, data);
            }
            catch (Exception exception)
            {
                Console.WriteLine("[InvokeUnityMethod] Exception caught: {0}", exception.ToString());
            }
        }

        public void InvokeOnUIThread(Action action)
        {
            try
            {
                if (action == null)
                {
                    return; // bail!
                }

                Task task = new Task(() => {
                    try
                    {
                        // Exceptions from the action are printed here, so the task always
                        // completes normally.
                        action();
                    }
                    catch (System.Exception exception)
                    {
                        Console.WriteLine("[InvokeOnUIThread] Deferred Task Exception caught: {0}", exception.ToString());
                    }
                });
                // The lock makes reading and replacing lastTask a single step, so two callers
                // cannot both chain onto the same previous task and then run in parallel.
                lock (taskLock)
                {
                    if (lastTask == null)
                    {
                        task.Start();
                    }
                    else
                    {
                        lastTask.ContinueWith(t => task.Start());
                    }
                    lastTask = task;
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("[InvokeOnUIThread] Exception caught: {0}", exception.ToString());
            }
        }
    }
}
