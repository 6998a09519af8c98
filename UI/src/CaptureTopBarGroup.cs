using Managers;
using Messaging;
using static Messaging.NotificationCenter;
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Enumerated class that manages the Capture (i.e. video, screenshot, camera) group of buttons and their functions
/// </summary>
public class CaptureTopBarGroup : ITopBarGroup
{
    /// <summary>
    /// Reference to the top bar monobehavior on the overall canvas
    /// </summary>
    private TopBar topBar;

    /// <summary>
    /// The topbar configured group state to the left of this group
    /// </summary>
    public ITopBarGroup GroupToLeft;

    /// <summary>
    /// The topbar configured group state to the right of this group
    /// </summary>
    public ITopBarGroup GroupToRight;

    /// <summary>
    /// Background sprite for showing the active buttons
    /// </summary>
    public RectTransform CaptureToolBackground;

    /// <summary>
    /// Main button images for the capture tool.
    /// </summary>
    public Image CaptureToolImage;

    /// <summary>
    /// Dividers around the main capture tool button
    /// </summary>
    public TopBar.ButtonImageDiveders CaptureToolDividerImages;

    /// <summary>
    /// Mode buttons for the capture tool when it is active
    /// </summary>
    public Button[] CaptureToolModeButtons;

    /// <summary>
    /// Main layout group for the Capture tool
    /// </summary>
    public LayoutElement CaptureToolLayoutGroup;

    /// <summary>
    /// The button background behind the capture tool
    /// </summary>
    public Image CaptureToolGroupBackgroundImage;

    /// <summary>
    /// Sub button images for the capture tool group of buttons
    /// </summary>
    public Image[] CaptureToolButtonImages;

    /// <summary>
    /// Parent of the capture tool's subbuttons - to better manage their visibility
    /// </summary>
    public GameObject CaptureToolSubButtonGroup;

    /// <summary>
    /// Layout elements for the 3 buttons - needed for animation
    /// </summary>
    public LayoutElement[] CaptureToolButtonLayoutElements;

    /// <summary>
    /// The parent horizonal layout that places the capture tool buttons in a row
    /// </summary>
    public HorizontalLayoutGroup CaptureToolGroupHorizontalLayout;

    /// <summary>
    /// Whether or not the group is selected
    /// </summary>
    private bool captureToolGroupSelected;

