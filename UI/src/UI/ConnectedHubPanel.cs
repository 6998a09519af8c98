/*
 * Shows the two external ports of one connected hub: an icon and a value label per port, plus a
 * hub index marker for each port that can be highlighted. Assigning Device registers the panel as
 * that device's delegate. DidAddService then registers the panel on each qualifying service and
 * records the service in registeredServices, and every add or remove rebuilds the port views from
 * Device.Services. Value and tilt-direction callbacks update a single port's label or icon in
 * place. Highlight stamps a realtime start that Update checks each frame to revert the marker, and
 * OnDestroy unregisters from the recorded services and the device.
 */
using System.Collections.Generic;
using ZenvaRio;
using UnityEngine;
using UnityEngine.UI;
using Hardware.Motors;

using Hardware;

namespace UI
{
    public class ConnectedHubPanel : MonoBehaviour, ILEGODeviceDelegate, ILEGOServiceDelegate, ILEGOTiltSensorDelegate
    {
        public Image PortOneHubIndexImage;
        public Image PortOneImageView;
        public Text PortOneValueLabel;

        public Image PortTwoHubIndexImage;
        public Image PortTwoImageView;
        public Text PortTwoValueLabel;
        
        public Sprite PortOneHubIndexSprite;
        public Sprite PortOneHubIndexHighlightSprite;
        public Sprite PortTwoHubIndexSprite;
        public Sprite PortTwoHubIndexHighlightSprite;

        public RectTransform GreyAreaRectTransform;

        /// <summary>
        /// How many seconds a highlight lasts; Update reverts a marker only once strictly more than
        /// this has passed.
        /// </summary>
        private const int HighlightTimeInterval = 3;
        /// <summary>
        /// Realtime at which each port's highlight began; 0 means no highlight is running.
        /// </summary>
        private float portOneHubIndexHighlightTime = 0f;
        private float portTwoHubIndexHighlightTime = 0f;

        private ILEGODevice device;
        
        public ILEGODevice Device
        {
            get
            {
                return device;
            }

            set
            {
                // Unregisters from the previous device before switching and then registers on the
                // new one. Assigning the same device again calls RegisterDelegate again without
                // unregistering first.
                if (device != value && device != null)
                {
                    device.UnregisterDelegate(this);
                }
                device = value;
                if (device != null)
                {
                    device.RegisterDelegate(this);
                }
            }
        }
        
        void Update()
        {
            // Both markers are made visible while either highlight runs, which is how Highlight's
            // sprite becomes visible. A highlight started at 12.0 s is reverted on the first frame
            // after 15.0 s.
            if (portOneHubIndexHighlightTime > 0f || portTwoHubIndexHighlightTime > 0f)
            {
                float time = Time.realtimeSinceStartup;

                PortOneHubIndexImage.enabled = true;
                PortTwoHubIndexImage.enabled = true;

                if (portOneHubIndexHighlightTime > 0f && time - portOneHubIndexHighlightTime > HighlightTimeInterval)
                {
                    portOneHubIndexHighlightTime = 0f;
                    PortOneHubIndexImage.sprite = PortOneHubIndexSprite;
                }

                if (portTwoHubIndexHighlightTime > 0f && time - portTwoHubIndexHighlightTime > HighlightTimeInterval)
                {
                    portTwoHubIndexHighlightTime = 0f;
                    PortTwoHubIndexImage.sprite = PortTwoHubIndexSprite;
                }
            }           
        }

        void OnDestroy()
        {
            // Services are unregistered before the device, and the list is cleared so no service
            // references remain.
            foreach (ILEGOService service in registeredServices)
            {
                service.UnregisterDelegate(this);
            }
            registeredServices.Clear();

            if (device != null)
            {
                device.UnregisterDelegate(this);
            }
        }

        private void ClearHubIndex(int hubIndex)
        {
            // Index 0 clears the first port's view and 1 clears the second; any other index does
            // nothing.
            if (hubIndex == 0)
            {
                PortOneImageView.enabled = false;
                PortOneValueLabel.text = "0";
            }
            else if (hubIndex == 1)
            {
                PortTwoImageView.enabled = false;
                PortTwoValueLabel.text = "0";
            }
        }

