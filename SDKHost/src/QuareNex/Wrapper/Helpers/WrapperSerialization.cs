using QuareNex.Bluetooth;
using QuareNex.Generic;
using QuareNex.Generic.Data;
using QuareNex.Interfaces;
using QuareNex.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI;

namespace QuareNex.Wrapper.Helpers
{
    public class WrapperSerialization : IWrapperSerialization
    {
        private const string Tag = "WrapperSerialization";

        #region IDevice
        /// <summary>
        /// Serialize a single device to a key/value dictionary with basic information
        /// </summary>
        /// <param name="device">Device instance that should be serialized</param>
        /// <returns>Dictionary/String/Object representation of the device</returns>
        public virtual Dictionary<string, object> SerializeDevice(IDevice device)
        {
            // DeviceInfo, or any of its parts, may be null before the device has reported it. Each
            // field then falls back to an empty string, so the receiver always gets all four keys
            // as strings.
            var deviceInfo = device.DeviceInfo;
            var serializedDeviceInfo = new Dictionary<string, object>
            {
                {"FirmwareRevision", deviceInfo != null && deviceInfo.FirmwareRevision != null ? deviceInfo.FirmwareRevision.StringRepresentation : ""},
                {"HardwareRevision", deviceInfo != null && deviceInfo.HardwareRevision != null ? deviceInfo.HardwareRevision.StringRepresentation : ""},
                {"SoftwareRevision", deviceInfo != null && deviceInfo.SoftwareRevision != null ? deviceInfo.SoftwareRevision.StringRepresentation : ""},
                {"ManufacturerName", deviceInfo != null && deviceInfo.ManufacturerName != null ? deviceInfo.ManufacturerName : ""}
            };
            var serializedDevice = new Dictionary<string, object>
            {
                {"DeviceName", device.Name},
                {"DeviceID", device.DeviceId},
                {"DeviceInfo", serializedDeviceInfo},
                {"ButtonPressed", device.ButtonPressed},
                {"BatteryLevel", device.BatteryLevel},
                {"ConnectedState", (int)device.ConnectState },
                {"ConnectingState", (int)device.ConnectingState }
            };
            return serializedDevice;
        }

        /// <summary>
        /// Serialize a list of devices
        /// </summary>
        /// <param name="devices">List of device instances that should be serialized</param>
        /// <returns>List of serialized devices</returns>
        public virtual List<Dictionary<string, object>> SerializeDevices(List<IDevice> devices)
        {
            // This keeps the input order. An empty list gives an empty list, and a null list
            // throws.
            return devices.Select(d => SerializeDevice(d)).ToList();
        }

        /// <summary>
        /// Serialize a device name change to inform about the change
        /// </summary>
        /// <param name="device">Device instance</param>
        /// <param name="oldName">Old device name</param>
        /// <param name="newName">New device name</param>
        /// <returns>Serialized device name change</returns>
        public virtual Dictionary<string, object> SerializeDeviceNameChange(IDevice device, string oldName, string newName)
        {
            var serializedDevice = new Dictionary<string, object>
            {
                {"DeviceID", device.DeviceId},
                {"OldDeviceName", oldName},
                {"DeviceName", newName}
            };
            return serializedDevice;
        }

        /// <summary>
        /// Serialize a device button state change to inform about the change
        /// </summary>
        /// <param name="device">Device instance</param>
        /// <param name="pressed">Button pressed state</param>
        /// <returns>Serialized device button state change</returns>
        public virtual Dictionary<string, object> SerializeDeviceButtonStateChange(IDevice device, bool pressed)
        {
            var serializedDevice = new Dictionary<string, object>
            {
                 {"DeviceID", device.DeviceId},
                {"ButtonState", pressed}
            };
            return serializedDevice;
        }

        /// <summary>
        /// Serialize a device battery level change to inform about the change
        /// </summary>
        /// <param name="device">Device instance</param>
        /// <param name="level">Battery level</param>
        /// <returns>Serialized device battery level change</returns>
        public virtual Dictionary<string, object> SerializeDeviceBatteryLevel(IDevice device, int level)
        {
            var serializedDevice = new Dictionary<string, object>
            {
                   {"DeviceID", device.DeviceId},
                {"BatteryLevel", level}
            };
            return serializedDevice;
        }