    /// <summary>
    /// Monitor the notification centre and update button interaction depending upon the capture state
    /// </summary>
    /// <param name="sender">the object that sent the notification</param>
    /// <param name="e">the eventArgs - contains whether or not capture state has changed</param>
    private void OnCaptureStateChanged(object sender, CaptureEventArgs e)
    {
        // Capture mode switching is disabled while a capture is in progress and re-enabled as soon
        // as it stops.
        foreach (var button in CaptureToolModeButtons)
        {
            button.interactable = !e.IsCapturing;
        }
        // Setting the time to now clears any pending delay, so the group accepts input again
        // immediately after the capture state changes.
        NextAllowedEventTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Selects the button for the mode we are in, used when we first enter play mode
    /// ensuring the last used mode is selected rather than the first mode every time.
    /// </summary>
    private void SelectCaptureModeButton()
    {
        // Index 0, 1 and 2 of CaptureToolButtonImages must stay in camera, video, screenshot
        // order, because each slot is paired with one mode below.
        var captureMode = CaptureToolPane.Instance.CurrentCaptureMode;

        // First mode is camera
        CaptureToolButtonImages[0].sprite = ApplicationSpriteManager.Instance.Load(captureMode == CaptureToolPane.CaptureMode.Camera ? "capture_toggle_icn_picture_on" : "capture_toggle_icn_picture");
        // Second mode is recording
        CaptureToolButtonImages[1].sprite = ApplicationSpriteManager.Instance.Load(captureMode == CaptureToolPane.CaptureMode.Video ? "capture_toggle_icn_video_on" : "capture_toggle_icn_video");
        // Third mode is screenshot
        CaptureToolButtonImages[2].sprite = ApplicationSpriteManager.Instance.Load(captureMode == CaptureToolPane.CaptureMode.Canvas ? "capture_toggle_icn_screenshot_on" : "capture_toggle_icn_screenshot");
    }

    /// <summary>
    /// Called when the capture tool button needs to change to camera mode (button must be active)
    /// </summary>
    public void OnCaptureToolCamera()
    {
        // The pane changes mode first so that SelectCaptureModeButton reads the new
        // CurrentCaptureMode rather than the old one.
        CaptureToolPane.Instance.OnCaptureToolCamera();
        SelectCaptureModeButton();
        NextAllowedEventTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Called when the capture tool button needs to change to record mode (button must be active)
    /// </summary>
    public void OnCaptureToolVideo()
    {
        CaptureToolPane.Instance.OnCaptureToolVideo();
        SelectCaptureModeButton();
        NextAllowedEventTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Called when the capture tool button needs to change to canvas mode (button must be active)
    /// </summary>
    public void OnCaptureToolCanvas()
    {
        CaptureToolPane.Instance.OnCaptureToolCanvas();
        SelectCaptureModeButton();
        NextAllowedEventTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Returns the group for this script
    /// </summary>
    public override bool Selected
    {
        get
        {
            return captureToolGroupSelected;
        }
        set
        {
            // Setting the same value again skips the show call and the animation, so only a real
            // change restarts them.
            if (value != captureToolGroupSelected)
            {
                captureToolGroupSelected = value;

                //Make sure to mask the camera rendertexture from the topper canvas
                UI.CaptureToolPane.Instance.Show(captureToolGroupSelected);

                // On open, the background and sub buttons are enabled before the animation so the
                // fade-in is visible; on close they stay until the completion callback so the
                // fade-out plays.
                if (captureToolGroupSelected)
                {
                    CaptureToolGroupBackgroundImage.enabled = captureToolGroupSelected;
                    CaptureToolSubButtonGroup.SetActive(captureToolGroupSelected);
                    CaptureToolDividerImages.SetVisible(false, false);
                    NextAllowedEventTime = Time.realtimeSinceStartup;
                }

                //Animate the two images - will finish during the animation complete function
                float progress = 0.0f;
                // The group widens from 60 to 204 and each mode button from 0 to 34; closing runs
                // the same values in reverse.
                float targetWidth = captureToolGroupSelected ? 204 : 60;
                float initialWidth = captureToolGroupSelected ? 60 : 204;
                float initialButtonWidth = captureToolGroupSelected ? 0 : 34;
                float targetButtonWidth = captureToolGroupSelected ? 34 : 0;
                // The capture background grows from zero to 485 by 270 when opening and shrinks
                // back to zero when closing.
                Vector2 captureTabInitialSize = captureToolGroupSelected ? Vector2.zero : new Vector2(485f, 270f);
                Vector2 captureTabTargetSize = captureToolGroupSelected ? new Vector2(485f, 270f) : Vector2.zero;
                int initialLeftPadding = captureToolGroupSelected ? -3 : 1;
                int targetLeftPadding = captureToolGroupSelected ? 1 : -3;
                // Assigning this entry replaces any animation still running for this group, so a
                // quick toggle restarts from progress 0 with the new direction.
                topBar.Animations[TopBar.TopBarGroups.CaptureTool] = nothing =>
                {
                    if (progress < 1.0f)
                    {
                        // At a rate of 3 per second the animation takes about a third of a second;
                        // at 60 fps progress advances by about 0.05 each frame.
                        progress = Mathf.Clamp01(progress + (Time.deltaTime * 3.0f));
                        CaptureToolLayoutGroup.preferredWidth = Mathf.Lerp(initialWidth, targetWidth, progress);
                        // Height follows width so the button stays square while it resizes.
                        CaptureToolLayoutGroup.preferredHeight = CaptureToolLayoutGroup.preferredWidth;
                        foreach (var layoutElement in CaptureToolButtonLayoutElements)
                        {
                            layoutElement.preferredWidth = Mathf.Lerp(initialButtonWidth, targetButtonWidth, progress);
                            layoutElement.preferredHeight = layoutElement.preferredWidth;
                        }
                        // Alpha fades from 0 to 255 when opening and from 255 to 0 when closing,
                        // e.g. progress 0.5 gives 127.
                        byte alpha = (byte)(255 * (captureToolGroupSelected ? progress : 1.0f - progress));
                        CaptureToolGroupBackgroundImage.color = new Color32(255, 255, 255, alpha);
                        foreach (var image in CaptureToolButtonImages)
                        {
                            image.color = new Color32(255, 255, 255, alpha);
                        }
                        CaptureToolBackground.sizeDelta = Vector2.Lerp(captureTabInitialSize, captureTabTargetSize, progress);
                        // Left padding moves between -3 and 1 and is truncated to an int, so it
                        // only steps at whole pixels.
                        CaptureToolGroupHorizontalLayout.padding.left = (int)Mathf.Lerp(initialLeftPadding, targetLeftPadding, progress);
                        // Returning true keeps the animation running; false marks it finished so
                        // the completion callback can run.
                        return true;
                    }
                    return false;
                };
                topBar.AnimationCompletions[TopBar.TopBarGroups.CaptureTool] = nothing =>
                {
                    // Hiding is done here only when closing, after the fade-out has finished.
                    if (!captureToolGroupSelected)
                    {
                        CaptureToolGroupBackgroundImage.enabled = captureToolGroupSelected;
                        CaptureToolSubButtonGroup.SetActive(captureToolGroupSelected);
                        // A divider is shown only on a side whose neighbour is not selected, so
                        // two dividers are never drawn next to an open group.
                        CaptureToolDividerImages.SetVisible(!GroupToLeft.Selected, !GroupToRight.Selected);
                    }
                    UI.CaptureToolPane.Instance.AnimationComplete(captureToolGroupSelected);
                    return true;
                };
            }
            // The icon is refreshed on every assignment, even when the value did not change.
            SetButtonImage(value);
        }
    }

    /// <summary>
    /// The next allowed time that events (buttons/backgrounds) can trigger again - used to 
    /// </summary>
    public override float NextAllowedEventTime { get; set; }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // When the app is paused, the top bar is told not to show the web view.
            TopBar.Instance.PreventShowingWebView();
        }
    }

    /// <summary>
    /// The user has clicked on the capture tool button group
    /// </summary>
    public override void OnClick()
    {
        // Clicks are queued on the top bar rather than applied here, so the top bar decides when
        // the selection changes; clicking an open group clears the selection.
        if (!Selected)
        {
            topBar.QueueActiveGroupSelection(TopBar.TopBarGroups.CaptureTool);
        }
        else
        {
            topBar.QueueActiveGroupSelection(TopBar.TopBarGroups.None);
        }
    }

    /// <summary>
    /// Sets the topbar group for script access
    /// </summary>
    public override void Initialize(TopBar topBarParent)
    {
        topBar = topBarParent;
        SetButtonImage(false);
        // Button 0 is the picture, 1 the video and 2 the screenshot icon, matching the order used
        // in SelectCaptureModeButton.
        CaptureToolGroupBackgroundImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarBG_PointFiltering");
        CaptureToolButtonImages[0].sprite = ApplicationSpriteManager.Instance.Load("capture_toggle_icn_picture");
        CaptureToolButtonImages[1].sprite = ApplicationSpriteManager.Instance.Load("capture_toggle_icn_video");
        CaptureToolButtonImages[2].sprite = ApplicationSpriteManager.Instance.Load("capture_toggle_icn_screenshot");

        // The mode icons refresh whenever the pane changes mode, including changes that do not
        // come from these buttons.
        CaptureToolPane.Instance.OnCaptureModeChanged += SelectCaptureModeButton;

        NotificationCenter.Instance.CaptureChangedState += OnCaptureStateChanged;
    }

    /// <summary>
    /// Returns the layout group for this group
    /// </summary>
    public override LayoutElement GetLayoutGroup()
    {
        return CaptureToolLayoutGroup;
    }

    /// <summary>
    /// Returns the group name for this group
    /// </summary>
    public override TopBar.TopBarGroups GetGroup()
    {
        return TopBar.TopBarGroups.CaptureTool;
    }

    /// <summary>
    /// Returns whether or not this selection requires a background
    /// </summary>
    public override bool RequiresWebBackground()
    {
        return false;
    }

    /// <summary>
    /// Sets the button image appropriately based upon whether or not the group is selected
    /// </summary>
    /// <param name="selected">whether or not the group is selected</param>
    private void SetButtonImage(bool selected)
    {
        if (selected)
        {
            CaptureToolImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarCameraActive");
        }
        else
        {
            CaptureToolImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarCamera");
        }
    }
}
