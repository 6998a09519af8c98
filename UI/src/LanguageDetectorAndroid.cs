/*
 * Reports the device language as the name of Unity's SystemLanguage enum value, such as English.
 */
using UnityEngine;

public class LanguageDetectorAndroid : ILanguageDectector
{
    string ILanguageDectector.GetCurrentSystemCultureVariant()
    {
        return Application.systemLanguage.ToString();
    }
}
