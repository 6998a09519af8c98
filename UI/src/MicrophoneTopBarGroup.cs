using Managers;
using Messaging;
using static Messaging.NotificationCenter;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Enumerated class that manages the Audio (i.e. sound recording) group of buttons and their functions
/// </summary>
public class MicrophoneTopBarGroup : ITopBarGroup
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
    /// Main button image for the capture tool.
    /// </summary>
    public Image MicrophoneImage;

    /// <summary>
    /// Dividers around the main capture tool button
    /// </summary>
    public TopBar.ButtonImageDiveders MicrophoneDividerImages;

    /// <summary>
    /// Main layout group for the Capture tool
    /// </summary>
    public LayoutElement MicrophoneLayoutGroup;

    /// <summary>
    /// The button background behind the capture tool
    /// </summary>
    public Image MicrophoneGroupBackgroundImage;

    /// <summary>
    /// The audio dialog that is activated if the recording group is activated
    /// </summary>
    public GameObject AudioDialogContainer;

    /// <summary>
    /// Whether or not the group is selected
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
            // Only the active icon is set here; the normal icon is restored by
            // OnDialogChangedState when the sound recording dialog closes.
            if (value)
            {
                MicrophoneImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarMicrophoneActive");
                // Further events are blocked for one second after selection.
                NextAllowedEventTime = Time.realtimeSinceStartup + 1.0f;
            }
            // Unlike the other groups, this one has no change check and no animation, so every
            // assignment is applied.
            selected = value;
        }
    }

    /// <summary>
    /// The next allowed time that events (buttons/backgrounds) can trigger again - used to 
    /// </summary>
    public override float NextAllowedEventTime { get; set; }

    /// <summary>
    /// The user has clicked on the microphone/sound recording tool button group
    /// </summary>
    public override void OnClick()
    {
        if (!Selected)
        {
            topBar.QueueActiveGroupSelection(TopBar.TopBarGroups.Microphone);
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
        MicrophoneImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarMicrophone");
        NotificationCenter.Instance.DialogChangedState += OnDialogChangedState;
    }

    /// <summary>
    /// Dialog closes of other types are ignored; closing the sound recording dialog clears the top
    /// bar selection.
    /// </summary>
    private void OnDialogChangedState(object sender, Messaging.NotificationCenter.DialogEventArgs args)
    {
        //if the audio dialog closed, make sure the main button no longer shows as selected
        if (!args.Showing)
        {
            if (args.DialogType == DialogType.SoundRecording)
            {
                topBar.QueueActiveGroupSelection(TopBar.TopBarGroups.None);
                MicrophoneImage.sprite = ApplicationSpriteManager.Instance.Load("TopBarMicrophone");
            }
        }
    }

    /// <summary>
    /// Returns the layout group for this group
    /// </summary>
    public override LayoutElement GetLayoutGroup()
    {
        return MicrophoneLayoutGroup;
    }

    /// <summary>
    /// Returns the group name for this group
    /// </summary>
    public override TopBar.TopBarGroups GetGroup()
    {
        return TopBar.TopBarGroups.Microphone;
    }

    /// <summary>
    /// Returns whether or not this selection requires a background
    /// </summary>
    public override bool RequiresWebBackground()
    {
        return false;
    }
}
