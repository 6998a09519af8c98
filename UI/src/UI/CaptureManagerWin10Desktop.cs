/*
 * Runs camera capture on Windows desktop through a separate child process reached by .NET
 * remoting. The first construction starts that process, gets a proxy for its capture manager and
 * hands it a RemoteCaptureReceiver. This state is held in static fields, so later instances reuse
 * it. Capture calls are forwarded to the proxy and return false while no proxy exists. The child
 * reports results on RemoteCaptureReceiver, which clears the shared waiting flags and queues each
 * result through DoOnMainThread to the Receiver found in StartCaptureSession, so
 * StartCaptureSession must run before any capture. The pickers call a native library instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Debug = UnityEngine.Debug;
using InterprocessUtils;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.Rendering;
using System.Runtime.Remoting;
using Managers;
using Model.Project;
using Services;

namespace UI
{
    public class CaptureManagerWin10Desktop : ICaptureManager
    {
        private static bool isInit = false;

        /// <summary>
        /// Proxy for the capture manager in the child process. It is replaced after each restart,
        /// and while it is null each capture interface call returns false.
        /// </summary>
        private static RemotableCaptureManager.IRemoteCaptureManager rcm;
        private static HostInterprocessHandle ipcHandle;

        //These dll funcs interface with the work we did in how we get images and now also videos into the project
        //in a win32 or win64 based
        [DllImport("OpenFileWin", EntryPoint = "GetImageURL", CharSet = CharSet.Ansi)]
        public static extern System.IntPtr GetImageURL(string projectDirectory);

        [DllImport("OpenFileWin", EntryPoint = "GetVideoURLWinDesktop", CharSet = CharSet.Ansi)]
        public static extern System.IntPtr GetVideoURLWinDesktop(string projectDirectory);


        /// <summary>
        /// Scene object that receives capture results. StartCaptureSession sets it through
        /// FindObjectOfType, and it is read by RemoteCaptureReceiver and OnProcessClosed when their
        /// queued actions run.
        /// </summary>
        public static CaptureToolPluginCallbackReceiver Receiver { get; private set; }

        private RemoteCaptureReceiver RemoteCallbackObject = new RemoteCaptureReceiver();

        public CaptureManagerWin10Desktop()
        {
            // isInit is static, so the process setup runs only once. Later constructions keep the
            // existing process, proxy and event handlers.
            if (isInit)
            {
                return;
            }


            ipcHandle = new HostInterprocessHandle("Camera", Application.dataPath +
                "/StreamingAssets" + "/LocalServices/" + "WeDo 2.0_Camera" + ".exe");

            ipcHandle.RegisterRemoteCommChannel(36889);
            ipcHandle.RestartChildIfCrashes = true;
            ipcHandle.StartRemotableProcess();


            ipcHandle.OnChildProcessRestarted += OnProcessRestarted;
            ipcHandle.OnChildProcessClosed += OnProcessClosed;

            RemotingConfiguration.RegisterWellKnownServiceType(
    typeof(RemoteCaptureReceiver),
    "CaptureReceiver",
    WellKnownObjectMode.Singleton);

            rcm = (RemotableCaptureManager.IRemoteCaptureManager)ipcHandle.GetRemoteObject(typeof(RemotableCaptureManager.IRemoteCaptureManager), "RemoteCaptureManager");
            rcm.SetCallbackObject(RemoteCallbackObject);
            // Sends the current screen size so the child can place its preview.
            // NeedsUnitySizeUpdate stays true here, so the first SetLivePreviewPosition sends the
            // size again.
            rcm.SetUnityDimensions(Screen.width, Screen.height);


            ScreenResolutionManager.Instance.OnScreenResolutionChanged += OnScreenResolutionChanged;
            isInit = true;
        }

        /// <summary>
        /// When the child closes, any capture still waiting for a result is cancelled. The flag is
        /// cleared first and the cancel is queued to Receiver, so the UI leaves its waiting state.
        /// </summary>
        private void OnProcessClosed()
        {
            UnityEngine.Debug.LogError("Camera process closed. Cancel active recordings.");
            if (RemoteCaptureReceiver.WaitingForImageCallback == true)
            {
                RemoteCaptureReceiver.WaitingForImageCallback = false;
                DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
                {
                    Receiver.OnImageCancelled();
                });

            }

            if (RemoteCaptureReceiver.WaitingForVideoCallback == true)
            {
                RemoteCaptureReceiver.WaitingForVideoCallback = false;
                DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
                {
                    Receiver.OnVideoCancelled();
                });
            }
        }

        private static int restartCount = 1;

        private void OnProcessRestarted()
        {
            UnityEngine.Debug.LogError($"Camera process restarted ({restartCount})");
            restartCount++;

            // The old proxy refers to the closed process, so a new one is fetched and given the
            // callback object again. The screen size is not resent here; it is flagged for the
            // next SetLivePreviewPosition.
            rcm = (RemotableCaptureManager.IRemoteCaptureManager)ipcHandle.GetRemoteObject(typeof(RemotableCaptureManager.IRemoteCaptureManager), "RemoteCaptureManager");
            rcm.SetCallbackObject(RemoteCallbackObject);
            NeedsUnitySizeUpdate = true;
        }

        /// <summary>
        /// Stays true until OnScreenResolutionChanged reaches a live proxy. SetLivePreviewPosition
        /// checks it so that the child has the screen size before it places the preview.
        /// </summary>
        private static bool NeedsUnitySizeUpdate = true;
        private void OnScreenResolutionChanged(int newWidth, int newHeight)
        {
            Debug.Log(",,,, OnScreenResolutionChanged capture");
            // With no proxy the flag stays set, so the size is sent later, once a proxy exists and
            // the preview is positioned.
            if (rcm == null)
            {
                return;
            }
            Debug.Log(",,,, OnScreenResolutionChanged capture - rcm not null");
            rcm.SetUnityDimensions(newWidth, newHeight);
            NeedsUnitySizeUpdate = false;
            Debug.Log(",,,, OnScreenResolutionChanged capture - after");
        }

        public bool IsCameraAvailable()
        {

            return true;
        }

        bool ICaptureManager.StartCaptureSession()
        {
            // Receiver is looked up before the proxy check, so it is set even when this call
            // returns false.
            Receiver = UnityEngine.Object.FindObjectOfType<CaptureToolPluginCallbackReceiver>();

            if (rcm == null)
            {
                return false;
            }

            rcm.StartCaptureSession();
            return true;
        }
        bool ICaptureManager.StopCaptureSession()
        {

            if (rcm == null)
            {
                return false;
            }

            rcm.StopCaptureSession();
            return true;
        }
        bool ICaptureManager.SetLivePreviewPosition(int x, int y, int width, int height)
        {
            if (rcm == null)
            {
                return false;
            }

            // Example: after a restart the flag is true, so this call first sends Screen.width and
            // Screen.height and clears the flag, then passes the preview rectangle.
            if (NeedsUnitySizeUpdate)
            {
                OnScreenResolutionChanged(Screen.width, Screen.height);
            }

            rcm.SetLivePreviewPosition(x, y, width, height);
            return true;
        }

        bool ICaptureManager.ToggleFrontBackCamera()
        {
            if (rcm == null)
            {
                return false;
            }

            rcm.ToggleFrontBackCamera();
            return true;
        }

        bool ICaptureManager.CaptureImage(string projectDataPath)
        {
            if (rcm == null)
            {
                return false;
            }

            // Set before the remote call so that, if the child closes during the capture,
            // OnProcessClosed sends OnImageCancelled.
            RemoteCaptureReceiver.WaitingForImageCallback = true;
            rcm.CaptureImage(projectDataPath);
            return true;
        }

        private static string vidRecordPath;
        bool ICaptureManager.StartRecording(string projectDataPath)
        {
            if (rcm == null)
            {
                return false;
            }

            RemoteCaptureReceiver.WaitingForVideoCallback = true;
            // Kept in a static field because StopRecording passes this stored path, not its own
            // argument.
            vidRecordPath = projectDataPath;
            rcm.StartRecording(vidRecordPath);
            return true;
        }

        bool ICaptureManager.StopRecording(string projectDataPath)
        {
            if (rcm == null)
            {
                return false;
            }

            // Example: StartRecording("A") followed by StopRecording("B") stops with "A" together
            // with AppManager.Instance.CurrentProjectSavePath.
            rcm.StopRecording(vidRecordPath, AppManager.Instance.CurrentProjectSavePath);

            return true;
        }

        public void ShowVideoPicker(string projectDirectory)
        {
            string vidName;
            // The native picker opens at the media storage location, not at projectDirectory,
            // which is used only as the copy destination.
            string videoUrl = Marshal.PtrToStringBSTR(GetVideoURLWinDesktop(PersisterUtilities.GetMediaStorageLocation()));
            if (!string.IsNullOrEmpty(videoUrl))
            {
                // Joined by plain concatenation, so projectDirectory must end with a separator:
                // "C:/proj/" and "D:/clip.mp4" give "C:/proj/<new guid>.mp4".
                vidName = projectDirectory + System.Guid.NewGuid() + System.IO.Path.GetExtension(videoUrl);

                // The pane is told about the video only if the destination file exists after the
                // copy.
                if (videoUrl != vidName)
                {
                    IOUtil.File.Copy(videoUrl, vidName);
                }

                if (IOUtil.File.Exists(vidName))
                {
                    CaptureToolPane.Instance.OnVideoSelectedFromPicker(vidName);
                }
            }
        }

        public void ShowImagePicker(string projectDirectory)
        {
            string imageName;
            string imageUrl = Marshal.PtrToStringBSTR(GetImageURL(PersisterUtilities.GetMediaStorageLocation()));
            if (!string.IsNullOrEmpty(imageUrl))
            {
                // For non android, folder is returned, so we need to build the local file name
                imageName = projectDirectory + Guid.NewGuid() + Path.GetExtension(imageUrl);
                // When the built name is a network path, the picked file is not copied; its
                // original path is passed on with embed set to true.
                if (PrefixManager.IsNetworkPath(imageName))
                {
                    if (IOUtil.File.Exists(imageUrl))
                    {
                        CaptureToolPane.Instance.OnImageSelectedFromPicker(imageUrl, embed: true);
                    }
                }
                else
                {
                    if (imageUrl != imageName)
                    {
                        IOUtil.File.Copy(imageUrl, imageName);
                    }

                    if (IOUtil.File.Exists(imageName))
                    {
                        CaptureToolPane.Instance.OnImageSelectedFromPicker(imageName);
                    }
                }
            }
        }

        void ICaptureManager.ShowMediaPicker(string projectDataPath)
        {
            // Throws on every call, so desktop callers use ShowImagePicker and ShowVideoPicker
            // instead.
            throw new NotImplementedException("On IOS we want to show either images or videos, so its easier for the user to select");
        }

        public void SendImageToSharedLocation(string path)
        {
        }

        public void PresentPDFToExternalApp(string path)
        {
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
            {
                OpenInFileBrowser.Open(path);
            });
        }

        public void PresentImageToExternalApp(string pathToStoredImage)
        {
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
            {
                OpenInFileBrowser.Open(PrefixManager.GetCurrentFilePrefix() + pathToStoredImage);
            });
        }

        public void OpenDirectoryInExternalApp(string path)
        {
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
            {
                OpenInFileBrowser.Open(path);
            });
        }

        public void OpenURLInBrowser(string url)
        {
            // Mono 6.8 looks up the desktop's opener for a URL but does not run it (Process.Start
            // fails), so the URL is handed to the opener as a document is.
            OpenInFileBrowser.Open(url);
        }
    }

    /// <summary>
    /// Object the child process calls back on through remoting. Each result clears the matching
    /// static waiting flag at once, then queues the forward to CaptureManagerWin10Desktop.Receiver
    /// through DoOnMainThread.
    /// </summary>
    public class RemoteCaptureReceiver : MarshalByRefCustom, RemotableCaptureManager.IRemoteCaptureReceiver
    {
        /// <summary>
        /// Shared with CaptureManagerWin10Desktop: set when a capture or recording starts, cleared
        /// by a result, and read by OnProcessClosed to decide which cancels to send.
        /// </summary>
        public static bool WaitingForImageCallback;
        public static bool WaitingForVideoCallback;

        public void OnImageRecorded(string path)
        {
            WaitingForImageCallback = false;
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
            {
                CaptureManagerWin10Desktop.Receiver.OnImageRecorded(path);
            });
        }

        public void OnImageCancelled()
        {
            WaitingForImageCallback = false;
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
            {
                CaptureManagerWin10Desktop.Receiver.OnImageCancelled();
            });
        }

        public void OnVideoRecordingStart(string path)
        {
            // The video flag stays set here because the recording is still running; only the end
            // or cancel callback clears it.
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
            {
                CaptureManagerWin10Desktop.Receiver.OnVideoRecordingStart(path);
            });
        }

        public void OnVideoRecordingEnd(string path)
        {
            WaitingForVideoCallback = false;
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
            {
                CaptureManagerWin10Desktop.Receiver.OnVideoRecordingEnd(path);
            });
        }

        public void OnVideoCancelled()
        {
            WaitingForVideoCallback = false;
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
            {
                CaptureManagerWin10Desktop.Receiver.OnVideoCancelled();
            });
        }
    }
}
