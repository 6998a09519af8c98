// Stand-in for the hub device (not a Windows API): the GATT server of one hub with its attached
// IO (a motor, a tilt sensor, a motion sensor, the built-in RGB light, piezo, voltage and current
// sensors). It answers each write by decoding it on its own:
//   input command  [0x01, connectId, typeId, mode, deltaInterval (uint32 LE), unit, notify] sets a
//                  port's input format (answered on input format);
//   output command [connectId, command, payload length, payload...]: 0x01 motor power (sbyte,
//                  127 = brake, 0 = drift), 0x02 tone (frequency, milliseconds: uint16 LE each),
//                  0x03 stop tone, 0x04 RGB colour (r, g, b), 0x05 colour index;
//   name (UTF-8) renames the hub, any write to disconnect drops the link.
// It notifies attached IO as [connectId, 1, hubIndex, typeId, hardware x4, firmware x4] when that
// notification is switched on, input formats as [0x01, connectId, typeId, mode, delta x4, unit,
// notify], values as [0x01, connectId, values...] (one sbyte per value for units 0-1, one float32
// LE for units 2-3), and a detached IO as [connectId, 0]. Its two ports (connect IDs 1 and 2, hub
// index 0 and 1) hold at most one external IO each, a motor and a motion sensor at first; from
// outside a motor, tilt sensor or motion sensor is plugged or unplugged, the hub tilted, the motion
// sensor's distance, the button, battery and low-voltage state set, and what it was told read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using P = Windows.Devices.Bluetooth.GenericAttributeProfile.GattCharacteristicProperties;

namespace SimulatedHub
{
    /// <summary>
    /// Keeps the hub's state in a table of ports keyed by connect ID, and every entry point locks
    /// the hub so that changes made from outside and writes over the link do not interleave. Each
    /// change a client may see goes through Notify, which takes the characteristics subscribed to
    /// that UUID at that moment and hands their events to Hubs.Post, so handlers run outside the
    /// lock. Reads work at any time, but writes and subscriptions fail while the link is down, and
    /// a disconnect drops every subscription and port notification, so a client must set them up
    /// again.
    /// </summary>
    public class Hub : MarshalByRefObject
    {
        private static Guid Own(string shortId) => new Guid("0000" + shortId + "-1212-efde-1523-785feabcd123");
        private static Guid Std(ushort shortId) => GattDeviceService.ConvertShortIdToUuid(shortId);

        internal static readonly Guid NameUuid = Own("1524"), ButtonUuid = Own("1526"), AttachedIoUuid = Own("1527"), LowVoltageUuid = Own("1528"), DisconnectUuid = Own("152b");
        internal static readonly Guid InputValueUuid = Own("1560"), InputFormatUuid = Own("1561"), InputCommandUuid = Own("1563"), OutputCommandUuid = Own("1565");
        internal static readonly Guid BatteryLevelUuid = Std(0x2a19);

        internal static readonly Dictionary<Guid, Guid[]> Table = new Dictionary<Guid, Guid[]>
        {
            { Own("1523"), new[] { NameUuid, ButtonUuid, AttachedIoUuid, LowVoltageUuid, DisconnectUuid } },
            { Own("4f0e"), new[] { InputValueUuid, InputFormatUuid, InputCommandUuid, OutputCommandUuid } },
            { Std(0x180a), new[] { Std(0x2a26), Std(0x2a27), Std(0x2a28), Std(0x2a29) } },
            { Std(0x180f), new[] { BatteryLevelUuid } },
        };

        internal static P PropertiesOf(Guid uuid)
        {
            if (uuid == NameUuid) return P.Read | P.Write | P.WriteWithoutResponse;
            if (uuid == DisconnectUuid || uuid == InputCommandUuid || uuid == OutputCommandUuid) return P.Write | P.WriteWithoutResponse;
            if (uuid == ButtonUuid || uuid == AttachedIoUuid || uuid == LowVoltageUuid || uuid == InputValueUuid || uuid == InputFormatUuid || uuid == BatteryLevelUuid) return P.Read | P.Notify;
            return P.Read;
        }

        private class Port
        {
            public int ConnectId, HubIndex, TypeId, Mode, Unit, Power, ColorIndex = 3, ToneFrequency;
            public uint Delta;
            public bool Notify, Braking;
            public byte[] Rgb = { 0, 0, 255 };
            public DateTime ToneEnd;
            public float[] LastSent;
            public readonly Dictionary<int, float[]> Values = new Dictionary<int, float[]>();
        }

