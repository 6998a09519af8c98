/*
 * Lists the characteristics of a wrapped Windows GATT service that match one UUID, using the
 * platform's non-async GetCharacteristics call. Each result is wrapped in the SDK's
 * GattCharacteristic type, and an info log is written before and after the platform call.
 */
using QuareNex.Generic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuareNex.Wrapper.Paired
{
    class GattDeviceServicePaired : GattDeviceService
    {
        private const string Tag = "BLE:GattDeviceServicePaired";
        internal GattDeviceServicePaired(Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService gattDeviceService)
            : base(gattDeviceService) { }

        public async override Task<IReadOnlyList<GattCharacteristic>> GetCharacteristics(Guid characteristicUuid)
        {
            int i = 0;

            SdkLogger.I(Tag, $"[GetCharacteristics] ({i}) <= GetCharacteristics({characteristicUuid}) for service {gattDeviceService.Uuid}");
            var gattCharacteristicsResult = gattDeviceService.GetCharacteristics(characteristicUuid);
            SdkLogger.I(Tag, $"[GetCharacteristics] ({i}) => GetCharacteristics({characteristicUuid}) for service {gattDeviceService.Uuid}");

            // Each platform characteristic gets its own wrapper. The list is built eagerly, so the
            // returned collection does not re-run the query.
            return new List<GattCharacteristic>(gattCharacteristicsResult.Select((characteristic) => { return new GattCharacteristic(characteristic); }));
        }
    }
}
