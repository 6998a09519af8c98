// Stand-in for Windows.Media.Capture (WinRT): the members the camera process (CameraProcess) calls. There
// is no camera here: the calls complete without capturing anything. It lets CameraProcess compile and be
// followed; the camera child that runs here is stubs/CameraProcess.
using System;
using Windows.Foundation;
using Windows.Media.MediaProperties;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Windows.Media.Capture
{
    /// <summary>
    /// Each capture call returns an action that has already completed and captures, records or
    /// writes nothing, unlike Windows, where these calls drive the device and finish later.
    /// </summary>
    public enum MediaCategory { Media }

    public enum PhotoCaptureSource { Auto }

    public enum StreamingCaptureMode { AudioAndVideo, Audio, Video }

    public class MediaCaptureInitializationSettings
    {
        public string VideoDeviceId { get; set; }
        public MediaCategory MediaCategory { get; set; }
        public PhotoCaptureSource PhotoCaptureSource { get; set; }
        public AudioProcessing AudioProcessing { get; set; }
        public StreamingCaptureMode StreamingCaptureMode { get; set; }
    }

    public class MediaCaptureFailedEventArgs
    {
    }

    public delegate void MediaCaptureFailedEventHandler(MediaCapture sender, MediaCaptureFailedEventArgs errorEventArgs);

    public class MediaCapture : IDisposable
    {
        /// <summary>
        /// Never raised in this stub, unlike Windows, which raises it when capture fails.
        /// </summary>
        public event MediaCaptureFailedEventHandler Failed;

        public IAsyncAction InitializeAsync(MediaCaptureInitializationSettings mediaCaptureInitializationSettings)
        {
            return AsyncAction.Done();
        }

        public IAsyncAction StopPreviewAsync()
        {
            return AsyncAction.Done();
        }

        public IAsyncAction CapturePhotoToStreamAsync(ImageEncodingProperties type, IRandomAccessStream stream)
        {
            return AsyncAction.Done();
        }

        public IAsyncAction StartRecordToStorageFileAsync(MediaEncodingProfile encodingProfile, StorageFile file)
        {
            return AsyncAction.Done();
        }

        public IAsyncAction StopRecordAsync()
        {
            return AsyncAction.Done();
        }

        public void Dispose()
        {
        }
    }
}
