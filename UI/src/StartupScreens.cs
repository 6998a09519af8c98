using UnityEngine;
using UnityEngine.EventSystems;
using Utils;
using ZenvaRio;

/// <summary>
/// Asks for the licence agreement until it has been accepted once; declining quits the app.
/// </summary>
public class ScreenEULA : StartupScreen
{
    private bool accepted;

    public override bool ShowAllowed()
    {
        return PlayerPrefsWrapper.GetInt(UI.Consts.EULAAcceptedStorageKey, 0) != 1;
    }

    public override bool RequireBackgroundImmediatly()
    {
        return true;
    }

    public override void OnShow()
    {
        ShowTexts("EULATitle", "EULAText", "EULAAccept", "EULADecline");
    }

    public override bool HideReady()
    {
        return accepted;
    }

    public override void OnPrimaryButton()
    {
        PlayerPrefsWrapper.SetInt(UI.Consts.EULAAcceptedStorageKey, 1);
        accepted = true;
    }

    public override void OnAlternateButton(BaseEventData eventData)
    {
        Application.Quit();
    }
}

/// <summary>
/// Shows the onboarding tour while it is switched on and has been shown fewer times than the
/// configuration allows; the screen ends when the tour closes.
/// </summary>
public class ScreenOnboarding : StartupScreen
{
    private GameObject onboarding;

    public override bool ShowAllowed()
    {
        var configuration = ConfigurationManager.Instance;
        return OnboardingManager.OnboardingShowToggle &&
            (configuration.OnboardingShowModeInfinite || OnboardingManager.OnboardingShowCount < configuration.OnboardingShowModeLimit);
    }

    public override void OnShow()
    {
        // The tour brings its own views over the app.
        Manager.ContentArea.SetActive(false);
        Manager.Button.SetActive(false);
        Manager.AlternateButton.SetActive(false);
        Manager.Spinner.SetActive(false);
        foreach (var image in Manager.BackgroundImages)
        {
            image.enabled = false;
        }

        onboarding = Object.Instantiate(Resources.Load("Onboarding/Onboarding")) as GameObject;
        onboarding.transform.SetParent(Manager.transform, false);
        onboarding.GetComponentInChildren<OnboardingManager>().Initialize("closeOnboarding");
    }

    public override bool HideReady()
    {
        // The tour destroys itself when closed.
        return Showed && onboarding == null;
    }
}

/// <summary>
/// Tells that Windows must be updated when the device SDK found an OS feature missing.
/// </summary>
public class ScreenWindows10Outdated : StartupScreen
{
    private bool dismissed;

    public override bool ShowAllowed()
    {
        return PlatformDefines.IsWindows10StoreOrDesktop() && LEGOPlatformUtils.SDKStatus == LEGOSDKStatus.OutdatedOS;
    }

    public override void OnShow()
    {
        ShowTexts(null, "UpdateWindows10Text", "ButtonOK", null);
    }

    public override bool HideReady()
    {
        return dismissed;
    }

    public override void OnPrimaryButton()
    {
        dismissed = true;
    }
}

/// <summary>
/// Tells that this Windows desktop has no Bluetooth the device SDK can use.
/// </summary>
public class ScreenWindowsDesktopUnsupported : StartupScreen
{
    private bool dismissed;

    public override bool ShowAllowed()
    {
        return PlatformDefines.IsStandaloneWinApp() && LEGOPlatformUtils.SDKStatus == LEGOSDKStatus.HardwareNotSupported;
    }

    public override void OnShow()
    {
        ShowTexts(null, "Windows10BLENotFoundPopup", "ButtonOK", null);
    }

    public override bool HideReady()
    {
        return dismissed;
    }

    public override void OnPrimaryButton()
    {
        dismissed = true;
    }
}

/// <summary>
/// Waits for the configuration endpoint (or its cached answer) and, while its kill switch is on or
/// this version is below its minimum version, covers the app with the endpoint's message for good.
/// Below the minimum version the button opens the update page.
/// </summary>
public class ScreenConfigurationEndpoint : StartupScreen
{
    private static ConfigurationManager Configuration
    {
        get { return ConfigurationManager.Instance; }
    }

    private static bool Blocked
    {
        get { return Configuration.KillSwitchActivated || Configuration.MinVersionActivated; }
    }

    public override bool ShowAllowed()
    {
        return true;
    }

    public override bool ShowReady()
    {
        return Configuration.ConfigurationRequestComplete && Blocked;
    }

    public override bool HideReady()
    {
        return Configuration.ConfigurationRequestComplete && !Blocked;
    }

    public override void OnShow()
    {
        var appSpecifics = Configuration.Configuration.AppSpecifics;
        bool killSwitch = Configuration.KillSwitchActivated;
        ShowTexts("", "", killSwitch ? null : "LobbyInfoTeacherGuideLinkDescription", null);
        Manager.TitleTextAreaLocalizer.Text.text = appSpecifics.Warning;
        Manager.MessageTextAreaLocalizer.Text.text = killSwitch ? appSpecifics.KillSwitchText : appSpecifics.MinimumVersionText;
    }

    public override void OnPrimaryButton()
    {
        if (!Configuration.KillSwitchActivated && !string.IsNullOrEmpty(Configuration.Configuration.AppSpecifics.AppUpdateURL))
        {
            Application.OpenURL(Configuration.Configuration.AppSpecifics.AppUpdateURL);
        }
    }
}
