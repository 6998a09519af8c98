/*
 * Bridges string commands from a Unity-side caller to device services: each command method queues
 * work on the UI thread through the invoker, finds the service by device and connect ID in the
 * device manager wrapper, casts it to the interface the command needs, parses its string arguments
 * into numbers or enums, and calls the service. Data goes the other way in UpdateServiceData,
 * which serializes a found service, turns it into JSON and passes it with the UnityServiceDelegate
 * callback to the invoker. As a MarshalByRefObject, the class can be held by reference from
 * another application domain.
 */
namespace QuareNex.Wrapper
{
  using System;
  using System.Collections.Generic;
  using QuareNex.Generic;
  using QuareNex.Generic.Data;
  using QuareNex.Interfaces;
  using QuareNex.Interfaces.Services;
  using QuareNex.Wrapper.Helpers;
  using RemotableLegoSdk;
  using Windows.UI;

  public partial class ServiceWrapper :
    MarshalByRefObject,
    IServiceWrapperImpl,
    IServiceWrapper,
    IServiceDelegate,
    ICurrentSensorDelegate,
    IMotionSensorDelegate,
    IRgbLightDelegate,
    ITiltSensorDelegate,
    IVoltageSensorDelegate
  {
    /// <summary>
    /// Receives data pushed back to Unity; when it is null, UpdateServiceData hands the invoker a
    /// null action instead of a bound method.
    /// </summary>
    public ZenvaRio.ILEGOServiceNativeDelegate UnityServiceDelegate { get; set; }

    /// <summary>
    /// Set once in the constructor; every command uses the invoker and the device manager wrapper,
    /// and the serializer handles the JSON in both directions.
    /// </summary>
    private readonly IDeviceManagerWrapperImpl deviceManagerWrapper;
    private readonly IWrapperSerialization wrapperSerialization;
    private readonly IInvoker invoker;

    private const string Tag = "ServiceWrapper";

    public ServiceWrapper(
      IDeviceManagerWrapperImpl deviceManagerWrapper,
      IWrapperSerialization wrapperSerialization,
      IInvoker invoker)
    {
        this.deviceManagerWrapper = deviceManagerWrapper;
        this.wrapperSerialization = wrapperSerialization;
        this.invoker = invoker;
    }

    /// <summary>
    /// Builds the default serializer and an Invoker over the remote callback sink.
    /// </summary>
    internal ServiceWrapper(IEventSinkInvoker remoteCallbackInvoker, DeviceManagerWrapper deviceManagerWrapper)
      : this(deviceManagerWrapper, new WrapperSerialization(), new Invoker(remoteCallbackInvoker))
    {
        // Nothing to do here
    }

    /// <summary>
    /// Returning null gives the remoted object an infinite lease, so a proxy held in another
    /// application domain does not expire while idle.
    /// </summary>
    public override object InitializeLifetimeService()
    {
      return null;
    }

    public void UpdateServiceData(string deviceID, string connectID)
    {
      this.invoker.InvokeOnUIThread(() =>
      {
        // If no service matches the IDs, nothing is sent.
        IService service = this.deviceManagerWrapper.FindService(deviceID, connectID);
        if (service != null)
        {
          // The delegate is read when the action runs on the UI thread, not when UpdateServiceData
          // was called, so a delegate set in between is used.
          InvokeUnityMethod(this.UnityServiceDelegate == null ? null : new Action<string>(this.UnityServiceDelegate.LEServiceUpdateServiceData), this.wrapperSerialization.SerializeServiceWithData(service));
        }
      });
    }

    public void UpdateInputFormat(string deviceID, string connectID, string mode, string unit, string deltaInterval, bool notificationEnabled)
    {
      this.invoker.InvokeOnUIThread(() =>
      {
        IService service = this.deviceManagerWrapper.FindService(deviceID, connectID);

        // An unknown service makes the update a no-op.
        if (service == null)
          return;

        try
        {
          // Example: connectID "2", mode "1", unit "0", deltaInterval "5" give connect ID 2, mode
          // 1, unit enum value 0 and interval 5; a deltaInterval of "-1" fails uint.Parse with an
          // OverflowException.
          InputFormat inputFormat = InputFormat.InputFormatWithConnectId(
            int.Parse(connectID),
            service.ConnectInfo.Type,
            int.Parse(mode),
            uint.Parse(deltaInterval),
            (InputFormatUnit)int.Parse(unit),
            notificationEnabled);

          service.UpdateInputFormat(inputFormat);
        }
        catch (Exception exception)
        {
          // Only parse failures (null, bad format, out of range) are logged and swallowed; any
          // other exception is rethrown with its original stack.
          if (!(exception is ArgumentNullException || exception is FormatException || exception is OverflowException))
          {
            throw;
          }

          SdkLogger.E(Tag, String.Format("Failed to update input format of service {0} for device {1}: {2}", connectID, deviceID, exception.Message));
        }
      });
    }

    public void Run(string deviceID, string connectID, string motorDirection, string power)
    {
      this.invoker.InvokeOnUIThread(() =>
      {
        // The explicit cast throws InvalidCastException if the IDs name a service of another kind,
        // while a null result passes the cast and is skipped below.
        IMotor motor = (IMotor)this.deviceManagerWrapper.FindService(deviceID, connectID);
        if (motor != null)
        {
          // Parse errors here are not caught, unlike in UpdateInputFormat; the int-to-enum cast
          // accepts any integer, including ones with no named MotorDirection value.
          motor.RunInDirection((MotorDirection)int.Parse(motorDirection), int.Parse(power));
        }
      });
    }

    public void Brake(string deviceID, string connectID)
    {
      this.invoker.InvokeOnUIThread(() =>
      {
        IMotor motor = (IMotor)this.deviceManagerWrapper.FindService(deviceID, connectID);
        if (motor != null)
        {
          motor.Brake();
        }
      });
    }

    public void Drift(string deviceID, string connectID)
    {
      this.invoker.InvokeOnUIThread(() =>
      {
        IMotor motor = (IMotor)this.deviceManagerWrapper.FindService(deviceID, connectID);
        if (motor != null)
        {
          motor.Drift();
        }
      });
    }

    public void SetRGBLightMode(string deviceID, string connectID, string rgbLightMode)
    {
      this.invoker.InvokeOnUIThread(() =>
      {
        IRgbLight rgbLight = (IRgbLight)this.deviceManagerWrapper.FindService(deviceID, connectID);
        if (rgbLight != null)
        {
          // The mode string must hold the enum's integer value, such as "1", not its name.
          rgbLight.RGBMode = (RgbLightMode)int.Parse(rgbLightMode);
        }
      });
    }

    public void SwitchOff(string deviceID, string connectID)
    {
      this.invoker.InvokeOnUIThread(() =>
      {
        IRgbLight rgbLight = (IRgbLight)this.deviceManagerWrapper.FindService(deviceID, connectID);
        if (rgbLight != null)
        {
          rgbLight.SwitchOff();
        }
      });
    }

    public void ChangeColor(string deviceID, string connectID, string colorJSON)
    {
      this.invoker.InvokeOnUIThread(() =>
      {
        IRgbLight rgbLight = (IRgbLight)this.deviceManagerWrapper.FindService(deviceID, connectID);

        if (rgbLight == null)
          return;

        try
        {
          // Any exception from parsing the JSON, deserializing the color or setting it is logged
          // with the raw JSON and swallowed.
          Dictionary<string, object> colorDict = this.wrapperSerialization.ParseDictionaryFromJSONString(colorJSON);
          Color color = this.wrapperSerialization.DeserializeColor(colorDict);
          rgbLight.Color = color;
        }
        catch (Exception)
        {
          SdkLogger.E(Tag, String.Format("Invalid color: {0}", colorJSON));
        }
      });
    }

    public void ChangeColorIndex(string deviceID, string connectID, string colorIndex)
    {
      this.invoker.InvokeOnUIThread(() =>
      {
        IRgbLight rgbLight = (IRgbLight)this.deviceManagerWrapper.FindService(deviceID, connectID);
        if (rgbLight != null)
        {
          // A malformed index throws from int.Parse before the light is touched.
          rgbLight.ColorIndex = int.Parse(colorIndex);
        }
      });
    }

    public void ChangeColorToDefault(string deviceID, string connectID)
    {
      this.invoker.InvokeOnUIThread(() =>
      {
        IRgbLight rgbLight = (IRgbLight)this.deviceManagerWrapper.FindService(deviceID, connectID);
        if (rgbLight != null)
        {
          rgbLight.SwitchToDefaultColor();
        }
      });
    }

    public void SetTiltSensorMode(string deviceID, string connectID, string tiltSensorMode)
    {
      this.invoker.InvokeOnUIThread(() =>
      {
        ITiltSensor tiltSensor = (ITiltSensor)this.deviceManagerWrapper.FindService(deviceID, connectID);
        if (tiltSensor != null)
        {
          // As with the other modes, the string carries the enum's integer value.
          tiltSensor.TiltSensorMode = (TiltSensorMode) int.Parse(tiltSensorMode);
        }
      });
    }

    public void SetMotionSensorMode(string deviceID, string connectID, string motionSensorMode)
    {
      this.invoker.InvokeOnUIThread(() =>
      {
        IMotionSensor motionSensor = (IMotionSensor)this.deviceManagerWrapper.FindService(deviceID, connectID);
        if (motionSensor != null)
        {
          motionSensor.MotionSensorMode = (MotionSensorMode)int.Parse(motionSensorMode);
        }
      });
    }

    public void PlayFrequency(string deviceID, string connectID, string frequency, string milliseconds)
    {
      this.invoker.InvokeOnUIThread(() =>
      {
        IPiezoTonePlayer piezoPlayer = (IPiezoTonePlayer)this.deviceManagerWrapper.FindService(deviceID, connectID);
        if (piezoPlayer != null)
        {
          // Both values are parsed before the call, so a bad milliseconds string means no tone
          // plays at all.
          piezoPlayer.PlayFrequency(int.Parse(frequency), int.Parse(milliseconds));
        }
      });
    }

    public void PlayNote(string deviceID, string connectID, string note, string octave, string milliseconds)
    {
      this.invoker.InvokeOnUIThread(() =>
      {
        IPiezoTonePlayer piezoPlayer = (IPiezoTonePlayer)this.deviceManagerWrapper.FindService(deviceID, connectID);
        if (piezoPlayer != null)
        {
          // All three arguments are integers, e.g. note "3", octave "4", milliseconds "500"; the
          // note is cast to PiezoTonePlayerNote without a range check.
          piezoPlayer.PlayNote((PiezoTonePlayerNote)int.Parse(note), int.Parse(octave), int.Parse(milliseconds));
        }
      });
    }

    public void StopPlaying(string deviceID, string connectID)
    {
      this.invoker.InvokeOnUIThread(() =>
      {
        IPiezoTonePlayer piezoPlayer = (IPiezoTonePlayer)this.deviceManagerWrapper.FindService(deviceID, connectID);
        if (piezoPlayer != null)
        {
          piezoPlayer.StopPlaying();
        }
      });
    }

    /// <summary>
    /// Converts the dictionary to a JSON string first, so Unity callbacks always receive one string
    /// argument.
    /// </summary>
    private void InvokeUnityMethod(Action<string> method, Dictionary<string, object> dataDictionary)
    {
      this.invoker.InvokeUnityMethod(method, this.wrapperSerialization.ConvertToJSONString(dataDictionary));
    }
  }
}
