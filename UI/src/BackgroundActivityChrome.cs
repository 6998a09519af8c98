/*
 * Implements the background-activity interface with constant answers: showWarning and
 * synchronizing are both false, so ShowSpinner and ShowWarning always return false, and spinner
 * presses do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BackgroundActivityChrome : IBackgroundActivity
{
    public void Initialize(BackgroundActivityPanel panel)
    {
        // nothing
    }

    public void OnSpinnerPressed(BaseEventData eventData)
    {
	}

    public bool ShowSpinner()
    {
        return showSpinner || ShowWarning();
    }

    public bool ShowWarning()
    {
        return showWarning;
    }

    bool synchronizing { get { return false; } }
    bool showWarning { get { return false; } }
    bool showSpinner { get { return showWarning || synchronizing; } }

    bool reauthenticating = false;
}
