// The media area of the scene, as the editor would have wired it: the capture tool's pane (shutter,
// camera flip, last capture) and its mode buttons in the top bar, the capture preview dialog, the
// sound recording dialog, the sound keyboard's tiles with their add-a-sound button, the sound level
// meter and the video player's controls.
using System.Linq;
using System.Reflection;
using Managers;
using UI;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Start
{
	public static partial class Scene
	{
		static partial void BuildMediaArea(GameObject canvas)
		{
			// The capture tool's pane under the top bar: the live preview, the shutter, the flip and
			// the last capture, which opens the preview dialog.
			var pane = canvas.GetComponentInChildren<CaptureToolPane>(true);
			Place(pane.gameObject, new Vector2(0.5f, 1f), new Vector2(0.5f, 1f), new Vector2(0.5f, 1f), new Vector2(485f, 270f));
			((RectTransform)pane.transform).anchoredPosition = new Vector2(0f, -86f);
			pane.LivePreviewAreaBackgroundImage = Child(pane.gameObject, "LivePreviewArea", typeof(Image)).GetComponent<Image>();
			Place(pane.LivePreviewAreaBackgroundImage.gameObject, Vector2.zero, new Vector2(0.75f, 1f), new Vector2(0.5f, 0.5f), Vector2.zero);
			pane.ButtonCapture = Clickable(pane.gameObject, "ButtonCapture", pane.Capture);
			pane.ButtonCaptureImage = pane.ButtonCapture.image;
			pane.ButtonCameraFlip = Clickable(pane.gameObject, "ButtonCameraFlip", pane.OnFlipCamera);
			pane.ButtonCameraFlipImage = pane.ButtonCameraFlip.image;
			pane.LastPreviewFrameBackground = Child(pane.gameObject, "LastPreviewFrame", typeof(Image)).GetComponent<Image>();
			pane.LastPreviewRawTexture = Child(pane.LastPreviewFrameBackground.gameObject, "LastPreview", typeof(RawImage), typeof(Button)).GetComponent<RawImage>();
			pane.LastPreviewRawTexture.GetComponent<Button>().onClick.AddListener(pane.OnShowPreview);

			// The mode buttons (camera, video, canvas) in the capture group's row, shown while it is open.
			var group = canvas.GetComponentInChildren<CaptureTopBarGroup>(true);
			group.CaptureToolSubButtonGroup = Child(group.gameObject, "CaptureToolModes", typeof(HorizontalLayoutGroup));
			group.CaptureToolGroupHorizontalLayout = group.CaptureToolSubButtonGroup.GetComponent<HorizontalLayoutGroup>();
			UnityAction[] modes = { group.OnCaptureToolCamera, group.OnCaptureToolVideo, group.OnCaptureToolCanvas };
			for (int i = 0; i < modes.Length; i++)
			{
				group.CaptureToolModeButtons[i].transform.SetParent(group.CaptureToolSubButtonGroup.transform, false);
				group.CaptureToolModeButtons[i].onClick.AddListener(modes[i]);
			}

			// The capture preview: the picture (or a video's frames) and a video's play button and slider.
			var dialogs = canvas.GetComponentInChildren<DialogManager>(true);
			GameObject preview = FrameLoop.NewPrefab("CaptureToolPreview", typeof(RectTransform));
			AddComponents(preview, new[] { typeof(RawImage), typeof(CaptureToolPreviewDialog) });
			var previewDialog = preview.GetComponent<CaptureToolPreviewDialog>();
			VideoControls(previewDialog, previewDialog.PauseVideo, previewDialog.PlayVideo);
			dialogs.CaptureToolPreviewPrefab = FillPrefab(preview, 1);

			// The recording dialog: record, play back or stop, delete after its prompt, and the two
			// trim sliders over the waveform (the right one counts from the right).
			var recording = dialogs.AudioDialogContainer.GetComponent<AudioRecordingPanel>();
			recording.DialogPanelSize = new Vector2(600f, 400f);
			Place(recording.gameObject, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);
			recording.Record.onClick.AddListener(recording.OnRecord);
			recording.Playback.onClick.AddListener(recording.onPlayBackButton);
			recording.Stop.onClick.AddListener(recording.OnStop);
			recording.Delete.onClick.AddListener(recording.OnDeletePrompt);
			Clickable(recording.DeletePrompt, "DeleteConfirm", recording.OnDelete);
			recording.DeletePrompt.SetActive(false);
			Place(recording.WaveformDisplay.gameObject, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(DrawWaveform.textureWidthInPixels, DrawWaveform.textureHeightInPixels));
			TrimSlider(recording.SliderLeft, recording.SliderLeftImage, Slider.Direction.LeftToRight, recording.OnSliderLeftChanged);
			TrimSlider(recording.SliderRight, recording.SliderRightImage, Slider.Direction.RightToLeft, recording.OnSliderRightChanged);

			// The sound keyboard: the built-in sounds' tiles (named by number, as the sounds are), after
			// the button that adds a user sound; a tile is pressed to choose it, and a chosen one shows
			// its play button (and a user sound's edit button).
			canvas.transform.parent.gameObject.GetComponentInChildren<AudioPaneSpriteManager>(true).sprites =
				Enumerable.Range(1, 28).Select(i => Placeholders.BlankSprite(i.ToString())).ToList();
			GameObject audio = FrameLoop.NewPrefab("AudioPreview", typeof(RectTransform));
			AddComponents(audio, new[] { typeof(AudioPreviewAdornerPanel) });
			var keyboard = audio.GetComponent<AudioPreviewAdornerPanel>();
			keyboard.ScrollRect = Add<ScrollRect>(audio, "ScrollRect");
			keyboard.Content = keyboard.ScrollRect.content = (RectTransform)Child(keyboard.ScrollRect.gameObject, "Content", typeof(HorizontalLayoutGroup)).transform;
			var add = Child(keyboard.Content.gameObject, "AddUserSoundButton", typeof(Button), typeof(AddUserSoundButton));
			add.GetComponent<Button>().onClick.AddListener(add.GetComponent<AddUserSoundButton>().AddNewSound);
			GameObject tile = FrameLoop.NewPrefab("SoundTile", typeof(RectTransform));
			AddComponents(tile, new[] { typeof(Button), typeof(LayoutElement), typeof(DisplayBackgroundPictureView) });
			var view = tile.GetComponent<DisplayBackgroundPictureView>();
			view.InteractionButton = tile.GetComponent<Button>();
			view.LayoutElement = tile.GetComponent<LayoutElement>();
			view.DisplayBackgroundImage = Child(tile, "Picture", typeof(Image)).GetComponent<Image>();
			view.ImageText = Child(tile, "Text", typeof(Text)).GetComponent<Text>();
			view.PlaybackContentButton = Add<Button>(tile, "PlaybackContentButton");
			view.PlaybackContentButtonImage = view.PlaybackContentButton.image;
			view.EditContentButton = Add<Button>(tile, "EditContentButton");
			keyboard.DisplayPicture = (RectTransform)FillPrefab(tile, 2).transform;
			keyboard.overlay = Child(audio, "Overlay", typeof(Image));
			keyboard.overlay.SetActive(false);
			var adorners = canvas.GetComponentInChildren<AdornerManager>(true);
			adorners.AudioPreviewPrefab = FillPrefab(audio, 1);
			// Set at run time to the keyboard made from the prefab.
			adorners.AudioAdornerKeyboard = keyboard;

			// The sound level meter, shown while a sound sensor's parameter is on the canvas.
			var sensors = canvas.GetComponentInChildren<SensorPanelsController>(true);
			var microphone = canvas.GetComponentInChildren<MicrophoneController>(true);
			sensors.AudioPanel = Child(sensors.gameObject, "AudioPanel");
			sensors.MicIcon = Child(sensors.AudioPanel, "MicIcon", typeof(Image)).GetComponent<Image>();
			microphone.Image = Child(sensors.AudioPanel, "Level", typeof(Image)).GetComponent<Image>();
			microphone.VolumeText = Child(sensors.AudioPanel, "Volume", typeof(Text)).GetComponent<Text>();

			// The video player over the web view's area: its player, and the controls shown over it.
			var video = canvas.GetComponentInChildren<VideoPlayerController>(true);
			Place(video.gameObject, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);
			var player = Child(video.gameObject, "VideoPlayerUnityNative", typeof(RawImage), typeof(VideoPlayerUnityNative)).GetComponent<VideoPlayerUnityNative>();
			player.RawImage = player.GetComponent<RawImage>();
			VideoControls(video, video.PauseVideo, video.PlayVideo);
			var close = Clickable(video.gameObject, "CloseButton", video.CloseStopPlayback);
			typeof(VideoPlayerController).GetField("_closeButton", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(video, close);
		}

		/// <summary>A video's play button and position slider (fields _playStopButton and
		/// _playerSlider): dragging the slider pauses, and seeks and plays when released.</summary>
		static void VideoControls(MonoBehaviour owner, UnityAction pause, UnityAction play)
		{
			var button = Add<Button>(owner.gameObject, "PlayStopButton");
			var slider = Add<Slider>(owner.gameObject, "PlayerSlider");
			owner.GetType().GetField("_playStopButton", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, button);
			owner.GetType().GetField("_playerSlider", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, slider);
			var trigger = slider.gameObject.AddComponent<EventTrigger>();
			AddTrigger(trigger, EventTriggerType.PointerDown, pause);
			AddTrigger(trigger, EventTriggerType.PointerUp, play);
		}

		/// <summary>A trim slider as wide as the waveform, its handle the given image.</summary>
		static void TrimSlider(Slider slider, Image handle, Slider.Direction direction, UnityAction changed)
		{
			Place(slider.gameObject, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(DrawWaveform.textureWidthInPixels, 40f));
			handle.transform.SetParent(slider.transform, false);
			Place(handle.gameObject, Vector2.zero, new Vector2(0f, 1f), new Vector2(0.5f, 0.5f), new Vector2(30f, 0f));
			slider.handleRect = (RectTransform)handle.transform;
			slider.direction = direction;
			UnityEventTools.AddVoidPersistentListener(slider.onValueChanged, changed);
		}
	}
}
