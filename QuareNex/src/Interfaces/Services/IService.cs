/*
 * Declares the current, motion, tilt, voltage and RGB light service contracts that extend
 * IService, plus delegate interfaces through which listeners learn of updates. Each delegate
 * callback receives the reporting service, so one listener can tell its sources apart.
 */
using QuareNex.Generic;

namespace QuareNex.Interfaces.Services
{
    public interface ICurrentSensor : IService
    {
        float MilliAmp { get; }
    }

    public interface ICurrentSensorDelegate : IServiceDelegate
    {
        void DidUpdateMilliAmp(ICurrentSensor service, float milliAmps);
    }

    public interface IMotionSensor : IService
    {
        uint Count { get; }

        float Distance { get; }

        /// <summary>
        /// Unlike the readings, the mode has a setter, so callers can change how the sensor
        /// reports.
        /// </summary>
        Generic.Data.MotionSensorMode MotionSensorMode { get; set; }
    }

    public interface IRgbLightDelegate : IServiceDelegate
    {
        /// <summary>
        /// Both the previous and the new color arrive, so handlers can compare them without keeping
        /// their own copy.
        /// </summary>
        void DidUpdateColor(IRgbLight rgbLight, Windows.UI.Color oldColor, Windows.UI.Color newColor);
        void DidUpdateColorIndex(IRgbLight rgbLight, int oldColorIndex, int newColorIndex);
    }

    public interface ITiltSensor : IService
    {
        Generic.Data.TiltSensorMode TiltSensorMode { get; set; }
        Generic.Data.TiltSensorAngle Angle { get; }
        Generic.Data.TiltSensorCrash Crash { get; }
        Generic.Data.TiltSensorDirection Direction { get;  }
    }

    public interface IVoltageSensor : IService
    {
        float MilliVolts { get; }
    }

    public interface IVoltageSensorDelegate : IServiceDelegate
    {
        void DidUpdateMilliVolts(IVoltageSensor voltageSensor, float milliVolts);
    }
}

namespace QuareNex.Interfaces
{
    public interface IServiceDelegate
    {
        void DidUpdateInputFormat(IService service, InputFormat oldFormat, InputFormat newFormat);
        /// <summary>
        /// The raw byte payloads from before and after an update are passed as arrays.
        /// </summary>
        void DidUpdateValueData(IService service, byte[] oldData, byte[] newData);
    }

    /// <summary>
    /// Callback type that takes the received bytes and the device they came from.
    /// </summary>
    internal delegate void ValueChangeCompletedHandler(byte[] bytes, IDevice device);
}
