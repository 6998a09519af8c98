/*
 * Runs the top bar as a queued state machine over its child groups and animates the web-view frame
 * that some groups show. Initialize registers every child ITopBarGroup by its group value and
 * starts a coroutine that sets up the WebViewManager; ResetWebViewState must fill the per-group
 * dictionaries before code indexes them. Clicks enqueue a group, and LateUpdate applies at most
 * one queued selection per frame through SetActiveGroupSelection, which updates every group's
 * Selected flag, shows or hides the web frame and resizes the top background. Animations are
 * closures keyed by group that LateUpdate calls each frame until they return false, then runs and
 * clears their completion.
 */
using UnityEngine;
using Managers;
using UnityEngine.UI;
using Content;
using System;
using System.Collections;
using System.Collections.Generic;
using UI;

public class TopBar : MonoBehaviour
{    
    /// <summary>
    /// Set the layout element structs here with their sizes. You must also add the groups to the topbargroupnames
    /// and add the name of the emitted event in the javascript file.
    /// </summary>
    public enum TopBarGroups
    {
        None, 
        GoToLobby, 
        ContentLibrary, 
        ContentModels,
        CaptureTool,
        StudentDocumentationTool,
        WebFrame,
        Help,
        LockSDT,
        TopBackground,
        Microphone
    }

    [Serializable] public struct ButtonImageDiveders
    {
        public Image Left;
        public Image Right;

        public void SetVisible(bool left, bool right)
        {
            // Unity's bool check skips dividers left unassigned.
            if (Left) { Left.enabled = left; }
            if (Right) { Right.enabled = right; }
        }
    }

    public delegate void TopBarSelectionChange(TopBarGroups selectedGroup);
    /// <summary>
    /// Invoked in SetActiveGroupSelection before any group's Selected changes; Initialize adds the
    /// permission check.
    /// </summary>
    public TopBarSelectionChange OnTopBarSelectionChange;

    private RectTransform parentRectTransform;
    public static TopBar Instance { get; private set; }
    public RectTransform WebViewBackgroundRectTransform;
    public RectTransform WebViewFrameRectTransform;
    public Image WebViewFrameImage;
    public Image[] TopBarButtonDividers;
    public WebViewManager WebViewManager;
    public const float animationSpeed = 3f;

    /// <summary>
    /// Keyed by what each child group reports from GetGroup, so two children reporting the same
    /// group make Initialize's Add throw.
    /// </summary>
    public Dictionary<TopBarGroups, ITopBarGroup> TopBarGroupInstances = new Dictionary<TopBarGroups, ITopBarGroup>();
    /// <summary>
    /// Each entry returns true while still running; LateUpdate replaces a finished one with null.
    /// Keys also cover non-group channels such as WebFrame, LockSDT and TopBackground, and a new
    /// closure overwrites a running one without running its completion.
    /// </summary>
    public Dictionary<TopBarGroups, Func<string, bool>> Animations = new Dictionary<TopBarGroups, Func<string, bool>>();
    public Dictionary<TopBarGroups, Func<string, bool>> AnimationCompletions = new Dictionary<TopBarGroups, Func<string, bool>>();
    /// <summary>
    /// The last known page for each web-backed tab, stored without its prefix; SDTTopBarGroup
    /// reloads its entry on selection.
    /// </summary>
    public Dictionary<TopBarGroups, string> TabActiveURLs = new Dictionary<TopBarGroups, string>();

    /// <summary>
    /// Pending selections, kept free of duplicates by QueueActiveGroupSelection and drained one per
    /// frame in LateUpdate.
    /// </summary>
    private Queue<TopBarGroups> topBarStateEvents = new Queue<TopBarGroups>();
    public TopBarGroups CurrentActiveSelection = TopBarGroups.None;
    /// <summary>
    /// Holds one of the four web-backed groups or None.
    /// </summary>
    public TopBarGroups LastActiveWebviewSelection = TopBarGroups.None;

    //Needed because we want to ensure the app callback is recieving messages when these are guaranteed to be open.
    //I am not sure when the app callback might drop request telemetry calls, so this is a failsafe.
    Dictionary<TopBarGroups, string> tabURLPrefixes = new Dictionary<TopBarGroups, string> {
        {TopBarGroups.ContentLibrary, "CL:"},
        {TopBarGroups.ContentModels, "CM:"},
        {TopBarGroups.StudentDocumentationTool, "SDT:"},
        {TopBarGroups.Help, "HELP:"}
    };

    #region WebView

