/// <summary>
/// Background task attached to a panel; it decides whether a spinner or a warning shows and handles
/// presses on the spinner.
/// </summary>
public interface IBackgroundActivity
{
    void Initialize(BackgroundActivityPanel panel);
    bool ShowSpinner();
    bool ShowWarning();
    void OnSpinnerPressed(UnityEngine.EventSystems.BaseEventData eventData);
}
