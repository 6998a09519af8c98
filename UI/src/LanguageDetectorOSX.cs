/*
 * Reports the system language as Unity's SystemLanguage enum name, for example English, which the
 * manager's two-letter match can handle.
 */
using UnityEngine;

public class LanguageDetectorOSX : ILanguageDectector
{
    string ILanguageDectector.GetCurrentSystemCultureVariant()
    {
        string result = "";
        if (!string.IsNullOrEmpty(result))
        {
            return result;
        }

        return Application.systemLanguage.ToString();
    }
}
