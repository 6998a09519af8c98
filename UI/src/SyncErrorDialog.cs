/*
 * Shows a sync error message with language-aware alignment and confirms through DialogManager on
 * OK.
 */
using Managers;
using UnityEngine;
using UnityEngine.UI;

public class SyncErrorDialog : MonoBehaviour
{
    public Text MessageText;

    public void SetErrorMessage(string message)
    {
        // Alignment is set from a compensated copy of the message, but the original text is what
        // gets displayed.
        LanguageManager.ConfigureTextAlignment(MessageText, LanguageManager.CompensateLeftToRight(message));
        MessageText.text = message;
    }

    public void OkPressed()
    {
        DialogManager.Instance.DialogOKPressed();
    }
}
