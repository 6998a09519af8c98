/*
 * Reports the current UI culture's name, for example en-US.
 */
using System.Globalization;

public class LanguageDetectorUWP : ILanguageDectector
{
    string ILanguageDectector.GetCurrentSystemCultureVariant()
    {
        return CultureInfo.CurrentUICulture.ToString();
    }
}
