/*
 * Chooses the capture backend for the running platform, checking the editor first and then
 * switching on AppManager's current platform; each call builds a new instance and keeps no
 * reference to it.
 */
namespace UI
{
    using Managers;
    using Utils;

    /// <summary>
    /// Creates the ICaptureManager for the specific platform
    /// </summary>
    public static class CaptureManagerFactory
    {
        public static UI.ICaptureManager CreateCaptureManager()
        {
            // The editor is no WeDoPlatform of its own, so it is asked first.
            if (PlatformDefines.IsEditor())
            {
                return new CaptureManagerEditorStub();
            }
            switch (AppManager.CurrentWeDoPlatform)
            {
                case AppManager.WeDoPlatform.iOS:
                    return new CaptureManagerIOS();
                case AppManager.WeDoPlatform.OSX:
                    return new CaptureManagerOSX();
                case AppManager.WeDoPlatform.ChromeOS:
                    return new CaptureManagerChromeOS();
                case AppManager.WeDoPlatform.Android:
                    return new CaptureManagerAndroid();
                // Windows Store apps and Universal Windows Package builds share one manager,
                // CaptureManagerWSA.
                case AppManager.WeDoPlatform.WindowsStoreApp:
                case AppManager.WeDoPlatform.UniveralWindowsPackage:
                    return new CaptureManagerWSA();
                case AppManager.WeDoPlatform.Windows7Desktop:
                    return new CaptureManagerWindows();
                // Any platform value not matched above falls back to the Windows 10 desktop
                // manager.
                default:
                    return new CaptureManagerWin10Desktop();
            }
        }
    }
}