        // Update ports
        private void UpdatePortViews()
        {
            foreach (LEGOService service in Device.Services)
            {
                // Only services whose HubIndex equals PortLabel.One or Two are shown. int.Parse
                // here throws on a HubIndex that is not a number, whereas DidUpdateValueData uses
                // TryParse.
                if(int.Parse(service.ConnectInfo.HubIndex) == (int) HardwarePort.PortLabel.One || int.Parse(service.ConnectInfo.HubIndex) == (int) HardwarePort.PortLabel.Two)
                {
                    // Any index other than One selects port two; the check above limits the index
                    // to One or Two.
                    Image portImage = int.Parse(service.ConnectInfo.HubIndex) == (int) HardwarePort.PortLabel.One ? PortOneImageView : PortTwoImageView;
                    Text portLabel = int.Parse(service.ConnectInfo.HubIndex) == (int) HardwarePort.PortLabel.One ? PortOneValueLabel : PortTwoValueLabel;
                    // The label and sprite are cleared first so nothing from a previous service
                    // remains; the tilt case leaves the label empty.
                    portLabel.text = "";
                    portImage.sprite = null;

                    switch (service.ConnectInfo.Type)
                    {
                        case IOType.LEIOTypeTiltSensor:
                            LEGOTiltSensor tiltSensor = service as LEGOTiltSensor;
                            // Reuses the tilt callback, with Unknown as the old direction, to pick
                            // the icon for the sensor's current direction.
                            DidUpdateDirection(tiltSensor, LEGOTiltSensor.LETiltSensorDirection.LETiltSensorDirectionUnknown, tiltSensor.Direction);
                            break;
                        case IOType.LEIOTypeMotionSensor:
                            LEGOMotionSensor distanceSensor = service as LEGOMotionSensor;
                            // The distance is truncated to an int for the label.
                            SetPortLabel(portLabel, (int) distanceSensor.Distance);

                            portImage.sprite = ApplicationSpriteManager.Instance.Load("icn_small_distance");
                            portImage.enabled = true;
                            break;
                        case IOType.LEIOTypeMotor:
                            // Motors start at 0; DidUpdateValueData later replaces this with the
                            // converted motor power.
                            SetPortLabel(portLabel, 0);

                            portImage.sprite = ApplicationSpriteManager.Instance.Load("icn_small_motor");
                            portImage.enabled = true;
                            break;
                        case IOType.LEIOTypeGeneric:
                        default:
                            // Unknown sensor
                            if (service.ConnectInfo.Type != IOType.LEIOTypeGeneric)
                            {
                                Debug.LogWarning(string.Format("Unknown sensor with type {0} attached to port {1}", service.ConnectInfo.Type.ToString(), service.ConnectInfo.HubIndex.ToString()));
                            }

                            portImage.sprite = ApplicationSpriteManager.Instance.Load("Questionmark");
                            portImage.enabled = true;
                            break;
                    }
                }
               
            }
        }
        
        private void SetPortLabel(Text label, int value)
        {
            label.text = value.ToString();
        }

        public void EnableHubIndexImages(bool enable)
        {
            if (enable)
            {
                PortOneHubIndexImage.sprite = PortOneHubIndexSprite;
                PortTwoHubIndexImage.sprite = PortTwoHubIndexSprite;
                PortOneHubIndexImage.enabled = true;
                PortTwoHubIndexImage.enabled = true;
            }
            else
            {
                portOneHubIndexHighlightTime = 0f;
                portTwoHubIndexHighlightTime = 0f;
                
                PortOneHubIndexImage.enabled = false;
                PortTwoHubIndexImage.enabled = false;
            }
        }

        public void SetAsFirstHubPanel(bool isFirst)
        {
            // The first panel's grey area gets a 10-unit left inset and the others get none; the
            // bottom inset is 10 in both cases.
            GreyAreaRectTransform.offsetMin = new Vector2(isFirst ? 10 : 0, 10);
        }

