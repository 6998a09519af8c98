/*
 * Shows the dialog screens between leaving one hub and connecting to another, as four states.
 * UpdateViewAccordingToState first hides what the old state showed, then shows what the new state
 * needs, and restarts the animation timer. Update then animates the current state each frame: the
 * connecting LEDs fill up in steps, the error LED blinks, and the hand bobs on a sine wave.
 * Pressing the depair button raises OnReadyToDepair.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages the intermediate screens shown to the user in between disconnecting from
/// one Hub and connecting to another (depairing)
/// </summary>
public class UWPConnectionFlow : MonoBehaviour
{
    /// <summary>
    /// The flow starts in the Closed state
    /// </summary>
    public enum FlowStates
    {
        Closed,         // The flow is not displayed
        Connecting,     // "Connecting" dialog displayed while searching for new hubs
        PressButton,    // "Press button on hub" dialog
        Failure,        // "Hub not found" failure dialog (click to end)
    }

    public delegate void OnReadyToDepairDelegate();

    /// <summary>
    /// Invoked by OnClick when it has subscribers.
    /// </summary>
    public OnReadyToDepairDelegate OnReadyToDepair;

    public Image BackgroundImage;
    public Image Connecting1Image;
    public Image Connecting2Image;
    public Image Connecting3Image;
    public Image Connecting3ErrorImage;
    public Image HubImage;
    public Image Hub2Image;
    public Image HandImage;
    public Button DepairButton;
    public Image DepairButtonImage;

    /// <summary>
    /// Seconds spent in the current state. It drives every animation in Update and is reset on each
    /// UpdateViewAccordingToState call.
    /// </summary>
    float animationTimer;
    /// <summary>
    /// Frequency factor for both the error blink and the hand's sine motion.
    /// </summary>
    const float animationSpeed = 10.0f;
    Vector2 initialHandImagePos;

    /// <summary>
    /// Starts as Closed, the enum's default value.
    /// </summary>
    FlowStates currentState;

    /// <summary>
    /// Singleton instance
    /// </summary>
    public static UWPConnectionFlow Instance { get; private set; }

    /// <summary>
    /// Update is called by the TopBar
    /// </summary>
    public void UpdateViewAccordingToState(FlowStates newState)
    {
        if (currentState != newState)
        {
            // The first switch hides what the old state displayed. Leaving Closed turns the
            // background on for every other state.
            switch (currentState)
            {
                case FlowStates.Closed:
                    BackgroundImage.enabled = true;
                    break;
                case FlowStates.Connecting:
                    Connecting1Image.enabled = false;
                    Connecting2Image.enabled = false;
                    Connecting3Image.enabled = false;
                    Hub2Image.enabled = false;
                    break;
                case FlowStates.Failure:
                    Connecting1Image.enabled = false;
                    Connecting2Image.enabled = false;
                    Connecting3ErrorImage.enabled = false;
                    Hub2Image.enabled = false;
                    DepairButton.gameObject.SetActive(false);
                    break;
                case FlowStates.PressButton:
                    HubImage.enabled = false;
                    HandImage.enabled = false;
                    break;
            }

            // The second switch shows what the new state needs on top of the background.
            switch (newState)
            {
                case FlowStates.Closed:
                    BackgroundImage.enabled = false;
                    break;
                case FlowStates.Connecting:
                    Hub2Image.enabled = true;
                    break;
                case FlowStates.Failure:
                    Hub2Image.enabled = true;
                    DepairButton.gameObject.SetActive(true);

                    break;
                case FlowStates.PressButton:
                    HubImage.enabled = true;
                    HandImage.enabled = true;
                    break;
            }
        }
        currentState = newState;
        // The timer is reset even when the state does not change, so a repeated call restarts the
        // current animation.
        animationTimer = 0.0f;
    }

    [ContextMenu("SetState")]
    public void SetState()
    {
        // Cycles Closed → Connecting → Failure → PressButton → Closed, for stepping through the
        // screens from the inspector context menu.
        switch (currentState)
        {
            case FlowStates.Closed:
                UpdateViewAccordingToState(FlowStates.Connecting);
                break;
            case FlowStates.Connecting:
                UpdateViewAccordingToState(FlowStates.Failure);
                break;
            case FlowStates.Failure:
                UpdateViewAccordingToState(FlowStates.PressButton);
                break;
            case FlowStates.PressButton:
                UpdateViewAccordingToState(FlowStates.Closed);
                break;
        }
    }

    /// <summary>
    /// Wire up to the DepairButton
    /// </summary>
    public void OnClick()
    {
        Debug.Log("Connection Flow: Ready to Depair");
        if (OnReadyToDepair != null)
        {
            OnReadyToDepair();
        }
    }

    void Awake()
    {
        // Each Awake overwrites the singleton with the newest instance.
        Instance = this;
    }

    void Start()
    {
        Connecting1Image.sprite = ApplicationSpriteManager.Instance.Load("ConnectDialogConnectionLevel1");
        Connecting2Image.sprite = ApplicationSpriteManager.Instance.Load("ConnectDialogConnectionLevel2");
        Connecting3Image.sprite = ApplicationSpriteManager.Instance.Load("ConnectDialogConnectionLevel3");
        Connecting3ErrorImage.sprite = ApplicationSpriteManager.Instance.Load("ConnectDialogConnectionLevel3Error");
        HubImage.sprite = ApplicationSpriteManager.Instance.Load("ConnectDialogHubIcon1");
        Hub2Image.sprite = ApplicationSpriteManager.Instance.Load("ConnectDialogHubIcon2");
        HandImage.sprite = ApplicationSpriteManager.Instance.Load("ConnectDialogBroadcastHand");
        DepairButtonImage.sprite = ApplicationSpriteManager.Instance.Load("ConnectDialogDepairButton");
        // The resting position is stored so the hand's sine offset is applied to it each frame
        // instead of adding up.
        initialHandImagePos = HandImage.GetComponent<RectTransform>().anchoredPosition;
    }

    /// <summary>
    /// Controls the sinewave motion of the Hub button and the blinking Hub LEDS
    /// </summary>
    void Update()
    {
        // While Closed, the timer does not advance and no image is animated.
        if (currentState != FlowStates.Closed)
        {
            animationTimer += Time.deltaTime;

            Color ledOffColor = new Color(0.7f, 0.7f, 0.7f);
            Color ledOnColor = new Color(0.32941177f, 0.7372549f, 0.9098039f);

            switch (currentState)
            {
                case FlowStates.Connecting:
                    {
                        // Blink the 3 monitor LEDs
                        float timer = (animationTimer / 2.0f) % 1.0f;
                        bool vis1 = timer > 0.2f;
                        bool vis2 = timer > 0.5f;
                        bool vis3 = timer > 0.7f;

                        Connecting1Image.enabled = vis1;
                        Connecting1Image.color = vis2 ? ledOnColor : ledOffColor;
                        Connecting2Image.enabled = vis2;
                        Connecting2Image.color = vis3 ? ledOnColor : ledOffColor;
                        Connecting3Image.enabled = vis3;
                        Connecting3Image.color = ledOffColor;
                    }
                    break;
                case FlowStates.Failure:
                    {
                        // Blink the last monitor led on the error screen
                        float timer = (animationTimer / 3.0f) % 1.0f;
                        // With a factor of 10, the LED toggles each time the timer advances 0.1,
                        // that is, every 0.3 s. For example, at 0.75 s, 0.25 × 10 = 2.5, and 2.5 %
                        // 2 = 0.5, which is less than 1, so the LED is on.
                        Connecting3ErrorImage.enabled = (timer * animationSpeed % 2.0f) < 1.0f;
                    }
                    break;
                case FlowStates.PressButton:
                    {
                        // Sine-wave the hand up-down
                        float handY = 3 * Mathf.Sin(animationTimer * animationSpeed);
                        HandImage.GetComponent<RectTransform>().anchoredPosition = initialHandImagePos - new Vector2(0.0f, handY);
                    }
                    break;
            }
        }
    }
}
