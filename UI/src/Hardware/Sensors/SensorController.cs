/*
 * Turns hub sensor readings into integers keyed by HardwarePort and forwards value changes to
 * registered observers. A lazily created single instance registers itself with the device manager.
 * At creation it also registers with every interrogated device and with each motion or tilt sensor
 * service on it, and later device and service callbacks keep those registrations current. Value
 * updates are mapped back to a by-port HardwarePort before observers see them.
 */
using System.Collections.Generic;
using UnityEngine;
using ZenvaRio;
using System;
using System.Linq;
using Hardware;
using Managers;

namespace Hardware.Sensors
{
    /// <summary>
    /// One or more generic sensors; observers can register as interested in sensor values at a port.
    /// The aim of this class is to not let SDK objects leak into the GUI parts of the code.
    /// </summary>
    public class SensorController : ILEGODeviceManagerDelegate, ILEGODeviceDelegate, ILEGOServiceDelegate
    {
        /// <summary>
        /// Notified in DidUpdateValueData; a null entry, or an observer whose callback returns
        /// true, is dropped after that notification.
        /// </summary>
        public List<ISensorControllerObserver> SensorControllerObservers = new List<ISensorControllerObserver>();
        private static SensorController instance;

        private SensorController()
        {
            AppManager.Instance.LEGODeviceManager.RegisterDelegate(this);
            // Register ourself as an observer for every sensor service connected.
            var participatingDevices = AppManager.Instance.LEGODeviceManager.DevicesInState(DeviceState.InterrogationFinished);
            // Devices that have not reached InterrogationFinished are skipped here; DidChangeState
            // registers them once they reach it, and DidAddService covers sensor services added
            // later.
            foreach (LEGODevice devC in participatingDevices)
            {
                devC.RegisterDelegate(this);
                foreach (LEGOService servC in devC.Services)
                {
                    // Only motion and tilt sensors are subscribed, so the value callbacks this
                    // object asks for come from these two sensor types.
                    if (servC.ConnectInfo.Type == IOType.LEIOTypeMotionSensor ||
                       servC.ConnectInfo.Type == IOType.LEIOTypeTiltSensor)
                    {
                        servC.RegisterDelegate(this);
                    }
                }
            }
        }

        public void AddObserver(ISensorControllerObserver observer)
        {
            // Duplicates are ignored, so an observer added twice is still notified once per
            // update.
            if (!SensorControllerObservers.Contains(observer))
            {
                SensorControllerObservers.Add(observer);
            }
        }

        public static SensorController Instance
        {
            get
            {
                if (instance == null)
                    instance = new SensorController();
                return instance;
            }
        }

        public int CurrentDistanceSensorValue(HardwarePort port)
        {
            return CurrentSensorValue(port, IOType.LEIOTypeMotionSensor);
        }

        public int CurrentTiltSensorValue(HardwarePort port)
        {
            return CurrentSensorValue(port, IOType.LEIOTypeTiltSensor);
        }

        /// <summary>
        /// With a null port, the first sensor of that type in by-port order is read. With a port,
        /// that port's attached service is read. The result is 0 when nothing is attached or the
        /// attached service is of another type.
        /// </summary>
        public int CurrentSensorValue(HardwarePort port, IOType sensorType)
        {
            ILEGOService chosenService = null;
            if (port == null)
            {
                chosenService = FirstAttachedService(sensorType);
            }
            else
            {
                chosenService = port.AttachedService();
            }

            if (chosenService != null && chosenService.ConnectInfo.Type == sensorType)
            {
                // The cast truncates toward zero, so a raw value of 4.7 gives 4 and -2.5 gives -2.
                return (int)chosenService.Value;
            }
            return 0;
        }

        /// <summary>
        /// Maps the five tilt mode names to fixed integer codes; an unrecognised name returns 0,
        /// the same as TiltSensorNeutral.
        /// </summary>
        public int ValueFromTiltSensorMode(string mode)
        {
            if (mode == "TiltSensorLeft")
                return 7;
            else if (mode == "TiltSensorRight")
                return 5;
            else if (mode == "TiltSensorForward")
                return 9;
            else if (mode == "TiltSensorBackward")
                return 3;
            else if (mode == "TiltSensorNeutral")
                return 0;
            return 0;
        }

