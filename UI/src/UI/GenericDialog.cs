using Managers;
using UI.Dialogs;
using UI.Elements;
using UI.ListMenu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Fills a dialog from a message and two optional actions; a null text key removes that button
    /// instead of wiring it.
    /// </summary>
    public class GenericDialog : MonoBehaviour
    {
        public Text DescriptionText;
        public Text AcceptButtonText;
        public Text CancelButtonText;

        public Image AcceptButtonImage;
        public Image CancelButtonImage;

        public Button AcceptButton;
        public Button CancelButton;

        public void Initialize(DialogPanel baseDialogPanel, string localizedMessage, System.Action acceptAction, System.Action cancelAction = null, string acceptTextKey = "ButtonYes", string cancelTextKey = "ButtonNo")
        {
            // GenericDialog will assign the Texts.
            DescriptionText.text = localizedMessage;
            // A cancel button is kept only when the reference is set and a key is given; the else
            // branch still dereferences CancelButton, so a null text key needs the button present.
            if (CancelButton && cancelTextKey != null)
            {
                // Draw text.
                CancelButtonText.text = LanguageManager.Instance.GetSelectedLocalizedText(cancelTextKey).Value;

                // Draw image.
                if (CancelButtonImage)
                {
                    CancelButtonImage.sprite = ApplicationSpriteManager.Instance.Load("genericDialogCancelButton");
                }

                // Handle clicks.
                CancelButton.onClick.AddListener(() =>
                {
                    // Whether the action returns or throws, the panel closes, so a failing
                    // callback cannot leave the dialog stuck open.
                    try
                    {
                        // Runs the action that we sent. It might be null.
                        if (cancelAction != null)
                        {
                            cancelAction();
                        }
                    }
                    finally
                    {
                        // Finally guarantees the dialog is always closed.
                        baseDialogPanel.CloseDialog();
                    }
                });
            }
            else
            {
                // Destroy the dialog cancel buttons if not needed.
                CancelButton.transform.parent = null;
                // The Text and Button components are destroyed, not their GameObject; the object
                // is only detached from its parent.
                Destroy(CancelButtonText);
                Destroy(CancelButton);
            }

            if (AcceptButton && acceptTextKey != null)
            {
                // Draw text.
                AcceptButtonText.text = LanguageManager.Instance.GetSelectedLocalizedText(acceptTextKey).Value;

                // Draw image.
                if (AcceptButtonImage)
                {
                    AcceptButtonImage.sprite = ApplicationSpriteManager.Instance.Load("genericDialogAcceptButton");
                }

                // Resize buttons to fit text if needed.
                RectTransform acceptButtonRectTransform =
                    AcceptButton.GetComponent<RectTransform>();
                // Adds 40 units of padding to the text's preferred width, e.g. text 180 wide gives
                // a 220 wide button.
                float acceptPreferredWidth = AcceptButtonText.preferredWidth + 40;
                float acceptDifference = acceptPreferredWidth - acceptButtonRectTransform.sizeDelta.x;

                // Only grows, never shrinks: a button already wide enough keeps its size, and the
                // parent panel widens by the same difference.
                if (acceptDifference > 0)
                {
                    // rect transform is immediate, we don't need to rebuild the layout.
                    ((RectTransform) transform.parent).sizeDelta
                        += new Vector2(acceptDifference , 0);
                    // Height is kept; only the width is set to the padded text width.
                    acceptButtonRectTransform.sizeDelta
                        = new Vector2(acceptPreferredWidth, acceptButtonRectTransform.sizeDelta.y);
                }
                
                // Handle clicks.
                AcceptButton.onClick.AddListener(() =>
                {
                    try
                    {
                        // Runs the action that we sent. It might be null.
                        if (acceptAction != null)
                        {
                            acceptAction();
                        }
                    }
                    finally
                    {
                        // Finally guarantees the dialog is always closed.
                        baseDialogPanel.CloseDialog();
                    }
                });
            }
            else
            {
                // Destroy the dialog accept buttons if not needed.
                AcceptButton.transform.parent = null;
                Destroy(AcceptButtonText);
                Destroy(AcceptButton);
            }

            // Draw dialog panel background
            if (baseDialogPanel.BackgroundImage)
            {
                baseDialogPanel.BackgroundImage.sprite = ApplicationSpriteManager.Instance.Load("genericDialogBackground");
            }
        }
    }
}
