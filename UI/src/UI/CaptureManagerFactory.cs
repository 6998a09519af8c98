namespace UI
{
    using Utils;

    /// <summary>
    /// Creates the ICaptureManager for the specific platform
    /// </summary>
    public static class CaptureManagerFactory
    {
        public static UI.ICaptureManager CreateCaptureManager()
        {
            // Returns the Windows 10 desktop manager on every platform; no platform check is made
            // here.
            return new CaptureManagerWin10Desktop();
        }
    }
}
