/*
 * Concrete services that Create builds for the known IO types. The motor, light and piezo turn
 * method calls into output commands sent through the base Send. The sensors override HandleValues
 * to turn the base class's decoded floats into typed readings and tell their typed delegates. The
 * light, tilt sensor and motion sensor keep their mode in the input format. Reading the mode gives
 * the hub's last confirmed format, and setting it sends a new format that takes effect only once
 * the hub confirms it. The light's color and index change only after a write succeeds. The motor's
 * state changes at once, before the command is sent.
 */
using System;
using QuareNex.Commands;
using QuareNex.Generic;
using QuareNex.Generic.Data;
using QuareNex.Interfaces.Services;
using Windows.UI;

namespace QuareNex.Bluetooth
{
    public class BluetoothMotor : BluetoothService, IMotor
    {
        internal BluetoothMotor(ConnectInfo connectInfo, BluetoothDevice device) : base(connectInfo, device) { }

        public override string ServiceName => "Motor";

        /// <summary>
        /// The hub reports the motor's power as its value.
        /// </summary>
        public override InputFormat DefaultInputFormat => InputFormat.InputFormatWithConnectId(ConnectInfo.ConnectId, ConnectInfo.Type, 0, 1, InputFormatUnit.RAW, true);

        public MotorDirection Direction { get; private set; }
        public int Power { get; private set; }

        /// <summary>
        /// Braking and Drifting go to their own commands, so the power argument is ignored for
        /// them.
        /// </summary>
        public void RunInDirection(MotorDirection direction, int power)
        {
            if (direction == MotorDirection.Braking)
            {
                Brake();
                return;
            }
            if (direction == MotorDirection.Drifting)
            {
                Drift();
                return;
            }
            Direction = direction;
            // Power is clamped to 0..100 (150 gives 100, -20 gives 0). Right sends it as positive
            // and any other direction as negative, so Left with 60 sends -60. Direction and Power
            // are stored before the send, whatever its outcome.
            Power = Math.Max(0, Math.Min(100, power));
            Send(OutputCommand.MotorPowerCommand(ConnectInfo.ConnectId, (sbyte)(direction == MotorDirection.Right ? Power : -Power)), false, null);
        }

        public void Brake()
        {
            Direction = MotorDirection.Braking;
            Power = 0;
            // Brake and Drift send fixed power values that OutputCommand defines rather than a
            // signed percentage, and both reset Power to 0.
            Send(OutputCommand.MotorPowerCommand(ConnectInfo.ConnectId, OutputCommand.BrakePower), false, null);
        }

        public void Drift()
        {
            Direction = MotorDirection.Drifting;
            Power = 0;
            Send(OutputCommand.MotorPowerCommand(ConnectInfo.ConnectId, OutputCommand.DriftPower), false, null);
        }
    }

    public class BluetoothRgbLight : BluetoothService, IRgbLight
    {
        /// <summary>
        /// Local copies that start at the defaults. They are never read back from the hub and
        /// change only when a color write succeeds.
        /// </summary>
        private Color color;
        private int colorIndex;

        internal BluetoothRgbLight(ConnectInfo connectInfo, BluetoothDevice device) : base(connectInfo, device)
        {
            color = DefaultColor;
            colorIndex = DefaultColorIndex;
        }

        public override string ServiceName => "RGB Light";
        public override bool IsInternalService => true;
        /// <summary>
        /// Starts in Discrete mode with notifications off, so the light sends no value
        /// notifications by default.
        /// </summary>
        public override InputFormat DefaultInputFormat => InputFormat.InputFormatWithConnectId(ConnectInfo.ConnectId, ConnectInfo.Type, (int)RgbLightMode.Discrete, 1, InputFormatUnit.RAW, false);

        public Color DefaultColor => Color.FromArgb(255, 0, 0, 255);
        public int DefaultColorIndex => 3;

        /// <summary>
        /// The mode is the light's input format mode.
        /// </summary>
        public RgbLightMode RGBMode
        {
            // With no format yet, mode 0 is cast to RgbLightMode.
            get { return (RgbLightMode)(InputFormat?.Mode ?? 0); }
            set { UpdateInputFormat(InputFormatWithMode((int)value)); }
        }

        public Color Color
        {
            get { return color; }
            set
            {
                // The old color is captured before sending, so the callback reports the change
                // from the value held when the setter ran.
                var oldColor = color;
                // Only R, G and B are sent; the alpha channel is ignored.
                Send(OutputCommand.RgbColorCommand(ConnectInfo.ConnectId, value.R, value.G, value.B), false, () =>
                {
                    color = value;
                    NotifyDelegates<Interfaces.Services.IRgbLightDelegate>(d => d.DidUpdateColor(this, oldColor, value));
                });
            }
        }