        private readonly Dictionary<int, Port> ports = new Dictionary<int, Port>();
        private readonly List<GattCharacteristic> subscribers = new List<GattCharacteristic>();
        private readonly List<BluetoothLEDevice> devices = new List<BluetoothLEDevice>();
        /// <summary>
        /// Stays at 100 until SetBatteryLevel changes it; nothing drains here, unlike a real
        /// battery.
        /// </summary>
        private int batteryLevel = 100;
        private bool buttonPressed, lowVoltage;

        internal Hub(ulong address, string name)
        {
            Address = address;
            Name = name;
            Plug(1, Motor);
            Plug(2, MotionSensor);
            AddPort(6, 50, 0x17);
            AddPort(5, 51, 0x16);
            AddPort(4, 52, 0x14, new float[] { 7200 });
            AddPort(7, 53, 0x15, new float[] { 150 });
        }

        private Port AddPort(int connectId, int hubIndex, int typeId, params float[][] valuesByMode)
        {
            var port = new Port { ConnectId = connectId, HubIndex = hubIndex, TypeId = typeId };
            for (int mode = 0; mode < valuesByMode.Length; mode++) port.Values[mode] = valuesByMode[mode];
            return ports[connectId] = port;
        }

        private static byte[] Attached(Port port) => new byte[] { (byte)port.ConnectId, 1, (byte)port.HubIndex, (byte)port.TypeId, 1, 0, 0, 0, 0, 0, 0, 1 };

        public const int Motor = 0x01, TiltSensor = 0x22, MotionSensor = 0x23;

        // A tilt direction in the order of TiltSensorDirection (neutral, backward, right, left,
        // forward, unknown): the code the sensor reports in its tilt mode, its angle (X, Y) in mode 0.
        private static readonly int[] DirectionCodes = { 0, 3, 5, 7, 9, 10 };
        private static readonly float[][] DirectionAngles = { new float[] { 0, 0 }, new float[] { 0, -45 }, new float[] { 45, 0 }, new float[] { -45, 0 }, new float[] { 0, 45 }, new float[] { 0, 0 } };
        private int tiltDirection;
        private float distance = 10;

        public override object InitializeLifetimeService() => null;

        // MARK: - State, readable from outside

        public ulong Address { get; private set; }
        public string Name { get; private set; }
        public bool IsPaired { get; internal set; }
        public bool BondLost { get; internal set; }
        public bool IsConnected { get; private set; }
        internal bool ConnectsOnButton { get; set; }

        public int PortType(int connectId) { lock (this) return ports.TryGetValue(connectId, out var port) ? port.TypeId : 0; }
        public int MotorPower(int connectId) { lock (this) return ports[connectId].Power; }
        public bool MotorBraking(int connectId) { lock (this) return ports[connectId].Braking; }
        public int PortMode(int connectId) { lock (this) return ports[connectId].Mode; }
        public byte[] LightColor(int connectId) { lock (this) return (byte[])ports[connectId].Rgb.Clone(); }
        public int LightColorIndex(int connectId) { lock (this) return ports[connectId].ColorIndex; }
        public int ToneFrequency(int connectId) { lock (this) return ports[connectId].ToneFrequency; }
        public bool TonePlaying(int connectId) { lock (this) return DateTime.Now < ports[connectId].ToneEnd; }

        // MARK: - The world acting on the hub

        public void SetSensorValues(int connectId, int mode, float[] values)
        {
            lock (this) SetValues(ports[connectId], mode, values);
        }

        private void SetValues(Port port, int mode, float[] values)
        {
            port.Values[mode] = values;
            if (port.Mode == mode) SendValue(port, false);
        }

        /// <summary>
        /// Plugs a motor, tilt sensor or motion sensor into port 1 or 2, in place of what was there.
        /// </summary>
        public void Plug(int port, int typeId)
        {
            lock (this)
            {
                Unplug(port);
                var plugged = typeId == TiltSensor ? AddPort(port, port - 1, typeId, DirectionAngles[tiltDirection], new float[] { DirectionCodes[tiltDirection] }, new float[] { 0, 0, 0 })
                    : typeId == MotionSensor ? AddPort(port, port - 1, typeId, new[] { distance }, new float[] { 0 })
                    : AddPort(port, port - 1, typeId);
                Notify(AttachedIoUuid, Attached(plugged));
            }
        }

