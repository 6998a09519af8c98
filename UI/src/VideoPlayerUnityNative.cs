/*
 * Plays video from a URL into a RenderTexture using Unity's VideoPlayer, for any extension except
 * .avi. PlayVideoAtPath adds fresh VideoPlayer and AudioSource components, picks a RawImage to
 * show the texture and starts asynchronous preparation. OnPrepareCompleted starts playback and
 * publishes the player and its frame count to VideoPlayerController.Instance. CleanupAfterPlayback
 * destroys the components and the texture and resets that shared state.
 */
using System;
using Managers;
using UI;
using Utils;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class VideoPlayerUnityNative : MonoBehaviour, IVideoPlayer
{
	public RawImage RawImage;

	private RenderTexture renderTexture;

	private VideoPlayer videoPlayer;

	private AudioSource audioSource;

	private Action onCompletionAction;
	private Action onErrorAction;

	public bool SupportsExtension(string extensionWithDot)
	{
		// The comparison is case-insensitive, so .AVI is refused too.
		return !extensionWithDot.ToLower().Equals(".avi");
	}

	public bool PlayVideoAtPath(string path, WebViewInsets insideInsets, Action onCompletion, Action OnError)
	{
		onCompletionAction = onCompletion;
		onErrorAction = OnError;

		// On an Android device the projects folder prefix is swapped for a jar URL into the assets
		// folder of the app package, under the configured FolderName.
		if (!PlatformDefines.IsEditor() && PlatformDefines.IsAndroidApp())
		{
			TopBar.Instance.WebViewManager.Hide();

			string jarPath = "jar:file://" + Application.dataPath + "!/assets/" + WebViewConfigurationController.CurrentConfiguration.FolderName + "/";

			path = path.Replace(WebViewConfigurationController.CurrentConfiguration.PrefixedAbsoluteProjectsFolder, jarPath);

			Debug.Log("PlayVideoInFullscreen - IsSplitBinary: " + AndroidPlatformHelper.IsObbBuild().ToString() + " - transformed media path: " + path);
		}

		Debug.Log("Unity Native VideoPlayer Loading: " + path);
		videoPlayer = gameObject.AddComponent<VideoPlayer>();

		audioSource = gameObject.AddComponent<AudioSource>();

		videoPlayer.playOnAwake = false;
		audioSource.playOnAwake = false;

		// The file prefix is removed wherever it occurs in the path, so the player gets the path
		// without it.
		if (!string.IsNullOrEmpty(PrefixManager.GetCurrentFilePrefix()))
		{
			videoPlayer.url = path.Replace(PrefixManager.GetCurrentFilePrefix(), "");
		}
		else
		{
			videoPlayer.url = path;
		}

		videoPlayer.source = VideoSource.Url;
		videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
		videoPlayer.controlledAudioTrackCount = 1;
		videoPlayer.EnableAudioTrack(0, true);
		videoPlayer.SetTargetAudioSource(0, audioSource);

		videoPlayer.isLooping = false;

		// Sized to the web view's current resolution insets, with a 24-bit depth buffer. The video
		// is fitted inside it without changing its aspect ratio.
		renderTexture = new RenderTexture(TopBar.Instance.WebViewManager.CurrentResolutionInsets.Width, TopBar.Instance.WebViewManager.CurrentResolutionInsets.Height, 24);
		videoPlayer.aspectRatio = VideoAspectRatio.FitInside;
		videoPlayer.renderMode = VideoRenderMode.RenderTexture;

		videoPlayer.targetTexture = renderTexture;

		// While the capture tool pane is active, the video goes to the preview dialog's RawImage
		// instead of this component's own.
		if (CaptureToolPane.Instance && CaptureToolPane.Instance.gameObject.activeSelf)
		{
			CaptureToolPreviewDialog cp = FindObjectOfType<CaptureToolPreviewDialog>();
			if (cp)
			{
				RawImage rawImage = cp.GetComponent<RawImage>();
				if (rawImage)
				{
					rawImage.texture = renderTexture;
					rawImage.enabled = true;
				}
			}
		}
		else
		{
			RawImage.texture = renderTexture;
			RawImage.enabled = true;
		}

		videoPlayer.loopPointReached += EndReached;
		videoPlayer.prepareCompleted += OnPrepareCompleted;
		videoPlayer.errorReceived += errorReceived;
		videoPlayer.Prepare();
		// Returns true as soon as preparation is requested. A load failure arrives later through
		// errorReceived, which calls the error action.
		return true;
	}

	private void OnPrepareCompleted(VideoPlayer vp)
	{
		vp.Play();
		audioSource.Play();

		VideoPlayerController.Instance.CurrentVideoPlayer = vp;
		VideoPlayerController.Instance.CurrentVideoPlayerFrameCount = vp.frameCount;
	}

	private void errorReceived(VideoPlayer source, string message)
	{
		Debug.Log("errorReceived - source: " + source.url + " - message: " + message);

		if (onErrorAction != null)
		{
			onErrorAction();
		}
	}

	/// <summary>
	/// onCompletionAction is null when VideoPlayerController starts playback, so in that case only
	/// the play/stop icons change here.
	/// </summary>
	void EndReached(VideoPlayer vp)
	{
		if (onCompletionAction != null)
		{
			onCompletionAction();
		}

		CaptureToolPreviewDialog captureToolPreviewDialog = FindObjectOfType<CaptureToolPreviewDialog>();
		if (captureToolPreviewDialog)
		{
			captureToolPreviewDialog.ChangeIconOnVideoEndReached();
		}

        VideoPlayerController videoPlayerController = FindObjectOfType<VideoPlayerController>();
        if (videoPlayerController)
        {
            videoPlayerController.ChangeIconOnVideoEndReached();
        }
    }

	/// <summary>
	/// True from the start request until CleanupAfterPlayback, even while paused or after the end
	/// is reached.
	/// </summary>
	public bool IsCurrentlyPlaying()
	{
		return videoPlayer != null;
	}

	public void CleanupAfterPlayback()
	{
		if (videoPlayer != null)
		{
			// The audio source is fetched from the player before the player itself is destroyed.
			Destroy(videoPlayer.GetTargetAudioSource(0));
			Destroy(videoPlayer);

			videoPlayer = null;

			VideoPlayerController.Instance.CurrentVideoPlayer = null;
			VideoPlayerController.Instance.CurrentVideoPlayerFrameCount = 1;
		}

		if (renderTexture)
		{
			RawImage.enabled = false;
			Destroy(renderTexture);
			renderTexture = null;
		}
	}
}
