/*
 * Forwards each service event from the SDK to the app. Every callback serializes its arguments
 * through wrapperSerialization and hands the JSON to InvokeUnityMethod, together with the matching
 * method of UnityServiceDelegate. When no delegate is set, null is passed in place of the action,
 * so the event is still serialized and InvokeUnityMethod decides what follows. The delegate is
 * read again on every event, so a newly assigned delegate receives the very next callback. All
 * methods share this shape, so adding an event means one new delegate method and one serializer
 * call.
 */
namespace QuareNex.Wrapper
{
  using System;
  using QuareNex.Generic;
  using QuareNex.Generic.Data;
  using QuareNex.Interfaces;
  using QuareNex.Interfaces.Services;
  using Windows.UI;

  public partial class ServiceWrapper
  {
    //
    //# Service delegates: each event goes to the app as JSON
    //
    public void DidUpdateInputFormat(IService service, InputFormat oldFormat, InputFormat newFormat)
    {
      // The null test must come before the method group is turned into an Action, because creating
      // a delegate to an instance method of a null reference throws.
      InvokeUnityMethod(this.UnityServiceDelegate == null ? null : new Action<string>(this.UnityServiceDelegate.LEServiceDidUpdateInputFormat), this.wrapperSerialization.SerializeServiceInputFormatChange(service, oldFormat, newFormat));
    }

    public void DidUpdateValueData(IService service, byte[] oldData, byte[] newData)
    {
      // Both byte arrays go to the serializer unchanged; how they appear in the JSON is decided by
      // SerializeServiceValueDataChange.
      InvokeUnityMethod(this.UnityServiceDelegate == null ? null : new Action<string>(this.UnityServiceDelegate.LEServiceDidUpdateValueData), this.wrapperSerialization.SerializeServiceValueDataChange(service, oldData, newData));
    }

    public void DidUpdateMilliAmp(ICurrentSensor service, float milliAmps)
    {
      InvokeUnityMethod(this.UnityServiceDelegate == null ? null : new Action<string>(this.UnityServiceDelegate.LECurrentSensorDidUpdateMilliAmp), this.wrapperSerialization.SerializeServiceCurrentChange(service, milliAmps));
    }

    public void DidUpdateMilliVolts(IVoltageSensor voltageSensor, float milliVolts)
    {
      InvokeUnityMethod(this.UnityServiceDelegate == null ? null : new Action<string>(this.UnityServiceDelegate.LEVoltageSensorDidUpdateMilliVolts), this.wrapperSerialization.SerializeServiceVoltageChange(voltageSensor, milliVolts));
    }

    public void DidUpdateDistance(IMotionSensor sensor, float oldDistance, float newDistance)
    {
      InvokeUnityMethod(this.UnityServiceDelegate == null ? null : new Action<string>(this.UnityServiceDelegate.LEMotionSensorDidUpdateDistance), this.wrapperSerialization.SerializeServiceDistanceChange(sensor, oldDistance, newDistance));
    }

    public void DidUpdateCount(IMotionSensor sensor, uint count)
    {
      // The SDK reports an unsigned count but the serializer takes an int. In an unchecked
      // context, counts above int.MaxValue turn negative: 2147483648 becomes -2147483648.
      InvokeUnityMethod(this.UnityServiceDelegate == null ? null : new Action<string>(this.UnityServiceDelegate.LEMotionSensorDidUpdateCount), this.wrapperSerialization.SerializeServiceCountChange(sensor, (int)count));
    }

    /// <summary>
    /// Color here is Windows.UI.Color from this file's using list, not a Unity colour.
    /// </summary>
    public void DidUpdateColor(IRgbLight rgbLight, Color oldColor, Color newColor)
    {
      InvokeUnityMethod(this.UnityServiceDelegate == null ? null : new Action<string>(this.UnityServiceDelegate.LERGBLightDidUpdateColor), this.wrapperSerialization.SerializeServiceColorChange(rgbLight, oldColor, newColor));
    }

    public void DidUpdateColorIndex(IRgbLight rgbLight, int oldColorIndex, int newColorIndex)
    {
      InvokeUnityMethod(this.UnityServiceDelegate == null ? null : new Action<string>(this.UnityServiceDelegate.LERGBLightDidUpdateColorIndex), this.wrapperSerialization.SerializeServiceColorIndexChange(rgbLight, oldColorIndex, newColorIndex));
    }

    /// <summary>
    /// The three tilt callbacks differ only in the kind of value they pass, and each goes to its
    /// own delegate method.
    /// </summary>
    public void DidUpdateDirection(ITiltSensor sensor, TiltSensorDirection oldDirection, TiltSensorDirection newDirection)
    {
      InvokeUnityMethod(this.UnityServiceDelegate == null ? null : new Action<string>(this.UnityServiceDelegate.LETiltSensorDidUpdateDirection), this.wrapperSerialization.SerializeServiceDirectionChange(sensor, oldDirection, newDirection));
    }

    public void DidUpdateAngle(ITiltSensor sensor, TiltSensorAngle oldAngle, TiltSensorAngle newAngle)
    {
      InvokeUnityMethod(this.UnityServiceDelegate == null ? null : new Action<string>(this.UnityServiceDelegate.LETiltSensorDidUpdateAngle), this.wrapperSerialization.SerializeServiceAngleChange(sensor, oldAngle, newAngle));
    }

    public void DidUpdateCrash(ITiltSensor sensor, TiltSensorCrash oldCrash, TiltSensorCrash newCrash)
    {
      InvokeUnityMethod(this.UnityServiceDelegate == null ? null : new Action<string>(this.UnityServiceDelegate.LETiltSensorDidUpdateCrash), this.wrapperSerialization.SerializeServiceCrashChange(sensor, oldCrash, newCrash));
    }
  }
}
