/*
 * Runs one modal dialog at a time over a dimmed background on DialogCanvas, and tracks it in
 * CurrentDialog. Display methods build a panel from prefabs, set CurrentDialog and call
 * ToggleDialogCanvas(true); closing goes through ToggleDialogCanvas(false), which notifies
 * listeners, destroys every DialogPanel under the canvas and can reopen the web view tab. The
 * connection dialog slides in and out from the right in a coroutine, so the close paths check
 * currentDialogAnimatedFromRight to choose between that animation and an immediate close. Update
 * fades the background alpha each frame from flags that ToggleDialogCanvas sets. Initialize must
 * run after ScreenResolutionManager and AppManager exist, because it subscribes to their events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Messaging;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Managers
{
    public class DialogManager : MonoBehaviour
    {

        public Canvas DialogCanvas;

        public static DialogManager Instance { get; private set; }

        public GameObject AudioDialogContainer;

        public GameObject GenericDialog;
        public GameObject GenericErrorDialog;
        public GameObject BaseDialogPanelPrefab;
        public GameObject NewBaseDialogPanelPrefab;
        public GameObject CaptureToolPreviewPrefab;
        public GameObject UpdateAppDialog;
        public GameObject SyncErrorDialog;
        public GameObject OnlineContentErrorDialog;
        public GameObject NewSmartHubRenameDialog;

        public Image BackgroundImage;
        public Image RaycastBlocker;

        public GameObject ConnectionCenterPrefab;
        public GameObject ConnectionCenterTipPrefab;

        /// <summary>
        /// Set only while the slide-in connection dialog is open, and cleared when its closing
        /// animation ends; the close paths read it to animate that dialog out rather than closing
        /// at once.
        /// </summary>
        private bool currentDialogAnimatedFromRight = false;

        /// <summary>
        /// Never set back to null in this class. The `!CurrentDialog` guards rely on Unity's object
        /// test, which counts an object as null once it has been destroyed.
        /// </summary>
        public GameObject CurrentDialog = null;
        public GameObject CurrentTooltipDialog = null;
        DialogType currentDialogType = DialogType.None;

        private void Awake()
        {
            // Update stays off until Initialize has subscribed to events and reset the canvas.
            Instance = this;
            enabled = false;
        }

        private void OnDestroy()
        {
            if(ScreenResolutionManager.Instance)  ScreenResolutionManager.Instance.OnScreenResolutionChanged -= OnScreenResolutionChanged;
            if (AppManager.Instance != null) AppManager.Instance.OnApplicationModeChanged -= ApplicationModeChangedDelegate;
        }

        /// <summary>
        /// A resolution change closes the dialog only when background presses may close it, so
        /// generic button dialogs stay open.
        /// </summary>
        private void OnScreenResolutionChanged(int newWidth, int newHeight)
        {
            if (allowCloseOnBackground)
                if (!currentDialogAnimatedFromRight)
                    ToggleDialogCanvas(false, false);
                else
                    StartCoroutine(AnimateConnectionDialogFromRightEdge(CurrentDialog, false));
        }

        public void Initialize()
        {
            ToggleDialogCanvas(false);
            ScreenResolutionManager.Instance.OnScreenResolutionChanged += OnScreenResolutionChanged;
            AppManager.Instance.OnApplicationModeChanged += ApplicationModeChangedDelegate;

            enabled = true;
        }

        private void ApplicationModeChangedDelegate(ApplicationMode newMode)
        {
            ToggleDialogCanvas(false);
        }

        /// <summary>
        /// Cleared by the generic one- and two-button dialogs so that only their buttons can close
        /// them; reset to true on every close.
        /// </summary>
        bool allowCloseOnBackground = true;

        float animationProgress = 0;
        bool animating = false;
        bool animateBackground = false;
        bool displayBackground = false;

        /// <summary>
        /// Fades the background toward 102/255 alpha when shown and toward 0 when hidden, at 6
        /// progress units per second, so about 1/6 s. For example, progress 0.5 gives alpha 51
        /// either way. A toggle during a fade keeps the current progress, so the alpha jumps to the
        /// new direction's value.
        /// </summary>
        private void Update()
        {
            if (animateBackground)
            {
                animationProgress = Mathf.Clamp01(animationProgress + Time.deltaTime * 6f);

                var a = (byte)(102f * (displayBackground ? animationProgress : 1f - animationProgress));
                BackgroundImage.color = new Color32(0, 0, 0, a);

                // Clamp01 makes progress reach exactly 1, so this equality check ends the fade.
                // The image is deactivated only after a fade-out has finished.
                if (animationProgress == 1)
                {
                    animationProgress = 0;
                    animateBackground = false;
                    if (!displayBackground) BackgroundImage.gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Set by EnableAutoWebViewOpen when the connection dialog opens from a content or help
        /// tab; consumed once on the next close.
        /// </summary>
        bool reopenWebViewOnClose = false;

        /// <summary>
        /// The notification goes out before currentDialogType is reset, so on close listeners get
        /// the type of the dialog being closed. Both opening and closing send the pauseVideo
        /// message to the web view at the end.
        /// </summary>
        public void ToggleDialogCanvas(bool enable, bool hideAllTabs = true, bool isRaycastBackground = true)
        {
            NotificationCenter.Instance.OnDialogChangeState(new NotificationCenter.DialogEventArgs(enable, currentDialogType));

            animateBackground = true;
            displayBackground = enable;

            // When the background does not take raycasts, the RaycastBlocker is shown in its
            // place.
            RaycastBlocker?.gameObject.SetActive(!isRaycastBackground);

            if (enable)
            {
                BackgroundImage.gameObject.SetActive(true);
                if (BackgroundImage.GetComponent<Image>()) BackgroundImage.GetComponent<Image>().raycastTarget = isRaycastBackground;

                if (AppManager.Instance.BTKeyboardDetectionManager != null) AppManager.Instance.BTKeyboardDetectionManager.BecomeFirstResponder(true);

                if (hideAllTabs)
                    TopBar.Instance.QueueActiveGroupSelection(TopBar.TopBarGroups.None);
            }
            else
            {
                currentDialogType = DialogType.None;

                allowCloseOnBackground = true;

                // Removes every DialogPanel under the canvas, not just CurrentDialog. A panel
                // moved under ProgrammingCanvas by ChangeConnectionHubDialogParent is outside this
                // sweep.
                foreach (var e in DialogCanvas.GetComponentsInChildren<DialogPanel>())
                    if (e != null) Destroy(e.gameObject);

                if (reopenWebViewOnClose)
                {
                    reopenWebViewOnClose = false;
                    TopBar.Instance.QueueActiveGroupSelection(TopBar.Instance.LastActiveWebviewSelection);
                }
            }

            TopBar.Instance.WebViewManager.EvaluatingJavaScript("window.unityEmitMessage('pauseVideo')");
        }

        /// <summary>
        /// The connection dialog is first moved back under DialogCanvas, in case the hub-rename
        /// dialog had moved it, so that its closing animation and the panel sweep apply to it.
        /// </summary>
        public void BackgroundPressed()
        {
            if (allowCloseOnBackground)
            {
                RestoreConnectionHubDialogParent();
                if (!currentDialogAnimatedFromRight)
                    ToggleDialogCanvas (false);
                else 
                {
                    StartCoroutine(AnimateConnectionDialogFromRightEdge(CurrentDialog, false));
                }
            }
        }

        /// <summary>
        /// Called while the hub-rename dialog opens on top of the connection dialog, so the
        /// connection dialog sits under ProgrammingCanvas instead of DialogCanvas.
        /// </summary>
        public void ChangeConnectionHubDialogParent() {
            if (currentDialogAnimatedFromRight && CurrentDialog && CurrentDialog.gameObject) {
                CurrentDialog.transform.SetParent(ProgrammingCanvas.Instance.transform, false);
            }
        }

        public void RestoreConnectionHubDialogParent() {
            if(currentDialogAnimatedFromRight && CurrentDialog && CurrentDialog.gameObject) {
                CurrentDialog.transform.SetParent(Instance.DialogCanvas.transform, false);
            }
        }

        public void DialogOKPressed()
        {
            if (!currentDialogAnimatedFromRight)
                ToggleDialogCanvas(false);
            else
                StartCoroutine(AnimateConnectionDialogFromRightEdge(CurrentDialog, false));
        }

        /// <summary>
        /// Builds the panel only when no dialog is open and the app is in Programming mode; it also
        /// stops execution first. The second block runs in either case, so a call made while a
        /// dialog is open updates the name and sliders of CurrentDialog. That dialog must then
        /// contain a DialogPanel and an AudioRecordingPanel.
        /// </summary>
        public void DisplayAudioRecordingDialog(GameObject audioRecordingDialogPrefab, string spriteName)
        {
            if (!CurrentDialog)
            {
                if (AppManager.Instance.ApplicationMode == ApplicationMode.Programming)
                {
                    currentDialogType = DialogType.SoundRecording;
                    NotificationCenter.Instance.OnExecutionWasStopped(EventArgs.Empty);

                    CurrentDialog = Instantiate(BaseDialogPanelPrefab);
                    CurrentDialog.transform.SetParent(Instance.DialogCanvas.transform, false);

                    var baseDialogPanel = CurrentDialog.GetComponent<DialogPanel>();
                    baseDialogPanel.IconImage.preserveAspect = true;

                    baseDialogPanel.IconBackgroundImage.enabled = false;

                    GameObject audioRecordingDialog = Instantiate(audioRecordingDialogPrefab);
                    var audioRecordingPanel = audioRecordingDialog.GetComponent<AudioRecordingPanel>();
                    audioRecordingDialog.transform.SetParent(CurrentDialog.transform, false);

                    baseDialogPanel.IconImage.sprite = audioRecordingPanel.DialogIcon;
                    // The base panel is resized to the size the recording panel asks for.
                    CurrentDialog.GetComponent<RectTransform>().sizeDelta = audioRecordingPanel.DialogPanelSize;

                    ToggleDialogCanvas(true);
                }
            }

            if (CurrentDialog != null)
            {
                CurrentDialog.GetComponent<DialogPanel>().SelectionName.text = spriteName;
                AudioRecordingPanel audioRecordingPanel = CurrentDialog.GetComponentInChildren<AudioRecordingPanel>();
                if (MicrophoneController.Instance.selectedUserSoundClip) {
                    audioRecordingPanel.SliderLeft.value = MicrophoneController.Instance.selectedUserSoundClip.beginTime;
                    // The right slider gets the clip's end time negated.
                    audioRecordingPanel.SliderRight.value = -MicrophoneController.Instance.selectedUserSoundClip.endTime;
                }
            }
        }

        public void DisplayConnectionDialog()
        {
            if (!CurrentDialog)
            {
                if (AppManager.Instance.ApplicationMode == ApplicationMode.Programming)
                {
                    currentDialogAnimatedFromRight = true;

                    // Must run before ToggleDialogCanvas(true), which queues the tab bar to None.
                    // The analytics state reads the result: Canvas 1 and Content 0 when no tab
                    // will be reopened, and the reverse otherwise.
                    EnableAutoWebViewOpen();
                    AnalyticsLogger.Instance.AddAdobeLoggerAction(() =>
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Navigation.TrackState("connWindow", new Dictionary<string, int>
                        {
                            { "Canvas",reopenWebViewOnClose?0:1},
                            { "Content",reopenWebViewOnClose?1:0 },
                        });
                    });
                    
                    CurrentDialog = Instantiate(ConnectionCenterPrefab);


                    CurrentDialog.transform.SetParent(Instance.DialogCanvas.transform, false);
                    
                    ToggleDialogCanvas(true);

                    StartCoroutine(AnimateConnectionDialogFromRightEdge(CurrentDialog, true));
                }
            }
        }

        /// <summary>
        /// Slides the dialog over 0.5 s: progress moves 2 units per second and x = Lerp(width, 0,
        /// progress). For a 400-wide dialog, progress 0.25 gives x = 300. While animating is set, a
        /// second call exits at once, so a close requested during the opening slide is dropped.
        /// </summary>
        private IEnumerator  AnimateConnectionDialogFromRightEdge (GameObject parent, bool showing) 
        {
            if(!animating) {
                animating = true;
                float progress = showing? 0 : 1;

                // The tooltip is created once per open. It is placed at x = (canvas width - dialog
                // width) / 2 and y = -360; a 1920-wide canvas and 400-wide dialog give x = 760.
                if(showing && !CurrentTooltipDialog) {
                    CurrentTooltipDialog = Instantiate(ConnectionCenterTipPrefab);
                    CurrentTooltipDialog.GetComponent<ConnectionCenterTooltipAnimator>().Initialize(reopenWebViewOnClose);
                    CurrentTooltipDialog.transform.SetParent(Instance.DialogCanvas.transform, false);

                    Vector2 dialogRect = DialogCanvas.GetComponent<RectTransform>().sizeDelta;

                    (CurrentTooltipDialog.transform as RectTransform).anchoredPosition = new Vector2((dialogRect.x - CurrentDialog.GetComponent<RectTransform>().sizeDelta.x)/2f, -360f);
                }

                var TooltipImages = CurrentTooltipDialog.GetComponentsInChildren<Image>();
                
                var connectionCenterDialogRectTransform = parent.GetComponent<RectTransform>();

                if(showing)
                    ConnectionCenterButton.Instance.RectTransform.SetAsLastSibling();

                // The loop also stops if the dialog's RectTransform is destroyed mid-animation.
                while ((showing && progress < 1 || !showing && progress > 0) && connectionCenterDialogRectTransform)
                {
                    
                    progress = Mathf.Clamp01(progress + Time.deltaTime * 2f * (showing ? 1 : -1));

                    connectionCenterDialogRectTransform.anchoredPosition = new Vector2(Mathf.Lerp( connectionCenterDialogRectTransform.sizeDelta.x,0, progress),0);

                    // The connection button follows the dialog each frame, and the tooltip alpha
                    // follows progress, from 0 to 255.
                    ConnectionCenterButton.Instance.SnapToTransform(connectionCenterDialogRectTransform);

                    foreach (var img in TooltipImages)
                        if(img != null)
                            img.color = new Color32(255, 255, 255, (byte)(255 * progress));
                            
                    yield return null;
                }

                // After sliding out, the flag is cleared before ToggleDialogCanvas so later closes
                // take the direct path. The button then returns to its original sibling order,
                // undoing SetAsLastSibling.
                if (!showing)
                {
                    currentDialogAnimatedFromRight = false;
                    ToggleDialogCanvas(false);
                    ConnectionCenterButton.Instance.RectTransform.SetSiblingIndex(ConnectionCenterButton.Instance.InitialSiblingIndex);
                }

                animating = false;
            }
        }

        /// <summary>
        /// No CurrentDialog guard applies here. The canvas is enabled first, with the raycast
        /// background off, so the notification carries CapturePreview. The panel gets a fixed
        /// 765x550 size and closes on pointer-up through DialogCanvasCloser.
        /// </summary>
        public void DisplayImagePreview(string imagePath, bool hideAllTabs = true)
        {
            if (AppManager.Instance.ApplicationMode == ApplicationMode.Programming)
            {
                currentDialogType = DialogType.CapturePreview;

                ToggleDialogCanvas(true, hideAllTabs, false);

                CurrentDialog = Instantiate(BaseDialogPanelPrefab);
                CurrentDialog.transform.SetParent(DialogCanvas.transform, false);
                
                DialogPanel baseDialogPanel = CurrentDialog.GetComponent<DialogPanel>();
                
                baseDialogPanel.IconBackgroundImage.enabled = false;
                CurrentDialog.GetComponent<DialogPanel>().IconImage.enabled = false;
                
                baseDialogPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(765, 550);

                GameObject captureDialog = Instantiate(CaptureToolPreviewPrefab);
                captureDialog.transform.SetParent(CurrentDialog.transform, false);
                CaptureToolPreviewDialog captureToolPreviewDialog = captureDialog.GetComponent<CaptureToolPreviewDialog>();

                DialogCanvasCloser dialogCloser = baseDialogPanel.gameObject.AddComponent<DialogCanvasCloser>(); 

                EventTrigger callbacks = baseDialogPanel.gameObject.AddComponent<EventTrigger>();
                var clickCallback = new EventTrigger.TriggerEvent();
                clickCallback.AddListener(dialogCloser.OnPointerUp);

                var clickEntry = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp, callback = clickCallback };

                callbacks.triggers = new List<EventTrigger.Entry>();
                callbacks.triggers.Add(clickEntry);

                captureToolPreviewDialog.LoadPath(imagePath);
            }
        }

        public void DisplaySyncErrorDialog(string errorMessageKey)
        {
            DisplayGenericOneButtonDialog(errorMessageKey);
        }

        /// <summary>
        /// Only in Lobby mode with no dialog open. Accept opens the given URL; cancel has no
        /// action.
        /// </summary>
        public void DisplayUpdateAppDialog(string updateAppURL)
        {

            if (!CurrentDialog && AppManager.Instance.ApplicationMode == ApplicationMode.Lobby)
                DisplayGenericTwoButtonDialog("UpdateCheckUpdatesAvailable", () => Application.OpenURL(updateAppURL), null, "LobbyInfoTeacherGuideLinkDescription", "ButtonCancel");
        }

        /// <summary>
        /// Wraps subDialog in a bare 400x221 base panel, with the close button and both icon
        /// objects destroyed, and returns the panel's root object.
        /// </summary>
        private GameObject GetEmptyBaseDialog(GameObject subDialog, out DialogPanel baseDialogPanel ) 
        {
            var baseDialog  = Instantiate(BaseDialogPanelPrefab);

            baseDialog.transform.SetParent(Instance.DialogCanvas.transform, false);
            baseDialogPanel = baseDialog.GetComponent<DialogPanel>();

            baseDialogPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 221);

            subDialog.transform.SetParent(baseDialog.transform, false);

            Destroy(baseDialogPanel.CloseButton.gameObject);
            Destroy(baseDialogPanel.IconImage.gameObject);
            Destroy(baseDialogPanel.IconBackgroundImage.gameObject);

            return baseDialog;
        }

        public void DisplayGenericTwoButtonDialog(string messageDescriptionLocalizerKey, Action acceptAction, Action cancelAction = null, string acceptTextKey = "ButtonYes",string cancelTextKey = "ButtonNo")
        {
            if (!CurrentDialog)
            {
                allowCloseOnBackground = false;
               
                DialogPanel baseDialogPanel;

                var genericDialog = Instantiate(GenericDialog);
                var baseDialog = GetEmptyBaseDialog(genericDialog, out baseDialogPanel);
                baseDialogPanel = baseDialog.GetComponent<DialogPanel>();
                genericDialog.GetComponent<GenericDialog>().Initialize(baseDialogPanel,
                    LanguageManager.Instance.GetSelectedLocalizedText(messageDescriptionLocalizerKey).Value,
                    acceptAction,
                    cancelAction,
                    acceptTextKey,
                    cancelTextKey);
                CurrentDialog = baseDialog;

                ToggleDialogCanvas(true);
            }
        }

        /// <summary>
        /// Maps the single button onto GenericDialog's cancel slot: the accept action and accept
        /// text are null, and action and buttonTextKey take the cancel position.
        /// </summary>
        public void DisplayGenericOneButtonDialog(string messageDescriptionLocalizerKey, Action action = null, string buttonTextKey= "ButtonOK")
        {
            if (!CurrentDialog)
            {
                allowCloseOnBackground = false;

                DialogPanel baseDialogPanel;

                var genericErrorDialog = Instantiate(GenericErrorDialog);
                var baseDialog = GetEmptyBaseDialog(genericErrorDialog, out baseDialogPanel);
                baseDialogPanel = baseDialog.GetComponent<DialogPanel>();
                genericErrorDialog.GetComponent<GenericDialog>().Initialize(
                baseDialogPanel,
                    LanguageManager.Instance.GetSelectedLocalizedText(messageDescriptionLocalizerKey).Value,null,
                    action,
                    null,
                    buttonTextKey);
                CurrentDialog = baseDialog;
                ToggleDialogCanvas(true);
            }

        }

        /// <summary>
        /// CurrentDialog is not replaced, so it still refers to the connection dialog. That dialog
        /// is moved under ProgrammingCanvas, and a background press restores it and then animates
        /// it closed.
        /// </summary>
        public void DisplayRenameNewSmartHub(DetectedDevice smarthub)
        {
            if (AppManager.Instance.ApplicationMode == ApplicationMode.Programming)
            {
                allowCloseOnBackground = true;

                var dialog = Instantiate(NewSmartHubRenameDialog);

                DialogPanel baseDialogPanel;

                GetEmptyBaseDialog(dialog, out baseDialogPanel);

                dialog.GetComponent<NewHubRenameDialog>().Initialize(baseDialogPanel, smarthub);

                this.ChangeConnectionHubDialogParent();
                ToggleDialogCanvas(true);
            }
        }

        /// <summary>
        /// True only when the active tab is ContentLibrary, ContentModels or Help.
        /// </summary>
        private void EnableAutoWebViewOpen()
        {
            reopenWebViewOnClose = TopBar.Instance.CurrentActiveSelection == TopBar.TopBarGroups.ContentLibrary ||
                TopBar.Instance.CurrentActiveSelection == TopBar.TopBarGroups.ContentModels ||
                TopBar.Instance.CurrentActiveSelection == TopBar.TopBarGroups.Help;
        }
    }
}
