/*
 * Reads the user's default locale name, such as en-US, from kernel32, and returns Unity's
 * SystemLanguage enum name instead when the native calls throw.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

public class LanguageDetectorW7D : ILanguageDectector
{
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    static extern uint GetUserDefaultLCID();
     
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int GetLocaleInfo(uint localId, LCTYPE LCType, StringBuilder lpLCData, int cchData);
     
    public enum LCTYPE : uint
    {
        LOCALE_SNAME = 0x5c
    }  

    string ILanguageDectector.GetCurrentSystemCultureVariant()
    {
        try
        {
            var LocaleName = new StringBuilder(500);
            // The locale ID from GetUserDefaultLCID selects the locale, and LOCALE_SNAME asks for
            // its name, written as UTF-16 into the 500-character buffer.
            GetLocaleInfo(GetUserDefaultLCID(), LCTYPE.LOCALE_SNAME, LocaleName, 500);
            return LocaleName.ToString();
        }
        catch (Exception ex)
        {
            // Binding failures of the native functions surface here as exceptions.
            Debug.LogError("Native Language Detection Error: " + ex.ToString());
        }
        return Application.systemLanguage.ToString();
    }
}
