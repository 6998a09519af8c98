/*
 * Lists the characteristics of a wrapped Windows GATT service that match one UUID through the
 * asynchronous GetCharacteristicsForUuidAsync call, logging before and after it. A failed query
 * yields an empty list instead of an exception. Callers therefore see a failure and a service with
 * no such characteristic the same way, and only the logged status tells them apart.
 */
using QuareNex.Generic;
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;

namespace QuareNex.Wrapper.Pairless
{
    class GattDeviceServicePairless : GattDeviceService
    {
        private const string Tag = "BLE:GattDeviceServicePairless";
        internal GattDeviceServicePairless(Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService gattDeviceService)
            : base(gattDeviceService) { }

        public async override Task<IReadOnlyList<GattCharacteristic>> GetCharacteristics(Guid characteristicUuid)
        {
            int i = 0;

            SdkLogger.I(Tag, $"[GetCharacteristics] ({i}) <= GetCharacteristics({characteristicUuid}) for service {gattDeviceService.Uuid}");
            var gattCharacteristicsResult = await gattDeviceService.GetCharacteristicsForUuidAsync(characteristicUuid);
            SdkLogger.I(Tag, $"[GetCharacteristics] ({i}) => GetCharacteristics({characteristicUuid}) for service {gattDeviceService.Uuid}");
            // Any status other than Success, such as Unreachable, is logged with its value before
            // the empty list is returned.
            if (gattCharacteristicsResult.Status != Windows.Devices.Bluetooth.GenericAttributeProfile.GattCommunicationStatus.Success)
            {
                SdkLogger.I(Tag, $"[GetCharacteristics] ({i}) status {gattCharacteristicsResult.Status} for service {gattDeviceService.Uuid}");
                return new List<GattCharacteristic>();
            }

            return new List<GattCharacteristic>(gattCharacteristicsResult.Characteristics.Select((characteristic) => { return new GattCharacteristic(characteristic); }));
        }
    }
}
