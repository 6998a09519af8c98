/*
 * Describes a device's battery service by setting the service's full UUID and name and registering
 * one mandatory characteristic that must support notifications and has Read permission. Both
 * 16-bit ids are widened to 128-bit UUIDs with ConvertShortIdToUuid.
 */
using QuareNex.Generic;
using QuareNex.Wrapper;
using System;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace QuareNex.Bluetooth.Definitions
{
    internal class BluetoothBatteryServiceDefinition : BluetoothServiceDefinition
    {
        internal const UInt16 BatteryServiceUuid = 0x180F;
        internal const UInt16 BatteryLevelCharacteristicUuid = 0x2A19;

        internal BluetoothBatteryServiceDefinition(IGattDeviceService gattDeviceService) : base(gattDeviceService)
        {
            // Init runs after the base constructor has created CharacteristicDefinitions, so the
            // Add in Init has a list to fill.
            Init();
        }

        private void Init()
        {
            ServiceUuid = Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService.ConvertShortIdToUuid(BatteryServiceUuid);
            ServiceName = "BatteryService";
            BluetoothCharacteristicDefinition valuesCharacteristic = new BluetoothCharacteristicDefinition(
                "InputValues",
                this,
                Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService.ConvertShortIdToUuid(BatteryLevelCharacteristicUuid),
                true,
                (int)(GattProperty.Notify),
                0,
                (int)(GattPermission.Read)
            );
            CharacteristicDefinitions.Add(valuesCharacteristic);
        }
    }
}
