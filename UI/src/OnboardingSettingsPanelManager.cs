/*
 * Settings toggle for showing onboarding. OnEnable copies the stored preference into the Toggle
 * and its background sprite. OnToggleIntroduction writes each change back to PlayerPrefs and logs
 * user changes to analytics.
 */
using AOT;
using UnityEngine;
using UnityEngine.UI;
using LEGO.Tracking.Interfaces;
using System.Collections.Generic;

public class OnboardingSettingsPanelManager : MonoBehaviour
{
    bool isBeingEnabled;
    public Image ToggleBackground;
    public Toggle Toggle;

    void OnEnable()
    {
        // If OnToggleIntroduction is wired to the Toggle's value change, setting isOn here can
        // call it. The flag keeps that call from being logged as a user action.
        this.isBeingEnabled = true;
        this.Toggle.isOn = OnboardingManager.OnboardingShowToggle;
        UpdateGraphics(OnboardingManager.OnboardingShowToggle);
        this.isBeingEnabled = false;
    }


    public void OnToggleIntroduction(bool value)
    {
        if(!isBeingEnabled)
        {
            AnalyticsLogger.Instance.AddAdobeLoggerAction(() =>
            {
                AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("Introduction", new Dictionary<string, object>() { { "State", value ? "On" : "Off" } });
            });
        }

        OnboardingManager.OnboardingShowToggle = value;
        // The sprite reflects the value passed in, and the preference has already been saved.
        UpdateGraphics(value);
    }

    void UpdateGraphics(bool value)
    {
        if(value)
        {
            this.ToggleBackground.sprite = ApplicationSpriteManager.Instance.Load("CheckmarkBackgroundEnabled");
        }
        else
        {
            this.ToggleBackground.sprite = ApplicationSpriteManager.Instance.Load("CheckmarkBackgroundDisabled");
        }
    }
}
