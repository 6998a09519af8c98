// Stand-in for the Unity engine API: Application (paths set by the app's start, Quit), Screen and SystemInfo.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Application
    {
        internal static bool cancelled;

        public static string dataPath { get; internal set; } = AppDomain.CurrentDomain.BaseDirectory.Replace('\\', '/').TrimEnd('/');
        public static string streamingAssetsPath { get; internal set; } = dataPath + "/StreamingAssets";
        public static string persistentDataPath { get; internal set; } = dataPath + "/PersistentData";
        /// <summary>
        /// These are fixed values: platform is always WindowsPlayer and isEditor always false,
        /// whereas Unity reports the platform it actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isEditor => false;
        // Player settings in the engine.
        public static string productName { get; } = System.IO.Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
        public static string version { get; } = "1.0";
        /// <summary>
        /// The value is only stored here; FrameLoop.Run paces frames by its own argument, while
        /// Unity limits the frame rate by this value.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This is always LocalAreaNetwork, whereas Unity reports the device's actual network
        /// state, including NotReachable.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentUICulture;
                if (c.TwoLetterISOLanguageName == "zh")
                    return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                string english = (c.IsNeutralCulture || c.Parent == CultureInfo.InvariantCulture ? c : c.Parent).EnglishName.Split(' ')[0];
                return Enum.TryParse(english, out SystemLanguage lang) ? lang : SystemLanguage.Unknown;
            }
        }

        public static void Quit() => FrameLoop.quitRequested = true;

        // Called from OnApplicationQuit, it keeps the app running.
        public static void CancelQuit() => cancelled = true;

        // As the engine does on a Linux desktop: the URL is handed to the desktop's opener, xdg-open.
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
            try
            {
                System.Diagnostics.Process.Start("xdg-open", "\"" + url + "\"");
            }
            catch (Exception e)
            {
                Debug.LogError("Application.OpenURL: could not start xdg-open: " + e.Message);
            }
        }
    }

    // The engine's built-in layers; the app's start names no others.
    public static class LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string layerName) => Array.IndexOf(builtIn, layerName) is int i && i >= 0 && layerName != "" ? i : -1;
    }

    public static class TouchScreenKeyboard
    {
        public static bool isSupported => false;
    }

    // Java classes exist only on Android; the code reaches this only when Application.platform is Android.
    public class AndroidJavaClass
    {
        public AndroidJavaClass(string className) => throw new PlatformNotSupportedException("AndroidJavaClass is only supported on Android.");

        public T CallStatic<T>(string methodName, params object[] args) => throw new PlatformNotSupportedException();
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    // The screen's state; the app sets its resolution.
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi => 96f;
        public static bool fullScreen { get; private set; } = true;
        public static ScreenOrientation orientation => ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };

        /// <summary>
        /// The change takes effect at once in this stub; Unity applies a resolution change only
        /// when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// These are fixed values; Unity names the real graphics device and gives Null only when
        /// running without graphics.
        /// </summary>
        public static string graphicsDeviceName => "None";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string deviceModel => Environment.MachineName;
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        Direct3D11 = 2,
        Null = 4,
        OpenGLCore = 17
    }
}
