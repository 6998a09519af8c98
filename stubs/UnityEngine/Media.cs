// Stand-in for the Unity engine API: textures, sprites and audio as plain data (pixel and sample buffers),
// AudioSource play state and Microphone (one device that records the loudness it is told to hear). Images
// are decoded and encoded with System.Drawing; nothing is drawn or heard.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    /// <summary>
    /// Images, sprites and sound are kept as plain buffers in memory. Textures hold a Color32 array
    /// that LoadImage fills and EncodeToJPG writes out through System.Drawing, flipping the rows
    /// each way because a bitmap runs top down. Clips hold interleaved floats, which Microphone
    /// fills with a square wave as real time passes. AudioSource only tracks when it started.
    /// </summary>
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    // Pixels are stored row by row from the bottom row up, as the engine orders them.
    public sealed class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        /// <summary>
        /// The format, mipChain and linear arguments are ignored, so every texture here holds one
        /// level of 32-bit RGBA starting all zero, unlike Unity, where the format decides what is
        /// stored and a mip chain is built.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        internal override Object CloneAsset()
        {
            var copy = (Texture2D)base.CloneAsset();
            copy.pixels = (Color32[])pixels.Clone();
            return copy;
        }

        public Color[] GetPixels() => GetPixels(0, 0, width, height, 0);

        // A block of the given mip level (level n is the texture sampled every 2^n pixels).
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel = 0)
        {
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                {
                    int px = Math.Min((x + i) << miplevel, width - 1), py = Math.Min((y + j) << miplevel, height - 1);
                    result[j * blockWidth + i] = pixels[py * width + px];
                }
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length < pixels.Length)
                throw new ArgumentException("SetPixels: the array holds " + colors.Length + " colours, the texture " + pixels.Length + " pixels.");
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = colors[i];
        }

        /// <summary>
        /// Both overloads do nothing in this stub and the pixels stay readable, unlike Unity, which
        /// uploads them to the graphics card here, rebuilds mips when asked and, with
        /// makeNoLongerReadable, drops the readable copy so later reads fail.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

        // Copies from RenderTexture.active; nothing is rendered, so the pixels read are opaque black.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int j = 0; j < (int)source.height && destY + j < height; j++)
                for (int i = 0; i < (int)source.width && destX + i < width; i++)
                    pixels[(destY + j) * width + destX + i] = new Color32(0, 0, 0, 255);
        }

        public bool LoadImage(byte[] data) => LoadImage(data, false);

        /// <summary>
        /// markNonReadable is ignored, unlike Unity, where true leaves the loaded texture
        /// unreadable; when decoding throws ArgumentException, the size and pixels are left as they
        /// were.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            try
            {
                using (var stream = new MemoryStream(data))
                using (var bitmap = new Bitmap(stream))
                {
                    int w = bitmap.Width, h = bitmap.Height;
                    var bytes = new byte[w * h * 4];
                    BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    for (int row = 0; row < h; row++)
                        Marshal.Copy(bits.Scan0 + row * bits.Stride, bytes, row * w * 4, w * 4);
                    bitmap.UnlockBits(bits);
                    width = w;
                    height = h;
                    pixels = new Color32[w * h];
                    for (int y = 0; y < h; y++)
                        for (int x = 0; x < w; x++)
                        {
                            int o = ((h - 1 - y) * w + x) * 4;
                            pixels[y * w + x] = new Color32(bytes[o + 2], bytes[o + 1], bytes[o], bytes[o + 3]);
                        }
                    return true;
                }
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        public byte[] EncodeToJPG() => EncodeToJPG(75);

        public byte[] EncodeToJPG(int quality)
        {
            ImageCodecInfo jpeg = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
            var parameters = new EncoderParameters(1);
            parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
            return Encode(s => ToBitmap().Save(s, jpeg, parameters));
        }

        static byte[] Encode(Action<Stream> save)
        {
            using (var stream = new MemoryStream())
            {
                save(stream);
                return stream.ToArray();
            }
        }

        Bitmap ToBitmap()
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            var bytes = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    int o = ((height - 1 - y) * width + x) * 4;
                    bytes[o] = c.b;
                    bytes[o + 1] = c.g;
                    bytes[o + 2] = c.r;
                    bytes[o + 3] = c.a;
                }
            BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int row = 0; row < height; row++)
                Marshal.Copy(bytes, row * width * 4, bits.Scan0 + row * bits.Stride, width * 4);
            bitmap.UnlockBits(bits);
            return bitmap;
        }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }

        public void Release() { }
        public void DiscardContents() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }

    // Samples are interleaved by channel; offsets count sample frames and wrap around the clip, as in the engine.
    public sealed class AudioClip : Object
    {
        float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        internal override Object CloneAsset()
        {
            var copy = (AudioClip)base.CloneAsset();
            copy.data = (float[])data.Clone();
            return copy;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            if (this.data.Length == 0)
                return false;
            for (int i = 0; i < data.Length; i++)
                data[i] = this.data[(offsetSamples * channels + i) % this.data.Length];
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (this.data.Length == 0)
                return false;
            for (int i = 0; i < data.Length; i++)
                this.data[(offsetSamples * channels + i) % this.data.Length] = data[i];
            return true;
        }

        // Reads a PCM WAV file (8, 16 or 32 bit, or 32 bit float); null when it is not one.
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            using (var r = new BinaryReader(new MemoryStream(wav)))
            {
                if (wav.Length < 12 || new string(r.ReadChars(4)) != "RIFF")
                    return null;
                r.ReadInt32();
                if (new string(r.ReadChars(4)) != "WAVE")
                    return null;
                int format = 0, channels = 1, rate = 0, bits = 16;
                while (r.BaseStream.Position + 8 <= wav.Length)
                {
                    string id = new string(r.ReadChars(4));
                    int size = r.ReadInt32();
                    long next = r.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        format = r.ReadInt16();
                        channels = r.ReadInt16();
                        rate = r.ReadInt32();
                        r.ReadInt32();
                        r.ReadInt16();
                        bits = r.ReadInt16();
                    }
                    else if (id == "data")
                    {
                        int count = size / (bits / 8);
                        AudioClip clip = Create(name, count / channels, channels, rate, false);
                        for (int i = 0; i < count; i++)
                            clip.data[i] = format == 3 ? r.ReadSingle() : bits == 8 ? (r.ReadByte() - 128) / 128f : bits == 16 ? r.ReadInt16() / 32768f : r.ReadInt32() / 2147483648f;
                        return clip;
                    }
                    r.BaseStream.Position = next;
                }
                return null;
            }
        }
    }

    // Playing lasts the clip's length (forever when looping), measured in real time.
    public sealed class AudioSource : Behaviour
    {
        bool playing;
        float startedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        float Elapsed => Time.realtimeSinceStartup - startedAt;

        public bool isPlaying => playing && clip != null && (loop || Elapsed < clip.length);

        public float time
        {
            get => isPlaying ? (clip.length > 0f ? Elapsed % clip.length : 0f) : 0f;
            set => startedAt = Time.realtimeSinceStartup - value;
        }

        public void Play()
        {
            playing = true;
            startedAt = Time.realtimeSinceStartup;
        }

        public void Stop() => playing = false;

        // As the engine does: a temporary object plays the clip and is destroyed when it ends.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            var source = new GameObject("One shot audio").AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            Object.Destroy(source.gameObject, clip.length);
        }
    }

    // One device; a recording is a clip whose write position advances in real time, filled as it advances
    // with what the device hears: a square wave of the peak in Loudness (0, silence, at first).
    public static class Microphone
    {
        static AudioClip recording;
        static bool looping;
        static float startedAt;
        static int heardUpTo;

        /// <summary>The peak (0..1) of the sound around the device, as the start's input sets it.</summary>
        public static float Loudness;

        public static string[] devices => new[] { "Microphone" };

        /// <summary>
        /// The device name is ignored and one static recording is shared, so a second Start
        /// replaces the first, unlike Unity, which records from the named device, or from the
        /// default one for null.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            recording = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            looping = loop;
            startedAt = Time.realtimeSinceStartup;
            heardUpTo = 0;
            return recording;
        }

        public static void End(string deviceName)
        {
            if (recording != null)
                Hear();
            recording = null;
        }

        public static bool IsRecording(string deviceName) => recording != null && (looping || Recorded < recording.samples);

        public static int GetPosition(string deviceName)
        {
            if (recording == null)
                return 0;
            Hear();
            int recorded = Recorded;
            return looping ? recorded % recording.samples : Math.Min(recorded, recording.samples);
        }

        // Writes what was heard since the last write into the recording, wrapping round a looping one.
        static void Hear()
        {
            int upTo = looping ? Recorded : Math.Min(Recorded, recording.samples);
            var heard = new float[Math.Min(upTo - heardUpTo, recording.samples)];
            for (int i = 0; i < heard.Length; i++)
                heard[i] = i % 2 == 0 ? Loudness : -Loudness;
            if (heard.Length > 0)
                recording.SetData(heard, heardUpTo % recording.samples);
            heardUpTo = upTo;
        }

        static int Recorded => (int)((Time.realtimeSinceStartup - startedAt) * recording.frequency);
    }
}
