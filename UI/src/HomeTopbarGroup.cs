using Managers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Enumerated class that manages the go to home (lobby) group of buttons
/// </summary>
public class HomeTopbarGroup : ITopBarGroup
{
    /// <summary>
    /// The parent layout that has this reference
    /// </summary>
    public LayoutElement HomeLayoutElement;

    /// <summary>
    /// The only image in the topbar group
    /// </summary>
    public Image GotoLobbyImage;

    /// <summary>
    /// Reference to the top bar monobehavior on the overall canvas
    /// </summary>
    private TopBar topBar;

    /// <summary>
    /// Whether or not the topbar tool button is selected
    /// </summary>
    private bool selected;

    /// <summary>
    /// Returns the group for this script
    /// </summary>
    public override bool Selected
    {
        get
        {
            return selected;
        }
        set
        {
            // Unlike the other groups, every selection here triggers the action again, even if the
            // group is already selected.
            selected = value;
            if (selected)
            {
                //return to lobby
                AppManager.Instance.SaveProjectFileAndDataAndGotoLobby();
                // Further events are blocked for five seconds while the project saves and the app
                // returns to the lobby.
                NextAllowedEventTime = Time.realtimeSinceStartup + 5.0f;
            }
        }
    }

    /// <summary>
    /// The next allowed time that events (buttons/backgrounds) can trigger again - used to 
    /// </summary>
    public override float NextAllowedEventTime { get; set; }

    /// <summary>
    /// Returns the groupname for this topbargroup
    /// </summary>
    public override TopBar.TopBarGroups GetGroup()
    {
        return TopBar.TopBarGroups.GoToLobby;
    }

    /// <summary>
    /// Returns the layout group for this topbargroup
    /// </summary>
    public override LayoutElement GetLayoutGroup()
    {
        return HomeLayoutElement;
    }

    /// <summary>
    /// Sets the parent topbar and the sprites for this group
    /// </summary>
    public override void Initialize(TopBar topBarParent)
    {
        topBar = topBarParent;
        GotoLobbyImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarHome");
    }

    /// <summary>
    /// Called when the lobby button is clicked
    /// </summary>
    public override void OnClick()
    {
        // Clicking always queues this group, because it has no toggled-off state.
        topBar.QueueActiveGroupSelection(TopBar.TopBarGroups.GoToLobby);
    }

    /// <summary>
    /// Whether or not this selection requires a background
    /// </summary>
    public override bool RequiresWebBackground()
    {
        return false;
    }
}
