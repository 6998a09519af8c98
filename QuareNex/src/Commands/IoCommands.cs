using System;
using System.Collections.Generic;
using QuareNex.Generic;

namespace QuareNex.Commands
{
    /// <summary>
    /// Bytes for the IO service's input command characteristic:
    /// [0x01, connectId, typeId, mode, deltaInterval (uint32 LE), unit, notificationsEnabled] sets
    /// an input format (the hub answers on the input format characteristic with the same bytes).
    /// </summary>
    internal static class InputCommand
    {
        internal const byte WriteInputFormat = 0x01;

        internal static byte[] InputFormatCommand(InputFormat format)
        {
            var bytes = new List<byte> { WriteInputFormat, (byte)format.ConnectId, (byte)format.TypeId, (byte)format.Mode };
            bytes.AddRange(BitConverter.GetBytes(format.DeltaInterval));
            bytes.Add((byte)format.Unit);
            bytes.Add((byte)(format.NotificationsEnabled ? 1 : 0));
            return bytes.ToArray();
        }
    }

    /// <summary>
    /// Bytes for the IO service's output command characteristic: [connectId, command, payload
    /// length, payload...].
    /// </summary>
    internal static class OutputCommand
    {
        internal const byte MotorPower = 0x01;
        internal const byte PlayTone = 0x02;
        internal const byte StopTone = 0x03;
        internal const byte RgbColor = 0x04;
        internal const byte RgbColorIndex = 0x05;

        /// <summary>
        /// Power on the hub's motor byte: -100 to 100, the sign giving the direction.
        /// </summary>
        internal const sbyte BrakePower = 127;
        internal const sbyte DriftPower = 0;

        private static byte[] Command(int connectId, byte command, params byte[] payload)
        {
            var bytes = new List<byte> { (byte)connectId, command, (byte)payload.Length };
            bytes.AddRange(payload);
            return bytes.ToArray();
        }

        internal static byte[] MotorPowerCommand(int connectId, sbyte power) => Command(connectId, MotorPower, (byte)power);

        /// <summary>
        /// Frequency in Hz and duration in milliseconds, each a uint16 LE.
        /// </summary>
        internal static byte[] PlayToneCommand(int connectId, ushort frequency, ushort milliseconds) =>
            Command(connectId, PlayTone, (byte)frequency, (byte)(frequency >> 8), (byte)milliseconds, (byte)(milliseconds >> 8));

        internal static byte[] StopToneCommand(int connectId) => Command(connectId, StopTone);

        internal static byte[] RgbColorCommand(int connectId, byte red, byte green, byte blue) => Command(connectId, RgbColor, red, green, blue);

        internal static byte[] RgbColorIndexCommand(int connectId, byte index) => Command(connectId, RgbColorIndex, index);
    }
}
