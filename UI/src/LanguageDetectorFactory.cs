/// <summary>
/// Hands out one shared language detector, created on the first call; it is always a
/// LanguageDetectorW10D.
/// </summary>
public class LanguageDetectorFactory
{
    private static ILanguageDectector detectorInstance;

    public static ILanguageDectector GetCurrentLanguageDetector()
    {
        if (detectorInstance != null)
        {
            return detectorInstance;
        }

        detectorInstance = new LanguageDetectorW10D();
        return detectorInstance;
    }
}