        public void Unplug(int port)
        {
            lock (this)
            {
                if (port != 1 && port != 2) throw new ArgumentOutOfRangeException(nameof(port), port, "The hub's ports are 1 and 2");
                if (ports.Remove(port)) Notify(AttachedIoUuid, new byte[] { (byte)port, 0 });
            }
        }

        /// <summary>
        /// Tilts the hub (a direction in the order of TiltSensorDirection), as each tilt sensor on it reports.
        /// </summary>
        public void SetTilt(int direction)
        {
            lock (this)
            {
                tiltDirection = direction;
                foreach (var port in ports.Values.Where(p => p.TypeId == TiltSensor).ToList())
                {
                    SetValues(port, 0, DirectionAngles[direction]);
                    SetValues(port, 1, new float[] { DirectionCodes[direction] });
                }
            }
        }

        /// <summary>
        /// Holds something at this distance before each motion sensor.
        /// </summary>
        public void SetDistance(float centimetres)
        {
            lock (this)
            {
                distance = centimetres;
                foreach (var port in ports.Values.Where(p => p.TypeId == MotionSensor).ToList()) SetValues(port, 0, new[] { centimetres });
            }
        }

        public void SetButton(bool pressed)
        {
            lock (this)
            {
                buttonPressed = pressed;
                Notify(ButtonUuid, new[] { (byte)(pressed ? 1 : 0) });
                if (pressed && IsPaired && ConnectsOnButton) Connect();
            }
        }

        public void SetBatteryLevel(int level)
        {
            lock (this) { batteryLevel = level; Notify(BatteryLevelUuid, new[] { (byte)level }); }
        }

        public void SetLowVoltage(bool low)
        {
            lock (this) { lowVoltage = low; Notify(LowVoltageUuid, new[] { (byte)(low ? 1 : 0) }); }
        }

        // MARK: - Link

        internal void Attach(BluetoothLEDevice device) { lock (this) devices.Add(device); }
        internal void Detach(BluetoothLEDevice device) { lock (this) devices.Remove(device); }

        internal void Connect()
        {
            lock (this)
            {
                if (!IsConnected)
                {
                    IsConnected = true;
                    RaiseConnectionStatus();
                }
            }
        }

        internal void Disconnect()
        {
            lock (this)
            {
                if (!IsConnected) return;
                IsConnected = false;
                subscribers.Clear();
                foreach (var port in ports.Values) { port.Notify = false; port.LastSent = null; }
                RaiseConnectionStatus();
            }
        }

        private void RaiseConnectionStatus()
        {
            var snapshot = devices.ToList();
            Hubs.Post(() => snapshot.ForEach(d => d.RaiseConnectionStatusChanged()));
            Hubs.RaiseChanged();
        }

        internal void Pair()
        {
            lock (this)
            {
                IsPaired = true;
                BondLost = false;
                if (!ConnectsOnButton) Connect();
                Hubs.RaiseChanged();
            }
        }

        internal void Unpair()
        {
            lock (this)
            {
                IsPaired = false;
                Disconnect();
                Hubs.RaiseChanged();
            }
        }

        // MARK: - GATT server

        internal byte[] Read(Guid uuid)
        {
            lock (this)
            {
                if (uuid == NameUuid) return Encoding.UTF8.GetBytes(Name);
                if (uuid == ButtonUuid) return new[] { (byte)(buttonPressed ? 1 : 0) };
                if (uuid == LowVoltageUuid) return new[] { (byte)(lowVoltage ? 1 : 0) };
                if (uuid == BatteryLevelUuid) return new[] { (byte)batteryLevel };
                // The device information characteristics give fixed strings here, whereas a real
                // hub reports its own.
                if (uuid == Std(0x2a26)) return Encoding.UTF8.GetBytes("1.0.00.0224");
                if (uuid == Std(0x2a27)) return Encoding.UTF8.GetBytes("0.1.00.0000");
                if (uuid == Std(0x2a28)) return Encoding.UTF8.GetBytes("2.0.00.0001");
                if (uuid == Std(0x2a29)) return Encoding.UTF8.GetBytes("Simulated");
                return new byte[0];
            }
        }

