// The hub's part of the scene: the connection center's button under the top bar, the dialog
// backdrop that closes it when tapped, the connection center (HubDialogContainer: header with
// refresh and close, the hub list of DetectedDevice rows with its spacers, the Windows pairing
// flow), its tooltip, and the live panel a connected hub gets beside the palette.
using Managers;
using UI;
using UI.Dialogs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
	public static partial class Scene
	{
		/// <summary>
		/// Runs while the canvas is built. It needs a DialogManager and a SensorPanelsController
		/// already under the canvas, and finds them even when they are inactive. It gives the
		/// DialogManager its backdrop and the connection center's prefabs, adds the button that
		/// opens the connection center, and hands the sensor panels the prefab for a connected hub.
		/// </summary>
		static partial void BuildHubArea(GameObject canvas)
		{
			// Passing true makes inactive children count. With no DialogManager this returns null,
			// and the next line then throws.
			var dialogs = canvas.GetComponentInChildren<DialogManager>(true);
			// The backdrop carries its own EventTrigger and DialogCanvasCloser, and the trigger
			// added below routes pointer-up on it to the closer.
			var backdrop = Child(dialogs.gameObject, "BackgroundImage", typeof(Image), typeof(EventTrigger), typeof(DialogCanvasCloser));
			// Anchored corner to corner with a zero size, the backdrop fills the DialogManager, so
			// a release anywhere on it reaches the closer.
			Place(backdrop, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);
			dialogs.BackgroundImage = backdrop.GetComponent<Image>();
			AddTrigger(backdrop.GetComponent<EventTrigger>(), EventTriggerType.PointerUp, backdrop.GetComponent<DialogCanvasCloser>().OnPointerUp);
			Place(dialogs.gameObject, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);
			dialogs.ConnectionCenterPrefab = ConnectionCenter();
			dialogs.ConnectionCenterTipPrefab = ConnectionCenterTip();

			// The button sits at the right edge under the top bar; the dialog slides in to its left.
			var button = Add<ConnectionCenterButton>(canvas, "ConnectionCenterButton");
			// Anchored and pivoted at the top-right corner, the button is 120 units square.
			Place(button.gameObject, Vector2.one, Vector2.one, Vector2.one, new Vector2(120f, 120f));
			// The RectTransform is cached before Position reads it below for both markers.
			button.RectTransform = (RectTransform)button.transform;
			// This offset is measured from the anchors Place has just set, so it must come after
			// Place. With the top-right pivot it drops the button 86 units below the corner.
			button.RectTransform.anchoredPosition = new Vector2(0f, -86f);
			button.OpenConnectionCenterButton = Child(button.gameObject, "OpenConnectionCenterButton", typeof(Button)).GetComponent<Button>();
			Place(button.OpenConnectionCenterButton.gameObject, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);
			button.OpenConnectionCenterButton.onClick.AddListener(button.DisplayConnectionDialog);
			// The status icon sits on the button and hides with it outside a project.
			button.ConnectedStateStatusIcon = Child(button.OpenConnectionCenterButton.gameObject, "ConnectedStateStatusIcon", typeof(Image)).GetComponent<Image>();
			// Both markers copy the button's anchors and offset as they stand now; later changes
			// to the button do not reach them.
			button.PositionOnProgrammingCanvas = Position(canvas, "PositionOnProgrammingCanvas", button.RectTransform);
			button.PositionOnWebView = Position(canvas, "PositionOnWebView", button.RectTransform);

			// The hub panel is a standalone prefab, not a child of the canvas, and one copy is
			// used per connected hub.
			var hubPanel = Prefab("ConnectedHubPanel", typeof(Image), typeof(LayoutElement), typeof(ConnectedHubPanel)).GetComponent<ConnectedHubPanel>();
			// Anchored along the left edge from bottom to top, with its pivot at the middle left,
			// it is 240 wide and as tall as its parent.
			Place(hubPanel.gameObject, Vector2.zero, Vector2.up, new Vector2(0f, 0.5f), new Vector2(240f, 0f));
			// PlaceIn reads each part's transform, so these fields must already be set on the new
			// prefab. Port one's parts form a column at a quarter of the width, with the hub index
			// at 0.9, the picture at 0.6 and the value at 0.25; port two's form the same column at
			// three quarters.
			PlaceIn(hubPanel.PortOneImageView, 0.25f, 0.6f);
			PlaceIn(hubPanel.PortOneValueLabel, 0.25f, 0.25f);
			PlaceIn(hubPanel.PortOneHubIndexImage, 0.25f, 0.9f);
			PlaceIn(hubPanel.PortTwoImageView, 0.75f, 0.6f);
			PlaceIn(hubPanel.PortTwoValueLabel, 0.75f, 0.25f);
			PlaceIn(hubPanel.PortTwoHubIndexImage, 0.75f, 0.9f);
			canvas.GetComponentInChildren<SensorPanelsController>(true).ConnectedHubPanelPrefab = hubPanel.gameObject;
		}

		static void AddTrigger(EventTrigger trigger, EventTriggerType type, UnityEngine.Events.UnityAction<BaseEventData> call)
		{
			// Each call adds a new entry, even when the event type already has one, and every
			// matching entry runs.
			var entry = new EventTrigger.Entry { eventID = type };
			entry.callback.AddListener(call);
			trigger.triggers.Add(entry);
		}

		/// <summary>An inactive marker holding a place for the button, as the editor saved it.</summary>
		static RectTransform Position(GameObject canvas, string name, RectTransform like)
		{
			// The marker is a child of the canvas and is kept inactive, so it is never drawn and
			// never takes input. Only the anchors and the anchored position are copied, not the
			// size or the pivot.
			var rect = (RectTransform)Child(canvas, name).transform;
			rect.gameObject.SetActive(false);
			rect.anchorMin = like.anchorMin;
			rect.anchorMax = like.anchorMax;
			rect.anchoredPosition = like.anchoredPosition;
			return rect;
		}

		/// <summary>Puts a part at a point of its parent (fractions of its width and height).</summary>
		static void PlaceIn(Component part, float x, float y)
		{
			var rect = (RectTransform)part.transform;
			// Setting anchor min and max to one point fixes the part there whatever the parent's
			// size. For example, (0.25, 0.6) on a 240-wide panel puts the anchor 60 units from the
			// left edge.
			rect.anchorMin = rect.anchorMax = new Vector2(x, y);
			// Every part placed this way starts at 80x60, and callers may resize it afterwards.
			rect.sizeDelta = new Vector2(80f, 60f);
		}

		static GameObject ConnectionCenter()
		{
			GameObject center = FrameLoop.NewPrefab("ConnectionCenter", typeof(RectTransform));
			AddComponents(center, new[] { typeof(Image), typeof(DialogPanel), typeof(HubDialogContainer) });
			// Anchored to the right edge and pivoted at its middle right, the dialog is 600 wide
			// and full height, lying against the right edge.
			Place(center, Vector2.right, Vector2.one, new Vector2(1f, 0.5f), new Vector2(600f, 0f));
			var container = center.GetComponent<HubDialogContainer>();
			GameObject header = Child(center, "Header");
			Place(header, Vector2.up, Vector2.one, new Vector2(0.5f, 1f), new Vector2(0f, 100f));
			container.RefreshButton = Child(header, "RefreshButton", typeof(Button)).GetComponent<Button>();
			PlaceIn(container.RefreshButton, 0.15f, 0.5f);
			container.RefreshButtonHighlight = Child(container.RefreshButton.gameObject, "RefreshButtonHighlight", typeof(Image)).GetComponent<Image>();
			container.CloseButton = Child(header, "CloseButton", typeof(Button)).GetComponent<Button>();
			PlaceIn(container.CloseButton, 0.9f, 0.5f);
			container.CloseButtonIcon = Child(container.CloseButton.gameObject, "CloseButtonIcon", typeof(Image)).GetComponent<Image>();
			// A curve from (0,0) to (1,1) with a tangent of 1 at both ends is a straight line, so
			// the dialog's motion runs at constant speed.
			container.curve = new AnimationCurve(new Keyframe { time = 0f, value = 0f, outTangent = 1f }, new Keyframe { time = 1f, value = 1f, inTangent = 1f });
			// The Bluetooth panel is created and then hidden, so the dialog opens without it.
			container.BluetoothDisablePanel = Child(center, "BluetoothDisablePanel").transform;
			container.BluetoothDisablePanel.gameObject.SetActive(false);
			var panel = center.GetComponent<DialogPanel>();
			// The root's Image serves as the DialogPanel's background, and the panel and the
			// container share one close button.
			panel.BackgroundImage = center.GetComponent<Image>();
			panel.CloseButton = container.CloseButton;
			container.HubDialogPanelPrefab = HubList();
			container.UWPConnectionFlowPrefab = PairingFlow();
			return FillPrefab(center, 1);
		}

		/// <summary>The hub list under the header: a scrolled column of rows, grouped by the spacers.</summary>
		static GameObject HubList()
		{
			GameObject list = FrameLoop.NewPrefab("HubDialogPanel", typeof(RectTransform));
			AddComponents(list, new[] { typeof(HubDialogPanel) });
			// The list stretches over the dialog but is 100 units shorter. With its pivot at the
			// top it is then moved down by 100, so it fills exactly the area under the 100-unit
			// header.
			Place(list, Vector2.zero, Vector2.one, new Vector2(0.5f, 1f), new Vector2(0f, -100f));
			((RectTransform)list.transform).anchoredPosition = new Vector2(0f, -100f);
			var panel = list.GetComponent<HubDialogPanel>();
			panel.ScrollRect = Child(list, "ScrollRect", typeof(CustomScrollRect)).GetComponent<CustomScrollRect>();
			Place(panel.ScrollRect.gameObject, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);
			panel.ScrollRect.horizontal = false;
			GameObject content = Child(panel.ScrollRect.gameObject, "Content", typeof(VerticalLayoutGroup));
			Place(content, Vector2.zero, Vector2.one, new Vector2(0.5f, 1f), Vector2.zero);
			// The three spacers are the content's first children, in the order connecting,
			// detected, missing, and they stack 2 units apart.
			content.GetComponent<VerticalLayoutGroup>().spacing = 2f;
			// The scroll view moves this object, so it must be the content child itself.
			panel.ScrollRect.content = (RectTransform)content.transform;
			panel.ConnectingSpacer = Spacer(content, "ConnectingSpacer");
			panel.DetectedSpacer = Spacer(content, "DetectedSpacer");
			panel.MissingSpacer = Spacer(content, "MissingSpacer");
			// The row is kept on the panel as a separate prefab and is not placed in the content
			// here.
			panel.DetectedDevicePrefab = HubRow();
			return FillPrefab(list, 2);
		}

		static GameObject Spacer(GameObject content, string name)
		{
			GameObject spacer = Child(content, name, typeof(Image), typeof(LayoutElement));
			// At 560 wide a spacer fits inside the 600-wide dialog. Spacers are 20 high, and rows
			// are 100.
			spacer.GetComponent<LayoutElement>().preferredWidth = 560f;
			spacer.GetComponent<LayoutElement>().preferredHeight = 20f;
			// Hidden until something activates it.
			spacer.SetActive(false);
			return spacer;
		}

		/// <summary>A hub's row: tapped to connect (and by its remove button to disconnect), its name
		/// edited in place after a long press or the edit button.</summary>
		static GameObject HubRow()
		{
			GameObject row = FrameLoop.NewPrefab("DetectedDevice", typeof(RectTransform));
			AddComponents(row, new[] { typeof(LayoutElement), typeof(EventTrigger), typeof(DetectedDevice) });
			row.GetComponent<LayoutElement>().preferredWidth = 560f;
			row.GetComponent<LayoutElement>().preferredHeight = 100f;
			var device = row.GetComponent<DetectedDevice>();
			device.Background = Child(row, "Background", typeof(Image)).GetComponent<Image>();
			device.BackgroundRectTransform = (RectTransform)device.Background.transform;
			Place(device.Background.gameObject, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);
			device.HubIconImage = Child(row, "HubIconImage", typeof(Image)).GetComponent<Image>();
			PlaceIn(device.HubIconImage, 0.1f, 0.5f);
			device.BatteryLevelImage = Child(row, "BatteryLevelImage", typeof(Image)).GetComponent<Image>();
			PlaceIn(device.BatteryLevelImage, 0.25f, 0.5f);
			device.DeviceName = Child(row, "DeviceName", typeof(Text)).GetComponent<Text>();
			device.HiddenDeviceName = Child(row, "HiddenDeviceName", typeof(Text)).GetComponent<Text>();
			device.InputTextCanvasGroup = Child(row, "InputText", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			device.InputFieldBackground = Child(device.InputTextCanvasGroup.gameObject, "InputFieldBackground", typeof(Image)).GetComponent<Image>();
			// Renaming starts off: the field's background is hidden, and the field cannot be
			// selected or typed into.
			device.InputFieldBackground.enabled = false;
			device.DeviceNameInput = Child(device.InputTextCanvasGroup.gameObject, "DeviceNameInput", typeof(InputField)).GetComponent<InputField>();
			device.DeviceNameInput.interactable = false;
			// The visible name, the hidden name and the input group share the row's centre at
			// 240x60, drawn on top of one another. The field and its background are children of
			// the input group, so they centre inside it.
			foreach (Component part in new Component[] { device.DeviceName, device.HiddenDeviceName, device.InputTextCanvasGroup, device.InputFieldBackground, device.DeviceNameInput })
			{
				PlaceIn(part, 0.5f, 0.5f);
				((RectTransform)part.transform).sizeDelta = new Vector2(240f, 60f);
			}
			// The edit and accept buttons share one spot at 0.78 of the width, and all three
			// buttons start hidden.
			device.EditNameButton = Child(row, "EditNameButton", typeof(Button)).GetComponent<Button>();
			device.AcceptRenameButton = Child(row, "AcceptRenameButton", typeof(Button)).GetComponent<Button>();
			device.DisconnectDeviceButton = Child(row, "DisconnectDeviceButton", typeof(Button)).GetComponent<Button>();
			device.EditNameButtonImage = device.EditNameButton.image;
			device.AcceptRenameButtonImage = device.AcceptRenameButton.image;
			device.DisconnectDeviceButtonImage = device.DisconnectDeviceButton.image;
			PlaceIn(device.EditNameButton, 0.78f, 0.5f);
			PlaceIn(device.AcceptRenameButton, 0.78f, 0.5f);
			PlaceIn(device.DisconnectDeviceButton, 0.92f, 0.5f);
			device.AcceptRenameButton.gameObject.SetActive(false);
			device.EditNameButton.gameObject.SetActive(false);
			device.DisconnectDeviceButton.gameObject.SetActive(false);

			// The edit button starts the same rename as a long press, because it calls
			// OnLongPress.
			device.EditNameButton.onClick.AddListener(device.OnLongPress);
			device.AcceptRenameButton.onClick.AddListener(device.EndRename);
			device.DisconnectDeviceButton.onClick.AddListener(device.ConnectDisconnectButtonPressed);
			device.DeviceNameInput.onEndEdit.AddListener(device.EndEdit);
			device.DeviceNameInput.onValueChanged.AddListener(device.OnChangeValue);
			// Pointer down and up on the row reach DetectedDevice through its EventTrigger, which
			// is how both a tap and a long press arrive.
			AddTrigger(row.GetComponent<EventTrigger>(), EventTriggerType.PointerDown, device.PointerDown);
			AddTrigger(row.GetComponent<EventTrigger>(), EventTriggerType.PointerUp, device.PointerUp);
			return FillPrefab(row, 3);
		}

		/// <summary>The Windows pairing flow's pictures over the list, all hidden while it is closed.</summary>
		static GameObject PairingFlow()
		{
			GameObject flow = FrameLoop.NewPrefab("UWPConnectionFlow", typeof(RectTransform));
			AddComponents(flow, new[] { typeof(UWPConnectionFlow) });
			Place(flow, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);
			var pairing = flow.GetComponent<UWPConnectionFlow>();
			pairing.BackgroundImage = Child(flow, "BackgroundImage", typeof(Image)).GetComponent<Image>();
			Place(pairing.BackgroundImage.gameObject, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);
			string[] names = { "Connecting1Image", "Connecting2Image", "Connecting3Image", "Connecting3ErrorImage", "HubImage", "Hub2Image", "HandImage" };
			Image[] images = new Image[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				images[i] = Child(flow, names[i], typeof(Image)).GetComponent<Image>();
				// The seven pictures run left to right from 0.2 to 0.8 of the width, a tenth
				// apart: Connecting1Image at 0.2 and HandImage at 0.8.
				PlaceIn(images[i], 0.2f + 0.1f * i, 0.6f);
			}
			// These indexes follow the order of the names array; reordering one without the other
			// swaps the pictures.
			pairing.Connecting1Image = images[0];
			pairing.Connecting2Image = images[1];
			pairing.Connecting3Image = images[2];
			pairing.Connecting3ErrorImage = images[3];
			pairing.HubImage = images[4];
			pairing.Hub2Image = images[5];
			pairing.HandImage = images[6];
			pairing.DepairButton = Child(flow, "DepairButton", typeof(Button)).GetComponent<Button>();
			PlaceIn(pairing.DepairButton, 0.5f, 0.3f);
			pairing.DepairButtonImage = pairing.DepairButton.image;
			// The depair button calls pairing.OnClick and starts hidden.
			pairing.DepairButton.onClick.AddListener(pairing.OnClick);
			pairing.DepairButton.gameObject.SetActive(false);
			// The images are disabled, not deactivated, so their objects stay active and only the
			// drawing stops.
			foreach (Image image in images)
			{
				image.enabled = false;
			}
			pairing.BackgroundImage.enabled = false;
			return FillPrefab(flow, 2);
		}

		/// <summary>The tooltip beside the connection center: a hub, a hand and, where the web view
		/// is reopened on close, a button that proceeds to it.</summary>
		static GameObject ConnectionCenterTip()
		{
			GameObject tip = FrameLoop.NewPrefab("ConnectionCenterTip", typeof(RectTransform));
			AddComponents(tip, new[] { typeof(ConnectionCenterTooltipAnimator) });
			// Anchored at the top centre, the tip is 300 units square.
			Place(tip, new Vector2(0.5f, 1f), new Vector2(0.5f, 1f), new Vector2(0.5f, 0.5f), new Vector2(300f, 300f));
			var animator = tip.GetComponent<ConnectionCenterTooltipAnimator>();
			animator.ImageHub = Child(tip, "ImageHub", typeof(Image)).GetComponent<Image>();
			animator.ImageHand = Child(tip, "Hand", typeof(Image)).GetComponent<Image>();
			animator.Hand = (RectTransform)animator.ImageHand.transform;
			// ProceedButton holds the GameObject, and its Image and Button are read from it below.
			animator.ProceedButton = Child(tip, "ProceedButton", typeof(Button));
			PlaceIn(animator.ProceedButton.transform, 0.5f, 0.1f);
			animator.ImageProceedButton = animator.ProceedButton.GetComponent<Image>();
			animator.ProceedButton.GetComponent<Button>().onClick.AddListener(animator.OnButtonPressed);
			return FillPrefab(tip, 1);
		}
	}
}
