/*
 * Prefers the .NET current culture name, such as en-US, and falls back to Unity's SystemLanguage
 * enum name; it also logs the native locale string and both candidate values.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using UnityEngine;

public class LanguageDetectorFallback : ILanguageDectector
{
    [DllImport("OpenFileWin", CharSet = CharSet.Ansi)]
    public static extern System.IntPtr GetLocale();
    
    string ILanguageDectector.GetCurrentSystemCultureVariant()
    {
        Debug.Log(Marshal.PtrToStringBSTR(GetLocale()));
        Debug.Log("LanguageDetectorFallback - CurrentCulture: " + CultureInfo.CurrentCulture.Name + " and Unity Language: " + Application.systemLanguage);
        // The invariant culture has an empty Name, which leads to the Unity fallback below.
        if (!string.IsNullOrEmpty(CultureInfo.CurrentCulture.Name))
        {
            return CultureInfo.CurrentCulture.Name;
        }

        return Application.systemLanguage.ToString();
    }
}