        // Specific port indicator will turn on if port is highlighted. Will call RemoveHighlight() which turns everything off.
        public void Highlight(HardwarePort port)
        {
            // Clears both markers first so only one port shows a highlight. A previous port's
            // timer keeps running, and when it expires Update just sets that port's normal sprite
            // again.
            RemoveHighlight();

            // A null port only clears the highlight; any side other than One highlights port two.
            if (port != null)
            {
                if(port.ConnectorSide == HardwarePort.PortLabel.One)
                {
                    portOneHubIndexHighlightTime = Time.realtimeSinceStartup;
                    PortOneHubIndexImage.sprite = PortOneHubIndexHighlightSprite;
                }
                else
                {
                    portTwoHubIndexHighlightTime = Time.realtimeSinceStartup;
                    PortTwoHubIndexImage.sprite = PortTwoHubIndexHighlightSprite;
                }
            }
        }
        
        // Turns off highlight for both ports if highlighted.
        public void RemoveHighlight()
        {
           // Resets the sprites only. The highlight times stay set, so Update keeps both markers
           // enabled until those times expire.
           PortOneHubIndexImage.sprite = PortOneHubIndexSprite;
            PortTwoHubIndexImage.sprite = PortTwoHubIndexSprite;
        }

        private void RemoveHighlightTimeout()
        {
            PortOneHubIndexImage.sprite = PortOneHubIndexSprite;
            PortTwoHubIndexImage.sprite = PortTwoHubIndexSprite;
        }
        #region ILEGODeviceDelegate

        /// <summary>
        /// Apart from DidAddService and DidRemoveService, the device events in this region are
        /// ignored by the panel.
        /// </summary>
        public void DidChangeState(ILEGODevice legoDevice, DeviceState oldState, DeviceState newState)
        {
        }

        public void DidChangeConnectingState(ILEGODevice legoDevice, DeviceConnectingState oldState, DeviceConnectingState newState)
        {
        }

