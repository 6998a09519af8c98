/*
 * Lists the detected hubs in a scroll view, one DetectedDevice row per device ID, and keeps the
 * list current from device manager callbacks. Enabling the panel registers it as the manager's
 * delegate and starts a scan. Pausing, disabling or destroying it undoes that, though disable and
 * destroy skip this in the editor. In the editor, Start lists stub devices instead of asking the
 * manager. Appear, disappear and disconnect callbacks are queued with ExecuteOnMainThread and lead
 * into UpdateScrollRectUI, which adds and removes rows and then regroups them by state with
 * spacers between the groups.
 */
using Model;
using System.Collections.Generic;
using UI.Dialogs;
using UI.ListMenu;
using Utils;
using System;
using ZenvaRio;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Managers;
using DoOnMainThread;

namespace UI
{
    public class HubDialogPanel : MonoBehaviour, ILEGODeviceManagerDelegate, IDetectedDeviceListener
    {
        /// <summary>
        /// DisplayingDevices lets every row update through. EditingDeviceName limits state-change
        /// updates to the row being renamed and blocks list rebuilds caused by a device appearing.
        /// </summary>
        private enum DialogState
        {
            DisplayingDevices,
            EditingDeviceName
        };

        public ScrollRect ScrollRect;
        public GameObject DetectedDevicePrefab;

        public AnimationCurve ScrollAnimationCurve;
        public AnimationCurve OverlayAnimationCurve;
        
        private DialogState dialogState;
        
        /// <summary>
        /// Rows keyed by DeviceID. A key is added when its ID first appears in a device list, and
        /// removed at a later rebuild once that row's device is DisconnectedNotAdvertising.
        /// </summary>
        private Dictionary<string, DetectedDevice> detectedDevices = new Dictionary<string, DetectedDevice>();

        /// <summary>
        /// ID of the row in name-edit mode. It is set and cleared by DidEnableEditMode and compared
        /// against in PerformActionOnDetectedDevice.
        /// </summary>
        private string editedDeviceID;

        private float initialContentHeight;

        private bool isAnimatingEditMode;
        private float editModeAnimationProgress;

        private float fromScrollPositionY;
        private float toScrollPositionY;
        private float fromOverlayAlpha;
        private float toOverlayAlpha;
        private float fromOverlayOffsetMaxY;
        private float toOverlayOffsetMaxY;

        /// <summary>
        /// ID of the single device whose connection drives the Windows connection-flow dialog, or
        /// null while no device is being tracked.
        /// </summary>
        private string connectingDeviceID;
        public GameObject ConnectingSpacer;
        public GameObject DetectedSpacer;
        public GameObject MissingSpacer;

        void Start()
        {
            // In the editor a fake list is built with two stubs for each of the five states, so
            // ten rows in all. Each ID and name is the state name followed by 0 or 1. Passing
            // false skips this build if a name edit is already under way.
            if (PlatformDefines.IsEditor())
            {
                List<ILEGODevice> devices = new List<ILEGODevice>();
                DeviceState[] states = new[]
                {
                    DeviceState.Interrogating,
                    DeviceState.InterrogationFinished,
                    DeviceState.DisconnectedNotAdvertising,
                    DeviceState.DisconnectedAdvertising,
                    DeviceState.Connecting
                };
                foreach (var state in states)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        devices.Add(new LEGODeviceStub(string.Format(state + "{0}", i),
                            string.Format(state + "{0}", i), 50, state));
                    }
                }
                UpdateScrollRectUI(false, devices.ToArray());
            }
            else
            {
                RefreshListedDevices();
            }

