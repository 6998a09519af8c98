/*
 * Watches device interfaces of one interface class and reports changes to their enabled state
 * through RadioStateChange. The watcher is created and started in the constructor. A failure to
 * start is logged as a warning, and then no events are raised. Only Updated is handled, so added
 * or removed interfaces raise nothing.
 */
using System;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;

using QuareNex.Generic;
using QuareNex.WinShared.Bluetooth.Radio;

namespace QuareNex.WinShared.Bluetooth.Radio
{
	public class ListeningBluetoothRadio : IBluetoothRadio
	{
		DeviceWatcher watcher;

		const string Tag = "ListeningBluetoothRadio";

		public ListeningBluetoothRadio()
        {
			SetupBluetoothRadioWatcher();

		}

		private void SetupBluetoothRadioWatcher()
		{
			
			try
			{
				// Listen to updates from the radio state - Once the device is attached to the tablet, bluetooth is on!
				String deviceSelector = "System.Devices.InterfaceClassGuid:=\"{0850302a-b344-4fda-9be9-90576b8d46f0}\"";
				// Requesting InterfaceEnabled is what puts that key into the Properties of each
				// update.
				watcher = DeviceInformation.CreateWatcher(deviceSelector, new String[] { "System.Devices.InterfaceEnabled" });

				watcher.Updated += HandleRadioUpdated;
				watcher.Start();
			}
			catch (Exception ex)
			{
				SdkLogger.W(Tag, "[SetupBluetoothRadioWatcher] Failed to start BluetoothRadio watcher");
			}
		}

		private void HandleRadioUpdated(DeviceWatcher sender, DeviceInformationUpdate args)
		{
			try {

				// An update without this key, or with a non-bool value, throws here; it is logged
				// and no event is raised.
				bool radioState = (bool)args.Properties["System.Devices.InterfaceEnabled"];
				// The event is raised on the watcher's callback thread, not on a UI thread.
				this.RadioStateChange?.Invoke(this, radioState);
			} catch (Exception ex) {

				SdkLogger.W(Tag, "[HandleRadioUpdated] Failed to unwrap radio update state");
			}
		}

		public event EventHandler<Boolean> RadioStateChange;
	}
}
