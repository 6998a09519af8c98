using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A screen that StartupManager offers before the app is used. ShowAllowed is asked once, when the
/// screen is dequeued; the views are built and OnShow called on the first frame ShowReady is true;
/// WhileShowUpdate then runs each frame until HideReady is true, and OnHide follows.
/// </summary>
public abstract class StartupScreen
{
    public bool Showed { get; set; }

    protected StartupManager Manager
    {
        get { return StartupManager.Instance; }
    }

    public abstract bool ShowAllowed();

    /// <summary>
    /// True for a screen that must cover the app from the moment it is dequeued. The app leaves
    /// its obligatory startup at the first dequeued screen that answers false.
    /// </summary>
    public virtual bool RequireBackgroundImmediatly()
    {
        return false;
    }

    public virtual bool ShowReady()
    {
        return true;
    }

    public abstract bool HideReady();

    public virtual void OnShow() { }

    public virtual void WhileShowUpdate() { }

    public virtual void OnHide() { }

    public virtual void OnPrimaryButton() { }

    public virtual void OnAlternateButton(BaseEventData eventData) { }

    /// <summary>
    /// Fills the title, message and buttons from localization keys; a null key hides its part.
    /// </summary>
    protected void ShowTexts(string titleKey, string messageKey, string primaryButtonKey, string alternateButtonKey)
    {
        Manager.TitleTextArea.SetActive(titleKey != null);
        SetKey(Manager.TitleTextAreaLocalizer, titleKey);
        SetKey(Manager.MessageTextAreaLocalizer, messageKey);
        Manager.Button.SetActive(primaryButtonKey != null);
        SetKey(Manager.PrimaryButtonLocalizer, primaryButtonKey);
        Manager.AlternateButton.SetActive(alternateButtonKey != null);
        SetKey(Manager.AlternateButtonLocalizer, alternateButtonKey);
        Manager.Spinner.SetActive(false);
    }

    private static void SetKey(TextLocalizer localizer, string key)
    {
        if (key != null)
        {
            localizer.LocalizerKey = key;
            localizer.UpdateText();
        }
    }
}
