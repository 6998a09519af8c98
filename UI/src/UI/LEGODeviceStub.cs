using ZenvaRio;

namespace UI
{
    /// <summary>
    /// A device that no hub stands behind, with a given name, battery level and state; the editor
    /// fills the hub list with these so every state can be seen without hardware.
    /// </summary>
    public class LEGODeviceStub : LEGODevice
    {
        public LEGODeviceStub(string deviceID, string deviceName, int batteryLevel, DeviceState state) : base(deviceID)
        {
            UpdateDeviceData(new DeviceContainer { DeviceID = deviceID, DeviceName = deviceName, BatteryLevel = batteryLevel });
            State = state;
        }
    }
}