        public int ColorIndex
        {
            get { return colorIndex; }
            set
            {
                var oldIndex = colorIndex;
                // The cast keeps the low 8 bits, so 256 sends 0 and -1 sends 255, while colorIndex
                // stores the int as given.
                Send(OutputCommand.RgbColorIndexCommand(ConnectInfo.ConnectId, (byte)value), false, () =>
                {
                    colorIndex = value;
                    NotifyDelegates<Interfaces.Services.IRgbLightDelegate>(d => d.DidUpdateColorIndex(this, oldIndex, value));
                });
            }
        }

        public void SwitchOff()
        {
            // The command follows the current mode. Absolute mode sets black, and any other mode
            // sets index 0.
            if (RGBMode == RgbLightMode.Absolute)
            {
                Color = Color.FromArgb(255, 0, 0, 0);
            }
            else
            {
                ColorIndex = 0;
            }
        }

        public void SwitchToDefaultColor()
        {
            if (RGBMode == RgbLightMode.Absolute)
            {
                Color = DefaultColor;
            }
            else
            {
                ColorIndex = DefaultColorIndex;
            }
        }
    }

    public class BluetoothPiezoTonePlayer : BluetoothService, IPiezoTonePlayer
    {
        internal BluetoothPiezoTonePlayer(ConnectInfo connectInfo, BluetoothDevice device) : base(connectInfo, device) { }

        public override string ServiceName => "Piezo";
        public override bool IsInternalService => true;

        public void PlayFrequency(int frequency, int milliseconds)
        {
            // Both values are clamped to 0..65535 before the cast, so 70000 becomes 65535 and -5
            // becomes 0.
            Send(OutputCommand.PlayToneCommand(ConnectInfo.ConnectId, (ushort)Math.Max(0, Math.Min(ushort.MaxValue, frequency)), (ushort)Math.Max(0, Math.Min(ushort.MaxValue, milliseconds))), false, null);
        }

        /// <summary>
        /// Equal temperament around A4 = 440 Hz, e.g. A in octave 5 gives 880 Hz.
        /// </summary>
        public void PlayNote(PiezoTonePlayerNote note, int octave, int milliseconds)
        {
            // Counts semitones from A4 by octave and by the note's offset from A in the enum. For
            // A in octave 3 this gives -12, and 440 * 2^(-1) is 220 Hz.
            var semitones = (octave - 4) * 12 + (int)note - (int)PiezoTonePlayerNote.A;
            PlayFrequency((int)Math.Round(440 * Math.Pow(2, semitones / 12.0)), milliseconds);
        }

        public void StopPlaying()
        {
            Send(OutputCommand.StopToneCommand(ConnectInfo.ConnectId), false, null);
        }
    }

    public class BluetoothTiltSensor : BluetoothService, ITiltSensor
    {
        internal BluetoothTiltSensor(ConnectInfo connectInfo, BluetoothDevice device) : base(connectInfo, device)
        {
            // Readings start empty and Unknown until the first matching notification arrives.
            Angle = new TiltSensorAngle();
            Crash = new TiltSensorCrash();
            Direction = TiltSensorDirection.Unknown;
        }

        public override string ServiceName => "Tilt Sensor";
        public override InputFormat DefaultInputFormat => InputFormat.InputFormatWithConnectId(ConnectInfo.ConnectId, ConnectInfo.Type, (int)TiltSensorMode.Tilt, 1, InputFormatUnit.SI, true);

        public TiltSensorMode TiltSensorMode
        {
            get { return InputFormat == null ? TiltSensorMode.Unknown : (TiltSensorMode)InputFormat.Mode; }
            set { UpdateInputFormat(InputFormatWithMode((int)value)); }
        }

        public TiltSensorAngle Angle { get; private set; }
        public TiltSensorCrash Crash { get; private set; }
        public TiltSensorDirection Direction { get; private set; }

