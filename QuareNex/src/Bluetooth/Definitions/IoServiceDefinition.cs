/*
 * Describes the input/output service, whose ids are short hex strings expanded to full Guids by
 * GuidHelper.GetFullGuid instead of ConvertShortIdToUuid. It registers four mandatory
 * characteristics: two input ones (value and format) that require Notify, and two command ones
 * that require both write kinds. Each is kept in its own field as well as in
 * CharacteristicDefinitions.
 */
using QuareNex.Generic;
using QuareNex.Helpers;
using QuareNex.Wrapper;
using System;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace QuareNex.Bluetooth.Definitions
{
    internal class IoServiceDefinition : BluetoothServiceDefinition
    {
        internal const String InputServiceUuid = "4F0E";
        internal const String CharacteristicInputValueUuid = "1560";
        internal const String CharacteristicInputFormatUuid = "1561";
        internal const String CharacteristicInputCommandUuid = "1563";
        internal const String CharacteristicOutputCommandUuid = "1565";
        /// <summary>
        /// Direct handles to the same objects that are added to CharacteristicDefinitions, so
        /// callers can reach them without a lookup. They are assigned only in Init.
        /// </summary>
        internal BluetoothCharacteristicDefinition InputValue;
        internal BluetoothCharacteristicDefinition InputFormat;
        internal BluetoothCharacteristicDefinition InputCommand;
        internal BluetoothCharacteristicDefinition OutputCommand;

        internal IoServiceDefinition(IGattDeviceService gattDeviceService) : base(gattDeviceService)
        {
            // Init must follow the base constructor, which creates the list that Init appends to.
            Init();
        }

        private void Init()
        {
            ServiceUuid = GuidHelper.GetFullGuid(InputServiceUuid);
            ServiceName = "IOService";
            InputValue = new BluetoothCharacteristicDefinition(
                "InputValue",
                this,
                GuidHelper.GetFullGuid(CharacteristicInputValueUuid),
                true,
                (int)(GattProperty.Notify),
                0,
                (int)(GattPermission.Read)
            );
            InputFormat = new BluetoothCharacteristicDefinition(
                 "InputFormat",
                 this,
                 GuidHelper.GetFullGuid(CharacteristicInputFormatUuid),
                 true,
                 (int)(GattProperty.Notify),
                 0,
                 (int)(GattPermission.Read)
             );
            // The required property mask holds both WriteWithoutResponse and Write as one combined
            // bit mask. The permission is Read, the same as for the notify characteristics.
            InputCommand = new BluetoothCharacteristicDefinition(
                "InputCommand",
                this,
                GuidHelper.GetFullGuid(CharacteristicInputCommandUuid),
                true,
                (int)(GattProperty.WriteWithoutResponse | GattProperty.Write),
                0,
                (int)(GattPermission.Read)
            );
            OutputCommand = new BluetoothCharacteristicDefinition(
                "OutputCommand",
                this,
                GuidHelper.GetFullGuid(CharacteristicOutputCommandUuid),
                true,
                (int)(GattProperty.WriteWithoutResponse | GattProperty.Write),
                0,
                (int)(GattPermission.Read)
            );
            CharacteristicDefinitions.Add(InputValue);
            CharacteristicDefinitions.Add(InputFormat);
            CharacteristicDefinitions.Add(InputCommand);
            CharacteristicDefinitions.Add(OutputCommand);
        }
    }
}
