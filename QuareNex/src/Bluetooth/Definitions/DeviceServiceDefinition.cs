/*
 * Describes the hub's own GATT service by building its full service UUID and name and attaching
 * five characteristic definitions. Each one's UUID comes from expanding a short ID through
 * GuidHelper. The base constructor runs first, and then Init fills in the fields and the
 * CharacteristicDefinitions list, so the object is complete once construction returns.
 */
using QuareNex.Generic;
using QuareNex.Helpers;
using QuareNex.Wrapper;
using System;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace QuareNex.Bluetooth.Definitions
{
    /// <summary>
    /// Hub-specific service. The short IDs are hex strings that GuidHelper expands, not 16-bit
    /// values passed to ConvertShortIdToUuid.
    /// </summary>
    internal class DeviceServiceDefinition : BluetoothServiceDefinition
    {
        /// <summary>
        /// FindPairedNativeDevice uses this UUID to build its device selector, so changing it
        /// changes which devices are found.
        /// </summary>
        internal const String HubService16BitUuid = "1523";
        internal const String HubCharacteristicNameUuid = "1524";
        internal const String HubCharacteristicButtonState = "1526";
        internal const String HubCharacteristicAttachedIo = "1527";
        internal const String HubCharacteristicDisconnect = "152B";
        internal const String HubCharacteristicLowVoltageAlert = "1528";

        /// <summary>
        /// The GATT service wrapper is only passed on to the base class; this class reads nothing
        /// from it.
        /// </summary>
        public DeviceServiceDefinition(IGattDeviceService gattDeviceService) : base(gattDeviceService)
        {
            Init();
        }

        private void Init()
        {
            // Expands the same short ID that the device-selector lookup uses, so the service UUID
            // and that lookup stay in step.
            ServiceUuid = GuidHelper.GetFullGuid(HubService16BitUuid);
            ServiceName = "DeviceService";
            // Property and permission values are GattProperty and GattPermission flags combined
            // with bitwise OR and then cast to int. Here the name can be read and written both
            // with and without a response.
            BluetoothCharacteristicDefinition nameCharacteristic = new BluetoothCharacteristicDefinition(
                "DeviceName",
                this,
                GuidHelper.GetFullGuid(HubCharacteristicNameUuid),
                true,
                (int)(GattProperty.Read | GattProperty.WriteWithoutResponse | GattProperty.Write),
                0,
                (int)(GattPermission.Read | GattPermission.Write)
            );

            // Attached IO offers only Notify as a property, while its permission still allows
            // reading.
            BluetoothCharacteristicDefinition attachedIOCharacteristic = new BluetoothCharacteristicDefinition(
                "AttachedIO",
                this,
                GuidHelper.GetFullGuid(HubCharacteristicAttachedIo),
                true,
                (int)(GattProperty.Notify),
                0,
                (int)(GattPermission.Read)
            );

            BluetoothCharacteristicDefinition buttonCharacteristic = new BluetoothCharacteristicDefinition(
                "DeviceButton",
                this,
                GuidHelper.GetFullGuid(HubCharacteristicButtonState),
                true,
                (int)(GattProperty.Read | GattProperty.Notify),
                0,
                (int)(GattPermission.Read)
            );

            // Disconnect can only be written, and only without a response.
            BluetoothCharacteristicDefinition disconnectCharacteristic = new BluetoothCharacteristicDefinition(
                "Disconnect",
                this,
                GuidHelper.GetFullGuid(HubCharacteristicDisconnect),
                true,
                (int)(GattProperty.WriteWithoutResponse),
                0,
                (int)(GattPermission.Write)
            );

            // This is the only definition that passes false as its fourth argument; every other
            // one passes true.
            BluetoothCharacteristicDefinition lowVoltageCharacteristic = new BluetoothCharacteristicDefinition(
                "LowVoltageAlert",
                this,
                GuidHelper.GetFullGuid(HubCharacteristicLowVoltageAlert),
                false,
                (int)(GattProperty.Read | GattProperty.Notify),
                0,
                (int)(GattPermission.Read)
            );
            // A definition built above counts as part of the service only after it is added to
            // this list.
            CharacteristicDefinitions.Add(nameCharacteristic);
            CharacteristicDefinitions.Add(attachedIOCharacteristic);
            CharacteristicDefinitions.Add(buttonCharacteristic);
            CharacteristicDefinitions.Add(disconnectCharacteristic);
            CharacteristicDefinitions.Add(lowVoltageCharacteristic);
        }
    }
}
