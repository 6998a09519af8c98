/*
 * Records from the device microphone into Unity AudioSources and keeps a list of user sound clips,
 * where each clip's slot index matches the two-digit number in its name. Awake builds three
 * AudioSources: one takes timed recordings, one holds a looping one-second listening clip for the
 * volume meter, and one plays cropped takes. A timed recording or playback is finished by a
 * coroutine that runs the callback and then calls Stop. Stop ends the microphone, writes the
 * recorded clip into the selected slot and, when asked, restarts the listening loop that Update
 * samples for the volume display. Deleted clips leave null slots so that indices stay stable, and
 * serialization converts between these slots and SerializedUserClip records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Model;
using Model.Project;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace UI
{
    // Singleton wrapper around the microphone model that handles recording states by sending the model the correct events
    public class MicrophoneController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake without checking for an existing instance, so Instance returns the
        /// controller that ran Awake most recently.
        /// </summary>
        private static MicrophoneController instance;
        /// <summary>
        /// Slots are indexed by the number in each clip's name, so UserClip_03 sits at index 3. A
        /// slot holds null after deletion or when restored data skips that number, so every reader
        /// here skips nulls.
        /// </summary>
        public List<UserSoundClip> userSoundClips = new List<UserSoundClip>();
        /// <summary>
        /// True only between the public RecordForSeconds and the next StopAndReset. ClipToUse reads
        /// it to choose which source's clip the volume meter samples.
        /// </summary>
        public bool IsRecording;
        public DateTime RecordingStarted;
        private const string BuiltInMicrophoneName = "";
        public Text VolumeText;
        public Image Image;
        /// <summary>
        /// Holds Time.timeSinceLevelLoad of the last volume sample. Update compares it with
        /// Consts.VolumeIntervalInSeconds to limit how often it meters.
        /// </summary>
        private float lastVolumeTime;
        public AudioSource recordingAudioSource;
        public AudioSource volumeAudioSource;
        public AudioSource playbackAudioSource;
        public DrawWaveform DrawWaveform;
        /// <summary>
        /// Stop writes the finished recording into this slot and PlaybackSound plays it.
        /// SelectUserSound sets it and DeleteUserSoundClip clears it.
        /// </summary>
        public UserSoundClip selectedUserSoundClip;
        /// <summary>
        /// Invoked 0.2 seconds after each StopAndReset by the ResetAdorner coroutine.
        /// </summary>
        public Action RecordingEnded;


        // Public methods otherwise hidden behind singleton
        public static MicrophoneController Instance
        { get { return instance; } }

        public void UpdateDisplayedVolume()
        {
            // The fill is the model volume divided by ten, so a volume of 5 fills half the image.
            // The text shows the same value rounded to a whole number.
            Image.fillAmount = MicrophoneModel.CalculateVolume() / 10.0f;
            VolumeText.text  = MicrophoneModel.CalculateVolume().ToString("0");
        }

        public IMicrophoneModel MicrophoneModel { get; private set; }

        // Interface

        private bool RecordingDevicePresent()
        {
            if (Microphone.devices.Length > 0)
            {
                return true;
            }

            return false;
        }

        private void Awake()
        {
            instance                      = this;
            MicrophoneModel               = new MicrophoneModel();
            recordingAudioSource          = gameObject.AddComponent<AudioSource>();
            volumeAudioSource             = gameObject.AddComponent<AudioSource>();
            playbackAudioSource           = gameObject.AddComponent<AudioSource>();
            DrawWaveform                  = gameObject.AddComponent<DrawWaveform>();
            DrawWaveform.AudioSource      = recordingAudioSource;
            // With no microphone the component is disabled, so Unity stops calling Update and the
            // volume meter stops; methods called from elsewhere still run.
            enabled                       = RecordingDevicePresent();
        }

        public void Reset()
        {
            // Stop(true) runs first, so the current take is stored in the selected slot and
            // listening restarts before the model and waveform are replaced.
            Stop(true);
            MicrophoneModel                = new MicrophoneModel();
            recordingAudioSource.clip      = null;
            DrawWaveform.ResetWaveformToTexture();
        }

        // Recording info main methods
        public void RecordForSeconds(Action OnRecordingComplete, bool loop)
        {
            // IsRecording is set before recording starts, so ClipToUse in Update switches the
            // meter to the recording source.
            IsRecording     = true;
            RecordingStarted = DateTime.Now;
            DrawWaveform.StartRecordingRendering();
            // The duration comes from the model's UserRecordingLength, and the callback runs after
            // that many seconds.
            RecordForSeconds(MicrophoneModel.UserRecordingLength, OnRecordingComplete, loop, recordingAudioSource);
        }

        private void RecordForSeconds
            (int seconds, Action OnRecordingComplete, bool loop, AudioSource audioSource)
        {
            // loop goes to both the AudioSource and Microphone.Start. A looping microphone clip
            // wraps around and is overwritten from the start once full.
            audioSource.loop = loop;
            if (RecordingDevicePresent())
            {
                // Without a device the source keeps its previous clip.
                audioSource.clip = Microphone.Start(BuiltInMicrophoneName, loop, seconds, 28000);
            }

            // Without a callback no coroutine starts and nothing calls Stop. The one-second
            // listening loop started by StopAndReset relies on this to keep running until the next
            // stop.
            if (OnRecordingComplete != null)
            {
                StartCoroutine(WaitForSecondsAndCallbackAndStartVolume(seconds, OnRecordingComplete));
            }
        }

        // File main methods
        public void PlaybackSound(Action OnPlaybackComplete)
        {
            // Requires a selected clip. The clip that plays is a new cropped copy, not the stored
            // take.
            playbackAudioSource.clip = GetUserRecordedClipCroppedForPlayback(selectedUserSoundClip.fileName);
            playbackAudioSource.Play();
            // The wait is the clip length rounded up, so a 2.3-second crop waits 3 seconds before
            // the callback and Stop(true).
            StartCoroutine(WaitForSecondsAndCallbackAndStartVolume(Mathf.CeilToInt(playbackAudioSource.clip.length), OnPlaybackComplete));
        }

        // Recording volume main methods

        // Resume means resume recording after stop
        private void Stop(bool resumeListening)
        {
            // StopAndReset ends the microphone first, so recordingAudioSource.clip is complete
            // when it is copied into the slot below.
            StopAndReset(resumeListening);
            
            if (selectedUserSoundClip != null && recordingAudioSource.clip != null)
            {
                selectedUserSoundClip.audioClip = recordingAudioSource.clip;
                selectedUserSoundClip.audioClip.name = selectedUserSoundClip.fileName;
                // Writes the slot back at the clip's own index, so that index must match the
                // clip's position in userSoundClips.
                userSoundClips[selectedUserSoundClip.index] = selectedUserSoundClip;              
            }
            
        }
        
        public void AddUserSoundClip()
        {
            var userSoundClipCount = userSoundClips.Count;
            // No clip is added once the list holds 26 slots, null slots included.
            if (userSoundClipCount >= 26)
            {
                return;
            }
            // Stays negative unless a null slot is found, which means the new clip is appended.
            int indexToOverwrite = Int32.MinValue;
            // The default name uses the current count: with 3 slots the new clip is UserClip_03,
            // which matches the index it takes when appended.
            string cloneName = "UserClip_" + userSoundClipCount.ToString("00");
            for (int i = 0; i < userSoundClips.Count; i++)
            {
                var clip = userSoundClips[i];
                // The first null slot is reused: for [A, null, C] the clip becomes UserClip_01 at
                // index 1.
                if (clip == null)
                {
                    cloneName = "UserClip_" + i.ToString("00");
                    indexToOverwrite = i;
                    break;
                }
            }
            // A placeholder clip. Stop later replaces audioClip with the real recording.
            var clone = AudioClip.Create(cloneName, 1, 1, 3001, false);
            var go = new GameObject(cloneName);
            go.transform.SetParent(gameObject.transform);
            var usc = go.AddComponent<UserSoundClip>();
            // Each clip gets its own child GameObject under this controller.
            usc.Initialize(cloneName, clone, new float[0]);
            if (indexToOverwrite < 0)
            {
                userSoundClips.Add(usc);
                // The keyboard panel receives the slot the clip occupies, passed as both index
                // arguments.
                AdornerManager.Instance.AudioAdornerKeyboard.AddUserSoundToKeyPanel(userSoundClipCount, userSoundClipCount, true);
            }
            else
            {
                userSoundClips[indexToOverwrite] = usc;
                AdornerManager.Instance.AudioAdornerKeyboard.AddUserSoundToKeyPanel(indexToOverwrite,
                    indexToOverwrite, true);
            }
        }

        public void DeleteUserSoundClip(UserSoundClip usc)
        {
            // Slots are set to null rather than removed, so the indices of later clips, which
            // their names encode, stay valid.
            for (int i = 0; i < userSoundClips.Count; i++)
            {
                if (userSoundClips[i] != null && userSoundClips[i].Equals(usc))
                {
                    userSoundClips[i] = null;
                }
            }
            // The keyboard entry is removed by letter index, while the files below are found by
            // project ID and slot index.
            AdornerManager.Instance.AudioAdornerKeyboard.RemoveUserSound(usc.letterIndex);
            var pathForUserSound = PersisterUtilities.GetUserClipPathForProjectID(usc.projectID, usc.index);
            // The clip file and its data file are each deleted only when present.
            if (IOUtil.File.Exists(pathForUserSound))
            {
                IOUtil.File.Delete(pathForUserSound);
            }

            {
                var path = PersisterUtilities.GetUserClipDataPathForProjectID(usc.projectID, usc.index);
                if (IOUtil.File.Exists(path))
                {
                    IOUtil.File.Delete(path);
                }
            }

            // The selection is cleared even when the deleted clip was not the selected one.
            selectedUserSoundClip = null;
        }

        public int Name2DigitIndex(string s)
        {
            // Reads the text after the first underscore, so UserClip_07 gives 7. If that part is
            // not a number, the method throws.
            if (int.TryParse(s.Split('_')[1], out var tryParse))
            {
                return tryParse;
            }

            throw new Exception("Name didn't have digit: " + s);
        }
        public int Letter2DigitIndex(string s)
        {
            // Subtracts the code of 'A' from the first character only, so "A" gives 0 and "C"
            // gives 2.
            return (int) s.ToCharArray()[0] - 65;
        }

        public string Digit2LetterIndex(int i)
        {
            // Inverse of Letter2DigitIndex: 2 gives "C".
            return ((char)(i + 65)).ToString();
        }


        private void StopAndReset(bool resumeListening, bool stopCoroutines = true)
        {
            IsRecording = false;
            // Microphone.End runs before the restart below, because RecordForSeconds calls
            // Microphone.Start on the same device name.
            if (RecordingDevicePresent())
            {
                Microphone.End(BuiltInMicrophoneName);
            }

            if (recordingAudioSource && recordingAudioSource != null)
            {
                recordingAudioSource.Stop();
            }

            if (playbackAudioSource && playbackAudioSource != null)
            {
                playbackAudioSource.Stop();
            }

            if (stopCoroutines)
            {
                // Cancels pending WaitForSecondsAndCallbackAndStartVolume coroutines, so their
                // callbacks never run after a manual stop.
                StopAllCoroutines();
            }

            // Puts the start time one full recording length in the past, so elapsed time measured
            // from it already equals the full length.
            RecordingStarted = DateTime.Now.AddSeconds(-Consts.UserRecordingLength);
            if (resumeListening)
            {
                // Restarts a looping one-second listening clip on volumeAudioSource with no
                // callback. Update samples this clip while not recording.
                RecordForSeconds(1, null, true, volumeAudioSource);
            }

            if (AudioRecordingPanel.Instance)
            {
                AudioRecordingPanel.Instance.UpdateRecordingTimer();
            }
            // Started after StopAllCoroutines, so this delayed RecordingEnded call is not
            // cancelled by it.
            StartCoroutine(ResetAdorner());
        }

        private IEnumerator ResetAdorner()
        {
            yield return new WaitForSeconds(0.2f);
            RecordingEnded?.Invoke();
        }
        

        // Interface
        public void ResumeListening()
        {
            Stop(true);
        }

        public void StopListening()
        {
            Stop(false);
        }

        public Model.Project.SerializedUserClip GetSerializedUserClip(UserSoundClip usc)
        {
            float[] samples = null;
            if (usc.audioClip != null)
            {
                // Makes room for the interleaved samples of every channel: 2 seconds at 10000 Hz
                // stereo is 40000 floats.
                samples = new float[usc.audioClip.samples * usc.audioClip.channels];
                usc.audioClip.GetData(samples, 0);
            }

            // Returns null when the slot has no audio. The begin and end times come from the
            // shared model, and GetSerializedUserClips overwrites them with each clip's own crop.
            return samples == null ? null : new Model.Project.SerializedUserClip
                                       (
                                        samples, usc.audioClip.channels,
                                        usc.audioClip.frequency, MicrophoneModel.RecordedClipBeginTime,
                                        MicrophoneModel.RecordedClipEndTime, usc.audioClip.name);
        }

        public List<Model.Project.SerializedUserClip> GetSerializedUserClips()
        {
            var serializedUserClips = new List<Model.Project.SerializedUserClip>();

            foreach (var usc in userSoundClips)
            {
                if (usc == null)
                {
                    continue;
                }

                var freshlySerialized    = GetSerializedUserClip(usc);
                if (freshlySerialized == null)
                {
                    continue;
                }

                // Replaces the model's times with this clip's crop bounds.
                freshlySerialized.ClipBeginTime = usc.beginTime;
                freshlySerialized.ClipEndTime   = usc.endTime;
                serializedUserClips.Add(freshlySerialized);
            }

            return serializedUserClips;
        }

        public AudioClip GetUserRecordedClipCroppedForPlayback(string clipName)
        {
            ExtDebug.Log("input: " + clipName);
            UserSoundClip currentTakeClipRef = null;
            // Names longer than one character are treated as file names like UserClip_05 and
            // looked up by slot index. Single characters are looked up by letter index.
            if (clipName.Length > 1)
            {
                currentTakeClipRef = userSoundClips[Name2DigitIndex(clipName)];
            }
            else
            {
                currentTakeClipRef = GetUserSoundClip(clipName);
            }

            if (currentTakeClipRef == null)
            {
                ExtDebug.Log("Didn't find any usc with name " + clipName);
                return null;
            }

            var sourceClip  = currentTakeClipRef.audioClip;
            
            if (sourceClip != null)
            {
                var sourceLength = sourceClip.length;
                // Sample frames per second for one channel, the unit that GetData's offset counts
                // in.
                var samplesPerSecond = Mathf.RoundToInt(sourceClip.samples / sourceLength);
                var length      = currentTakeClipRef.endTime - currentTakeClipRef.beginTime;
                var beginTime   = currentTakeClipRef.beginTime;
                float[] newSamples = null;
                // The buffer covers the cropped duration for every channel. At 10000 Hz mono, with
                // beginTime 0.5 and endTime 2.0, it holds 15000 samples read from frame 5000.
                var  occupiedSamples = Mathf.RoundToInt(sourceClip.frequency * sourceClip.channels * length);
                var  offset         = Mathf.RoundToInt(samplesPerSecond * beginTime);
                newSamples = new float[occupiedSamples];
                sourceClip.GetData(newSamples, offset);
                var clipCopy    = AudioClip.Create(currentTakeClipRef.fileName, newSamples.Length, sourceClip.channels, sourceClip.frequency, false);
                clipCopy.SetData(newSamples, 0);
                return clipCopy;   
            }

            return null;
        }

        public void SetUserRecordedClips(List<Model.Project.SerializedUserClip> serializedUserClips)
        {
            // Expects a non-empty list, because the last name after sorting sets the slot count.
            userSoundClips.Clear();
            // Sorting the zero-padded names puts them in numeric order.
            serializedUserClips = serializedUserClips.OrderBy(q => q.ClipName).ToList();
            // The slot count is the highest index plus one, so names 00 and 02 give 3 slots.
            var clipCount = Name2DigitIndex(serializedUserClips[serializedUserClips.Count-1].ClipName) + 1;
            {
                int discardedClipCount = 0;
                for (int i = 0; i < clipCount; i++)
                {
                    // discardedClipCount keeps the serialized index behind i by the number of
                    // gaps, so an unmatched clip is tried again at the next slot.
                    var usc = serializedUserClips[i - discardedClipCount];
                    if (usc == null)
                    {
                        continue;
                    }

                    // Trace for names 00 and 02: i=0 builds 00; i=1 sees 02, adds null and
                    // discards one; i=2 reads index 1 again and builds 02, giving [clip, null,
                    // clip].
                    if (Name2DigitIndex(usc.ClipName) == i)
                    {
                        ExtDebug.Log("Creating usc from serialized");
                        var cloneName = usc.ClipName;
                        var clone = AudioClip.Create(cloneName, usc.Samples.Length, usc.Channels, usc.Frequency, false);
                        clone.SetData(usc.Samples, 0);
                        var go = new GameObject(cloneName);
                        go.transform.SetParent(gameObject.transform);
                        var userSoundClip = go.AddComponent<UserSoundClip>();
                        userSoundClip.Initialize(cloneName, clone, usc.Samples);
                        // The crop bounds from the data are applied after Initialize has received
                        // the full samples.
                        userSoundClip.CropClip(usc.ClipBeginTime, usc.ClipEndTime);
                        userSoundClips.Add(userSoundClip);
                    }
                    else // if not, add an empty clip
                    {
                        userSoundClips.Add(null);
                        discardedClipCount += 1;
                    }
                }
            }
        }

        public void SelectUserSound(string letterIndex)
        {
            foreach (var userSoundClip in userSoundClips)
            {
                if (userSoundClip == null)
                {
                    continue;
                }
                // The first clip with a matching letter becomes selected. If none matches, the
                // previous selection stays.
                if (userSoundClip.letterIndex.Equals(letterIndex))
                {
                    selectedUserSoundClip = userSoundClip;
                    // Until a new recording replaces this clip, Stop copies it back into the same
                    // slot.
                    recordingAudioSource.clip = userSoundClip.audioClip;
                    break;
                }
            }
        }
        public UserSoundClip GetUserSoundClip(string letterIndex)
        {
            foreach (var usc in userSoundClips)
            {
                if (usc == null)
                {
                    continue;
                }
                if (usc.letterIndex.Equals(letterIndex))
                {
                    return usc;
                }
            }

            return null;
        }


        public UserSoundClip GetUserSoundClip(int index)
        {
            // Returns the raw slot, which may be null.
            return userSoundClips[index];
        }

        private IEnumerator WaitForSecondsAndCallbackAndStartVolume(int seconds, Action onTimePassed)
        {
            yield return new WaitForSeconds(seconds);

            if (onTimePassed != null)
            {
                onTimePassed();
            }

            // After the callback, Stop(true) stores the take and restarts listening.
            Stop(true);
        }

        private AudioClip ClipToUse()
        {
            // While not recording, the meter reads the listening loop instead of the take.
            if (!IsRecording)
            {
                return volumeAudioSource.clip;
            }

            return recordingAudioSource.clip;
        }

        private void Update()
        {
            // Samples only in Programming mode, when no video is playing, a clip exists and the
            // microphone is active, and at most once per Consts.VolumeIntervalInSeconds.
            if (Managers.AppManager.Instance.ApplicationMode == ApplicationMode.Programming
                && !VideoPlayerController.Instance.IsPlayingVideo() && ClipToUse() != null && Microphone.IsRecording(BuiltInMicrophoneName)
                && lastVolumeTime + Consts.VolumeIntervalInSeconds < Time.timeSinceLevelLoad)
            {
                lastVolumeTime = Time.timeSinceLevelLoad;
                // The window covers one interval: at 10000 Hz and 0.1 seconds that is 1000
                // samples.
                var samples       = new float[Mathf.RoundToInt(ClipToUse().frequency * Consts.VolumeIntervalInSeconds)];
                ClipToUse().GetData
                (
                    samples,
                    Mathf.Max(0, Microphone.GetPosition(BuiltInMicrophoneName) - samples.Length)
                );
                MicrophoneModel.CalculateVolumeFromSamples (samples);
                UpdateDisplayedVolume();
            }
        }
    }
}