        /// <summary>
        /// Serialize a device low voltage state change to inform about the change
        /// </summary>
        /// <param name="device">Device instance</param>
        /// <param name="lowVoltage">Low voltage state</param>
        /// <returns>Serialized device low voltage state change</returns>
        public virtual Dictionary<string, object> SerializeDeviceLowVoltageState(IDevice device, bool lowVoltage)
        {
            var serializedDevice = new Dictionary<string, object>
            {
                   {"DeviceID", device.DeviceId},
                {"LowVoltageState", lowVoltage}
            };
            return serializedDevice;
        }

        /// <summary>
        /// Serialize a device error message to inform about the error
        /// </summary>
        /// <param name="device">Device instance</param>
        /// <param name="error">Exception with error message</param>
        /// <returns>Serialized device error message</returns>
        public virtual Dictionary<string, object> SerializeDeviceError(IDevice device, Exception error)
        {
            // Only the exception message is sent. The exception type, inner exceptions and the
            // stack trace are not included.
            var serializedDevice = new Dictionary<string, object>
            {
              {"DeviceID", device.DeviceId},
              {"Error", error.Message}
            };
            return serializedDevice;
        }

        #endregion

        #region IService

        // input format

        /// <summary>
        /// Serialize the input format of a service
        /// </summary>
        /// <param name="inputFormat">Input format instance of a service</param>
        /// <returns>Serialized input format</returns>
        public virtual Dictionary<string, object> SerializeInputFormat(InputFormat inputFormat)
        {
            // Returning null instead of an empty map lets a missing format show as null in JSON.
            if (inputFormat == null)
            {
                return null;
            }
            var serializedInputFormat = new Dictionary<string, object>
            {
                {"Revision", inputFormat.Revision},
                {"ConnectID", inputFormat.ConnectId},
                {"TypeID", inputFormat.TypeId},
                {"Mode", inputFormat.Mode},
                {"DeltaInterval", inputFormat.DeltaInterval},
                {"Unit", (int)inputFormat.Unit},
                {"NotificationsEnabled", inputFormat.NotificationsEnabled}
            };
            return serializedInputFormat;
        }

        /// <summary>
        /// Serialize a service without specific data depending on the service type
        /// </summary>
        /// <param name="service">Service instance</param>
        /// <returns>Serialized device</returns>
        public virtual Dictionary<string, object> SerializeService(IService service, bool onlyBasicInfo = false)
        {
            // The short form holds only the keys that identify the service. Every per-service
            // change event below starts from it, so adding keys here changes all of those events.
            if (onlyBasicInfo)
            {
                // serialize basic information for IService
                var serializedSimplifiedService = new Dictionary<string, object>
                {
                    {"DeviceID", service.Device.DeviceId},
                    {"ConnectID", service.ConnectInfo.ConnectId},
                };
                return serializedSimplifiedService;
            }

            // serialize information for IService
            var serializedService = new Dictionary<string, object>
            {
                {"DeviceID", service.Device.DeviceId},
                {"ServiceName", service.ServiceName},
                {"DefaultInputFormat", SerializeInputFormat(service.DefaultInputFormat)},
                {"InputFormat", SerializeInputFormat(service.InputFormat)},
                {"IsInternalService", service.IsInternalService},
                {"ConnectInfo", new Dictionary<string, object>
                {
                    {"ConnectID", service.ConnectInfo.ConnectId},
                    {"HubIndex", service.ConnectInfo.HubIndex},
                    {"HardwareRevision", service.ConnectInfo.HardwareVersion.StringRepresentation},
                    {"SoftwareRevision", service.ConnectInfo.FirmwareVersion.StringRepresentation},
                    {"Type", service.ConnectInfo.Type}
                }
                }
            };
            return serializedService;
        }

