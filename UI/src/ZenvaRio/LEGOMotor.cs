namespace ZenvaRio {
    using System.Collections.Generic;

    public class LEGOMotor : LEGOService {

        public const int MaxAllowedPower = 100;

#if UNITY_METRO && !UNITY_EDITOR
        static void LEGOService_run(string legoDeviceID, string connectID, string motorDirection, string power) => LEGOPlatformUtils.WinRT.LEGOService.run(legoDeviceID, connectID, motorDirection, power);
        static void LEGOService_brake(string legoDeviceID, string connectID) => LEGOPlatformUtils.WinRT.LEGOService.brake(legoDeviceID, connectID);
        static void LEGOService_drift(string legoDeviceID, string connectID) => LEGOPlatformUtils.WinRT.LEGOService.drift(legoDeviceID, connectID);
#elif UNITY_IOS && !UNITY_EDITOR
        static void LEGOService_run(string legoDeviceID, string connectID, string motorDirection, string power) => LEGOPlatformUtils.Apple.LEGOService.run(legoDeviceID, connectID, motorDirection, power);
        static void LEGOService_brake(string legoDeviceID, string connectID) => LEGOPlatformUtils.Apple.LEGOService.brake(legoDeviceID, connectID);
        static void LEGOService_drift(string legoDeviceID, string connectID) => LEGOPlatformUtils.Apple.LEGOService.drift(legoDeviceID, connectID);
#elif UNITY_ANDROID && !UNITY_EDITOR
        static void LEGOService_run(string legoDeviceID, string connectID, string motorDirection, string power) => LEGOPlatformUtils.Android.SDK.ServiceWrapper.Run(legoDeviceID, connectID, motorDirection, power);
        static void LEGOService_brake(string legoDeviceID, string connectID) => LEGOPlatformUtils.Android.SDK.ServiceWrapper.Brake(legoDeviceID, connectID);
        static void LEGOService_drift(string legoDeviceID, string connectID) => LEGOPlatformUtils.Android.SDK.ServiceWrapper.Drift(legoDeviceID, connectID);
#elif UNITY_STANDALONE_WIN || UNITY_EDITOR
        static void LEGOService_run(string legoDeviceID, string connectID, string motorDirection, string power) => LEGOPlatformUtils.Windows.SDK.ServiceWrapper.Run(legoDeviceID, connectID, motorDirection, power);
        static void LEGOService_brake(string legoDeviceID, string connectID) => LEGOPlatformUtils.Windows.SDK.ServiceWrapper.Brake(legoDeviceID, connectID);
        static void LEGOService_drift(string legoDeviceID, string connectID) => LEGOPlatformUtils.Windows.SDK.ServiceWrapper.Drift(legoDeviceID, connectID);
#endif

        #region Properties
        /// <summary> Motor power. </summary>
        public int Power {
            get;
            private set;
        }

        /// <summary> Motor Direction. Left(Clockwise), Right(Anti-Clockwise ). </summary>
        public MotorDirection Direction {
            get;
            private set;
        }

        /// <summary> Returns true if this motor is braking. </summary>
        public bool IsBraking {
            get {
                return Direction == MotorDirection.LEMotorDirectionBraking;
            }
        }

        /// <summary> Returns true if this motor is drifting. </summary>
        public bool IsDrifting {
            get {
                return Direction == MotorDirection.LEMotorDirectionDrifting;
            }
        }
        #endregion

        #region Constructors        
        internal LEGOMotor(JSONNode jsonData, ILEGODevice legoDevice)
            : base(jsonData, legoDevice) {
        }
        #endregion

        #region Public Functions
        /// <summary> Runs the motor in the given <paramref name="motorDirection"/> and <paramref name="power"/> </summary>
        /// <param name="motorDirection"> Motor Direction. Left(Clockwise), Right(Anti-Clockwise ). </param>
        /// <param name="power">Power &lt; 0, 100 &gt; </param>
        public void Run(MotorDirection motorDirection, int power) {
            Direction = motorDirection;
            Power = power;
            LEGOService_run(Device.DeviceID, ConnectInfo.ConnectID, ((int)motorDirection).ToString(), power.ToString());
        }

        /// <summary> Brakes the motor. </summary>
        public void Brake() {
            Direction = MotorDirection.LEMotorDirectionBraking;
            Power = 0;
            LEGOService_brake(Device.DeviceID, ConnectInfo.ConnectID);
        }

        /// <summary> Drifts the motor. </summary>
        public void Drift() {
            Direction = MotorDirection.LEMotorDirectionDrifting;
            Power = 0;
            LEGOService_drift(Device.DeviceID, ConnectInfo.ConnectID);
        }

        public override void UpdateServiceData(JSONNode jsonData) {
            base.UpdateServiceData(jsonData);

            Dictionary<string, JSONNode> jsonDictionary = jsonData.GetDictionary();

            // Sensor values
            if (jsonDictionary.ContainsKey("ServiceData")) {
                Dictionary<string, JSONNode> serviceData = JSONNodeUtil.GetNode("ServiceData", jsonDictionary).GetDictionary();
                Power = JSONNodeUtil.GetNode("Power", serviceData).GetInt();
                Direction = (MotorDirection)JSONNodeUtil.GetNode("MotorDirection", serviceData).GetInt();
            }
        }
        #endregion
        public enum MotorDirection {
            LEMotorDirectionDrifting,
            LEMotorDirectionLeft,
            LEMotorDirectionRight,
            LEMotorDirectionBraking
        };
    }
}
