using Managers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Enumerated class that manages the Model Library group of buttons and their functions
/// </summary>
public class ModelsTopBarGroup : ITopBarGroup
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
    /// Main button for the Model library.
    /// </summary>
    public Image ContentModelsImage;

    /// <summary>
    /// Dividers around the main Model library
    /// </summary>
    public TopBar.ButtonImageDiveders ContentModelsDividerImages;

    /// <summary>
    /// Main layout group for the Model Library tool
    /// </summary>
    public LayoutElement ContentModelsLayoutGroup;

    /// <summary>
    /// The button background behind the Model library tool
    /// </summary>
    public Image ContentModelsGroupBackgroundImage;

    /// <summary>
    /// Sub button 1 image for the more recent model library sub button
    /// </summary>
    public Image ContentModelsSubButton1Image;

    /// <summary>
    /// Sub button2 image for the content library sub button
    /// </summary>
    public Image ContentModelsSubButton2Image;

    /// <summary>
    /// Parent of the sub Models buttons
    /// </summary>
    public GameObject ContentModelsSubButtonGroup;

    /// <summary>
    /// Layout for the model libray sub button 1
    /// </summary>
    public LayoutElement ContentModelsSubButton1Layout;

    /// <summary>
    /// Layout for the model libray sub button 2
    /// </summary>
    public LayoutElement ContentModelsSubButton2Layout;

    /// <summary>
    /// The parent horizonal layout that places the Model library buttons in a row
    /// </summary>
    public HorizontalLayoutGroup ContentModelsGroupHorizontalLayout;

    /// <summary>
    /// Whether or not the group is selected
    /// </summary>
    private bool contentModelsGroupSelected;

    /// <summary>
    /// Returns the group for this script
    /// </summary>
    public override bool Selected
    {
        get
        {
            return contentModelsGroupSelected;
        }
        set
        {
            if (value != contentModelsGroupSelected)
            {
                contentModelsGroupSelected = value;

                if (contentModelsGroupSelected)
                {
                    // Opening loads the URL stored for the ContentModels tab; the sub buttons load
                    // the configured URLs.
                    topBar.WebViewManager.LoadURLViaInternalNavigation(topBar.TabActiveURLs[TopBar.TopBarGroups.ContentModels]);
                    ContentModelsGroupBackgroundImage.enabled = contentModelsGroupSelected;
                    ContentModelsSubButtonGroup.SetActive(contentModelsGroupSelected);
                    ContentModelsDividerImages.SetVisible(false, false);
                    NextAllowedEventTime = Time.realtimeSinceStartup + 1.0f;
                }

                //Animate the two images - will finish during the animation complete function
                float progress = 0.0f;
                // The group widens from 60 to 162 to make room for two sub buttons, each 34 wide.
                float targetWidth = contentModelsGroupSelected ? 162 : 60;
                float initialWidth = contentModelsGroupSelected ? 60 : 162;
                float initialButtonWidth = contentModelsGroupSelected ? 0 : 34;
                float targetButtonWidth = contentModelsGroupSelected ? 34 : 0;
                // Left padding moves between -3 and 2 and is truncated to an int.
                int initialLeftPadding = contentModelsGroupSelected ? -3 : 2;
                int targetLeftPadding = contentModelsGroupSelected ? 2 : -3;
                topBar.Animations[TopBar.TopBarGroups.ContentModels] = nothing =>
                {
                    if (progress < 1.0f)
                    {
                        progress = Mathf.Clamp01(progress + (Time.deltaTime * 3.0f));
                        ContentModelsLayoutGroup.preferredWidth = Mathf.Lerp(initialWidth, targetWidth, progress);
                        ContentModelsLayoutGroup.preferredHeight = ContentModelsLayoutGroup.preferredWidth;

                        // Both sub buttons are resized with the same values so they grow together.
                        ContentModelsSubButton1Layout.preferredWidth = Mathf.Lerp(initialButtonWidth, targetButtonWidth, progress);
                        ContentModelsSubButton1Layout.preferredHeight = ContentModelsSubButton1Layout.preferredWidth;
                        ContentModelsSubButton2Layout.preferredWidth = Mathf.Lerp(initialButtonWidth, targetButtonWidth, progress);
                        ContentModelsSubButton2Layout.preferredHeight = ContentModelsSubButton2Layout.preferredWidth;

                        byte alpha = (byte)(255 * (contentModelsGroupSelected ? progress : 1.0f - progress));
                        ContentModelsGroupBackgroundImage.color = new Color32(255, 255, 255, alpha);
                        ContentModelsSubButton1Image.color = new Color32(255, 255, 255, alpha);
                        ContentModelsSubButton2Image.color = new Color32(255, 255, 255, alpha);
                        ContentModelsGroupHorizontalLayout.padding.left = (int)Mathf.Lerp(initialLeftPadding, targetLeftPadding, progress);
                        return true;
                    }
                    return false;
                };
                topBar.AnimationCompletions[TopBar.TopBarGroups.ContentModels] = nothing =>
                {
                    if (!contentModelsGroupSelected)
                    {
                        ContentModelsGroupBackgroundImage.enabled = contentModelsGroupSelected;
                        ContentModelsSubButtonGroup.SetActive(contentModelsGroupSelected);
                        // A divider is shown only on a side whose neighbour is not selected.
                        ContentModelsDividerImages.SetVisible(!GroupToLeft.Selected, !GroupToRight.Selected);
                    }
                    return true;
                };

                // This call sits inside the change check, so the icon is refreshed only when the
                // selection actually changes.
                SetButtonImage(value);
            }
        }
    }

    /// <summary>
    /// The next allowed time that events (buttons/backgrounds) can trigger again - used to 
    /// </summary>
    public override float NextAllowedEventTime { get; set; }

    /// <summary>
    /// The user has clicked on the Model library tool button group
    /// </summary>
    public override void OnClick()
    {
        if (!Selected)
        {
            topBar.QueueActiveGroupSelection(TopBar.TopBarGroups.ContentModels);
        }
        else
        {
            topBar.QueueActiveGroupSelection(TopBar.TopBarGroups.None);
        }
    }

    /// <summary>
    /// Opens the model library inspiration library (recent) page
    /// </summary>
    public void OnModelLibraryInspiration()
    {
        topBar.WebViewManager.LoadURLViaInternalNavigation(WebViewConfigurationController.CurrentConfiguration.ModelLibraryInspirationURL);
		// Sub button 1 shows as active and button 2 as normal, so the highlight follows the page
		// that was last opened.
		ContentModelsSubButton1Image.sprite = ApplicationSpriteManager.Instance.Load("TopBarBlockActive");
		ContentModelsSubButton2Image.sprite = ApplicationSpriteManager.Instance.Load("TopBarPlayNormal");
	}

	/// <summary>
	/// Opens the model library programming library page
	/// </summary>
	public void OnModelLibraryProgramming()
    {
        // This is the reverse of the inspiration case: button 2 becomes active and button 1
        // normal.
        topBar.WebViewManager.LoadURLViaInternalNavigation(WebViewConfigurationController.CurrentConfiguration.ModelLibraryProgrammingURL);
        ContentModelsSubButton1Image.sprite = ApplicationSpriteManager.Instance.Load("TopBarBlockNormal");
		ContentModelsSubButton2Image.sprite = ApplicationSpriteManager.Instance.Load("TopBarPlayActive");
	}

    /// <summary>
    /// Sets the topbar group for script access
    /// </summary>
    public override void Initialize(TopBar topBarParent)
    {
        topBar = topBarParent;
        SetButtonImage(false);
        // Initially sub button 1 shows as active, the same state as after opening the inspiration
        // page.
        ContentModelsSubButton1Image.sprite = ApplicationSpriteManager.Instance.Load("TopBarBlockActive");
        ContentModelsSubButton2Image.sprite = ApplicationSpriteManager.Instance.Load("TopBarPlayNormal");
    }

    /// <summary>
    /// Returns the layout group for this group
    /// </summary>
    public override LayoutElement GetLayoutGroup()
    {
        return ContentModelsLayoutGroup;
    }

    /// <summary>
    /// Returns the group name for this group
    /// </summary>
    public override TopBar.TopBarGroups GetGroup()
    {
        return TopBar.TopBarGroups.ContentModels;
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
            ContentModelsImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarSettingsActive");
        }
        else
        {
            ContentModelsImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarSettings");
        }
    }
}
