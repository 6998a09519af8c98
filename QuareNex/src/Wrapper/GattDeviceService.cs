/*
 * Abstract base holding a Windows GattDeviceService, with subclasses supplying GetCharacteristics
 * for a given characteristic UUID. Dispose releases the platform service and clears the field, so
 * later Dispose calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuareNex.Generic;
using WindowsBluetoothGenericAttributeProfile = Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace QuareNex.Wrapper
{
	internal abstract class GattDeviceService : IGattDeviceService
	{
		// MARK: - Private properties

		private const string Tag = "BLE:GattDeviceService";

		// MARK: - Internal properties

		internal WindowsBluetoothGenericAttributeProfile.GattDeviceService gattDeviceService;

		// MARK: - Public abstract functions

		public abstract Task<IReadOnlyList<GattCharacteristic>> GetCharacteristics(Guid characteristicUuid);

		// MARK: - Internal functions

		internal GattDeviceService(WindowsBluetoothGenericAttributeProfile.GattDeviceService gattDeviceService) => this.gattDeviceService = gattDeviceService;

		// MARK: - Public functions

		public void Dispose()
		{
			if (gattDeviceService != null) {
				// The UUID is captured before disposal so the closing log line can still print it
				// after the field is cleared.
				var uuid = gattDeviceService.Uuid;
				SdkLogger.D(Tag, $"Disposing GattDeviceService {uuid}");
				gattDeviceService.Dispose();
				// Clearing the field makes a repeated Dispose skip the whole block instead of
				// disposing twice.
				gattDeviceService = null;
				SdkLogger.D(Tag, $"Disposed GattDeviceService {uuid}");
			}
		}
		
		public Guid Uuid => gattDeviceService.Uuid;
	}
}
