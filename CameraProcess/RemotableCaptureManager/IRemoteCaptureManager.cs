namespace RemotableCaptureManager
{
    /// <summary>
    /// The camera that the child process serves as "RemoteCaptureManager" and the app drives over
    /// remoting. Results are reported to the receiver set with SetCallbackObject.
    /// </summary>
    public interface IRemoteCaptureManager
    {
        void SetCallbackObject(IRemoteCaptureReceiver obj);
        /// <summary>
        /// Size of the app's canvas in pixels; preview positions are placed relative to it.
        /// </summary>
        void SetUnityDimensions(int width, int height);
        /// <summary>
        /// Canvas pixels, y growing upward from the bottom edge.
        /// </summary>
        void SetLivePreviewPosition(int x, int y, int width, int height);
        void StartCaptureSession();
        void StopCaptureSession();
        void ToggleFrontBackCamera();
        /// <summary>
        /// projectDataPath is a prefix: the photo is written to projectDataPath + a new name.
        /// </summary>
        void CaptureImage(string projectDataPath);
        void StartRecording(string projectDataPath);
        /// <summary>
        /// An empty projectDataPath cancels the recording; otherwise it ends, with a thumbnail
        /// photo written under projectSavePath.
        /// </summary>
        void StopRecording(string projectDataPath, string projectSavePath);
    }
}
