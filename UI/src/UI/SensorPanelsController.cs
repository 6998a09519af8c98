/*
 * Tracks the hubs the device manager reports as connected. It creates one ConnectedHubPanel per
 * hub under the panel container and keeps the panels' index sprites, sibling order and port
 * highlights current. Awake publishes Instance, hides the audio panel and subscribes to parameter
 * and mode events. Initialize, called separately, registers this object as the device manager's
 * delegate and listens for port and hardware-addressing changes; OnDestroy undoes both sets. The
 * count of connectedHubs drives the OnConnectedStateChanged callback, the feather's visibility and
 * the screen-sleep timeout. The screen is kept awake while any hub is connected and allowed to
 * sleep again 120 seconds after the last one leaves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenvaRio;
using Managers;
using Messaging;
using Model;
using UI.Panels;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace UI
{
    public class SensorPanelsController : MonoBehaviour, ILEGODeviceManagerDelegate, IConnectionCenter
    {
        public static SensorPanelsController Instance;
        public GameObject ConnectedHubPanelPrefab;
        public GameObject AudioPanel;
        public GameObject Feather;
        public Image MicIcon;

        /// <summary>
        /// Invoked with true while at least one hub is connected. ConnectionCenterButton hooks its
        /// icon update to it.
        /// </summary>
        public OnConnectedStateChangedDelegate OnConnectedStateChanged;
        public delegate void OnConnectedStateChangedDelegate(bool connected);

        /// <summary>
        /// Counts the open hardware-addressing views: each enabled notification adds one and each
        /// disabled notification subtracts one. Hub index images are hidden again only when the
        /// count returns to zero.
        /// </summary>
        private int activeHardwareAddressingViews = 0;

        private void Awake()
        {
            Instance = this;
            MicIcon.sprite = ApplicationSpriteManager.Instance.Load(Consts.ImageName.RecordPanelIcon);
            AudioPanel.gameObject.SetActive(false);

            NotificationCenter.Instance.ParameterAddedToCanvas += ParameterAdded;
            NotificationCenter.Instance.ParameterRemovedFromCanvas += ParameterRemoved;
            AppManager.Instance.OnApplicationModeChanged += Instance_OnApplicationModeChanged;

            // disable the feather on start.
            ShouldFeatherBeVisible();
        }

        private void Instance_OnApplicationModeChanged(ApplicationMode newMode)
        {
            // Re-announces the current hub state on entering programming mode, so listeners show
            // the state that holds at that moment.
            if (newMode == ApplicationMode.Programming)
            {
                this.SetContentConnectedState();
            }
        }

        private void SetContentConnectedState()
        {
            if (OnConnectedStateChanged != null)
            {
                OnConnectedStateChanged(connectedHubs.Count > 0);
            }
        }

        public void Initialize()
        {
            // Until this registration no connect or disconnect callbacks reach this controller, so
            // no hub panels are created before Initialize.
            AppManager.Instance.LEGODeviceManager.RegisterDelegate(this);
            NotificationCenter.Instance.PortChangeNotification += HighlightHubOnPortChange;
            NotificationCenter.Instance.HardwareAddressingViewChangeNotification += OnHardwareAddressingViewChange;
        }

        private void OnDestroy()
        {
            // Each unsubscribe step checks its singleton for null first, because the managers may
            // already be gone when this object is destroyed.
            if (AppManager.Instance != null && AppManager.Instance.LEGODeviceManager != null)
            {
                AppManager.Instance.LEGODeviceManager.UnregisterDelegate(this);
            }
            if (AppManager.Instance != null)
            {
                AppManager.Instance.OnApplicationModeChanged -= Instance_OnApplicationModeChanged;
            }
            if (NotificationCenter.Instance != null)
            {
                NotificationCenter.Instance.PortChangeNotification -= HighlightHubOnPortChange;
                NotificationCenter.Instance.ParameterAddedToCanvas -= ParameterAdded;
                NotificationCenter.Instance.ParameterRemovedFromCanvas -= ParameterRemoved;
            }
            if (NotificationCenter.Instance != null)
            {
                NotificationCenter.Instance.HardwareAddressingViewChangeNotification -= OnHardwareAddressingViewChange;
            }
        }

        public int NumberOfConnectedHubs()
        {
            return connectedHubs.Count;
        }

        public ILEGODevice GetDeviceAtHubIndex(int hubIndex)
        {
            // An index at or past the hub count returns null instead of throwing.
            if (connectedHubs.Count > hubIndex)
            {
                return connectedHubs[hubIndex].Device;
            }
            return null;
        }

        /// <summary>
        /// Checks all the connected hubs to see if any of their motors have a power value not equal to zero
        /// </summary>
        /// <returns>Returns true if any of the hubs has a motor running</returns>
        public bool ConnectedHubsHaveMotorRunning()
        {
            foreach (ConnectedHubPanel hubPanel in connectedHubs)
            {
                var services = hubPanel.Device.Services;

                foreach (var service in services)
                {
                    // Only motor-typed services are cast. A motor counts as running when its power
                    // is any value other than zero, positive or negative.
                    if (service.ioType == IOType.LEIOTypeMotor)
                    {
                        if ((service as LEGOMotor).Power != 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #region Connected Hubs

        private void AddConnectedHub(ILEGODevice legoDevice)
        {
            // A device whose DeviceID is already listed gets no second panel, though indexes are
            // still refreshed.
            foreach (ConnectedHubPanel hubPanel in connectedHubs)
            {
                if (hubPanel.Device.DeviceID.Equals(legoDevice.DeviceID))
                {
                    Debug.Log("Hub " + legoDevice.DeviceID + " already in connected hubs");
                    RefreshHubIndexes();
                    return;
                }
            }

            var connectedHubInstance = Instantiate(ConnectedHubPanelPrefab);
            connectedHubInstance.transform.SetParent(PanelContainer.Instance.transform, false);
            var connectedHub = connectedHubInstance.GetComponent<ConnectedHubPanel>();
            connectedHub.Device = legoDevice;
            // Only the first hub turns on screen-sleep prevention; later hubs leave it as it is.
            if (connectedHubs.Count == 0)
            {
                PushScreenLockPrevent();
            }
            connectedHubs.Add(connectedHub);
            // Indexes are refreshed after the add, so the new panel gets its sprites and sibling
            // place before listeners learn that a hub is connected.
            RefreshHubIndexes();
            SetContentConnectedState();

            AnalyticsLogger.Instance.LogApplicationEvent(
                "Hub connected",
                new string[] { "Hub Connected Count: ", "Hub Detected Count: " },
                new string[] { NumberOfConnectedHubs().ToString(), AppManager.Instance.LEGODeviceManager.Devices.Length.ToString() },
                LoggerTarget.All);
        }

        private void RemoveConnectedHub(ILEGODevice legoDevice)
        {
            foreach (ConnectedHubPanel hubPanel in connectedHubs)
            {
                if (hubPanel.Device.DeviceID.Equals(legoDevice.DeviceID))
                {
                    // Matching panels are destroyed during the loop, and the list is filtered
                    // afterwards by RemoveAll, because removing from a list inside its own foreach
                    // throws.
                    Destroy(hubPanel.gameObject);
                }
            }

            connectedHubs.RemoveAll(connectedHubPanel => connectedHubPanel.Device.DeviceID == legoDevice.DeviceID);
            // Only the disconnect that empties the list starts the sleep revert and reports the
            // disconnected state. Removing one of several hubs changes neither.
            if (connectedHubs.Count == 0)
            {
                PopScreenLockPrevent();
                SetContentConnectedState();
            }

            RefreshHubIndexes();
        }

        #endregion Connected Hubs

        #region Screen Lock Prevention

        /// <summary>
        /// Panels in connection order. A panel's list position plus one is the hub number shown on
        /// its sprites, and its zero-based position is what port highlighting matches.
        /// </summary>
        private List<ConnectedHubPanel> connectedHubs = new List<ConnectedHubPanel>();
        private int initialSleepTimeout = 120;
        private const int revertSleepTime = 120;
        /// <summary>
        /// True while a revert coroutine is waiting. A new first connection in that window cancels
        /// the wait.
        /// </summary>
        private bool revertSleepTimeoutToSystemSettingPending = false;
        private Coroutine revertSleepTimeoutCoroutine;

        private void PushScreenLockPrevent()
        {
            // If a hub connects before the 120-second wait ends, the pending revert is stopped so
            // the screen stays awake.
            if (this.revertSleepTimeoutToSystemSettingPending)
            {
                if (this.revertSleepTimeoutCoroutine != null)
                {
                    StopCoroutine(this.revertSleepTimeoutCoroutine);
                    this.revertSleepTimeoutCoroutine = null;
                }
                this.revertSleepTimeoutToSystemSettingPending = false;
            }

            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        private void PopScreenLockPrevent()
        {
            // Any earlier wait is replaced, so the 120 seconds always count from the latest time
            // the list emptied.
            if (revertSleepTimeoutCoroutine != null)
            {
                StopCoroutine(revertSleepTimeoutCoroutine);
            }
            revertSleepTimeoutToSystemSettingPending = true;
            revertSleepTimeoutCoroutine = StartCoroutine(RevertSleepTimeoutToSystemSetting());
        }

        private IEnumerator RevertSleepTimeoutToSystemSetting()
        {
            // Uses real time since startup, which Time.timeScale does not affect. For example, if
            // the last hub leaves at 500 s, the system sleep setting returns at 620 s.
            float waitUntil = Time.realtimeSinceStartup + revertSleepTime;
            while (Time.realtimeSinceStartup < waitUntil)
            {
                yield return null;
            }

            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            revertSleepTimeoutToSystemSettingPending = false;
        }

        #endregion Screen Lock Prevention


        #region connection center Delegate Overrides

        /// <summary>
        /// Appear and disappear events are ignored; only connection outcomes change the panel list.
        /// </summary>
        public void DeviceDidAppear(ILEGODevice legoDevice)
        {
        }

        public void DeviceDidDisappear(ILEGODevice legoDevice)
        {
        }

        public void DidDisconnectFromDevice(ILEGODevice legoDevice)
        {
            RemoveConnectedHub(legoDevice);
        }

        public void DidFailToConnectToDevice(ILEGODevice legoDevice)
        {
            // A failed connection goes through the same removal as a disconnect. For a device with
            // no panel nothing is destroyed, but the empty-list checks still run.
            RemoveConnectedHub(legoDevice);
        }

        public void DidConnectoToDevice(ILEGODevice legoDevice)
        {
            // A connection beyond Consts.MaximumNumberOfHubConnections is refused by asking the
            // device manager to disconnect it, and no panel is created for it.
            if (connectedHubs.Count < Consts.MaximumNumberOfHubConnections)
            {
                AddConnectedHub(legoDevice);
            }
            else
            {
                AppManager.Instance.LEGODeviceManager.DisconnectDevice(legoDevice);
            }
        }

        #endregion


        #region Hub Panel Management

        private void RefreshHubIndexes()
        {
            // Numbers hubs from 1 in list order and loads sprites named from that number plus a
            // port digit. For example, hub 2 on port 1 loads hub_index_21 and
            // hub_index_21_highlight.
            int hubIndex = 1;

            foreach (var connectedHub in connectedHubs)
            {
                connectedHub.SetAsFirstHubPanel(hubIndex == 1);
                connectedHub.PortOneHubIndexSprite = ApplicationSpriteManager.Instance.Load("hub_index_" + hubIndex + "1");
                connectedHub.PortOneHubIndexHighlightSprite = ApplicationSpriteManager.Instance.Load("hub_index_" + hubIndex + "1_highlight");
                connectedHub.PortTwoHubIndexSprite = ApplicationSpriteManager.Instance.Load("hub_index_" + hubIndex + "2");
                connectedHub.PortTwoHubIndexHighlightSprite = ApplicationSpriteManager.Instance.Load("hub_index_" + hubIndex + "2_highlight");
                // Each panel in turn is moved to sibling index 1, so after the loop the last hub
                // in the list sits first, ahead of the earlier ones.
                connectedHub.transform.SetSiblingIndex(1);
                hubIndex++;

                // Panels show their index images here only while an addressing view is open.
                // Hiding them is left to OnHardwareAddressingViewChange.
                if (activeHardwareAddressingViews > 0)
                {
                    connectedHub.EnableHubIndexImages(true);
                }
            }

            this.ShouldFeatherBeVisible();
        }


        private void HighlightHubOnPortChange(object sender, NotificationCenter.PortChangeEventArgs e)
        {
            Hardware.HardwarePort hardwarePort = e.HardwarePort;
            if (hardwarePort != null)
            {
                // 1000 matches no list position, so a hub value other than One, Two or Three
                // clears the highlight on every panel.
                int hubIndex = 1000;
                switch (hardwarePort.Hub)
                {
                    case Hardware.HardwarePort.HardwarePortHub.One:
                        {
                            hubIndex = 0;
                            break;
                        }
                    case Hardware.HardwarePort.HardwarePortHub.Two:
                        {
                            hubIndex = 1;
                            break;
                        }
                    case Hardware.HardwarePort.HardwarePortHub.Three:
                        {
                            hubIndex = 2;
                            break;
                        }
                }

                foreach (ConnectedHubPanel hub in connectedHubs)
                {
                    // IndexOf gives each panel's zero-based list position, so Hub.One highlights
                    // the first connected panel and Hub.Three the third.
                    if (connectedHubs.IndexOf(hub) == hubIndex)
                    {
                        hub.Highlight(hardwarePort);
                    }
                    else
                    {
                        hub.RemoveHighlight();
                    }
                }
            }
        }

        private void OnHardwareAddressingViewChange(object sender, NotificationCenter.HardwareAddressingViewChangeEventArgs e)
        {
            activeHardwareAddressingViews = e.IsEnabled ? (activeHardwareAddressingViews + 1) : (activeHardwareAddressingViews - 1);

            // Images are hidden only when the last open view closes. Opening a view does not show
            // them here; RefreshHubIndexes does that.
            if (activeHardwareAddressingViews == 0)
            {
                foreach (ConnectedHubPanel hub in connectedHubs)
                {
                    hub.EnableHubIndexImages(false);
                }
            }
        }

        #endregion Hub Panel Management

        #region String Panel Management

        /// <summary>
        /// Number of sound-sensor parameters on the canvas. The audio panel is shown while this is
        /// at least one.
        /// </summary>
        private int _numSoundParameterBlocks = 0;

        private void ParameterRemoved(object sender, NotificationCenter.ParameterEventArgs e)
        {
            if (e.Parameter.Type == ParameterType.SoundSensorInput)
            {
                _numSoundParameterBlocks--;
            }
            // This check runs for any removed parameter type. Removing a parameter of another type
            // also hides the panel when no sound parameters remain.
            if (_numSoundParameterBlocks < 1 && AudioPanel.gameObject != null)
            {
                AudioPanel.gameObject.SetActive(false);
                ShouldFeatherBeVisible();
            }
        }

        private void ParameterAdded(object sender, NotificationCenter.ParameterEventArgs e)
        {
            if (e.Parameter.Type == ParameterType.SoundSensorInput)
            {
                _numSoundParameterBlocks++;

                if (AudioPanel.gameObject != null)
                {
                    AudioPanel.gameObject.SetActive(true);
                    ShouldFeatherBeVisible();
                }
            }
        }

        private void ShouldFeatherBeVisible()
        {
            // disable the feather onstart
            // set it active whenever the audio panel or any hub is active

            if (AudioPanel.gameObject.activeSelf || connectedHubs.Count > 0)
            {
                // RefreshHubIndexes calls this after moving hub panels to index 1. Placing the
                // feather at index 1 afterwards puts it ahead of all hub panels.
                Feather.transform.SetSiblingIndex(1);
                Feather.SetActive(true);
            }
            else
            {
                Feather.SetActive(false);
            }
        }

        #endregion String Panel Management
    }
}
