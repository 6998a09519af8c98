/*
 * Connects to a device through the operating system's pairing. ConnectSpecificOS first tries an
 * already paired device by finding its paired entry and loading its service definitions. If that
 * fails, it waits for the app's permission, unpairs and pairs again. PairAsync starts OS pairing
 * with callbacks that update ConnectingState, and FinishPairingAsync then polls until the paired
 * entry and its definitions appear. Unpairing waits until ApproveUnpair completes
 * permitUnpairTask, and both connect paths end in FinishConnectingAsync under the connect timeout.
 */
using QuareNex.Bluetooth.Definitions.Paired;
using QuareNex.Commands;
using QuareNex.Generic;
using QuareNex.Helpers;
using QuareNex.Wrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace QuareNex.Bluetooth.Paired
{
    // The majority of the SDK is shared across platforms (Android, iOS, etc.). For some features,
    // the actual method of interacting with the OS is somewhat different, though. This api is implemnted
    // seperately for each OS.
    internal class BluetoothDevicePaired : BluetoothDevice
    {
        const string Tag = "BLE:BluetoothDevicePaired";
        public BluetoothDevicePaired(string deviceId, IDeviceInformation standartDevice, BluetoothDeviceManager deviceManager)
            : base(deviceId, standartDevice, deviceManager)
        {
        }

        protected async override Task ConnectSpecificOS()
        {
            SdkLogger.I(Tag, $"[ConnectSpecificOS] connect to paired devices");
            if (nativeDevice.IsPaired)
            {
                // Kept because ConnectPairedAsync overwrites nativeDevice with the lookup result,
                // which can be null. The catch restores it before unpairing and pairing again.
                IDeviceInformation origNativeDevice = nativeDevice;
                try
                {
                    SdkLogger.I(Tag, $"[ConnectSpecificOS] - make the first attempt to connect");
                    // Any exception from the lookup, from the definition load or from TimeoutAfter
                    // lands in the catch. The catch turns it into the re-pair path instead of
                    // ending the connect.
                    await ConnectPairedAsync(cancellationToken_).TimeoutAfter((int)deviceManager.ConnectRequestTimeoutInterval.TotalMilliseconds);
                }
                catch (Exception ex)
                {
                    SdkLogger.E(Tag, $"[ConnectSpecificOS] Initial attempt to establish connection with device {DeviceId} has failed: { ex.Message }. Proposing to re-pair the device.");
                    // Set before the approval wait, so the failed-connect state is the one in
                    // place while that wait blocks.
                    ConnectingState = DeviceConnectingState.DeviceConnectingStateFailedConnect;
                    // A refusal ends the connect with an exception, and the device stays paired.
                    if (!await WaitForUnpairApprovalAsync())
                        throw new Exception($"[ConnectSpecificOS] unpairing has not been allowed");

                    nativeDevice = origNativeDevice;
                    // Unpair device - this refreshes GattDeviceServices and other state
                    await GattConfiguration.DeviceInformationWrapper.UnpairAsync(nativeDevice);
                    // Reset to Normal before pairing, because the connecting callback in PairAsync
                    // only switches to PressButton from Normal.
                    ConnectingState = DeviceConnectingState.DeviceConnectingStateNormal;
                    await PairAsync(cancellationToken_);
                }
            }
            else
            {
                SdkLogger.I(Tag, $"[ConnectSpecificOS] Starting to pair device {Name} ..");
                await PairAsync(cancellationToken_);
                SdkLogger.I(Tag, $"[ConnectSpecificOS] Pairing device {Name} done");
            }

            // Reached after either a successful paired connect or a fresh pairing, and bounded by
            // the same ConnectRequestTimeoutInterval.
            await FinishConnectingAsync(cancellationToken_).TimeoutAfter((int)deviceManager.ConnectRequestTimeoutInterval.TotalMilliseconds);
        }

        async Task ConnectPairedAsync(CancellationToken cancellationToken)
        {
            SdkLogger.I(Tag, $"[ConnectPairedAsync] starting");

            // Find the paired native devices
            nativeDevice = await FindPairedNativeDevice(nativeDevice);
            SdkLogger.I(Tag, $"[ConnectPairedAsync] 2");
            // FindPairedNativeDevice returns null when no device exposing the hub service has a
            // matching id.
            if (nativeDevice == null)
                throw new Exception("[ConnectPairedAsync] failed to find paired native device");

            SdkLogger.I(Tag, $"[ConnectPairedAsync] 3");
            cancellationToken.ThrowIfCancellationRequested();

            SdkLogger.I(Tag, $"[ConnectPairedAsync] LoadDefinitionsPaired ... ");
            bool definitions_ok = await BluetoothServiceDefinitionPaired.LoadDefinitionsPaired(nativeDevice, this);
            SdkLogger.I(Tag, $"[ConnectPairedAsync] LoadDefinitionsPaired ... Done ({definitions_ok})");

            if (!definitions_ok)
                throw new Exception("[ConnectPairedAsync] couldn't load BLE service definitions");
        }

        async Task PairAsync(CancellationToken cancellationToken)
        {
            SdkLogger.I(Tag, $"[PairAsync] Trying to pair device {Name}");

            if (!nativeDevice.CanPair)
            {
                SdkLogger.E(Tag, $"[PairAsync] Pairing failed because device is not pairable {Name}");
                throw new Exception("[PairAsync] the device is not pairable");
            }
            // Completed by the connected callback. Awaiting its Task below makes pairing wait
            // until the OS reports the device connected.
            var connectedCompletion = new TaskCompletionSource<object>();
            await GattConfiguration.DeviceInformationWrapper.PairAsync(
                nativeDevice: nativeDevice,
                connected: () =>
                {
                    if (ConnectingState == DeviceConnectingState.DeviceConnectingStatePressButton)
                    {
                        // Immediately after being paired, the user may be prompted by the OS to press the button on the hub.                                        
                        ConnectingState = DeviceConnectingState.DeviceConnectingStateNormal;
                    }
                    connectedCompletion.SetResult(null);
                },
                connecting: () =>
                {
                    // Windows Drivers only supports the event "Connecting" if pairing has already succeeded. So if the device
                    // raises this event, we assume the user already pressed the button on the hub.
                    if (ConnectingState == DeviceConnectingState.DeviceConnectingStateNormal)
                    {
                        ConnectingState = DeviceConnectingState.DeviceConnectingStatePressButton;
                    }
                },
                pairingProgress: (bool shouldAskUserToPressButtonOnHub) =>
                {
                    // Like connecting, this is only supported on windows. We simply forward this to the higher level app.
                    if (shouldAskUserToPressButtonOnHub)
                    {
                        ConnectingState = DeviceConnectingState.DeviceConnectingStatePressButton;
                    }
                    else
                    {
                        ConnectingState = DeviceConnectingState.DeviceConnectingStateNormal;
                    }
                });

            // Checked after the OS pairing call returns, so a cancel during that call skips the
            // waits below.
            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                SdkLogger.D(Tag, $"[PairAsync] Waiting for user to press hardware button after accepting pairing dialog. This might take 2 x 15 secs");

                // 30000 ms is 30 seconds, the two 15-second waits the log line mentions. If
                // connected never fires, this wait times out into the catch.
                await connectedCompletion.Task.TimeoutAfter(30000);

                SdkLogger.D(Tag, $"[PairAsync] Waiting for user to press hardware button after accepting pairing dialog. This might take 2 x 15 secs");

                await FinishPairingAsync(cancellationToken).TimeoutAfter(
                    (int)deviceManager.PairRequestTimeoutInterval.TotalMilliseconds
                );
                SdkLogger.D(Tag, $"[PairAsync] ... Done FinishPairingAsync");
            }
            catch (TimeoutException)
            {
                SdkLogger.D(Tag, $"[PairAsync] Timed out after 30 secs trying to pair {Name}, cancelling");

                // Cancels cancellationTokenSource_ so that work watching its token stops after the
                // timeout. This includes the polling loops in FinishPairingAsync when they were
                // given that token.
                cancellationTokenSource_.Cancel();

                // If the device already counts as paired after a timeout, it is unpaired once the
                // app approves. The next connect then sees IsPaired false and goes through
                // PairAsync again.
                if (nativeDevice.IsPaired)
                {
                    SdkLogger.D(Tag, $"[PairAsync] Device {Name} has been partly paired, possible 'Driver error' state detected - unpairing...");
                    ConnectingState = DeviceConnectingState.DeviceConnectingStateFailedPair;
                    if (!await WaitForUnpairApprovalAsync())
                        throw new Exception($"[PairAsync] unpairing has not been allowed");

                    // Unpair device - this refreshes GattDeviceServices and other state
                    await GattConfiguration.DeviceInformationWrapper.UnpairAsync(nativeDevice);
                }

                // Rethrows the original TimeoutException whether or not the device was unpaired.
                throw;
            }
            SdkLogger.I(Tag, $"[PairAsync] Trying to pair device ... done {Name}");
        }

        async Task FinishPairingAsync(CancellationToken cancellationToken)
        {
            // Wait for the device to show up in the paired list            
            IDeviceInformation pairedNativeDevice = null;
            int findAttempt = 0;

            // Polls every 2 seconds with no attempt limit, so a search that never succeeds ends
            // only through cancellation or the outer PairRequestTimeoutInterval. Task.Delay with
            // the token throws TaskCanceledException if the token is cancelled mid-wait.
            while (pairedNativeDevice == null && !cancellationToken.IsCancellationRequested)
            {
                SdkLogger.D(Tag, $"[FinishPairingAsync] Finding paired native device for {Name}, attempt {++findAttempt}...");
                pairedNativeDevice = await FindPairedNativeDevice(nativeDevice);
                if (pairedNativeDevice != null)
                {
                    SdkLogger.D(Tag, $"[FinishPairingAsync] Found paired native device for {Name}");
                }
                else
                {
                    await Task.Delay(2000, cancellationToken);
                }
            }

            cancellationToken.ThrowIfCancellationRequested();

            // Later steps, and later calls that use nativeDevice, now see the paired entry instead
            // of the one discovered before pairing.
            nativeDevice = pairedNativeDevice; // Reinit our native device from paired version to get all props
            bool loadedDefinitions = false;
            int loadAttempt = 0;

            SdkLogger.D(Tag, $"[FinishPairingAsync] Before Loading BLE service definitions for {Name}, attempt {loadAttempt}, device {BLEDevice?.ConnectionStatus}...");
            // Custom services and characteristics enumerate asynchronously from Windows Driver, so retry here for a while
            while (!loadedDefinitions && !cancellationToken.IsCancellationRequested)
            {

                SdkLogger.D(Tag, $"[FinishPairingAsync] Loading BLE service definitions for {Name}, attempt {++loadAttempt}...");
                // Same loop shape as the search above: it retries every 2 seconds until
                // LoadDefinitionsPaired returns true or the token is cancelled.
                loadedDefinitions = await BluetoothServiceDefinitionPaired.LoadDefinitionsPaired(nativeDevice, this);
                if (loadedDefinitions)
                {
                    SdkLogger.D(Tag, $"[FinishPairingAsync] Loaded BLE service definitions for {Name}");
                }
                else
                {
                    await Task.Delay(2000, cancellationToken);
                }
            }
            SdkLogger.I(Tag, $"[FinishPairingAsync] Paired device {Name}");
        }

        static async Task<IDeviceInformation> FindPairedNativeDevice(IDeviceInformation bleNativeDevice)
        {
            SdkLogger.I(Tag, "[FindPairedNativeDevice] started");
            // Builds a device selector for the hub service UUID and requests the ContainerId
            // property with each result.
            string selector = GattConfiguration.GattDeviceServiceWrapper.GetDeviceSelectorFromUuid(GuidHelper.GetFullGuid(QuareNex.Bluetooth.Definitions.DeviceServiceDefinition.HubService16BitUuid));
            IEnumerable<IDeviceInformation> nativeDevices = await GattConfiguration.DeviceInformationWrapper.FindAllAsync(selector, new String[] { "System.Devices.ContainerId" });
            String bleDeviceId = Helpers.DeviceId.FromDeviceId(bleNativeDevice.Id);
            // Compares ids only after Helpers.DeviceId.FromDeviceId has reduced both, so entries
            // whose raw ids differ can still match. FirstOrDefault gives null when nothing
            // matches.
            return nativeDevices.FirstOrDefault(d => Helpers.DeviceId.FromDeviceId(d.Id) == bleDeviceId);
        }


        async Task<bool> WaitForUnpairApprovalAsync()
        {
            // Waits until ApproveUnpair supplies a value, then clears the field so ApproveUnpair
            // does nothing while it stays null.
            bool permit = await permitUnpairTask.Task;
            permitUnpairTask = null;
            SdkLogger.D(Tag, $"[WaitForUnpairApprovalAsync] Permitted device {DeviceId} to be unpaired: {permit}");
            return permit;
        }

        internal void ApproveUnpair(Boolean approve)
        {
            // Ignored when no approval is pending.
            if (permitUnpairTask != null)
            {
                permitUnpairTask.SetResult(approve);
            }
        }

    }
}
