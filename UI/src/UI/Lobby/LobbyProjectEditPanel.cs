/*
 * Connects the project card's delete, duplicate, export and accept-rename buttons to the owning
 * LobbyProject and its title, after Start subscribes them. ShowEditPanel is the shared switch:
 * showing the panel hides the project date and edit button, shows the accept button and turns on
 * title editing, and hiding does the reverse. Accept, duplicate and export close the panel once
 * their action runs, while delete leaves it to DeleteProject, which receives this panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

namespace UI.Lobby
{

    public class LobbyProjectEditPanel : MonoBehaviour, IPointerDownHandler
    {
        public LobbyProject LobbyProject;
        public PointerDownButton ButtonDelete;
        public PointerDownButton ButtonDuplicate;
        public PointerDownButton ButtonExport;
        public LobbyProjectTitle ProjectTitle;
        public Button EditButton;
        public Button AcceptRenameButton;
        public Image AcceptRenameButtonImage;

        void Start()
        {
            AcceptRenameButtonImage.sprite = ApplicationSpriteManager.Instance.Load("connectDialogRenameAccept");
            ButtonDelete.OnClick += DeleteClicked;
            ButtonDuplicate.OnClick += DuplicateClicked;
            ButtonExport.OnClick += ExportClicked;
            AcceptRenameButton.onClick.AddListener(AcceptEdit);
        }

        private void AcceptEdit()
        {
            ProjectTitle.EndRename();
            ShowEditPanel(false);
        }

        private void DuplicateClicked(object sender, EventArgs e)
        {
            LobbyProject.DuplicateProject(null);
            ShowEditPanel(false);
        }

        private void DeleteClicked(object sender, EventArgs e)
        {
            // Unlike the other actions, this one does not call ShowEditPanel(false) itself.
            LobbyProject.DeleteProject(this);
        }

        private void ExportClicked(object sender, EventArgs e)
        {
            LobbyProject.ExportProject();
            ShowEditPanel(false);
        }

        /// <summary>
        /// Every toggle here is inverted between the two states, so hiding the panel shows the date
        /// and edit button again and ends title editing.
        /// </summary>
        public void ShowEditPanel(bool show)
        {
            LobbyProject.SetProjectDate(!show);
            EditButton.gameObject.SetActive(!show);
            AcceptRenameButton.gameObject.SetActive(show);
            ProjectTitle.EnableEdit(show);

            gameObject.SetActive(show);
        }

        /// <summary>
        /// Implementing the handler lets pointer-down events on the panel stop here instead of
        /// passing to a handler higher in the hierarchy.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {

        }
    }
}
