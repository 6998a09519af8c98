/*
 * Shows a preview of a captured image or video, either through the app's built-in video player or
 * inside the shared web view. LoadPath drives everything: it classifies the file by extension,
 * sets up the play button and slider, and then calls Init, which hooks the web view's click event
 * when the built-in player is not used. On the built-in path it starts playback with screen-scaled
 * insets. Otherwise it sends the web view to the media preview page and, a second later, injects a
 * script call carrying the file path. FixedUpdate, PauseVideo, PlayVideo and DelayPlayAction share
 * _isDraggingFlag so that scrubbing the slider and the playback position don't overwrite each
 * other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Content;
using Managers;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils;

namespace UI
{
    /// <summary>
    /// Implementing IPointerDownHandler, even with an empty body, makes this object the Unity event
    /// system's receiver for pointer-down events raised on its children that don't handle them.
    /// </summary>
    public class CaptureToolPreviewDialog : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField] Slider _playerSlider;
        [SerializeField] Button _playStopButton;

        /// <summary>
        /// True while the user scrubs the slider. While it is set, FixedUpdate stops writing the
        /// playback position into the slider.
        /// </summary>
        private bool _isDraggingFlag = false;

        private WebViewManager WebViewManager;

        /// <summary>
        /// Set by LoadPath before Init runs. UseBuildInVideoController reads it, so the choice of
        /// player depends on this order.
        /// </summary>
        private bool isMovie;

        public void OnPointerDown(PointerEventData eventData )
        {
        }

        public void OnContentClicked()
        {
            // A click inside the web view content closes the dialog as OK and tells the video
            // controller that playback is complete.
            DialogManager.Instance.DialogOKPressed();
            VideoPlayerController.Instance?.OnVideoPlaybackComplete();
        }

        public void Init()
        {
            if (!UseBuildInVideoController())
            {
                WebViewManager = TopBar.Instance.WebViewManager;
                // Removing the handler before adding it keeps a single subscription when LoadPath
                // and Init run more than once.
                WebViewManager.OnContentClicked -= OnContentClicked;
                WebViewManager.OnContentClicked += OnContentClicked;
            }
        }

        private bool UseBuildInVideoController()
        {
            // The built-in player is used only for movie files on the Windows 7 desktop or Android
            // app. Every other combination goes through the web view.
            return (PlatformDefines.IsWindows7DesktopApp() ||
                    PlatformDefines.IsAndroidApp()) && isMovie;
        }

        private WebViewInsets SetInserts()
        {
            // Reference insets laid out for a 768-pixel-high screen. On iOS they are passed
            // unchanged. Elsewhere they are rescaled to the real screen.
            WebViewInsets insets = new WebViewInsets(180, 150, 150, 150, 724, 438);

            if (PlatformDefines.IsIosApp())
            {
                WebViewManager.WebView.SetInsets(insets);
            }
            else
            {
                // Worked example, assuming Top 180 and Bottom 150 on a 2048x1536 screen. top =
                // 180/768*1536 = 360. realHeight = 438/768*1536 = 876. bottom = 1536-360-876 =
                // 300. Because bottom is taken as the remainder, the three values always sum to
                // Screen.height despite integer truncation.
                int top = (int)(insets.Top / 768.0f * Screen.height);
                int realHeight = (int)((768 - insets.Top - insets.Bottom) / 768.0f * Screen.height);
                int bottom = Screen.height - top - realHeight;

                // Keeps the reference Width:Height aspect at the scaled height and centres it
                // horizontally. Continuing the example with Width 724 and Height 438: width =
                // 724/438*876 = 1448, and left = right = (2048-1448)/2 = 300.
                int width = (int)((float)insets.Width / insets.Height * realHeight);
                int left = (int)((Screen.width - width) * 0.5f);
                int right = left;
                insets = new WebViewInsets(top, left, bottom, right, width, realHeight);

                // On the built-in path the insets are only returned and passed to
                // VideoPlayerController.PlayVideo; the web view is not touched.
                if (!UseBuildInVideoController())
                {
                    WebViewManager.WebView.SetInsets(insets);
                }
            }
            return insets;
        }

        private void OnDestroy()
        {
            if (!UseBuildInVideoController())
            {
                WebViewManager.Hide(false);
            }
            else
            {
                VideoPlayerController.Instance.OnCancelAllVideoPlayback();
            }

            // Removes every slider listener, including any added in the Inspector.
            _playerSlider.onValueChanged.RemoveAllListeners();

            if (WebViewManager != null)
            {
                WebViewManager.OnContentClicked -= OnContentClicked;
            }
        }
        void PlayPauseVideo()
        {
            // The Unity object check skips the toggle when no player exists or the player has been
            // destroyed.
            if (VideoPlayerController.Instance.CurrentVideoPlayer)
            {
                if (VideoPlayerController.Instance.CurrentVideoPlayer.isPlaying)
                {
                    VideoPlayerController.Instance.CurrentVideoPlayer.Pause();
                    // The icon shows the action the next press will take: Playback while paused,
                    // Stop while playing.
                    _playStopButton.GetComponent<Image>().sprite = ApplicationSpriteManager.Instance.Load("Playback");
                }
                else
                {
                    VideoPlayerController.Instance.CurrentVideoPlayer.Play();
                    _playStopButton.GetComponent<Image>().sprite = ApplicationSpriteManager.Instance.Load("Stop");
                }
            }
        }

        public void ChangeIconOnVideoEndReached()
        {
            _playStopButton.GetComponent<Image>().sprite = ApplicationSpriteManager.Instance.Load("Playback");
        }

        void FixedUpdate()
        {
            if (VideoPlayerController.Instance.CurrentVideoPlayer && _isDraggingFlag == false)
            {
                // The slider holds the playback position as a fraction of the frame count. For
                // example, frame 150 of 300 gives 0.5.
                float value = (float)VideoPlayerController.Instance.CurrentVideoPlayer.frame /
                              VideoPlayerController.Instance.CurrentVideoPlayerFrameCount;
                _playerSlider.value = value;
            }
        }

        public void PauseVideo()
        {
            // Called when scrubbing starts. Setting the flag freezes slider updates from
            // FixedUpdate until DelayPlayAction clears it.
            _isDraggingFlag = true;
            VideoPlayerController.Instance?.CurrentVideoPlayer?.Pause();

            // Cancels a pending DelayPlayAction, so an earlier release cannot resume playback in
            // the middle of a new drag.
            StopAllCoroutines();
        }

        public void PlayVideo()
        {
            if (VideoPlayerController.Instance.CurrentVideoPlayer)
            {
                // Maps the slider back to a frame. With 300 frames and a slider at 0.5 this seeks
                // to frame 150; the fraction is truncated by the cast to long.
                float frame = VideoPlayerController.Instance.CurrentVideoPlayerFrameCount * _playerSlider.value;
                VideoPlayerController.Instance.CurrentVideoPlayer.frame = (long)frame;

                StopAllCoroutines();
                StartCoroutine(DelayPlayAction());
            }
        }

        /// <summary>
        /// Spreads the resume over several frames. It waits one frame for the seek, writes the
        /// actual frame back into the slider, resumes play on the next frame, and only one frame
        /// after that lets FixedUpdate drive the slider again.
        /// </summary>
        private IEnumerator DelayPlayAction()
        {
            yield return null;
            float value = (float)VideoPlayerController.Instance.CurrentVideoPlayer.frame / VideoPlayerController.Instance.CurrentVideoPlayerFrameCount;
            _playerSlider.value = value;
            yield return null;
            VideoPlayerController.Instance?.CurrentVideoPlayer?.Play();
            yield return null;
            _isDraggingFlag = false;
        }

        public void OnPlayedVideo()
        {
            // The completion callback closes the dialog only on the Windows 7 desktop platform. On
            // other platforms the dialog stays open after playback.
            if (AppManager.CurrentWeDoPlatform == AppManager.WeDoPlatform.Windows7Desktop)
            {
                GetComponentInParent<DialogPanel>().CloseDialog();
            }
        }

        public void LoadPath(string imagePath)
        {
            // Extensions are compared in lower case, so ".MP4" also counts as a movie. Only these
            // five extensions select the built-in player.
            isMovie = Path.GetExtension(imagePath).ToLower() == ".avi" ||
                                Path.GetExtension(imagePath).ToLower() == ".mp4" ||
                                Path.GetExtension(imagePath).ToLower() == ".3gp" ||
                                Path.GetExtension(imagePath).ToLower() == ".ogg" ||
                                Path.GetExtension(imagePath).ToLower() == ".ogv";

            _playStopButton.onClick.RemoveAllListeners();
            // The play button and slider are set up only when the web view is not already showing.
            // Otherwise they keep their previous visibility, with no click listener.
            if (!TopBar.Instance.WebViewManager.IsShowing)
            {
                _playStopButton.onClick.AddListener(PlayPauseVideo);
                _playStopButton.gameObject.SetActive(isMovie);
                _playerSlider.gameObject.SetActive(isMovie);
            }

            Init();

            if (UseBuildInVideoController())
            {
                VideoPlayerController.Instance.PlayVideo(imagePath, SetInserts(), OnPlayedVideo);
                return;
            }

            //we need to have this instantly in case TrackCaptureToolImageOrVideoShowed() gets called from the webpage
            TopBar.Instance.LastActiveWebviewSelection = TopBar.TopBarGroups.CaptureTool;

            string adress = WebViewConfigurationController.CurrentConfiguration.MediaPreviewURL;
            // The URL is placed inside a single-quoted JavaScript string without escaping.
            WebViewManager.EvaluatingJavaScript("window.goto('" + adress + "')", false);


            imagePath = PrefixManager.TransformURI(imagePath);

            StartCoroutine(LoadPathAsync(imagePath));
        }

        /// <summary>
        /// Runs only on the web view path, after the page has been sent to the preview URL.
        /// </summary>
        private IEnumerator LoadPathAsync(string filePath)
        {
            //REF: temporal wait for the webview to get ready
            yield return new WaitForSeconds(1.0f);

            SetInserts();

            WebViewManager.Show();

            // Makes the path usable inside a single-quoted script literal. For example,
            // C:\pics\it's.mp4 becomes C:/pics/it\'s.mp4, which yields
            // window.setVideo('C:/pics/it\'s.mp4').
            filePath = filePath.Replace("\\", "/");
            filePath = filePath.Replace("'", "\\'");

            string functionName = null;
            // The page is told to show a video for .mov, .mp4, .avi, .3gp and .webm files. Any
            // other extension is sent as an image.
            if ((new[] { ".mov", ".mp4", ".avi", ".3gp", ".webm" }).Contains(Path.GetExtension(filePath).ToLower()))
            {
                functionName = "window.setVideo";
            }
            else
            {
                functionName = "window.setImage";
            }

            string sent = functionName + "('" + filePath + "')";

            WebViewManager.EvaluatingJavaScript(sent, false);
        }
    }
}
