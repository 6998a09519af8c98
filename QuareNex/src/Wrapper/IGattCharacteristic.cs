/*
 * Mirrors the GattCharacteristic members used to subscribe to value changes, set the client
 * characteristic configuration descriptor, and read or write values, so callers work through an
 * interface.
 */
using System;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;

namespace QuareNex.Wrapper
{
    internal interface IGattCharacteristic
    {
        GattProtectionLevel ProtectionLevel { get; set; }
        Guid Uuid { get; }

        // Events
        event Windows.Foundation.TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;

        // Methods
        void RegisterValueChangedCallback();
        /// <summary>
        /// Under the Bluetooth GATT standard, this descriptor controls whether the device sends
        /// notifications or indications for the characteristic.
        /// </summary>
        Task<GattReadClientCharacteristicConfigurationDescriptorResult> ReadClientCharacteristicConfigurationDescriptorAsync();
        Task<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue clientCharacteristicConfigurationDescriptorValue);
        Task<GattReadResult> ReadValueAsync();
        Task<GattCommunicationStatus> WriteValueAsync(IBuffer buffer);
        /// <summary>
        /// GattWriteOption chooses between a write that waits for a response and one that does not.
        /// </summary>
        Task<GattCommunicationStatus> WriteValueAsync(IBuffer buffer, GattWriteOption writeOption);
    }
}
