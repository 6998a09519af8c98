/*
 * A dialog panel that, when initialized from Awake, loads its background and close-button sprites
 * (each only if that field is assigned). CloseDialog dismisses the dialog by reporting OK to
 * DialogManager, the same path used by other dialogs such as the capture preview.
 */
using UnityEngine;
using UnityEngine.UI;
using Managers;
using UnityEngine.Serialization;

namespace UI
{
    public class DialogPanel : BaseUIElement
    {
        public Image BackgroundImage;
        public Image IconImage;
        public Image IconBackgroundImage;
        public Button CloseButton;
        public Text SelectionName;

        public void CloseDialog()
        {
            DialogManager.Instance.DialogOKPressed();
        }

        public override void InitializeFromAwake()
        {
            if(BackgroundImage)
                BackgroundImage.sprite = ApplicationSpriteManager.Instance.Load("Rectangle");
            if(CloseButton)
                CloseButton.image.sprite = ApplicationSpriteManager.Instance.Load("ConnectHubDialogCloseButtonNormal");
        }
    }
}
