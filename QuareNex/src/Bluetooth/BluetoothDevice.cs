/*
 * Carries one hub through connecting, interrogation, notifications and teardown. ConnectAsync
 * resets the per-attempt cancellation source and unpair task, then hands over to
 * ConnectSpecificOS. Every read, write and subscription goes through the characteristics
 * dictionary, which FinishConnectingAsync fills and CleanUp empties, so outside a connection
 * writes return false and reads return null. Hub notifications pass through SubscribeAsync's
 * wrapper into handlers that update state and tell device delegates. Attached-IO notifications add
 * and remove services, and input format and value notifications find those services by connect id.
 * A dropped link and a failed disconnect write both end in OnDisconnected, which tears down only
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using QuareNex.Bluetooth.Definitions;
using QuareNex.Commands;
using QuareNex.Generic;
using QuareNex.Helpers;
using QuareNex.Interfaces;
using QuareNex.Wrapper;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;

namespace QuareNex.Bluetooth
{
    /// <summary>
    /// One hub. The paired and pairless kinds find its GATT services (ConnectSpecificOS); this
    /// class then interrogates the hub (FinishConnectingAsync), follows its notifications and
    /// turns the attached IO it announces into services.
    /// </summary>
    public abstract class BluetoothDevice : IDevice
    {
        const string Tag = "BLE:BluetoothDevice";

        /// <summary>
        /// Last enumeration info for the hub. It is replaced by
        /// UpdateNativeDevice(IDeviceInformation) and refreshed in place by the update overload.
        /// </summary>
        internal IDeviceInformation nativeDevice;
        internal readonly BluetoothDeviceManager deviceManager;
        /// <summary>
        /// Replaced on every ConnectAsync. Disconnect cancels it only while the state is Connecting
        /// or Interrogating.
        /// </summary>
        internal CancellationTokenSource cancellationTokenSource_;
        internal CancellationToken cancellationToken_;
        /// <summary>
        /// Recreated for every connection attempt in ConnectAsync.
        /// </summary>
        internal TaskCompletionSource<bool> permitUnpairTask;

        /// <summary>
        /// Also serves as its own lock. AddDelegate keeps out null and duplicate entries.
        /// </summary>
        private readonly List<IDeviceDelegate> delegates = new List<IDeviceDelegate>();
        /// <summary>
        /// Also the lock that makes the state check and change in OnDisconnected atomic. Readers
        /// only ever get copies.
        /// </summary>
        private readonly List<IService> services = new List<IService>();
        /// <summary>
        /// Keyed by full 128-bit UUID. Only FinishConnectingAsync fills it and only CleanUp clears
        /// it.
        /// </summary>
        private readonly Dictionary<Guid, Wrapper.GattCharacteristic> characteristics = new Dictionary<Guid, Wrapper.GattCharacteristic>();
        /// <summary>
        /// Backing field that enumeration updates and hub reads set directly. The Name setter
        /// writes to the hub instead.
        /// </summary>
        private string name;
        private DeviceConnectingState connectingState;

        internal BluetoothDevice(string deviceId, IDeviceInformation standartDevice, BluetoothDeviceManager deviceManager)
        {
            DeviceId = deviceId;
            this.deviceManager = deviceManager;
            // Also sets NativeId and name, and starts the device in DisconnectedAdvertising.
            UpdateNativeDevice(standartDevice);
        }

        public BluetoothLEDevice BLEDevice { get; set; }

        internal DeviceServiceDefinition DeviceServiceDefinition { get; set; }
        internal DeviceInfoServiceDefinition DeviceInfoServiceDefinition { get; set; }
        internal IoServiceDefinition IoServiceDefinition { get; set; }
        internal BluetoothBatteryServiceDefinition BatteryServiceDefinition { get; set; }

        public string DeviceId { get; private set; }

        public string Name
        {
            get { return name; }
            // The new name is not visible at once: ChangeName writes it to the hub asynchronously,
            // and the getter returns the old name until the write succeeds.
            set { ChangeName(value); }
        }

        public DeviceInfo DeviceInfo { get; private set; }
        public bool ButtonPressed { get; private set; }
        public int BatteryLevel { get; private set; }
        public bool LowVoltage { get; private set; }
        /// <summary>
        /// The setter raises no event; the manager and this class make their own delegate calls
        /// around each change.
        /// </summary>
        public DeviceState ConnectState { get; internal set; }

        public DeviceConnectingState ConnectingState
        {
            get { return connectingState; }
            set
            {
                // Returning on an equal value means manager delegates hear only real changes.
                if (connectingState == value) return;
                connectingState = value;
                // Goes to the manager's delegates, not to this device's delegates.
                deviceManager.NotifyDelegates(d => d.DidChangeDeviceConnectingState(deviceManager, this));
            }
        }

        public List<IService> Services
        {
            // A copy taken under the lock, so callers can iterate while notifications add or
            // remove services.
            get { lock (services) return services.ToList(); }
        }

        internal string NativeId { get; private set; }

        public void AddDelegate(IDeviceDelegate deviceDelegate)
        {
            lock (delegates) if (deviceDelegate != null && !delegates.Contains(deviceDelegate)) delegates.Add(deviceDelegate);
        }

        public void RemoveDelegate(IDeviceDelegate deviceDelegate)
        {
            lock (delegates) delegates.Remove(deviceDelegate);
        }

        private void NotifyDelegates(Action<IDeviceDelegate> call)
        {
            IDeviceDelegate[] snapshot;
            // With the snapshot, a delegate can add or remove delegates during the call. A
            // delegate that throws is logged, and the rest still run.
            lock (delegates) snapshot = delegates.ToArray();
            foreach (var deviceDelegate in snapshot)
            {
                try { call(deviceDelegate); }
                catch (Exception exception) { SdkLogger.E(Tag, "Delegate failed: " + exception); }
            }
        }

        internal void UpdateNativeDevice(IDeviceInformation information)
        {
            nativeDevice = information;
            NativeId = information.Id;
            name = information.Name;
            // Any fresh enumeration info makes the device advertising again. The manager passes it
            // only for new devices and for those in DisconnectedNotAdvertising.
            ConnectState = DeviceState.DisconnectedAdvertising;
        }

        internal void UpdateNativeDevice(Windows.Devices.Enumeration.DeviceInformationUpdate update)
        {
            (nativeDevice as Wrapper.DeviceInformation)?.Update(update);
            // After interrogation, the name read from the hub wins over later enumeration updates.
            if (ConnectState != DeviceState.InterrogationFinished)
            {
                name = nativeDevice.Name;
            }
        }

        //
        //# Connecting
        //

        protected abstract Task ConnectSpecificOS();

        internal async Task ConnectAsync()
        {
            // A new source each attempt, so cancelling an earlier attempt cannot cancel this one.
            cancellationTokenSource_ = new CancellationTokenSource();
            cancellationToken_ = cancellationTokenSource_.Token;
            permitUnpairTask = new TaskCompletionSource<bool>();
            // Through the setter, manager delegates are notified only if the connecting state
            // actually changed.
            ConnectingState = DeviceConnectingState.DeviceConnectingStateNormal;
            // Exceptions from here reach ConnectToDeviceAsync, which cleans up and reports the
            // failure.
            await ConnectSpecificOS();
        }

        /// <summary>
        /// Runs once the service definitions are loaded: finds their characteristics (a missing
        /// mandatory one fails the connection), reads the hub's info and state and switches its
        /// notifications on. The attached IO notification comes last, after interrogation, so each
        /// IO the hub announces becomes a service of a connected hub, as the app's hub panel takes it.
        /// </summary>
        protected async Task FinishConnectingAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Only these two are required. Device info and battery may be null; the Where below
            // skips them.
            if (DeviceServiceDefinition == null || IoServiceDefinition == null)
            {
                throw new Exception($"[FinishConnectingAsync] Device {DeviceId} lacks the hub or the IO service");
            }

            ConnectState = DeviceState.Interrogating;
            deviceManager.NotifyDelegates(d => d.DidStartInterrogatingDevice(deviceManager, this));

            var definitions = new BluetoothServiceDefinition[] { DeviceServiceDefinition, IoServiceDefinition, DeviceInfoServiceDefinition, BatteryServiceDefinition };
            foreach (var definition in definitions.Where(d => d != null))
            {
                foreach (var characteristicDefinition in definition.CharacteristicDefinitions)
                {
                    // Only the first match per UUID is kept. A later definition with the same UUID
                    // overwrites the earlier entry.
                    var found = await definition.GattDeviceService.GetCharacteristics(characteristicDefinition.Uuid);
                    if (found.Count > 0)
                    {
                        characteristics[characteristicDefinition.Uuid] = found[0];
                    }
                    else if (characteristicDefinition.Mandatory)
                    {
                        // One missing mandatory characteristic aborts the whole connection.
                        // Optional ones are simply absent from the dictionary.
                        var error = new SdkError(SdkError.LeDomain.DEVICE_ERROR_DOMAIN, SdkError.LeErrorCode.BLUETOOTH_MISSING_CHARACTERISTICS, $"Missing characteristic {characteristicDefinition}");
                        throw new Exception(error.GetErrorMessage());
                    }
                }
            }
            if (BLEDevice != null)
            {
                // From here on, a dropped link reaches OnDisconnected. CleanUp removes this
                // handler.
                BLEDevice.ConnectionStatusChanged += OnConnectionStatusChanged;
            }
            cancellationToken.ThrowIfCancellationRequested();

            if (DeviceInfoServiceDefinition != null)
            {
                // The four reads run one after another. Each one yields null when its
                // characteristic is absent or the read fails.
                DeviceInfo = new DeviceInfo
                {
                    FirmwareRevision = Revision.FromString(await ReadStringAsync(DeviceInfoServiceDefinition.CharacteristicWithUuid(DeviceInfoServiceDefinition.DeviceInfoFirmwareRevisionCharacteristicUuid).Uuid)),
                    HardwareRevision = Revision.FromString(await ReadStringAsync(DeviceInfoServiceDefinition.CharacteristicWithUuid(DeviceInfoServiceDefinition.DeviceInfoHardwareRevisionCharacteristicUuid).Uuid)),
                    SoftwareRevision = Revision.FromString(await ReadStringAsync(DeviceInfoServiceDefinition.CharacteristicWithUuid(DeviceInfoServiceDefinition.DeviceInfoSoftwareRevisionCharacteristicUuid).Uuid)),
                    ManufacturerName = await ReadStringAsync(DeviceInfoServiceDefinition.CharacteristicWithUuid(DeviceInfoServiceDefinition.DeviceInfoManufacturerNameCharacteristicUuid).Uuid),
                };
                // Device delegates receive the new info with a null error.
                NotifyDelegates(d => d.DidUpdateDeviceInfo(this, DeviceInfo, null));
            }
            // The ?? keeps the enumeration name when the read fails or the characteristic is
            // absent.
            name = await ReadStringAsync(NameUuid) ?? name;
            // For example, [0x01] gives true, while [0x00], [] (FirstOrDefault gives 0) or a null
            // read give false.
            ButtonPressed = (await ReadAsync(ButtonUuid))?.FirstOrDefault() == 1;
            LowVoltage = (await ReadAsync(LowVoltageUuid))?.FirstOrDefault() == 1;
            // The first byte is taken as 0–255, so [0x64] gives 100. An empty or null read gives
            // 0.
            BatteryLevel = (await ReadAsync(BatteryLevelUuid))?.FirstOrDefault() ?? 0;

            // Absent characteristics are skipped silently. A failed notification switch is only
            // logged, and the connection still goes ahead.
            await SubscribeAsync(ButtonUuid, OnButtonState);
            await SubscribeAsync(LowVoltageUuid, OnLowVoltage);
            await SubscribeAsync(BatteryLevelUuid, OnBatteryLevel);
            await SubscribeAsync(IoServiceDefinition.InputFormat.Uuid, OnInputFormat);
            await SubscribeAsync(IoServiceDefinition.InputValue.Uuid, OnInputValue);
            // This is the last cancellation check. After it, the connection counts as finished.
            cancellationToken.ThrowIfCancellationRequested();

            // The state is already InterrogationFinished when DidFinishInterrogatingDevice runs,
            // so delegates can already use Disconnect.
            ConnectState = DeviceState.InterrogationFinished;
            deviceManager.NotifyDelegates(d => d.DidFinishInterrogatingDevice(deviceManager, this));
            await SubscribeAsync(AttachedIoUuid, OnAttachedIo);
        }

        /// <summary>
        /// While connecting this cancels; once connected it asks the hub to drop the link, and
        /// the link's end is reported when the hub has dropped it.
        /// </summary>
        internal async void Disconnect()
        {
            // The connect task is still running. Cancelling makes FinishConnectingAsync throw at
            // its next check, and ConnectToDeviceAsync's catch cleans up.
            if (ConnectState == DeviceState.Connecting || ConnectState == DeviceState.Interrogating)
            {
                cancellationTokenSource_?.Cancel();
                return;
            }
            // A device that is already disconnected is left alone.
            if (ConnectState != DeviceState.InterrogationFinished)
            {
                return;
            }
            try
            {
                // If the write returns false or throws, the link is treated as gone at once and
                // OnDisconnected runs below.
                if (await WriteAsync(DisconnectUuid, new byte[] { 0x01 }))
                {
                    return;
                }
            }
            catch (Exception exception)
            {
                SdkLogger.E(Tag, $"[Disconnect] {exception.Message}");
            }
            OnDisconnected();
        }

        private void OnConnectionStatusChanged(BluetoothLEDevice sender, object args)
        {
            // Only the Disconnected status acts; a Connected status is ignored.
            if (sender.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
            {
                OnDisconnected();
            }
        }

        private void OnDisconnected()
        {
            // The status event and Disconnect's fallback can both arrive. The check and the change
            // share this lock, so only the first caller tears down and notifies.
            lock (services)
            {
                // A Connecting device is excluded, because ConnectToDeviceAsync handles failures
                // in that phase.
                if (ConnectState != DeviceState.Interrogating && ConnectState != DeviceState.InterrogationFinished) return;
                ConnectState = DeviceState.DisconnectedAdvertising;
            }
            SdkLogger.I(Tag, $"[OnDisconnected] Device {DeviceId} disconnected");
            CleanUp();
            deviceManager.NotifyDelegates(d => d.DidDisconnectFromDevice(deviceManager, this, false));
        }

        /// <summary>
        /// Lets go of the link, its services (each reported removed) and characteristics.
        /// </summary>
        internal void CleanUp()
        {
            // The handler is detached before Dispose, so no further status events reach this
            // device.
            if (BLEDevice != null)
            {
                BLEDevice.ConnectionStatusChanged -= OnConnectionStatusChanged;
                BLEDevice.Dispose();
                BLEDevice = null;
            }
            foreach (var definition in new BluetoothServiceDefinition[] { DeviceServiceDefinition, IoServiceDefinition, DeviceInfoServiceDefinition, BatteryServiceDefinition })
            {
                // Disposes each GATT service that was loaded; null definitions are skipped.
                definition?.GattDeviceService.Dispose();
            }
            DeviceServiceDefinition = null;
            IoServiceDefinition = null;
            DeviceInfoServiceDefinition = null;
            BatteryServiceDefinition = null;
            // From now on WriteAsync returns false and ReadAsync returns null until the next
            // FinishConnectingAsync.
            characteristics.Clear();
            List<IService> removed;
            lock (services)
            {
                // Copied and cleared under the lock, while delegates are told afterwards, so their
                // code never runs while the lock is held.
                removed = services.ToList();
                services.Clear();
            }
            removed.ForEach(service => NotifyDelegates(d => d.DidRemoveService(this, service)));
        }

        //
        //# Notifications of the hub
        //

        private void OnButtonState(byte[] data)
        {
            // An empty payload counts as released.
            ButtonPressed = data.Length > 0 && data[0] == 1;
            NotifyDelegates(d => d.DidChangeButtonState(this, ButtonPressed));
        }

        private void OnLowVoltage(byte[] data)
        {
            LowVoltage = data.Length > 0 && data[0] == 1;
            NotifyDelegates(d => d.DidUpdateLowVoltageState(this, LowVoltage));
        }

        private void OnBatteryLevel(byte[] data)
        {
            // An empty payload gives 0.
            BatteryLevel = data.Length > 0 ? data[0] : 0;
            NotifyDelegates(d => d.DidUpdateBatteryLevel(this, BatteryLevel));
        }

        /// <summary>
        /// [connectId, 1, hubIndex, typeId, hardware x4, firmware x4] attaches an IO, [connectId, 0]
        /// detaches it.
        /// </summary>
        private void OnAttachedIo(byte[] data)
        {
            // Detach depends only on the second byte. For example, [0x05, 0x00] removes the
            // service with connect id 5, and an unknown id is ignored.
            if (data.Length >= 2 && data[1] == 0)
            {
                var removed = FindService(data[0]);
                if (removed != null)
                {
                    lock (services) services.Remove(removed);
                    NotifyDelegates(d => d.DidRemoveService(this, removed));
                }
                return;
            }
            // Any second byte other than 0 is treated as an attach. An attach needs 12 bytes: ids
            // at 0, 2 and 3, then two four-byte revisions at 4 and 8.
            if (data.Length < 12)
            {
                NotifyDelegates(d => d.DidFailToAddServiceWithError(this, new Exception("Invalid attached IO data: " + BitConverter.ToString(data))));
                return;
            }
            // For example, [0x01, 0x01, 0x00, 0x25, …] gives ConnectId 1, HubIndex 0 and Type
            // 0x25. Byte 1 is not stored.
            var connectInfo = new ConnectInfo { ConnectId = data[0], HubIndex = data[2], Type = data[3], HardwareVersion = Revision.FromBytes(data, 4), FirmwareVersion = Revision.FromBytes(data, 8) };
            var service = BluetoothService.Create(connectInfo, this);
            lock (services)
            {
                // A repeated attach with the same connect id replaces the old service, and no
                // DidRemoveService is sent for it.
                services.RemoveAll(s => s.ConnectInfo.ConnectId == connectInfo.ConnectId);
                services.Add(service);
            }
            NotifyDelegates(d => d.DidAddService(this, service));
            // A default input format is passed to UpdateInputFormat right after delegates hear of
            // the service.
            if (service.DefaultInputFormat != null)
            {
                service.UpdateInputFormat(service.DefaultInputFormat);
            }
        }

        private void OnInputFormat(byte[] data)
        {
            // Data that does not parse, or a connect id with no service, is dropped without
            // notice.
            var format = InputFormat.InputFormatWithData(data);
            var service = format == null ? null : FindService(format.ConnectId);
            service?.HandleInputFormat(format);
        }

        /// <summary>
        /// [revision, connectId, values...]
        /// </summary>
        private void OnInputValue(byte[] data)
        {
            // For example, [r, 0x03, 0x10, 0x20] hands [0x10, 0x20] to service 3. The first byte
            // is not examined, and data shorter than two bytes is dropped.
            var service = data.Length >= 2 ? FindService(data[1]) : null;
            service?.HandleValueData(data.Skip(2).ToArray());
        }

        private BluetoothService FindService(int connectId)
        {
            // The cast relies on the list holding only services that OnAttachedIo got from
            // BluetoothService.Create.
            lock (services) return (BluetoothService)services.FirstOrDefault(s => s.ConnectInfo.ConnectId == connectId);
        }

        //
        //# Reading and writing characteristics
        //

        private static Guid NameUuid => GuidHelper.GetFullGuid(DeviceServiceDefinition.HubCharacteristicNameUuid);
        /// <summary>
        /// Hub characteristics expand their short ids with GuidHelper.GetFullGuid, while battery
        /// level uses the platform's Bluetooth base-UUID conversion. Each result must equal the
        /// definition's Uuid stored in characteristics, or lookups miss.
        /// </summary>
        private static Guid ButtonUuid => GuidHelper.GetFullGuid(DeviceServiceDefinition.HubCharacteristicButtonState);
        private static Guid AttachedIoUuid => GuidHelper.GetFullGuid(DeviceServiceDefinition.HubCharacteristicAttachedIo);
        private static Guid DisconnectUuid => GuidHelper.GetFullGuid(DeviceServiceDefinition.HubCharacteristicDisconnect);
        private static Guid LowVoltageUuid => GuidHelper.GetFullGuid(DeviceServiceDefinition.HubCharacteristicLowVoltageAlert);
        private static Guid BatteryLevelUuid => Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService.ConvertShortIdToUuid(BluetoothBatteryServiceDefinition.BatteryLevelCharacteristicUuid);

        /// <summary>
        /// The Name setter cannot await this, so failures are logged here instead of thrown.
        /// </summary>
        private async void ChangeName(string newName)
        {
            try
            {
                // Captured before the await, so the notification names the value that was actually
                // replaced.
                var oldName = name;
                // For example, "Hub A" is sent as 5 UTF-8 bytes. On false, neither name nor
                // delegates change.
                if (await WriteAsync(NameUuid, Encoding.UTF8.GetBytes(newName)))
                {
                    name = newName;
                    NotifyDelegates(d => d.DidChangeNameFrom(this, oldName, newName));
                }
            }
            catch (Exception exception)
            {
                SdkLogger.E(Tag, $"[ChangeName] Failed to rename device {DeviceId}: {exception.Message}");
            }
        }

        /// <summary>
        /// Both go through the cached characteristics, so they return false when not connected or
        /// when the write fails.
        /// </summary>
        internal Task<bool> WriteInputCommandAsync(byte[] command) => WriteAsync(GuidHelper.GetFullGuid(IoServiceDefinition.CharacteristicInputCommandUuid), command);

        internal Task<bool> WriteOutputCommandAsync(byte[] command) => WriteAsync(GuidHelper.GetFullGuid(IoServiceDefinition.CharacteristicOutputCommandUuid), command);

        private async Task<bool> WriteAsync(Guid uuid, byte[] data)
        {
            Wrapper.GattCharacteristic characteristic;
            // A missing entry covers both a disconnected device and a hub without that
            // characteristic.
            if (!characteristics.TryGetValue(uuid, out characteristic))
            {
                SdkLogger.W(Tag, $"[WriteAsync] Device {DeviceId} is not connected, or has no characteristic {uuid}");
                return false;
            }
            // DataWriter builds the IBuffer that the GATT write takes, and DetachBuffer hands it
            // over.
            var writer = new DataWriter();
            writer.WriteBytes(data);
            // Exceptions here reach the caller; ChangeName and Disconnect catch them.
            var status = await characteristic.WriteValueAsync(writer.DetachBuffer());
            if (status != GattCommunicationStatus.Success)
            {
                SdkLogger.E(Tag, $"[WriteAsync] Writing {BitConverter.ToString(data)} to {uuid} failed: {status}");
            }
            return status == GattCommunicationStatus.Success;
        }

        private async Task<byte[]> ReadAsync(Guid uuid)
        {
            Wrapper.GattCharacteristic characteristic;
            if (!characteristics.TryGetValue(uuid, out characteristic))
            {
                // Unlike WriteAsync, a missing characteristic returns null without logging.
                return null;
            }
            var result = await characteristic.ReadValueAsync();
            if (result == null || result.Status != GattCommunicationStatus.Success)
            {
                SdkLogger.W(Tag, $"[ReadAsync] Reading {uuid} failed: {result?.Status}");
                return null;
            }
            return ToBytes(result.Value);
        }

        private async Task<string> ReadStringAsync(Guid uuid)
        {
            var bytes = await ReadAsync(uuid);
            // Null passes through so callers can fall back; otherwise the bytes are decoded as
            // UTF-8.
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        private static byte[] ToBytes(IBuffer buffer)
        {
            // Sized to the whole buffer, so every byte of the value is copied.
            var bytes = new byte[buffer.Length];
            DataReader.FromBuffer(buffer).ReadBytes(bytes);
            return bytes;
        }

        private async Task SubscribeAsync(Guid uuid, Action<byte[]> handler)
        {
            Wrapper.GattCharacteristic characteristic;
            if (!characteristics.TryGetValue(uuid, out characteristic))
            {
                return;
            }
            // Each notification is copied to a byte array. An exception from the handler is
            // logged, so it cannot escape into the notification callback.
            characteristic.ValueChanged += (sender, args) =>
            {
                try { handler(ToBytes(args.CharacteristicValue)); }
                catch (Exception exception) { SdkLogger.E(Tag, $"[SubscribeAsync] Handling notification of {uuid} failed: {exception}"); }
            };
            // The handler and the callback are in place before notifications are switched on at
            // the hub.
            characteristic.RegisterValueChangedCallback();
            var status = await characteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify);
            // A failed switch leaves the characteristic silent; the connection still continues.
            if (status != GattCommunicationStatus.Success)
            {
                SdkLogger.W(Tag, $"[SubscribeAsync] Switching on notifications of {uuid} failed: {status}");
            }
        }
    }
}
