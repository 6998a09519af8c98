/*
 * Shows one detected hub as an entry in a scrollable list, and acts as that device's
 * ILEGODeviceDelegate. Assigning Device registers the delegate and draws the entry for the
 * device's current state. State, button, name and battery changes redraw the entry through
 * UpdateUIAccordingToState and related methods, and are forwarded by device ID to the registered
 * IDetectedDeviceListener. Pointer handling turns a tap into a connect or disconnect request and a
 * press held for one second into name editing. Drag events are relayed to the parent scroll view
 * so the list still scrolls when a drag starts on an entry. A static field limits Windows 10
 * builds to one connection attempt at a time across all entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenvaRio;
using Managers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Utils;

namespace UI
{
    public class DetectedDevice : MonoBehaviour, ILEGODeviceDelegate, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        public Button EditNameButton;
        public Image EditNameButtonImage;
        public Button AcceptRenameButton;
        public Image AcceptRenameButtonImage;
        public Image HubIconImage;
        public Text DeviceName;
        public Text HiddenDeviceName;
        public InputField DeviceNameInput;
        public Image InputFieldBackground;
        public Image Background;
        //Used to change the size of the background depending on the state
        public RectTransform BackgroundRectTransform;
        public Button DisconnectDeviceButton;
        public Image DisconnectDeviceButtonImage;
        public Image BatteryLevelImage;
        public CanvasGroup InputTextCanvasGroup;

        /// <summary>
        /// The nearest parent CustomScrollRect, found in Start. Drag events are relayed to it.
        /// </summary>
        private ScrollRect scrollingContent;
        /// <summary>
        /// Set from drag begin to drag end. While set, it suppresses both the long press and the
        /// tap action.
        /// </summary>
        private bool isDragging = false;

        #region STATEPATTERN

        ZenvaRio.ILEGODevice device;

        public ZenvaRio.ILEGODevice Device
        {
            get
            {
                return device;
            }
            set
            {
                // Moves the delegate registration from the old device to the new one. Assigning
                // the device the entry already holds does nothing.
                if (device != value && device != null)
                    device.UnregisterDelegate(this);
                if (device != value)
                {
                    device = value;
                    device.RegisterDelegate(this);
                    UpdateDeviceName(device.DeviceName, false);
                    UpdateUIAccordingToState();
                }
            }
        }

        // Use this for initialization
        void Start()
        {
            scrollingContent = GetComponentInParent<CustomScrollRect>();
            HubIconImage.sprite = ApplicationSpriteManager.Instance.Load("connectionHubDialogFrameHubIcon");
            DisconnectDeviceButtonImage.sprite = ApplicationSpriteManager.Instance.Load("icn_remove");
            InputFieldBackground.sprite = ApplicationSpriteManager.Instance.Load("detectedDeviceInputBackground");
            AcceptRenameButtonImage.sprite = ApplicationSpriteManager.Instance.Load("connectDialogRenameAccept");
            EditNameButtonImage.sprite = ApplicationSpriteManager.Instance.Load("connectionHubDialogRenameHubButton");
        }

        private void OnDestroy()
        {
            // Clearing the listener and unregistering stops later device callbacks from reaching a
            // destroyed entry.
            listener = null;
            if (device != null)
                device.UnregisterDelegate(this);
        }

        #endregion

        /// <summary>
        /// Must be set through RegisterListener before device events arrive. The Did* callbacks and
        /// EnableDeviceNameEditing call it without a null check.
        /// </summary>
        IDetectedDeviceListener listener;

        public void RegisterListener(IDetectedDeviceListener listener)
        {
            this.listener = listener;
        }

        bool pointerDown;
        float lastPress = -1;
        const float LongPressTimeout = 1.0f;

        /// <summary>
        /// Shared by every entry. On Windows 10 builds it holds the entry whose device is
        /// connecting, which blocks other entries from starting a connection until DidChangeState
        /// clears it.
        /// </summary>
        static DetectedDevice connectingDevice;
        public void PointerDown(BaseEventData eventData)
        {
            lastPress = Time.realtimeSinceStartup;
            pointerDown = true;
        }

        /// <summary>
        /// A press held past LongPressTimeout without a drag is a long press.
        /// </summary>
        void Update()
        {
            // Fires once per press: pointerDown is cleared, so holding longer does not repeat the
            // long press.
            if (pointerDown && !isDragging && Time.realtimeSinceStartup - lastPress > LongPressTimeout)
            {
                pointerDown = false;
                OnLongPress();
            }
        }

        public void PointerUp(BaseEventData eventData)
        {
            // A tap acts only on states other than connected and disconnected-not-advertising.
            // Disconnecting a connected hub goes through the disconnect button instead.
            if (!isDragging && (Device.State != ZenvaRio.DeviceState.InterrogationFinished && Device.State != DeviceState.DisconnectedNotAdvertising))
            {
                ConnectDisconnectButtonPressed();
            }
            pointerDown = false;
        }

        public void OnLongPress()
        {
            // Long press starts renaming only for a connected device.
            if (device.State == ZenvaRio.DeviceState.InterrogationFinished)
            {
                EnableDeviceNameEditing(true);
            }
        }

        bool connecting = false;

        private void DoConnect()
        {
            Debug.Log("Connect!");
            // Marks a connection started from this entry. UpdateUIAccordingToState reads it when
            // the device reaches InterrogationFinished.
            connecting = true;

            AppManager.Instance.LEGODeviceManager.ConnectToDevice(Device);
        }

        public void ConnectDisconnectButtonPressed()
        {
            // Connecting and Interrogating fall through the switch unchanged, so repeated taps
            // during a connection do nothing.
            switch (Device.State)
            {
                case ZenvaRio.DeviceState.DisconnectedAdvertising:
                    {
                        // The connection starts only while the connected-hub count is below
                        // Consts.MaximumNumberOfHubConnections. On Windows 10 builds it also
                        // requires that no other entry is mid-connection.
                        if (SensorPanelsController.Instance.NumberOfConnectedHubs() < Consts.MaximumNumberOfHubConnections && (!PlatformDefines.IsWindows10StoreOrDesktop() || connectingDevice == null))
                        {
                            if (PlatformDefines.IsWindows10StoreOrDesktop())
                                connectingDevice = this;
                            DoConnect();
                        }
                    }
                    break;
                case ZenvaRio.DeviceState.InterrogationFinished:
                    AppManager.Instance.LEGODeviceManager.DisconnectDevice(Device);
                    break;
            }
        }

        public void UpdateUIAccordingToState()
        {
            switch (Device.State)
            {
                case ZenvaRio.DeviceState.InterrogationFinished:
                    //Since the battery level is relevant only for the connected state, I put the update here
                    UpdateBatteryLevelGraphics();
                    //Update the Color of the Hub Name
                    DeviceName.color = Consts.WhiteColor;
                    //Update the sprite of the background and it's size
                    BackgroundRectTransform.offsetMax = Vector2.zero;
                    BackgroundRectTransform.offsetMin = Vector2.zero;
                    Background.sprite = ApplicationSpriteManager.Instance.Load("connectionHubDialogConnectedFrame");
                    Background.color = Consts.WhiteColor;

                    HubIconImage.color = Consts.WhiteColor;

                    EnableConnectionDependentGraphics(true);

                    // The rename dialog appears only when this entry started the connection and
                    // the hub still reports that exact name.
                    if (connecting && Device.DeviceName == "LPF2 Smart Hub 2 I/O")
                    {
                        DialogManager.Instance.DisplayRenameNewSmartHub(this);
                    }

                    // Cleared in every non-connecting state, so the rename prompt can fire at most
                    // once per DoConnect.
                    connecting = false;
                    break;
                case ZenvaRio.DeviceState.Connecting:
                case ZenvaRio.DeviceState.Interrogating:
                    {
                        UpdateBatteryLevelGraphics();
                        //Update the Color of the Hub Name
                        DeviceName.color = Consts.ColorConnectionGreen;
                        //Update the sprite of the background and it's size
                        BackgroundRectTransform.offsetMax = Vector2.one * 8f;
                        BackgroundRectTransform.offsetMin = Vector2.one * -8f;
                        Background.sprite = ApplicationSpriteManager.Instance.Load("connectionHubDialogFeatherFrame");
                        Background.color = Consts.WhiteColor;

                        HubIconImage.color = Consts.WhiteColor;

                        EnableConnectionDependentGraphics(false);
                    }
                    break;
                case ZenvaRio.DeviceState.DisconnectedAdvertising:
                    {
                        connecting = false;
                        UpdateBatteryLevelGraphics();
                        DeviceName.color = Consts.ColorConnectionGrey;

                        BackgroundRectTransform.offsetMax = Vector2.zero;
                        BackgroundRectTransform.offsetMin = Vector2.zero;
                        Background.sprite = ApplicationSpriteManager.Instance.Load(Consts.ImageName.GenericButtonFrame);
                        Background.color = Consts.WhiteColor;

                        HubIconImage.color = Consts.WhiteColor;

                        EnableConnectionDependentGraphics(false);
                    }
                    break;
                default:
                    {
                        connecting = false;
                        UpdateBatteryLevelGraphics();
                        DeviceName.color = Consts.ColorConnectionFadedGrey;

                        BackgroundRectTransform.offsetMax = Vector2.zero;
                        BackgroundRectTransform.offsetMin = Vector2.zero;
                        Background.sprite = ApplicationSpriteManager.Instance.Load(Consts.ImageName.GenericButtonFrame);
                        Background.color = Consts.ColorConnectionFadedWhite;

                        HubIconImage.color = Consts.ColorConnectionFadedWhite;

                        EnableConnectionDependentGraphics(false);
                    }
                    break;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Relaying the drag to the scroll view lets the list scroll when a drag starts on an
            // entry. Unrestricted movement is used only for the duration of the drag.
            scrollingContent.SendMessage("OnBeginDrag", eventData);
            scrollingContent.movementType = ScrollRect.MovementType.Unrestricted;
            isDragging = true;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            scrollingContent.SendMessage("OnEndDrag", eventData);
            isDragging = false;
            // Elastic movement is restored so the list springs back within its bounds after the
            // drag.
            scrollingContent.movementType = ScrollRect.MovementType.Elastic;
        }

        public void OnDrag(PointerEventData eventData)
        {
            scrollingContent.SendMessage("OnDrag", eventData);
        }

        private void UpdateBatteryLevelGraphics()
        {
            //Update the Battery Level and Visibility if the hub is connected
            if (Device.State == ZenvaRio.DeviceState.InterrogationFinished)
            {
                // Thresholds: 1–10 gives Battery0, 11–33 Battery1, 34–66 Battery2, and 67 or more
                // Battery3. For example, 50 gives Battery2. A level of 0 or below keeps the
                // previous sprite, but the image is still enabled.
                if (device.BatteryLevel > 0)
                {
                    if (device.BatteryLevel <= 10)
                    {
                        BatteryLevelImage.sprite = ApplicationSpriteManager.Instance.Load("Battery0");
                    }
                    else if (device.BatteryLevel <= 33)
                    {
                        BatteryLevelImage.sprite = ApplicationSpriteManager.Instance.Load("Battery1");
                    }
                    else if (device.BatteryLevel <= 66)
                    {
                        BatteryLevelImage.sprite = ApplicationSpriteManager.Instance.Load("Battery2");
                    }
                    else
                    {
                        BatteryLevelImage.sprite = ApplicationSpriteManager.Instance.Load("Battery3");
                    }
                }
                BatteryLevelImage.enabled = true;
            }
            else
            {
                BatteryLevelImage.enabled = false;
            }
        }

        public void OnChangeValue(string value)
        {
            // Live typing updates only the displayed label and the input field; the hub is renamed
            // only in EndEdit.
            UpdateDeviceName(value, false);
        }

        string originalHubName;
        public void EndEdit(string value)
        {
            // The entered value is sent to the hub first. If it is blank, the name captured when
            // editing began is sent again, so the hub ends with its old name.
            UpdateDeviceName(value, true);
            EnableDeviceNameEditing(false);

            if (value.Trim().Length == 0)
            {
                UpdateDeviceName(originalHubName, true);
            }

        }

        private void UpdateDeviceName(string value, bool updateHardwareHub)
        {
            // We should never truncate the name for the user
            // truncating the name should be done visual only
            var name = LanguageManager.CompensateLeftToRight(value);
            LanguageManager.ConfigureTextAlignment(DeviceName, name);
            DeviceName.text = name.Value;
            DeviceNameInput.text = value;
            if (updateHardwareHub)
            {
                // Each hardware rename queues an analytics action before the device itself is
                // renamed.
                AnalyticsLogger.Instance.AddAdobeLoggerAction(() =>
                {
                    AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.RobotRename();
                });
                Device.UpdateDeviceName(value);
            }
        }

        public void EndRename()
        {
            EnableDeviceNameEditing(false);
        }

        private void EnableDeviceNameEditing(bool enable)
        {
            // The listener is told about the edit mode before any graphics change.
            listener.DidEnableEditMode(device.DeviceID, enable);
            InputFieldBackground.enabled = enable;
            if (enable)
            {
                DeviceNameInput.ActivateInputField();
                DeviceName.color = Consts.BlueTextColor;
                DeviceName.raycastTarget = enable;
                DeviceNameInput.interactable = true;
                DeviceNameInput.Select();
                // The current name is captured here, so EndEdit can restore it if the user clears
                // the field.
                originalHubName = DeviceNameInput.text;
            }
            else
            {
                DeviceName.color = Consts.WhiteColor;
                DeviceNameInput.DeactivateInputField();
                DeviceName.raycastTarget = enable;
            }

            UpdateGraphicsForDeviceNameEditing(enable);
        }

        private void UpdateGraphicsForDeviceNameEditing(bool enable)
        {
            AcceptRenameButton.gameObject.SetActive(enable);
            UpdateBatteryLevelGraphics();
            // While editing, the edit, battery and disconnect controls are hidden and the accept
            // button is shown. Ending the edit reverses both.
            EnableConnectionDependentGraphics(!enable);
        }

        private void EnableConnectionDependentGraphics(bool enableGraphics)
        {
            EditNameButton.gameObject.SetActive(enableGraphics);
            BatteryLevelImage.enabled = enableGraphics;
            DisconnectDeviceButton.gameObject.SetActive(enableGraphics);
            DisconnectDeviceButton.enabled = enableGraphics;
        }

        #region ILEGODeviceDelegate
        public void DoChangeState()
        {
            UpdateUIAccordingToState();
        }

        public void DoChangeButtonState()
        {
            // While the physical button is held, the entry shows a highlighted frame. On release,
            // the full state drawing puts back the normal frame.
            if (device.ButtonPressed == true)
            {
                AnalyticsLogger.Instance.AddAdobeLoggerAction(() =>
                {
                    AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("brickHighlight", new Dictionary<string, object>());
                });
                Background.sprite = ApplicationSpriteManager.Instance.Load("connectionHubDialogHighligthedFrame");
            }
            else
            {
                UpdateUIAccordingToState();
            }
        }

        public void DoChangeName()
        {
            UpdateDeviceName(device.DeviceName, false);
        }

        public void DoUpdateBatteryLevel()
        {
            UpdateBatteryLevelGraphics();
        }

        public void DidChangeState(ZenvaRio.ILEGODevice legoDevice, ZenvaRio.DeviceState oldState, ZenvaRio.DeviceState newState)
        {
            listener.DidChangeState(legoDevice.DeviceID);
            // Releases the Windows 10 connection slot once this device leaves Connecting and
            // Interrogating, whether it ended up connected or not.
            if (PlatformDefines.IsWindows10StoreOrDesktop() && connectingDevice == this && newState != ZenvaRio.DeviceState.Connecting && newState != ZenvaRio.DeviceState.Interrogating)
            {
                connectingDevice = null;
            }
        }

        public void DidChangeConnectingState(ZenvaRio.ILEGODevice legoDevice, ZenvaRio.DeviceConnectingState oldState, ZenvaRio.DeviceConnectingState newState)
        {
            if (PlatformDefines.IsWindows10StoreOrDesktop()) //On win7 version of WeDo 2.0, the LED mode is changed on "DidAddService"
            {
                listener.DidChangeConnectingState(legoDevice.DeviceID);
            }
        }

        public void DidAddService(ZenvaRio.ILEGODevice legoDevice, ZenvaRio.ILEGOService service)
        {
            // The `as` cast guards against a service that reports the RGB light type but is not a
            // LEGORGBLight instance. In that case nothing changes.
            if (service.ConnectInfo.Type == ZenvaRio.IOType.LEIOTypeRGBLight)
            {
                var rgbLight = service as ZenvaRio.LEGORGBLight;
                if (rgbLight != null)
                {
                    rgbLight.RGBMode = LEGORGBLight.LERGBLightMode.LERGBLightModeDiscrete;
                }
            }
        }

        public void DidChangeButtonState(ZenvaRio.ILEGODevice legoDevice, bool pressed)
        {
            listener.DidChangeButtonState(legoDevice.DeviceID);
        }

        public void DidChangeName(ZenvaRio.ILEGODevice legoDevice, string oldDeviceName, string newDeviceName)
        {
            listener.DidChangeName(legoDevice.DeviceID);
        }

        public void DidFailToAddServiceWithError(ZenvaRio.ILEGODevice legoDevice, ZenvaRio.ILEGOService service, string error)
        {
        }

        public void DidRemoveService(ZenvaRio.ILEGODevice legoDevice, ZenvaRio.ILEGOService service)
        {
        }

        public void DidUpdateBatteryLevel(ZenvaRio.ILEGODevice legoDevice, int oldBatteryLevel, int newBatteryLevel)
        {
            listener.DidUpdateBatteryLevel(legoDevice.DeviceID);
        }

        public void DidUpdateLowVoltageState(ZenvaRio.ILEGODevice legoDevice, bool lowVoltage)
        {
        }

        public void DidUpdateDeviceInfo(ZenvaRio.ILEGODevice legoDevice)
        {
        }
        #endregion
    }
}
