/*
 * Connects to a BLE device without pairing and attaches typed service definitions to a
 * BluetoothDevice. LoadDefinitionsPairless first calls the private helper. The helper creates the
 * BluetoothLEDevice from a hex address when the device has none yet, and returns the GUID of the
 * hub service. LoadDefinitionsPairless then queries that BLE device's GATT services and walks
 * them. Each service whose UUID matches one of four known GUIDs is wrapped in the matching
 * definition object and stored on the device. The BluetoothDevice passed in is the shared state,
 * and its BLEDevice must be set before the service query runs.
 */
using QuareNex.Generic;
using QuareNex.Helpers;
using System;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;


namespace QuareNex.Bluetooth.Definitions.Pairless
{
    /// <summary>
    /// Static helper with no instance state; every result is written onto the BluetoothDevice
    /// argument.
    /// </summary>
    class BluetoothServiceDefinitionPairless
    {
        private const string Tag = "BluetoothServiceDefinitionPairless";
        /// <summary>
        /// Returns the full hub service GUID and, as a side effect, makes sure device.BLEDevice is
        /// set. The GUID is computed before any other work, so the return value does not depend on
        /// which branch runs. An existing BLEDevice is reused untouched.
        /// </summary>
        private static async Task<Guid> GetStandartServiceDefinitionGUIDAndAwaitServicesForPairlessDevice(Wrapper.IDeviceInformation standartDeviceInformation, BluetoothDevice device)
        {
            Guid serviceGuid = GuidHelper.GetFullGuid(DeviceServiceDefinition.HubService16BitUuid);
            // Step counter placed in each log message so the order of the log lines can be
            // followed.
            int j = 0;
            if (device.BLEDevice == null)
            {
                SdkLogger.I(Tag, string.Format("[GetStandartServiceDefinitionGUIDAndAwaitServicesForPairlessDevice]: {0} standartDeviceInformation.Id = {1}", j++, standartDeviceInformation.Id));
                // The result is parsed in base 16 below, so it has to be a hexadecimal address
                // string.
                string bleDeviceId = DeviceId.FromDeviceId(standartDeviceInformation.Id);
                SdkLogger.I(Tag, string.Format("[GetStandartServiceDefinitionGUIDAndAwaitServicesForPairlessDevice]: {0} bleDeviceId = {1}", j++, bleDeviceId));
                SdkLogger.I(Tag, string.Format("[GetStandartServiceDefinitionGUIDAndAwaitServicesForPairlessDevice]: {0} bleDeviceId = {1} before creating BluetoothLEDevice", j++, bleDeviceId));
                SdkLogger.I(Tag, string.Format("[GetStandartServiceDefinitionGUIDAndAwaitServicesForPairlessDevice]: {0} bleDeviceId = {1} stdInfo-id = {2}", j++, bleDeviceId, standartDeviceInformation.Id));
                SdkLogger.I(Tag, string.Format("[GetStandartServiceDefinitionGUIDAndAwaitServicesForPairlessDevice]: {0} bleDeviceId = {1} Creating BluetoothLEDevice...", j++, bleDeviceId));
                ulong bleId = 0;
                try
                {
                    // Parses the address as hexadecimal, so "AABBCCDDEEFF" gives 0xAABBCCDDEEFF,
                    // which is logged below as 0000aabbccddeeff. Characters such as colons, or
                    // more than 16 digits, make Convert throw. That is turned into a generic
                    // Exception carrying the same text that is logged.
                    bleId = Convert.ToUInt64(bleDeviceId.ToUpper(), 16);
                }
                catch (Exception ex)
                {
                    string err = string.Format("[GetStandartServiceDefinitionGUIDAndAwaitServicesForPairlessDevice]: {0} Could not convert mac '{1}' from string to int64 [{2:x16}]", j++, bleDeviceId.ToUpper(), ex);
                    SdkLogger.E(Tag, err);
                    throw new Exception(err);
                }
                SdkLogger.I(Tag, string.Format("[GetStandartServiceDefinitionGUIDAndAwaitServicesForPairlessDevice]: {0} bleDeviceId from int64 = 0x{1:x16} ", j++, bleId));
                // This can yield null when no device is found for that address. The check below
                // turns that case into an exception, so the method never returns normally with
                // BLEDevice still null on this path.
                device.BLEDevice = await BluetoothLEDevice.FromBluetoothAddressAsync(bleId);
                if (device.BLEDevice == null)
                {
                    SdkLogger.E(Tag, string.Format("[GetStandartServiceDefinitionGUIDAndAwaitServicesForPairlessDevice]: {0} Could not retrieve BLEDevice in std. scenario", j++));
                    throw new Exception("[GetStandartServiceDefinitionGUIDAndAwaitServicesForPairlessDevice] Could not retrieve BLEDevice in std. scenario");
                }
                SdkLogger.I(Tag, string.Format("[GetStandartServiceDefinitionGUIDAndAwaitServicesForPairlessDevice]: {0} BLEDevice.Id = {1}", j++, device.BLEDevice.DeviceInformation.Id));
                SdkLogger.I(Tag, string.Format("[GetStandartServiceDefinitionGUIDAndAwaitServicesForPairlessDevice]: {0} bleDeviceId = {1} BluetoothLEDevice created, but not pairless connected yet", j++, bleDeviceId));
            }
            else
            {
                SdkLogger.I(Tag, string.Format("[GetStandartServiceDefinitionGUIDAndAwaitServicesForPairlessDevice]: {0} BluetoothLEDevice is NULL, this should not happen!!!!", j++));
            }


            return serviceGuid;
        }


