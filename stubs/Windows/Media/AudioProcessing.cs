// Stand-in for Windows.Media.AudioProcessing (WinRT), used by the camera process (006).
namespace Windows.Media
{
    public enum AudioProcessing { Default }
}