        #region ILEGODeviceManagerDelegate
        public void DeviceDidAppear(ILEGODevice legoDevice)
        {
            legoDevice.RegisterDelegate(this);
        }
        public void DeviceDidDisappear(ILEGODevice legoDevice)
        {
            legoDevice.UnregisterDelegate(this);
        }
        public void DidDisconnectFromDevice(ILEGODevice legoDevice)
        {
            // Unregistering on disconnect happens only on Windows Store builds; on other platforms
            // the device keeps this delegate until DeviceDidDisappear.
            if (Utils.PlatformDefines.IsWindowsStoreApp())
            {
                legoDevice.UnregisterDelegate(this);
            }
        }
        public void DidFailToConnectToDevice(ILEGODevice legoDevice)
        {

        }
        public void DidConnectoToDevice(ILEGODevice legoDevice)
        {

        }
        #endregion
        #region ILEGODeviceDelegate
        public void DidChangeState(ILEGODevice legoDevice, DeviceState oldState, DeviceState newState)
        {
            if (newState == DeviceState.InterrogationFinished)
            {
                legoDevice.RegisterDelegate(this);
            }
        }

        public void DidChangeConnectingState(ILEGODevice legoDevice, DeviceConnectingState oldState, DeviceConnectingState newState)
        {

        }

        public void DidAddService(ILEGODevice legoDevice, ILEGOService service)
        {
            // Uses the same filter as the constructor: a service added later is subscribed only if
            // it is a motion or tilt sensor.
            if (service.ConnectInfo.Type == IOType.LEIOTypeMotionSensor ||
               service.ConnectInfo.Type == IOType.LEIOTypeTiltSensor)
            {
                service.RegisterDelegate(this);
            }
        }

        public void DidChangeButtonState(ILEGODevice legoDevice, bool pressed)
        {
        }

        public void DidChangeName(ILEGODevice legoDevice, string oldDeviceName, string newDeviceName)
        {
        }

        public void DidFailToAddServiceWithError(ILEGODevice legoDevice, ILEGOService service, string error)
        {
        }

        public void DidRemoveService(ILEGODevice legoDevice, ILEGOService service)
        {
            service.UnregisterDelegate(this);
        }

        public void DidUpdateBatteryLevel(ILEGODevice legoDevice, int oldBatteryLevel, int newBatteryLevel)
        {
        }

        public void DidUpdateLowVoltageState(ILEGODevice legoDevice, bool lowVoltage)
        {
        }

        public void DidUpdateDeviceInfo(ILEGODevice legoDevice)
        {
        }
        #endregion
        #region ILEGOServiceDelegate
        public void DidChangeState(ILEGOService service, ServiceState oldState, ServiceState newState)
        {
        }

        public void DidUpdateInputFormat(ILEGOService service, LEGOInputFormat oldFormat, LEGOInputFormat newFormat)
        {
        }

        /// <summary>
        /// Runs once per value change of a subscribed sensor. The port is looked up from the
        /// service, then each observer receives the new value truncated to int.
        /// </summary>
        public void DidUpdateValueData(ILEGOService service, float oldValue, float newValue)
        {
            HardwarePort port = PortFromService(service as LEGOService);
            // Walks backwards so that removing entry i does not shift the observers still to be
            // visited.
            for (int i = SensorControllerObservers.Count - 1; i > -1; i--)
            {
                // While entries are added only through AddObserver the list holds no duplicates,
                // so Remove drops exactly entry i.
                if (SensorControllerObservers[i] == null || SensorControllerObservers[i].DidUpdateValueData(this, (int)newValue, port, service.ioType)) // remove the delegate if null or its task has completed
                    SensorControllerObservers.Remove(SensorControllerObservers[i]);
            }

        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Returns the first service of the given type in by-port order, starting at hub One left;
        /// returns null when no port has one.
        /// </summary>
        public ILEGOService FirstAttachedService(IOType type)
        {
            ILEGOService result = null;
            foreach (var port in HardwareAddressing.ListOfAllHardwarePortsForAddressingMode(HardwareAddressing.Mode.ByPort))
            {
                var service = port.AttachedService();
                if (service != null && service.ConnectInfo.Type == type)
                {
                    result = service;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks every by-port port without stopping, so if more than one matches, the last one in
        /// list order is returned. With no match it returns null, and observers then receive a null
        /// port.
        /// </summary>
        public HardwarePort PortFromService(LEGOService service)
        {
            HardwarePort result = null;
            foreach (var port in HardwareAddressing.ListOfAllHardwarePortsForAddressingMode(HardwareAddressing.Mode.ByPort))
            {
                if (port.HasServiceConnected(service))
                {
                    result = port;
                }
            }
            return result;
        }
        
        #endregion
    }
}
