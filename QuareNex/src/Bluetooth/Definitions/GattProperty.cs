using System;

namespace QuareNex.Bluetooth.Definitions
{
    /// <summary>
    /// Characteristic properties, the bits of the GATT characteristic declaration.
    /// </summary>
    [Flags]
    internal enum GattProperty
    {
        Broadcast = 0x01,
        Read = 0x02,
        WriteWithoutResponse = 0x04,
        Write = 0x08,
        Notify = 0x10,
        Indicate = 0x20
    }

    [Flags]
    internal enum GattPermission
    {
        Read = 0x01,
        Write = 0x02
    }
}
