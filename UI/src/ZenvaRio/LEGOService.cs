using System.Collections.Generic;

namespace ZenvaRio
{
    /// <summary>
    /// One IO of a device (motor, sensor, light, ...) as the SDK host reports it. Its data arrives
    /// as the host's JSON events and is passed on to the registered delegates; commands go to the
    /// host's ServiceWrapper keyed by device ID and connect ID.
    /// </summary>
    public class LEGOService : ILEGOServiceExtended
    {
        ServiceState _state = ServiceState.Disconnected;

        protected List<ILEGOServiceDelegate> _delegates = new List<ILEGOServiceDelegate>();

        private static void LEGOService_updateInputFormat(string legoDeviceID, string connectID, string mode, string unit, string deltaInterval, bool notificationsEnabled)
        {
            LEGOPlatformUtils.Windows.SDK.ServiceWrapper.UpdateInputFormat(legoDeviceID, connectID, mode, unit, deltaInterval, notificationsEnabled);
        }

        /// <summary>
        /// Reads the full service payload (name, connect info, formats and, in subclasses, the
        /// service data) through UpdateServiceData.
        /// </summary>
        internal LEGOService(JSONNode jsonData, ILEGODevice legoDevice)
        {
            Device = legoDevice;
            UpdateServiceData(jsonData);
        }

        /// <summary>
        /// Builds the class that matches the IO type in the payload's ConnectInfo. Types without
        /// a class of their own (e.g. the generic IO or the tone player) become a plain LEGOService.
        /// </summary>
        internal static LEGOService CreateLEGOService(JSONNode jsonData, ILEGODevice legoDevice)
        {
            Dictionary<string, JSONNode> connectInfo = JSONNodeUtil.GetNode("ConnectInfo", jsonData.GetDictionary()).GetDictionary();
            switch ((IOType)JSONNodeUtil.GetNode("Type", connectInfo).GetInt())
            {
                case IOType.LEIOTypeMotor:
                    return new LEGOMotor(jsonData, legoDevice);
                case IOType.LEIOTypeVoltage:
                    return new LEGOVoltageSensor(jsonData, legoDevice);
                case IOType.LEIOTypeCurrent:
                    return new LEGOCurrentSensor(jsonData, legoDevice);
                case IOType.LEIOTypeRGBLight:
                    return new LEGORGBLight(jsonData, legoDevice);
                case IOType.LEIOTypeTiltSensor:
                    return new LEGOTiltSensor(jsonData, legoDevice);
                case IOType.LEIOTypeMotionSensor:
                    return new LEGOMotionSensor(jsonData, legoDevice);
                default:
                    return new LEGOService(jsonData, legoDevice);
            }
        }

        #region ILEGOService implementation

        public string ServiceName { get; private set; }

        public ServiceState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    var oldValue = _state;
                    _state = value;

                    _delegates.ForEach(legoServiceDelegate =>
                    {
                        legoServiceDelegate.DidChangeState(this, oldValue, value);
                    });
                }
            }
        }

        public LEGOConnectInfo ConnectInfo { get; private set; }

        public ILEGODevice Device { get; private set; }

        public bool IsInternalService { get; private set; }

        public LEGOInputFormat DefaultInputFormat { get; private set; }

        public LEGOInputFormat InputFormat { get; private set; }

        public IOType ioType { get { return ConnectInfo.Type; } }

        public float Value { get; private set; }

        /// <summary>
        /// Duplicates are ignored, so each delegate is notified once per event.
        /// </summary>
        public void RegisterDelegate(ILEGOServiceDelegate legoServiceDelegate)
        {
            if (!_delegates.Contains(legoServiceDelegate))
            {
                _delegates.Add(legoServiceDelegate);
            }
        }

        public void UnregisterDelegate(ILEGOServiceDelegate legoServiceDelegate)
        {
            _delegates.Remove(legoServiceDelegate);
        }
        #endregion

        #region ILEGOServiceExtended implementation

        /// <summary>
        /// Asks the host to switch the IO to this format. InputFormat changes only when the host
        /// answers with DidUpdateInputFormat.
        /// </summary>
        public void UpdateInputFormat(LEGOInputFormat inputFormat)
        {
            LEGOService_updateInputFormat(Device.DeviceID, ConnectInfo.ConnectID, inputFormat.Mode.ToString(), inputFormat.Unit.ToString(), inputFormat.DeltaInterval.ToString(), inputFormat.NotificationsEnabled);
        }

        /// <summary>
        /// Applies the keys the payload holds and keeps the rest. Subclasses read their own
        /// ServiceData after calling this.
        /// </summary>
        public virtual void UpdateServiceData(JSONNode jsonData)
        {
            Dictionary<string, JSONNode> jsonDictionary = jsonData.GetDictionary();

            if (jsonDictionary.ContainsKey("ServiceName"))
            {
                ServiceName = jsonDictionary["ServiceName"].GetString();
            }
            if (jsonDictionary.ContainsKey("IsInternalService"))
            {
                IsInternalService = jsonDictionary["IsInternalService"].GetBool();
            }
            if (jsonDictionary.ContainsKey("ConnectInfo"))
            {
                ConnectInfo = new LEGOConnectInfo(jsonDictionary["ConnectInfo"]);
            }
            if (jsonDictionary.ContainsKey("DefaultInputFormat"))
            {
                DefaultInputFormat = LEGOInputFormat.FromJSON(jsonDictionary["DefaultInputFormat"]);
            }
            if (jsonDictionary.ContainsKey("InputFormat"))
            {
                InputFormat = LEGOInputFormat.FromJSON(jsonDictionary["InputFormat"]);
            }
        }

        public void DidUpdateInputFormat(JSONNode jsonData)
        {
            LEGOInputFormat newFormat = LEGOInputFormat.FromJSON(JSONNodeUtil.GetNode("NewInputFormat", jsonData.GetDictionary()));
            // The stored format is passed as the old one, so delegates get both.
            LEGOInputFormat oldFormat = InputFormat;
            InputFormat = newFormat;

            _delegates.ForEach(legoServiceDelegate =>
            {
                legoServiceDelegate.DidUpdateInputFormat(this, oldFormat, newFormat);
            });
        }

        /// <summary>
        /// The host leaves NewValue out when it could not read a value; nothing changes then.
        /// </summary>
        public void DidUpdateValueData(JSONNode jsonData)
        {
            Dictionary<string, JSONNode> jsonDictionary = jsonData.GetDictionary();
            if (!jsonDictionary.ContainsKey("NewValue"))
            {
                return;
            }
            float oldValue = Value;
            Value = jsonDictionary["NewValue"].GetFloat();

            _delegates.ForEach(legoServiceDelegate =>
            {
                legoServiceDelegate.DidUpdateValueData(this, oldValue, Value);
            });
        }
        #endregion
    }
}
