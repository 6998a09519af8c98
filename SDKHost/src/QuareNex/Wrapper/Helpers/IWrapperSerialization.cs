/*
 * Declares the conversion between the device and service model and plain string-keyed
 * dictionaries, and between those dictionaries and JSON text. Outbound, a Serialize method turns a
 * device, a service or a change event into a Dictionary<string, object>, or a list of them, which
 * ConvertToJSONString can render as text. Inbound, ParseDictionaryFromJSONString yields a
 * dictionary, and DeserializeColor rebuilds a Color from one.
 */
using System.Collections.Generic;
using QuareNex.Generic;
using QuareNex.Generic.Data;
using QuareNex.Interfaces;
using QuareNex.Interfaces.Services;
using Windows.UI;

namespace QuareNex.Wrapper.Helpers
{
    public interface IWrapperSerialization
    {
        /// <summary>
        /// The list overload matches what SerializeDevices returns, and the single overload matches
        /// the result of every other Serialize method.
        /// </summary>
        string ConvertToJSONString(List<Dictionary<string, object>> list);
        string ConvertToJSONString(Dictionary<string, object> dictionary);

        /// <summary>
        /// This is the inbound counterpart of SerializeColor and takes the same dictionary type.
        /// </summary>
        Color DeserializeColor(Dictionary<string, object> color);

        Dictionary<string, object> ParseDictionaryFromJSONString(string jsonString);

        Dictionary<string, object> SerializeColor(Color color);
        Dictionary<string, object> SerializeDevice(IDevice device);

        Dictionary<string, object> SerializeDeviceBatteryLevel(IDevice device, int level);
        Dictionary<string, object> SerializeDeviceButtonStateChange(IDevice device, bool pressed);
        Dictionary<string, object> SerializeDeviceError(IDevice device, System.Exception error);
        Dictionary<string, object> SerializeDeviceLowVoltageState(IDevice device, bool lowVoltage);
        Dictionary<string, object> SerializeDeviceNameChange(IDevice device, string oldName, string newName);
        /// <summary>
        /// It takes a List&lt;IDevice&gt;, so a caller holding another collection must build a list
        /// first.
        /// </summary>
        List<Dictionary<string, object>> SerializeDevices(List<IDevice> devices);

        Dictionary<string, object> SerializeInputFormat(InputFormat inputFormat);

        /// <summary>
        /// Leaving out onlyBasicInfo passes false.
        /// </summary>
        Dictionary<string, object> SerializeService(IService service, bool onlyBasicInfo = false);
        /// <summary>
        /// Angle, crash, color, color-index, direction, distance, input-format and value changes
        /// each take the old and new values, while count, current and voltage changes take only the
        /// new reading.
        /// </summary>
        Dictionary<string, object> SerializeServiceAngleChange(ITiltSensor sensor, TiltSensorAngle oldAngle, TiltSensorAngle newAngle);
        Dictionary<string, object> SerializeServiceColorChange(IRgbLight rgbLight, Color oldColor, Color newColor);
        Dictionary<string, object> SerializeServiceColorIndexChange(IRgbLight rgbLight, int oldIndex, int newIndex);
        Dictionary<string, object> SerializeServiceCountChange(IMotionSensor sensor, int count);
        Dictionary<string, object> SerializeServiceCrashChange(ITiltSensor sensor, TiltSensorCrash oldCrash, TiltSensorCrash newCrash);
        Dictionary<string, object> SerializeServiceCurrentChange(ICurrentSensor sensor, float milliAmps);
        /// <summary>
        /// These overloads are picked by the argument's static type at compile time, so a motor
        /// held as an IService binds to the IService overload.
        /// </summary>
        Dictionary<string, object> SerializeServiceData(IVoltageSensor voltageSensor);
        Dictionary<string, object> SerializeServiceData(IRgbLight rgbLight);
        Dictionary<string, object> SerializeServiceData(IService service);
        Dictionary<string, object> SerializeServiceData(ITiltSensor tiltSensor);
        Dictionary<string, object> SerializeServiceData(IPiezoTonePlayer piezoTonePlayer);
        Dictionary<string, object> SerializeServiceData(IMotor motor);
        Dictionary<string, object> SerializeServiceData(IMotionSensor motionSensor);
        Dictionary<string, object> SerializeServiceData(ICurrentSensor currentSensor);
        Dictionary<string, object> SerializeServiceDirectionChange(ITiltSensor sensor, TiltSensorDirection oldDirection, TiltSensorDirection newDirection);
        Dictionary<string, object> SerializeServiceDistanceChange(IMotionSensor sensor, float oldDistance, float newDistance);
        Dictionary<string, object> SerializeServiceInputFormatChange(IService service, InputFormat oldFormat, InputFormat newFormat);
        Dictionary<string, object> SerializeServiceValueDataChange(IService service, byte[] oldValue, byte[] newValue);
        Dictionary<string, object> SerializeServiceVoltageChange(IVoltageSensor sensor, float milliVolts);
        Dictionary<string, object> SerializeServiceWithData(IService service);
    }
}