        public void DidAddService(ILEGODevice legoDevice, ILEGOService service)
        {
            Debug.Log("DidAddService: " + service.ServiceName + " Internal: " + service.IsInternalService + "Type: " + service.ConnectInfo.Type);
            // Generic services are ignored, and internal services are skipped unless they are an
            // RGB light.
            if (service != null && service.ConnectInfo.Type != IOType.LEIOTypeGeneric)
            {
                if (!service.IsInternalService || service is LEGORGBLight)
                {
                    // Extended services also get the panel as their extended delegate. Non-motor
                    // extended services are set to their DefaultInputFormat, while motors keep
                    // their current format.
                    ILEGOServiceExtended extendedService = service as ILEGOServiceExtended;
                    if (extendedService != null)
                    {
                        Debug.Log("ExtendedService: " + extendedService.ServiceName);
                        extendedService.RegisterDelegate(this);

                        if (!(extendedService is LEGOMotor))
                        {
                            if(extendedService is LEGORGBLight)
                            {
                                Debug.Log("Setting DefaultInputFormat for RGB. NotificationsEnabled: " + extendedService.DefaultInputFormat.NotificationsEnabled);
                            }

                            extendedService.UpdateInputFormat(extendedService.DefaultInputFormat);
                        }
                    }
                    // The Contains check registers the base delegate only once per service and
                    // keeps registeredServices free of duplicates for OnDestroy.
                    if (!registeredServices.Contains(service))
                    {
                        service.RegisterDelegate(this);
                        registeredServices.Add(service);
                    }

                    UpdatePortViews();
                }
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


            // Clears the removed port's view by its hub index, then rebuilds the views from the
            // services that remain.
            ClearHubIndex(int.Parse(service.ConnectInfo.HubIndex));
            UpdatePortViews();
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
        
        /// <summary>
        /// Service state and input-format changes are ignored; only value updates change the view.
        /// </summary>
        public void DidChangeState(ILEGOService service, ServiceState oldState, ServiceState newState)
        {
        }

        public void DidUpdateInputFormat(ILEGOService service, LEGOInputFormat oldFormat, LEGOInputFormat newFormat)
        {
        }

        public void DidUpdateValueData(ILEGOService service, float oldValue, float newValue)
        {
            int hubIndexValue = 0;
            // When parsing fails, TryParse leaves hubIndexValue at 0, and the update is shown only
            // if 0 equals PortLabel.One or Two.
            if(!int.TryParse(service.ConnectInfo.HubIndex, out hubIndexValue))
            {
                Debug.LogWarning("Could not parse service.ConnectInfo.HubIndex as integer");
            }
           
            if (hubIndexValue == (int)HardwarePort.PortLabel.One || hubIndexValue == (int)HardwarePort.PortLabel.Two)
            {
                Text valueLabel = hubIndexValue == (int)HardwarePort.PortLabel.One ? PortOneValueLabel : PortTwoValueLabel;

                int displayValue = 0;
                // Motors show their Power converted by MotorOptions.SpeedFromRawSpeed instead of
                // the reported value. Other services show newValue truncated toward zero, so 7.9
                // shows 7 and -2.5 shows -2.
                LEGOMotor motorService = service as LEGOMotor;
                if (motorService != null)
                {
                    displayValue = MotorOptions.SpeedFromRawSpeed(motorService.Power);
                }
                else
                {
                    displayValue = (int)newValue;
                }

                SetPortLabel(valueLabel, displayValue);
            }
        }

        #endregion

        /// <summary>
        /// Angle and crash updates are ignored; only a direction change alters the port icon.
        /// </summary>
        public void DidUpdateAngle(LEGOTiltSensor tiltSensor, LEGOTiltSensor.LEGOTiltSensorAngle oldAngle, LEGOTiltSensor.LEGOTiltSensorAngle newAngle)
        {
        }

        public void DidUpdateCrash(LEGOTiltSensor tiltSensor, LEGOTiltSensor.LEGOTiltSensorCrash oldCrashValue, LEGOTiltSensor.LEGOTiltSensorCrash newCrashValue)
        {
        }

        public void DidUpdateDirection(LEGOTiltSensor tiltSensor, LEGOTiltSensor.LETiltSensorDirection oldDirection, LEGOTiltSensor.LETiltSensorDirection newDirection)
        {
            // Any hub index other than One selects port two's image.
            Image portImage = int.Parse(tiltSensor.ConnectInfo.HubIndex) == (int)HardwarePort.PortLabel.One ? PortOneImageView : PortTwoImageView;
            portImage.enabled = true;

            // Forward shows the tilt-down icon and Backward shows tilt-up. Unknown hides the port
            // icon, and any value outside the listed cases leaves the image enabled with its
            // previous sprite.
            switch (newDirection)
            {
                case LEGOTiltSensor.LETiltSensorDirection.LETiltSensorDirectionForward:
                    portImage.sprite = ApplicationSpriteManager.Instance.Load("icn_small_tilt_down");
                    break;
                case LEGOTiltSensor.LETiltSensorDirection.LETiltSensorDirectionBackward:
                    portImage.sprite = ApplicationSpriteManager.Instance.Load("icn_small_tilt_up");
                    break;
                case LEGOTiltSensor.LETiltSensorDirection.LETiltSensorDirectionLeft:
                    portImage.sprite = ApplicationSpriteManager.Instance.Load("icn_small_tilt_left");
                    break;
                case LEGOTiltSensor.LETiltSensorDirection.LETiltSensorDirectionRight:
                    portImage.sprite = ApplicationSpriteManager.Instance.Load("icn_small_tilt_right");
                    break;
                case LEGOTiltSensor.LETiltSensorDirection.LETiltSensorDirectionNeutral:
                    portImage.sprite = ApplicationSpriteManager.Instance.Load("icn_small_tilt_neutral");
                    break;
                case LEGOTiltSensor.LETiltSensorDirection.LETiltSensorDirectionUnknown:
                    portImage.enabled = false;
                    Debug.LogWarning("Received update for unknown sensor direction");
                    break;
                default:
                    break;
            }
            
        }

        /// <summary>
        /// Services this panel registered on in DidAddService; OnDestroy unregisters each one and
        /// then clears the list.
        /// </summary>
        private List<ILEGOService> registeredServices = new List<ILEGOService>();
    }
}
