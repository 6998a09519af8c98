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
            if (PlatformDefines.IsEditor())
            {
                return new CaptureManagerEditorStub();
            }
            if (PlatformDefines.IsIosApp())
            {
                return new CaptureManagerIOS();
            }
            if (PlatformDefines.IsStandaloneOSXApp())
            {
                return new CaptureManagerOSX();
            }
            if (PlatformDefines.IsChromeApp())
            {
                return new CaptureManagerChromeOS();
            }
            if (PlatformDefines.IsAndroidApp())
            {
                return new CaptureManagerAndroid();
            }
            if (PlatformDefines.IsWindowsStoreApp() || PlatformDefines.IsWindows10StoreApp() || PlatformDefines.IsWindowsUWP())
            {
                return new CaptureManagerWSA();
            }
            if (PlatformDefines.IsWindows7DesktopApp())
            {
                return new CaptureManagerWindows();
            }
            return new CaptureManagerWin10Desktop();
        }
    }
}