            // Picks up a connection that is already in progress when the panel starts. Only the
            // first Connecting or Interrogating device found is handed to the flow dialog.
            if (PlatformDefines.IsWindows10StoreOrDesktop())
            {
                foreach(var device in AppManager.Instance.LEGODeviceManager.Devices)
                {
                    if(device.State == DeviceState.Connecting || device.State == DeviceState.Interrogating)
                    {
                        UpdateUWPConnectionFlow(device);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Pausing drops the delegate and stops scanning. Resuming registers again and restarts the
        /// scan, with no editor check here.
        /// </summary>
        void OnApplicationPause(bool paused)
        {
            if (paused)
                UnregisterDelegateAndStopScan();
            else
                RegisterDelegateAndStartScan(false);
        }

        /// <summary>
        /// Outside the editor, both destroy and disable stop the scan and unregister, undoing what
        /// OnEnable set up.
        /// </summary>
        void OnDestroy()
        {
            if(!PlatformDefines.IsEditor())
                UnregisterDelegateAndStopScan();
        }

        void OnDisable()
        {
            if (!PlatformDefines.IsEditor())
                UnregisterDelegateAndStopScan();
        }

        void OnEnable()
        {
            RegisterDelegateAndStartScan();
            ChangeDialogState(DialogState.DisplayingDevices); // Called to reset the display on re-enable if we were in the middle of a transition.
        }

        /// <summary>
        /// Registers for callbacks before scanning, so the panel is already registered when the
        /// scan starts.
        /// </summary>
        private void RegisterDelegateAndStartScan(bool checkPermissions = true)
        {
            Managers.AppManager.Instance.LEGODeviceManager.RegisterDelegate(this);
            Managers.AppManager.Instance.LEGODeviceManager.Scan();
        }

        private void UnregisterDelegateAndStopScan()
        {
            Managers.AppManager.Instance.LEGODeviceManager.StopScanning();
            Managers.AppManager.Instance.LEGODeviceManager.UnregisterDelegate(this);
        }

        /// <summary>
        /// Asks the manager to refresh its device list and rebuilds the rows in the callback.
        /// Passing true lets the rebuild happen even during a name edit.
        /// </summary>
        public void RefreshListedDevices()
        {
            Managers.AppManager.Instance.LEGODeviceManager.AllDevices(() => {
                UpdateScrollRectUI(true, Managers.AppManager.Instance.LEGODeviceManager.Devices);
            });
        }

        /// <summary>
        /// Brings the rows in line with deviceList in three steps. First it deletes rows whose
        /// stored device is DisconnectedNotAdvertising, then it adds a row for each unseen ID or
        /// gives the fresh device object to the existing row, and last it re-sorts. Rows whose IDs
        /// are missing from deviceList but in another state are kept. Example: with rows A
        /// (DisconnectedNotAdvertising) and B and the list [B, C], A is destroyed, B's row gets the
        /// new object and C gets a new row.
        /// </summary>
        private void UpdateScrollRectUI(bool applicableInEditMode, ILEGODevice[] deviceList)
        {
            if (!applicableInEditMode && dialogState != DialogState.DisplayingDevices)
                return;

            // Remove the one that is disconnected.
            List<string> toDelete = new List<string>();
            // IDs are collected first because the dictionary cannot be changed while its Values
            // are being enumerated.
            foreach (DetectedDevice device in detectedDevices.Values)
            {
                if (device.Device.State == DeviceState.DisconnectedNotAdvertising)
                {
                    Destroy(device.gameObject);
                    toDelete.Add(device.Device.DeviceID);
                }
            }
            foreach (string deviceId in toDelete)
            {
                detectedDevices.Remove(deviceId);
            }

            // Create a new one if we don't have it already
            for (int i = 0; i < deviceList.Length; i++)
            {
                ILEGODevice device = deviceList[i];
                if (!detectedDevices.ContainsKey(device.DeviceID))
                {
                    // Always use the same device object (since it's got all state like animations).
                    DetectedDevice detectedDevice =
                        Instantiate(DetectedDevicePrefab).GetComponent<DetectedDevice>();
                    // The panel listens to every row it creates. Passing false to SetParent drops
                    // the prefab's world position so the content layout places the row.
                    detectedDevice.RegisterListener(this);
                    detectedDevice.Device = device;
                    detectedDevice.transform.SetParent(ScrollRect.content.transform, false);
                    detectedDevices.Add(device.DeviceID, detectedDevice);
                }
                else
                {
                    // For a known ID, every DetectedDevice under this panel with that ID gets the
                    // new device object, not only the row stored in the dictionary.
                    DetectedDevice[] devices = GetComponentsInChildren<DetectedDevice>();
                    foreach (DetectedDevice device2 in devices)
                    {
                        if (device2.Device != null && device2.Device.DeviceID == device.DeviceID)
                        {
                            device2.Device = device;
                        }
                    }
                }
            }

            // if the content height is lower than the original.. 
            if (deviceList.Length != 0 && initialContentHeight > 0)
            {
                DetectedDevice firstRow = ScrollRect.content.GetComponentInChildren<DetectedDevice>();
                float currDifference = (deviceList.Length*(firstRow.GetComponent<LayoutElement>().preferredHeight + 2));
                if (currDifference > initialContentHeight)
                {                

                    ScrollRect.content.sizeDelta
                        = new Vector2(ScrollRect.content.sizeDelta.x, initialContentHeight + (initialContentHeight - currDifference));
                }
            }
            SortHubsBasedOnStateAndUpdateSpacers();
        }

        /// <summary>
        /// Orders rows by assigning sibling indices from 0 upward: connected
        /// (InterrogationFinished) first, then connecting (Connecting or Interrogating), then
        /// detected (DisconnectedAdvertising), then missing (DisconnectedNotAdvertising). Each
        /// spacer is shown only when its own group has rows and at least one group above it does
        /// too. Example: one connected and two detected rows, with none connecting, give the
        /// connected row index 0, DetectedSpacer 1 and the detected rows 2 and 3, while
        /// ConnectingSpacer stays hidden.
        /// </summary>
        private void SortHubsBasedOnStateAndUpdateSpacers()
        {
            DetectedDevice[] allDetectedDevices = GetComponentsInChildren<DetectedDevice>();
            List<Transform> connectedTransforms = new List<Transform>();
            List<Transform> connectingTransforms = new List<Transform>();
            List<Transform> detectedTransforms = new List<Transform>();
            List<Transform> missingTransforms = new List<Transform>();

            // Group them by transform, for easier move.
            foreach (DetectedDevice detectedDevice in allDetectedDevices)
            {
                if (detectedDevice.Device.State == DeviceState.InterrogationFinished)
                    connectedTransforms.Add(detectedDevice.transform);
                else if (detectedDevice.Device.State == DeviceState.Connecting
                    || detectedDevice.Device.State == DeviceState.Interrogating)
                    connectingTransforms.Add(detectedDevice.transform);
                else if (detectedDevice.Device.State == DeviceState.DisconnectedAdvertising)
                    detectedTransforms.Add(detectedDevice.transform);
                else if(detectedDevice.Device.State == DeviceState.DisconnectedNotAdvertising)
                    missingTransforms.Add(detectedDevice.transform);
            }

            // Move them in order with the spacers in-between.
            int i = 0;
            foreach (Transform detectedDevice in connectedTransforms)
                detectedDevice.SetSiblingIndex(i++);

            ConnectingSpacer.SetActive(connectingTransforms.Count > 0 && connectedTransforms.Count > 0);
            if (ConnectingSpacer.activeSelf)
                ConnectingSpacer.transform.SetSiblingIndex(i++);

            foreach (Transform detectedDevice in connectingTransforms)
                detectedDevice.SetSiblingIndex(i++);

            DetectedSpacer.SetActive(detectedTransforms.Count > 0 && (connectingTransforms.Count > 0 || connectedTransforms.Count > 0));
            if (DetectedSpacer.activeSelf)
                DetectedSpacer.transform.SetSiblingIndex(i++);

                foreach (Transform detectedDevice in detectedTransforms)
                detectedDevice.SetSiblingIndex(i++);

            MissingSpacer.SetActive(missingTransforms.Count > 0 && (detectedTransforms.Count > 0 || connectingTransforms.Count > 0 || connectedTransforms.Count > 0));
            if (MissingSpacer.activeSelf)
                MissingSpacer.transform.SetSiblingIndex(i++);

            foreach (Transform detectedDevice in missingTransforms)
                detectedDevice.SetSiblingIndex(i++);
        }

        private void ChangeDialogState(DialogState newState)
        {
            dialogState = newState;
        }

        /// <summary>
        /// A rebuild after a device appears is deferred to the main thread and skipped during a
        /// name edit, because false is passed.
        /// </summary>
        public void DeviceDidAppear(ILEGODevice legoDevice)
        {        
            ExecuteOnMainThread.Enqueue(() => {
                UpdateScrollRectUI(false, Managers.AppManager.Instance.LEGODeviceManager.Devices);
            });
        }

        /// <summary>
        /// Disappear and disconnect rebuilds pass true, so vanished rows are removed even while a
        /// name is being edited.
        /// </summary>
        public void DeviceDidDisappear(ILEGODevice legoDevice)
        {
            ExecuteOnMainThread.Enqueue(() => {
                UpdateScrollRectUI(true, Managers.AppManager.Instance.LEGODeviceManager.Devices);
            });
        }

        public void DidDisconnectFromDevice(ILEGODevice legoDevice)
        {
            ExecuteOnMainThread.Enqueue(() => {
                UpdateScrollRectUI(true, Managers.AppManager.Instance.LEGODeviceManager.Devices);
            });
        }

        public void DidFailToConnectToDevice(ILEGODevice legoDevice)
        {
        }

        public void DidConnectoToDevice(ILEGODevice legoDevice)
        {
        }

        /// <summary>
        /// Edit mode is only tracked for IDs that have rows. Turning it off returns the panel to
        /// display mode so every row gets updates again.
        /// </summary>
        public void DidEnableEditMode(string deviceID, bool enable)
        {
            // In case we've received this notification when paused.
            if (gameObject.activeSelf == false)
                return;
            else if (!detectedDevices.ContainsKey(deviceID))
                return;

            if (enable)
            {
                ChangeDialogState(DialogState.EditingDeviceName);
                editedDeviceID = deviceID;
            }
            else
            {
                ChangeDialogState(DialogState.DisplayingDevices);
                editedDeviceID = "";
            }
        }

        /// <summary>
        /// A state change reaches the row in display mode, or during an edit only the edited row.
        /// That row first ends the edit with the device's current name and then updates its state.
        /// Sorting runs afterwards in every case, so rows move to their new group even when the row
        /// action was skipped.
        /// </summary>
        public void DidChangeState(string deviceID)
        {
            PerformActionOnDetectedDevice(true, deviceID, () =>
            {
                DetectedDevice detectedDevice = detectedDevices[deviceID];
                if (dialogState == DialogState.EditingDeviceName)
                {
                    detectedDevice.EndEdit(detectedDevice.Device.DeviceName);
                }            

                detectedDevice.DoChangeState();
            });

            if (PlatformDefines.IsWindows10StoreOrDesktop() && detectedDevices.ContainsKey(deviceID))
            {
                // An ID no longer in the list is skipped here, as in the guard above.
                ILEGODevice device = detectedDevices[deviceID].Device;
                UpdateUWPConnectionFlow(device);
            }
            
            SortHubsBasedOnStateAndUpdateSpacers();
        }

        public void DidChangeConnectingState(string deviceID)
        {
            if (PlatformDefines.IsWindows10StoreOrDesktop() && detectedDevices.ContainsKey(deviceID))
            {
                ILEGODevice device = detectedDevices[deviceID].Device;
                UpdateUWPConnectionFlow(device);
            }
        }

        /// <summary>
        /// Runs only when the native SDK flag is set. While the tracked device is Connecting or
        /// Interrogating, its ConnectingState picks the flow view: Normal shows Connecting,
        /// PressButton shows PressButton, and either failure shows Failure and sets OnReadyToDepair
        /// to approve unpairing of that ID. Any other state of the tracked device releases it and
        /// closes the flow. Other states of untracked devices are ignored.
        /// </summary>
        private void UpdateUWPConnectionFlow(ILEGODevice device)
        {
            if (!LEGOPlatformUtils.Windows.UWP_IsUsingNativeSDK)
                return;

            string deviceID = device.DeviceID;
            UWPConnectionFlow dialogFlow = UWPConnectionFlow.Instance;
            if (device.State == DeviceState.Connecting || device.State == DeviceState.Interrogating)
            {
                if (connectingDeviceID == null || connectingDeviceID == deviceID)
                {
                    connectingDeviceID = deviceID;
                    Debug.Log($"Updated connectingDevices.Count state of {device.DeviceName} to {device.ConnectingState}");
                    switch (device.ConnectingState)
                    {
                        case DeviceConnectingState.Normal:
                            dialogFlow.UpdateViewAccordingToState(UWPConnectionFlow.FlowStates.Connecting);
                            break;
                        case DeviceConnectingState.PressButton:
                            dialogFlow.UpdateViewAccordingToState(UWPConnectionFlow.FlowStates.PressButton);
                            break;
                        case DeviceConnectingState.FailedConnect:
                        case DeviceConnectingState.FailedPair:
                            dialogFlow.UpdateViewAccordingToState(UWPConnectionFlow.FlowStates.Failure);
                            dialogFlow.OnReadyToDepair = (() =>
                            {
                                AppManager.Instance.LEGODeviceManager.SetUnpairApproval(deviceID, true);
                            });
                            break;
                    }
                }
                else
                {
                    // A second device entering Connecting or Interrogating while another ID is
                    // tracked throws, so only one connection flow is followed at a time.
                    throw new Exception("Tried to established multiple hub connections at the same time");
                }
            }
            else
            {
                if (connectingDeviceID == deviceID)
                {
                    connectingDeviceID = null;
                    dialogFlow.UpdateViewAccordingToState(UWPConnectionFlow.FlowStates.Closed);
                }
            }
        }

        /// <summary>
        /// Button, name and battery updates reach rows only in display mode. During any name edit
        /// they are dropped, including those for the edited row.
        /// </summary>
        public void DidChangeButtonState(string deviceID)
        {
            PerformActionOnDetectedDevice(false, deviceID, () =>
            {
                detectedDevices[deviceID].DoChangeButtonState();
            });
        }

        public void DidChangeName(string deviceID)
        {
            PerformActionOnDetectedDevice(false, deviceID, () =>
            {
                detectedDevices[deviceID].DoChangeName();
                AnalyticsLogger.Instance.LogApplicationEvent("Hub renamed", LoggerTarget.All);
            });
        }

        public void DidUpdateBatteryLevel(string deviceID)
        {
            PerformActionOnDetectedDevice(false, deviceID, () =>
            {
                detectedDevices[deviceID].DoUpdateBatteryLevel();
            });
        }

        /// <summary>
        /// Runs the action only for a known ID, and only in display mode or, when
        /// applicableInEditMode is true, for the row being edited.
        /// </summary>
        private void PerformActionOnDetectedDevice(bool applicableInEditMode, string deviceID, System.Action action)
        {
            if (detectedDevices.ContainsKey(deviceID) &&
                (dialogState == DialogState.DisplayingDevices || (applicableInEditMode && editedDeviceID == deviceID)))
                action();
        }
    }
}
