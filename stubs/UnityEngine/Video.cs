// Stand-in for the Unity engine API: UnityEngine.Video.VideoPlayer. No video is decoded: a local file that exists
// is "prepared" on the next frame and then plays for a fixed second of 30 frames, raising the player's events.
using System;
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }
    public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }

    public sealed class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        const float FrameRate = 30f;
        AudioSource[] targetAudio = new AudioSource[1];
        bool preparing;
        bool prepared;
        float playFrom = -1f;
        float playedBefore;

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        public string url { get; set; }
        public VideoSource source { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public VideoAspectRatio aspectRatio { get; set; }
        public ushort controlledAudioTrackCount { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        /// <summary>
        /// Always 30 once prepared, whatever the file; Unity reports the clip's real frame count.
        /// </summary>
        public ulong frameCount => prepared ? (ulong)FrameRate : 0UL;
        public bool isPlaying => playFrom >= 0f;

        float Played => playedBefore + (isPlaying ? Time.time - playFrom : 0f);

        public long frame
        {
            get => prepared ? Math.Min((long)(Played * FrameRate), (long)frameCount) : -1;
            set
            {
                playedBefore = value / FrameRate;
                if (isPlaying)
                    playFrom = Time.time;
            }
        }

        /// <summary>
        /// Ignored here; in Unity it turns the given audio track on or off.
        /// </summary>
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) => targetAudio[trackIndex] = source;
        public AudioSource GetTargetAudioSource(ushort trackIndex) => targetAudio[trackIndex];

        public void Prepare() => preparing = !prepared;

        /// <summary>
        /// An unprepared player only starts preparing here; Unity would then begin playback once
        /// preparation completes, which this stub does not.
        /// </summary>
        public void Play()
        {
            if (!prepared)
                Prepare();
            else if (!isPlaying)
                playFrom = Time.time;
        }

        public void Pause()
        {
            if (!isPlaying)
                return;
            playedBefore = Played;
            playFrom = -1f;
        }

        void Update()
        {
            if (preparing)
            {
                preparing = false;
                string path = url != null && url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    errorReceived?.Invoke(this, "Cannot read file.");
                    return;
                }
                prepared = true;
                prepareCompleted?.Invoke(this);
            }
            else if (isPlaying && Played >= frameCount / FrameRate)
            {
                playedBefore = 0f;
                playFrom = isLooping ? Time.time : -1f;
                loopPointReached?.Invoke(this);
            }
        }
    }
}
