using Microsoft.Win32.SafeHandles;
using System;

namespace QuareNex.Helpers.LegacyBluetoothRadio
{
    /// <summary>
    /// Zero and -1 both count as invalid, so ReleaseHandle runs only for other values.
    /// </summary>
    class BluetoothRadioHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        // Allows the OwnsHandle property to be defined from the derived class
        internal BluetoothRadioHandle ( bool ownsHandle ) : base ( ownsHandle )
        {
        }

        /// <summary>
        /// Takes ownership, so the handle is closed on dispose or finalization.
        /// </summary>
        internal BluetoothRadioHandle ( IntPtr handle ) : base ( true )
        {
            SetHandle ( handle );
        }

        protected override bool ReleaseHandle ()
        {
            return Win32.CloseHandle ( handle );
        }
    }
}
