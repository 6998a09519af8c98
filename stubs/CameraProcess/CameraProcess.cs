// Stand-in for the camera child process (CameraProcess: a WPF window showing a camera
// preview), which does not run here. It joins the app through ClientInterprocessHandle like the
// real child and serves IRemoteCaptureManager as "RemoteCaptureManager", standing in for a
// machine with two cameras: it shows nothing, a photo is a blank JPEG written where the app asked,
// a recording is the file the real process creates for it, and each is reported to the app's
// receiver as CameraControl reports it.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Remoting;
using System.Threading;

using InterprocessUtils;
using RemotableCaptureManager;

namespace CameraProcess
{
    public static class Program
    {
        public static void Main()
        {
            // Ends the process unless started by a host.
            ClientInterprocessHandle ipcHandle = new ClientInterprocessHandle("Camera");

            RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteCaptureManager), "RemoteCaptureManager", WellKnownObjectMode.Singleton);
            ipcHandle.NotifyAllAdvertisingIsDone();

            // The handle ends this process when the host exits.
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public class RemoteCaptureManager : MarshalByRefCustom, IRemoteCaptureManager
    {
        private static readonly string[] Cameras = { "Front camera", "Back camera" };

        private readonly object sync = new object();
        private IRemoteCaptureReceiver receiver;
        private int cameraIndex;
        private bool sessionRunning;
        private bool shown;
        /// <summary>
        /// The file of the recording in progress, or null.
        /// </summary>
        private string videoPath;
        private int unityWidth = 1024, unityHeight = 768;
        private int x, y, width, height;

        public void SetCallbackObject(IRemoteCaptureReceiver obj)
        {
            receiver = obj;
        }

        public void SetUnityDimensions(int width, int height)
        {
            unityWidth = width;
            unityHeight = height;
        }

        public void SetLivePreviewPosition(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            Logger.Log("Preview at " + x + "," + y + " " + width + "x" + height + " of " + unityWidth + "x" + unityHeight);
        }

        public void StartCaptureSession()
        {
            lock (sync)
            {
                if (sessionRunning)
                    StopCaptureSession();

                sessionRunning = true;
                shown = true;
                Logger.Log("Previewing " + Cameras[cameraIndex]);
            }
        }

        public void StopCaptureSession()
        {
            lock (sync)
            {
                if (!sessionRunning)
                    return;

                // An active recording ends as cancelled.
                if (videoPath != null)
                    StopRecording("", "");

                sessionRunning = false;
                shown = false;
            }
        }

        public void ToggleFrontBackCamera()
        {
            lock (sync)
            {
                cameraIndex = (cameraIndex + 1) % Cameras.Length;
                if (sessionRunning)
                    StopCaptureSession();
                StartCaptureSession();
            }
        }

        public void CaptureImage(string projectDataPath)
        {
            lock (sync)
            {
                if (!sessionRunning)
                {
                    receiver.OnImageCancelled();
                    return;
                }

                string path = projectDataPath + Guid.NewGuid().ToString() + ".jpg";
                try
                {
                    using (Bitmap photo = new Bitmap(640, 480))
                    {
                        using (Graphics graphics = Graphics.FromImage(photo))
                            graphics.Clear(Color.White);
                        photo.Save(path, ImageFormat.Jpeg);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log("Photo failed: " + ex.Message, Logger.LogLevel.Error);
                    receiver.OnImageCancelled();
                    return;
                }

                receiver.OnImageRecorded(path);
            }
        }

        public void StartRecording(string projectDataPath)
        {
            lock (sync)
            {
                if (!sessionRunning || videoPath != null)
                {
                    receiver.OnVideoCancelled();
                    return;
                }

                try
                {
                    string path = Path.GetFullPath(projectDataPath + Guid.NewGuid().ToString() + ".mp4");
                    File.Open(path, FileMode.Create).Close();
                    videoPath = path;
                    // The receiver gets the folder prefix, not the file path.
                    receiver.OnVideoRecordingStart(projectDataPath);
                }
                catch (Exception ex)
                {
                    Logger.Log("StartRecording failed: " + ex, Logger.LogLevel.Error);
                }
            }
        }

        public void StopRecording(string projectDataPath, string projectSavePath)
        {
            lock (sync)
            {
                if (!sessionRunning || videoPath == null)
                    return;

                string path = videoPath;
                videoPath = null;

                if (String.IsNullOrEmpty(projectDataPath))
                {
                    receiver.OnVideoCancelled();
                    return;
                }

                // The end is reported first; the thumbnail photo follows, as the real capture
                // finishes it later.
                receiver.OnVideoRecordingEnd(path);
                CaptureImage(projectSavePath);
            }
        }
    }
}
