/*
 * Drives the student documentation tool's top-bar group: selecting it, locking or unlocking its
 * tool buttons, and relaying button presses to the embedded web page as JavaScript messages. The
 * owning TopBar calls Initialize first, then sets Selected when its selection queue advances.
 * Selected, the lock toggle and HandleSDTLock all end by writing closures into the TopBar's
 * Animations and AnimationCompletions, which the TopBar steps each frame. sdtLocked is the shared
 * state: it picks the lock icon, the message sent to the page and the target widths of the resize
 * animation.
 */
using Content;
using Model.Project;
using Managers;
using UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SDTTopBarGroup : ITopBarGroup
{
    /// <summary>
    /// Set by Initialize; every member that touches the web view or the animations needs it.
    /// </summary>
    private TopBar topBar;
    public ITopBarGroup GroupToLeft;
    public ITopBarGroup GroupToRight;
    /// <summary>
    /// Mirrors the lock toggle; read by TopBar.GetSDTLockStatus.
    /// </summary>
    public bool sdtLocked = false;

    public Image SDTImage;
    public TopBar.ButtonImageDiveders SDTDividerImages;

    public LayoutElement GroupLayoutGroup;
    public Image SDTGroupBackgroundImage;
    public Image[] SDTButtonImages;
    public GameObject SDTSubButtonGroup;
    public LayoutElement[] SDTButtonLayoutElements;
    public Image[] SDTButtonDividers;
    /// <summary>
    /// Maps each layout element's GameObject name to its Button, rebuilt by Initialize; the web
    /// page addresses buttons by these names.
    /// </summary>
    private Dictionary<string, Button> SDTButtons = new Dictionary<string, Button>();
    public HorizontalLayoutGroup SDTGroupHorizontalLayout;

    public Toggle SDTLockToggle;

    #region ITopBarGroup Override
    private bool sdtGroupSelected;
    public override bool Selected
    {
        get
        {
            return sdtGroupSelected;
        }

        set
        {
            // Writing the value the group already has skips saving, reloading and animating, but
            // the button image below is still refreshed.
            if (value != sdtGroupSelected)
            {
                //Time to save the data.
                if (!value)
                {
                    topBar.SaveSDTData();
                }

                sdtGroupSelected = value;

                // When selecting, the project's stored lock state is loaded first, so the resize
                // animation uses it and the new Selected value.
                SetSDTLock(sdtGroupSelected ? PersisterUtilities.LoadProjectFile(AppManager.Instance.CurrentProjectID).SDTLockedState : sdtLocked);

                if (sdtGroupSelected)
                {
                    //Refresh.
                    topBar.WebViewManager.LoadURLViaInternalNavigation(topBar.TabActiveURLs[TopBar.TopBarGroups.StudentDocumentationTool]);
                    SDTGroupBackgroundImage.enabled = sdtGroupSelected;
                    SDTSubButtonGroup.SetActive(sdtGroupSelected);
                    SDTDividerImages.SetVisible(false, false);
                    // TopBar's LateUpdate will not dequeue another selection while this group is
                    // current until one real-time second has passed.
                    NextAllowedEventTime = Time.realtimeSinceStartup + 1f;
                }

                float progress = 0.0f;
                // This animation changes nothing on screen; it only counts progress up at
                // animationSpeed per second, so the completion below fires about a third of a
                // second later.
                topBar.Animations[TopBar.TopBarGroups.StudentDocumentationTool] = (nothing) =>
                {
                    if (progress < 1.0f)
                    {
                        progress = Mathf.Clamp01(progress + (Time.deltaTime * TopBar.animationSpeed));
                        return true;
                    }
                    return false;
                };

                topBar.AnimationCompletions[TopBar.TopBarGroups.StudentDocumentationTool] = (nothing) =>
                {
                    // Hiding waits for that delay, while showing happened immediately above; the
                    // dividers reappear only on sides whose neighbouring group is not selected.
                    if (!sdtGroupSelected)
                    {
                        SDTGroupBackgroundImage.enabled = sdtGroupSelected;
                        SDTSubButtonGroup.SetActive(sdtGroupSelected);
                        SDTDividerImages.SetVisible(!GroupToLeft.Selected, !GroupToRight.Selected);
                    }
                    return true;
                };
            }
            SetButtonImage(value);
        }
    }

    public override float NextAllowedEventTime { get; set; }
    #endregion

    public void OnSDTButton(GameObject buttonNameUsedAsMessageAsWell)
    {
        VideoPlayerController.Instance.OnCancelAllVideoPlayback();

        // The clicked GameObject's name is the message sent to the page.
        topBar.WebViewManager.EvaluatingJavaScript("window.unityEmitMessage('" + buttonNameUsedAsMessageAsWell.name + "')", false);
    }

    public void SetSDTLock(bool state)
    {
        // Programmatic path: moves the toggle to match, then applies the state; OnSDTLock is the
        // path that starts from the toggle itself.
        SDTLockToggle.isOn = state;
        sdtLocked = state;
        HandleSDTLock();
    }

    public void OnSDTLock(Toggle toggleButton)
    {
        sdtLocked = toggleButton.isOn;
        HandleSDTLock();
    }

    private void HandleSDTLock()
    {
        // The icons here change based on state
        SDTButtonImages[0].sprite = sdtLocked? ApplicationSpriteManager.Instance.Load("Lock") : ApplicationSpriteManager.Instance.Load("Unlock");
        // Tells the page the new lock state as the message lock or unlock.
        topBar.WebViewManager.EvaluatingJavaScript("window.unityEmitMessage('" + (sdtLocked ? "lock" : "unlock") + "')", false);

        SetSDTLockedAnimation();
        // Requests a top-background resize because the group's width is about to change.
        topBar.ShouldChangeTopBackgroundSize();
    }

    private void SetSDTLockedAnimation()
    {
        //Stop all video playback
        VideoPlayerController.Instance.OnCancelAllVideoPlayback();

        float progress = 0f;
        // Every animated button starts from element 0's minimum width, not from its own current
        // width.
        float initialButtonWidth = SDTButtonLayoutElements[0].minWidth;
        //currently the button positions are prefixed to the proper positions. Animation is even harder to understand while this is happening
        float targetButtonWidth = Selected ? sdtLocked == false ? 34 : 0 : 0;
        // Group widths are 305 when selected and unlocked, 175 when selected and locked, and 60
        // when not selected; button widths are 34 only when selected and unlocked, otherwise 0.
        float targetWidth = Selected ? sdtLocked == false ? 305 : 175 : 60;
        float initialWidth = GroupLayoutGroup.preferredWidth;
        // Unlocking activates buttons 1 to 3 before the animation so they can grow and fade in;
        // locking leaves them active until the completion hides them.
        if (sdtLocked == false)
        {
            for (int i = 1; i < 4; i++)
            {
                SDTButtonLayoutElements[i].gameObject.SetActive(true);
            }

        }
        
        topBar.Animations[TopBar.TopBarGroups.LockSDT] = (nothing) =>
        {

            if (progress < 1.0f)
            {
                // Three times the normal speed, so the lock animation finishes in about a ninth of
                // a second.
                progress = Mathf.Clamp01(progress + (Time.deltaTime * TopBar.animationSpeed * 3f));

                // For example, growing from 60 to 305, progress 0.5 gives a width of 182.5; the
                // height is kept equal to the width.
                GroupLayoutGroup.preferredWidth = Mathf.Lerp(initialWidth, targetWidth, progress);
                GroupLayoutGroup.preferredHeight = GroupLayoutGroup.preferredWidth;
                // Alpha runs from 0 to 255 when unlocking and from 255 to 0 when locking; only
                // buttons 1 to 3 fade, so the lock icon at index 0 and the image at index 4 keep
                // their colour.
                byte a = (byte)(255f * (sdtLocked == false ? progress : (1f - progress)));
                for (int i = 1; i < 4; i++)
                {
                    SDTButtonLayoutElements[i].preferredWidth = Mathf.Lerp(initialButtonWidth, targetButtonWidth, progress);
                    SDTButtonLayoutElements[i].preferredWidth = Mathf.Lerp(initialButtonWidth, targetButtonWidth, progress);
                    SDTButtonImages[i].color = new Color32(255, 255, 255, a);
                }

                return true;
            }
            return false;
        };
        topBar.AnimationCompletions[TopBar.TopBarGroups.LockSDT] = (nothing) =>
        {
            if (sdtLocked)
            {
                for (int i = 1; i < 4; i++)
                {
                    SDTButtonLayoutElements[i].gameObject.SetActive(false);
                }
            }
            return true;
        };
    }

    public void SetSDTButtonInteractable(bool isInteractable, string buttonName)
    {
        // Unknown names are ignored; this handles WebViewManager's button-update event subscribed
        // in Initialize.
        if (SDTButtons.ContainsKey(buttonName))
        {
            SDTButtons[buttonName].interactable = isInteractable;
        }
    }

    public override void OnClick()
    {
        // Clicking does not select directly: it queues this group, or None to deselect, and TopBar
        // applies the change in a later LateUpdate.
        if (!Selected)
        {
            topBar.QueueActiveGroupSelection(TopBar.TopBarGroups.StudentDocumentationTool);
        }
        else
        {
            topBar.QueueActiveGroupSelection(TopBar.TopBarGroups.None);
        }
    }

    public override void Initialize(TopBar topBarParent)
    {
        topBar = topBarParent;
        // Needs at least five button images, with ButtonSpriteSwapper components on images 1 to 4.
        SetButtonImage(false);
        SDTGroupBackgroundImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarBG_PointFiltering");
        SDTButtonImages[0].sprite = ApplicationSpriteManager.Instance.Load("Unlock");
        SDTButtonImages[1].sprite = ApplicationSpriteManager.Instance.Load("AddDefault");
        SDTButtonImages[1].GetComponent<ButtonSpriteSwapper>().Normal = ApplicationSpriteManager.Instance.Load("AddDefault");
        SDTButtonImages[1].GetComponent<ButtonSpriteSwapper>().Hover = ApplicationSpriteManager.Instance.Load("AddSelect");
        SDTButtonImages[2].sprite = ApplicationSpriteManager.Instance.Load("TabsDefault");
        SDTButtonImages[2].GetComponent<ButtonSpriteSwapper>().Normal = ApplicationSpriteManager.Instance.Load("TabsDefault");
        SDTButtonImages[2].GetComponent<ButtonSpriteSwapper>().Hover = ApplicationSpriteManager.Instance.Load("TabsSelect");
        SDTButtonImages[3].sprite = ApplicationSpriteManager.Instance.Load("Remove");
        SDTButtonImages[3].GetComponent<ButtonSpriteSwapper>().Normal = ApplicationSpriteManager.Instance.Load("Remove");
        SDTButtonImages[3].GetComponent<ButtonSpriteSwapper>().Hover = ApplicationSpriteManager.Instance.Load("RemoveSelect");
        SDTButtonImages[4].sprite = ApplicationSpriteManager.Instance.Load("Export");
        SDTButtonImages[4].GetComponent<ButtonSpriteSwapper>().Normal = ApplicationSpriteManager.Instance.Load("Export");
        SDTButtonImages[4].GetComponent<ButtonSpriteSwapper>().Hover = ApplicationSpriteManager.Instance.Load("ExportSelect");

        foreach (Image divider in SDTButtonDividers)
        {
            divider.sprite = ApplicationSpriteManager.Instance.Load("TopBarButtonDivider_PointFiltering");
        }

        // Rebuilt on each call; two layout elements with the same name would make Add throw, and
        // elements without a Button are skipped.
        SDTButtons = new Dictionary<string, Button>();
        foreach (LayoutElement layoutTransform in SDTButtonLayoutElements)
        {
            Button component = layoutTransform.GetComponent<Button>();
            if (component != null)
            {
                SDTButtons.Add(layoutTransform.name, component);
            }
        }

        // Lets the web page enable or disable SDT buttons by name.
        topBar.WebViewManager.OnUpdateApplicationButton += new WebViewManager.ButtonUpdateWebviewDelegate(this.SetSDTButtonInteractable);
    }

    public override LayoutElement GetLayoutGroup()
    {
        return GroupLayoutGroup;
    }

    public override TopBar.TopBarGroups GetGroup()
    {
        return TopBar.TopBarGroups.StudentDocumentationTool;
    }

    public override bool RequiresWebBackground()
    {
        // While selected, TopBar shows the web frame for this group.
        return Selected;
    }

    private void SetButtonImage(bool selected)
    {
        if (selected)
        {
            SDTImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarNoteActive");
        }
        else
        {
            SDTImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarNote");
        }
    }
}
