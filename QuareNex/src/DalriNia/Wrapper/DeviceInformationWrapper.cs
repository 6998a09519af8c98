/*
 * Wraps Windows device enumeration, pairing and unpairing behind IDeviceInformationWrapper, and
 * logs every platform call before and after with its inputs and results. FindAllAsync runs an AQS
 * query and returns the results wrapped. PairAsync pairs by device id with no protection level and
 * then opens a BluetoothLEDevice handle. It polls that handle's connection status in up to two
 * rounds of fifteen one-second checks, raising the user-prompt handler around the second round. It
 * ends by invoking either the connected handler or the not-connected handler, never both.
 * UnpairAsync removes the pairing by id and turns any result other than Unpaired into an
 * exception.
 */
namespace DalriNia.Wrapper
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using QuareNex.Generic;
    using QuareNex.Wrapper;

    using Windows.Devices.Bluetooth;
    using Windows.Devices.Enumeration;

    using DeviceInformation = Windows.Devices.Enumeration.DeviceInformation;

    internal class DeviceInformationWrapper : IDeviceInformationWrapper
    {
        /// <summary>
        /// Prefix passed to every SdkLogger call here, so this class's log lines can be filtered
        /// together.
        /// </summary>
        private const string Tag = "BLE:DeviceInformationWrapper";

        /// <summary>
        /// Logging joins additionalProperties before the query runs, so a null sequence fails in
        /// string.Join before Windows is ever called.
        /// </summary>
        public async Task<List<IDeviceInformation>> FindAllAsync(string aqsFilter, IEnumerable<string> additionalProperties)
        {
            SdkLogger.V(Tag, $"<= DeviceInformation.FindAllAsync('{aqsFilter}', [{string.Join(", ", additionalProperties)}])");
            var devices = await DeviceInformation.FindAllAsync(aqsFilter, additionalProperties);
            SdkLogger.V(Tag, $"=> DeviceInformation.FindAllAsync: [{string.Join(", ", devices.Select(di => di.Id))}]");
            // Each Windows DeviceInformation is wrapped in QuareNex.Wrapper.DeviceInformation; an
            // empty result gives an empty list, not null.
            return devices.Select(device => new QuareNex.Wrapper.DeviceInformation(device)).Cast<IDeviceInformation>().ToList();
        }

        /// <summary>
        /// Reads ConnectionStatus up to `checks` times and returns true at the first Connected
        /// reading, with no further delay. A Disconnected reading waits periodInMs, including after
        /// the last check. With checks 15 and periodInMs 1000, a device that never connects costs
        /// about 15 s before false is returned. A checks value of 0 returns false at once.
        /// </summary>
        private async Task<bool> CheckDeviceConnectedPeriodically(BluetoothLEDevice BLEDevice, int checks, int periodInMs)
        {
            bool result = false;
            for (int i = 0; i < checks; i++)
            {
                if (BLEDevice.ConnectionStatus != BluetoothConnectionStatus.Connected)
                {
                    SdkLogger.D(Tag, $"[CheckDeviceConnectedPeriodically] {i} Waiting {periodInMs} ms before next device connection check");
                    await Task.Delay(periodInMs);
                }
                else
                {
                    SdkLogger.D(Tag, $"[CheckDeviceConnectedPeriodically] {i} Device Connected");
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Disposes each GATT service before the device that owns them.
        /// </summary>
        private void CleanUpBLEDevice(QuareNex.Bluetooth.BluetoothDevice device)
        {
            if (device.BLEDevice != null)
            {
                foreach (var service in device.BLEDevice.GattServices)
                {
                    service.Dispose();
                }
                device.BLEDevice.Dispose();
                // Clearing the reference turns a second call on the same device into a no-op.
                device.BLEDevice = null;

                // Note: it may be necessary to call GC.Collect() to fully release the underlying Windows Runtime BluetoothDevice object.
                // Refer to https://aka.ms/BetterBluetoothCleanup for more info.
                GC.Collect();
            }
        }


        /// <summary>
        /// connectedHandler and notConnectedAfterTimeoutHandler may be null, but
        /// AskForUserToPressButtonHandler is invoked directly. It must therefore be non-null
        /// whenever the device is not connected right after pairing.
        /// </summary>
        public async Task PairAsync(IDeviceInformation deviceInfo, Action connectedHandler, Action notConnectedAfterTimeoutHandler, Action<bool> AskForUserToPressButtonHandler)
        {
            SdkLogger.I(Tag, $"Trying to pair async ({deviceInfo.Id})");

            SdkLogger.V(Tag, $"<= DeviceInformation.CreateFromIdAsync({deviceInfo.Id})");
            // Re-reads the Windows DeviceInformation by id, because pairing needs its Pairing
            // object rather than the wrapper.
            var dev = await DeviceInformation.CreateFromIdAsync(deviceInfo.Id);
            SdkLogger.V(Tag, $"=> DeviceInformation.CreateFromIdAsync({deviceInfo.Id}): {dev}");

            SdkLogger.V(Tag, $"<= PairAsync(DevicePairingProtectionLevel.None)[{deviceInfo.Id}]");

            var doPairingResult = await dev.Pairing.PairAsync(DevicePairingProtectionLevel.None);
            SdkLogger.V(Tag, $"=> PairAsync(DevicePairingProtectionLevel.None)[{deviceInfo.Id}]: status {doPairingResult.Status}, protectionLevel {doPairingResult.ProtectionLevelUsed}");
            // Every status other than Paired throws, so no handler runs and the caller sees the
            // status in the message.
            if (doPairingResult.Status != DevicePairingResultStatus.Paired)
            {
                throw new Exception($"pairing resulted with status {doPairingResult.Status}");
            }

            // FromIdAsync can return null instead of throwing, which is turned into an exception
            // here.
            var bleDev = await BluetoothLEDevice.FromIdAsync(dev.Id);
            if (bleDev == null)
            {
                throw new Exception($"failed to obtain BLE device handle for {dev.Id}");
            }

            bool is_connected = bleDev.ConnectionStatus == BluetoothConnectionStatus.Connected;
            if (!is_connected)
            {
                SdkLogger.I(Tag, $"[WaitForDeviceBeingConnectedAfterPairing] Device wasn't in connected state when the pairing request has been accepted - waiting...");
                try
                {
                    // First round: up to 15 checks one second apart, so roughly 15 s before the
                    // user is asked for anything.
                    is_connected = await CheckDeviceConnectedPeriodically(bleDev, 15, 1000);

                    if (!is_connected)
                    {
                        SdkLogger.I(Tag, $"[WaitForDeviceBeingConnectedAfterPairing] Waiting up to another 15 sec. Status={bleDev?.ConnectionStatus}");

                        // Tells the UI to ask for a button press, then waits a second round of up
                        // to 15 s. The handler is called with false after that round whatever its
                        // outcome.
                        AskForUserToPressButtonHandler(true);

                        is_connected = await CheckDeviceConnectedPeriodically(bleDev, 15, 1000);

                        if (is_connected)
                        {
                            SdkLogger.W(Tag, $"[WaitForDeviceBeingConnectedAfterPairing] Device was connected after waiting a bit, but now all is fine");
                        }
                        else
                        {
                            SdkLogger.W(Tag, $"[WaitForDeviceBeingConnectedAfterPairing] Device was NOT connected after waiting a bit!");
                        }
                        AskForUserToPressButtonHandler(false);
                    }
                    SdkLogger.I(Tag, $"[WaitForDeviceBeingConnectedAfterPairing] Device should now be connected. Status={bleDev?.ConnectionStatus}");
                }
                catch (TimeoutException)
                {
                    SdkLogger.W(Tag, $"[WaitForDeviceBeingConnectedAfterPairing] Device still isn't in connected state after 5 secs, but I will just doublecheck");
                    // The status is read once more, so a device that connected during the wait is
                    // still reported as connected.
                    if (bleDev.ConnectionStatus == BluetoothConnectionStatus.Connected)
                    {
                        SdkLogger.W(Tag, $"[WaitForDeviceBeingConnectedAfterPairing] Device was connected but we did not get any events on it - strange!, but now all is fine");
                        is_connected = true;
                    }
                }
            }
            else
            {
                SdkLogger.W(Tag, $"Device {dev.Id} is already in connected state! Great Job");
                is_connected = true;
            }

            // Exactly one outcome handler runs, chosen by the final is_connected value.
            if (is_connected)
            {
                connectedHandler?.Invoke();
            }
            else
            {
                notConnectedAfterTimeoutHandler?.Invoke();
            }
        }

        /// <summary>
        /// As in PairAsync, the Windows DeviceInformation is fetched again by id so that its
        /// Pairing object can be used.
        /// </summary>
        public async Task UnpairAsync(IDeviceInformation device)
        {
            SdkLogger.V(Tag, $"<= DeviceInformation.CreateFromIdAsync({device.Id})");
            var dev = await DeviceInformation.CreateFromIdAsync(device.Id);
            SdkLogger.V(Tag, $"=> DeviceInformation.CreateFromIdAsync({device.Id}): {dev}");

            SdkLogger.V(Tag, $"<= UnpairAsync({device.Id})");
            var doUnpairingResult = await dev.Pairing.UnpairAsync();
            SdkLogger.V(Tag, $"=> UnpairAsync({device.Id}): status {doUnpairingResult.Status}");

            // Any status other than Unpaired becomes an exception carrying that status.
            if (doUnpairingResult.Status != DeviceUnpairingResultStatus.Unpaired)
            {
                throw new Exception($"unpairing resulted with status {doUnpairingResult.Status}");
            }
        }
    }

}
