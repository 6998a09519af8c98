/*
 * Animates the connection help tooltip: a hand sprite that points, presses or gives a thumbs-up
 * depending on how far hub connection has progressed. Each frame, Update counts devices by state
 * and picks a TooltipState. ChangeToolTipState acts only when that state differs from the current
 * one, swapping the hand sprite and size and toggling the proceed button. Update then moves and
 * rotates the hand toward per-state targets, using a pulsing interpolation factor.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace UI
{
    public class ConnectionCenterTooltipAnimator : MonoBehaviour
    {
        public RectTransform Hand;
        public UnityEngine.UI.Image ImageHand;
        public UnityEngine.UI.Image ImageHub;
        public UnityEngine.UI.Image ImageProceedButton;
        public GameObject ProceedButton;

        /// <summary>
        /// Bounds of the hand's horizontal swing in the SelectHubInConnectionCenter state. The
        /// target moves between these two values as the pulse rises and falls.
        /// </summary>
        public int ConnectTargetXValue = 95;
        public int ConnectInitialXValue = 74;

        /// <summary>
        /// Sets the pulse rate. With 3, |sin(t*3)| repeats about every 1.05 seconds.
        /// </summary>
        public float AnimationSpeed = 3.0f;
        /// <summary>
        /// Peak rotation in degrees for the thumbs-up shake. With -1 the hand swings ±1 degree,
        /// starting in the negative direction.
        /// </summary>
        public float ShakeAngleLimit = -1.0f;
        public float ShakeFrequency = 25.0f;
        /// <summary>
        /// The shake runs only during the first ShakeCycleDuration seconds of every
        /// ShakeCycleLength-second window. With 3 and 1 the hand shakes for one second, then rests
        /// for two.
        /// </summary>
        public float ShakeCycleLength = 3.0f;
        public float ShakeCycleDuration = 1.0f;

        private float stateChangeAnimationProgress;

        private TooltipState state;
        public void ChangeToolTipState(TooltipState value)
        {
            // Repeated requests for the same state return immediately, so Update can call this
            // every frame without reloading sprites.
            if (value != state)
            {
                stateChangeAnimationProgress = 0.0f;
                state = value;
                switch (state)
                {
                    case TooltipState.PressButtonOnPhysicalHub:
                    case TooltipState.SelectHubInConnectionCenter:
                        if (ProceedButton)
                        {
                            ProceedButton.SetActive(false);
                        }
                        ImageHand.sprite = ApplicationSpriteManager.Instance.Load("connectionCenterTipHand");
                        Hand.sizeDelta = new Vector2(140, 164);
                        break;
                    case TooltipState.ConnectionSuccess:
                        if (ProceedButton)
                        {
                            ProceedButton.SetActive(true);
                        }

                        ImageHand.sprite = ApplicationSpriteManager.Instance.Load("connectionCenterTipThumbsUpHand");
                        Hand.sizeDelta = new Vector2(125, 148);
                        // The rotation left over from pointing is cleared, so the thumbs-up shake
                        // starts from upright.
                        Hand.localEulerAngles = Vector3.zero;
                        break;
                    case TooltipState.Deinitialized:
                        if (ProceedButton)
                        {
                            ProceedButton.SetActive(false);
                        }

                        break;
                }
            }
        }

        public void Initialize(bool showProceedButton)
        {
            if (!showProceedButton)
            {
                // Destroying the button right away makes the later `if (ProceedButton)` checks
                // false, through Unity's null comparison for destroyed objects.
                DestroyImmediate(ProceedButton);
            }
        }

        // Use this for initialization
        void Start()
        {
            ImageHub.sprite = ApplicationSpriteManager.Instance.Load("connectionCenterTipHub");
            if (ImageProceedButton)
            {
                ImageProceedButton.sprite = ApplicationSpriteManager.Instance.Load("onboardingGetStartedButton");
            }
        }

        public void OnButtonPressed()
        {
            // Hides the proceed button before the dialog is dismissed as OK.
            ChangeToolTipState(TooltipState.Deinitialized);
            Managers.DialogManager.Instance.DialogOKPressed();
        }

        void Update()
        {
            int numberOfConnectedDevices = 0;
            int numberOfConnectingDevices = 0;
            // A connected device takes priority over a connecting one. For example, one finished
            // device and two connecting ones give ConnectionSuccess. With no devices in these
            // states, the tooltip falls back to PressButtonOnPhysicalHub.
            foreach (var device in Managers.AppManager.Instance.LEGODeviceManager.Devices)
            {
                if (device.State == ZenvaRio.DeviceState.InterrogationFinished)
                {
                    numberOfConnectedDevices++;
                }
                else if (device.State == ZenvaRio.DeviceState.DisconnectedAdvertising || device.State == ZenvaRio.DeviceState.Connecting || device.State == ZenvaRio.DeviceState.Interrogating)
                {
                    numberOfConnectingDevices++;
                }
            }

            if (numberOfConnectedDevices > 0)
            {
                ChangeToolTipState(TooltipState.ConnectionSuccess);
            }
            else if (numberOfConnectingDevices > 0)
            {
                ChangeToolTipState(TooltipState.SelectHubInConnectionCenter);
            }
            else
            {
                ChangeToolTipState(TooltipState.PressButtonOnPhysicalHub);
            }

            // The pulse runs from 0 to 1 and is used directly as a Lerp factor each frame. At 0
            // the hand holds still, and near 1 it jumps to its target.
            float curvedSpeed = Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * AnimationSpeed));
            stateChangeAnimationProgress = Mathf.Clamp01(stateChangeAnimationProgress + (Time.deltaTime * AnimationSpeed));
            switch (state)
            {
                case TooltipState.SelectHubInConnectionCenter:
                    Hand.localEulerAngles = Vector3.Lerp(Hand.localEulerAngles, Vector3.forward * 90, curvedSpeed);
                    // When the pulse is 0 the x target is ConnectTargetXValue (95). When it is 1
                    // the target is ConnectInitialXValue (74). Meanwhile the hand rotates toward
                    // 90 degrees about z and rises toward y 60.
                    Hand.anchoredPosition = new Vector2(Mathf.Lerp(Hand.anchoredPosition.x, Mathf.Lerp(ConnectTargetXValue, ConnectInitialXValue, curvedSpeed), curvedSpeed), Mathf.Lerp(Hand.anchoredPosition.y, 60, curvedSpeed));

                    break;
                case TooltipState.PressButtonOnPhysicalHub:
                    Hand.localEulerAngles = Vector3.Lerp(Hand.localEulerAngles, Vector3.right * 0, curvedSpeed);

                    // The y target itself moves between 40 and 60 with the pulse, producing a
                    // tapping motion over x 54.
                    Hand.anchoredPosition = new Vector2(Mathf.Lerp(Hand.anchoredPosition.x, 54, curvedSpeed), Mathf.Lerp(Hand.anchoredPosition.y, Mathf.Lerp(40, 60, curvedSpeed), curvedSpeed));
                    break;
                case TooltipState.ConnectionSuccess:

                    // Outside the shake window the angle is not updated, so the hand keeps its
                    // last shaken rotation.
                    if (Time.time % ShakeCycleLength < ShakeCycleDuration)
                    {
                        Hand.localEulerAngles = Vector3.forward * Mathf.Sin(Time.time * ShakeFrequency) * ShakeAngleLimit;
                    }

                    Hand.anchoredPosition = new Vector2(Mathf.Lerp(Hand.anchoredPosition.x, 105, curvedSpeed), Mathf.Lerp(Hand.anchoredPosition.y, 66, curvedSpeed));
                    break;
            }
        }
    }
}