        /// <summary>
        /// Serialize a service with serialized data depending on the service type
        /// </summary>
        /// <param name="service">Service instance</param>
        /// <returns>Serialized service with service data</returns>
        public virtual Dictionary<string, object> SerializeServiceWithData(IService service)
        {
            var serializedService = SerializeService(service);
            var serializedServiceData = SerializeServiceData(service);
            // The ServiceData key is added only when there is type-specific data, so a tone player
            // or an unknown service yields the plain service map.
            if (serializedServiceData != null)
            {
                serializedService.Add("ServiceData", serializedServiceData);
            }
            return serializedService;
        }

        /// <summary>
        /// Serialize specific data depending on the service type
        /// </summary>
        /// <param name="service">Service instance</param>
        /// <returns>Serialized service data specific for the respective service</returns>
        public virtual Dictionary<string, object> SerializeServiceData(IService service)
        {
            // The order of these type checks decides which overload runs when a service implements
            // more than one of these interfaces. The first match wins.
            if (service is IMotor)
            {
                return SerializeServiceData(service as IMotor);
            }
            else if (service is IRgbLight)
            {
                return SerializeServiceData(service as IRgbLight);
            }
            else if (service is IMotionSensor)
            {
                return SerializeServiceData(service as IMotionSensor);
            }
            else if (service is ITiltSensor)
            {
                return SerializeServiceData(service as ITiltSensor);
            }
            else if (service is IVoltageSensor)
            {
                return SerializeServiceData(service as IVoltageSensor);
            }
            else if (service is ICurrentSensor)
            {
                return SerializeServiceData(service as ICurrentSensor);
            }
            else if (service is IPiezoTonePlayer)
            {
                return SerializeServiceData(service as IPiezoTonePlayer);
            }
            // do nothing
            return null;
        }

        /// <summary>
        /// Serialize the current data that is specific for a Motor service
        /// </summary>
        /// <param name="motor">Motor instance that should be serialized</param>
        /// <returns>Serialized Motor data</returns>
        public virtual Dictionary<string, object> SerializeServiceData(IMotor motor)
        {
            var serializedMotor = new Dictionary<string, object>
            {
                {"Power", motor.Power},
                {"MotorDirection", (int)motor.Direction }
            };
            return serializedMotor;
        }

        /// <summary>
        /// Serialize the current data that is specific for a RGB Light service
        /// </summary>
        /// <param name="rgbLight">RGB Light instance that should be serialized</param>
        /// <returns>Serialized RGB Light data</returns>
        public virtual Dictionary<string, object> SerializeServiceData(IRgbLight rgbLight)
        {
            var serializedRgbLight = new Dictionary<string, object>
            {
                {"RGBLightMode", (int)rgbLight.RGBMode},
                {"Color", SerializeColor(rgbLight.Color)},
                {"ColorIndex", rgbLight.ColorIndex},
                {"DefaultColor", SerializeColor(rgbLight.DefaultColor)},
                {"DefaultColorIndex", rgbLight.DefaultColorIndex},
            };
            return serializedRgbLight;
        }

        /// <summary>
        /// Serialize the current data that is specific for a Motion Sensor service
        /// </summary>
        /// <param name="motionSensor">Motion Sensor instance that should be serialized</param>
        /// <returns>Serialized Motion Sensor data</returns>
        public virtual Dictionary<string, object> SerializeServiceData(IMotionSensor motionSensor)
        {
            var serializedMotionSensor = new Dictionary<string, object>
            {
                {"Count", motionSensor.Count},
                {"Distance", motionSensor.Distance},
                {"MotionSensorMode", (int)motionSensor.MotionSensorMode}
            };
            return serializedMotionSensor;
        }

