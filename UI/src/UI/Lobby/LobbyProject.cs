using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ZenvaRio;
using Managers;

namespace UI.Lobby
{
    public class LobbyProject : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        private bool pointerWasDown = false;
        private bool isDragging = false;

        // Design elements
        public Image Background;
        public LobbyProjectTitle Title;
        public Text Date;
        public RawImage CanvasPreview;
        public AspectRatioFitter CanvasAspectRatioFitter;
        public Button EditButton;
        public Image EditNameButtonImage;
        public LobbyProjectEditPanel EditPanel;
        public bool IgnoreNextDrag;

        private ScrollRect scrollingContent;
        private Guid projectID;
        public string Name { get { return Model.Project.PersisterUtilities.LoadProjectFile(projectID).Name; } }
        public Guid ProjectID { get { return projectID; } }

        private const string LobbyAgeReplacementKey = "_LOBBY_PROJECT_AGE_";

        public void Initialize(Guid projectID, string projectName)
        {
            this.projectID = projectID;

            Model.Project.Project project = Model.Project.PersisterUtilities.LoadProjectFile(projectID);
            Title.IsFromLobby = true;
            Title.EndEdit(projectName);
            SetProjectDate(true);
        }

        void Start()
        {
            EditNameButtonImage.sprite = ApplicationSpriteManager.Instance.Load("connectionHubDialogRenameHubButton");
            Background.sprite = ApplicationSpriteManager.Instance.Load("lobby_project_background");

            Title.TitleInput.characterLimit = Consts.MaxProjectNameLength;

            scrollingContent = GetComponentInParent<CustomScrollRect>();
            EditButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnEditButtonClicked));
        }

        void OnEditButtonClicked()
        {
            EditPanel.ShowEditPanel(true);
            LobbyManager.Instance.LobbyProjectButtonClicked(this);
        }

        public void SetProjectDate(bool show = true)
        {
            if (show)
            {
                var project = Model.Project.PersisterUtilities.LoadProjectFile(projectID);
                var age = DateTime.Now - project.LastOpenDate;

                if ((int)age.TotalDays > 0)
                {
                    SetDateTextWithValue(((int)age.TotalDays).ToString(), "LobbyProjectAgeDays");
                }
                else
                {
                    SetDateTextWithValue(((int)age.TotalHours).ToString(), "LobbyProjectAgeHours");
                }
            }
            else
            {
                Date.text = "";
            }
        }

        private void SetDateTextWithValue(string valueAsString, string localizationKey)
        {
            var localizedText = LanguageManager.Instance.GetSelectedLocalizedText(localizationKey).Value;

            if (localizedText.Contains(LobbyAgeReplacementKey))
            {
                Date.text = localizedText.Replace(LobbyAgeReplacementKey, valueAsString);
            }
            else
            {
                Date.text = valueAsString + " " + localizedText;
            }
        }

        public void UpdateName(string value)
        {
#if UNITY_STANDALONE_WIN || UNITY_EDITOR
            AnalyticsLogger.Instance.AddAdobeLoggerAction(() =>
            {
                AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.RenameProject();
            });
#endif

            var project = Model.Project.PersisterUtilities.LoadProjectFile(projectID);
            project.Name = value;
            Model.Project.PersisterUtilities.SaveProjectFile(project);
        }

        public void LoadProject()
        {
#if UNITY_STANDALONE_WIN || UNITY_EDITOR
            AnalyticsLogger.Instance.AddAdobeLoggerAction(() =>
            {
                AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.OpenExistingUserProject();
            });
#endif

            AppManager.Instance.LoadProjectAndGotoProgramming(ProjectID);
        }

        public void DeleteProject(LobbyProjectEditPanel projectButton)
        {
            DialogManager.Instance.DisplayGenericTwoButtonDialog("LobbyDeleteSingleProjectsDialog",
                () =>
                {
                    LobbyManager.Instance.DeleteProject(this, projectButton);
                },
                () =>
                {
                    EditPanel.ShowEditPanel(false);
                },
                "ButtonYes",
                "ButtonNo");
        }

        public void DuplicateProject(Action onComplete)
        {
            AnalyticsLogger.Instance.LogApplicationEvent("Project duplicated", LoggerTarget.All);

            StartCoroutine(LobbyManager.Instance.DuplicateProject(
                false,
                Model.Project.PersisterUtilities.GetProjectFilePath(ProjectID),
                Model.Project.PersisterUtilities.GetProjectDataDirectoryPath(ProjectID, false),
                Guid.NewGuid(),
                onComplete));
        }

        public void ExportProject()
        {
            StartCoroutine(LobbyManager.Instance.ExportProject(this));
        }

        public void OnDestroy()
        {
            if (CanvasPreview && CanvasPreview.texture)
            {
                Destroy(CanvasPreview.texture);
                CanvasPreview.texture = null;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            pointerWasDown = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (pointerWasDown && !isDragging)
            {
                LoadProject();
                pointerWasDown = false;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (IgnoreNextDrag == true)
            {
                IgnoreNextDrag = false;
                // This is the only chance to get the end drag event for the ScrollRect
                OnEndDrag(eventData);
                return;
            }

            scrollingContent.SendMessage("OnBeginDrag", eventData);

            // Disable scrolling while the project drag is ongoing
            scrollingContent.movementType = ScrollRect.MovementType.Unrestricted;
            isDragging = true;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            scrollingContent.SendMessage("OnEndDrag", eventData);

            isDragging = false;
            scrollingContent.movementType = ScrollRect.MovementType.Elastic;
        }

        public void OnDrag(PointerEventData eventData)
        {
            scrollingContent.SendMessage("OnDrag", eventData);
        }

        public void SetExportButton(bool b)
        {
            EditPanel.ButtonExport.gameObject.SetActive(b);
        }
    }
}
