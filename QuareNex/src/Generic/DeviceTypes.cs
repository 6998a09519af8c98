using System;
using System.Linq;

namespace QuareNex.Generic
{
    /// <summary>
    /// Same order as the app's DeviceState.
    /// </summary>
    public enum DeviceState
    {
        DisconnectedAdvertising,
        DisconnectedNotAdvertising,
        Connecting,
        Interrogating,
        InterrogationFinished
    }

    /// <summary>
    /// Same order as the app's DeviceConnectingState.
    /// </summary>
    public enum DeviceConnectingState
    {
        DeviceConnectingStateNormal,
        DeviceConnectingStatePressButton,
        DeviceConnectingStateFailedConnect,
        DeviceConnectingStateFailedPair
    }

    /// <summary>
    /// Same order as the app's LEGOMotor.MotorDirection.
    /// </summary>
    public enum MotorDirection
    {
        Drifting,
        Left,
        Right,
        Braking
    }

    public enum RgbLightMode
    {
        Discrete,
        Absolute
    }

    public enum PiezoTonePlayerNote
    {
        C = 1,
        CSharp,
        D,
        DSharp,
        E,
        F,
        FSharp,
        G,
        GSharp,
        A,
        ASharp,
        B
    }

    /// <summary>
    /// How a service's value bytes are read: RAW and Percentage as one signed byte per value, SI
    /// and Angle as one 32-bit float per value.
    /// </summary>
    public enum InputFormatUnit
    {
        RAW,
        Percentage,
        SI,
        Angle
    }

    /// <summary>
    /// A version in four parts, e.g. "1.0.0.224".
    /// </summary>
    public class Revision
    {
        public int Major { get; private set; }
        public int Minor { get; private set; }
        public int BugFix { get; private set; }
        public int Build { get; private set; }

        public string StringRepresentation => string.Format("{0}.{1}.{2}.{3}", Major, Minor, BugFix, Build);

        /// <summary>
        /// Missing or unreadable parts count as 0, e.g. "1.0.00.0224" gives 1.0.0.224.
        /// </summary>
        public static Revision FromString(string text)
        {
            var parts = (text ?? "").Split('.').Select(p => { int v; return int.TryParse(p, out v) ? v : 0; }).Concat(new int[4]).ToArray();
            return new Revision { Major = parts[0], Minor = parts[1], BugFix = parts[2], Build = parts[3] };
        }

        internal static Revision FromBytes(byte[] data, int offset)
        {
            return new Revision { Major = data[offset], Minor = data[offset + 1], BugFix = data[offset + 2], Build = data[offset + 3] };
        }
    }

    public class DeviceInfo
    {
        public Revision FirmwareRevision { get; internal set; }
        public Revision HardwareRevision { get; internal set; }
        public Revision SoftwareRevision { get; internal set; }
        public string ManufacturerName { get; internal set; }
    }

    /// <summary>
    /// Where and what an attached IO is: its connect ID on the hub, its port, its IO type.
    /// </summary>
    public class ConnectInfo
    {
        public int ConnectId { get; internal set; }
        public int HubIndex { get; internal set; }
        public int Type { get; internal set; }
        public Revision HardwareVersion { get; internal set; }
        public Revision FirmwareVersion { get; internal set; }
    }

    /// <summary>
    /// How an IO reports its values: mode, unit, the change (delta) that triggers a notification,
    /// and whether notifications are on.
    /// </summary>
    public class InputFormat
    {
        public int Revision { get; private set; }
        public int ConnectId { get; private set; }
        public int TypeId { get; private set; }
        public int Mode { get; private set; }
        public uint DeltaInterval { get; private set; }
        public InputFormatUnit Unit { get; private set; }
        public bool NotificationsEnabled { get; private set; }

        public static InputFormat InputFormatWithConnectId(int connectId, int typeId, int mode, uint deltaInterval, InputFormatUnit unit, bool notificationsEnabled)
        {
            return new InputFormat { Revision = 1, ConnectId = connectId, TypeId = typeId, Mode = mode, DeltaInterval = deltaInterval, Unit = unit, NotificationsEnabled = notificationsEnabled };
        }

        /// <summary>
        /// Reads the input format the hub notifies (layout in QuareNex.Commands.InputCommand);
        /// null when the data is too short.
        /// </summary>
        internal static InputFormat InputFormatWithData(byte[] data)
        {
            if (data == null || data.Length < 10)
            {
                return null;
            }
            return new InputFormat
            {
                Revision = data[0],
                ConnectId = data[1],
                TypeId = data[2],
                Mode = data[3],
                DeltaInterval = BitConverter.ToUInt32(data, 4),
                Unit = (InputFormatUnit)data[8],
                NotificationsEnabled = data[9] != 0
            };
        }
    }
}
