/*
 * Shows a spinner and a status-warning icon for an activity object obtained from
 * FactoryBackgroundActivity. Awake publishes the panel as the static Instance and asks the factory
 * for an activity; when it gets none, it destroys the panel's GameObject at once. Update polls the
 * activity every frame to show or hide the two icons and to spin the spinner. Application-mode
 * changes move both icons to fixed anchored positions. Spinner presses are passed on to the
 * activity.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BackgroundActivityPanel : MonoBehaviour
{
    public float RotationSpeedMofidier = 6.0f;
    public float BaseRotationSpeed = 0.5f;
    public GameObject Spinner;
    public GameObject StatusWarning;

    public static BackgroundActivityPanel Instance { get; private set; }

    private IBackgroundActivity backgroundActivity;

    private RectTransform spinnerRectTransform;
    private RectTransform statusWarningRectTransform;

    void Awake()
    {
        Instance = this;

        backgroundActivity = FactoryBackgroundActivity.Instance.CreateActivity(gameObject);
        if (backgroundActivity == null)
        {
            // With no activity there is nothing to display, so the whole panel object is removed
            // in this same frame rather than at the end of it.
            DestroyImmediate(gameObject);
            return;
        }

        spinnerRectTransform = Spinner.GetComponent<RectTransform>();
        statusWarningRectTransform = StatusWarning.GetComponent<RectTransform>();
    }

    void Start()
    {
        // Both icons start hidden; Update turns them on only when the activity asks for them.
        Spinner.SetActive(false);
        StatusWarning.SetActive(false);

        if (backgroundActivity != null)
            backgroundActivity.Initialize(this);
        Managers.AppManager.Instance.OnApplicationModeChanged += SetStateBasedOnMode;
    }

    void Update()
    {
        if (backgroundActivity != null)
        {
            if (backgroundActivity.ShowSpinner())
            {
                if (!Spinner.activeSelf)
                {
                    Spinner.SetActive(true);
                }
                // The spinner turns only while no warning is shown. Each frame it rotates 1 +
                // BaseRotationSpeed + sin(RotationSpeedMofidier * time) degrees, which is 0.5 to
                // 2.5 degrees with the defaults, so the speed pulses and depends on the frame
                // rate.
                if (!backgroundActivity.ShowWarning())
                    spinnerRectTransform.Rotate(0, 0, 1.0f + BaseRotationSpeed + Mathf.Sin(RotationSpeedMofidier * Time.time));
            }
            else if (Spinner.activeSelf)
            {
                // Hiding the spinner also hides the warning; the check below re-shows the warning
                // if the activity still wants it.
                Spinner.SetActive(false);
                StatusWarning.SetActive(false);
            }
            // The warning follows ShowWarning on its own, separately from the spinner branch; the
            // activeSelf checks keep SetActive from being called on every frame.
            if (backgroundActivity.ShowWarning() && !StatusWarning.activeSelf)
            {
                StatusWarning.SetActive(true);
            }
            else if (!backgroundActivity.ShowWarning() && StatusWarning.activeSelf)
            {
                StatusWarning.SetActive(false);
            }
        }
    }

    private void SetStateBasedOnMode(ApplicationMode mode)
    {
        if (backgroundActivity != null)
        {
            // Modes other than Lobby and Programming leave the spinner where it is, but the
            // warning is still moved onto it.
            switch (mode)
            {
                case ApplicationMode.Lobby:
                    spinnerRectTransform.anchoredPosition = new Vector2(-30, 30);
                    break;
                case ApplicationMode.Programming:
                    spinnerRectTransform.anchoredPosition = new Vector2(-155, 150);
                    break;
            }
            // The warning always sits exactly on top of the spinner.
            statusWarningRectTransform.anchoredPosition = spinnerRectTransform.anchoredPosition;
        }
    }

    public void OnSpinnerPressed(BaseEventData eventData)
    {
        if (backgroundActivity != null)
            backgroundActivity.OnSpinnerPressed(eventData);
    }
}
