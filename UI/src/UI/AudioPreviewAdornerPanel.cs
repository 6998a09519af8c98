using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Managers;
using Model;
using Model.Project;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Views;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace UI
{
public class AudioPreviewAdornerPanel : PictureAdornerPanel
{
    /// <summary>
    /// UI element to mute all interactions until the adorner gets closed.
    /// </summary>
    public GameObject overlay;

    /// <summary>
    /// Internally used to store all already initiated userPreviews..
    /// </summary>
    private readonly List<DisplayBackgroundPictureView> userPreviews = new List<DisplayBackgroundPictureView>();

    /// <summary>
    /// Will be called before the adorner opens, Init() needs to be called once when the adorner gets instantitated.
    /// </summary>
    /// <param name="sortedSprites">Sprites will be given over by AdornerManager.cs from ApplicationSpriteManager.cs</param>
    /// <param name="destroyPlaybackButton">Life-Cycle specific stuff, results in alphabet being playable WITHOUT user input by microphone</param>
    public override void Init(List<Sprite> sortedSprites, bool destroyPlaybackButton = true)
    {
        // Passes false so the base keeps the playback buttons, which the built-in sounds here
        // need.
        base.Init(sortedSprites, false);

        foreach (var audiopreview in views)
        {
            var name = audiopreview.name;
            // Copies for the closures so each listener keeps its own view and name.
            var tempView = audiopreview;

            // The base click listeners are removed so this class's OnButtonClicked handles
            // selection instead.
            audiopreview.InteractionButton.onClick.RemoveAllListeners();
            audiopreview.InteractionButton.onClick.AddListener(() =>
            {
                OnButtonClicked(name, tempView);
            });
			audiopreview.PlaybackContentButton.onClick.AddListener(() =>
			{
				OnPlaybackButtonClicked(name, tempView);
			});
		}
    }

    /// <summary>
    /// Called both, when AdornerManager.cs opens this adorner and when the exp_project gets swapped.
    /// Will create UserSound assets for every updated keypanel.
    /// </summary>
    /// <param name="projectID"></param>
    public void AddUserSoundsToKeyPanel(Guid projectID)
    {
        // Every call adds the handlers again, so after n calls each recording end runs
        // RefreshPanel and RemoveOverlay n times.
        MicrophoneController.Instance.RecordingEnded += RefreshPanel;
        MicrophoneController.Instance.RecordingEnded += RemoveOverlay;

        //Cleanup to not double fill AddUserSoundToKeyPanel
        for (var j = 0; j < userPreviews.Count; j++)
        {
            var temp = userPreviews[j];
            views.Remove(temp);
            Destroy(temp.gameObject);
        }
        userPreviews.Clear();

        ExtDebug.Log("Setting up UserSound previews in Adorner!");

        var clipNames = PersisterUtilities.GetUserClipNamesForProjectID(projectID);
        ExtDebug.Log("Could get " + clipNames.Count + " sound clips");
        for (var i = 0; i < clipNames.Count; i++)
        {
            AddUserSoundToKeyPanel(i, MicrophoneController.Instance.Name2DigitIndex( clipNames[i]), false);
        }
        RefreshPanel();
    }

    /// <summary>
    /// Will create a UserSound asset from a prefab, spawns every time a user sound is adding different indexed.
    /// </summary>
    /// <param name="index">List Index of the sound when spawned in order.</param>
    /// <param name="nameIndex">>Indicates what alphabet letter needs to be used to name the userSound.</param>
    public void AddUserSoundToKeyPanel(int index, int nameIndex, bool newSound)
    {
        var spriteName = MicrophoneController.Instance.Digit2LetterIndex(nameIndex);

        var displayBackgroundContainer = Object.Instantiate(DisplayPicture, Content);

        var siblingIndex = GetIndexPositionForSound(spriteName);

        // Plus one keeps user sounds after the first child of Content. New sounds go at their
        // sorted letter position; loaded ones go in load order.
        displayBackgroundContainer.SetSiblingIndex((newSound ? siblingIndex : index) + 1);
        displayBackgroundContainer.localPosition = Vector3.zero;
        displayBackgroundContainer.localScale = Vector3.one;
        var displayBackground = displayBackgroundContainer.GetComponent<DisplayBackgroundPictureView>();
        displayBackground.name = spriteName;
        displayBackground.DisplayBackgroundImage.sprite = null;
        displayBackground.ImageText.text = spriteName;
        displayBackground.userSound = true;

        var button = displayBackgroundContainer.GetComponentInChildren<Button>();

        ExtDebug.Log("added " + spriteName + " to userPreviews..");
        userPreviews.Add(displayBackground);
        views.Add(displayBackground);

        var name = displayBackground.name;
        var tempView = displayBackground;

        // The view is a fresh instance, so any listeners it came with are cleared before adding
        // ours.
        displayBackground.InteractionButton.onClick.RemoveAllListeners();

        displayBackground.EditContentButton.onClick.AddListener(() =>
        {
            OnEditButtonClicked(name, tempView);
        });


        displayBackground.InteractionButton.onClick.AddListener(() =>
        {
            OnButtonClicked(name, tempView);
        });

        displayBackground.PlaybackContentButton.onClick.AddListener(() =>
        {
            OnPlaybackButtonClicked(name, tempView);
        });

        //if it is pushed like this, the user must have created a new user sound
        if (newSound)
        {
            // we also set that soundke as the current (since we have still to open the record dialog)
            OnButtonClicked(name, tempView, true);

            //we need to draw the empty waveform to mimic the flow of new userSounds
            if (MicrophoneController.Instance &&
                MicrophoneController.Instance.DrawWaveform)
            {
                MicrophoneController.Instance.DrawWaveform.ResetWaveformToTexture();
                RedrawUserPreview(displayBackground);
            }

            //open record dialog on newly created user sound
            DialogManager.Instance.DisplayAudioRecordingDialog(DialogManager.Instance.AudioDialogContainer, spriteName);
        }
    }

    int GetIndexPositionForSound(string spriteName)
    {
        var activeSpriteNameList = new List<string>();
        for (var i = 0; i < Content.childCount; i++)
        {
            var name = Content.GetChild(i).name;
            // Only children named purely with letters count; user sounds are named by letter,
            // while numerically named children are skipped.
            if (Regex.IsMatch(name, "^[a-zA-Z]+$"))
            {
                activeSpriteNameList.Add(name);
            }
        }

        // With no letter-named children the new sound goes first.
        if (activeSpriteNameList.Count == 0)
        {
            return 0;
        }

        if (!activeSpriteNameList.Contains(spriteName))
        {
            activeSpriteNameList.Add(spriteName);
        }

        // Ordinal alphabetical sort; the returned index is the new sound's place among the user
        // sounds.
        activeSpriteNameList.Sort();

        try { return activeSpriteNameList.IndexOf(spriteName);} catch{ }
        return 0;
    }


    /// <summary>
    /// Called everytime AdornerManager.cs opens this adorner.
    /// </summary>
    /// <param name="parameterView"></param>
    public override void ShowPanel(ParameterBlockView parameterView)
    {
        base.ShowPanel(parameterView);
        Reset();
        RefreshPanel();
    }

    /// <summary>
    /// Gets called whenever the adorner opens and if the AudioPreview gets changed. (e.g. sound got edited)
    /// </summary>
    public void RefreshPanel()
    {
        for (var i = 0; i < userPreviews.Count; i++)
        {
            var userPreview = userPreviews[i];
            RedrawUserPreview(userPreview);
        }

    }

    public void RemoveOverlay()
    {
        ExtDebug.Log("adorner Dectivating the adorner overlay");
        overlay.SetActive(false);
    }

    void RedrawUserPreview(DisplayBackgroundPictureView userPreview)
    {
        // With no clip, the empty sample array draws a blank waveform.
        var samples = new float[0];
        var width = 160;
        var height = 100;

        if (userPreview == null)
        {
            return; //may occur if there are no previews to redraw, which is okay
        }

        var texture = new Texture2D(width, height, TextureFormatHelper.GetTextureFormat(), false, true)
        {
            filterMode = FilterMode.Point
        };

        var clip = MicrophoneController.Instance.GetUserSoundClip(userPreview.name);
        var assignedClipStartTime = 0f;
        var assignedClipLength = 1f;

        if (clip != null && clip.audioClip != null)
        {
            // On this platform the samples come from the clip's AudioData instead of
            // AudioClip.GetData.
            if (PlatformDefines.IsChromeApp())
            {
                samples = clip.AudioData;
            }
            else
            {
                var assignedClipFrequency = clip.audioClip.frequency;
                assignedClipLength = clip.audioClip.length;

                // Sample count is frequency times length, e.g. 44100 Hz × 2 s = 88200; GetData is
                // skipped when this rounds to zero.
                samples = new float[Mathf.RoundToInt(assignedClipFrequency * assignedClipLength)];
                if (samples.Any())
                {
                    clip.audioClip.GetData(samples, 0);
                }
            }
        }

        DrawWaveform.DrawToTexture(samples, texture, assignedClipStartTime, assignedClipLength, assignedClipLength, Color.white, Consts.BlueColor, true);
        var oldSprite = userPreview.DisplayBackgroundImage.sprite;
        if (userPreview.userSound && oldSprite != null)
        {
            Destroy(oldSprite.texture);
            Destroy(oldSprite);
        }
        userPreview.DisplayBackgroundImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        // The mirror shares the same sprite as the preview.
        userPreview.Mirror.sprite = userPreview.DisplayBackgroundImage.sprite; //mirror image to make (button) fade prettyS
    }

    void StopSoundPlayback()
    {
        if (!DisplayBackgroundPictureView.PlayingSource) return;
        DisplayBackgroundPictureView.PlayingSource.Stop();
        DisplayBackgroundPictureView.PlayingSource = null;
    }

    void Reset()
    {
        foreach (var v in views)
        {
            v.PlaybackContentButtonImage.sprite = v.PlaybackButton;
        }

        StopSoundPlayback();
    }

    public override bool HidePanel()
    {
        var MicDialog = DialogManager.Instance.CurrentDialog;

        // While a recording dialog is open the panel refuses to hide and returns false, which
        // keeps it current in AdornerManager.
        if (MicDialog != null && MicDialog.GetComponentInChildren<AudioRecordingPanel>() != null)
        {
            RefreshPanel(); //hiding this adorner on record dialog creates asset blinking
            return false;
        }

        Reset();
        return base.HidePanel();
    }


    public override void OnButtonClicked(string spriteName, DisplayBackgroundPictureView displayBackgroundPictureView, bool autoScroll = false)
    {
        base.OnButtonClicked(spriteName, displayBackgroundPictureView, autoScroll);

        ExtDebug.Log(spriteName + " got clicked. Need to inform MicrophoneController");

        MicrophoneController.Instance.SelectUserSound(spriteName);
        StopSoundPlayback();

        foreach (var v in views)
        {
            // Only the selected view shows a playback button.
            v.PlaybackContentButton.gameObject.SetActive(v == displayBackgroundPictureView);
        }

        //get the current modaldialog, which is instantiated if we click the edit button
        if (DialogManager.Instance.CurrentDialog != null)
        {
            //we only want to close an open record dialog container, if we enter this adorner via user sound creation
            //if that's the case, the the parent will not be an integer
            if (!int.TryParse(spriteName, out var value))
            {
                if (DialogManager.Instance.CurrentDialog.GetComponentInChildren<AudioRecordingPanel>())
                {
                    OnEditButtonClicked(spriteName, displayBackgroundPictureView, true);
                }
            }
            else //in all other cases, we close the open modalDialog --> need to close the AddUserSound dialog without finishing some things
            {
                DialogManager.Instance.CurrentDialog.GetComponent<DialogPanel>().CloseDialog();
            }
        }
    }

    public void OnPlaybackButtonClicked(string spriteName, DisplayBackgroundPictureView displayBackgroundPictureView)
    {
        var originalSpriteName = spriteName;

        ExtDebug.Log("trying to pass: " + spriteName);

        // A single letter names a user sound; it is mapped to the clip's file name so the
        // comparison with the playing clip's name below matches.
        if (spriteName.Length == 1 && !int.TryParse(spriteName, out _))
        {
            ExtDebug.Log("Changing spritename " + spriteName);

            if (MicrophoneController.Instance.GetUserSoundClip(spriteName))
            {
                spriteName = MicrophoneController.Instance.GetUserSoundClip(spriteName).fileName;
            }

            ExtDebug.Log("result " + spriteName);
        }

        if (DisplayBackgroundPictureView.PlayingSource != null)
        {
            ExtDebug.Log("spriteName: " + spriteName + " -- PlayingSource clip name: " + DisplayBackgroundPictureView.PlayingSource.clip.name);
        }
        else
        {
            ExtDebug.Log("no current playingSource present");
        }

        // Tapping play on the sound already playing stops it and destroys its source instead of
        // restarting it.
        if (DisplayBackgroundPictureView.PlayingSource != null && DisplayBackgroundPictureView.PlayingSource.clip.name == spriteName)
        {
            DisplayBackgroundPictureView.PlayingSource.Stop();
            Destroy(DisplayBackgroundPictureView.PlayingSource.gameObject);
            DisplayBackgroundPictureView.PlayingSource = null;

            SetPlayAndRecordButtonsActive(true);
            return;
        }

        ExtDebug.Log("playing clip " + originalSpriteName + " in audioManager");

        // Playback uses the unmapped name; the mapped file name is used only to compare with the
        // playing clip.
        DisplayBackgroundPictureView.PlayingSource = AppManager.Instance.AudioManager.PlaySound(originalSpriteName);

        if (DisplayBackgroundPictureView.PlayingSource != null)
        {
            ExtDebug.Log("Clip is named: " + DisplayBackgroundPictureView.PlayingSource.clip.name);
            // The coroutine restores the play icon and re-enables the recording controls once
            // playback ends.
            StartCoroutine(MonitorPlaybackOfSource(DisplayBackgroundPictureView.PlayingSource, displayBackgroundPictureView));

            // Recording controls stay disabled while a preview plays so recording and playback don't
            // overlap.
            SetPlayAndRecordButtonsActive(false);
        }
    }

    public void OnEditButtonClicked(string spriteName, DisplayBackgroundPictureView displayBackgroundPictureView, bool overrule = false)
    {
        // if we have a current dialog open, hide it first... otherwise this will stack and produce weird layouts
        if (DialogManager.Instance.CurrentDialog == null || overrule)
        {
            if (MicrophoneController.Instance &&
                MicrophoneController.Instance.DrawWaveform)
            {
                // Draws the recorder's waveform for the range 0 to 6 before the preview is redrawn
                // and the dialog opens.
                MicrophoneController.Instance.DrawWaveform.DrawWaveformToTexture(0f, 6f);
                RedrawUserPreview(displayBackgroundPictureView);
            }

            //need to hide this avaibility highlighter if we enter the audio recording dialog from a block background soundselection.
            SelectionHighlighter.Instance.HideInstantly();

            //clipname to open the dialog is equal to the spriteName we are selecting, cause it's RAW
            DialogManager.Instance.DisplayAudioRecordingDialog(DialogManager.Instance.AudioDialogContainer, spriteName);
        }
        else
        {
            DialogManager.Instance.CurrentDialog.GetComponent<DialogPanel>().CloseDialog();
        }
    }

    IEnumerator MonitorPlaybackOfSource(AudioSource AudioSource, DisplayBackgroundPictureView view)
    {
        if (view.PlaybackContentButtonImage)
        {
            view.PlaybackContentButtonImage.sprite = view.StopButton;
        }

        // wait while playback is active
        while (AudioSource && AudioSource.isPlaying)
        {
            yield return null;
        }

        if (view.PlaybackContentButtonImage)
        {
            view.PlaybackContentButtonImage.sprite = view.PlaybackButton;
        }
        SetPlayAndRecordButtonsActive(true);
    }

    public void RemoveUserSound(string letterIndex)
    {
        ExtDebug.Log("trying to remove " + letterIndex + " from adorner");

        for (var i = 0; i < userPreviews.Count; i++)
        {
            var temp = userPreviews[i];
            ExtDebug.Log(temp.name + " compared to " + letterIndex);
            // Removes only the first preview with that name, then returns.
            if (userPreviews[i].name.Equals(letterIndex))
            {
                ExtDebug.Log("Success, deleting: " + letterIndex);
                views.Remove(temp);
                userPreviews.Remove(temp);
                Destroy(temp.gameObject);
                return;
            }
        }
    }

    public override void SelectView(DisplayBackgroundPictureView view, bool autoScroll)
    {
        base.SelectView(view, autoScroll);

        //this inform sthe MicrophoneController of the selected user sound, except if the value is an int (user sounds are string)
        if (!int.TryParse(view.name, out _))
        {
            ExtDebug.Log(view.name + " selected. Need to inform MicrophoneController");
            MicrophoneController.Instance.SelectUserSound(view.name);
        }
    }

    void SetPlayAndRecordButtonsActive(bool isActive)
    {
        // Does nothing when no recording panel exists in the scene.
        var audioRecordingPanel = FindObjectOfType<AudioRecordingPanel>();

        if (audioRecordingPanel)
        {
            Color32 fullColor = new Color32(255, 255, 255, 255);
            // Alpha 155 of 255 shows the controls faded while disabled.
            Color32 faintColor = new Color32(255, 255, 255, 155);

            audioRecordingPanel.Playback.interactable = isActive;
            audioRecordingPanel.Record.interactable = isActive;
            audioRecordingPanel.Stop.interactable = isActive;

            audioRecordingPanel.Playback.GetComponent<Image>().color =  isActive ? fullColor : faintColor;
            audioRecordingPanel.Record.GetComponent<Image>().color =  isActive ? fullColor : faintColor;
            audioRecordingPanel.Stop.GetComponent<Image>().color =  isActive ? fullColor : faintColor;
        }
    }
}
}