        /// <summary>
        /// Serialize the current data that is specific for a Tilt Sensor service
        /// </summary>
        /// <param name="tiltSensor">Tilt Sensor instance that should be serialized</param>
        /// <returns>Serialized Tilt Sensor data</returns>
        public virtual Dictionary<string, object> SerializeServiceData(ITiltSensor tiltSensor)
        {
            var serializedTiltSensor = new Dictionary<string, object>
            {
                {"TiltSensorDirection", (int)tiltSensor.Direction},
                {"TiltSensorMode", (int)tiltSensor.TiltSensorMode},
                {"Angle", new Dictionary<string, object>
                {
                    {"X", tiltSensor.Angle.X},
                    {"Y", tiltSensor.Angle.Y},
                }
                },
                {"Crash", new Dictionary<string, object>
                {
                    {"X", tiltSensor.Crash.X},
                    {"Y", tiltSensor.Crash.Y},
                    {"Z", tiltSensor.Crash.Z},
                }
                }
            };
            return serializedTiltSensor;
        }

        /// <summary>
        /// Serialize the current data that is specific for a Voltage Sensor service
        /// </summary>
        /// <param name="voltageSensor">Voltage Sensor instance that should be serialized</param>
        /// <returns>Serialized Voltage Sensor data</returns>
        public virtual Dictionary<string, object> SerializeServiceData(IVoltageSensor voltageSensor)
        {
            var serializedVoltageSensor = new Dictionary<string, object>
            {
                {"MilliVolts", voltageSensor.MilliVolts}
            };
            return serializedVoltageSensor;
        }

        /// <summary>
        /// Serialize the current data that is specific for a Current Sensor service
        /// </summary>
        /// <param name="currentSensor">Current Sensor instance that should be serialized</param>
        /// <returns>Serialized Current Sensor data</returns>
        public virtual Dictionary<string, object> SerializeServiceData(ICurrentSensor currentSensor)
        {
            var serializedCurrentSensor = new Dictionary<string, object>
            {
                {"MilliAmp", currentSensor.MilliAmp}
            };
            return serializedCurrentSensor;
        }

        /// <summary>
        /// Serialize the current data that is specific for a Piezo Tone Player service
        /// </summary>
        /// <param name="piezoTonePlayer">Piezo Tone Player instance that should be serialized</param>
        /// <returns>Serialized Puzzo Tone Player data</returns>
        public virtual Dictionary<string, object> SerializeServiceData(IPiezoTonePlayer piezoTonePlayer)
        {
            // nothing to serialize for tone player
            return null;
        }

        /// <summary>
        /// Serialize value data of a service for its input format change
        /// </summary>
        /// <param name="service">Service instance</param>
        /// <param name="oldValue">Old raw data of the service</param>
        /// <param name="newValue">New raw data of the service</param>
        /// <returns>Serialized value data of the service</returns>
        public virtual Dictionary<string, object> SerializeServiceValueDataChange(IService service,
            byte[] oldValue, byte[] newValue)
        {
            // serialize basic service information
            var serializedInputData = SerializeService(service, true);
            // determine unit to parse value
            var unit = InputFormatUnit.RAW;
            // The unit starts as RAW. A service with no input format therefore falls through to
            // the motor check or the error branch below.
            if (service.InputFormat != null)
            {
                // first use the input format of the service
                unit = service.InputFormat.Unit;
            }
            // A motor can report RAW while it is in a motor mode, but its value bytes are still
            // read as integers. Removing this case would send motor value changes to the
            // unknown-unit branch, which then logs an error and sends no values.
            if (unit == InputFormatUnit.RAW && service is BluetoothMotor)
            {
                // special case for the motor - if the motor is in a Motor mode then unit is RAW, but should be parsed as Percentage
                unit = InputFormatUnit.Percentage;
            }
            // serialize old and new value depending the unit from input format
            if (unit == InputFormatUnit.Percentage || unit == InputFormatUnit.SI)
            {
                // A null old value, for example on the first reading, leaves out the OldValue key
                // rather than sending null. Receivers must allow for that key being absent.
                if (oldValue != null)
                {
                    serializedInputData.Add("OldValue", service.IntegerFromData(oldValue));
                }
                if (newValue != null)
                {
                    serializedInputData.Add("NewValue", service.IntegerFromData(newValue));
                }
            }
            else if (unit == InputFormatUnit.Angle)
            {
                if (oldValue != null)
                {
                    serializedInputData.Add("OldValue", service.FloatFromData(oldValue));
                }
                if (newValue != null)
                {
                    serializedInputData.Add("NewValue", service.FloatFromData(newValue));
                }
            }
            else
            {
                SdkLogger.E(Tag, "Cannot serialize value with unknown input format unit");
            }
            return serializedInputData;
        }

