/*
 * Passes a press of this button to MicrophoneController to add a user sound clip.
 */
using Managers;
using Model;
using Model.Project;
using UI;
using UI.CodeInteraction;
using UnityEngine;
using UnityEngine.UI;

public class AddUserSoundButton : MonoBehaviour
{
    public void AddNewSound()
    {
        MicrophoneController.Instance.AddUserSoundClip();
    }
}
