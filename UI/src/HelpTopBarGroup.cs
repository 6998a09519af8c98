using Managers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Enumerated class that manages the Help group of buttons and their functions
/// </summary>
public class HelpTopBarGroup : ITopBarGroup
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
    /// Main button for the help button.
    /// </summary>
    public Image HelpImage;

    /// <summary>
    /// Dividers around the main help button
    /// </summary>
    public TopBar.ButtonImageDiveders HelpDividerImages;

    /// <summary>
    /// Main layout group for the Help tool
    /// </summary>
    public LayoutElement HelpLayoutGroup;

    /// <summary>
    /// The button background behind the help tool
    /// </summary>
    public Image HelpGroupBackgroundImage;

    /// <summary>
    /// Whether or not the group is selected
    /// </summary>
    private bool helpGroupSelected;

    /// <summary>
    /// Returns the group for this script
    /// </summary>
    public override bool Selected
    {
        get
        {
            return helpGroupSelected;
        }
        set
        {
            if (value != helpGroupSelected)
            {
                helpGroupSelected = value;

                if (helpGroupSelected)
                {
                    // Each time the group opens it loads the URL stored for the Help tab.
                    topBar.WebViewManager.LoadURLViaInternalNavigation(topBar.TabActiveURLs[TopBar.TopBarGroups.Help]);
                    HelpGroupBackgroundImage.enabled = helpGroupSelected;
                    HelpDividerImages.SetVisible(false, false);
                    // Further events are blocked for one second after opening, giving the web page
                    // time to load.
                    NextAllowedEventTime = Time.realtimeSinceStartup + 1.0f;
                }

                //Animate the two images - will finish during the animation complete function
                float progress = 0.0f;
                // The background fades over about a third of a second; only its alpha changes and
                // the layout keeps its size.
                topBar.Animations[TopBar.TopBarGroups.Help] = nothing =>
                {
                    if (progress < 1.0f)
                    {
                        progress = Mathf.Clamp01(progress + (Time.deltaTime * 3.0f));
                        byte alpha = (byte)(255 * (helpGroupSelected ? progress : 1.0f - progress));
                        HelpGroupBackgroundImage.color = new Color32(255, 255, 255, alpha);
                        return true;
                    }
                    return false;
                };
                topBar.AnimationCompletions[TopBar.TopBarGroups.Help] = nothing =>
                {
                    if (!helpGroupSelected)
                    {
                        HelpGroupBackgroundImage.enabled = helpGroupSelected;
                        // The right divider stays hidden after closing and the left one appears
                        // only when the left neighbour is not selected.
                        HelpDividerImages.SetVisible(!GroupToLeft.Selected, false);
                    }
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

    /// <summary>
    /// The user has clicked on the help tool button group
    /// </summary>
    public override void OnClick()
    {
        if (!Selected)
        {
            topBar.QueueActiveGroupSelection(TopBar.TopBarGroups.Help);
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
    }

    /// <summary>
    /// Returns the layout group for this group
    /// </summary>
    public override LayoutElement GetLayoutGroup()
    {
        return HelpLayoutGroup;
    }

    /// <summary>
    /// Returns the group name for this group
    /// </summary>
    public override TopBar.TopBarGroups GetGroup()
    {
        return TopBar.TopBarGroups.Help;
    }

    /// <summary>
    /// Returns whether or not this selection requires a background
    /// </summary>
    public override bool RequiresWebBackground()
    {
        // The web background is required only while help is open.
        return Selected;
    }

    /// <summary>
    /// Sets the button image appropriately based upon whether or not the group is selected
    /// </summary>
    /// <param name="selected">whether or not the group is selected</param>
    private void SetButtonImage(bool selected)
    {
        if (selected)
        {
            HelpImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarHelpActive");
        }
        else
        {
            HelpImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarHelp");
        }
    }
}
