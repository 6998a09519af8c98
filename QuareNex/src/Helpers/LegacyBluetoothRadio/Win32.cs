/*
 * P/Invoke declarations for the classic Win32 Bluetooth calls. They find the first local radio,
 * ask whether it is connectable, read its local info through DeviceIoControl and close the
 * handles. The offset constants locate fields inside the buffer that the local-info control code
 * fills.
 */
using System;
using System.Runtime.InteropServices;

namespace QuareNex.Helpers.LegacyBluetoothRadio
{
    /// <summary>
    /// The classic Win32 Bluetooth calls the legacy radio check makes.
    /// </summary>
    static class Win32
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct BLUETOOTH_FIND_RADIO_PARAMS
        {
            /// <summary>
            /// By Win32 convention the caller sets this to the struct's size before calling
            /// BluetoothFindFirstRadio.
            /// </summary>
            public int dwSize;
        }

        internal const uint IOCTL_BTH_GET_LOCAL_INFO = 0x00410000;

        // BTH_LOCAL_RADIO_INFO: localInfo (272 bytes), flags, hciRevision, hciVersion, then
        // radioInfo (lmpSupportedFeatures at 280, mfg, lmpSubversion, lmpVersion at 292).
        internal const int LocalRadioInfoSize = 296;
        /// <summary>
        /// Byte offsets into the DeviceIoControl output buffer, which must be at least
        /// LocalRadioInfoSize bytes for both fields to be read.
        /// </summary>
        internal const int LmpFeaturesOffset = 280;
        internal const int LmpVersionOffset = 292;

        [DllImport("BluetoothApis.dll", SetLastError = true)]
        internal static extern IntPtr BluetoothFindFirstRadio(ref BLUETOOTH_FIND_RADIO_PARAMS findParams, out IntPtr radio);

        [DllImport("BluetoothApis.dll", SetLastError = true)]
        internal static extern bool BluetoothFindRadioClose(IntPtr find);

        [DllImport("BluetoothApis.dll")]
        internal static extern bool BluetoothIsConnectable(BluetoothRadioHandle radio);

        /// <summary>
        /// outBuffer receives the raw local-info bytes, and bytesReturned tells how many were
        /// actually filled.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool DeviceIoControl(BluetoothRadioHandle device, uint ioControlCode, IntPtr inBuffer, int inBufferSize, byte[] outBuffer, int outBufferSize, out int bytesReturned, IntPtr overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr handle);
    }
}
