/*
 * Wraps a Windows.Devices.Enumeration.DeviceInformation behind IDeviceInformation, forwarding id,
 * name, property bag and pairing flags to the wrapped object. Update applies a
 * DeviceInformationUpdate to that same object, so properties read afterward reflect the change.
 */
using Windows.Devices.Enumeration;

namespace QuareNex.Wrapper
{
	internal class DeviceInformation : IDeviceInformation
	{
		// MARK: - Properties

		public string Id => deviceInformation.Id;

		public string Name => deviceInformation.Name;

		public System.Collections.Generic.IReadOnlyDictionary<string, object> Properties => deviceInformation.Properties;

		/// <summary>
		/// IsPaired and CanPair are read from Pairing on each access rather than cached, so they
		/// follow any Update.
		/// </summary>
		public bool IsPaired => deviceInformation.Pairing.IsPaired;

		public bool CanPair => deviceInformation.Pairing.CanPair;
		
		// MARK: - Private properties

		private global::Windows.Devices.Enumeration.DeviceInformation deviceInformation;

		// MARK: - Public functions

		internal DeviceInformation(global::Windows.Devices.Enumeration.DeviceInformation deviceInformation) => this.deviceInformation = deviceInformation;

		/// <summary>
		/// Updates the DeviceInformation for this device.
		/// </summary>
		public void Update(global::Windows.Devices.Enumeration.DeviceInformationUpdate deviceInformationUpdate) => deviceInformation.Update(deviceInformationUpdate);
	}

}
