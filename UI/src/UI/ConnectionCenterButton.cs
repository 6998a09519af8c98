/*
 * Drives the button that opens the connection dialog. It swaps a status icon as hubs connect and
 * disconnect, moves between a programming-canvas placement and a web-view placement as the top bar
 * changes, hides outside programming mode, and blocks clicks while a capture runs. Awake publishes
 * the static Instance and records the sibling index. Start then stores the starting anchored
 * position and subscribes to the sensor panel controller, top bar, app manager and notification
 * center; OnDestroy removes the same four handlers. SnapToTransform shifts the button horizontally
 * against another RectTransform, or returns it to the position stored in Start.
 */
namespace UI
{
    using Managers;
    using UnityEngine;
    using UnityEngine.UI;
    using Utils;

    /// <summary>
    /// Controls the ConnectionCenterButton in both the programming and content library canvases.
    /// </summary>
    public class ConnectionCenterButton : MonoBehaviour
    {
        public Image ConnectedStateStatusIcon;
        public Button OpenConnectionCenterButton;
        public RectTransform RectTransform;

        /// <summary>
        /// Reference transforms. When the top bar changes group, their anchored position and both
        /// anchors are copied onto RectTransform.
        /// </summary>
        [Header("Button positions")]
        public RectTransform PositionOnProgrammingCanvas;
        public RectTransform PositionOnWebView;
        /// <summary>
        /// Set in Awake to the most recently awoken instance, and reached by other code through
        /// this field.
        /// </summary>
        public static ConnectionCenterButton Instance;
        /// <summary>
        /// Captured in Start. SnapToTransform(null) restores it.
        /// </summary>
        private Vector2 initialAnchoredPosition;

        /// <summary>Gets the initial sibling index of this gameobject in the heirarchy.</summary>
        public int InitialSiblingIndex { get; private set; }

        private void Awake()
        {
            Instance = this;
            // Recorded in Awake, before Start runs, so it reflects the object's starting place
            // among its siblings.
            InitialSiblingIndex = RectTransform.GetSiblingIndex();
        }

        public void Start()
        {
            // The not-connected icon shows until the sensor panel controller reports a connection
            // through SetConnectedState.
            SetConnectedState(false);
            initialAnchoredPosition = RectTransform.anchoredPosition;

            // These singletons must already exist when Start runs, or the subscriptions throw.
            SensorPanelsController.Instance.OnConnectedStateChanged += SetConnectedState;
            TopBar.Instance.OnTopBarSelectionChange += OnTopBarSelectionChange;
            AppManager.Instance.OnApplicationModeChanged += SetStateBasedOnApplicationMode;
            OpenConnectionCenterButton.image.sprite = ApplicationSpriteManager.Instance.Load("OpenConnectionCenterButton");

            Messaging.NotificationCenter.Instance.CaptureChangedState += OnCaptureStateChanged;
        }

        /// <summary>
        /// Disables image for the connect center button by dimming it
        /// </summary>
        public void DisableConnectButton()
        {
            // Dimming applies only on Windows 10 Store or desktop builds; on other platforms the
            // call does nothing. The tint is 185/255 grey per channel with alpha 120/255 (about
            // 0.47).
            if (PlatformDefines.IsWindows10StoreOrDesktop())
            {
                OpenConnectionCenterButton.image.color = new Color(185f / 255f, 185f / 255f, 185f / 255f, 0.47058824f);
            }
        }

        private void OnTopBarSelectionChange(TopBar.TopBarGroups selectedgroup)
        {
            // Both content groups share the web-view placement, and every other group falls back
            // to the programming-canvas placement. Both anchors are copied along with the
            // position, so the offset is read against the matching anchors.
            if (selectedgroup == TopBar.TopBarGroups.ContentLibrary || selectedgroup == TopBar.TopBarGroups.ContentModels)
            {
                RectTransform.anchoredPosition = PositionOnWebView.anchoredPosition;
                RectTransform.anchorMax = PositionOnWebView.anchorMax;
                RectTransform.anchorMin = PositionOnWebView.anchorMin;
            }
            else
            {
                RectTransform.anchoredPosition = PositionOnProgrammingCanvas.anchoredPosition;
                RectTransform.anchorMax = PositionOnProgrammingCanvas.anchorMax;
                RectTransform.anchorMin = PositionOnProgrammingCanvas.anchorMin;
            }
        }

