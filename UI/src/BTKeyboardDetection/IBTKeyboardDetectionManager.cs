/*
 * Contract for a keyboard detection service: it can be switched on or off, reports character
 * changes to registered delegates, and exposes the last detected character.
 */
namespace BTKeyboardDetection
{
    public interface IBTKeyboardDetectionManager
    {
        void Activate(bool enable);
        void RegisterDelegate(IBTKeyboardDetectionManagerDelegate keyboardDetectionManagerDelegate);
        void UnregisterDelegate(IBTKeyboardDetectionManagerDelegate keyboardDetectionManagerDelegate);
        string GetLastDetectedCharacter();
        void BecomeFirstResponder(bool enable);
    }

    public interface IBTKeyboardDetectionManagerDelegate
    {
        void BTKeyboardCharacterChangeDetected(string character);
    }
}