    /// <summary>
    /// When set, ShowWebView does nothing, while webFrameShown keeps tracking whether the frame
    /// should be up.
    /// </summary>
    private bool preventShowingWebView = false;
    /// <summary>
    /// The frame's logical state, flipped at the start of an animation, not at its end.
    /// </summary>
    private bool webFrameShown;

    #endregion

    private void Awake()
    {
        Instance = this;
    }

    public void Initialize()
    {
        parentRectTransform = transform.parent.GetComponent<RectTransform>();
        WebViewFrameImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarWebBG_PointFiltering");
        foreach(Image dividerImage in TopBarButtonDividers)
        {
            dividerImage.sprite = ApplicationSpriteManager.Instance.Load("DividerIndent_PointFiltering");
        }

        ScreenResolutionManager.Instance.OnScreenResolutionChanged += OnScreenResolutionChanged;
        StartCoroutine(InitWebViewManager());

        // Includes inactive children; each is added and then initialized in turn, so a group's
        // Initialize sees only the groups registered before it.
        foreach(ITopBarGroup child in GetComponentsInChildren<ITopBarGroup>(true))
        {
            TopBarGroupInstances.Add(child.GetGroup(), child);
            child.Initialize(this);
        }

        OnTopBarSelectionChange += CheckPermissionsForActiveTab;
    }

    #region State Machine

    private void LateUpdate()
    {
        //Clean out the animation events & animations that are done
        foreach (TopBarGroups group in Enum.GetValues(typeof(TopBarGroups)))
        {
            // Calling the closure advances it a step; a false return means it finished, so its
            // completion runs once and both slots are cleared. The string argument is always
            // empty.
            if (Animations.ContainsKey(group) && Animations[group] != null && !Animations[group](""))
            {
                if(AnimationCompletions.ContainsKey(group) && AnimationCompletions[group] != null)
                {
                    AnimationCompletions[group]("");
                }
                Animations[group] = null;
                AnimationCompletions[group] = null;
            }
        }

        //The state machine gets called every update until the queue is empty
        if (topBarStateEvents.Count > 0)
        {
            // At most one event per frame, and only when the current selection has no registered
            // group, such as None, or its NextAllowedEventTime has passed.
            if (!TopBarGroupInstances.ContainsKey(CurrentActiveSelection)
            || Time.realtimeSinceStartup > TopBarGroupInstances[CurrentActiveSelection].NextAllowedEventTime)
            {
                SetActiveGroupSelection(topBarStateEvents.Dequeue());
            }
        }
    }

    public void QueueActiveGroupSelection(TopBarGroups selectedGroup)
    {
        // Selection changes are dropped entirely while the capture tool is recording.
        if (CurrentlyCapturing())
        {
            return;
        }

        if (TopBarGroups.GoToLobby.Equals(selectedGroup))
        {
            // Going to the lobby discards every pending selection so that it runs next.
            topBarStateEvents.Clear();
        }

        //Make sure we don't queue the same thing multiple times, or add things while we are leaving
        if (!topBarStateEvents.Contains(selectedGroup) && !topBarStateEvents.Contains(TopBarGroups.GoToLobby) && CurrentActiveSelection != TopBarGroups.GoToLobby)
        {
            topBarStateEvents.Enqueue(selectedGroup);
        }
    }

    public void SetTabActiveURLForGroup(TopBarGroups group, string nonePrefixedURL)
    {
        // Throws for groups with no prefix, such as CaptureTool; for example
        // StudentDocumentationTool with page/5 becomes SDT:page/5 and is stored as page/5.
        ParseTabActiveURL(tabURLPrefixes[group] + nonePrefixedURL);
    }
 
    private void ParseTabActiveURL(string url)
    {
        // The prefixes do not overlap, so at most one matches; URLs without a known prefix are
        // only logged.
        foreach(KeyValuePair<TopBarGroups,string> pair in tabURLPrefixes)
        {
            if (url.StartsWith(pair.Value))
            {
                TabActiveURLs[pair.Key] = url.Substring(pair.Value.Length);
                return;
            }
        }

        Debug.Log("Did not set TabActiveURL for " + url);

    }

    private void CheckPermissionsForActiveTab(TopBarGroups selectedGroup)
    {
        // Runs before the selection is applied, since it is a handler of OnTopBarSelectionChange.
        switch(selectedGroup)
        {
            case TopBarGroups.CaptureTool:
                CaptureToolPane.Instance.CheckCurrentModePermissions();
            break;
            case TopBarGroups.StudentDocumentationTool:
                Utils.AndroidPlatformHelper.CheckOrRequestStoragePermission();
            break;
            case TopBarGroups.Microphone:
                Utils.AndroidPlatformHelper.CheckOrRequestMicrophonePermission();
            break;
        }
    }