        /// <summary>
        /// Returns false when the helper throws TimeoutException or the GATT query does not
        /// succeed. Otherwise it returns true, even when none of the four services was found. Any
        /// other exception, including the generic ones thrown by the helper, reaches the caller.
        /// </summary>
        internal static async Task<bool> LoadDefinitionsPairless(Wrapper.IDeviceInformation standartDeviceInformation, BluetoothDevice device)
        {
            int j = 1;
            SdkLogger.I(Tag, string.Format("[LoadDefinitionsPairless]: {0}", j++));
            SdkLogger.I(Tag, string.Format("[LoadDefinitionsPairless]: {0} Caching Device for id = {1}", j++, standartDeviceInformation.Id));

            Guid serviceGuid;
            try
            {
                serviceGuid = await GetStandartServiceDefinitionGUIDAndAwaitServicesForPairlessDevice(standartDeviceInformation, device);
            }
            catch (TimeoutException)
            {
                SdkLogger.I(Tag, string.Format("[LoadDefinitionsPairless]: {0} Could not get services for device because of pending pairing {1}", j++, standartDeviceInformation.Id));
                return false;


            }
            SdkLogger.I(Tag, string.Format("[LoadDefinitionsPairless]: {0} Will try to get services for device", j++));

            // device.BLEDevice is non-null here because the helper either found it already set or
            // assigned it.
            GattDeviceServicesResult result = await device.BLEDevice.GetGattServicesAsync();
            if (result.Status != GattCommunicationStatus.Success)
            {
                SdkLogger.E(Tag, "LoadDefinitionsPairless] Could not connect to services for device status = " + result.Status);
                return false;
            }

            SdkLogger.I(Tag, string.Format("[LoadDefinitionsPairless]: {0} Found #services = {1}", j++, result.Services.Count));


            // The device information and battery services are expanded from 16-bit short ids with
            // the Bluetooth base UUID, while the hub and IO GUIDs come from GuidHelper.
            Guid serviceStd = GattDeviceService.ConvertShortIdToUuid(DeviceInfoServiceDefinition.DeviceInfoServiceUuid);

            Guid ioGuid = GuidHelper.GetFullGuid(IoServiceDefinition.InputServiceUuid);
            Guid batteryGuid = GattDeviceService.ConvertShortIdToUuid(BluetoothBatteryServiceDefinition.BatteryServiceUuid);
            SdkLogger.I(Tag, string.Format("[LoadDefinitionsPairless]: {0} StdInfoServiceGuid = {1}", j++, serviceStd));
            SdkLogger.I(Tag, string.Format("[LoadDefinitionsPairless]: {0} standartDeviceInformationServiceGuid = {1}", j++, serviceGuid));
            SdkLogger.I(Tag, string.Format("[LoadDefinitionsPairless]: {0} IOGuid = {1}", j++, ioGuid));
            SdkLogger.I(Tag, string.Format("[LoadDefinitionsPairless]: {0} batteryGuid = {1}", j++, batteryGuid));
            // Each service matches at most one branch. If the same UUID appears twice, the later
            // service overwrites the earlier definition. Services that match nothing are only
            // logged.
            foreach (var item in result.Services)
            {
                SdkLogger.I(Tag, string.Format("[LoadDefinitionsPairless]: {0} Service Guid found = {1}", j++, item.Uuid));
                if (item.Uuid == serviceStd)
                {
                    GattCharacteristicsResult dis = await item.GetCharacteristicsAsync();
                    var characteristics = dis.Characteristics;

              
                    device.DeviceInfoServiceDefinition = new DeviceInfoServiceDefinition(Factory.Factory.CreateGattDeviceService(item));

              
                    SdkLogger.I(Tag, string.Format("[LoadDefinitionsPairless]: {0} after StdInfo Service", j++));

                }

                else if (item.Uuid == serviceGuid)
                {
                    device.DeviceServiceDefinition = new DeviceServiceDefinition(Factory.Factory.CreateGattDeviceService(item));
                    SdkLogger.I(Tag, string.Format("[LoadDefinitionsPairless]: {0} after DeviceService", j++));
                }
                else if (item.Uuid == ioGuid)
                {
                    device.IoServiceDefinition = new IoServiceDefinition(Factory.Factory.CreateGattDeviceService(item));
                    SdkLogger.I(Tag, string.Format("[LoadDefinitionsPairless]: {0} after IO Service", j++));

                }
                else if (item.Uuid == batteryGuid)
                {
                    device.BatteryServiceDefinition = new BluetoothBatteryServiceDefinition(Factory.Factory.CreateGattDeviceService(item));
                    SdkLogger.I(Tag, string.Format("[LoadDefinitionsPairless]: {0} after Battery Service", j++));
                }

            }
            return true;
        }




    }
}
