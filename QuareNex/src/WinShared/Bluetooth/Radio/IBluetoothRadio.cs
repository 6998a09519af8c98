/*
 * Exposes an event that carries a boolean when the Bluetooth radio's state changes.
 */
using System;

namespace QuareNex.WinShared.Bluetooth.Radio
{
    public interface IBluetoothRadio
    {
        event EventHandler<bool> RadioStateChange;
    }
}
