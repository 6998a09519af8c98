/*
 * Wraps a Windows GATT characteristic so that read, write and descriptor operations each log a
 * verbose line before the platform call (marked <=) and after it with the outcome (marked =>).
 * Notifications flow from the platform's ValueChanged into this wrapper's own ValueChanged event,
 * but only after RegisterValueChangedCallback has subscribed the private handler, so callers must
 * register before expecting events. The value read and write methods check the wrapped
 * characteristic for null and return null or Unreachable instead of calling through; the
 * descriptor methods and properties do not check.
 */
using System;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using QuareNex.Generic;
using WindowsBluetoothGenericAttributeProfile = Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace QuareNex.Wrapper
{
    internal class GattCharacteristic : IGattCharacteristic
    {
        // MARK: - Properties

        public WindowsBluetoothGenericAttributeProfile.GattProtectionLevel ProtectionLevel
        {
            get => characteristic.ProtectionLevel;
            set
            {
                // Logs before assigning, so the log records the requested level even if the
                // assignment itself fails.
                SdkLogger.V(Tag, $"Set ProtectionLevel of characteristic {characteristic.Uuid} to {value}");
                characteristic.ProtectionLevel = value;
            }
        }
		
		public Guid Uuid => characteristic.Uuid;

		// MARK: - Private properties

		private const string Tag = "BLE:GattCharacteristic";

        /// <summary>
        /// Assigned only by the constructor; the null checks in the value methods cover a null
        /// passed there.
        /// </summary>
        private readonly WindowsBluetoothGenericAttributeProfile.GattCharacteristic characteristic;

        // MARK: - Events

		public event global::Windows.Foundation.TypedEventHandler<GattCharacteristic, WindowsBluetoothGenericAttributeProfile.GattValueChangedEventArgs> ValueChanged;

		// MARK: - Public functions

		internal GattCharacteristic(WindowsBluetoothGenericAttributeProfile.GattCharacteristic characteristic) => this.characteristic = characteristic;

        public void RegisterValueChangedCallback()
        {
	        SdkLogger.V(Tag, $"Registered value changed callback for characteristic {characteristic.Uuid}");
	        // Each call adds another subscription, so calling this twice raises ValueChanged twice
	        // per notification.
	        characteristic.ValueChanged += CharacteristicOnValueChanged;
        }

        public async Task<WindowsBluetoothGenericAttributeProfile.GattReadClientCharacteristicConfigurationDescriptorResult> ReadClientCharacteristicConfigurationDescriptorAsync()
        {
	        SdkLogger.V(Tag, $"<= ReadClientCharacteristicConfigurationDescriptorAsync() for characteristic {characteristic.Uuid}");
            var result = await characteristic.ReadClientCharacteristicConfigurationDescriptorAsync();
	        // Only the Status of the result is logged, not the descriptor value it carries.
	        SdkLogger.V(Tag, $"=> ReadClientCharacteristicConfigurationDescriptorAsync() for characteristic {characteristic.Uuid}: {result.Status}");
            return result;
        }

        public async Task<WindowsBluetoothGenericAttributeProfile.GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(
	        WindowsBluetoothGenericAttributeProfile.GattClientCharacteristicConfigurationDescriptorValue clientCharacteristicConfigurationDescriptorValue)
        {
	        SdkLogger.V(Tag, $"<= WriteClientCharacteristicConfigurationDescriptorAsync() for characteristic {characteristic.Uuid} to {clientCharacteristicConfigurationDescriptorValue}");
            // Writing a value such as Notify to the client characteristic configuration descriptor
            // asks the device to send notifications, which then arrive through the handler
            // registered above.
            var result = await characteristic.WriteClientCharacteristicConfigurationDescriptorAsync(clientCharacteristicConfigurationDescriptorValue);
	        SdkLogger.V(Tag, $"=> WriteClientCharacteristicConfigurationDescriptorAsync() for characteristic {characteristic.Uuid} to {clientCharacteristicConfigurationDescriptorValue}: {result}");
            return result;
        }

        public async Task<WindowsBluetoothGenericAttributeProfile.GattReadResult> ReadValueAsync()
        {
	        if (characteristic != null)
	        {
		        SdkLogger.V(Tag, $"<= ReadValueAsync(BluetoothCacheMode.Uncached) for characteristic {characteristic.Uuid}");
		        // Uncached makes the platform read from the device instead of returning a value it
		        // has cached.
		        var result = await characteristic.ReadValueAsync(BluetoothCacheMode.Uncached);
		        SdkLogger.V(Tag, $"=> ReadValueAsync(BluetoothCacheMode.Uncached) for characteristic {characteristic.Uuid}: {result}");
		        return result;
	        }
	        else
	        {
		        // Returns null rather than a GattReadResult with an error status, so callers must
		        // null-check the result.
		        return null;
	        }
        }

        public async Task<WindowsBluetoothGenericAttributeProfile.GattCommunicationStatus> WriteValueAsync(global::Windows.Storage.Streams.IBuffer buffer)
        {
	        if (characteristic != null)
	        {
		        SdkLogger.V(Tag, $"<= WriteValueAsync(buffer) for characteristic {characteristic.Uuid}");
		        // Uses the platform's default write option; the overload below lets the caller
		        // choose with or without response.
		        var result = await characteristic.WriteValueAsync(buffer);
		        SdkLogger.V(Tag, $"=> WriteValueAsync(buffer) for characteristic {characteristic.Uuid}: {result}");
		        return result;
	        }
	        else
	        {
		        // Reports Unreachable without touching the device, the same outcome the platform
		        // gives when the device cannot be reached.
		        return WindowsBluetoothGenericAttributeProfile.GattCommunicationStatus.Unreachable;
	        }
        }

        public async Task<WindowsBluetoothGenericAttributeProfile.GattCommunicationStatus> WriteValueAsync(
	        global::Windows.Storage.Streams.IBuffer buffer,
	        WindowsBluetoothGenericAttributeProfile.GattWriteOption writeOption)
        {
	        if (characteristic != null)
	        {
		        SdkLogger.V(Tag, $"<= WriteValueAsync(buffer, {writeOption}) for characteristic {characteristic.Uuid}");
		        var result = await characteristic.WriteValueAsync(buffer, writeOption);
		        SdkLogger.V(Tag, $"=> WriteValueAsync(buffer, {writeOption}) for characteristic {characteristic.Uuid}: {result}");
		        return result;
	        }
	        else
	        {
		        return WindowsBluetoothGenericAttributeProfile.GattCommunicationStatus.Unreachable;
	        }
        }

		// MARK: - Private functions

		private void CharacteristicOnValueChanged(WindowsBluetoothGenericAttributeProfile.GattCharacteristic sender, WindowsBluetoothGenericAttributeProfile.GattValueChangedEventArgs args)
		{
			SdkLogger.V(Tag, $"Value changed for characteristic {sender.Uuid}");

			// The null-conditional call avoids an exception when nothing has subscribed; the args
			// are forwarded unchanged.
			ValueChanged?.Invoke(this, args);
		}
    }

}
