/*
 * Holds Chrome platform information that arrives as base64-encoded JSON strings and turns it into
 * readable OS, CPU, memory and language values. Each raw *Base64Json setter stores the string,
 * decodes the base64 to UTF-8 text, parses the JSON, logs it through AnalyticsLogger and then
 * fills the derived properties. Derived values therefore stay null, false or zero until their raw
 * string has been assigned. HasReceivedAllAsyncChromePlatformMessages reports when all four raw
 * strings are present, and the description methods read the derived values, so they belong after
 * that point. All state is static and shared by the whole application.
 */
using System;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Utils;

namespace Managers
{
    // we only use this on chromebooks - do not use this on tablets, else nullpointerexceptions will happen
    public class ChromeAppManager
    {
        // these are the statics. they are set from java, and then use their mutators to process the strings
        private static string _platformInfoBase64Json;
        /// <summary>
        /// Backing fields for the derived values. They start as null, false or zero and are filled
        /// when the raw base64 properties are decoded.
        /// </summary>
        private static string _platformInfoChromeVersion;
        private static string _platformInfoOS;
        private static string _platformInfoOSDetails;
        private static string _platformInfoCpuModel;
        private static string _platformInfoCpuBase64Json;
        private static int _platformInfoMemoryTotal;
        private static int _platformInfoMemoryAvailable;
        private static string _platformInfoMemoryBase64Json;
        private static bool _isArmArchitecture;
        private static string _platformInfoLanguageBase64Json;
        private static string _language;
        private static string _uiLanguage;

        #region Init

        public static void Initialize()
        {
        }

        #endregion

        #region Mode Handling

        public static void ApplicationModChanged(ApplicationMode applicationMode)
        {
        }

        #endregion

        #region PlatformInfo asynchronous getter/setter
        // a couple of stuff do not work on the C++/NDK level, so we need to use Java for some things
        // unfortunately async, so we have to use getters/setter as a crutch

        public static bool HasReceivedAllAsyncChromePlatformMessages()
        {
            // Only the four raw strings are checked. Each setter assigns its raw field before
            // decoding, so a string counts as received as soon as it is set.
            return (PlatformInfoBase64Json != null &&
                        PlatformInfoCpuBase64Json != null &&
                        PlatformInfoMemoryBase64Json != null &&
                        PlatformInfoLanguageBase64Json != null);
        }

        public static string GetOSName()
        {
            // PlatformInfoOS must be set and non-empty for these Substring calls. The first
            // character is upper-cased, so "linux" becomes "Linux/Chrome", while "cros" in any
            // casing maps to "ChromeOS".
            string osName = PlatformInfoOS.Substring(0, 1).ToUpper() + PlatformInfoOS.Substring(1);
            if (PlatformInfoOS.ToLowerInvariant() == "cros")
                return "ChromeOS";
            return osName + "/Chrome";
        }

        public static string GetOSNameAndDescription()
        {
            // Produces the GetOSName result, then the chromeVersion value, then the
            // platformOSDetails value in brackets.
            return GetOSName() + " " + PlatformInfoChromeVersion + " (" + PlatformInfoOSDetails + ")";
        }

        public static string GetDeviceModelDescription()
        {
            // On Chrome OS the device is called "Chromebook" rather than "ChromeOS"; other systems
            // reuse GetOSName. RAM comes from the memory JSON in MB and the GPU from Unity's
            // SystemInfo, so the text only has CPU and RAM values once those raw strings have
            // arrived.
            string os = (PlatformInfoOS.ToLowerInvariant() == "cros")
                ? "Chromebook"
                : GetOSName();
            return os + " CPU: " + PlatformInfoCpuModel + ", RAM: " + PlatformInfoMemoryTotal + "MB, GPU: " + SystemInfo.graphicsDeviceName + " (" + SystemInfo.graphicsDeviceType + ")";
        }
        // the platform info object has these keys:
        // chromeVersion: "61.0.3163.98",
        // platformOS: "cros",
        // platformOSDetails: "2014.05.31.145455 (Official Build) stable-channel celes",
        // isArmArchitecture: false
        public static string PlatformInfoBase64Json
        {
            // Raw platform info string; its setter is where the OS, version, details and ARM flag
            // get their values.
            get { return _platformInfoBase64Json; }
            set
            {
				_platformInfoBase64Json = value;
                //base64 decode
				var data = Convert.FromBase64String(_platformInfoBase64Json);
				// Convert.FromBase64String throws a FormatException on invalid base64, and by then
				// the raw field has already been assigned.
				var decodedString = Encoding.UTF8.GetString(data);
                //json decode
				AnalyticsLogger.Instance.LogApplicationEvent("platformInfo: " + decodedString, LoggerTarget.All);
				var platformInfo = JSONSerializer.ParseJSON(decodedString);
				// Each key is read from the parsed dictionary. IsArmArchitecture is set through
				// its property, so the change is also logged.
				IsArmArchitecture = JSONNodeUtil.GetNode("isArmArchitecture", platformInfo.GetDictionary()).GetBool();
				PlatformInfoChromeVersion = JSONNodeUtil.GetNode("chromeVersion", platformInfo.GetDictionary()).GetString();
				PlatformInfoOSDetails = JSONNodeUtil.GetNode("platformOSDetails", platformInfo.GetDictionary()).GetString();
				PlatformInfoOS = JSONNodeUtil.GetNode("platformOS", platformInfo.GetDictionary()).GetString();
            }
        }

        public static string PlatformInfoChromeVersion
        {
            get { return _platformInfoChromeVersion; }
            set { _platformInfoChromeVersion = value; }
        }

