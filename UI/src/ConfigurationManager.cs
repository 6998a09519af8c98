/*
 * Fetches a remote JSON configuration for the current platform, configuration version and locale,
 * and exposes it as kill-switch, minimum-version, analytics, onboarding and link settings.
 * Initialize starts ContactKillswitch, which builds the URL, resets the request flags and
 * Configuration, polls the download with a 10-second restart, and passes the result to
 * HandleParseKillswitchResult. That coroutine waits until the web view has finished loading its
 * configuration, then ParseKillswitchResult deserializes the text. Most AppSpecifics properties
 * write non-empty values through to PlayerPrefsWrapper and read that cache when their own field is
 * empty. As a result, a fresh, failed or partial configuration still yields the last known values.
 */
using DeviceSDKUnityWrapper;
using QuareNexWrapper;
using LEGOTracking;
using Managers;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Utils;

public class ConfigurationManager : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefsWrapper key for the cached teacher resources URL. The getter reads it whenever
    /// the current Config has no value of its own.
    /// </summary>
    private const string teacherResourcesURLKey = "9798b4fd-4c13-4470-9e0e-04ddef6ed15e";

    private const string lessonPlansURLKey = "cf3e732c-1de8-48dd-9865-f962b1e297c7";

    private const string supportURLKey = "8f2ec046-6452-4c04-ac80-94ae1b7fe0a0";

    private const string analyticsShowModeKey = "5c18r448-1j9b-46ea-b280-03e2a1ds2ec9";

    private const string onboardingShowModeKey = "5c18f448-1c9b-46ea-b080-03e2a1922ec9";

    /// <summary>
    /// Cache key for the kill switch flag. A response without the flag leaves the previously cached
    /// value in force.
    /// </summary>
    private const string killswitchActivatedKey = "6hfsa-7fwxv-3hyds-hg5ds";

    /// <summary>
    /// The three public keys are the PlayerPrefsWrapper keys for the cached warning title,
    /// kill-switch message and minimum-version message.
    /// </summary>
    public const string dialogTitleKey = "killswitchTitle";

    public const string killswitchMessageKey = "killswitchMessage";

    public const string minimumversionMessageKey = "minimumversionMessage";

    private const string minimumVersionKey = "minimumversionKey";

    /// <summary>
    /// Cache keys for the policy and content URLs. Unlike the teacher guide keys, no language code
    /// is added to them.
    /// </summary>
    private const string cookiePolicyKey = "cachedCookiePolicy";
    private const string privacyPolicyKey = "cachedPrivacyOPolicy";
    private const string contentURLKey = "cachedContentURL";

    /// <summary>
    /// The selected language's configuration code is appended to each teacher guide key, so every
    /// language keeps its own cached URL.
    /// </summary>
    private const string teacherGuideURLKey = "cachedTeacherGuideURLKey";
    private const string teacherGuideComputationalURLKey = "cachedTeacherGuideComputationalURLKey";
    private const string teacherGuideScienceURLKey = "cachedTeacherGuideScienceURLKey";
    private const string teacherGuideIntroductionURLKey = "cachedTeacherGuideIntroductionURLKey";
    private const string teacherGuideToolboxURLkey = "cachedTeacherGuideToolboxURLkey";

    /// <summary>
    /// ContactKillswitch replaces the three placeholders with platformID, ConfigurationVersion and
    /// the selected language's configuration code.
    /// </summary>
    private const string baseConfigurationURL = "https://config.api.education.vendor.example/v1/wedo2/%PLATFORM%/%VERSION%/%LOCALE%";
    /// <summary>
    /// Used for China builds instead of the template; no placeholders are filled, so platform,
    /// version and locale are not part of the request.
    /// </summary>
    private const string baseConfigurationChinaURL = "https://go.education.vendor-cn.example/wedo";


    /// <summary>
    /// Root of the response JSON. The constructor creates both sections, so a fresh Config answers
    /// every AppSpecifics getter from the cache rather than failing on a null section.
    /// </summary>
    [Serializable]
    public class Config
    {
        public Config()
        {
            Defaults = new Defaults();
            AppSpecifics = new AppSpecifics();
        }

        [JsonProperty("defaults")]
        public Defaults Defaults;

        [JsonProperty("app-specifics")]
        public AppSpecifics AppSpecifics;
    };

    [Serializable]
    public class Defaults
    {
        public Defaults()
        {

        }
        /// <summary>
        /// Request parameters as echoed back in the response's "defaults" object; they are plain
        /// fields with no caching.
        /// </summary>
        [JsonProperty("appId")]
        public string AppId;
        [JsonProperty("locale")]
        public string Locale;
        [JsonProperty("platform")]
        public string Platform;
        [JsonProperty("version")]
        public string Version;

    }

    [Serializable]
    public class AppSpecifics
    {
        /// <summary>
        /// The AnalyticsShowMode setter accepts only these three lowercase values.
        /// </summary>
        public const string AnalyticsModeFull = "full";
        public const string AnalyticsModeLight = "light";
        public const string AnalyticsModeOff = "off";

        /// <summary>
        /// Plain fields, unlike the properties below: they are never written to or read from
        /// PlayerPrefsWrapper.
        /// </summary>
        [JsonProperty("ok")]
        public string ok;

        [JsonProperty("updateText")]
        public string updateText;

        /// <summary>
        /// Once the whole response is read, ParseKillswitchResult runs the standalone update check
        /// with the received version string and update URL.
        /// </summary>
        [JsonProperty("availableAppVersion")]
        public string AvailableAppVersion
        {
            get { return availableApVersion; }
            set {
                availableApVersion = value;
            }
        }

        private string availableApVersion;

        /// <summary>
        /// Not cached, so it only has a value after a successful response; it is passed to the
        /// update dialog together with AvailableAppVersion.
        /// </summary>
        [JsonProperty("appUpdateURL")]
        public string AppUpdateURL;

        /// <summary>
        /// The setter ignores null or empty JSON values, so a response that omits the field keeps
        /// the cached minimum version, and the getter falls back to that cache.
        /// </summary>
        [JsonProperty("minimumVersion")]
        public string MinimumVersion
        {
            get {
                if (string.IsNullOrEmpty(minimumVersion))
                {
                    // With nothing cached, MinVersionActivated gets whatever this returns. A
                    // string System.Version cannot parse makes it report false.
                    return PlayerPrefsWrapper.GetString(minimumVersionKey);
                }
                else
                {
                    return minimumVersion;
                }
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    minimumVersion = value;
                    PlayerPrefsWrapper.SetString(minimumVersionKey, minimumVersion);
                }
            }
        }

        private string minimumVersion;

        [JsonProperty("minimumVersionText")]
        public string MinimumVersionText
        {
            get
            {
                if (string.IsNullOrEmpty(minimumVersionText))
                {
                    return PlayerPrefsWrapper.GetString(minimumversionMessageKey);
                }
                else
                {
                    return minimumVersionText;
                }
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    minimumVersionText = value;
                    PlayerPrefsWrapper.SetString(minimumversionMessageKey, minimumVersionText);
                }
            }
        }

        private string minimumVersionText;

        /// <summary>
        /// "1" means activated (see KillSwitchActivated). With no response value and no cache, the
        /// getter yields "0".
        /// </summary>
        [JsonProperty("killSwitch")]
        public string KillSwitch
        {
            get
            {
                if (string.IsNullOrEmpty(killswitch))
                {
                    return PlayerPrefsWrapper.GetString(killswitchActivatedKey, "0");
                }
                else
                {
                    return killswitch;
                }
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    killswitch = value;
                    PlayerPrefsWrapper.SetString(killswitchActivatedKey, killswitch);
                }
            }
        }
        private string killswitch;

        [JsonProperty("killSwitchText")]
        public string KillSwitchText
        {
            get
            {
                if (string.IsNullOrEmpty(killSwitchText))
                {
                    return PlayerPrefsWrapper.GetString(killswitchMessageKey);
                }
                else
                {
                    return killSwitchText;
                }
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    killSwitchText = value;
                    PlayerPrefsWrapper.SetString(killswitchMessageKey, killSwitchText);
                }
            }
        }

        private string killSwitchText;

        [JsonProperty("warning")]
        public string Warning
        {
            get 
            {
                if (string.IsNullOrEmpty(warning))
                {
                    return PlayerPrefsWrapper.GetString(dialogTitleKey);
                }
                else
                {
                    return warning;
                }
            }
            set
            {
                // Unlike the setters above, this one stores the value even when it is empty. An
                // empty field still makes the getter fall back to the cache, so the visible result
                // is the same.
                warning = value;
                if (!string.IsNullOrEmpty(warning))
                {
                    PlayerPrefsWrapper.SetString(dialogTitleKey, warning);
                }
            }
        }

        private string warning;

        [JsonProperty("cookiePolicy")]
        public string CookiePolicyURL
        {
            get 
            {
                if (string.IsNullOrEmpty(cookiePolicyURL))
                {
                    // The cookie and privacy getters fall back to a built-in URL when nothing is
                    // cached.
                    return PlayerPrefsWrapper.GetString(cookiePolicyKey, "https://www.vendor.example/en-us/legal/cookies/cookie-policy");
                }
                else
                {
                    return cookiePolicyURL;
                }
            }
            set
            {
                cookiePolicyURL = value;
                if (!string.IsNullOrEmpty(cookiePolicyURL))
                {
                    PlayerPrefsWrapper.SetString(cookiePolicyKey, cookiePolicyURL);
                }
            }
        }

        private string cookiePolicyURL;

        [JsonProperty("privacyPolicy")]
        public string PrivacyPolicyURL
        {
            get
            {
                if (string.IsNullOrEmpty(privacyPolicyURL))
                {
                    return PlayerPrefsWrapper.GetString(privacyPolicyKey, "https://www.vendor.example/en-us/legal/notices-and-policies/privacy-policy");
                }
                else
                {
                    return privacyPolicyURL;
                }
            }
            set
            {
                privacyPolicyURL = value;
                if (!string.IsNullOrEmpty(privacyPolicyURL))
                {
                    PlayerPrefsWrapper.SetString(privacyPolicyKey, privacyPolicyURL);
                }
            }
        }

        private string privacyPolicyURL;

        [JsonProperty("contentURL")]
        public string ContentURL
        {
            get {
                if (string.IsNullOrEmpty(contentURL))
                {
                    return PlayerPrefsWrapper.GetString(contentURLKey);
                }
                else
                {
                    return contentURL;
                }
            }
            set
            {
                // Newtonsoft calls this setter during deserialization. A non-empty content URL is
                // therefore cached and pushed to the web view before ParseKillswitchResult has
                // decided whether the response succeeded.
                contentURL = value;
                if (!string.IsNullOrEmpty(contentURL))
                {
                    PlayerPrefsWrapper.SetString(contentURLKey, contentURL);
                    WebViewConfigurationController.ChangeConfigurationAbsoluteProjectFolderURL(contentURL);
                }
            }
        }
        
        private string contentURL;

        [JsonProperty("teacherGuide")]
        public string TeacherGuideURL
        {
            get 
            {
                if (string.IsNullOrEmpty(teacherGuideURL))
                {
                    // The cache entry depends on the language selected at read time. If the
                    // language changes after a write, this reads a different entry or the new
                    // language's default URL.
                    return PlayerPrefsWrapper.GetString(teacherGuideURLKey + LanguageManager.Instance.SelectedLanguage.ConfigurationLanguageCode, LanguageManager.Instance.SelectedLanguage.DefaultTeacherGuideURL);
                }
                else
                {
                    return teacherGuideURL;
                }
            }
            set
            {
                teacherGuideURL = value;
                if (!string.IsNullOrEmpty(teacherGuideURL))
                {
                    // Written under the language selected while the response is deserialized.
                    PlayerPrefsWrapper.SetString(teacherGuideURLKey + LanguageManager.Instance.SelectedLanguage.ConfigurationLanguageCode, teacherGuideURL);
                }
            }
        }
        
        private string teacherGuideURL;

        [JsonProperty("computationalthinkingteacherguide")]
        public string TeacherGuideComputationalURL
        {
            get 
            {
                if (string.IsNullOrEmpty(teacherGuideComputationalURL))
                {
                    // Same per-language caching and default fallback as TeacherGuideURL.
                    return PlayerPrefsWrapper.GetString(teacherGuideComputationalURLKey + LanguageManager.Instance.SelectedLanguage.ConfigurationLanguageCode, LanguageManager.Instance.SelectedLanguage.DefaultTeacherGuideComputationalURL);
                }
                else
                {
                    return teacherGuideComputationalURL;
                }
            }
            set
            {
                teacherGuideComputationalURL = value;
                if (!string.IsNullOrEmpty(teacherGuideComputationalURL))
                {
                    PlayerPrefsWrapper.SetString(teacherGuideComputationalURLKey + LanguageManager.Instance.SelectedLanguage.ConfigurationLanguageCode, teacherGuideComputationalURL);
                }
            }
        }
        
        private string teacherGuideComputationalURL;

        [JsonProperty("scienceteachersguide")]
        public string TeacherGuideScienceURL
        {
            get 
            {
                if (string.IsNullOrEmpty(teacherGuideScienceURL))
                {
                    // Same per-language caching and default fallback as TeacherGuideURL.
                    return PlayerPrefsWrapper.GetString(teacherGuideScienceURLKey + LanguageManager.Instance.SelectedLanguage.ConfigurationLanguageCode, LanguageManager.Instance.SelectedLanguage.DefaultTeacherGuideScienceURL);
                }
                else
                {
                    return teacherGuideScienceURL;
                }
            }
            set
            {
                teacherGuideScienceURL = value;
                if (!string.IsNullOrEmpty(teacherGuideScienceURL))
                {
                    PlayerPrefsWrapper.SetString(teacherGuideScienceURLKey + LanguageManager.Instance.SelectedLanguage.ConfigurationLanguageCode, teacherGuideScienceURL);
                }
            }
        }
        
        private string teacherGuideScienceURL;
        
        [JsonProperty("introduction")]
        public string TeacherGuideIntroductionURL
        {
            get 
            {
                if (string.IsNullOrEmpty(teacherGuideIntroductionURL))
                {
                    // Same per-language caching and default fallback as TeacherGuideURL.
                    return PlayerPrefsWrapper.GetString(teacherGuideIntroductionURLKey + LanguageManager.Instance.SelectedLanguage.ConfigurationLanguageCode, LanguageManager.Instance.SelectedLanguage.DefaultTeacherGuideIntroductionURL);
                }
                else
                {
                    return teacherGuideIntroductionURL;
                }
            }
            set
            {
                teacherGuideIntroductionURL = value;
                if (!string.IsNullOrEmpty(teacherGuideIntroductionURL))
                {
                    PlayerPrefsWrapper.SetString(teacherGuideIntroductionURLKey + LanguageManager.Instance.SelectedLanguage.ConfigurationLanguageCode, teacherGuideIntroductionURL);
                }
            }
        }
        
        private string teacherGuideIntroductionURL;

        [JsonProperty("toolbox")]
        public string TeacherGuideToolboxURL
        {
            get 
            {
                if (string.IsNullOrEmpty(teacherGuideToolboxURL))
                {
                    // Same per-language caching and default fallback as TeacherGuideURL.
                    return PlayerPrefsWrapper.GetString(teacherGuideToolboxURLkey + LanguageManager.Instance.SelectedLanguage.ConfigurationLanguageCode, LanguageManager.Instance.SelectedLanguage.DefaultTeacherGuideToolboxURL);
                }
                else
                {
                    return teacherGuideToolboxURL;
                }
            }
            set
            {
                teacherGuideToolboxURL = value;
                if (!string.IsNullOrEmpty(teacherGuideToolboxURL))
                {
                    PlayerPrefsWrapper.SetString(teacherGuideToolboxURLkey + LanguageManager.Instance.SelectedLanguage.ConfigurationLanguageCode, teacherGuideToolboxURL);
                }
            }
        }
        
        private string teacherGuideToolboxURL;

        [JsonProperty("analyticsMode")]
        public string AnalyticsShowMode
        {
            get
            {
                if (string.IsNullOrEmpty(analyticsShowMode))
                {
                    // With no response value and no cache, the platform default from
                    // GetDefaultAnalyticsValueForCurrentPlatform applies.
                    return PlayerPrefsWrapper.GetString(analyticsShowModeKey, GetDefaultAnalyticsValueForCurrentPlatform());
                }
                else
                {
                    return analyticsShowMode;
                }
            } 
            set
            {
                // Lowercased before the check, so "Full" or "FULL" are stored as "full".
                string valueLower = value.ToLower();
                Debug.Log("setting analytics mode to: " + valueLower);
                if (!string.IsNullOrEmpty(valueLower))
                {
                    if ((valueLower == AnalyticsModeFull) || (valueLower == AnalyticsModeLight) || (valueLower == AnalyticsModeOff))
                    {
                        // Once the field holds "off", later valid values are not stored and "off"
                        // is written to the cache again. On a fresh Config the field is null, so
                        // the first valid value is taken.
                        if (analyticsShowMode != AnalyticsModeOff)
                        {
                            analyticsShowMode = valueLower;
                        }
                        // Writes the field rather than the incoming value, so the cache matches
                        // what the getter returns.
                        PlayerPrefsWrapper.SetString(analyticsShowModeKey, analyticsShowMode);
                    }
                    else
                    {
                        Debug.Log("Invalid analytics mode");
                    }
                }
                
            }
        }

        private string analyticsShowMode;

        private string GetDefaultAnalyticsValueForCurrentPlatform()
        {
            // Windows store, UWP, Windows 7, Android and OSX default to light. iOS, ChromeOS,
            // Windows 10 desktop and any other platform default to full.
            switch (AppManager.CurrentWeDoPlatform)
            {
                case AppManager.WeDoPlatform.WindowsStoreApp:
                case AppManager.WeDoPlatform.UniveralWindowsPackage:
                case AppManager.WeDoPlatform.Windows7Desktop:
                case AppManager.WeDoPlatform.Android:
                case AppManager.WeDoPlatform.OSX:
                    return AnalyticsModeLight;
                case AppManager.WeDoPlatform.iOS:
                case AppManager.WeDoPlatform.ChromeOS:
                case AppManager.WeDoPlatform.Windows10Desktop:
                    return AnalyticsModeFull;
                default:
                    return AnalyticsModeFull;
            }
        }

        [JsonProperty("onboardingshowmode")]
        public string OnboardingShowMode
        {
            get
            {
                if (string.IsNullOrEmpty(onboardingShowMode))
                {
                    // "-1" means unlimited (OnboardingShowModeInfinite) and is the fallback when
                    // nothing is cached. Other values are read as a count by
                    // OnboardingShowModeLimit.
                    return PlayerPrefsWrapper.GetString(onboardingShowModeKey, "-1");
                }
                else
                {
                    return onboardingShowMode;
                }
            } 
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    onboardingShowMode = value;
                    PlayerPrefsWrapper.SetString(onboardingShowModeKey, onboardingShowMode);
                }
            }
        }

        private string onboardingShowMode;

        [JsonProperty("teacherresourcesurl")]
        public string TeacherResourcesGuideURL
        {
            get
            {
                if (string.IsNullOrEmpty(teacherResourcesGuideURL))
                {
                    // Not per-language, unlike the teacher guide URLs. The lesson plans and
                    // support getters below work the same way, each with a fixed fallback URL.
                    return PlayerPrefsWrapper.GetString(teacherResourcesURLKey, "https://education.vendor.example/en-us/support/wedo-2/teacher-guides");
                }
                else
                {
                    return teacherResourcesGuideURL;
                }
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    teacherResourcesGuideURL = value;
                    PlayerPrefsWrapper.SetString(teacherResourcesURLKey, teacherResourcesGuideURL);
                }
            }
        }

        private string teacherResourcesGuideURL;

        [JsonProperty("lessonplansurl")]
        public string LessonPlansURL
        {
            get
            {
                if (string.IsNullOrEmpty(lessonPlansURL))
                {
                    return PlayerPrefsWrapper.GetString(lessonPlansURLKey, "https://education.vendor.example/lessons");
                }
                else
                {
                    return lessonPlansURL;
                }
                
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    lessonPlansURL = value;
                    PlayerPrefsWrapper.SetString(lessonPlansURLKey, lessonPlansURL);
                }
            }
        }

        private string lessonPlansURL;

        [JsonProperty("customerService")]
        public string SupportURL
        {
            get 
            {
                if (string.IsNullOrEmpty(supportURL))
                {
                    return PlayerPrefsWrapper.GetString(supportURLKey, "https://education.vendor.example/support");
                }
                else
                {
                    return supportURL;
                }                
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    supportURL = value;
                    PlayerPrefsWrapper.SetString(supportURLKey, supportURL);
                }
            }
        }

        private string supportURL;
    };



    /// <summary>
    /// Set in Awake; if more than one instance wakes, the last one wins.
    /// </summary>
    public static ConfigurationManager Instance;
    /// <summary>
    /// Configuration API version placed in the request URL, not the app version. Only Chrome builds
    /// change it.
    /// </summary>
    string ConfigurationVersion;
    string platformID;

    /// <summary>
    /// Checks the platform defines in order and keeps the first match. If none matches, platformID
    /// stays unset.
    /// </summary>
    private ConfigurationManager()
    {
        ConfigurationVersion = "1.0.0";

        if (Utils.PlatformDefines.IsIosApp())
        {
            platformID = "ios";
        }
        else if (Utils.PlatformDefines.IsStandaloneOSXApp())
        {
            platformID = "osx";
        }
        else if (Utils.PlatformDefines.IsAndroidApp())
        {
            platformID = "android";
        }
        else if (Utils.PlatformDefines.IsWindows7DesktopApp())
        {
            platformID = "win7";
        }
        else if (Utils.PlatformDefines.IsWindows10DesktopApp())
        {
            platformID = "win10i";
        }
        else if (Utils.PlatformDefines.IsWindows10StoreApp())
        {
            platformID = "win10s";
        }
        else if (Utils.PlatformDefines.IsWindowsStoreApp())
        {
            platformID = "win8";
        }
        else if (Utils.PlatformDefines.IsChromeApp())
        {
            platformID = "chrome";
            ConfigurationVersion = "1.4.0";
        }
    }

    /// <summary>
    /// Replaced by a fresh Config at the start of each request, so while a request runs it serves
    /// cached values only.
    /// </summary>
    public Config Configuration { get; private set; }

    /// <summary>
    /// Complete and Failed are both cleared at request start. Processing stays true from then until
    /// ParseKillswitchResult finishes, and while it is true Initialize does nothing.
    /// </summary>
    public bool ConfigurationRequestComplete { get; private set; }
    public bool ConfigurationRequestFailed { get; private set; }
    public bool ConfigurationRequestProcessing { get; private set; }

    void Awake()
    {
        Instance = this;
        Configuration = new Config();
    }

    public void Initialize()
    {
        if (!ConfigurationRequestProcessing)
        {
            StartCoroutine(ContactKillswitch());
            // Subscribes Initialize to language changes so the configuration is fetched again for
            // the new locale. A change that arrives while a request is running starts nothing.
            LanguageManager.Instance.OnLanguageChanged += Initialize;
        }
    }

    IEnumerator ContactKillswitch()
    {
        Debug.Log("Starting new Configuration Request - Platform: " + platformID + ", Version: " + ConfigurationVersion + 
            ", Locale: " + LanguageManager.Instance.SelectedLanguage.ConfigurationLanguageCode);
        String url;
        if (Utils.PlatformDefines.IsChinaBuild())
        {
            Debug.Log("This is a build for China.. Setting url correspondingly.");
            url = baseConfigurationChinaURL;
        }
        else
        {
            // For example, on iOS the placeholders become "ios", "1.0.0" and the selected
            // language's code.
            url = baseConfigurationURL.Replace("%PLATFORM%", platformID).Replace("%VERSION%", ConfigurationVersion).Replace("%LOCALE%", LanguageManager.Instance.SelectedLanguage.ConfigurationLanguageCode);
        }
        // Reset after the URL is built, so a restart after a timeout resets them again.
        ConfigurationRequestComplete = false;
        ConfigurationRequestFailed = false;
        ConfigurationRequestProcessing = true;
        Configuration = new Config();
        if (!String.IsNullOrEmpty(url))
        {
            Debug.Log("Getting Configuration From url: " + url);
            Dictionary<string, string> initHeaders = new Dictionary<string, string>();
            initHeaders.Add("Accept", "text/html");
            WWW request = new WWW(url, null, initHeaders);
            // realtimeSinceStartup ignores Time.timeScale, so the 10-second limit holds even while
            // the game is paused.
            float startLoading = Time.realtimeSinceStartup;
            while (!request.isDone)
            {
                // After 10 seconds, a new ContactKillswitch coroutine starts from the beginning
                // and rebuilds the URL; the pending download is no longer watched.
                if (startLoading + 10 < Time.realtimeSinceStartup)
                {
               
                    Debug.Log("KILLSWITCH: response timed out");
                    StartCoroutine(ContactKillswitch());
                    yield break;
                }
                // Waits one frame between checks.
                yield return null;
            }
          
            // Error, body and headers all go to the parser unchecked; ParseKillswitchResult
            // decides between success and failure.
            StartCoroutine(HandleParseKillswitchResult(request.error, request.text, request.responseHeaders));
        }
    }

    public IEnumerator HandleParseKillswitchResult(string error, string text, Dictionary<string, string> responseHeaders)
    {
        //We have to prevent initializing while webview is loading configuration, due to the fact that Lecture Windows
        //needs WebView Content to be initialized
        while(WebViewConfigurationController.LoadingConfiguration)
        {
            // Polls every quarter second rather than every frame.
            yield return new WaitForSeconds(0.25f);
        }
        ParseKillswitchResult(error, text, responseHeaders);
    }

    public bool AnalyticsShowModeOn
    {
        // Any value other than "off" counts as on, including a platform default or a cached value.
        get { return Configuration.AppSpecifics.AnalyticsShowMode != "off"; }
    }

    public bool AnalyticsShowModeFull
    {
        // Only exactly "full"; "light" is on but not full.
        get { return Configuration.AppSpecifics.AnalyticsShowMode == "full"; }
    }

    public bool OnboardingShowModeInfinite
    {
        get { return Configuration.AppSpecifics.OnboardingShowMode == "-1"; }
    }

    public int OnboardingShowModeLimit
    {
        get
        {
            int value = int.MaxValue;
            // TryParse overwrites value even when it fails, so the int.MaxValue start never
            // survives. "5" gives 5, "-1" gives -1, and an unparsable string gives 0.
            int.TryParse(Configuration.AppSpecifics.OnboardingShowMode, out value);
            return value;
        }
    }

    public bool KillSwitchActivated
    {
        get
        {
            // Only the exact string "1" activates the kill switch; the uncached default "0" does
            // not.
            return Configuration.AppSpecifics.KillSwitch == "1";
        }
        
    }

    public bool MinVersionActivated
    {
        get
        {
            try
            {
                System.Version minimumVersion = new System.Version(Configuration.AppSpecifics.MinimumVersion);
                System.Version appVerison = new System.Version(AppManager.Instance.Version);
                // For example, minimum "2.1.0" against app "2.0.5" compares greater, so this
                // returns true. Equal versions return false.
                return (minimumVersion.CompareTo(appVerison) > 0);
            }
            catch
            {
                // Any parse failure, including an empty or malformed minimum version, counts as
                // not activated.
                return false;
            }
        }            
    }

    public void ParseKillswitchResult(string error, string text, Dictionary<string, string> responseHeaders)
    {
        Debug.Log("ConfigurationManager: " + error + " " + text);
        // Reset here as well, so a response that parses after a restarted request is not marked
        // failed.
        ConfigurationRequestFailed = false;

        if (!string.IsNullOrEmpty(error))
        {
            ConfigurationRequestFailed = true;
            Debug.Log("ConfigurationManager Endpoint Error: " + error);
        }
        else
        {
            try
            {
                //We cache the configuration response on playlist prefs, we need to load it here
                Config configuration = JsonConvert.DeserializeObject<Config>(text);
                // A null available version skips the standalone update check.
                if (configuration.AppSpecifics.AvailableAppVersion != null)
                {
                    // If this throws, the catch below runs and Configuration keeps the fresh
                    // Config from request start. The setters have already cached this response's
                    // values by then.
                    SetAvailableAppVersionForStandalone(configuration.AppSpecifics.AvailableAppVersion, configuration.AppSpecifics.AppUpdateURL);
                }
                // Assigned only after both deserialization and the version check have succeeded.
                Configuration = configuration;
            }
            catch (Exception e)
            {
                ConfigurationRequestFailed = true;
                Debug.LogError("Exception happened while trying to parse backend data. Exception: " + e);
                Debug.LogError("Backend data - text: " + text + " - error: " + error);
            }
        }

        if (ConfigurationRequestFailed)
        {
            Debug.Log("ConfigurationManager: Cache ");
            // The cached content URL is applied again only when neither the cached kill switch nor
            // the cached minimum version is active. On failure, both checks read the fresh
            // Config's cache fallbacks.
            if (!KillSwitchActivated && !MinVersionActivated && !string.IsNullOrEmpty(PlayerPrefsWrapper.GetString(contentURLKey)))
            {
                Debug.Log("ConfigurationManager: Using Cached Content URL");
                //We only have to set the cache content url, the rest of the logic, like killswitch & minversion will Stay the same
                WebViewConfigurationController.ChangeConfigurationAbsoluteProjectFolderURL(PlayerPrefsWrapper.GetString(contentURLKey));
            }
        }

        // Set on both success and failure; callers tell the two apart through
        // ConfigurationRequestFailed.
        ConfigurationRequestComplete = true;

        // Clearing this lets a later Initialize, such as one triggered by a language change, start
        // a new request.
        ConfigurationRequestProcessing = false;
    }

    /// <summary>
    /// Runs only in standalone, non-editor builds. A malformed version string throws, and the
    /// response then counts as failed.
    /// </summary>
    private static void SetAvailableAppVersionForStandalone(string version, string appUpdateURL)
    {
        if (!Utils.PlatformDefines.IsStandalone())
        {
            return;
        }
        if (Utils.PlatformDefines.IsEditor())
        {
            return;
        }
        
        System.Version availableAppVersion = new System.Version(version);
        System.Version appVerison = new System.Version(AppManager.Instance.Version);
        // For example, available "3.1.0" against app "3.0.2" compares greater, so the update
        // dialog opens. An equal or older version only logs.
        if (availableAppVersion.CompareTo(appVerison) > 0)
        {
            Debug.Log ("Found new Version: " + version + " newer than " + AppManager.Instance.Version);
            DialogManager.Instance.DisplayUpdateAppDialog(appUpdateURL);
        }
        else
        {
            Debug.Log ("Version up-to-date: " + version + " not newer than " + AppManager.Instance.Version);
        }
    }
}