        /// <summary>
        /// Serialize the input format change of a service 
        /// </summary>
        /// <param name="service">Service instance</param>
        /// <param name="oldFormat">Old input format</param>
        /// <param name="newFormat">New input format</param>
        /// <returns>Serialized input format change data of the service</returns>
        public virtual Dictionary<string, object> SerializeServiceInputFormatChange(IService service, InputFormat oldFormat, InputFormat newFormat)
        {
            // serialize basic service information
            var serializedInputFormatChange = SerializeService(service, true);
            // serialize input formats
            if (oldFormat != null)
            {
                serializedInputFormatChange.Add("OldInputFormat", SerializeInputFormat(oldFormat));
            }
            serializedInputFormatChange.Add("NewInputFormat", SerializeInputFormat(newFormat));
            return serializedInputFormatChange;
        }

        /// <summary>
        /// Serialize the current change of a current sensor service
        /// </summary>
        /// <param name="sensor">Current Sensor instance</param>
        /// <param name="milliAmps">Current measured in milli amperes</param>
        /// <returns>Serialized data of the current sensor service</returns>
        public virtual Dictionary<string, object> SerializeServiceCurrentChange(ICurrentSensor sensor, float milliAmps)
        {
            // serialize basic service information
            var serializedCurrentChange = SerializeService(sensor, true);
            serializedCurrentChange.Add("MilliAmp", milliAmps);
            return serializedCurrentChange;
        }

        /// <summary>
        /// Serialize the distance change of a motion sensor service
        /// </summary>
        /// <param name="sensor">Motion Sensor instance</param>
        /// <param name="oldDistance">Old distance measured in cm</param>
        /// <param name="newDistance">New distance measured in cm</param>
        /// <returns>Serialized data of the motion sensor service</returns>
        public virtual Dictionary<string, object> SerializeServiceDistanceChange(IMotionSensor sensor, float oldDistance, float newDistance)
        {
            // serialize basic service information
            var serializedDistanceChange = SerializeService(sensor, true);
            serializedDistanceChange.Add("OldDistance", oldDistance);
            serializedDistanceChange.Add("NewDistance", newDistance);
            return serializedDistanceChange;
        }

        /// <summary>
        /// Serialize the count change of a motion sensor service
        /// </summary>
        /// <param name="sensor">Motion Sensor instance</param>
        /// <param name="count">Count</param>
        /// <returns>Serialized data of the motion sensor service</returns>
        public virtual Dictionary<string, object> SerializeServiceCountChange(IMotionSensor sensor, int count)
        {
            // serialize basic service information
            var serializedCountChange = SerializeService(sensor, true);
            serializedCountChange.Add("Count", count);
            return serializedCountChange;
        }


        /// <summary>
        /// Serialize the color change of a RGB Light service
        /// </summary>
        /// <param name="rgbLight">RGB Light instance</param>
        /// <param name="oldColor">Old color used by the RGB Light</param>
        /// <param name="newColor">New color used by the RGB Light</param>
        /// <returns>Serialized data of the RGB Light service</returns>
        public virtual Dictionary<string, object> SerializeServiceColorChange(IRgbLight rgbLight, Color oldColor, Color newColor)
        {
            // serialize basic service information
            var serializedColorChange = SerializeService(rgbLight, true);
            serializedColorChange.Add("OldColor", SerializeColor(oldColor));
            serializedColorChange.Add("NewColor", SerializeColor(newColor));
            return serializedColorChange;
        }

