/*
 * Base for the per-service definitions. It carries the service name and full UUID, the list of
 * characteristic definitions that subclasses fill from their constructors, and the device service
 * being described. Characteristic lookups accept a string id, a 16-bit id or a full Guid. The
 * first two are converted and passed to the Guid overload, which does the search.
 */
using QuareNex.Generic;
using QuareNex.Helpers;
using QuareNex.Wrapper;
using System;
using System.Collections.Generic;

namespace QuareNex.Bluetooth.Definitions
{
    internal class BluetoothServiceDefinition
    {
        const String Tag = "BluetoothServiceDefinition";
        internal String ServiceName { get; set; }
        internal Guid ServiceUuid { get; set; }
        internal List<BluetoothCharacteristicDefinition> CharacteristicDefinitions { get; set; }
        internal List<Guid> CharacteristicUuids { get; set; }
        internal IGattDeviceService GattDeviceService { get; private set; }

        internal BluetoothServiceDefinition(IGattDeviceService gattDeviceService)
        {
            GattDeviceService = gattDeviceService;
            // Both lists are created here, before any subclass Init adds to
            // CharacteristicDefinitions.
            CharacteristicDefinitions = new List<BluetoothCharacteristicDefinition>();
            CharacteristicUuids = new List<Guid>();
        }

        internal BluetoothCharacteristicDefinition CharacteristicWithUuid(String uuid)
        {
            Guid full = GuidHelper.GetFullGuid(uuid);
            return CharacteristicWithUuid(full);
        }

        internal BluetoothCharacteristicDefinition CharacteristicWithUuid(UInt16 uuid)
        {
            Guid full = Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService.ConvertShortIdToUuid(uuid);
            return CharacteristicWithUuid(full);
        }

        internal BluetoothCharacteristicDefinition CharacteristicWithUuid(Guid uuid)
        {
            // List.Find returns the first definition with an equal UUID, or null when there is
            // none. A null result is logged but still returned, so callers must check for it.
            BluetoothCharacteristicDefinition retVal = CharacteristicDefinitions.Find(definition => definition.Uuid.Equals(uuid));
            if (retVal == null)
            {
                SdkLogger.E(Tag, $"[CharacteristicWithUuid] Could not find Characteristic with Uuid: {uuid}");
            }
            return retVal;
        }

        static string ExtractRealDeviceId(String longDeviceId)
        {
            // Example: "a#b_c#d#e" splits into four tokens, and the second, "b_c", splits into "b"
            // and "c", so "c" is returned. Any other token count or part count gives "".
            String[] tokens = longDeviceId.Split(new String[] { "#" }, StringSplitOptions.None);
            if (tokens.Length != 4)
                return "";

            String[] parts = tokens[1].Split(new String[] { "_" }, StringSplitOptions.None);

            return parts.Length != 2 ? "" : parts[1];
        }


        public override String ToString()
        {
            return String.Format("<{0}: ", GetType().ToString()) + 
                String.Format("< {0}", ServiceName) +
                String.Format("({0})", ServiceUuid) + 
                String.Format(", self.characteristicDefinitions={0}", CharacteristicDefinitions) +
                ">";
        }
    }
}
