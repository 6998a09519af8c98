// This interface is used to make the core model testable without depending on UnityEngine.
// Some UnityEngine classes are depending on the xml localization.
public interface ILanguageDectector
{
   /// <summary>
   /// Returns the system culture variant used to pick the localization.
   /// </summary>
   string GetCurrentSystemCultureVariant();
}