    private void SetActiveGroupSelection(TopBarGroups selectedGroup)
    {
        if (OnTopBarSelectionChange != null)
        {
            OnTopBarSelectionChange(selectedGroup);
        }

        VideoPlayerController.Instance.OnCancelAllVideoPlayback();
        if (selectedGroup == TopBarGroups.ContentLibrary || selectedGroup == TopBarGroups.ContentModels 
            || selectedGroup == TopBarGroups.StudentDocumentationTool || selectedGroup == TopBarGroups.Help)
        {
            // Web-backed tabs only; selecting any other group, or None, keeps the last one.
            LastActiveWebviewSelection = selectedGroup;
        }
        CurrentActiveSelection = selectedGroup;

        foreach(ITopBarGroup group in TopBarGroupInstances.Values)
        {
            // Only the group matching the selection ends up selected; setting the previous group
            // to false triggers its own teardown, such as the SDT save.
            group.Selected = selectedGroup == group.GetGroup();
        }

        ITopBarGroup needsWebBackground;
        // Shows the frame only for a registered group that asks for it; None and unregistered
        // values hide it.
        AnimateWebFrame(TopBarGroupInstances.TryGetValue(selectedGroup, out needsWebBackground) && needsWebBackground.RequiresWebBackground());
        ShouldChangeTopBackgroundSize();
    }

    #endregion

    private IEnumerator InitWebViewManager()
    {
        WebViewManager = GetComponent<WebViewManager>();
        WebViewManager.Initialize();
        WebViewManager.OnBackgroundResizeMessage += UpdateBackgroundSize;
        WebViewManager.OnReturnURLUpdated += this.ParseTabActiveURL; 
        WebViewManager.ActivelyRequestMessages = true;

        // On the Chrome app the configuration may not exist yet, so this waits a frame at a time
        // until it does.
        if (Utils.PlatformDefines.IsChromeApp())
        {
            //Wait for WebView Configuration to be available
            while (WebViewConfigurationController.CurrentConfiguration == null)
            {
                yield return null;
            }
        }

        InitWebViewContentState();

        // Also loads the initial URL again and fills the per-group dictionaries that LateUpdate,
        // Reset and the resize handlers index.
        ResetWebViewState();

        yield return null;
    }

    #region Frame Animations

    private void UpdateBackgroundSize()
    {
        // Snaps to the fully shown layout only when no frame animation is running; a running one
        // already recomputes each step from the current insets.
        if (webFrameShown && Animations[TopBarGroups.WebFrame] == null)
        {
            AnimateWebFrameStep(webFrameShown, 1.0f);
        }
    }

    private void OnScreenResolutionChanged(int width, int height)
    {
        // The background width snaps at once, without the TopBackground animation.
        ResizeTopBarNoAnimate();
        if (webFrameShown && Animations[TopBarGroups.WebFrame] == null)
        {
            AnimateWebFrameStep(webFrameShown, 1.0f);
        }
    }

    #endregion

    #region State Saving/Resetting/Initializing

    public void InitWebViewContentState()
    {
        WebViewManager.LoadURL(WebViewConfigurationController.CurrentConfiguration.InitURL);
    }
    
    public IEnumerator Reset()
    {
        bool somethingAnimating = true;
        while (somethingAnimating)
        {
            somethingAnimating = false;

            // Yields before checking, so the loop always waits at least one frame; it ends on the
            // first frame where every animation and completion slot is null.
            yield return null;

            foreach (TopBarGroups group in Enum.GetValues(typeof(TopBarGroups)))
            {
                if (Animations[group] != null || AnimationCompletions[group] != null)
                {
                    somethingAnimating = true;
                    break;
                }
            }
        }

        ResetWebViewState();
    }

