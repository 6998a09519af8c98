/*
 * Singleton component that chooses the app language and serves localized strings. Awake registers
 * the instance and sorts the Languages table; Initialize takes the language from saved preferences
 * or from the platform detector, and SetSelectedLanguage saves it, loads its XML files from
 * StreamingAssets and logs analytics. Texts live in two maps, the default language's and the
 * selected one's, read by the Get methods. OnLanguageChanged tells listeners such as TextLocalizer
 * to refresh, and CompensateLeftToRight shapes Arabic text and marks it right-to-left.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
using ArabicSupport;
using Managers;
using Utils;
using UnityEngine;

public class LanguageManager : MonoBehaviour {

    /// <summary>
    /// Display text plus its direction; within this class LeftToRight is false only for strings
    /// CompensateLeftToRight found to contain Arabic.
    /// </summary>
    public struct LocalizedString {
        public string Value;
        public bool LeftToRight;
        public LocalizedString(string value, bool leftToRight) {
            Value = value;
            LeftToRight = leftToRight;
        }
    }

    public delegate void OnLanguageChangedDelegate();

    //Singleton instance
    public static LanguageManager Instance;

    /// <summary>
    /// Set in the inspector; Awake reorders it in place and rewrites Arabic names, so later readers
    /// see sorted, shaped entries.
    /// </summary>
    public LanguageNameCodePair[] Languages;

    /// <summary>
    /// Null until the first selection, so the first SelectLanguage call with a non-null name loads
    /// files.
    /// </summary>
    private string selectedLanguageName;

    private Dictionary<string, LocalizedString> SelectedLanguageLocalizedTexts = new Dictionary<string, LocalizedString>();
    private Dictionary<string, LocalizedString> DefaultLanguageLocalizedTexts = new Dictionary<string, LocalizedString>();

    /// <summary>
    /// Invoked at the end of each load while LanguageLoaded is still false.
    /// </summary>
    public OnLanguageChangedDelegate OnLanguageChanged;

    public bool LanguageLoaded { get; private set; }

    /// <summary>
    /// Matched case-insensitively against ISOLanguageCode; when no entry matches, DefaultLanguage
    /// is null and building file paths throws.
    /// </summary>
    public string DefaultLanguageISOCode     = "en-US";

    // Changes the selected language and loads its texts
    void SelectLanguage(string value) {
        // Selecting the current name again does nothing, so files are not reloaded.
        if (selectedLanguageName != value) {
            selectedLanguageName = value;
            // An unknown name resolves to the default entry, so both paths can name the same file;
            // code ENUS gives streamingAssetsPath/Localization/app/ENUS.xml.
            string selectedLanguageFilePath = Application.streamingAssetsPath + "/Localization/app/" + SelectedLanguage.LanguageCode + ".xml";
            string defaultLanguageFilePath = Application.streamingAssetsPath + "/Localization/app/" + DefaultLanguage.LanguageCode + ".xml";
                        
            LoadLanguage(selectedLanguageFilePath, defaultLanguageFilePath);
        }
    }

    /// <summary>
    /// Rebuilds both maps from disk, then notifies listeners. A malformed file or a repeated ID
    /// throws out of here, leaving LanguageLoaded false and no notification sent.
    /// </summary>
    void LoadLanguage(string selectedLanguageFilePath, string defaultLanguageFilePath) {

        LanguageLoaded = false;

        SelectedLanguageLocalizedTexts.Clear();
        DefaultLanguageLocalizedTexts.Clear();

        // load default language if not yet done
        if (DefaultLanguageLocalizedTexts.Count == 0) {

            XmlDocument defaultLanguageXMLDocument = null;

            // Both maps were cleared just above, so the default file is parsed on every load.
            defaultLanguageXMLDocument = LoadXMLDocument(defaultLanguageFilePath);
            // A missing default file leaves the default map empty, so GetDefaultLocalizedText
            // returns placeholders.
            if (defaultLanguageXMLDocument == null) {
                Debug.Log("failed to load language at path " + defaultLanguageFilePath);
            }
            else {
                ParseXML(defaultLanguageXMLDocument, ref DefaultLanguageLocalizedTexts);
            }

        }

        XmlDocument selectedLanguageXMLDocument = null;

        selectedLanguageXMLDocument = LoadXMLDocument(selectedLanguageFilePath);
        // load selected language file and store it in map


        if (selectedLanguageXMLDocument != null) {
            ParseXML(selectedLanguageXMLDocument, ref SelectedLanguageLocalizedTexts);
        } else {
            Debug.Log("Failed to load " + selectedLanguageFilePath + " Loading default");
            // A missing selected file gives a copy of the default map; an existing selected file
            // gets no per-key fallback, so an ID absent from it yields the placeholder, not the
            // default text.
            SelectedLanguageLocalizedTexts = new Dictionary<string, LocalizedString>(DefaultLanguageLocalizedTexts);
        }

        if (OnLanguageChanged != null) {
            OnLanguageChanged();
        }

        LanguageLoaded = true;
    }

    /// <summary>
    /// Linear search by exact display name; no match returns DefaultLanguage, which can itself be
    /// null.
    /// </summary>
    public LanguageNameCodePair SelectedLanguage {
        get {
            foreach (LanguageNameCodePair pair in Languages) {
                if (pair.LanguageName == selectedLanguageName) {
                    return pair;
                }
            }
            return DefaultLanguage;
        }
    }

    // Method that returns the default language (EN)
    public LanguageNameCodePair DefaultLanguage {
        get {
            foreach (LanguageNameCodePair languagepair in Languages) {
                // Case-insensitive, so en-us matches en-US; the first match in the current array
                // order wins.
                if (languagepair.ISOLanguageCode.ToLower() == DefaultLanguageISOCode.ToLower()) {
                    return languagepair;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Stores name and code in PlayerPrefsWrapper for Initialize to restore next session, loads the
    /// texts by name, then reports to analytics; the code only feeds the tracker mapping and the
    /// preferences.
    /// </summary>
    public void SetSelectedLanguage(string languageSelected, string languageCodeSelected) {

        // set session preferences
        PlayerPrefsWrapper.SetString("LanguageName", languageSelected);
        PlayerPrefsWrapper.SetString("LanguageCode", languageCodeSelected);

        SelectLanguage(languageSelected);

        // Each listed code maps to one tracker language inside an action handed to
        // AnalyticsLogger; any other code sends no language change.
        AnalyticsLogger.Instance.AddAdobeLoggerAction(() =>
        {
            switch (languageCodeSelected)
            {
                case "danish":
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.ChangeLanguage(LEGO.Tracking.Interfaces.Language.DK);
                        break;
                    }
                case "GER":
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.ChangeLanguage(LEGO.Tracking.Interfaces.Language.DE);
                        break;
                    }
                case "ENUS":
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.ChangeLanguage(LEGO.Tracking.Interfaces.Language.EN);
                        break;
                    }
                case "en_au":
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.ChangeLanguage(LEGO.Tracking.Interfaces.Language.EN_AU);
                        break;
                    }
                case "ENUK":
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.ChangeLanguage(LEGO.Tracking.Interfaces.Language.EN_GB);
                        break;
                    }
                case "ES":
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.ChangeLanguage(LEGO.Tracking.Interfaces.Language.ES);
                        break;
                    }
                case "FRFR":
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.ChangeLanguage(LEGO.Tracking.Interfaces.Language.FR);
                        break;
                    }
                case "japanese":
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.ChangeLanguage(LEGO.Tracking.Interfaces.Language.JA);
                        break;
                    }
                case "korean":
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.ChangeLanguage(LEGO.Tracking.Interfaces.Language.Kr);
                        break;
                    }
                case "norwegian":
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.ChangeLanguage(LEGO.Tracking.Interfaces.Language.No);
                        break;
                    }
                case "portugeese":
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.ChangeLanguage(LEGO.Tracking.Interfaces.Language.PT);
                        break;
                    }
                case "russian":
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.ChangeLanguage(LEGO.Tracking.Interfaces.Language.RU);
                        break;
                    }
                case "swedish":
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.ChangeLanguage(LEGO.Tracking.Interfaces.Language.SV);
                        break;
                    }
                case "chinese":
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.ChangeLanguage(LEGO.Tracking.Interfaces.Language.ZH);
                        break;
                    }
                case "NLNL":
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.ChangeLanguage(LEGO.Tracking.Interfaces.Language.NL);
                        break;
                    }
                case "arabic":
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.ChangeLanguage(LEGO.Tracking.Interfaces.Language.AR);
                        break;
                    }
                default:
                    break;
                
            }
        });


        AnalyticsLogger.Instance.LogApplicationEvent("Application Language", new[] { "selectedLanguageName" }, new[] { selectedLanguageName }, LoggerTarget.All);
    }

    // Method that returns the string based on the locaclised string ID
    public LocalizedString GetDefaultLocalizedText(string localizedStringID) {
        if (DefaultLanguageLocalizedTexts.ContainsKey(localizedStringID)) {
            return DefaultLanguageLocalizedTexts[localizedStringID];
        }
        return new LocalizedString("LOCALIZATION_ID_NOT_FOUND_" + DefaultLanguage.LanguageName + "_" + localizedStringID, true);
    }

    /// <summary>
    /// Same lookup on the selected map, with the selected language's name in the placeholder;
    /// before the first load both maps are empty, so every ID gives a placeholder.
    /// </summary>
    public LocalizedString GetSelectedLocalizedText(string localizedStringID) {
        if (SelectedLanguageLocalizedTexts.ContainsKey(localizedStringID)) {
            return SelectedLanguageLocalizedTexts[localizedStringID];
        }
        return new LocalizedString("LOCALIZATION_ID_NOT_FOUND_" + SelectedLanguage.LanguageName + "_" + localizedStringID, true);
    }

    /// <summary>
    /// Entries are tried from highest DetectionSortPriority down, and only Released ones count.
    /// Pass one wants an ISO code starting with the whole detected name, case-insensitively; pass
    /// two only with its first two letters. For en-GB with released en-US and en-GB, pass one
    /// returns en-GB; for English, pass two returns the highest-priority released en entry. A name
    /// shorter than two characters makes Substring throw; no match returns DefaultLanguage.
    /// </summary>
    private LanguageNameCodePair GetInitialLanguageBasedOnSystemLanguage(string detectedLanguageName)
    {
        //just make a clone so we dont modify the languages and we can sort
        var detectionLanguageNames = Languages.Clone() as LanguageNameCodePair[];
        // The clone is shallow, so the entries are shared and only their order differs. Swapping x
        // and y sorts descending; Array.Sort is unstable, so equal priorities may come in any
        // order.
        Array.Sort(detectionLanguageNames, (LanguageNameCodePair x, LanguageNameCodePair y) => y.DetectionSortPriority.CompareTo(x.DetectionSortPriority));

        //first pass to detect exact language matches
        foreach (var language in detectionLanguageNames)
        {
            if (language.Released && language.ISOLanguageCode.ToLower().StartsWith(detectedLanguageName.ToLower()))
            {
                return language;
            }
        }

        //second pass to detect non-exact language matches
        foreach (var language in detectionLanguageNames)
        {
            if (language.Released && language.ISOLanguageCode.ToLower().StartsWith(detectedLanguageName.Substring(0, 2).ToLower()))
            {
                return language;
            }
        }

        return DefaultLanguage;
    }

    /// <summary>
    /// Returns null when IOUtil reports no file, while a malformed file makes Load throw; with
    /// XmlResolver null, external DTDs and entities are not fetched.
    /// </summary>
    private XmlDocument LoadXMLDocument(string filePath)
    {
        var xmldoc = new XmlDocument();
        xmldoc.XmlResolver = null;
        if (IOUtil.File.Exists(filePath))
        {
            xmldoc.Load(filePath);
        }
        else
        {
            return null;
        }

        return xmldoc;
    }

    // Method that parses XML to map or dictionary
    private void ParseXML(XmlDocument xmlDocument, ref Dictionary<string, LocalizedString> dictionaryToFill) {
        if (xmlDocument != null) {
            // Only a top-level element named strings is read; each non-comment child becomes one
            // entry keyed by its element name, with its inner text shaped, so a child Play holding
            // Go maps Play to Go, left-to-right.
            foreach (XmlNode strings in xmlDocument.ChildNodes) //"strings"
            {
                if (strings.Name == "strings") //"strings"
                {
                    foreach (XmlNode childNode in strings) //XML Detail/TagData Tags
                    {
                        if (childNode.NodeType == XmlNodeType.Comment) continue;
                        // Add throws on a repeated element name, so each ID may appear once per
                        // file.
                        dictionaryToFill.Add(childNode.Name, CompensateLeftToRight(childNode.InnerText));
                    }
                }
            }
        } else {
            Debug.LogError("Couldnt load Language XML");
        }
    }

    /// <summary>
    /// The first instance wins; a later copy removes itself and its whole GameObject at once.
    /// </summary>
    private void Awake() {
        if (Instance) {
            Destroy(this);
            DestroyImmediate(gameObject);
        }
        else {

            Instance = this;

            // Ascending, so lower UIDiplayPriority values come first.
            Array.Sort(Languages, (LanguageNameCodePair x, LanguageNameCodePair y) => x.UIDiplayPriority.CompareTo(y.UIDiplayPriority));

            foreach (var lang in Languages)
            {
                // Only the shaped string is kept here; the direction flag is dropped.
                lang.LanguageName = CompensateLeftToRight(lang.LanguageName).Value;
            }
        }
    }

    /// <summary>
    /// Saved name and code win when both are non-empty; otherwise the detector's culture name picks
    /// the language, and DefaultLanguage must exist when detection finds no match, or reading its
    /// name throws.
    /// </summary>
    public void Initialize() {
        string initialLanguageName = PlayerPrefsWrapper.GetString("LanguageName", "");
        string initialLanguageCode = PlayerPrefsWrapper.GetString("LanguageCode", "");

        // Either value missing discards both, so a half-saved preference is detected again.
        if (initialLanguageName == "" || initialLanguageCode == "") {

            var currentLanguagedetector = LanguageDetectorFactory.GetCurrentLanguageDetector();
            var currentCultureVariant = currentLanguagedetector.GetCurrentSystemCultureVariant();
            var initialLanguage = GetInitialLanguageBasedOnSystemLanguage(currentCultureVariant);

            initialLanguageName = initialLanguage.LanguageName;
            initialLanguageCode = initialLanguage.LanguageCode;

            Debug.Log("Setting Application Language Based on System: " + initialLanguageName + " " + initialLanguageCode);
        }

        SetSelectedLanguage(initialLanguageName, initialLanguageCode);

        AnalyticsLogger.Instance.LogApplicationEvent("Application Language Initialized", new[] { "Application Language", "Device Language" }, new [] { initialLanguageName, Application.systemLanguage.ToString() }, LoggerTarget.All);
    }

    /// <summary>
    /// Starts from the current alignment and flips only its horizontal side to match the direction;
    /// UpperRight with a left-to-right string becomes UpperLeft, and centered anchors are left as
    /// they are.
    /// </summary>
    public static void ConfigureTextAlignment(UnityEngine.UI.Text Text, LocalizedString result)
    {
        if (result.LeftToRight)
        {
            if (Text.alignment == TextAnchor.LowerRight) Text.alignment = TextAnchor.LowerLeft;
            else if (Text.alignment == TextAnchor.MiddleRight) Text.alignment = TextAnchor.MiddleLeft;
            else if (Text.alignment == TextAnchor.UpperRight) Text.alignment = TextAnchor.UpperLeft;
        }
        else
        {
            if (Text.alignment == TextAnchor.LowerLeft) Text.alignment = TextAnchor.LowerRight;
            else if (Text.alignment == TextAnchor.MiddleLeft) Text.alignment = TextAnchor.MiddleRight;
            else if (Text.alignment == TextAnchor.UpperLeft) Text.alignment = TextAnchor.UpperRight;
        }
    }

    /// <summary>
    /// Strings with any character from the Unicode Arabic block are reshaped by ArabicFixer and
    /// flagged right-to-left; all others, including null and empty, come back unchanged as
    /// left-to-right.
    /// </summary>
    public static LocalizedString CompensateLeftToRight(string input)
    {
        Regex isArabicRegex = new Regex(@"\p{IsArabic}", RegexOptions.IgnoreCase);
        if (!string.IsNullOrEmpty(input) && isArabicRegex.Matches(input).Count > 0)
        {
            string result = ArabicFixer.Fix(input, false, false)
                                       .Replace("REPLACEWITHTRADEMARK", "®")
                                       .Replace("REPLACEWITHHTTPS", "https://")
                                       .Replace("REPLACEWITHHTTP", "http://");

            // left to right ==> false
            return new LocalizedString(result, false);
        }
        return new LocalizedString(input, true);
    }
}