        internal bool Subscribe(GattCharacteristic characteristic, GattClientCharacteristicConfigurationDescriptorValue value)
        {
            lock (this)
            {
                if (!IsConnected) return false;
                characteristic.Configuration = value;
                subscribers.Remove(characteristic);
                if (value != GattClientCharacteristicConfigurationDescriptorValue.None)
                {
                    subscribers.Add(characteristic);
                    if (characteristic.Uuid == AttachedIoUuid)
                    {
                        foreach (var port in ports.Values.OrderBy(p => p.ConnectId)) Notify(AttachedIoUuid, Attached(port));
                    }
                }
                return true;
            }
        }

        internal GattCommunicationStatus Write(Guid uuid, byte[] value)
        {
            lock (this)
            {
                if (!IsConnected) return GattCommunicationStatus.Unreachable;
                if (uuid == NameUuid)
                {
                    Name = Encoding.UTF8.GetString(value);
                    Hubs.RaiseChanged();
                    return GattCommunicationStatus.Success;
                }
                if (uuid == DisconnectUuid)
                {
                    Hubs.Post(Disconnect);
                    return GattCommunicationStatus.Success;
                }
                if (uuid == InputCommandUuid) return InputCommand(value) ? GattCommunicationStatus.Success : GattCommunicationStatus.ProtocolError;
                if (uuid == OutputCommandUuid) return OutputCommand(value) ? GattCommunicationStatus.Success : GattCommunicationStatus.ProtocolError;
                return GattCommunicationStatus.ProtocolError;
            }
        }

        private bool InputCommand(byte[] value)
        {
            Port port;
            if (value.Length < 2 || !ports.TryGetValue(value[1], out port)) return false;
            if (value[0] != 0x01 || value.Length != 10 || value[2] != port.TypeId) return false;
            port.Mode = value[3];
            port.Delta = BitConverter.ToUInt32(value, 4);
            port.Unit = value[8];
            port.Notify = value[9] != 0;
            port.LastSent = null;
            Notify(InputFormatUuid, value);
            if (port.Notify) SendValue(port, true);
            return true;
        }

        private bool OutputCommand(byte[] value)
        {
            Port port;
            if (value.Length < 3 || value[2] != value.Length - 3 || !ports.TryGetValue(value[0], out port)) return false;
            switch (value[1])
            {
                // Only records the power and the brake; no motor turns here, and the value
                // reported back is this stored power.
                case 0x01 when port.TypeId == Motor && value[2] == 1:
                    port.Braking = value[3] == 127;
                    port.Power = port.Braking ? 0 : (sbyte)value[3];
                    SendValue(port, false);
                    return true;
                // Only records the frequency and the end time; no sound is made, and TonePlaying
                // compares that end with the clock.
                case 0x02 when port.TypeId == 0x16 && value[2] == 4:
                    port.ToneFrequency = value[3] | value[4] << 8;
                    port.ToneEnd = DateTime.Now.AddMilliseconds(value[5] | value[6] << 8);
                    return true;
                case 0x03 when port.TypeId == 0x16 && value[2] == 0:
                    port.ToneFrequency = 0;
                    port.ToneEnd = DateTime.Now;
                    return true;
                case 0x04 when port.TypeId == 0x17 && value[2] == 3:
                    port.Rgb = new[] { value[3], value[4], value[5] };
                    return true;
                case 0x05 when port.TypeId == 0x17 && value[2] == 1:
                    port.ColorIndex = value[3];
                    return true;
            }
            return false;
        }

        private void SendValue(Port port, bool force)
        {
            if (!IsConnected || (!port.Notify && !force)) return;
            float[] values;
            if (port.TypeId == Motor) values = new float[] { port.Power };
            else if (!port.Values.TryGetValue(port.Mode, out values)) return;
            if (!force && port.LastSent != null && port.LastSent.Length == values.Length
                && values.Zip(port.LastSent, (a, b) => Math.Abs(a - b)).All(d => d < Math.Max(port.Delta, 1e-6f))) return;
            port.LastSent = values;
            var data = new List<byte> { 0x01, (byte)port.ConnectId };
            foreach (var v in values)
            {
                if (port.Unit <= 1) data.Add((byte)(sbyte)Math.Max(-128, Math.Min(127, Math.Round(v))));
                else data.AddRange(BitConverter.GetBytes(v));
            }
            Notify(InputValueUuid, data.ToArray());
        }

        private void Notify(Guid uuid, byte[] value)
        {
            var targets = subscribers.Where(c => c.Uuid == uuid).ToList();
            Hubs.Post(() => targets.ForEach(c => c.Raise(value)));
        }
    }
}
