/*
 * Forwards a pointer release on this object to DialogManager.BackgroundPressed, letting the dialog
 * manager react to presses on the dialog background.
 */
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class DialogCanvasCloser : MonoBehaviour
    {
        void OnDisable()
        {
        }

        public void OnPointerUp(BaseEventData eventData)
        {
            DialogManager.Instance.BackgroundPressed();
        }
    }
}
