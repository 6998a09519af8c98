/*
 * Runs a camera preview in a WPF window and places that window over a region of a host game
 * window, so the region shows the live feed. A DeviceWatcher fills DeviceList, and
 * VideoDeviceIndex picks the device that DoStartCaptureSession opens. Requests that touch the
 * window or the capture are queued on the root window's dispatcher, while stops use a synchronous
 * Invoke. A non-null VideoStorageFile marks a recording in progress. Stills, recordings and
 * failures are reported through CallbackReceiver.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Windows.Devices.Enumeration;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;
using Windows.Storage;
using RemotableCaptureManager;

namespace CameraProcess
{
    public partial class CameraControl
    {
        private MediaCapture Capture;
        /// <summary>
        /// Only writes to the console until SetCallbackObject installs another receiver.
        /// </summary>
        private IRemoteCaptureReceiver CallbackReceiver = new DefaultCallbackReceiver();
        private System.Windows.Window RootWindow;
        private System.Windows.Controls.Image PreviewImage;
        private MediaCaptureWPF.CapturePreview CapturePreview;
        private StorageFile VideoStorageFile;
        private int VideoDeviceIndex = 0;
        /// <summary>
        /// Size of the Unity canvas in its own units, used to map preview rectangles onto the host
        /// window.
        /// </summary>
        private float UnityWidth = 1024, UnityHeight = 768;
        /// <summary>
        /// Last rectangle passed to SetLivePreviewPosition, kept so SetUnityDimensions can reapply
        /// it.
        /// </summary>
        private int current_x, current_y, current_width, current_height;
        private DeviceWatcher Watcher;
        /// <summary>
        /// Filled and pruned by the watcher handlers, so it can still be empty right after
        /// construction.
        /// </summary>
        private List<DeviceInformation> DeviceList = new List<DeviceInformation>();

        public CameraControl()
        {
            InterprocessUtils.Logger.Log("Init");
            PreviewImage = ProcessManager.PreviewImage;
            RootWindow = ProcessManager.RootWindow;
            Hide();

            // The watcher reports devices asynchronously, so DeviceList is not ready when the
            // constructor returns.
            WatchForDevices();
        }

        public void SetCallbackObject(IRemoteCaptureReceiver obj)
        {
            CallbackReceiver = obj;
        }

        public void StartCaptureSession()
        {
            ProcessManager.RootWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                DoStartCaptureSession();
            }));
        }

        private bool IsAudioDeviceAvailable()
        {
            bool result = false;

            try
            {
                string deviceId = Windows.Media.Devices.MediaDevice.GetDefaultAudioCaptureId(Windows.Media.Devices.AudioDeviceRole.Default);
                // True when the call returns a non-empty string without throwing.
                if (deviceId != "")
                    result = true;
            }
            catch
            {
                // pass
            }

            return result;
        }

        private bool IsVideoDeviceAvailable()
        {
            bool result = false;

            try
            {
                string deviceId = Windows.Media.Devices.MediaDevice.GetVideoCaptureSelector();
                if (deviceId != "")
                    result = true;
            }
            catch
            {
                // pass
            }

            return result;
        }

        public async void DoStartCaptureSession()
        {
            try
            {
                if (Capture != null)
                    StopCaptureSession();

                Capture = new MediaCapture();

                // The actual MediaCategory. It affect the resolution and quality of captured video/audio
                var initSettings = new MediaCaptureInitializationSettings
                {
                    MediaCategory = MediaCategory.Media,
                    PhotoCaptureSource = PhotoCaptureSource.Auto,
                    AudioProcessing = Windows.Media.AudioProcessing.Default
                };

                // With an empty list or an out-of-range index this throws, and the catch below
                // logs it and hides the window.
                initSettings.VideoDeviceId = DeviceList[VideoDeviceIndex].Id;
                // Subscribed before initialization, and removed again in ReleaseCaptureAndPreview.
                Capture.Failed += CaptureFailed;

                bool isAudioDeviceAvailable = IsAudioDeviceAvailable();
                bool isVideoDeviceAvailable = IsVideoDeviceAvailable();

                if (isAudioDeviceAvailable && isVideoDeviceAvailable)
                    initSettings.StreamingCaptureMode = StreamingCaptureMode.AudioAndVideo;
                else if (isVideoDeviceAvailable)
                    initSettings.StreamingCaptureMode = StreamingCaptureMode.Video;
                else
                    return;

                await Capture.InitializeAsync(initSettings);

                CapturePreview = new MediaCaptureWPF.CapturePreview(Capture);

                PreviewImage.Source = CapturePreview;

                await CapturePreview.StartAsync();

                // The window becomes visible only once the preview has started.
                Show();
            }
            catch (Exception ex)
            {
                InterprocessUtils.Logger.Log("Failed to initialize camera: " + ex.Message + "\n" + ex.StackTrace);
                ReleaseCaptureAndPreview();

                Hide();
            }
        }

        public void StopCaptureSession()
        {
            // A synchronous Invoke, so a session started right after (which calls this on the
            // dispatcher) is not stopped and released by a stop still queued.
            ProcessManager.RootWindow.Dispatcher.Invoke(new Action(() =>
            {
                if (Capture == null)
                    return;

                // The empty data path makes DoStopRecording report OnVideoCancelled instead of
                // taking a still.
                if (VideoStorageFile != null)
                    StopRecording("", "");

                // Blocks the dispatcher thread until the preview has stopped, before the capture
                // is disposed.
                Capture.StopPreviewAsync().AsTask().Wait();
                ReleaseCaptureAndPreview();
            }));

            Hide();
        }

        public void SetUnityDimensions(int width, int height)
        {
            UnityWidth = width;
            UnityHeight = height;

            // Reapplies the last rectangle only if one with a non-zero size was set.
            if (current_width != 0 && current_height != 0)
                SetLivePreviewPosition(current_x, current_y, current_width, current_height);
        }

        public void SetLivePreviewPosition(int x, int y, int width, int height)
        {
            ProcessManager.RootWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                current_x = x;
                current_y = y;
                current_width = width;
                current_height = height;

                System.Windows.Size previewImageScale = new System.Windows.Size(1, 1);
                try
                {
                    // Converts device pixels to WPF units, e.g. 0.667 per pixel at 150% scaling;
                    // if the image is not yet in a presentation source this throws and the scale
                    // stays 1 by 1.
                    previewImageScale = (System.Windows.Size)(System.Windows.PresentationSource.FromVisual(PreviewImage).CompositionTarget.TransformFromDevice.Transform(new System.Windows.Vector(1, 1)));
                }
                catch
                {
                    // pass
                }

                // The Unity canvas does not take up the entire game window (Host window)
                // We need to know the relative position/dimension in order to show the preview
                // in the exact location

                InterprocessUtils.Win32APIs.RECT gameWindowRect = new InterprocessUtils.Win32APIs.RECT();
                InterprocessUtils.Win32APIs.GetClientRect(ProcessManager.HostHandle, out gameWindowRect);

                float windowWidth = (gameWindowRect.Right - gameWindowRect.Left);
                float windowHeight = (gameWindowRect.Bottom - gameWindowRect.Top);

                float windowRatio = windowWidth / windowHeight;
                float canvasRatio = UnityWidth / UnityHeight;

                float canvasWidthOnWindow = windowWidth;
                float canvasHeightOnWindow = windowHeight;

                float canvasOffsetX = 0;
                float canvasOffsetY = 0;

                // The canvas keeps its aspect ratio inside the client area, with bars on the
                // longer side. For a 1600x900 client and a 1024x768 canvas, the ratios are 1.78
                // and 1.33, so the canvas is 1200x900 with a 200 pixel horizontal offset.
                if (canvasRatio < windowRatio)
                {
                    canvasWidthOnWindow = windowHeight * canvasRatio;
                    canvasOffsetX = (windowWidth - canvasWidthOnWindow) * 0.5f;
                }
                else
                {
                    canvasHeightOnWindow = windowWidth / canvasRatio;
                    canvasOffsetY = (windowHeight - canvasHeightOnWindow) * 0.5f;
                }

                // Canvas pixels per Unity unit; both are equal because the canvas keeps its aspect
                // ratio.
                float window_unity_width_ratio = canvasWidthOnWindow / UnityWidth;
                float window_unity_height_ratio = canvasHeightOnWindow / UnityHeight;

                // Unity is upside down
                int windowLeft = (int)(x * window_unity_width_ratio + canvasOffsetX);
                // Unity's y runs up from the bottom, so y is the rectangle's bottom edge. With the
                // 1200x900 example the scale is 1.171875, and x=100, y=668, w=200, h=100 gives
                // left 317, top 117, size 234x117, and top 0 after the subtraction below.
                int windowTop = (int)((UnityHeight - y) * window_unity_height_ratio + canvasOffsetY);
                int windowWidth_capturePreview = (int)(width * window_unity_width_ratio);
                int windowHeight_capturePreview = (int)(height * window_unity_height_ratio);

                // Moves from the bottom edge to the top edge of the rectangle.
                windowTop -= windowHeight_capturePreview;

                // The image is sized in WPF units, while SetWindowPos below takes pixels.
                PreviewImage.Width = (int)(windowWidth_capturePreview * previewImageScale.Width);
                PreviewImage.Height = (int)(windowHeight_capturePreview * previewImageScale.Height);

                // NOZORDER keeps the guest window's stacking order, and ASYNCWINDOWPOS posts the
                // request instead of waiting for it.
                InterprocessUtils.Win32APIs.SetWindowPos(ProcessManager.GuestHandle, ProcessManager.HostHandle, windowLeft, windowTop, windowWidth_capturePreview, windowHeight_capturePreview, InterprocessUtils.Win32APIs.SWP.ASYNCWINDOWPOS | InterprocessUtils.Win32APIs.SWP.NOZORDER);
            }));
        }

        public void ToggleFrontBackCamera()
        {
            // Cycles through the devices, e.g. with two: 0, 1, 0.
            VideoDeviceIndex = (VideoDeviceIndex + 1) % DeviceList.Count;
            if (Capture != null)
                StopCaptureSession();
            // Queued on the dispatcher, so it runs after the synchronous stop above.
            StartCaptureSession();
        }

        public void CaptureImage(string projectDataPath)
        {
            DoCaptureImage(projectDataPath);
        }

        public async void DoCaptureImage(string projectDataPath)
        {
            if (Capture == null)
            {
                // Without a session the request ends in a cancellation callback.
                CallbackReceiver.OnImageCancelled();
                return;
            }

            // The path is concatenated as is, so projectDataPath has to end with a separator to
            // name a folder.
            string path = projectDataPath + Guid.NewGuid().ToString() + ".jpg";

            var stream = new Windows.Storage.Streams.InMemoryRandomAccessStream();
            await Capture.CapturePhotoToStreamAsync(ImageEncodingProperties.CreateJpeg(), stream);

            FileStream fileOutputStream = System.IO.File.Open(path, FileMode.Create);

            // Rewinds the stream, since the capture leaves its position at the end of the photo.
            stream.Seek(0);
            await Windows.Storage.Streams.RandomAccessStream.CopyAndCloseAsync(stream, fileOutputStream.AsOutputStream());
            fileOutputStream.Close();

            // Called only after the file has been written and closed.
            CallbackReceiver.OnImageRecorded(path);
        }

        public void StartRecording(string projectDataPath)
        {
            DoStartRecording(projectDataPath);
        }

        public async void DoStartRecording(string projectDataPath)
        {
            // Rejects the request when there is no session or a recording is already running.
            if (Capture == null || VideoStorageFile != null)
            {
                CallbackReceiver.OnVideoCancelled();
                return;
            }

            try
            {
                // The full path is needed because StorageFile looks files up by absolute path.
                string path = System.IO.Path.GetFullPath(projectDataPath + Guid.NewGuid().ToString() + ".mp4");
                // Creates the empty file first, as GetFileFromPathAsync only opens existing files.
                System.IO.File.Open(path, FileMode.Create).Close();
                VideoStorageFile = await StorageFile.GetFileFromPathAsync(path);

                MediaEncodingProfile profile = MediaEncodingProfile.CreateMp4(Windows.Media.MediaProperties.VideoEncodingQuality.Auto);
                await Capture.StartRecordToStorageFileAsync(profile, VideoStorageFile);
                // Reports the folder argument, not the file path.
                CallbackReceiver.OnVideoRecordingStart(projectDataPath);
            }
            catch(Exception ex)
            {
                // Failures are logged only; no callback is raised.
                InterprocessUtils.Logger.Log("DoStartRecording failed: " + ex);
            }
        }

        public void StopRecording(string projectDataPath, string projectSavePath)
        {
            // Invoke returns once DoStopRecording reaches its first await, not when recording has
            // stopped.
            ProcessManager.RootWindow.Dispatcher.Invoke(new Action(() =>
            {
                DoStopRecording(projectDataPath, projectSavePath);
            }));
        }

        public async void DoStopRecording(string projectDataPath, string projectSavePath = "")
        {
            if (Capture != null && VideoStorageFile != null)
            {
                // A non-empty data path ends the recording with a still saved in projectSavePath
                // and the video path reported; an empty one reports cancellation.
                await Capture.StopRecordAsync();

                // Capture image too
                if (!String.IsNullOrEmpty(projectDataPath))
                {
                    // The file is saved in the destination(same folder as the project file)
                    DoCaptureImage(projectSavePath);
                    // DoCaptureImage is not awaited, so this callback can come before
                    // OnImageRecorded.
                    CallbackReceiver.OnVideoRecordingEnd(VideoStorageFile.Path);
                }
                else
                {
                    CallbackReceiver.OnVideoCancelled();
                }

                // Clearing the flag allows the next StartRecording.
                VideoStorageFile = null;
            }
        }

        private void CaptureFailed(MediaCapture sender, MediaCaptureFailedEventArgs args)
        {
            if (VideoStorageFile != null)
            {
                // A failure during recording cancels it and deletes the partly written file.
                CallbackReceiver.OnVideoCancelled();

                if (System.IO.File.Exists(VideoStorageFile.Path))
                    System.IO.File.Delete(VideoStorageFile.Path);

                VideoStorageFile = null;

            }

            // Invoke runs the release on the window's dispatcher, where PreviewImage lives.
            ProcessManager.RootWindow.Dispatcher.Invoke(new Action(() =>
            {
                ReleaseCaptureAndPreview();
            }));
        }

        /// <summary>
        /// Stops and drops the preview and the capture, so nothing of a session is left. Either
        /// may be missing, as after a failed start.
        /// </summary>
        private void ReleaseCaptureAndPreview()
        {
            if (CapturePreview != null)
            {
                // The stop is not awaited; the image is detached right after.
                CapturePreview.StopAsync();
                PreviewImage.Source = null;
                CapturePreview = null;
            }

            if (Capture != null)
            {
                // Unsubscribing keeps a disposed capture from reaching CaptureFailed.
                Capture.Failed -= CaptureFailed;
                Capture.Dispose();
                Capture = null;
            }
        }

        private void WatchForDevices()
        {
            Watcher = DeviceInformation.CreateWatcher(DeviceClass.VideoCapture);

            Watcher.Added += WatcherAdded;
            Watcher.Removed += WatcherRemoved;
            Watcher.Updated += WatcherUpdated;

            // Devices present at start arrive through WatcherAdded as enumeration runs.
            Watcher.Start();
        }

        private void WatcherAdded(DeviceWatcher sender, DeviceInformation info)
        {
            DeviceList.Add(info);
        }

        private void WatcherRemoved(DeviceWatcher sender, DeviceInformationUpdate info)
        {
            bool restartNeeded = false;

            // Walks backwards so RemoveAt does not shift entries not yet visited.
            for (int i = DeviceList.Count - 1; i >= 0; --i)
                if (DeviceList[i].Id == info.Id)
                {
                    DeviceList.RemoveAt(i);

                    // Removing the active device during a session restarts capture on whatever
                    // device now holds the index.
                    if (i == VideoDeviceIndex && Capture != null)
                        restartNeeded = true;

                    // Keeps the index on the same device: with A, B, C and index 2, removing A
                    // leaves index 1, still C.
                    if (i < VideoDeviceIndex)
                        --VideoDeviceIndex;
                }

            if (restartNeeded)
                StartCaptureSession();
        }

        private void WatcherUpdated(DeviceWatcher sender, DeviceInformationUpdate info)
        {
            for (int i = DeviceList.Count - 1; i >= 0; --i)
                if (DeviceList[i].Id == info.Id)
                    DeviceList[i].Update(info);
        }

        public void Hide()
        {
            InterprocessUtils.Logger.Log("> Hide");

            // BeginInvoke lets any thread call this; the change is queued, not immediate.
            RootWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                RootWindow.Visibility = System.Windows.Visibility.Hidden;
            }));
        }

        public void Show()
        {
            InterprocessUtils.Logger.Log("> Show");

            RootWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                RootWindow.Visibility = System.Windows.Visibility.Visible;
            }));
        }
    }
}
