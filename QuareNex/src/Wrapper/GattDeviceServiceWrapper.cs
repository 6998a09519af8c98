/*
 * Exposes two static platform GattDeviceService calls through an instance interface, logging each
 * before and after. FromIdAsync opens the service for a device id and hands a non-null result to
 * the Factory to build this project's wrapper. GetDeviceSelectorFromUuid returns the platform's
 * query string for finding devices that expose a given service UUID.
 */
using System;
using System.Threading.Tasks;
using QuareNex.Factory;
using QuareNex.Generic;
using WindowsBluetoothGenericAttributeProfile = Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace QuareNex.Wrapper
{
	internal class GattDeviceServiceWrapper : IGattDeviceServiceWrapper
	{
		// MARK: - Properties

		private const string Tag = "BLE:GattDeviceServiceWrapper";

		// MARK: - Public functions

		public async Task<IGattDeviceService> FromIdAsync(string id)
		{
			SdkLogger.V(Tag, $"<= GattDeviceService.FromIdAsync({id})");
			var result = await WindowsBluetoothGenericAttributeProfile.GattDeviceService.FromIdAsync(id);
			// Prints NULL instead of reading Uuid because the platform call can return null.
			SdkLogger.V(Tag, $"=> GattDeviceService.FromIdAsync({id}): {(result == null ? "NULL" : result.Uuid.ToString())}");
			// A null platform result passes through as null, so callers must check before using
			// the service.
			return result != null ? QuareNex.Factory.Factory.CreateGattDeviceService(result) : null;
		}

		public string GetDeviceSelectorFromUuid(Guid uuid)
		{
			SdkLogger.V(Tag, $"<= GattDeviceService.GetDeviceSelectorFromUuid({uuid})");
			var result = WindowsBluetoothGenericAttributeProfile.GattDeviceService.GetDeviceSelectorFromUuid(uuid);
			SdkLogger.V(Tag, $"=> GattDeviceService.GetDeviceSelectorFromUuid({uuid}): {result}");
			return result;
		}

	}
}
