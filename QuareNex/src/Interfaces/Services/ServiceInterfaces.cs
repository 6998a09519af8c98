/*
 * Contracts for the motor, the RGB light and the piezo player, and delegate interfaces for the
 * motion and tilt sensors. The delegate interfaces extend IServiceDelegate, so a service keeps
 * them in its one delegate list and picks them out by type when a reading changes.
 */
using QuareNex.Generic;
using QuareNex.Generic.Data;

namespace QuareNex.Interfaces.Services
{
    public interface IMotor : IService
    {
        MotorDirection Direction { get; }
        int Power { get; }
        /// <summary>
        /// power is 0 to 100.
        /// </summary>
        void RunInDirection(MotorDirection direction, int power);
        void Brake();
        void Drift();
    }

    public interface IRgbLight : IService
    {
        /// <summary>
        /// Setting the mode sends a new input format; getting it returns the mode of the format the
        /// hub last confirmed.
        /// </summary>
        RgbLightMode RGBMode { get; set; }
        Windows.UI.Color Color { get; set; }
        /// <summary>
        /// Used in the non-absolute modes; Color is used in Absolute mode.
        /// </summary>
        int ColorIndex { get; set; }
        Windows.UI.Color DefaultColor { get; }
        int DefaultColorIndex { get; }
        void SwitchOff();
        void SwitchToDefaultColor();
    }

    public interface IPiezoTonePlayer : IService
    {
        void PlayFrequency(int frequency, int milliseconds);
        void PlayNote(PiezoTonePlayerNote note, int octave, int milliseconds);
        void StopPlaying();
    }

    public interface IMotionSensorDelegate : IServiceDelegate
    {
        void DidUpdateDistance(IMotionSensor sensor, float oldDistance, float newDistance);
        /// <summary>
        /// Unlike the other events, this one carries no old value.
        /// </summary>
        void DidUpdateCount(IMotionSensor sensor, uint count);
    }

    public interface ITiltSensorDelegate : IServiceDelegate
    {
        void DidUpdateDirection(ITiltSensor sensor, TiltSensorDirection oldDirection, TiltSensorDirection newDirection);
        void DidUpdateAngle(ITiltSensor sensor, TiltSensorAngle oldAngle, TiltSensorAngle newAngle);
        void DidUpdateCrash(ITiltSensor sensor, TiltSensorCrash oldCrash, TiltSensorCrash newCrash);
    }
}
