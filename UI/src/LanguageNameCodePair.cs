/// <summary>
/// Per-language settings, serializable so they can be edited in the inspector, read by
/// LanguageManager.
/// </summary>
[System.Serializable]
public class LanguageNameCodePair 
{
    /// <summary>
    /// Higher values are tried first during system-language detection.
    /// </summary>
    public int DetectionSortPriority = 0;
    /// <summary>
    /// Lower values come first in the Languages array after Awake.
    /// </summary>
    public int UIDiplayPriority = 0;
    public string LanguageName;
    public string LanguageCode;
    public bool SupportedByWebGL;
    public bool SupportsComputationalThinking = false;
    public string ISOLanguageCode;
    public string ConfigurationLanguageCode;
    public string DefaultTeacherGuideURL;
    public string DefaultTeacherGuideComputationalURL;
    public string DefaultTeacherGuideScienceURL;
    public string DefaultTeacherGuideIntroductionURL;
    public string DefaultTeacherGuideToolboxURL;
    /// <summary>
    /// Unreleased entries are skipped by both detection passes.
    /// </summary>
    public bool Released = true;
    public bool LeftToRightAsDefault = true;
}
