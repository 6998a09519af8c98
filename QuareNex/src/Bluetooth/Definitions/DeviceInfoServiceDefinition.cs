/*
 * Describes the device information service: its UUID and name plus four characteristics for the
 * firmware, hardware and software revisions and the manufacturer name. Each id is expanded from a
 * 16-bit value by ConvertShortIdToUuid. All four require the Read property and Read permission and
 * have no recommended properties. Only the hardware revision one is not mandatory.
 */
using QuareNex.Generic;
using QuareNex.Wrapper;
using System;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace QuareNex.Bluetooth.Definitions
{
    internal class DeviceInfoServiceDefinition : BluetoothServiceDefinition
    {
        internal const UInt16 DeviceInfoServiceUuid = 0x180A;
        internal const UInt16 DeviceInfoFirmwareRevisionCharacteristicUuid = 0x2A26;
        internal const UInt16 DeviceInfoHardwareRevisionCharacteristicUuid = 0x2A27;
        internal const UInt16 DeviceInfoSoftwareRevisionCharacteristicUuid = 0x2A28;
        internal const UInt16 DeviceInfoManufacturerNameCharacteristicUuid = 0x2A29;

        internal DeviceInfoServiceDefinition(IGattDeviceService gattDeviceService) : base(gattDeviceService)
        {
            // Init relies on the base constructor having already created
            // CharacteristicDefinitions.
            Init();
        }

        private void Init()
        {
            // ConvertShortIdToUuid places the 16-bit id into the Bluetooth base UUID, giving the
            // 128-bit Guid that the lookups compare against.
            ServiceUuid = Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService.ConvertShortIdToUuid(DeviceInfoServiceUuid);
            ServiceName = "DeviceInfoService";
            // Every constructor call passes this, so each characteristic's ServiceDefinition
            // points back at the definition that owns it. Characteristic ToString reads that
            // back-reference.
            BluetoothCharacteristicDefinition firmwareCharacteristic = new BluetoothCharacteristicDefinition(
                "FirmwareRevision",
                this,
                Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService.ConvertShortIdToUuid(DeviceInfoFirmwareRevisionCharacteristicUuid),
                true,
                (int)(GattProperty.Read),
                0,
                (int)(GattPermission.Read)
            );
            BluetoothCharacteristicDefinition hardwareCharacteristic = new BluetoothCharacteristicDefinition(
                "HardwareRevision",
                this,
                Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService.ConvertShortIdToUuid(DeviceInfoHardwareRevisionCharacteristicUuid),
                false,
                (int)(GattProperty.Read),
                0,
                (int)(GattPermission.Read)
            );
            BluetoothCharacteristicDefinition softwareCharacteristic = new BluetoothCharacteristicDefinition(
                "SoftwareRevision",
                this,
                Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService.ConvertShortIdToUuid(DeviceInfoSoftwareRevisionCharacteristicUuid),
                true,
                (int)(GattProperty.Read),
                0,
                (int)(GattPermission.Read)
            );
            BluetoothCharacteristicDefinition manufacturerCharacteristic = new BluetoothCharacteristicDefinition(
               "ManufacturerName",
                this,
                Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService.ConvertShortIdToUuid(DeviceInfoManufacturerNameCharacteristicUuid),
                true,
                (int)(GattProperty.Read),
                0,
                (int)(GattPermission.Read)
            );
            // Added in this order, which is the order CharacteristicWithUuid searches. The four
            // UUIDs differ, so each lookup finds at most one entry.
            CharacteristicDefinitions.Add(firmwareCharacteristic);
            CharacteristicDefinitions.Add(hardwareCharacteristic);
            CharacteristicDefinitions.Add(softwareCharacteristic);
            CharacteristicDefinitions.Add(manufacturerCharacteristic);
        }
    }
}
