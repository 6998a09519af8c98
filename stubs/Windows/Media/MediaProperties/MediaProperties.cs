// Stand-in for Windows.Media.MediaProperties (WinRT): the members the camera process (006) calls.
namespace Windows.Media.MediaProperties
{
    public enum VideoEncodingQuality { Auto, HD1080p, HD720p, Wvga, Ntsc, Pal, Vga, Qvga }

    public class ImageEncodingProperties
    {
        public string Subtype { get; private set; }

        public static ImageEncodingProperties CreateJpeg()
        {
            return new ImageEncodingProperties { Subtype = "JPEG" };
        }
    }

    public class MediaEncodingProfile
    {
        public string Container { get; private set; }
        public VideoEncodingQuality Quality { get; private set; }

        public static MediaEncodingProfile CreateMp4(VideoEncodingQuality quality)
        {
            return new MediaEncodingProfile { Container = "MPEG4", Quality = quality };
        }
    }
}
