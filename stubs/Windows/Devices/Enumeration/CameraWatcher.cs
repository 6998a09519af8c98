// Stand-in for the part of Windows.Devices.Enumeration that the camera process (CameraProcess) calls: a
// watcher by device class. A video capture watcher watches the devices that
// MediaDevice.GetVideoCaptureSelector selects; this machine has none.
namespace Windows.Devices.Enumeration
{
    public enum DeviceClass { VideoCapture = 4 }

    public partial class DeviceInformation
    {
        public static DeviceWatcher CreateWatcher(DeviceClass deviceClass)
        {
            return new DeviceWatcher(Windows.Media.Devices.MediaDevice.GetVideoCaptureSelector());
        }
    }
}
