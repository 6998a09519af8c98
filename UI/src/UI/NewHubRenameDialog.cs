/*
 * Fills a rename prompt for one detected hub row with localized texts and sprites and wires up its
 * two buttons. Accept calls the row's OnLongPress and then closes, while cancel only closes.
 * Closing hands the connection hub dialog back to its parent through DialogManager and destroys
 * the enclosing DialogPanel object if there is one.
 */
using Managers;
using UI.Dialogs;
using UI.ListMenu;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{

    public class NewHubRenameDialog : MonoBehaviour
    {

        public Text HeaderText;
        public Text PromptText;
        public Image AcceptButtonImage;
        public Image CancelButtonImage;

        public Text AcceptButtonText;
        public Text CancelButtonText;

        public Button AcceptButton;
        public Button CancelButton;

        /// <summary>
        /// Row given to Initialize, which must run before either button is pressed.
        /// </summary>
        private DetectedDevice smarthub;

        public void Initialize(DialogPanel baseDialogPanel, DetectedDevice device)
        {
            smarthub = device;
            // Set localized text content.
            HeaderText.text = LanguageManager.Instance.GetSelectedLocalizedText("RenameHubTitle").Value;
            PromptText.text = LanguageManager.Instance.GetSelectedLocalizedText("RenameHubDescription").Value;
            AcceptButtonText.text = LanguageManager.Instance.GetSelectedLocalizedText("RenameHubYesButton").Value;
            CancelButtonText.text = LanguageManager.Instance.GetSelectedLocalizedText("RenameHubCancelButton").Value;

            // Draw panel background
            if (baseDialogPanel.BackgroundImage)
            {
                baseDialogPanel.BackgroundImage.sprite = ApplicationSpriteManager.Instance.Load("genericDialogBackground");
            }

            // Set button images.
            if (AcceptButtonImage)
            {
                AcceptButtonImage.sprite = ApplicationSpriteManager.Instance.Load("genericDialogGreenAcceptButton");
            }
            if (CancelButtonImage)
            {
                CancelButtonImage.sprite = ApplicationSpriteManager.Instance.Load("smarthubRenameImage");
            }

            // Handle clicks.
            AcceptButton.onClick.AddListener(() =>
            {
                // If renaming throws, the dialog still closes and the exception then carries on to
                // the caller.
                try
                {
                    RenameSmarthub();
                }
                finally
                {
                    // Finally guarantees the dialog is always closed.
                    CloseDialog();
                }
            });
            CancelButton.onClick.AddListener(CloseDialog);


        }

        /// <summary>
        /// Close Dialog and put Connection Hub back as active.
        /// </summary>
        public void CloseDialog()
        {
            DialogManager.Instance.RestoreConnectionHubDialogParent();

            // Destroying the parent panel's GameObject also destroys this dialog, since it is a
            // child of that panel.
            DialogPanel parentPanel = transform.parent.GetComponent<DialogPanel>();
            if (parentPanel != null)
            {
                // Destroy this panel.

                Destroy(parentPanel.gameObject);
            }

        }

        private void RenameSmarthub()
        {

            // With no row, accepting only closes the dialog.
            if (smarthub != null)
            {
                smarthub.OnLongPress();
            }

        }

    }
}
