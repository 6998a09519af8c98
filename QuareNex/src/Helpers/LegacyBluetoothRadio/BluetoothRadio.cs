using QuareNex.Generic;
using System;

namespace QuareNex.Helpers.LegacyBluetoothRadio
{
    /// <summary>
    /// The first local Bluetooth radio (a dongle or a built-in one) as the classic Win32 Bluetooth
    /// API sees it.
    /// </summary>
    class BluetoothRadio : IDisposable
    {
        private const string Tag = "LegacyBluetoothRadio";

        private readonly BluetoothRadioHandle handle;

        private BluetoothRadio(BluetoothRadioHandle handle)
        {
            this.handle = handle;
        }

        /// <summary>
        /// Null when there is no radio.
        /// </summary>
        internal static BluetoothRadio GetFirstRadio()
        {
            var findParams = new Win32.BLUETOOTH_FIND_RADIO_PARAMS { dwSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32.BLUETOOTH_FIND_RADIO_PARAMS)) };
            IntPtr radioHandle;
            IntPtr find = Win32.BluetoothFindFirstRadio(ref findParams, out radioHandle);
            if (find == IntPtr.Zero)
            {
                SdkLogger.I(Tag, "[GetFirstRadio] No Bluetooth radio found");
                return null;
            }
            Win32.BluetoothFindRadioClose(find);
            return new BluetoothRadio(new BluetoothRadioHandle(radioHandle));
        }

        /// <summary>
        /// The radio speaks Bluetooth 4.0 or later (LMP version 6) with the LE feature bit (38) set,
        /// and is switched on (connectable).
        /// </summary>
        internal bool IsBLESupportedViaDongleAndTurnedOn()
        {
            var localInfo = new byte[Win32.LocalRadioInfoSize];
            int returned;
            if (!Win32.DeviceIoControl(handle, Win32.IOCTL_BTH_GET_LOCAL_INFO, IntPtr.Zero, 0, localInfo, localInfo.Length, out returned, IntPtr.Zero) || returned < localInfo.Length)
            {
                SdkLogger.I(Tag, "[IsBLESupportedViaDongleAndTurnedOn] Could not read the radio's local info");
                return false;
            }
            ulong lmpFeatures = BitConverter.ToUInt64(localInfo, Win32.LmpFeaturesOffset);
            byte lmpVersion = localInfo[Win32.LmpVersionOffset];
            bool connectable = Win32.BluetoothIsConnectable(handle);
            SdkLogger.I(Tag, $"[IsBLESupportedViaDongleAndTurnedOn] LMP version {lmpVersion}, features 0x{lmpFeatures:x16}, connectable {connectable}");
            return lmpVersion >= 6 && ((lmpFeatures >> 38) & 1UL) == 1UL && connectable;
        }

        public void Dispose()
        {
            handle.Dispose();
        }
    }
}
