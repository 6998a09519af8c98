// Stand-in for Windows.Devices.Bluetooth (WinRT): a Bluetooth LE device object for one simulated
// hub in range. Asking for its GATT services connects to the hub.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Hub = SimulatedHub.Hub;
using Hubs = SimulatedHub.Hubs;

namespace Windows.Devices.Bluetooth
{
    public enum BluetoothConnectionStatus { Disconnected, Connected }

    public enum BluetoothCacheMode { Cached, Uncached }

    public partial class BluetoothLEDevice : IDisposable
    {
        internal readonly Hub hub;

        public event TypedEventHandler<BluetoothLEDevice, object> ConnectionStatusChanged;

        private BluetoothLEDevice(Hub hub)
        {
            this.hub = hub;
            hub.Attach(this);
        }

        public static Task<BluetoothLEDevice> FromBluetoothAddressAsync(ulong bluetoothAddress)
        {
            var hub = Hubs.Find(bluetoothAddress);
            return Task.FromResult(hub != null ? new BluetoothLEDevice(hub) : null);
        }

        public static Task<BluetoothLEDevice> FromIdAsync(string deviceId)
        {
            var hub = Hubs.FromId(deviceId);
            return Task.FromResult(hub != null ? new BluetoothLEDevice(hub) : null);
        }

        public DeviceInformation DeviceInformation => Hubs.EndpointInfo(hub);

        public BluetoothConnectionStatus ConnectionStatus => hub.IsConnected ? BluetoothConnectionStatus.Connected : BluetoothConnectionStatus.Disconnected;

        /// <summary>
        /// The services Windows holds for a paired device.
        /// </summary>
        public IReadOnlyList<GattDeviceService> GattServices =>
            hub.IsPaired && !hub.BondLost ? Hub.Table.Keys.Select(uuid => new GattDeviceService(hub, uuid)).ToList() : new List<GattDeviceService>();

        public Task<GattDeviceServicesResult> GetGattServicesAsync()
        {
            hub.Connect();
            return Task.FromResult(new GattDeviceServicesResult(GattCommunicationStatus.Success, Hub.Table.Keys.Select(uuid => new GattDeviceService(hub, uuid)).ToList()));
        }

        internal void RaiseConnectionStatusChanged() => ConnectionStatusChanged?.Invoke(this, null);

        public void Dispose()
        {
            hub.Detach(this);
        }
    }
}
