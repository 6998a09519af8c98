using QuareNex.Bluetooth;
using QuareNex.Wrapper;

namespace QuareNex.Factory
{
    /// <summary>
    /// Makes the paired or the pairless kind of device and service.
    /// </summary>
    internal interface IFactory
    {
        BluetoothDevice CreateBluetoothDevice(string deviceId, IDeviceInformation standartDevice, BluetoothDeviceManager deviceManager);
        GattDeviceService CreateGattDeviceService(Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService gattDeviceService);
    }
}
