/*
 * Runs a fixed queue of startup screens one at a time. Awake disables the component and enqueues
 * the screens, and Initialize loads the logo sprite and enables it, so Update only starts after
 * Initialize. Each frame Update drives the current screen through show, per-frame update and hide,
 * building the shared content area, buttons and spinner from prefabs on show and destroying them
 * on hide. With no current screen it dequeues until one allows showing, and destroys its own game
 * object once the queue is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Managers;
using UnityEngine.EventSystems;

public class StartupManager : MonoBehaviour {

	public static StartupManager Instance{ get; private set; }

	public Image ImageStartupLogo;

	[NonSerialized]public Image ImageSpinner;

	public List<Image> BackgroundImages = new List<Image>();

	[NonSerialized] public Button SubmitButton;

	[NonSerialized] public GameObject TitleTextArea;

	[NonSerialized] public TextLocalizer TitleTextAreaLocalizer;

	[NonSerialized] public TextLocalizer MessageTextAreaLocalizer;

	[NonSerialized] public TextLocalizer PrimaryButtonLocalizer;

	[NonSerialized] public TextLocalizer AlternateButtonLocalizer;

	[NonSerialized] public RectTransform InfoPanel;

	[NonSerialized] public RectTransform InnerPanel;

	[NonSerialized] public RectTransform PrimaryButtonRectTransform;

	[NonSerialized] public RectTransform AlternateButtonRectTransform;

	[NonSerialized] public RectTransform ImageSpinnerRect;

	public GameObject PrefabContentArea;

	public GameObject PrefabButton;

	public GameObject PrefabSpinner;

	[NonSerialized] public GameObject ContentArea;

	[NonSerialized] public GameObject AlternateButton;

	[NonSerialized] public GameObject Button;

	[NonSerialized] public GameObject Spinner;


	/// <summary>
	/// Set on the first dequeued screen that does not require the background immediately, so
	/// AppManager's ObligatoryStartupComplete is called at most once.
	/// </summary>
	private bool obligatoryStartupComplete = false;
	public Queue<StartupScreen> ScreenQueue = new Queue<StartupScreen> ();

	private void Awake () {
		enabled = false;
		Instance = this;
		// Screens appear in enqueue order; each dequeued screen is checked with ShowAllowed and
		// skipped if it declines.
		ScreenQueue.Enqueue (new ScreenEULA());
		ScreenQueue.Enqueue (new ScreenOnboarding ());
		ScreenQueue.Enqueue (new ScreenWindows10Outdated ());
		ScreenQueue.Enqueue (new ScreenWindowsDesktopUnsupported ());
		ScreenQueue.Enqueue (new ScreenConfigurationEndpoint ());
	}

	/// <summary>
	/// Goes false as soon as the last screen is dequeued, even while that screen is still showing.
	/// </summary>
	public bool ShowningScreens { get { return ScreenQueue.Count > 0; } }

	public void Initialize () {
		// The following code might fail if the sprite is requested before the physical assets are stored
		// So the sprite is only available when the required assets are downloaded
		ImageStartupLogo.sprite = ApplicationSpriteManager.Instance.Load (UI.Consts.ImageName.StartupLogo);

		enabled = true;
	}



	public StartupScreen CurrentScreen {
		get {
			return currentScreen;
		}
		private set {
			Debug.Log("Setting Screen to " + (value != null ? value.GetType().ToString() : "Nothing"));
			currentScreen = value;
		}
	}

	private StartupScreen currentScreen;


	/// <summary>
	/// Each view is destroyed only if present, so a call before any screen has shown does nothing.
	/// </summary>
	void RemoveViews() {
		if (ContentArea) {
			Destroy (ContentArea);
		}
		if (Button) {
			Destroy (Button);
		}
		if (AlternateButton) {
			Destroy (AlternateButton);
		}
		if (Spinner) {
			Destroy (Spinner);
		}
	}

	void EnableBackground(bool enable) {
		foreach (var image in BackgroundImages) {
			image.enabled = enable;
		}
	}

	/// <summary>
	/// Both buttons come from PrefabButton; the primary one reports through onClick, the alternate
	/// one through a PointerClick entry on its EventTrigger that passes the event data. The content
	/// prefab must contain the "Message", "Title", "Title/Title Text" and "Message/Text" children,
	/// or Find returns null and the following call throws.
	/// </summary>
	void ResetInstancedPrefabs() {
		EnableBackground (true);
		ContentArea = Instantiate (PrefabContentArea, transform, false);
		InfoPanel = ContentArea.GetComponent<RectTransform> ();
		InnerPanel = ContentArea.transform.Find ("Message").GetComponent<RectTransform> ();
		TitleTextArea = ContentArea.transform.Find ("Title").gameObject;
		TitleTextAreaLocalizer = ContentArea.transform.Find ("Title/Title Text").GetComponent<TextLocalizer>();
		MessageTextAreaLocalizer = ContentArea.transform.Find ("Message/Text").GetComponent<TextLocalizer> ();
		Button = Instantiate (PrefabButton, transform, false);
		Button.GetComponent<Button> ().onClick.AddListener (delegate { OnPrimaryButton(); });
		PrimaryButtonLocalizer = Button.GetComponent<TextLocalizer> ();
		PrimaryButtonRectTransform = Button.GetComponent<RectTransform> ();
		AlternateButton = Instantiate (PrefabButton, transform, false);
		AlternateButtonLocalizer = AlternateButton.GetComponent<TextLocalizer> ();
		AlternateButtonRectTransform = AlternateButton.GetComponent<RectTransform> ();

		EventTrigger.TriggerEvent eventTriggerEvent = new EventTrigger.TriggerEvent ();
		eventTriggerEvent.AddListener((eventData) => OnAlternateButton(eventData));

		EventTrigger.Entry entry = new EventTrigger.Entry { callback = eventTriggerEvent, eventID = EventTriggerType.PointerClick};

		var alternateEventTrigger = AlternateButton.GetComponent<EventTrigger> ();

		alternateEventTrigger.triggers.Add (entry);

		Spinner = Instantiate (PrefabSpinner, transform, false);
		ImageSpinnerRect = Spinner.GetComponent<RectTransform> ();
		ImageSpinner = Spinner.GetComponent<Image> ();
	}

	void Update () {
		if (CurrentScreen != null) {
			// Hide is checked before show, so a screen that is ready for both is hidden.
			if (CurrentScreen.HideReady ()) {
				RemoveViews ();
				EnableBackground (false);
				CurrentScreen.OnHide ();
				CurrentScreen = null;
			} else if (CurrentScreen.ShowReady ()) {
				// Showed makes OnShow and view creation happen once; later frames only call
				// WhileShowUpdate.
				if (!CurrentScreen.Showed) {
					ResetInstancedPrefabs ();
					EnableBackground (true);
					CurrentScreen.OnShow ();
					CurrentScreen.Showed = true;
				} else if (CurrentScreen.Showed) {
					CurrentScreen.WhileShowUpdate ();
				} else {
					Debug.LogError ("Unhandled Current Screen State");
				}
			}
		}
		// Not an else, so a screen hidden this frame lets the next one be picked in the same
		// frame.
		if (CurrentScreen == null) {
			if (ScreenQueue.Count > 0) {
				while (ScreenQueue.Count > 0) {
					var nextScreen = ScreenQueue.Dequeue ();
					// This runs on dequeue, before ShowAllowed, so a screen that is then skipped
					// can still signal obligatory startup completion.
					if (!nextScreen.RequireBackgroundImmediatly() && !obligatoryStartupComplete) {
						obligatoryStartupComplete = true;
						AppManager.Instance.ObligatoryStartupComplete ();
					}

					if (nextScreen.ShowAllowed ()) {
						CurrentScreen = nextScreen;
						// The background appears now only if the screen needs it at once or is
						// already ready to show.
						EnableBackground(CurrentScreen.RequireBackgroundImmediatly() || CurrentScreen.ShowReady());
						break;
					} else {
						Debug.Log("Screen " + nextScreen.GetType() + " should not be shown, processing next");
					}
				}
			} else {
				// An empty queue with no current screen ends startup by destroying this whole
				// object.
				Destroy (gameObject);
			}
		}
	}

	/// <summary>
	/// Clicks arriving when no screen is current are ignored.
	/// </summary>
	public void OnPrimaryButton () {
		if (CurrentScreen != null)
			CurrentScreen.OnPrimaryButton();
	}

	public void OnAlternateButton (BaseEventData eventData) {
		if (CurrentScreen != null) 
			CurrentScreen.OnAlternateButton(eventData);
	}
}