    public void ResetWebViewState()
    {
        InitWebViewContentState();

        // Clearing drops running animations without calling their completions; re-adding a null
        // entry for every enum value keeps later indexer reads from throwing.
        Animations.Clear();
        AnimationCompletions.Clear();
        TabActiveURLs.Clear();

        LastActiveWebviewSelection = TopBarGroups.None;
        CurrentActiveSelection = TopBarGroups.None;

        foreach(TopBarGroups group in Enum.GetValues(typeof(TopBarGroups)))
        {
            Animations.Add(group, null);
            AnimationCompletions.Add(group, null);
            TabActiveURLs.Add(group, null);
        }

        // Starting pages come from the configuration, which InitWebViewManager waited for on the
        // Chrome app.
        TabActiveURLs[TopBarGroups.ContentLibrary] = WebViewConfigurationController.CurrentConfiguration.ContentLibraryURL;
        TabActiveURLs[TopBarGroups.ContentModels] = WebViewConfigurationController.CurrentConfiguration.ModelLibraryInspirationURL;
        TabActiveURLs[TopBarGroups.StudentDocumentationTool] = WebViewConfigurationController.CurrentConfiguration.ContentToolURL;
        TabActiveURLs[TopBarGroups.Help] = WebViewConfigurationController.CurrentConfiguration.HelpURL;

    }

    #endregion

    #region WebView Show/Hide/Animate

    private void AnimateWebFrameStep(bool show, float animationProgress)
    {
        // Showing grows the frame from 0 to the normalized inset height; hiding shrinks it back.
        float frameSourceHeight = show ? 0 : WebViewManager.NormalizedResolutionInsets.Height;
        float frameTargetHeight = show ? WebViewManager.NormalizedResolutionInsets.Height : 0;

        WebViewFrameRectTransform.anchoredPosition = new Vector2(WebViewManager.NormalizedResolutionInsets.Left,
            -WebViewManager.NormalizedResolutionInsets.Top);
        // Width is 768 times the screen aspect ratio, for example 768 × 1920 / 1080 ≈ 1365.3.
        WebViewFrameRectTransform.sizeDelta = new Vector2(768 * ((float)ScreenResolutionManager.Instance.Width / (float)ScreenResolutionManager.Instance.Height),
                                                    Mathf.Lerp(frameSourceHeight, frameTargetHeight, animationProgress));

        int renderSourceBottomPadding = WebViewManager.CurrentResolutionInsets.Bottom;
        // Showing moves the web view's bottom padding from bottom + height down to bottom; hiding
        // does the reverse, squeezing the view from below.
        int renderTargetBottomPadding = show ? renderSourceBottomPadding : renderSourceBottomPadding + WebViewManager.CurrentResolutionInsets.Height;

        float interpolatedBottomPadding = Mathf.Lerp(show ? renderSourceBottomPadding + WebViewManager.CurrentResolutionInsets.Height : renderSourceBottomPadding,
            renderTargetBottomPadding, animationProgress);

        // Height is whatever remains, never negative: screen 1080, top 100, bottom 50 and inset
        // height 900 give padding 950 and height 30 at progress 0, then padding 50 and height 930
        // at progress 1.
        int interpolateHeight = Mathf.Clamp(ScreenResolutionManager.Instance.Height - WebViewManager.CurrentResolutionInsets.Top - (int)interpolatedBottomPadding, 0, int.MaxValue);

        WebViewManager.WebView.SetInsets(new WebViewInsets(WebViewManager.CurrentResolutionInsets.Top,
                                                            WebViewManager.CurrentResolutionInsets.Left,
                                                            (int)interpolatedBottomPadding,
                                                            WebViewManager.CurrentResolutionInsets.Right,
                                                            WebViewManager.CurrentResolutionInsets.Width,
                                                            interpolateHeight));

        // The greyout rises from 0 to 102 only when showing at full size; otherwise it runs from
        // 102 to 0, and at alpha 0 the image is disabled.
        byte colorAlpha = (byte)(102.0f * ((show && WebViewManager.CurrentWebViewSize == WebViewManager.WebViewSize.Full) ? animationProgress : (1.0f - animationProgress)));
        WebViewManager.BackgroundGreyoutSolidColor.enabled = colorAlpha > 0;
        WebViewManager.BackgroundGreyoutSolidColor.color = new Color32(0, 0, 0, colorAlpha);

        WebViewFrameImage.enabled = show;
    }        

    private void ShowWebView()
    {
        if (!preventShowingWebView)
        {
            WebViewManager.Show();
        }
    }
    
    private void HideWebview()
    {
        WebViewManager.Hide(false);
        WebViewFrameImage.enabled = false;
    }

    private void AnimateWebFrame(bool show)
    {
        // A change restarts from progress 0, even if the previous animation was midway.
        if (show != webFrameShown)
        {
            webFrameShown = show;
            if (webFrameShown)
            {
                // The web view is shown before the frame grows, and it is hidden only in the
                // completion, once the frame has shrunk.
                ShowWebView();
            }

            float progress = 0.0f;
            Animations[TopBarGroups.WebFrame] = (a) => {
                if (progress < 1.0f)
                {
                    progress = Mathf.Clamp01(progress + (Time.deltaTime * animationSpeed));
                    AnimateWebFrameStep(webFrameShown, progress);
                    return true;
                }
                return false;
            };
            AnimationCompletions[TopBarGroups.WebFrame] = (a) =>
            {
                if (!webFrameShown)
                {
                    HideWebview();
                }

                return true;
            };
        }
    }

