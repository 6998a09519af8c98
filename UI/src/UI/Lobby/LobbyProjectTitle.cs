/*
 * Keeps a project title in two forms: a label showing a left-to-right compensated copy and an
 * input field holding the raw text. Start sets the field background, waits a frame, then turns
 * editing off and records the project name as the last accepted text. EndEdit settles a finished
 * edit: blank input falls back to the saved name, and a name equal to the last one skips
 * validation unless IsFromLobby is set. It then updates the label and project and remembers the
 * result. EnableEdit and EndRename switch the field background, label position and label
 * hit-testing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Lobby
{
    public class LobbyProjectTitle : MonoBehaviour 
    {
        public LobbyProject LobbyProject;
        public Text Title;
        public InputField TitleInput;
        public Image InputFieldBackground;
        public bool IsFromLobby = false;
        private string _lastText = "";

        System.Collections.IEnumerator Start()
        {
            InputFieldBackground.sprite = ApplicationSpriteManager.Instance.Load("lobbyProjectRenameInputField");

            yield return null;

            EnableDeviceNameEditing(false);
            _lastText = LobbyProject.Name;
        }

        void OnEnable()
        {
        }

        void OnDisable()
        {
        }

        public void EndEdit(string value)
        {
            // A blank or whitespace-only entry falls back to the saved project name, in the field
            // too, which the unchanged name below keeps. A null value would throw at Trim.
            if (string.IsNullOrEmpty(value.Trim()))
            {
                value = LobbyProject.Name;
                TitleInput.text = value;
            }

            // For example, with "Alpha" last accepted and "Alpha" entered, the field text is kept
            // as is; entering "Beta", or setting IsFromLobby, sends the name through
            // ValidateProjectName.
            if (_lastText.Equals(value) && !IsFromLobby)
            {
                value = TitleInput.text;
            }
            else
            {
                value = LobbyManager.Instance.ValidateProjectName(value);
            }

            SetTitle(value);
            LobbyProject.UpdateName(value);

            // Input.GetKey reads keys held in this frame, so the panel closes only when the edit
            // ends while Return or Escape is down; ending it by clicking elsewhere leaves the
            // panel open.
            if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.Escape))
            {
                LobbyProject.EditPanel.ShowEditPanel(false);
            }

            // The flag forces validation for one edit only.
            IsFromLobby = false;
            _lastText = value;
        }

        public void OnChangeValue(string value)
        {
            SetTitle(value);
        }

        public void SetTitle(string title)
        {
            LanguageManager.LocalizedString compensated = LanguageManager.CompensateLeftToRight(title);
            Title.text = compensated.Value;
            // The input field keeps the uncompensated text, so further edits start from the raw
            // title.
            TitleInput.text = title;
        }

        /// <summary>
        /// The label keeps its 166 by 17 size in both states and moves between (16, -130) while
        /// editing and (8, -121) otherwise.
        /// </summary>
        private void EnableDeviceNameEditing(bool enable)
        {
            InputFieldBackground.gameObject.SetActive(enable);

            if (enable)
            {
                Title.GetComponent<RectTransform>().sizeDelta = new Vector2(166, 17);
                Title.GetComponent<RectTransform>().anchoredPosition = new Vector2(16, -130);
            }
            else
            {
                Title.GetComponent<RectTransform>().sizeDelta = new Vector2(166, 17);
                Title.GetComponent<RectTransform>().anchoredPosition = new Vector2(8, -121);
                // Takes focus away from the field so typing stops going into it once editing is
                // off.
                TitleInput.DeactivateInputField();
            }

            Title.raycastTarget = enable;
        }

        public void EndRename()
        {
            EnableDeviceNameEditing(false);
        }

        public void EnableEdit(bool show)
        {
            EnableDeviceNameEditing(show);
        }

    }
}
