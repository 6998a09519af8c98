using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Interface for top bar groupings.
/// </summary>
public abstract class ITopBarGroup : MonoBehaviour
{
    /// <summary>
    /// Returns the layout group that is controlling this button group
    /// </summary>
    public abstract LayoutElement GetLayoutGroup();

    /// <summary>
    /// When the app is done loading and the top bar tabs are setup, this function is called to set references to topBar parent
    /// </summary>
    /// <param name="topBarParent">The parent layout's script <see cref="TopBar"/></param>
    public abstract void Initialize(TopBar topBarParent);

    /// <summary>
    /// Get or set the class's variable for whether or not the group is selected - must call the appropriate step functions
    /// </summary>
    public abstract bool Selected { get; set; }

    /// <summary>
    /// In some cases the group is already animating or busy - this ensures we are done working to avoid crashes
    /// </summary>
    public abstract float NextAllowedEventTime { get; set; }

    /// <summary>
    /// When the primary button is clicked
    /// </summary>
    public abstract void OnClick();

    /// <summary>
    /// Returns the topbargroup this class is servicing
    /// </summary>
    public abstract TopBar.TopBarGroups GetGroup();

    /// <summary>
    /// Whether or not this group selection overlays the topbar with some kind of background and requires
    /// the web background to be visible to help the experience
    /// </summary>
    public abstract bool RequiresWebBackground();
}
