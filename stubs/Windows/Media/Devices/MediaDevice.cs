// Stand-in for Windows.Media.Devices (WinRT): the members the camera process (CameraProcess) calls. This
// machine has no microphone, so the default audio capture id is empty.
namespace Windows.Media.Devices
{
    public enum AudioDeviceRole { Default }

    public static class MediaDevice
    {
        public static string GetDefaultAudioCaptureId(AudioDeviceRole role)
        {
            return "";
        }

        /// <summary>
        /// The query that selects video capture devices.
        /// </summary>
        public static string GetVideoCaptureSelector()
        {
            return "System.Devices.InterfaceClassGuid:=\"{e5323777-f976-4f5b-9b55-b94699c46e44}\" AND System.Devices.InterfaceEnabled:=System.StructuredQueryType.Boolean#True";
        }
    }
}