        public static string PlatformInfoOS
        {
            get { return _platformInfoOS; }
            set { _platformInfoOS = value; }
        }

        public static string PlatformInfoOSDetails
        {
            get { return _platformInfoOSDetails; }
            set { _platformInfoOSDetails = value; }
        }


        public static string PlatformInfoCpuModel
        {
            get { return _platformInfoCpuModel; }
            set { _platformInfoCpuModel = value; }
        }

        public static string PlatformInfoCpuBase64Json
        {
            get { return _platformInfoCpuBase64Json; }
            set
            {
                _platformInfoCpuBase64Json = value;
                //base64 decode
                var data = Convert.FromBase64String(_platformInfoCpuBase64Json);
                var decodedString = Encoding.UTF8.GetString(data);
                //json decode
                AnalyticsLogger.Instance.LogApplicationEvent("system.cpu info: " + decodedString, LoggerTarget.All);
                var cpuInfo = JSONSerializer.ParseJSON(decodedString);
                var archName = JSONNodeUtil.GetNode("archName", cpuInfo.GetDictionary());
                // Only the modelName key is kept, in PlatformInfoCpuModel, which
                // GetDeviceModelDescription reports.
                PlatformInfoCpuModel = JSONNodeUtil.GetNode("modelName", cpuInfo.GetDictionary()).GetString();
                AnalyticsLogger.Instance.LogApplicationEvent("CPU Model: " + PlatformInfoCpuModel, LoggerTarget.All);
            }
        }

        /// <summary>
        /// Read-only; it is set only by the memory JSON setter, in whole megabytes, and is zero
        /// before that.
        /// </summary>
        public static int PlatformInfoMemoryTotal
        {
            get { return _platformInfoMemoryTotal; }
        }

        public static int PlatformInfoMemoryAvailable
        {
            get { return _platformInfoMemoryAvailable; }
        }

        public static string PlatformInfoMemoryBase64Json
        {
            get { return _platformInfoMemoryBase64Json; }
            set
            {
                _platformInfoMemoryBase64Json = value;
                //base64 decode
                var data = Convert.FromBase64String(_platformInfoMemoryBase64Json);
                var decodedString = Encoding.UTF8.GetString(data);
                //json decode
                AnalyticsLogger.Instance.LogApplicationEvent("system.memory info: " + decodedString, LoggerTarget.All);
                var memoryInfo = JSONSerializer.ParseJSON(decodedString);
                // Byte counts are divided by 1048576 (1024 × 1024) and truncated by the int cast.
                // For example, a capacity of 4294967296 bytes gives 4096 MB, and 1500000000 bytes
                // gives 1430.51, stored as 1430.
                _platformInfoMemoryTotal = (int)(JSONNodeUtil.GetNode("capacity", memoryInfo.GetDictionary()).GetFloat() / 1048576f);
                _platformInfoMemoryAvailable = (int)(JSONNodeUtil.GetNode("availableCapacity", memoryInfo.GetDictionary()).GetFloat() / 1048576f);
                AnalyticsLogger.Instance.LogApplicationEvent("System memory - [ Total RAM: " + _platformInfoMemoryTotal + "MB, Available RAM: " + _platformInfoMemoryAvailable + "MB ]", LoggerTarget.All);
            }
        }

        public static bool IsArmArchitecture
        {
            get { return _isArmArchitecture; }
            set
            {
                // The new value is logged before it is stored.
                AnalyticsLogger.Instance.LogApplicationEvent("Updating IsArmArchitecture: " + (value.ToString()), LoggerTarget.All);
                _isArmArchitecture = value;
            }
        }

        /// <summary>
        /// Uses the same decode, log and parse steps as the other raw setters, applied to the
        /// language JSON.
        /// </summary>
        public static string PlatformInfoLanguageBase64Json
        {
            get { return _platformInfoLanguageBase64Json; }
            set
            {
                _platformInfoLanguageBase64Json = value;
                //base64 decode
                var data = Convert.FromBase64String(_platformInfoLanguageBase64Json);
                var decodedString = Encoding.UTF8.GetString(data);
                //json decode
                AnalyticsLogger.Instance.LogApplicationEvent("language info: " + decodedString, LoggerTarget.All);
                var languageInfo = JSONSerializer.ParseJSON(decodedString);
                var acceptLanguage = JSONNodeUtil.GetNode("acceptLanguage", languageInfo.GetDictionary()).GetString();
                // acceptLanguages is only logged. PlatformInfoLanguage takes acceptLanguage and
                // PlatformInfoUILanguage takes uiLanguage, each through a setter that logs the
                // update.
                var acceptLanguages = JSONNodeUtil.GetNode("acceptLanguages", languageInfo.GetDictionary()).GetString();
                var uiLanguage = JSONNodeUtil.GetNode("uiLanguage", languageInfo.GetDictionary()).GetString();
                PlatformInfoLanguage = acceptLanguage;
                PlatformInfoUILanguage = uiLanguage;
                AnalyticsLogger.Instance.LogApplicationEvent("System language - [ accept language: " + acceptLanguage + " (" + acceptLanguages + "), ui language: " + uiLanguage + " ]", LoggerTarget.All);
            }
        }

        public static string PlatformInfoLanguage
        {
            get { return _language; }
            set
            {
                AnalyticsLogger.Instance.LogApplicationEvent("Updating Language: " + value, LoggerTarget.All);
                _language = value;
            }
        }

        public static string PlatformInfoUILanguage
        {
            get { return _uiLanguage; }
            set
            {
                AnalyticsLogger.Instance.LogApplicationEvent("Updating UI Language: " + value, LoggerTarget.All);
                _uiLanguage = value;
            }
        }

        #endregion
    }
}
