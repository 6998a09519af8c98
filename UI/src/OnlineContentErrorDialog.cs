/*
 * Confirms the current dialog through DialogManager when OK is pressed.
 */
using Managers;
using UnityEngine;
using UnityEngine.UI;

public class OnlineContentErrorDialog : MonoBehaviour
{
    public void OkPressed()
    {
        DialogManager.Instance.DialogOKPressed();
    }
}
