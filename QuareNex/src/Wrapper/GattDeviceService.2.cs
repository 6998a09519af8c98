/*
 * Covers GATT service lookup: building a selector string from a service UUID, opening a service by
 * id, and listing its characteristics for a UUID.
 */
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuareNex.Wrapper
{
    internal interface IGattDeviceService
    {
        Task<IReadOnlyList<GattCharacteristic>> GetCharacteristics(Guid characteristicUuid);
        /// <summary>
        /// Dispose is declared directly, not through IDisposable, so a using statement cannot take
        /// this interface type.
        /// </summary>
        void Dispose();
        Guid Uuid { get; }
    }

    internal interface IGattDeviceServiceWrapper
    {
        Task<IGattDeviceService> FromIdAsync(string id);
        string GetDeviceSelectorFromUuid(Guid uuid);
    }
}