        public void DisplayConnectionDialog()
        {
            // The dialog opens only when no dialog is showing and the app is in programming mode.
            // In any other case the click dismisses the current dialog instead.
            if (DialogManager.Instance.CurrentDialog == null && AppManager.Instance.ApplicationMode == ApplicationMode.Programming)
            {
                // Program execution is stopped before any connection dialog or error is shown.
                Messaging.NotificationCenter.Instance.OnExecutionWasStopped(System.EventArgs.Empty);

                // On Windows store and standalone builds, a non-OK SDK status blocks the dialog.
                // An outdated OS or unsupported hardware shows an error, and any other non-OK
                // status simply returns.
                if (PlatformDefines.IsWindows10StoreApp() || PlatformDefines.IsStandaloneWinApp())
                {
                    if (ZenvaRio.LEGOPlatformUtils.SDKStatus != ZenvaRio.LEGOSDKStatus.Ok)
                    {
                        if (ZenvaRio.LEGOPlatformUtils.SDKStatus == ZenvaRio.LEGOSDKStatus.OutdatedOS)
                        {
                            DialogManager.Instance.DisplaySyncErrorDialog("UpdateWindows10Text");
                            return;
                        }

                        if (ZenvaRio.LEGOPlatformUtils.SDKStatus == ZenvaRio.LEGOSDKStatus.HardwareNotSupported)
                        {
                            DialogManager.Instance.DisplaySyncErrorDialog("Windows10BLENotFoundPopup");
                        }

                        return;
                    }
                }

                DialogManager.Instance.DisplayConnectionDialog();
            }
            else
            {
                // Intentionally call Dialog ok to clear current dialog.
                DialogManager.Instance.DialogOKPressed();
            }
        }

        public void SnapToTransform(RectTransform other)
        {
            if (other)
            {
                // The new x is the other transform's x minus its width, and y is kept. For
                // example, other at x = -50 with width 200 gives x = -250. A null or destroyed
                // other falls through to the stored start position.
                RectTransform.anchoredPosition = new Vector2(
                                                    -other.sizeDelta.x + other.anchoredPosition.x,
                                                    RectTransform.anchoredPosition.y);
            }
            else
            {
                RectTransform.anchoredPosition = initialAnchoredPosition;
            }
        }

        private void OnCaptureStateChanged(object sender, Messaging.NotificationCenter.CaptureEventArgs e)
        {
            // The button stays non-interactive for as long as the capture event reports capturing.
            OpenConnectionCenterButton.interactable = e.IsCapturing == false;
        }

        private void SetStateBasedOnApplicationMode(ApplicationMode newMode)
        {
            if (newMode == ApplicationMode.Programming)
            {
                // Set visbility on for programming view, even if we are not connected to an EV3
                OpenConnectionCenterButton.gameObject.SetActive(true);
            }
            else
            {
                OpenConnectionCenterButton.gameObject.SetActive(false);
                // Leaving programming mode also undoes any snap, so the button returns to its
                // start position.
                SnapToTransform(null);
            }
        }

        public void SetConnectedState(bool connected)
        {
            if (connected)
            {
                ConnectedStateStatusIcon.sprite = ApplicationSpriteManager.Instance.Load("connectionCenterbuttonConnectedIcon");
            }
            else
            {
                ConnectedStateStatusIcon.sprite = ApplicationSpriteManager.Instance.Load("connectionCenterbuttonNotConnectedIcon");
            }
        }

        private void OnDestroy()
        {
            SensorPanelsController.Instance.OnConnectedStateChanged -= SetConnectedState;
            TopBar.Instance.OnTopBarSelectionChange -= OnTopBarSelectionChange;
            AppManager.Instance.OnApplicationModeChanged -= SetStateBasedOnApplicationMode;

            Messaging.NotificationCenter.Instance.CaptureChangedState -= OnCaptureStateChanged;
        }
    }
}
