/*
 * Registers a remoting tracking handler that prints a timestamped line whenever a remoted object
 * is disconnected. Marshaling and unmarshaling notifications are received and ignored.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Services;

namespace ProcessHelpers
{
    public class MemoryTracker : ITrackingHandler
    {
        public static void Register()
        {
            TrackingServices.RegisterTrackingHandler(new MemoryTracker());
        }

        public void DisconnectedObject(Object obj)
        {
            Console.WriteLine("Tracker: Disconnect {0} at {1}", obj, DateTime.Now);
        }

        public void MarshaledObject(Object obj, ObjRef or)
        {
        }

        public void UnmarshaledObject(Object obj, ObjRef or)
        {
        }
    }
}
