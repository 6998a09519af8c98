/*
 * Drives an in-app capture panel that takes photos, records video or snapshots the programming
 * canvas, and also forwards media picked by the user to an embedded web view. Mode changes all go
 * through ChangeCaptureMode, which starts or stops the capture manager's camera session only when
 * moving between camera-using and non-camera modes. The capture manager reports back through the
 * public On* callbacks (image recorded, video start and end, preview started, errors), which
 * update the shared flags and paths. Capture, preview and flip share one three-second debounce
 * timer, and coroutines handle the fly-to-thumbnail animation, the recording timer and restoring
 * the live camera after dialogs. Initialize must run before Show or Capture because it creates the
 * capture manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LEGO.Tracking.Interfaces;
using Managers;
using Messaging;
using Model.Project;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace UI
{
public class CaptureToolPane : MonoBehaviour
{
	public enum CaptureMode
	{
		None,
		Camera,
		Video,
		Canvas
	}

	public delegate void OnCaptureModeChangedDelegate();

	/// <summary>
	/// Set by OnPreviewStarted; AnimatePictureCapture clears it and, on Android, waits for it
	/// before ending the capture animation.
	/// </summary>
	private bool previewStarted;

	/// <summary>
	/// Seconds that must pass after one capture, preview or flip before another is accepted.
	/// </summary>
	private const int DefaultCaptureMediaTimeout = 3;

	private string currentPreviewPath = "";

	private string currentMoviePath = "";

	public OnCaptureModeChangedDelegate OnCaptureModeChanged;

	/// <summary>
	/// Mode to return to after a temporary switch to None; it starts as Camera and is updated only
	/// by ChangeCaptureMode.
	/// </summary>
	private CaptureMode lastCaptureMode = CaptureMode.Camera;

	private CaptureMode currentCaptureMode = CaptureMode.None;

	private static CaptureToolPane instance;

	private bool recordingVideo;

	private bool animatingCapture;

	private bool capturingImage;

	/// <summary>
	/// Web-side element ID echoed back with every picker result so the page can route the
	/// selection.
	/// </summary>
	private string pickerElementID = "";

	public Text VideoRecordingText;

	public Image BackgroundCapturePane;

	public Image ButtonCaptureImage;

	public Image ButtonCameraFlipImage;

	public Button ButtonCameraFlip;

	public Button ButtonCapture;

	public RawImage LastPreviewRawTexture;

	public Image LastPreviewFrameBackground;

	public RawImage LivePreviewRawImage;

	public RectTransform PreviewAreaRectTransform;

	public Image LivePreviewAreaBackgroundImage;

	private Button _lastPreviewButton;

	private Coroutine _delayCallOnLastPreviewButton;

	/// <summary>
	/// Realtime timestamp of the last accepted debounced action; zero at startup lets the first
	/// action through once the app has run more than three seconds.
	/// </summary>
	private float mediaCaptureTimer;

	private DateTime lastActionExecutionTime;

	/// <summary>
	/// Pending mode switch queued by the OnCaptureTool* handlers and run from Update.
	/// </summary>
	private Action switchCaptureToolModeAction;

	private static Dictionary<string, string> imageMimeTypes;

	public CaptureMode CurrentCaptureMode => currentCaptureMode;

	public static CaptureToolPane Instance => instance;

	/// <summary>
	/// True while a video records, a capture animation runs or an image capture is in flight; the
	/// debounced entry points refuse to act while it holds.
	/// </summary>
	public bool CurrentlyCapturing => recordingVideo || AnimatingCapture || CapturingImage;

	public bool AnimatingCapture
	{
		get
		{
			return animatingCapture;
		}
		set
		{
			// The notification is raised before the field changes, and on every assignment, even
			// when the value is unchanged.
			NotificationCenter.Instance.OnCaptureChangeState(new NotificationCenter.CaptureEventArgs(value));
			animatingCapture = value;
		}
	}

	public bool CapturingImage
	{
		get
		{
			return capturingImage;
		}
		set
		{
			NotificationCenter.Instance.OnCaptureChangeState(new NotificationCenter.CaptureEventArgs(value));
			capturingImage = value;
		}
	}

	public ICaptureManager CurrentCaptureManager { get; private set; }

	public Button LastPreviewButton
	{
		get
		{
			// Fetched lazily from the last-preview image and cached; a value assigned through the
			// setter replaces it.
			return _lastPreviewButton ?? (_lastPreviewButton = LastPreviewRawTexture.GetComponent<Button>());
		}
		set
		{
			_lastPreviewButton = value;
		}
	}

	private void Start()
	{
		// Subscribed in Start and removed in OnDestroy.
		AppManager.Instance.OnApplicationModeChanged += ApplicationModeChangedStopCapturing;
	}

	private void Awake()
	{
		// The static Instance points at whichever pane woke most recently.
		instance = this;
	}

	public void Initialize()
	{
		ScreenResolutionManager.Instance.OnScreenResolutionChanged += OnScreenResolutionChanged;
		// Creates the manager that every later capture, session and picker call goes through.
		CurrentCaptureManager = CaptureManagerFactory.CreateCaptureManager();
		Reset();
		Show(show: false);
	}

	private void OnDestroy()
	{
		// Switching to None stops a running camera session before the object goes away.
		ChangeCaptureMode(CaptureMode.None);
		if (_delayCallOnLastPreviewButton != null)
		{
			StopCoroutine(_delayCallOnLastPreviewButton);
		}
		AppManager.Instance.OnApplicationModeChanged -= ApplicationModeChangedStopCapturing;
	}

	private void ApplicationModeChangedStopCapturing(ApplicationMode mode)
	{
		// Leaving for the lobby hides the pane and drops the thumbnail so it isn't shown on
		// return.
		if (ApplicationMode.Lobby == mode)
		{
			Debug.Log("Switching to Lobby - CurrentCaptureMode: " + CurrentCaptureMode);
			Show(show: false);
			RemoveCaptureImagePreview();
		}
	}

	public bool CheckCameraPermissions()
	{
		// Returns true unconditionally, so every branch gated on permissions proceeds.
		return true;
	}

	private bool CheckMicPermission()
	{
		return true;
	}

	public bool CheckVideoPermissions()
	{
		if (CheckCameraPermissions())
		{
			return CheckMicPermission();
		}
		return false;
	}

	public void CheckCurrentModePermissions()
	{
		CheckCameraPermissions();
		if (CurrentCaptureMode == CaptureMode.Video)
		{
			CheckMicPermission();
		}
	}

	/// <summary>
	/// Cycling through None and back to the remembered mode restarts the capture session once the
	/// camera becomes usable.
	/// </summary>
	public void OnCameraPermissionGranted()
	{
		if (IsModeUsingCamera(CurrentCaptureMode))
		{
			ChangeCaptureMode(CaptureMode.None);
			ChangeCaptureMode(lastCaptureMode);
		}
	}

	/// <summary>
	/// Central mode switch; it is a no-op for the current mode, so callers that need a session
	/// restart go through None first.
	/// </summary>
	private void ChangeCaptureMode(CaptureMode newMode)
	{
		if (CurrentCaptureMode == newMode)
		{
			return;
		}
		// Only non-None modes chosen in programming mode are remembered, so temporary drops to
		// None never overwrite the mode to restore.
		if (newMode != CaptureMode.None && AppManager.Instance.ApplicationMode == ApplicationMode.Programming)
		{
			lastCaptureMode = newMode;
		}
		// Canvas mode routes the programming view through its render texture, which
		// SaveImageFromCanvas later reads back.
		ProgrammingCamera.Instance.RenderProgrammingCanvasThroughRenderTexture(newMode == CaptureMode.Canvas);
		EnableDisableCameraFlipButton(newMode);
		ButtonCapture.interactable = newMode != CaptureMode.None;
		// Camera and Video share one session: switching between them keeps it running, and it only
		// starts or stops when crossing to or from None or Canvas.
		if (!IsModeUsingCamera(CurrentCaptureMode) && IsModeUsingCamera(newMode))
		{
			// The preview rectangle is pushed to the manager before the session starts so the live
			// image appears in the right place.
			CalculateLivePreviewPosition();
			CurrentCaptureManager.StartCaptureSession();
		}
		else if (IsModeUsingCamera(CurrentCaptureMode) && !IsModeUsingCamera(newMode))
		{
			CurrentCaptureManager.StopCaptureSession();
		}
		currentCaptureMode = newMode;
		if (OnCaptureModeChanged != null)
		{
			OnCaptureModeChanged();
		}
	}

	/// <summary>
	/// Camera and Video use the device camera; None and Canvas do not.
	/// </summary>
	private bool IsModeUsingCamera(CaptureMode mode)
	{
		if (mode != CaptureMode.Camera)
		{
			return mode == CaptureMode.Video;
		}
		return true;
	}

	private void EnableDisableCameraFlipButton(CaptureMode newMode)
	{
		ButtonCameraFlip.gameObject.SetActive(newMode == CaptureMode.Camera || newMode == CaptureMode.Video);
		ButtonCameraFlip.interactable = newMode == CaptureMode.Camera || newMode == CaptureMode.Video;
	}

	public void Reset()
	{
		// Clears the timer label and all capture flags; the two property setters also raise
		// capture-state notifications.
		SetVideoRecordingText(0f, 0f);
		VideoRecordingText.enabled = false;
		recordingVideo = false;
		AnimatingCapture = false;
		CapturingImage = false;
	}

	private void RemoveCaptureImagePreview()
	{
		LivePreviewAreaBackgroundImage.color = Consts.CaptureToolLivePreviewBackgroundColor;
		if (LastPreviewRawTexture.texture != null)
		{
			// The thumbnail texture is destroyed immediately here because its last reference is
			// dropped on the next line.
			UnityEngine.Object.DestroyImmediate(LastPreviewRawTexture.texture);
		}
		LastPreviewRawTexture.texture = null;
		currentPreviewPath = "";
		currentMoviePath = "";
	}

	private bool CheckIfPreviewFileExist()
	{
		// Video mode checks the movie path; every other mode checks the still-image path.
		string previewPath = ((CurrentCaptureMode == CaptureMode.Video) ? currentMoviePath : currentPreviewPath);
		Debug.LogFormat("<color=red> {0}  ;; {1} </color>", previewPath, CurrentCaptureMode);
		if (string.IsNullOrEmpty(previewPath))
		{
			return false;
		}
		return File.Exists(previewPath);
	}

	public void Show(bool show)
	{
		// Showing only happens in programming mode; a show request in any other mode falls through
		// to the hide branch.
		if (show && AppManager.Instance.ApplicationMode == ApplicationMode.Programming)
		{
			Reset();
			// Microphone listening is paused while the pane is open and resumed when it closes.
			MicrophoneController.Instance.StopListening();
			ChangeCaptureMode(lastCaptureMode);
			AnalyticsLogger.Instance.AddAdobeLoggerAction(delegate
			{
				AnalyticsLogger.Instance.AdobeLogger.tracker.Navigation.TrackState("Camera");
			});
			BackgroundCapturePane.sprite = ApplicationSpriteManager.Instance.Load("Rectangle 3");
			ButtonCaptureImage.sprite = ApplicationSpriteManager.Instance.Load("Oval");
			ButtonCameraFlipImage.sprite = ApplicationSpriteManager.Instance.Load("Flip_icon");
			LastPreviewFrameBackground.sprite = ApplicationSpriteManager.Instance.Load("capture_preview_background");
			base.gameObject.SetActive(value: true);
		}
		else
		{
			// Stopping all coroutines also halts any capture animation, recording timer and button
			// re-enable delay started by this pane.
			StopAllCoroutines();
			MicrophoneController.Instance.ResumeListening();
			ChangeCaptureMode(CaptureMode.None);
			base.gameObject.SetActive(value: false);
		}
	}

	public void Capture()
	{
		// Debounce: with a capture accepted at t=10 s, the next is accepted only after t=13 s;
		// this timestamp is shared with OnShowPreview and OnFlipCamera.
		if (!(Time.realtimeSinceStartup > mediaCaptureTimer + DefaultCaptureMediaTimeout))
		{
			return;
		}
		mediaCaptureTimer = Time.realtimeSinceStartup;
		switch (CurrentCaptureMode)
		{
		case CaptureMode.Canvas:
			if (!CurrentlyCapturing)
			{
				currentPreviewPath = "";
				currentMoviePath = "";
				// Set before the coroutine starts so CurrentlyCapturing blocks a second canvas
				// capture in the meantime.
				CapturingImage = true;
				AnalyticsLogger.Instance.AddAdobeLoggerAction(delegate
				{
					AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("camera", new Dictionary<string, object> { { "Take", "Canvas" } });
				});
				StartCoroutine(SaveImageFromCanvas());
			}
			break;
		case CaptureMode.Camera:
			if (!CurrentlyCapturing && CheckCameraPermissions())
			{
				currentPreviewPath = "";
				currentMoviePath = "";
				AnalyticsLogger.Instance.AddAdobeLoggerAction(delegate
				{
					AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("camera", new Dictionary<string, object> { { "Take", "Image" } });
				});
				// CapturingImage takes the manager's result, so a refused capture leaves the flag
				// false; otherwise it stays true until OnImageRecorded, OnImageCancelled or
				// OnCaptureSessionError clears it.
				CapturingImage = CurrentCaptureManager.CaptureImage(PersisterUtilities.GetMediaStorageLocation());
			}
			else
			{
				CapturingImage = false;
			}
			break;
		case CaptureMode.Video:
			// The same button toggles recording: a press while not capturing starts a recording,
			// and any other press in Video mode stops it.
			if (!CurrentlyCapturing && CheckVideoPermissions())
			{
				currentPreviewPath = "";
				currentMoviePath = "";
				AnalyticsLogger.Instance.AddAdobeLoggerAction(delegate
				{
					AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("camera", new Dictionary<string, object> { { "Take", "Video" } });
				});
				// recordingVideo keeps the start result; it keeps the timer coroutine looping and
				// is cleared on stop, end or cancel.
				recordingVideo = CurrentCaptureManager.StartRecording(PersisterUtilities.GetMediaStorageLocation());
			}
			else
			{
				CurrentCaptureManager.StopRecording(PersisterUtilities.GetMediaStorageLocation());
				recordingVideo = false;
			}
			break;
		case CaptureMode.None:
			break;
		}
	}

	public void OnShowPreview()
	{
		// Preview opens only when nothing is being captured, no video is playing and the shared
		// three-second debounce has elapsed.
		if (!CurrentlyCapturing && !VideoPlayerController.Instance.IsPlayingVideo() && Time.realtimeSinceStartup > mediaCaptureTimer + DefaultCaptureMediaTimeout)
		{
			mediaCaptureTimer = Time.realtimeSinceStartup;
			if (LastPreviewButton != null)
			{
				// The button is disabled for 2.9 s, just under the debounce window, and a previous
				// pending re-enable is cancelled so only one timer runs.
				LastPreviewButton.interactable = false;
				if (_delayCallOnLastPreviewButton != null)
				{
					StopCoroutine(_delayCallOnLastPreviewButton);
				}
				_delayCallOnLastPreviewButton = StartCoroutine(Delay());
			}
			if (!AnimatingCapture)
			{
				// A recorded movie takes precedence over a still image when both paths are set.
				if (currentMoviePath != "")
				{
					DialogManager.Instance.DisplayImagePreview(currentMoviePath, false);
					StartCoroutine(HandleLivePreviewDuringPreviewDialog());
				}
				else if (currentPreviewPath != "")
				{
					DialogManager.Instance.DisplayImagePreview(currentPreviewPath, false);
					StartCoroutine(HandleLivePreviewDuringPreviewDialog());
				}
			}
		}
	}

	private IEnumerator Delay()
	{
		yield return new WaitForSeconds(2.9f);
		LastPreviewButton.interactable = true;
	}

	private IEnumerator HandleLivePreviewDuringPreviewDialog()
	{
		// Waits one frame so the dialog opened by the caller is current before the loop polls it.
		yield return null;
		// Releases the camera while the dialog is open and restores the remembered mode once it
		// closes.
		ChangeCaptureMode(CaptureMode.None);
		while (DialogManager.Instance.CurrentDialog)
		{
			yield return null;
		}
		ChangeCaptureMode(lastCaptureMode);
	}

	public void OnFlipCamera()
	{
		if (!CurrentlyCapturing && Time.realtimeSinceStartup > mediaCaptureTimer + DefaultCaptureMediaTimeout)
		{
			mediaCaptureTimer = Time.realtimeSinceStartup;
			CurrentCaptureManager.ToggleFrontBackCamera();
		}
	}

	public IEnumerator CaptureCanvasLobbyImage()
	{
		ChangeCaptureMode(CaptureMode.Canvas);
		// Rendering must be finished for the frame before the render texture is read back.
		yield return new WaitForEndOfFrame();
		RenderTexture.active = ProgrammingCamera.Instance.ProgrammingRenderTexture;
		// The selection highlight is hidden for the snapshot and restored after the pixels are
		// read.
		SelectionHighlighter.Instance.HideInstantly();
		ProgrammingCamera.Instance.GetComponent<Camera>().Render();
		int width = Mathf.FloorToInt(ProgrammingCamera.Instance.ProgrammingRenderTexture.width);
		int height = Mathf.FloorToInt(ProgrammingCamera.Instance.ProgrammingRenderTexture.height);
		Color[] pixels = null;
		// The preview is cut from mip level 2, a quarter of each side; for a 2048x1536 texture
		// that level is 512x384, so the band width is 512 and its height and offset are the canvas
		// band scaled by one quarter.
		int previewWidth = Mathf.FloorToInt(width / 4f);
		int previewHeight = Mathf.FloorToInt(Mathf.FloorToInt(height * Consts.CanvasCaptureYHeight) / 4f);
		int previewY = Mathf.FloorToInt(height * Consts.CanvasCaptureY / 4f);
		// Mipmaps are requested and recalculated on read so that the quarter-size level read below
		// holds data.
		Texture2D fullTexture = new Texture2D(width, height, TextureFormatHelper.GetTextureFormat(), mipChain: true);
		fullTexture.ReadPixels(new Rect(0f, 0f, width, height), 0, 0, recalculateMipMaps: true);
		pixels = fullTexture.GetPixels(0, previewY, previewWidth, previewHeight, 2);
		// The full texture is destroyed after a two-second delay; the saved preview texture is
		// likewise destroyed by SaveTexture2D after saving.
		UnityEngine.Object.Destroy(fullTexture, 2f);
		Texture2D myTexture2D = new Texture2D(previewWidth, previewHeight, TextureFormatHelper.GetTextureFormat(), mipChain: false);
		myTexture2D.SetPixels(pixels);
		myTexture2D.Apply();
		RenderTexture.active = null;
		SelectionHighlighter.Instance.RestoreCurrentAlpha();
		if (myTexture2D != null)
		{
			SaveTexture2D(myTexture2D, saveAsLobbyPreview: true);
		}
		else
		{
			Debug.LogWarning("CaptureCanvasLobbyImage - myTexture2D is null - not calling SaveTexture2D");
		}
		// Renders the main camera again after the render-texture readback.
		Camera.main.Render();
	}

	private IEnumerator SaveImageFromCanvas()
	{
		yield return new WaitForEndOfFrame();
		RenderTexture.active = ProgrammingCamera.Instance.ProgrammingRenderTexture;
		int width = ProgrammingCamera.Instance.ProgrammingRenderTexture.width;
		int height = ProgrammingCamera.Instance.ProgrammingRenderTexture.height;
		// Crops a horizontal band: with height 1000 and band factors 0.1 and 0.8, rows 100 to 899
		// are kept at full width.
		int y = Mathf.FloorToInt(height * Consts.CanvasCaptureY);
		int croppedHeight = Mathf.FloorToInt(height * Consts.CanvasCaptureYHeight);
		Texture2D fullTexture = new Texture2D(width, height, TextureFormatHelper.GetTextureFormat(), mipChain: false);
		fullTexture.ReadPixels(new Rect(0f, 0f, width, height), 0, 0, recalculateMipMaps: false);
		Color[] pixels = fullTexture.GetPixels(0, y, width, croppedHeight);
		UnityEngine.Object.DestroyImmediate(fullTexture);
		Texture2D myTexture2D = new Texture2D(width, croppedHeight, TextureFormatHelper.GetTextureFormat(), mipChain: false);
		myTexture2D.SetPixels(pixels);
		myTexture2D.Apply();
		RenderTexture.active = null;
		// CapturingImage is cleared before the animation, whose AnimatingCapture flag keeps
		// CurrentlyCapturing true until the thumbnail is in place.
		CapturingImage = false;
		yield return StartCoroutine(AnimatePictureCapture(myTexture2D, CaptureMode.Canvas));
		// Saved after the animation; the same texture is now owned by the thumbnail, so
		// SaveTexture2D does not destroy it.
		SaveTexture2D(myTexture2D, saveAsLobbyPreview: false);
	}

	public void OnApplicationPause(bool pauseStatus)
	{
		Debug.Log("[CaptureToolPane] OnApplicationPause -PauseStatus: " + pauseStatus);
		// Camera handling on pause applies only while the capture tool is the active top-bar
		// selection in programming mode.
		if (IsCaptureToolActive())
		{
			if (AppManager.CurrentWeDoPlatform == AppManager.WeDoPlatform.UniveralWindowsPackage)
			{
				HandleCamPauseUWP(pauseStatus);
			}
			else
			{
				HandleCamPauseEverythingElse(pauseStatus);
			}
		}
		Debug.Log("CheckIfPreviewFileExist:= " + CheckIfPreviewFileExist());
		// After a pause the captured file may have been removed, so the thumbnail and stored paths
		// are cleared when it no longer exists.
		if (!CheckIfPreviewFileExist())
		{
			RemoveCaptureImagePreview();
		}
	}

	private void HandleCamPauseEverythingElse(bool pausing)
	{
		// Pausing mid-recording drops to None, which stops the session; resuming with Video
		// remembered resets the flags and re-enters Video.
		if (pausing && CurrentCaptureMode == CaptureMode.Video && recordingVideo)
		{
			ChangeCaptureMode(CaptureMode.None);
		}
		else if (!pausing && lastCaptureMode == CaptureMode.Video)
		{
			NotificationCenter.Instance.OnCaptureChangeState(new NotificationCenter.CaptureEventArgs(show: false));
			Reset();
			ButtonCameraFlip.interactable = true;
			ChangeCaptureMode(lastCaptureMode);
		}
	}

	private static bool IsCaptureToolActive()
	{
		if (TopBar.Instance.CurrentActiveSelection == TopBar.TopBarGroups.CaptureTool)
		{
			return AppManager.Instance.ApplicationMode == ApplicationMode.Programming;
		}
		return false;
	}

	private void HandleCamPauseUWP(bool pausing)
	{
		// On this platform a camera-using mode defers to the manager's own backgrounding handling;
		// any other pause or resume just resets the flags.
		if (pausing && IsModeUsingCamera(currentCaptureMode))
		{
			((CaptureManagerWSA)CurrentCaptureManager).HandleBackgrouding();
		}
		else
		{
			Reset();
		}
	}

	private void CalculateLivePreviewPosition()
	{
		// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so indices 1, 0
		// and 2 are top-left, bottom-left and top-right.
		Vector3[] corners = new Vector3[4];
		LivePreviewAreaBackgroundImage.GetComponent<RectTransform>().GetWorldCorners(corners);
		Vector2 topLeft = RectTransformUtility.WorldToScreenPoint(Camera.main, corners[1]);
		Vector2 bottomLeft = RectTransformUtility.WorldToScreenPoint(Camera.main, corners[0]);
		Vector2 topRight = RectTransformUtility.WorldToScreenPoint(Camera.main, corners[2]);
		// Example: top-left (100,700), bottom-left (100,300), top-right (500,700) give x=100,
		// width=400, height=400 and y=300, the bottom edge in screen pixels.
		int x = (int)topLeft.x;
		int width = (int)(topRight.x - topLeft.x);
		int height = (int)(topLeft.y - bottomLeft.y);
		int y = (int)(topLeft.y - height);
		CurrentCaptureManager.SetLivePreviewPosition(x, y, width, height);
	}

	public void AnimationComplete(bool shown)
	{
		// Recomputes the live preview rectangle after the pane's show or hide animation, since the
		// area has moved.
		CalculateLivePreviewPosition();
	}

	public void OnPreviewStarted()
	{
		previewStarted = true;
	}

	public void OnImageRecorded(string path)
	{
		// The mode to restore is copied before switching to None so the animation can return to it
		// after the camera is released.
		CaptureMode lastCaptureMode = this.lastCaptureMode;
		ChangeCaptureMode(CaptureMode.None);
		CapturingImage = false;
		// The manager may append an "Orientation:" suffix to the path; everything from the marker
		// on is dropped before the file is used.
		if (path.Contains("Orientation:"))
		{
			path = path.Substring(0, path.IndexOf("Orientation:"));
		}
		currentPreviewPath = path;
		if (IOUtil.File.Exists(path))
		{
			bool shouldRotateCapture = false;
			// Captures taken in landscape-right are turned 180 degrees when shown in the animation
			// and thumbnail.
			shouldRotateCapture = Screen.orientation == ScreenOrientation.LandscapeRight;
			StartCoroutine(LoadTextureAndAnimatePictureCapture(path, lastCaptureMode, shouldRotateCapture));
		}
		else
		{
			Debug.LogError("Unable to load image from path " + path);
			// When the file is missing there is no animation to restore the mode, so it is
			// restored here.
			ChangeCaptureMode(lastCaptureMode);
		}
		AnalyticsLogger.Instance.LogApplicationEvent("Captured Photo", LoggerTarget.All);
	}

	public void OnImageCancelled()
	{
		// Cycling through None and back restarts the camera session after a cancelled capture.
		CaptureMode currentCaptureMode = CurrentCaptureMode;
		ChangeCaptureMode(CaptureMode.None);
		recordingVideo = false;
		CapturingImage = false;
		ChangeCaptureMode(currentCaptureMode);
	}

	private IEnumerator LoadTextureAndAnimatePictureCapture(string path, CaptureMode capturemodeToRestore, bool shouldRotateCapture)
	{
		byte[] data = IOUtil.File.ReadAllBytes(path);
		// A 2x2 placeholder is created because LoadImage resizes the texture to the decoded image.
		Texture2D texture = new Texture2D(2, 2, TextureFormatHelper.GetTextureFormat(), mipChain: false);
		texture.LoadImage(data);
		texture.Apply();
		// Yields one frame between decoding and starting the animation.
		yield return null;
		StartCoroutine(AnimatePictureCapture(texture, capturemodeToRestore, shouldRotateCapture));
	}

	public void OnVideoRecordingStart(string path)
	{
		NotificationCenter.Instance.OnCaptureChangeState(new NotificationCenter.CaptureEventArgs(show: true));
		ButtonCameraFlip.interactable = false;
		// The flip button stays disabled until recording ends or is cancelled.
		StartCoroutine(UpdateVideoRecordingText());
	}

	public void OnVideoRecordingEnd(string path)
	{
		NotificationCenter.Instance.OnCaptureChangeState(new NotificationCenter.CaptureEventArgs(show: false));
		recordingVideo = false;
		ButtonCameraFlip.interactable = true;
		// The recorded movie becomes what OnShowPreview opens and what CheckIfPreviewFileExist
		// checks.
		currentMoviePath = path;
		AnalyticsLogger.Instance.LogApplicationEvent("Captured Video", LoggerTarget.All);
	}

	public void OnVideoCancelled()
	{
		NotificationCenter.Instance.OnCaptureChangeState(new NotificationCenter.CaptureEventArgs(show: false));
		recordingVideo = false;
		ButtonCameraFlip.interactable = true;
	}

	private IEnumerator UpdateVideoRecordingText()
	{
		VideoRecordingText.enabled = true;
		yield return null;
		// The clock starts one frame after the label is shown and runs until recordingVideo goes
		// false.
		DateTime start = DateTime.Now;
		while (recordingVideo)
		{
			float totalSeconds = (float)DateTime.Now.Subtract(start).TotalSeconds;
			int seconds = Mathf.FloorToInt(totalSeconds);
			// The second field is the fraction of the current second scaled to 0–59: at 12.5 s,
			// 0.5 becomes 50 and then 30, so the label reads "00 : 12 : 30".
			int miliseconds = Mathf.FloorToInt(Mathf.FloorToInt(totalSeconds % 1f * 100f) * 0.6f);
			SetVideoRecordingText(seconds, miliseconds);
			yield return null;
		}
		VideoRecordingText.enabled = false;
	}

	private void SetVideoRecordingText(float seconds, float miliseconds)
	{
		// Formats as "00 : SS : FF" with two digits per field.
		VideoRecordingText.text = "00 : " + seconds.ToString("00") + " : " + miliseconds.ToString("00");
	}

	public void SelectVideo(string IDForElementShowingPicker)
	{
		pickerElementID = IDForElementShowingPicker;
		CurrentCaptureManager.ShowVideoPicker(AppManager.Instance.CurrentProjectSavePath);
	}

	public void SelectImage(string IDForElementShowingPicker)
	{
		pickerElementID = IDForElementShowingPicker;
		CurrentCaptureManager.ShowImagePicker(AppManager.Instance.CurrentProjectSavePath);
	}

	public void OnImageSelectedFromPicker(string path, bool embed = false)
	{
		// Picker results may end with "Orientation:" and a value; that value is sent to the page,
		// and "0" is used when the marker is absent.
		string orientation = "0";
		if (path.Contains("Orientation:"))
		{
			int startIndex = path.IndexOf("Orientation:") + "Orientation:".Length;
			orientation = path.Substring(startIndex);
			path = path.Substring(0, path.IndexOf("Orientation:"));
		}
		// Non-embedded files are accepted only from inside the current project folder; embedded
		// files are accepted from anywhere.
		if (path.Contains(AppManager.Instance.CurrentProjectSavePath) || embed)
		{
			if (embed)
			{
				// Embedding replaces the path with a base64 data URI, so the file's full contents
				// are sent to the page.
				string imageMimeType = GetImageMimeType(Path.GetExtension(path).ToLower());
				string base64Data = Convert.ToBase64String(IOUtil.File.ReadAllBytes(path));
				path = $"data:{imageMimeType};base64,{base64Data}";
			}
			else
			{
				// Makes the path project-relative, e.g. save path "/proj/" and "/proj/media/a.png"
				// give "media/a.png".
				path = path.Replace(AppManager.Instance.CurrentProjectSavePath, "");
			}
			// Every argument is escaped because the call is assembled as a single-quoted
			// JavaScript string.
			TopBar.Instance.WebViewManager.EvaluatingJavaScript("window.unityEmitMessage('imagePath','" + EscapeForJavaScript(path) + "','" + EscapeForJavaScript(orientation) + "','" + EscapeForJavaScript(pickerElementID) + "')", false);
		}
		else
		{
			Debug.Log("Selected non-embedded media didnt contain ProjectSavePath ( " + AppManager.Instance.CurrentProjectSavePath + " ). Received: " + path);
		}
	}

	public void OnVideoSelectedFromPicker(string path)
	{
		// Videos are only forwarded when they sit inside the project folder, and always as
		// project-relative paths.
		if (path.Contains(AppManager.Instance.CurrentProjectSavePath))
		{
			path = path.Replace(AppManager.Instance.CurrentProjectSavePath, "");
			TopBar.Instance.WebViewManager.EvaluatingJavaScript("window.unityEmitMessage('videoPath','" + EscapeForJavaScript(path) + "','','" + EscapeForJavaScript(pickerElementID) + "')", false);
		}
		else
		{
			Debug.Log("Selected media didnt contain ProjectSavePath");
		}
	}

	public void OnMediaPickerAbortFail()
	{
		TopBar.Instance.WebViewManager.EvaluatingJavaScript("window.unityEmitMessage('mediaPickerAbortFail','" + EscapeForJavaScript(pickerElementID) + "')", false);
	}

	private static string EscapeForJavaScript(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return value;
		}
		// Backslashes are doubled before quotes are escaped, so the escaping backslash added for a
		// quote isn't doubled again: it's becomes it\'s.
		return value.Replace("\\", "\\\\").Replace("'", "\\'");
	}

	/// <summary>
	/// After a session error both buttons stay disabled; the next ChangeCaptureMode to a non-None
	/// mode re-enables the capture button.
	/// </summary>
	public void OnCaptureSessionError()
	{
		ChangeCaptureMode(CaptureMode.None);
		CapturingImage = false;
		recordingVideo = false;
		AnimatingCapture = false;
		NotificationCenter.Instance.OnCaptureChangeState(new NotificationCenter.CaptureEventArgs(show: false));
		ButtonCameraFlip.interactable = false;
		ButtonCapture.interactable = false;
	}

	public void RemoveMedia(string projectRelativePath)
	{
		if (!string.IsNullOrEmpty(PrefixManager.GetUserContentPrefix()))
		{
			// The user-content prefix is removed so the remaining path can be joined to the
			// project save path.
			projectRelativePath = projectRelativePath.Replace(PrefixManager.GetUserContentPrefix(), "");
		}
		string fullPath = AppManager.Instance.CurrentProjectSavePath + projectRelativePath;
		if (IOUtil.File.Exists(fullPath))
		{
			// Only existing files are deleted; a missing file is logged.
			IOUtil.File.Delete(fullPath);
		}
		else
		{
			Debug.Log("Unable to delete media at path " + fullPath);
		}
	}

	private IEnumerator AnimatePictureCapture(Texture2D texture, CaptureMode capturemodeToRestore, bool shouldRotateCapture = false)
	{
		// Raises the capture-state notification and blocks the debounced actions until the
		// animation finishes.
		AnimatingCapture = true;
		yield return new WaitForSeconds(0.2f);
		GameObject animatedLivePreview = UnityEngine.Object.Instantiate(LivePreviewRawImage.gameObject);
		animatedLivePreview.transform.localEulerAngles = new Vector3(0f, 0f, shouldRotateCapture ? 180 : 0);
		LastPreviewRawTexture.transform.localEulerAngles = new Vector3(0f, 0f, shouldRotateCapture ? 180 : 0);
		// The layout components are removed from the clone so its RectTransform can be animated
		// freely instead of being re-fitted each frame.
		UnityEngine.Object.Destroy(animatedLivePreview.GetComponent<AspectRatioFitter>());
		UnityEngine.Object.Destroy(animatedLivePreview.GetComponent<VerticalLayoutGroup>());
		RectTransform targetRectTransform = LastPreviewFrameBackground.GetComponent<RectTransform>();
		RectTransform sourceRectTransform = LivePreviewAreaBackgroundImage.GetComponent<RectTransform>();
		RectTransform animationRectTransform = animatedLivePreview.GetComponent<RectTransform>();
		// The clone is reparented beside the live preview area and animated from that area to the
		// thumbnail frame.
		animatedLivePreview.transform.SetParent(LivePreviewAreaBackgroundImage.transform.parent, worldPositionStays: false);
		RawImage animatedRawImage = animatedLivePreview.GetComponent<RawImage>();
		animatedRawImage.enabled = true;
		animatedRawImage.texture = texture;
		animatedRawImage.uvRect = new Rect(0f, 0f, 1f, 1f);
		animatedRawImage.color = Color.white;
		// The live image is hidden while the clone flies so the frozen capture is what the user
		// sees.
		LivePreviewRawImage.enabled = false;
		Vector3 initialPosition = sourceRectTransform.position;
		Vector2 initialSize = sourceRectTransform.sizeDelta;
		Vector2 anchorMin = sourceRectTransform.anchorMin;
		Vector2 anchorMax = sourceRectTransform.anchorMax;
		Vector2 pivot = sourceRectTransform.pivot;
		float animationProgress = 0f;
		while (animationProgress < 1f)
		{
			// Progress grows by 1.5 per second, so the flight takes about two thirds of a second
			// and ends exactly at 1.
			animationProgress = Mathf.Clamp01(animationProgress + Time.deltaTime * 1.5f);
			animationRectTransform.sizeDelta = Vector2.Lerp(initialSize, targetRectTransform.sizeDelta, animationProgress);
			animationRectTransform.position = Vector3.Lerp(initialPosition, targetRectTransform.position, animationProgress);
			animationRectTransform.anchorMin = Vector2.Lerp(anchorMin, targetRectTransform.anchorMin, animationProgress);
			animationRectTransform.anchorMax = Vector2.Lerp(anchorMax, targetRectTransform.anchorMax, animationProgress);
			animationRectTransform.pivot = Vector2.Lerp(pivot, targetRectTransform.pivot, animationProgress);
			yield return null;
		}
		if (LastPreviewRawTexture.texture)
		{
			UnityEngine.Object.DestroyImmediate(LastPreviewRawTexture.texture);
		}
		UnityEngine.Object.Destroy(animatedLivePreview);
		LivePreviewRawImage.enabled = true;
		if (LastPreviewRawTexture.texture != null)
		{
			UnityEngine.Object.DestroyImmediate(LastPreviewRawTexture.texture);
		}
		// The thumbnail takes ownership of the captured texture; it is destroyed when replaced or
		// when the preview is removed.
		LastPreviewRawTexture.texture = texture;
		// Cleared before the mode is restored so only a preview-started callback from the
		// restarted session can set it.
		previewStarted = false;
		ChangeCaptureMode(capturemodeToRestore);
		if (PlatformDefines.IsAndroidApp() && IsModeUsingCamera(CurrentCaptureMode))
		{
			// On Android the capture animation stays active until the restarted camera reports its
			// first preview frame.
			yield return new WaitUntil(() => previewStarted);
		}
		AnimatingCapture = false;
	}

	private void SaveTexture2D(Texture2D tex, bool saveAsLobbyPreview)
	{
		string path;
		if (saveAsLobbyPreview)
		{
			// A lobby preview overwrites the project's fixed preview file, while a capture gets a
			// new unique .jpg in media storage.
			path = PersisterUtilities.GetProjectCanvasLobbyPreviewPath(AppManager.Instance.CurrentProjectID);
		}
		else
		{
			path = PersisterUtilities.GetMediaStorageLocation() + Guid.NewGuid() + ".jpg";
			// Becomes the path OnShowPreview opens for a canvas capture.
			currentPreviewPath = path;
		}
		// The target folder is created first so the write doesn't fail on a missing directory.
		IOUtil.Directory.CreateDirectory(Path.GetDirectoryName(path));
		byte[] data = tex.EncodeToJPG(100);
		IOUtil.File.WriteAllBytes(path, data);
		// Captures, but not lobby previews, are handed to the manager's shared location except in
		// the standalone Windows app.
		if (!saveAsLobbyPreview && !PlatformDefines.IsStandaloneWinApp())
		{
			CurrentCaptureManager.SendImageToSharedLocation(currentPreviewPath);
		}
		if (saveAsLobbyPreview)
		{
			// Lobby textures are not displayed anywhere, so they are destroyed here after a short
			// delay.
			UnityEngine.Object.Destroy(tex, 2f);
		}
	}

	private void OnScreenResolutionChanged(int newWidth, int newHeight)
	{
		// Canvas mode is re-entered so the canvas render-texture routing is set up again for the
		// new resolution.
		if (CurrentCaptureMode == CaptureMode.Canvas)
		{
			ChangeCaptureMode(CaptureMode.None);
			ChangeCaptureMode(CaptureMode.Canvas);
		}
		CalculateLivePreviewPosition();
	}

	private void Update()
	{
		if (switchCaptureToolModeAction != null)
		{
			// Queued mode switches run at most once every two seconds; a request made inside that
			// window waits, and a newer request replaces it.
			if (DateTime.Now.Subtract(lastActionExecutionTime).TotalSeconds > 2.0)
			{
				lastActionExecutionTime = DateTime.Now;
				switchCaptureToolModeAction();
				switchCaptureToolModeAction = null;
			}
		}
	}

	public void OnCaptureToolVideo()
	{
		// The permission check runs at once while the mode switch itself waits for Update.
		CheckVideoPermissions();
		switchCaptureToolModeAction = delegate
		{
			AnalyticsLogger.Instance.AddAdobeLoggerAction(delegate
			{
				AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("camera", new Dictionary<string, object> { { "Toggle", "Video" } });
			});
			ChangeCaptureMode(CaptureMode.Video);
		};
	}

	public void OnCaptureToolCanvas()
	{
		switchCaptureToolModeAction = delegate
		{
			AnalyticsLogger.Instance.AddAdobeLoggerAction(delegate
			{
				AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("camera", new Dictionary<string, object> { { "Toggle", "Canvas" } });
			});
			ChangeCaptureMode(CaptureMode.Canvas);
		};
	}

	public void OnCaptureToolCamera()
	{
		CheckCameraPermissions();
		switchCaptureToolModeAction = delegate
		{
			AnalyticsLogger.Instance.AddAdobeLoggerAction(delegate
			{
				AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("camera", new Dictionary<string, object> { { "Toggle", "Camera" } });
			});
			ChangeCaptureMode(CaptureMode.Camera);
		};
	}

	private static string GetImageMimeType(string extension)
	{
		extension = extension.ToLower();
		// Lookup is case-insensitive because the extension is lowered first.
		if (imageMimeTypes.ContainsKey(extension))
		{
			return imageMimeTypes[extension];
		}
		// Unknown extensions fall back to "image/" plus the extension without its dot, e.g.
		// ".webp" gives "image/webp".
		return "image/" + extension.Substring(1);
	}

	static CaptureToolPane()
	{
		// Maps lower-case extensions, dot included, to the MIME types used in embedded data URIs.
		imageMimeTypes = new Dictionary<string, string>
		{
			{ ".jpg", "image/jpeg" },
			{ ".jpeg", "image/jpeg" },
			{ ".png", "image/png" },
			{ ".gif", "image/gif" },
			{ ".tiff", "image/tiff" },
			{ ".tif", "image/tiff" },
			{ ".bmp", "image/bmp" }
		};
	}
}
}
