/*
 * Pulses a highlight on the stop button while something runs, and raises the stop-execution
 * notification when pressed. Awake disables the component. Initialize must run after the app and
 * sprite managers exist: it loads both sprites and subscribes to mode changes, which enable
 * LateUpdate only in Programming mode.
 */
using System;
using Managers;
using Messaging;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class StopExecutionButton : MonoBehaviour
    {
        public Image ImageNormalStopButton;
        public Image ImageHighlightStopButton;
        public Button ButtonStop;

        private float timer;
        public AnimationCurve ExecutionCurve;

        public static StopExecutionButton Instance { get; private set; }

        // EVENT CALLBACKS

        public void StopExecution()
        {
            NotificationCenter.Instance.OnExecutionWasStopped(EventArgs.Empty);
        }

        // PUBLIC

        private void Awake()
        {
            Instance = this;
            enabled = false;
        }

        public void Initialize()
        {
            AppManager.Instance.OnApplicationModeChanged += SetStateBasedOnMode;
            ImageNormalStopButton.sprite                 = ApplicationSpriteManager.Instance.Load("stopbutton_normal");
            ImageHighlightStopButton.sprite              = ApplicationSpriteManager.Instance.Load("stopbutton_highlight");
        }

        // PRIVATE METHODS

        private void SetStateBasedOnMode(ApplicationMode newMode)
        {
            enabled = newMode.Equals(ApplicationMode.Programming);
        }

        public void LateUpdate()
        {
            timer += Time.deltaTime;
            // Active when any instruction is executing, or when a connected hub has a motor
            // running and at least one device exists; && binds tighter than ||.
            if (AppManager.Instance.ExecutionEngine.numberOfCurrentlyExecutingInstructions > 0 ||
                (SensorPanelsController.Instance.ConnectedHubsHaveMotorRunning()) && (AppManager.Instance.LEGODeviceManager.Devices.Length > 0))
                
            {
                if (!ImageHighlightStopButton.enabled)
                {
                    ImageHighlightStopButton.enabled = true;
                }
                // Alpha follows ExecutionCurve over each second: at timer 3.25 the curve is read
                // at 0.25.
                var alphaValue = ExecutionCurve.Evaluate(timer % 1);
                ImageHighlightStopButton.color = new Color32(255, 255, 255, (byte) (alphaValue * 255));
            }
            else
            {
                ImageHighlightStopButton.enabled = false;
                ImageHighlightStopButton.color = new Color32(255, 255, 255, 0);
            }
        }
    }
}
