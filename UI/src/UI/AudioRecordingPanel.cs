/*
 * Drives the microphone dialog. It records, plays back, stops and deletes the clip selected on
 * MicrophoneController, and lets the user trim that clip with two sliders. Start loads the clip's
 * begin and end into the sliders. Each slider callback writes its value back to the clip, keeps
 * begin no later than end, resizes the blue overlay between the handles and redraws the waveform
 * for that range. LateUpdate polls the controller every frame for the waveform texture and the
 * elapsed time, while record and playback pass ResetButtonStates to the controller as their
 * completion callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class AudioRecordingPanel : MonoBehaviour
    {
        // Tracking instance
        private static AudioRecordingPanel instance;

        public static AudioRecordingPanel Instance
        {
            get
            {
                return instance;
            }
        }

        // Dialog
        public Vector2 DialogPanelSize;

        /// <summary>
        /// Loads the sprite through ApplicationSpriteManager on every read; the result is not
        /// cached.
        /// </summary>
        public Sprite DialogIcon
        {
            get
            {
                return ApplicationSpriteManager.Instance.Load("TopBarMicrophoneActive");
            }
        }

        public Button Record;

        public Button Playback;

        public Button Stop;

        public Button Delete;

        public GameObject DeletePrompt;

        public RawImage WaveformDisplay;

        public Image WaveformBackground;

        public Slider SliderRight;

        public Image SliderRightImage;

        /// <summary>
        /// Cached in Start from the handle image and used by ResizeBlueOverlay to find where the
        /// handle sits.
        /// </summary>
        RectTransform sliderRightRectTransform;

        public Slider SliderLeft;

        public Image SliderLeftImage;

        RectTransform sliderLeftRectTransform;

        public Text PlaybackTime;

        public RectTransform BlueOverlay;

        /// <summary>
        /// Button tints: pressedColor marks an active recording, activeColor is opaque white, and
        /// disabledColor is white at alpha 155 of 255.
        /// </summary>
        private Color32 pressedColor = new Color32(210, 210, 210, 255);

        private Color32 activeColor = new Color32(255, 255, 255, 255);

        private Color32 disabledColor = new Color32(255, 255, 255, 155);


        // default behaviors
        void Awake()
        {
            instance = this;
        }
               
        void Start()
        {
            AnalyticsLogger.Instance.AddAdobeLoggerAction(() =>
            {
                AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.Navigation.OpenMicrophone();
            });

            // Each button gets the same sprite for its disabled, highlighted and pressed states,
            // so a sprite swap never changes the picture and state shows only through the tints
            // this class sets.
            SpriteState recordSpriteState = new SpriteState();
            recordSpriteState.disabledSprite = ApplicationSpriteManager.Instance.Load("Record");
            recordSpriteState.highlightedSprite = ApplicationSpriteManager.Instance.Load("Record");
            recordSpriteState.pressedSprite = ApplicationSpriteManager.Instance.Load("Record");
            Record.spriteState = recordSpriteState;
            Record.image.sprite = ApplicationSpriteManager.Instance.Load("Record");

            SpriteState playbackSpriteState = new SpriteState();
            playbackSpriteState.disabledSprite = ApplicationSpriteManager.Instance.Load("Playback");
            playbackSpriteState.highlightedSprite = ApplicationSpriteManager.Instance.Load("Playback");
            playbackSpriteState.pressedSprite = ApplicationSpriteManager.Instance.Load("Playback");
            Playback.spriteState = playbackSpriteState;
            Playback.image.sprite = ApplicationSpriteManager.Instance.Load("Playback");

            SpriteState deleteSpriteState = new SpriteState();
            deleteSpriteState.disabledSprite = ApplicationSpriteManager.Instance.Load("Trash");
            deleteSpriteState.highlightedSprite = ApplicationSpriteManager.Instance.Load("Trash");
            deleteSpriteState.pressedSprite = ApplicationSpriteManager.Instance.Load("Trash");
            Delete.spriteState = deleteSpriteState;
            Delete.image.sprite = ApplicationSpriteManager.Instance.Load("Trash");

            sliderLeftRectTransform = SliderLeftImage.GetComponent<RectTransform>();
            sliderRightRectTransform = SliderRightImage.GetComponent<RectTransform>();


            // Both sliders are initialised from this clip, so MicrophoneController needs a
            // selected clip before the panel starts.
            UserSoundClip usc = MicrophoneController.Instance.selectedUserSoundClip;
            
            SliderLeftImage.sprite = ApplicationSpriteManager.Instance.Load("SliderHandleRight");

            SliderLeft.minValue = 0;
            SliderLeft.maxValue = MicrophoneController.Instance.MicrophoneModel.UserRecordingLength;
            SliderLeft.value = usc.beginTime;

            // The right slider works in negated seconds. With a recording length of 10 and an end
            // time of 8, its range is -10 to 0 and its value is -8, so Mathf.Abs of the value
            // gives back the end time.
            SliderRightImage.sprite = ApplicationSpriteManager.Instance.Load("SliderHandleLeft");

            SliderRight.maxValue = 0;
            SliderRight.minValue = -MicrophoneController.Instance.MicrophoneModel.UserRecordingLength;
            SliderRight.value = -usc.endTime;

            // The resize flag is raised only after both sliders hold the clip's values, so resizes
            // requested during setup are skipped and the call below sizes the overlay once.
            ResetButtonStates();
            readyToResizeOverlay = true;
            ResizeBlueOverlay(usc);
        }

        public void OnSliderLeftChanged()
        {
            MicrophoneController.Instance.selectedUserSoundClip.beginTime = SliderLeft.value;
            // The label shows the model's RecordedClipBeginTime, not the slider value stored just
            // above.
            PlaybackTime.text = FormatPlaybackTime(MicrophoneController.Instance.MicrophoneModel.RecordedClipBeginTime);

            ResizeBlueOverlay(MicrophoneController.Instance.selectedUserSoundClip);

            // Keeps begin no later than end by dragging the right handle along. With end at 5 and
            // begin moved to 6, the right slider becomes -6, so end is 6 as well.
            if(SliderLeft.value > Mathf.Abs(SliderRight.value))
            {
                SliderRight.value = -SliderLeft.value;
            }
        }

        public void OnSliderRightChanged()
        {
            MicrophoneController.Instance.selectedUserSoundClip.endTime = Mathf.Abs(SliderRight.value);

            ResizeBlueOverlay(MicrophoneController.Instance.selectedUserSoundClip);

            // Mirrors the left check: with begin at 4 and end moved to 3, the left slider is set
            // to 3.
            if (Mathf.Abs(SliderRight.value) < SliderLeft.value)
            {
                SliderLeft.value = -SliderRight.value;
            }
        }
        
        void OnDestroy()
        {
            // Stops any playback or recording and resets the buttons when the panel is destroyed.
            OnStop();
        }
        
        void LateUpdate()
        {
            // The waveform is shown only once the controller and its waveform drawer exist and the
            // drawer has produced a texture.
            if (MicrophoneController.Instance && MicrophoneController.Instance.DrawWaveform && MicrophoneController.Instance.DrawWaveform.Texture)
            {
                WaveformDisplay.color = Color.white;
                WaveformDisplay.texture = MicrophoneController.Instance.DrawWaveform.Texture;
            }

            if (MicrophoneController.Instance.playbackAudioSource.isPlaying)
            {
                // The time shown is the model's clip begin plus the AudioSource position, so a
                // clip trimmed to start at 2 s reads 2.5 s after half a second of playback.
                PlaybackTime.text = FormatPlaybackTime(MicrophoneController.Instance.MicrophoneModel.RecordedClipBeginTime + MicrophoneController.Instance.playbackAudioSource.time);
            }
            else if (MicrophoneController.Instance.IsRecording)
            {
                UpdateRecordingTimer();
            }
        }

        // Update the playback timer to show time elapsed during recording
        public void UpdateRecordingTimer()
        {
            // Return the minimum of the recording time and user recording length.
            float min = Mathf.Min((float) (System.DateTime.Now - MicrophoneController.Instance.RecordingStarted).TotalSeconds, MicrophoneController.Instance.MicrophoneModel.UserRecordingLength);
            // The elapsed time comes from DateTime.Now, so it follows wall-clock time rather than
            // frame time.
            PlaybackTime.text = FormatPlaybackTime(min);
        }

        private string FormatPlaybackTime(float time)
        {
            // Worked example: 3.75 gives 3 seconds and 75 hundredths, and floor(75 × 0.6) = 45, so
            // the text is "00 : 03 : 45".
            int seconds = Mathf.FloorToInt(time);

            // Get the milliseconds, but compress it from 100 to 60.
            int milliseconds = Mathf.FloorToInt(Mathf.FloorToInt(time%1 *100) * 0.6f); 

            // The first field is always "00". The "00" format pads to two digits but never
            // truncates, so 125 seconds prints as 125.
            return "00 : " + seconds.ToString("00") + " : " + milliseconds.ToString("00");
        }


        // delete sequence
        public void OnDeletePrompt()
        {
            // Only shows the confirmation prompt; OnDelete performs the removal.
            DeletePrompt.SetActive(true);
        }

        public void OnDelete()
        {
            // Closes the enclosing DialogPanel before deleting the selected clip through
            // MicrophoneController.
            GetComponentInParent<DialogPanel>().CloseDialog();
            MicrophoneController.Instance.DeleteUserSoundClip(MicrophoneController.Instance.selectedUserSoundClip);
        }



        // actions
        public void OnRecord()
        {
            // The adorner panel is found by a scene search on every call.
            Utils.ExtDebug.Log("Activating the adorner overlay");
            
            (FindObjectOfType(typeof(AudioPreviewAdornerPanel)) as AudioPreviewAdornerPanel).overlay.SetActive(true);

            AnalyticsLogger.Instance.AddAdobeLoggerAction(() =>
            {
                AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.MicrophoneStartRecording();
            });

            // Record is tinted as pressed, and the playback button is turned into a stop button,
            // so the next press on it takes onPlayBackButton's stop branch.
            Record.image.color = pressedColor;
            Playback.image.color = activeColor;
            Playback.image.sprite = ApplicationSpriteManager.Instance.Load("Stop");

            playing = true;
            // A new recording resets the trim to the full range, from 0 to
            // Consts.UserRecordingLength.
            SliderLeft.value = 0;
            SliderRight.value = -Consts.UserRecordingLength;
            MicrophoneController.Instance.RecordForSeconds(ResetButtonStates, false);
        }

        public void onPlayBackButton()
        {
            // OnRecord also sets playing, so a press during a recording stops it rather than
            // starting playback.
            if (playing)
            {
                OnStop();
                Playback.image.sprite = ApplicationSpriteManager.Instance.Load("Playback");
                playing = false;
            }
            else
            {
                OnPlayback();
                Playback.image.sprite = ApplicationSpriteManager.Instance.Load("Stop");
                playing = true;
            }

        }

        public void OnPlayback()
        {
            Utils.ExtDebug.Log("Activating the adorner overlay");

            (FindObjectOfType(typeof(AudioPreviewAdornerPanel)) as AudioPreviewAdornerPanel).overlay.SetActive(true);

            AnalyticsLogger.Instance.AddAdobeLoggerAction(() =>
            {
                AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.MicrophonePlayRecording();
            });


            Record.image.color = disabledColor;
            // Record stays disabled until ResetButtonStates runs, either from the playback
            // callback or from OnStop.
            Record.interactable = false;
            MicrophoneController.Instance.PlaybackSound(ResetButtonStates);
        }

        public void OnStop()
        {
            // The null-conditional lets OnStop finish when no adorner panel is found.
            Utils.ExtDebug.Log("Deactivating the adorner overlay");
            (FindObjectOfType(typeof(AudioPreviewAdornerPanel)) as AudioPreviewAdornerPanel)?.overlay.SetActive(false);

            AnalyticsLogger.Instance.AddAdobeLoggerAction(() =>
            {
                AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.MicrophoneStopRecording();
            });

            Record.image.color = disabledColor;
            Record.interactable = true;
            Playback.image.color = activeColor;

            // Guarded because OnStop also runs from OnDestroy, when the controller may already be
            // gone.
            if(MicrophoneController.Instance != null)
            {
                MicrophoneController.Instance.ResumeListening();
            }

            ResetButtonStates();
        }

        private void ResizeBlueOverlay(UserSoundClip usc)
        {
            if (!readyToResizeOverlay)
                return;

            // Centres the overlay halfway between the two handles in world space. The width is
            // then the handles' x distance measured in the overlay's local space, and the height
            // is kept.
            BlueOverlay.position = (sliderRightRectTransform.position + sliderLeftRectTransform.position) * 0.5f;

            BlueOverlay.sizeDelta = new Vector2(BlueOverlay.InverseTransformPoint(sliderRightRectTransform.position).x - BlueOverlay.InverseTransformPoint(sliderLeftRectTransform.position).x, BlueOverlay.sizeDelta.y);
            // The waveform is redrawn for the clip's current begin-to-end range on every resize.
            MicrophoneController.Instance.DrawWaveform.DrawWaveformToTexture(usc.beginTime, usc.endTime);
        }

        public void ResetButtonStates()
        {
            if (Record != null)
            {
                Record.interactable = true;
                Record.image.color = activeColor;
            }

            if (Playback != null && MicrophoneController.Instance.recordingAudioSource)
            {
                // Playback is enabled only when the recording source has a clip with more than one
                // sample, so a missing or one-sample clip leaves it disabled.
                Playback.interactable = MicrophoneController.Instance.recordingAudioSource.clip != null && MicrophoneController.Instance.recordingAudioSource.clip.samples > 1;
                Playback.image.color = Playback.interactable ? activeColor : disabledColor;
                Playback.image.sprite = ApplicationSpriteManager.Instance.Load("Playback");
            }

            if (Stop != null)
            {
                Stop.interactable = false;
                Stop.image.color = disabledColor;
            }
            // Cleared here because this method is also the completion callback for both recording
            // and playback.
            playing = false;

        }

        /// <summary>
        /// Stays false until Start has set up the sliders; ResizeBlueOverlay does nothing while it
        /// is false.
        /// </summary>
        private bool readyToResizeOverlay;
        /// <summary>
        /// Set by OnRecord or when playback starts, and cleared on stop; it picks
        /// onPlayBackButton's branch.
        /// </summary>
        private bool playing; 
    }

}