        protected override void HandleValues(float[] values)
        {
            // Each mode needs a minimum number of values; a shorter notification is dropped
            // without any event. Delegates are told only when Equals reports a change.
            if (TiltSensorMode == TiltSensorMode.Angle && values.Length >= 2)
            {
                var oldAngle = Angle;
                Angle = new TiltSensorAngle { X = values[0], Y = values[1] };
                if (!Angle.Equals(oldAngle)) NotifyDelegates<ITiltSensorDelegate>(d => d.DidUpdateAngle(this, oldAngle, Angle));
            }
            else if (TiltSensorMode == TiltSensorMode.Tilt && values.Length >= 1)
            {
                var oldDirection = Direction;
                // The sensor reports 0, 3, 5, 7, 9 for the directions in their order, anything else when unknown.
                var index = Array.IndexOf(new[] { 0, 3, 5, 7, 9 }, (int)values[0]);
                // The table position is cast straight to TiltSensorDirection, so the enum order
                // must match the table order.
                Direction = index < 0 ? TiltSensorDirection.Unknown : (TiltSensorDirection)index;
                if (Direction != oldDirection) NotifyDelegates<ITiltSensorDelegate>(d => d.DidUpdateDirection(this, oldDirection, Direction));
            }
            else if (TiltSensorMode == TiltSensorMode.Crash && values.Length >= 3)
            {
                var oldCrash = Crash;
                Crash = new TiltSensorCrash { X = values[0], Y = values[1], Z = values[2] };
                if (!Crash.Equals(oldCrash)) NotifyDelegates<ITiltSensorDelegate>(d => d.DidUpdateCrash(this, oldCrash, Crash));
            }
        }
    }

    public class BluetoothMotionSensor : BluetoothService, IMotionSensor
    {
        internal BluetoothMotionSensor(ConnectInfo connectInfo, BluetoothDevice device) : base(connectInfo, device) { }

        public override string ServiceName => "Motion Sensor";
        public override InputFormat DefaultInputFormat => InputFormat.InputFormatWithConnectId(ConnectInfo.ConnectId, ConnectInfo.Type, (int)MotionSensorMode.Detect, 1, InputFormatUnit.SI, true);

        public MotionSensorMode MotionSensorMode
        {
            get { return InputFormat == null ? MotionSensorMode.Unknown : (MotionSensorMode)InputFormat.Mode; }
            set { UpdateInputFormat(InputFormatWithMode((int)value)); }
        }

        public uint Count { get; private set; }
        public float Distance { get; private set; }

        protected override void HandleValues(float[] values)
        {
            // An empty notification is ignored. Unlike the tilt sensor, this sensor notifies on
            // every value, changed or not.
            if (values.Length == 0) return;
            if (MotionSensorMode == MotionSensorMode.Detect)
            {
                var oldDistance = Distance;
                Distance = values[0];
                NotifyDelegates<IMotionSensorDelegate>(d => d.DidUpdateDistance(this, oldDistance, Distance));
            }
            else if (MotionSensorMode == MotionSensorMode.Count)
            {
                // Negative readings are clamped to 0 before the uint cast, so -3 gives a count of
                // 0.
                Count = (uint)Math.Max(0, values[0]);
                NotifyDelegates<IMotionSensorDelegate>(d => d.DidUpdateCount(this, Count));
            }
        }
    }

    public class BluetoothVoltageSensor : BluetoothService, IVoltageSensor
    {
        internal BluetoothVoltageSensor(ConnectInfo connectInfo, BluetoothDevice device) : base(connectInfo, device) { }

        public override string ServiceName => "Voltage";
        public override bool IsInternalService => true;
        public override InputFormat DefaultInputFormat => InputFormat.InputFormatWithConnectId(ConnectInfo.ConnectId, ConnectInfo.Type, 0, 1, InputFormatUnit.SI, true);

        public float MilliVolts { get; private set; }

        /// <summary>
        /// Only the first value is used. Delegates hear every notification, even when the reading
        /// is unchanged.
        /// </summary>
        protected override void HandleValues(float[] values)
        {
            if (values.Length == 0) return;
            MilliVolts = values[0];
            NotifyDelegates<IVoltageSensorDelegate>(d => d.DidUpdateMilliVolts(this, MilliVolts));
        }
    }

    public class BluetoothCurrentSensor : BluetoothService, ICurrentSensor
    {
        internal BluetoothCurrentSensor(ConnectInfo connectInfo, BluetoothDevice device) : base(connectInfo, device) { }

        public override string ServiceName => "Current";
        public override bool IsInternalService => true;
        public override InputFormat DefaultInputFormat => InputFormat.InputFormatWithConnectId(ConnectInfo.ConnectId, ConnectInfo.Type, 0, 1, InputFormatUnit.SI, true);

        public float MilliAmp { get; private set; }

        protected override void HandleValues(float[] values)
        {
            if (values.Length == 0) return;
            MilliAmp = values[0];
            NotifyDelegates<ICurrentSensorDelegate>(d => d.DidUpdateMilliAmp(this, MilliAmp));
        }
    }
}
