/*
 * Fallback IRemoteCaptureReceiver that writes the name of each callback to the console and ignores
 * any path argument. CameraControl uses it until SetCallbackObject installs another receiver.
 */
using System;

using RemotableCaptureManager;

namespace CameraProcess
{
    internal class DefaultCallbackReceiver : IRemoteCaptureReceiver
    {
        public void OnImageCancelled()
        {
            Console.WriteLine("OnImageCancelled");
        }

        public void OnImageRecorded(string path)
        {
            Console.WriteLine("OnImageRecorded");
        }

        public void OnVideoCancelled()
        {
            Console.WriteLine("OnVideoCancelled");
        }

        public void OnVideoRecordingEnd(string path)
        {
            Console.WriteLine("OnVideoRecordingEnd");
        }

        public void OnVideoRecordingStart(string path)
        {
            Console.WriteLine("OnVideoRecordingStart");
        }
    }
}
