/*
 * Connects without OS pairing. ConnectSpecificOS loads the service definitions straight from the
 * native device under the connect timeout, then finishes connecting. A failed or timed-out load is
 * only logged and is not retried. FinishConnectingAsync still runs, bounded by its own
 * ConnectRequestTimeoutInterval.
 */
using QuareNex.Bluetooth.Definitions.Paired;
using QuareNex.Bluetooth.Definitions.Pairless;
using QuareNex.Commands;
using QuareNex.Generic;
using QuareNex.Helpers;
using QuareNex.Wrapper;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuareNex.Bluetooth.Pairless
{
    internal class BluetoothDevicePairless : BluetoothDevice
    {
        const string Tag = "BLE:BluetoothDevicePairless";
        public BluetoothDevicePairless(string deviceId, IDeviceInformation standartDevice, BluetoothDeviceManager deviceManager)
            : base(deviceId, standartDevice, deviceManager)
        {
        }

        protected async override Task ConnectSpecificOS()
        {
            SdkLogger.I(Tag, $"[ConnectSpecificOS] connect without paired devices");
            try
            {
                SdkLogger.I(Tag, $"[ConnectSpecificOS] - make the first attempt to connect");
                await ConnectPairlessAsync(cancellationToken_).TimeoutAfter((int)deviceManager.ConnectRequestTimeoutInterval.TotalMilliseconds);
            }
            catch (Exception ex)
            {
                // The exception is logged and dropped, so control always reaches
                // FinishConnectingAsync.
                SdkLogger.E(Tag, $"[ConnectSpecificOS] - Initial attempt to establish connection with device {DeviceId} has failed: {ex.Message}.");
            }
            await FinishConnectingAsync(cancellationToken_).TimeoutAfter((int)deviceManager.ConnectRequestTimeoutInterval.TotalMilliseconds);
        }

        async Task ConnectPairlessAsync(CancellationToken cancellationToken)
        {
            SdkLogger.I(Tag, $"[ConnectPairlessAsync] starting");

            // Checked once before loading, and the load itself is not given the token.
            cancellationToken.ThrowIfCancellationRequested();

            SdkLogger.I(Tag, $"[ConnectPairlessAsync] LoadDefinitionsPairless ... ");
            bool definitions_ok = await BluetoothServiceDefinitionPairless.LoadDefinitionsPairless(nativeDevice, this);
            SdkLogger.I(Tag, $"[ConnectPairlessAsync]: LoadDefinitionsPairless ... Done ({definitions_ok})");

            // A false result becomes an exception, which ConnectSpecificOS logs and discards.
            if (!definitions_ok)
                throw new Exception("[ConnectPairlessAsync] couldn't load BLE service definitions");
        }
    }
}
