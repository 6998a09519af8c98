// Stand-in for Windows.Media.AudioProcessing (WinRT), used by the camera process (CameraProcess).
namespace Windows.Media
{
    public enum AudioProcessing { Default }
}
