namespace RemotableCaptureManager
{
    /// <summary>
    /// The app's side of the camera: the child process reports photos and recordings through it.
    /// </summary>
    public interface IRemoteCaptureReceiver
    {
        void OnImageRecorded(string path);
        void OnImageCancelled();
        void OnVideoRecordingStart(string path);
        void OnVideoRecordingEnd(string path);
        void OnVideoCancelled();
    }
}
