using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using EnhancedUI.EnhancedScroller;
using Managers;
using ZenvaRio;

namespace UI.Dialogs
{
	/// <summary>
	/// Builds the hub connection dialog in Awake by instantiating the panel under the header and,
	/// when the native UWP SDK is in use, a connection-flow panel. The refresh button triggers a
	/// device refresh and a one-second spin driven by Update, and is disabled until the spin ends.
	/// </summary>
	public class HubDialogContainer : MonoBehaviour
	{
		public GameObject HubDialogPanelPrefab;
		public GameObject UWPConnectionFlowPrefab;
		public Transform BluetoothDisablePanel;
		public Button RefreshButton;
		public Image RefreshButtonHighlight;
		public Button CloseButton;
		public Image CloseButtonIcon;
		public AnimationCurve curve;

		private HubDialogPanel hubDialogPanel;
		private bool rotateButton;
		private float rotationProgress;

		void Update()
		{
			if (rotateButton)
			{
				// Progress grows by real frame time and is clamped, so the spin lasts one second
				// whatever the frame rate.
				rotationProgress = Mathf.Clamp01(rotationProgress + Time.deltaTime);

				var animationValue = Mathf.Lerp(0f, -360f, curve.Evaluate(rotationProgress));

				// The vector is negated, so with animationValue going from 0 to -360 the z angle
				// runs from 0 to 360.
				RefreshButton.transform.eulerAngles = -Vector3.forward * animationValue;

				// Clamp01 returns exactly 1 at the end, so this equality check does fire.
				if (rotationProgress == 1f)
				{
					RefreshButtonHighlight.color = Consts.WhiteColor;
					RefreshButtonHighlight.CrossFadeAlpha(0f, 0.3f, false);
					RefreshButton.enabled = true;
					rotateButton = false;
				}
			}
		}

		// Use this for initialization
		void Awake()
		{
			GameObject hubDialogGO = Object.Instantiate(HubDialogPanelPrefab);
			hubDialogGO.transform.SetParent(transform, false);
			// Index 1 assumes the header is the first child.
			hubDialogGO.transform.SetSiblingIndex(1); // Place the panel below the header
			hubDialogPanel = hubDialogGO.GetComponent<HubDialogPanel>();

			if (LEGOPlatformUtils.Windows.UWP_IsUsingNativeSDK)
			{
				GameObject connectionFlowGO = Object.Instantiate(UWPConnectionFlowPrefab);
				connectionFlowGO.transform.SetParent(transform, false);
			}

			RefreshButtonHighlight.color = Consts.ColorConnectionTransparentWhite;
			RefreshButtonHighlight.sprite = ApplicationSpriteManager.Instance.Load("btn_reload_normal");

			RefreshButton.image.sprite = ApplicationSpriteManager.Instance.Load("btn_reload_inactive");
			RefreshButton.onClick.AddListener(() =>
			{
				RotateButton();
				hubDialogPanel.RefreshListedDevices();
			});

			CloseButtonIcon.sprite = ApplicationSpriteManager.Instance.Load("ConnectHubDialogCloseButtonNormal");

			CloseButton.onClick.AddListener(() =>
			{
				DialogManager.Instance.DialogOKPressed();
			});
		}

        void RotateButton()
		{
			RefreshButtonHighlight.color = Consts.WhiteColor;
			RefreshButtonHighlight.CrossFadeAlpha(1f, 0.3f, false);
			// Disabling the button stops a second click from restarting the spin and refresh until
			// Update re-enables it.
			RefreshButton.enabled = false;
			rotateButton = true;
			rotationProgress = 0f;
		}

		void OnEnable()
		{
		}
	}
}
