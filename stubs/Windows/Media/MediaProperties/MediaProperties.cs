// Stand-in for Windows.Media.MediaProperties (WinRT): the members the camera process (CameraProcess) calls.
namespace Windows.Media.MediaProperties
{
    public enum VideoEncodingQuality { Auto }

    public class ImageEncodingProperties
    {
        public static ImageEncodingProperties CreateJpeg()
        {
            return new ImageEncodingProperties();
        }
    }

    public class MediaEncodingProfile
    {
        public static MediaEncodingProfile CreateMp4(VideoEncodingQuality quality)
        {
            return new MediaEncodingProfile();
        }
    }
}