    #endregion

    public void SaveSDTData()
    {
        GetProjectFromSDT(AppManager.Instance.CurrentProjectID);
    }

    private void GetProjectFromSDT(Guid Id)
    {
        // Asks the web page for the current project by evaluating window.getProject with its id.
        WebViewManager.EvaluatingJavaScript("window.getProject('" + Id + "')", true);
    }

    public bool GetSDTLockStatus()
    {
        // Requires the StudentDocumentationTool entry to be an SDTTopBarGroup; otherwise the cast
        // yields null and this throws.
        return (TopBarGroupInstances[TopBarGroups.StudentDocumentationTool] as SDTTopBarGroup).sdtLocked;
    }

    public bool CurrentlyCapturing()
    {
        // True only while the capture tool is the active selection and its pane reports capturing.
        return CurrentActiveSelection == TopBarGroups.CaptureTool && CaptureToolPane.Instance.CurrentlyCapturing;
    }

    //Want to add a web background because the Web frame is up but not need top bar selection.
    public void ShouldChangeTopBackgroundSize()
    {
        float progress = 0.0f;
        Animations[TopBarGroups.TopBackground] = (noth) =>
                {
                    // The target width is recomputed every frame. With the frame shown it is 70
                    // plus the parent width; otherwise it is 70 plus every group's preferred
                    // width, so widths of 60, 60 and 175 give 365.
                    float totalWidth = 70; //Total Width of widest portion of topbar.

                    if (webFrameShown)
                    {
                        //This is always valid and should be used when the frame is shown
                        totalWidth = GetFullWidthTopBarLength();
                    }
                    else
                    {
                        foreach (ITopBarGroup group in TopBarGroupInstances.Values)
                        {
                            totalWidth += group != null ? group.GetLayoutGroup().preferredWidth : 0;
                        }
                    }

                    if (progress < 1.0f)
                    {
                        progress = Mathf.Clamp01(progress + (Time.deltaTime * animationSpeed));

                        // Lerps from the current width rather than a fixed start, so it eases
                        // toward the target and lands exactly on it when progress reaches 1.
                        WebViewBackgroundRectTransform.sizeDelta = new Vector2(Mathf.Lerp(WebViewBackgroundRectTransform.sizeDelta.x, totalWidth, progress),
                                                                                WebViewBackgroundRectTransform.sizeDelta.y);
                        return true;
                    }
                    return false;
                };
    }

    //Used for when resolution changes to immediately resize
    private void ResizeTopBarNoAnimate()
    {
        if (webFrameShown)
            WebViewBackgroundRectTransform.sizeDelta = new Vector2(GetFullWidthTopBarLength(), WebViewBackgroundRectTransform.sizeDelta.y);
    }

    //This functions assumes that the webframe is being shown. You should check if that is true before calling it.
    private float GetFullWidthTopBarLength()
    {
        // Reads the parent set in Initialize, so it needs Initialize to have run.
        return 70 + parentRectTransform.sizeDelta.x;
    }

    #region Class Presentation

    public void PreventShowingWebView()
    {
        // The frame's logical state is untouched, so AllowShowingWebView can bring the view back.
        preventShowingWebView = true;
        HideWebview();
    }

    public void AllowShowingWebView()
    {
        preventShowingWebView = false;
        if (webFrameShown)
        {
            ShowWebView();
        }
    }

    public void ShowLibraryProjects(string specificProjectIdToShow = null)
    {
        // The flag stays set after this call, leaving the web view hidden until
        // AllowShowingWebView runs.
        PreventShowingWebView();
        if (!string.IsNullOrEmpty(specificProjectIdToShow))
        {
            // Routed through the prefix parser, so the stored ContentLibrary page becomes the
            // library URL plus /id.
            SetTabActiveURLForGroup(TopBarGroups.ContentLibrary, WebViewConfigurationController.CurrentConfiguration.ContentLibraryURL + "/" + specificProjectIdToShow);
        }
        // Goes through the group's own click handling rather than selecting directly.
        TopBarGroupInstances[TopBarGroups.ContentLibrary].OnClick();
    }

    #endregion
}
