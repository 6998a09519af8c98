/*
 * Opens a paired hub's GATT services from the service interfaces Windows lists. For each service
 * UUID it keeps the interface whose id maps to this hub's address, then stores the results as
 * definitions on the device. If the hub or IO service is missing, any opened service is disposed
 * and the device is left untouched. Device info and battery are optional and become null
 * definitions when absent.
 */
using QuareNex.Generic;
using QuareNex.Helpers;
using QuareNex.Wrapper;
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;


namespace QuareNex.Bluetooth.Definitions.Paired
{
    /// <summary>
    /// The paired twin of BluetoothServiceDefinitionPairless: a paired hub's services are the
    /// GATT service interfaces Windows lists for it, opened by their interface ids.
    /// </summary>
    class BluetoothServiceDefinitionPaired
    {
        private const string Tag = "BluetoothServiceDefinitionPaired";

        /// <summary>
        /// Returns false when the hub or the IO service cannot be opened, e.g. while the hub has
        /// not (yet) accepted the pairing.
        /// </summary>
        internal static async Task<bool> LoadDefinitionsPaired(Wrapper.IDeviceInformation pairedDeviceInformation, BluetoothDevice device)
        {
            // This address string is used to match service interfaces and, read as hexadecimal, as
            // the 64-bit address for BluetoothLEDevice.
            string bleDeviceId = DeviceId.FromDeviceId(pairedDeviceInformation.Id);
            SdkLogger.I(Tag, $"[LoadDefinitionsPaired] Loading services of {bleDeviceId}");

            // The hub's own services expand short ids with GuidHelper. The info and battery
            // services below use the platform's Bluetooth base-UUID conversion.
            var hubService = await OpenServiceAsync(GuidHelper.GetFullGuid(DeviceServiceDefinition.HubService16BitUuid), bleDeviceId);
            var ioService = await OpenServiceAsync(GuidHelper.GetFullGuid(IoServiceDefinition.InputServiceUuid), bleDeviceId);
            if (hubService == null || ioService == null)
            {
                SdkLogger.E(Tag, $"[LoadDefinitionsPaired] Could not open the hub and IO services of {bleDeviceId}");
                // Whichever of the two did open is released, so nothing stays held after a false
                // result.
                hubService?.Dispose();
                ioService?.Dispose();
                return false;
            }
            var infoService = await OpenServiceAsync(Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService.ConvertShortIdToUuid(DeviceInfoServiceDefinition.DeviceInfoServiceUuid), bleDeviceId);
            var batteryService = await OpenServiceAsync(Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService.ConvertShortIdToUuid(BluetoothBatteryServiceDefinition.BatteryServiceUuid), bleDeviceId);

            // A BLEDevice that was set earlier is kept.
            if (device.BLEDevice == null)
            {
                // The address string is parsed as base 16. An id that is not hexadecimal throws,
                // and the exception reaches the caller.
                device.BLEDevice = await BluetoothLEDevice.FromBluetoothAddressAsync(Convert.ToUInt64(bleDeviceId, 16));
            }
            device.DeviceServiceDefinition = new DeviceServiceDefinition(hubService);
            device.IoServiceDefinition = new IoServiceDefinition(ioService);
            // An absent optional service becomes a null definition, which FinishConnectingAsync
            // skips.
            device.DeviceInfoServiceDefinition = infoService == null ? null : new DeviceInfoServiceDefinition(infoService);
            device.BatteryServiceDefinition = batteryService == null ? null : new BluetoothBatteryServiceDefinition(batteryService);
            return true;
        }

        private static async Task<IGattDeviceService> OpenServiceAsync(Guid serviceUuid, string bleDeviceId)
        {
            // The selector covers that service on every device, not just this hub.
            string selector = GattConfiguration.GattDeviceServiceWrapper.GetDeviceSelectorFromUuid(serviceUuid);
            var serviceInterfaces = await GattConfiguration.DeviceInformationWrapper.FindAllAsync(selector, new String[] { "System.Devices.ContainerId" });
            // The first interface whose id maps to this hub's address is used. With none, the
            // result is null, which the caller treats as absent.
            var serviceInterface = serviceInterfaces.FirstOrDefault(d => DeviceId.FromDeviceId(d.Id) == bleDeviceId);
            return serviceInterface == null ? null : await GattConfiguration.GattDeviceServiceWrapper.FromIdAsync(serviceInterface.Id);
        }
    }
}
