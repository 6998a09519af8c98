using Managers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Enumerated class that manages the Library group of buttons and their functions
/// </summary>
public class LibraryTopBarGroup : ITopBarGroup
{
    /// <summary>
    /// Reference to the top bar monobehavior on the overall canvas
    /// </summary>
    private TopBar topBar;

    /// <summary>
    /// The topbar configured group state to the right of this group
    /// </summary>
    public ITopBarGroup GroupToRight;

    /// <summary>
    /// Main button for the content library.
    /// </summary>
    public Image ContentLibraryButtonImage;

    /// <summary>
    /// Dividers around the main content library
    /// </summary>
    public TopBar.ButtonImageDiveders ContentLibraryDividerImages;

    /// <summary>
    /// Main layout group for the Content Library tool
    /// </summary>
    public LayoutElement ContentLibraryLayoutGroup;

    /// <summary>
    /// The button background behind the content library tool
    /// </summary>
    public Image ContentLibraryGroupBackgroundImage;

    /// <summary>
    /// Sub button2 image for the content library sub button
    /// </summary>
    public Image ContentLibrarySubButtonImage;

    /// <summary>
    /// Layout for the content library sub button
    /// </summary>
    public LayoutElement ContentLibrarySubButtonLayout;

    /// <summary>
    /// Parent of the sub content library
    /// </summary>
    public GameObject ContentLibrarySubButtonGroup;

    /// <summary>
    /// The parent horizonal layout that places the content library buttons in a row
    /// </summary>
    public HorizontalLayoutGroup ContentLibraryGroupHorizontalLayout;

    /// <summary>
    /// Whether or not the group is selected
    /// </summary>
    private bool contentLibraryGroupSelected;

    /// <summary>
    /// Returns the group for this script
    /// </summary>
    public override bool Selected
    {
        get
        {
            return contentLibraryGroupSelected;
        }
        set
        {
            if (value != contentLibraryGroupSelected)
            {
                contentLibraryGroupSelected = value;

                if (contentLibraryGroupSelected)
                {
                    // Opening loads the URL stored for the ContentLibrary tab; the sub button
                    // loads the configured URL separately.
                    topBar.WebViewManager.LoadURLViaInternalNavigation(topBar.TabActiveURLs[TopBar.TopBarGroups.ContentLibrary]);
                    ContentLibraryGroupBackgroundImage.enabled = contentLibraryGroupSelected;
                    ContentLibrarySubButtonGroup.SetActive(contentLibraryGroupSelected);
                    ContentLibraryDividerImages.SetVisible(false, false);
                    NextAllowedEventTime = Time.realtimeSinceStartup + 1.0f;
                }

                //Animate the two images - will finish during the animation complete function
                float progress = 0.0f;
                // The group widens from 60 to 120 to make room for a single 34-wide sub button.
                float targetWidth = contentLibraryGroupSelected ? 120 : 60;
                float initialWidth = contentLibraryGroupSelected ? 60 : 120;
                float initialButtonWidth = contentLibraryGroupSelected ? 0 : 34;
                float targetButtonWidth = contentLibraryGroupSelected ? 34 : 0;
                // Left padding moves between -3 and 2 and is truncated to an int as progress
                // changes.
                int initialLeftPadding = contentLibraryGroupSelected ? -3 : 2;
                int targetLeftPadding = contentLibraryGroupSelected ? 2 : -3;
                topBar.Animations[TopBar.TopBarGroups.ContentLibrary] = nothing =>
                {
                    if (progress < 1.0f)
                    {
                        progress = Mathf.Clamp01(progress + (Time.deltaTime * 3.0f));
                        ContentLibraryLayoutGroup.preferredWidth = Mathf.Lerp(initialWidth, targetWidth, progress);
                        ContentLibraryLayoutGroup.preferredHeight = ContentLibraryLayoutGroup.preferredWidth;

                        ContentLibrarySubButtonLayout.preferredWidth = Mathf.Lerp(initialButtonWidth, targetButtonWidth, progress);
                        ContentLibrarySubButtonLayout.preferredHeight = ContentLibrarySubButtonLayout.preferredWidth;

                        byte alpha = (byte)(255 * (contentLibraryGroupSelected ? progress : 1.0f - progress));
                        ContentLibraryGroupBackgroundImage.color = new Color32(255, 255, 255, alpha);
                        ContentLibrarySubButtonImage.color = new Color32(255, 255, 255, alpha);
                        ContentLibraryGroupHorizontalLayout.padding.left = (int)Mathf.Lerp(initialLeftPadding, targetLeftPadding, progress);
                        return true;
                    }
                    return false;
                };
                topBar.AnimationCompletions[TopBar.TopBarGroups.ContentLibrary] = nothing =>
                {
                    if (!contentLibraryGroupSelected)
                    {
                        ContentLibraryGroupBackgroundImage.enabled = false;
                        ContentLibrarySubButtonGroup.SetActive(false);
                        // The left divider is always shown because no group sits to the left of
                        // this one; the right divider appears only when the right neighbour is not
                        // selected.
                        ContentLibraryDividerImages.SetVisible(true, !GroupToRight.Selected);
                    }
                    return true;
                };
            }
            // Both the main and sub button icons are refreshed on every assignment.
            SetButtonImage(value);
        }
    }

    /// <summary>
    /// The next allowed time that events (buttons/backgrounds) can trigger again - used to 
    /// </summary>
    public override float NextAllowedEventTime { get; set; }

    /// <summary>
    /// Opens the more recent model library page
    /// </summary>
    public void OnSubContentLibrary()
    {
        // This loads the configured content library URL, not the URL stored for the tab.
        topBar.WebViewManager.LoadURLViaInternalNavigation(WebViewConfigurationController.CurrentConfiguration.ContentLibraryURL);
    }

    /// <summary>
    /// The user has clicked on the content library tool button group
    /// </summary>
    public override void OnClick()
    {
        if (!Selected)
        {
            topBar.QueueActiveGroupSelection(TopBar.TopBarGroups.ContentLibrary);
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
        ContentLibraryGroupBackgroundImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarBG_PointFiltering");
        // The sub button icon is set here and also by SetButtonImage, which overwrites it whenever
        // the selection changes.
        ContentLibrarySubButtonImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarBookNormal");
    }

    /// <summary>
    /// Returns the layout group for this group
    /// </summary>
    public override LayoutElement GetLayoutGroup()
    {
        return ContentLibraryLayoutGroup;
    }

    /// <summary>
    /// Returns the group name for this group
    /// </summary>
    public override TopBar.TopBarGroups GetGroup()
    {
        return TopBar.TopBarGroups.ContentLibrary;
    }

    /// <summary>
    /// Returns whether or not this selection requires a background
    /// </summary>
    public override bool RequiresWebBackground()
    {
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
            ContentLibraryButtonImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarBooksActive");
            ContentLibrarySubButtonImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarBookActive");
        }
        else
        {
            ContentLibraryButtonImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarBooks");
            ContentLibrarySubButtonImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarBookNormal");
        }
    }
}
