/*
 * Inside a Chrome app, reports ChromeAppManager's PlatformInfoLanguage, or PlatformInfoUILanguage
 * when that is empty; elsewhere, or when both are empty, reports Unity's SystemLanguage enum name.
 */
using UnityEngine;
using Utils;

public class LanguageDetectorWebGL : ILanguageDectector
{
    string ILanguageDectector.GetCurrentSystemCultureVariant()
    {
        string result = "";
        if (PlatformDefines.IsChromeApp())
        {
            result = Managers.ChromeAppManager.PlatformInfoLanguage;
            if (string.IsNullOrEmpty(result))
            {
                result = Managers.ChromeAppManager.PlatformInfoUILanguage;
            }
        }

        if (!string.IsNullOrEmpty(result))
        {
            return result;
        }
        return Application.systemLanguage.ToString();
    }
}