        /// <summary>
        /// Serialize the color index change of a RGB Light service
        /// </summary>
        /// <param name="rgbLight">RGB Light instance</param>
        /// <param name="oldIndex">Old index of the current color used by the RGB Light</param>
        /// <param name="newIndex">New index of the current color used by the RGB Light</param>
        /// <returns>Serialized data of the RGB Light service</returns>
        public virtual Dictionary<string, object> SerializeServiceColorIndexChange(IRgbLight rgbLight, int oldIndex, int newIndex)
        {
            // serialize basic service information
            var serializedColorIndexChange = SerializeService(rgbLight, true);
            serializedColorIndexChange.Add("OldColorIndex", oldIndex);
            serializedColorIndexChange.Add("NewColorIndex", newIndex);
            return serializedColorIndexChange;
        }

        /// <summary>
        /// Serialize the direction change of a Tilt Sensor service
        /// </summary>
        /// <param name="sensor">Tilt Sensor instance</param>
        /// <param name="oldDirection">Old position of the device</param>
        /// <param name="newDirection">New position of the device</param>
        /// <returns>Serialized data of the Tilt Sensor service</returns>
        public virtual Dictionary<string, object> SerializeServiceDirectionChange(ITiltSensor sensor, TiltSensorDirection oldDirection, TiltSensorDirection newDirection)
        {
            // serialize basic service information
            var serializedDirectionChange = SerializeService(sensor, true);
            serializedDirectionChange.Add("OldDirection", (int)oldDirection);
            serializedDirectionChange.Add("NewDirection", (int)newDirection);
            return serializedDirectionChange;
        }

        /// <summary>
        /// Serialize the angle change of a Tilt Sensor service
        /// </summary>
        /// <param name="sensor">Tilt Sensor instance</param>
        /// <param name="oldAngle">Old angle</param>
        /// <param name="newAngle">New angle</param>
        /// <returns>Serialized data of the Tilt Sensor service</returns>
        public virtual Dictionary<string, object> SerializeServiceAngleChange(ITiltSensor sensor, TiltSensorAngle oldAngle, TiltSensorAngle newAngle)
        {
            // serialize basic service information
            var serializedAngleChange = SerializeService(sensor, true);
            // A null previous angle leaves out OldAngle, but newAngle is read without a check and
            // must not be null.
            if (oldAngle != null)
            {
                serializedAngleChange.Add("OldAngle", new Dictionary<string, object>
                {
                    {"X", oldAngle.X},
                    {"Y", oldAngle.Y},
                });
            }
            serializedAngleChange.Add("NewAngle", new Dictionary<string, object>
            {
                {"X", newAngle.X},
                {"Y", newAngle.Y},
            });
            return serializedAngleChange;
        }

        /// <summary>
        /// Serialize the crash change of a Tilt Sensor service
        /// </summary>
        /// <param name="sensor">Tilt Sensor instance</param>
        /// <param name="oldCrash">Old crash values</param>
        /// <param name="newCrash">New crash values</param>
        /// <returns>Serialized data of the Tilt Sensor service</returns>
        public virtual Dictionary<string, object> SerializeServiceCrashChange(ITiltSensor sensor, TiltSensorCrash oldCrash, TiltSensorCrash newCrash)
        {
            // serialize basic service information
            var serializedCrashChange = SerializeService(sensor, true);
            // A null previous crash leaves out OldCrash, but newCrash is read without a check and
            // must not be null.
            if (oldCrash != null)
            {
                serializedCrashChange.Add("OldCrash", new Dictionary<string, object>
                {
                    {"X", oldCrash.X},
                    {"Y", oldCrash.Y},
                    {"Z", oldCrash.Z},
                });
            }
            serializedCrashChange.Add("NewCrash", new Dictionary<string, object>
            {
                {"X", newCrash.X},
                {"Y", newCrash.Y},
                {"Z", newCrash.Z},
            });
            return serializedCrashChange;
        }

        /// <summary>
        /// Serialize the voltage change of a Voltage Sensor service
        /// </summary>
        /// <param name="sensor">Voltage Sensor instance</param>
        /// <param name="milliVolts">Voltage measured in milli volts</param>
        /// <returns>Serialized data of the voltage sensor service</returns>
        public virtual Dictionary<string, object> SerializeServiceVoltageChange(IVoltageSensor sensor, float milliVolts)
        {
            // serialize basic service information
            var serializedVoltageChange = SerializeService(sensor, true);
            serializedVoltageChange.Add("MilliVolts", milliVolts);
            return serializedVoltageChange;
        }

