/*
 * Keeps one BluetoothDevice per Bluetooth address and drives it from a device watcher. Added
 * creates or revives a device, Updated refreshes its enumeration info, and Removed marks an
 * advertising device as gone. The same dictionary is the lock for the watcher field, so starting
 * and stopping a scan cannot interleave. ConnectToDeviceAsync sets Connecting, awaits the device's
 * own connect, and on any exception cleans up, resets the device to DisconnectedAdvertising and
 * reports the failure. Cancelling and unpair approval are passed on to the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuareNex.Bluetooth.Paired;
using QuareNex.Generic;
using QuareNex.Interfaces;
using Windows.Devices.Enumeration;
using Windows.Devices.Radios;
using Windows.Foundation.Metadata;

namespace QuareNex.Bluetooth
{
    /// <summary>
    /// Scans for Bluetooth LE hubs with a device watcher and connects to them; a device is known
    /// by its Bluetooth address (DeviceId.FromDeviceId).
    /// </summary>
    public class BluetoothDeviceManager : DeviceManager
    {
        private const string Tag = "BLE:BluetoothDeviceManager";

        // Association endpoints of the Bluetooth LE protocol
        private const string BluetoothLEDeviceSelector = "System.Devices.Aep.ProtocolId:=\"{bb7bb05e-5972-42b5-94fc-76eaa7084d49}\"";

        /// <summary>
        /// Keyed by the address that DeviceId.FromDeviceId yields. Updated and Removed events carry
        /// the watcher's id, so they are matched through NativeId instead.
        /// </summary>
        private readonly Dictionary<string, BluetoothDevice> devices = new Dictionary<string, BluetoothDevice>();
        /// <summary>
        /// Non-null exactly while scanning.
        /// </summary>
        private DeviceWatcher watcher;

        public TimeSpan ConnectRequestTimeoutInterval { get; set; } = TimeSpan.FromSeconds(10);

        public TimeSpan PairRequestTimeoutInterval { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Skips the check of the radio through the classic Bluetooth API (set from the host's
        /// .ini), for radios that API does not see.
        /// </summary>
        public static bool DisableBluetoothRadioDongleCheck { get; set; }

        /// <summary>
        /// Connecting without pairing came with the Creators Update (universal API contract 4).
        /// </summary>
        public static bool IsPairlessConnectionSupportedByOS => ApiInformation.IsApiContractPresent("Windows.Foundation.UniversalApiContract", 4);

        /// <summary>
        /// A Bluetooth adapter that supports Low Energy and whose radio is on.
        /// </summary>
        public static bool IsBLESupported
        {
            get
            {
                // With the check disabled, the adapter enumeration below must still find an LE
                // radio that is on.
                if (DisableBluetoothRadioDongleCheck)
                {
                    SdkLogger.I(Tag, "[IsBLESupported] Bluetooth radio dongle check is disabled");
                }
                else if (!QuareNex.Helpers.BluetoothAdapter.IsBLESupportedViaDongleAndTurnedOn)
                {
                    SdkLogger.W(Tag, "[IsBLESupported] Bluetooth radio dongle check failed");
                    return false;
                }

                // .Result blocks the caller until enumeration completes. Every read of this
                // property repeats it.
                var adapters = GattConfiguration.DeviceInformationWrapper.FindAllAsync(QuareNex.Helpers.BluetoothAdapter.GetDeviceSelector(), new string[0]).Result;
                foreach (var adapterInformation in adapters)
                {
                    // Each adapter is disposed after inspection, the matching one too, because
                    // using runs before the return takes effect.
                    using (var adapter = QuareNex.Helpers.BluetoothAdapter.FromIdAsync(adapterInformation.Id).Result)
                    {
                        // The first adapter with LE support and its radio on gives true. With no
                        // adapters, the log reports 0.
                        if (adapter.IsBluetoothLESupported && adapter.BluetoothRadio != null && adapter.BluetoothRadio.State == RadioState.On)
                        {
                            return true;
                        }
                    }
                }
                SdkLogger.W(Tag, $"[IsBLESupported] No Bluetooth LE adapter with its radio on among {adapters.Count} adapters");
                return false;
            }
        }

        public override List<IDevice> AllDevices
        {
            get
            {
                lock (devices)
                {
                    // A copy taken under the lock, so later watcher events do not change what the
                    // caller holds.
                    return devices.Values.Cast<IDevice>().ToList();
                }
            }
        }

        public override Task ScanAsync()
        {
            lock (devices)
            {
                // A repeated call while a watcher runs does nothing. Devices arrive later through
                // Added, so nothing is awaited.
                if (watcher != null)
                {
                    return Task.CompletedTask;
                }
                SdkLogger.I(Tag, "[ScanAsync] Start scanning");
                // Requests each endpoint's address and connection flag along with its information.
                watcher = DeviceInformation.CreateWatcher(BluetoothLEDeviceSelector, new[] { "System.Devices.Aep.DeviceAddress", "System.Devices.Aep.IsConnected" }, DeviceInformationKind.AssociationEndpoint);
                watcher.Added += WatcherOnAdded;
                watcher.Updated += WatcherOnUpdated;
                watcher.Removed += WatcherOnRemoved;
                watcher.Start();
            }
            return Task.CompletedTask;
        }

        public override void StopScanning()
        {
            lock (devices)
            {
                if (watcher == null)
                {
                    return;
                }
                SdkLogger.I(Tag, "[StopScanning] Stop scanning");
                // Handlers are detached before Stop, so events from the stopped watcher are no
                // longer handled.
                watcher.Added -= WatcherOnAdded;
                watcher.Updated -= WatcherOnUpdated;
                watcher.Removed -= WatcherOnRemoved;
                watcher.Stop();
                watcher = null;
            }
        }

        private void WatcherOnAdded(DeviceWatcher sender, Windows.Devices.Enumeration.DeviceInformation information)
        {
            string deviceId;
            try
            {
                // An id that yields no address is logged and skipped.
                deviceId = QuareNex.Helpers.DeviceId.FromDeviceId(information.Id);
            }
            catch (Exception exception)
            {
                SdkLogger.W(Tag, $"[WatcherOnAdded] Ignoring {information.Id}: {exception.Message}");
                return;
            }

            BluetoothDevice device;
            lock (devices)
            {
                // An address seen for the first time gets a new device from the Factory, stored
                // under that address.
                if (!devices.TryGetValue(deviceId, out device))
                {
                    device = QuareNex.Factory.Factory.CreateBluetoothDevice(deviceId, new QuareNex.Wrapper.DeviceInformation(information), this);
                    devices[deviceId] = device;
                }
                else if (device.ConnectState == DeviceState.DisconnectedNotAdvertising)
                {
                    // A device that had disappeared takes the new info, which also makes it
                    // DisconnectedAdvertising again.
                    device.UpdateNativeDevice(new QuareNex.Wrapper.DeviceInformation(information));
                }
                else
                {
                    // Devices that are advertising, connecting or connected raise no new
                    // appearance, so repeated Added events are reported once.
                    return;
                }
            }
            SdkLogger.I(Tag, $"[WatcherOnAdded] Device appeared: {deviceId} ({information.Name})");
            // Delegates are called outside the lock.
            NotifyDelegates(d => d.DeviceDidAppear(this, device));
        }

        private void WatcherOnUpdated(DeviceWatcher sender, DeviceInformationUpdate update)
        {
            var device = FindByNativeId(update.Id);
            if (device != null)
            {
                // Ids of unknown devices are ignored.
                device.UpdateNativeDevice(update);
            }
        }

        private void WatcherOnRemoved(DeviceWatcher sender, DeviceInformationUpdate update)
        {
            var device = FindByNativeId(update.Id);
            // Only a disconnected, advertising device can disappear. A connected hub that stops
            // advertising keeps its state.
            if (device == null || device.ConnectState != DeviceState.DisconnectedAdvertising)
            {
                return;
            }
            // A later Added for the same address revives it through UpdateNativeDevice.
            device.ConnectState = DeviceState.DisconnectedNotAdvertising;
            SdkLogger.I(Tag, $"[WatcherOnRemoved] Device disappeared: {device.DeviceId}");
            NotifyDelegates(d => d.DeviceDidDisappear(this, device));
        }

        private BluetoothDevice FindByNativeId(string nativeId)
        {
            lock (devices)
            {
                return devices.Values.FirstOrDefault(d => d.NativeId == nativeId);
            }
        }

        public override async Task ConnectToDeviceAsync(IDevice device)
        {
            // Devices of other kinds are ignored without a log entry.
            var bluetoothDevice = device as BluetoothDevice;
            if (bluetoothDevice == null)
            {
                return;
            }
            // A device already in progress or connected is not connected twice.
            if (bluetoothDevice.ConnectState == DeviceState.Connecting || bluetoothDevice.ConnectState == DeviceState.Interrogating || bluetoothDevice.ConnectState == DeviceState.InterrogationFinished)
            {
                SdkLogger.W(Tag, $"[ConnectToDeviceAsync] Device {device.DeviceId} is already connecting or connected");
                return;
            }

            // Set before the await, so a Disconnect in this window cancels instead of being
            // ignored.
            bluetoothDevice.ConnectState = DeviceState.Connecting;
            NotifyDelegates(d => d.WillStartConnectingToDevice(this, device));
            try
            {
                // A cancelled connection surfaces as an exception here and goes through the same
                // catch as any other failure.
                await bluetoothDevice.ConnectAsync();
            }
            catch (Exception exception)
            {
                SdkLogger.E(Tag, $"[ConnectToDeviceAsync] Failed to connect to device {device.DeviceId}: {exception.Message}");
                // CleanUp runs first, so services are reported removed before the state resets and
                // the device can be connected again.
                bluetoothDevice.CleanUp();
                bluetoothDevice.ConnectState = DeviceState.DisconnectedAdvertising;
                NotifyDelegates(d => d.DidFailToConnectToDevice(this, device, false));
            }
        }

        public override void CancelDeviceConnection(IDevice device)
        {
            (device as BluetoothDevice)?.Disconnect();
        }

        public override void SetUnpairApproval(IDevice device, bool approve)
        {
            // Only the paired kind has an unpair approval; other devices are logged and skipped.
            var pairedDevice = device as BluetoothDevicePaired;
            if (pairedDevice == null)
            {
                SdkLogger.W(Tag, $"[SetUnpairApproval] Device {device.DeviceId} is not connected through pairing");
                return;
            }
            pairedDevice.ApproveUnpair(approve);
        }
    }
}
