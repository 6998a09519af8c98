/*
 * Routes a video path to the first child IVideoPlayer that accepts its extension, and falls back
 * to the remaining matching players when one reports an error. PlayVideo builds the candidate
 * queue and AttemptPlaybackWithNextPlayer works through it. CleanupAllVideoPlugins tears down
 * every player and hides the slider, play/stop and close controls; DoAfterCompletion then runs the
 * stored callback. Players publish CurrentVideoPlayer and its frame count through the static
 * Instance, and FixedUpdate, PauseVideo and the parameterless PlayVideo use them to drive the
 * slider and scrubbing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Content;
using Managers;
using Messaging;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VideoPlayerController : MonoBehaviour, IPointerClickHandler
{
	public static VideoPlayerController Instance;

	[SerializeField]
	private Slider _playerSlider;

	[SerializeField]
	private Button _playStopButton;

	[SerializeField]
	private Button _closeButton;

	private const float UnityVideoPlayerTimeout = 2f;

	/// <summary>
	/// Holds the players still left to try for the current path, in child order.
	/// </summary>
	private Queue<IVideoPlayer> playersToTest = new Queue<IVideoPlayer>();

	private string currentPath = "";

	private float lastPlayTime;

	private float lastPlaybackEnd;

	private WebViewInsets currentInsets;

	private IVideoPlayer[] videoPlayers;

	private Action AfterCompletionOrError;

	public UnityEngine.Video.VideoPlayer CurrentVideoPlayer { get; set; }

	/// <summary>
	/// Divisor for the slider fraction. Cleanup resets it to 1 rather than 0, so the divisor is not
	/// zero while no video is loaded.
	/// </summary>
	public float CurrentVideoPlayerFrameCount { get; set; }

	/// <summary>
	/// True from PauseVideo until DelayPlayAction finishes. While it is set, FixedUpdate leaves the
	/// slider alone so the user's drag position is not overwritten.
	/// </summary>
	private bool _isDraggingFlag = false;

	/// <summary>
	/// Set by the top bar selection and read only when a playback starts, so a change applies from
	/// the next video.
	/// </summary>
	private bool _canShowPlaybackControl = false;
	private Image _playStopButtonImage;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		videoPlayers = base.gameObject.GetComponentsInChildren<IVideoPlayer>();
		NotificationCenter.Instance.DialogChangedState += OnDialogChangedState;
		TopBar.Instance.OnTopBarSelectionChange += OnTopBarSelectionChange;

		// Clearing first leaves PlayPauseVideo as the only runtime listener on the button.
		_playStopButton.onClick.RemoveAllListeners();
		_playStopButton.onClick.AddListener(PlayPauseVideo);
		_playStopButtonImage = _playStopButton.GetComponent<Image>();
	}

	private void OnDialogChangedState(object sender, NotificationCenter.DialogEventArgs e)
	{
		if (!e.Showing && e.DialogType.Equals(DialogType.CapturePreview))
		{
			CleanupAllVideoPlugins();
		}
	}

	/// <summary>
	/// A rejected call still resets the slider, sets the Stop sprite and replaces the stored
	/// callback, because those steps come before the guard.
	/// </summary>
	public void PlayVideo(string path, WebViewInsets insets, Action afterCompletionOrError = null)
	{
		if (_playerSlider)
		{
			_playerSlider.value = 0;
		}

		if (_playStopButtonImage)
		{
			_playStopButtonImage.sprite = ApplicationSpriteManager.Instance.Load("Stop");
		}

		Debug.Log("PlayVideo:" + path);
		AfterCompletionOrError = afterCompletionOrError;
		float elapsedTime = Time.realtimeSinceStartup - lastPlayTime;
		// Calls less than UnityVideoPlayerTimeout seconds apart are ignored. With lastPlayTime at
		// 10.0, a call at 11.5 (elapsed 1.5) is rejected and one at 12.1 is accepted, unless a
		// player still reports playing.
		if (elapsedTime < UnityVideoPlayerTimeout || IsPlayingVideo())
		{
			Debug.Log("VideoController not ready to play video, elapsed: " + elapsedTime);
			return;
		}

		lastPlayTime = Time.realtimeSinceStartup;
		// The queue is rebuilt on every accepted call. If no player accepts the extension, nothing
		// plays and the completion callback runs.
		playersToTest.Clear();
		foreach (IVideoPlayer player in videoPlayers)
		{
			if (player.SupportsExtension(Path.GetExtension(path)))
			{
				playersToTest.Enqueue(player);
			}
		}

		currentPath = path;
		currentInsets = insets;

		AttemptPlaybackWithNextPlayer();
	}

	private void AttemptPlaybackWithNextPlayer()
	{
		while (playersToTest.Count > 0)
		{
			IVideoPlayer player = playersToTest.Dequeue();

			// Completion is passed as null, so only errors come back here. OnVideoPlaybackFailed
			// re-enters this loop with whatever is left in the queue.
			bool startedPlayback = player.PlayVideoAtPath(currentPath, currentInsets, null, OnVideoPlaybackFailed);

			if (startedPlayback)
			{
				_playerSlider.gameObject.SetActive(_canShowPlaybackControl);
				_playStopButton.gameObject.SetActive(_canShowPlaybackControl);
				_closeButton.gameObject.SetActive(_canShowPlaybackControl);
				return;
			}
		}

		DoAfterCompletion();
	}

	public void OnVideoPlaybackFailed()
	{
		// Cleanup runs first so the failed player's components and texture are released before the
		// next player adds its own. With no player left that plays it, AttemptPlaybackWithNextPlayer
		// tells the caller as after completion.
		CleanupAllVideoPlugins();
		AttemptPlaybackWithNextPlayer();
	}

	public void OnVideoPlaybackComplete()
	{
		CleanupAllVideoPlugins();
		DoAfterCompletion();
	}

	public void OnCancelAllVideoPlayback()
	{
		CleanupAllVideoPlugins();
	}

	private void CleanupAllVideoPlugins()
	{
		foreach (IVideoPlayer player in videoPlayers)
		{
			player.CleanupAfterPlayback();
		}
		lastPlaybackEnd = Time.realtimeSinceStartup;
		Debug.Log("CleanupAllVideoPlugins, lastPlaybackEnd:" + lastPlaybackEnd);

		_playerSlider.gameObject.SetActive(false);
		_playStopButton.gameObject.SetActive(false);
		_closeButton.gameObject.SetActive(false);

		CurrentVideoPlayerFrameCount = 1f;
	}

	/// <summary>
	/// The caller's callback runs only in Programming mode; in other modes it is not called.
	/// </summary>
	private void DoAfterCompletion()
	{
		if (AppManager.Instance.ApplicationMode == ApplicationMode.Programming && AfterCompletionOrError != null)
		{
			AfterCompletionOrError();
		}
	}

	/// <summary>
	/// True while any player says it is playing. For the native player that lasts from the start
	/// request until cleanup, even while paused or after the end.
	/// </summary>
	public bool IsPlayingVideo()
	{
		foreach (IVideoPlayer player in videoPlayers)
		{
			if (player.IsCurrentlyPlaying())
			{
				return true;
			}
		}

		return lastPlaybackEnd > Time.realtimeSinceStartup;
	}

	public void CloseStopPlayback()
	{
		CleanupAllVideoPlugins();
		DoAfterCompletion();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
	}

	private void PlayPauseVideo()
	{
		if (CurrentVideoPlayer)
		{
			if (CurrentVideoPlayer.isPlaying)
			{
				CurrentVideoPlayer.Pause();
			}
			else
			{
				CurrentVideoPlayer.Play();
			}
		}
	}

	void FixedUpdate()
	{
		if (CurrentVideoPlayer && !_isDraggingFlag)
		{
			// frame is a long and the count a float, so this is float division: frame 150 of 600
			// gives 0.25.
			float playedFraction = CurrentVideoPlayer.frame / CurrentVideoPlayerFrameCount;
			_playerSlider.value = playedFraction;
		}

		if (CurrentVideoPlayer && _playStopButtonImage)
		{
			_playStopButtonImage.sprite = ApplicationSpriteManager.Instance.Load(CurrentVideoPlayer.isPlaying ? "Stop" : "Playback");
		}
    }

    /// <summary>
    /// Begins a scrub. Cancelling a pending DelayPlayAction keeps an earlier release from resuming
    /// playback in the middle of this drag.
    /// </summary>
    public void PauseVideo()
	{
		_isDraggingFlag = true;
		CurrentVideoPlayer?.Pause();
		StopAllCoroutines();
	}

	public void PlayVideo()
	{
		if (CurrentVideoPlayer)
		{
			// Seeks to the slider position: 600 frames at value 0.5 gives frame 300, and the cast
			// truncates any fraction.
			float frame = CurrentVideoPlayerFrameCount * _playerSlider.value;
			CurrentVideoPlayer.frame = (long)frame;
			StopAllCoroutines();
			StartCoroutine(DelayPlayAction());
		}
	}

	/// <summary>
	/// Spreads the resume over frames. One frame after the seek the slider is synced to the frame
	/// actually reached, the next frame playback resumes, and one frame later FixedUpdate takes
	/// over the slider again.
	/// </summary>
	private System.Collections.IEnumerator DelayPlayAction()
	{
		yield return null;
		float playedFraction = CurrentVideoPlayer.frame / CurrentVideoPlayerFrameCount;
		_playerSlider.value = playedFraction;
		yield return null;
		CurrentVideoPlayer?.Play();
		yield return null;
		_isDraggingFlag = false;
	}

	public void ChangeIconOnVideoEndReached()
	{
		if (_playStopButtonImage)
		{
			_playStopButtonImage.sprite = ApplicationSpriteManager.Instance.Load("Playback");
		}
	}

	private void OnTopBarSelectionChange(TopBar.TopBarGroups selectedgroup)
	{
		// Only these three groups allow the playback controls to be shown.
		if (selectedgroup == TopBar.TopBarGroups.ContentLibrary || selectedgroup == TopBar.TopBarGroups.ContentModels || selectedgroup == TopBar.TopBarGroups.StudentDocumentationTool)
		{
			_canShowPlaybackControl = true;
		}
		else
		{
			_canShowPlaybackControl = false;
		}
	}

	void OnDestroy()
	{
		if (TopBar.Instance)
		{
			TopBar.Instance.OnTopBarSelectionChange -= OnTopBarSelectionChange;
		}
	}
}