        #endregion

        #region Utility


        /// <summary>
        /// Serialize a color that can be converted together with JSON
        /// </summary>
        /// <param name="color">Windows.UI.Color</param>
        /// <returns>Serialized color as key/value dictionary</returns>
        public virtual Dictionary<string, object> SerializeColor(Color color)
        {
            // Channels are sent as fractions of 255 rather than bytes, so (255,128,0,255) becomes
            // R=1.0, G≈0.502, B=0.0, A=1.0. DeserializeColor reverses this by multiplying by 255
            // and truncating, so keep both methods on the same 0.0-1.0 scale.
            var serializedColor = new Dictionary<string, object>
            {
                {"R", color.R / 255.0},
                {"G", color.G / 255.0},
                {"B", color.B / 255.0},
                {"A", color.A / 255.0},
            };
            return serializedColor;
        }

        /// <summary>
        /// Deserialize a color that can be converted together with JSON
        /// </summary>
        /// <param name="color">Color as key/value dictionary</param>
        /// <returns>Windows.UI.Color</returns>
        public virtual Color DeserializeColor(Dictionary<string, object> color)
        {
            try
            {
                // Each channel is scaled back to 0-255 and the cast drops the fraction: 0.5 gives
                // (byte)127.5 = 127, so a colour that arrives as {R:1,G:0.5,B:0,A:1} becomes
                // (255,127,0,255). A missing key, a non-numeric value or a null dictionary is
                // caught below and surfaces as an ArgumentException. In this unchecked cast,
                // values outside 0.0-1.0 are not clamped to the byte range.
                return Color.FromArgb((byte)(Convert.ToDouble(color["A"]) * 255), (byte)(Convert.ToDouble(color["R"]) * 255), (byte)(Convert.ToDouble(color["G"]) * 255), (byte)(Convert.ToDouble(color["B"]) * 255));
            }
            catch (Exception e)
            {
                throw new ArgumentException("Failed to parse given color dictionary", e);
            }
        }

        #endregion

        #region Convert JSON

        /// <summary>
        /// Convert a dictionary into a string with a JSON representation.
        /// </summary>
        /// <param name="dictionary">A dictionary to serialize.</param>
        /// <returns>A JSON string for the Dictionary.</returns>
        public virtual string ConvertToJSONString(Dictionary<string, object> dictionary)
        {
            // The values must be types SimpleJson can write: primitives, strings, and nested
            // dictionaries and lists like the ones built above.
            return SimpleJson.SerializeObject(dictionary);
        }

        /// <summary>
        /// Converts a list of objects into a string containing a JSON represetnation of the list.
        /// </summary>
        /// <param name="list">A list of objects to serialize.</param>
        /// <returns>A JSON string representing the list.</returns>
        public virtual string ConvertToJSONString(List<Dictionary<string, object>> list)
        {
            return SimpleJson.SerializeObject(list);
        }

        /// <summary>
        /// Parse a string containing a JSON encoded Hashmap into a Window SDK dictionary.
        /// </summary>
        /// <param name="jsonString">A JSON string.</param>
        /// <returns>A dictionary representing the string.</returns>
        public virtual Dictionary<string, object> ParseDictionaryFromJSONString(string jsonString)
        {
            // The cast assumes the top-level JSON value is an object. A JSON array or a scalar
            // makes this throw an InvalidCastException, and malformed text fails inside
            // SimpleJson.
            JsonObject jsonObj = (JsonObject)SimpleJson.DeserializeObject(jsonString);
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            // Entries are copied into a plain Dictionary. Nested values stay as the JsonObject and
            // array types that SimpleJson creates, and they are not converted.
            foreach (KeyValuePair<string, object> pair in jsonObj)
            {
                dict.Add(pair.Key, pair.Value);
            }
            return dict;
        }

        #endregion
    }
}
