/*
 * Models one attached IO of a hub. Create picks a subclass from the IO's type code, and the hub's
 * device code feeds the object through HandleInputFormat and HandleValueData. Each value
 * notification is stored and reported raw to delegates. It is then decoded into floats by the
 * current unit and passed to the subclass's HandleValues. Commands go out through Send, which
 * awaits the device write and runs its callback only after a successful write. Delegates sit in a
 * locked list and are called from a copy, so they may add or remove delegates while being
 * notified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuareNex.Commands;
using QuareNex.Generic;
using QuareNex.Interfaces;

namespace QuareNex.Bluetooth
{
    /// <summary>
    /// An attached IO of a hub, known by its connect ID. Its value bytes come from the hub's input
    /// value notifications, its input format from the hub's input format notifications.
    /// </summary>
    public class BluetoothService : IService
    {
        const string Tag = "BLE:BluetoothService";

        /// <summary>
        /// Type codes that Create matches against ConnectInfo.Type; any code not listed here gets a
        /// plain BluetoothService.
        /// </summary>
        internal const int TypeMotor = 0x01;
        internal const int TypeVoltage = 0x14;
        internal const int TypeCurrent = 0x15;
        internal const int TypePiezoTone = 0x16;
        internal const int TypeRgbLight = 0x17;
        internal const int TypeTiltSensor = 0x22;
        internal const int TypeMotionSensor = 0x23;

        protected readonly BluetoothDevice device;
        private readonly List<IServiceDelegate> delegates = new List<IServiceDelegate>();

        internal BluetoothService(ConnectInfo connectInfo, BluetoothDevice device)
        {
            ConnectInfo = connectInfo;
            this.device = device;
        }

        internal static BluetoothService Create(ConnectInfo connectInfo, BluetoothDevice device)
        {
            // Unknown type codes fall through to the generic service, so every attached IO gets an
            // object and still reports raw value data, even if no subclass reads its values.
            switch (connectInfo.Type)
            {
                case TypeMotor: return new BluetoothMotor(connectInfo, device);
                case TypeVoltage: return new BluetoothVoltageSensor(connectInfo, device);
                case TypeCurrent: return new BluetoothCurrentSensor(connectInfo, device);
                case TypePiezoTone: return new BluetoothPiezoTonePlayer(connectInfo, device);
                case TypeRgbLight: return new BluetoothRgbLight(connectInfo, device);
                case TypeTiltSensor: return new BluetoothTiltSensor(connectInfo, device);
                case TypeMotionSensor: return new BluetoothMotionSensor(connectInfo, device);
                default: return new BluetoothService(connectInfo, device);
            }
        }

        public IDevice Device => device;
        public ConnectInfo ConnectInfo { get; private set; }
        public virtual string ServiceName => "Generic IO";
        public virtual InputFormat DefaultInputFormat => null;
        public InputFormat InputFormat { get; private set; }
        public virtual bool IsInternalService => false;
        public byte[] ValueData { get; private set; }

        public void AddDelegate(IServiceDelegate serviceDelegate)
        {
            // Null delegates and repeats are ignored, so each delegate hears each event once.
            lock (delegates) if (serviceDelegate != null && !delegates.Contains(serviceDelegate)) delegates.Add(serviceDelegate);
        }

        public void RemoveDelegate(IServiceDelegate serviceDelegate)
        {
            lock (delegates) delegates.Remove(serviceDelegate);
        }

        /// <summary>
        /// Calls each delegate that is a T.
        /// </summary>
        protected void NotifyDelegates<T>(Action<T> call) where T : class
        {
            IServiceDelegate[] snapshot;
            // The list is copied under the lock and the calls run outside it. Delegate code
            // therefore never runs while the lock is held, and a delegate can add or remove
            // delegates without disturbing this loop. OfType keeps only the delegates that
            // implement T.
            lock (delegates) snapshot = delegates.ToArray();
            foreach (var serviceDelegate in snapshot.OfType<T>())
            {
                try { call(serviceDelegate); }
                catch (Exception exception) { SdkLogger.E(Tag, "Delegate failed: " + exception); }
            }
        }

        public void UpdateInputFormat(InputFormat inputFormat)
        {
            // Goes out on the input channel. InputFormat is not changed here; it changes only when
            // the hub's format notification reaches HandleInputFormat.
            Send(InputCommand.InputFormatCommand(inputFormat), true, null);
        }

        /// <summary>
        /// The current format (or the default) in another mode, with notifications on.
        /// </summary>
        protected InputFormat InputFormatWithMode(int mode)
        {
            // Keeps the current interval, unit and notification flag and changes only the mode.
            // With no format and no default, it uses interval 1, SI units and notifications on.
            var format = InputFormat ?? DefaultInputFormat;
            return InputFormat.InputFormatWithConnectId(ConnectInfo.ConnectId, ConnectInfo.Type, mode, format?.DeltaInterval ?? 1, format?.Unit ?? InputFormatUnit.SI, format?.NotificationsEnabled ?? true);
        }

        /// <summary>
        /// Writes a command to the hub; onWritten runs once the hub has taken it.
        /// </summary>
        protected async void Send(byte[] command, bool input, Action onWritten)
        {
            // Send is async void, so callers never wait and cannot catch its errors; failures are
            // logged here instead. onWritten is skipped when the write returns false or throws.
            try
            {
                var written = input ? await device.WriteInputCommandAsync(command) : await device.WriteOutputCommandAsync(command);
                if (written)
                {
                    onWritten?.Invoke();
                }
            }
            catch (Exception exception)
            {
                SdkLogger.E(Tag, $"[Send] Command for service {ConnectInfo.ConnectId} failed: {exception.Message}");
            }
        }

        internal void HandleInputFormat(InputFormat newFormat)
        {
            var oldFormat = InputFormat;
            // The property is set before notifying, so delegates that read InputFormat already see
            // the new format.
            InputFormat = newFormat;
            NotifyDelegates<IServiceDelegate>(d => d.DidUpdateInputFormat(this, oldFormat, newFormat));
        }

        internal void HandleValueData(byte[] newData)
        {
            var oldData = ValueData;
            // ValueData is updated first so that delegates see the new bytes. HandleValues then
            // decodes with whatever InputFormat is current; before any format has arrived,
            // FloatUnit is false and the bytes are read as signed bytes.
            ValueData = newData;
            NotifyDelegates<IServiceDelegate>(d => d.DidUpdateValueData(this, oldData, newData));
            HandleValues(ValuesFromData(newData));
        }

        /// <summary>
        /// The service's own reading of its values.
        /// </summary>
        protected virtual void HandleValues(float[] values)
        {
        }

        private bool FloatUnit => InputFormat != null && (InputFormat.Unit == InputFormatUnit.SI || InputFormat.Unit == InputFormatUnit.Angle);

        /// <summary>
        /// One float per 4 bytes in the SI and Angle units, one signed byte per value otherwise.
        /// </summary>
        protected float[] ValuesFromData(byte[] data)
        {
            if (FloatUnit)
            {
                // Any leftover bytes are dropped: 10 bytes give 2 floats. BitConverter reads them
                // in the machine's byte order.
                return Enumerable.Range(0, data.Length / 4).Select(i => BitConverter.ToSingle(data, i * 4)).ToArray();
            }
            // Each byte is read as signed, so 0xFF becomes -1 and 0x7F becomes 127.
            return data.Select(b => (float)(sbyte)b).ToArray();
        }

        public int IntegerFromData(byte[] data)
        {
            // Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4. Null or empty data
            // gives 0.
            return (int)Math.Round(FloatFromData(data));
        }

        public float FloatFromData(byte[] data)
        {
            var values = data == null ? new float[0] : ValuesFromData(data);
            // Only the first decoded value is used, and 0 is returned when there is none.
            return values.Length > 0 ? values[0] : 0;
        }
    }
}
