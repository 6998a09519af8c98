/*
 * Shows a settings tooltip once per app version. The version that was last dismissed is saved in
 * player prefs under showToolTipKey. On start the tooltip shows if the saved value differs from
 * the current version, and destroys itself otherwise. Closing saves the current version and slides
 * the tooltip down before destroying it.
 */
using System.Collections;
using Managers;
using UI.Settings;
using UnityEngine;
using UnityEngine.UI;

public class SettingsTooltipManager : MonoBehaviour
{
    private const string showToolTipKey = "settingsShowTooltip";
    /// <summary>
    /// Default returned when nothing is stored yet, so the tooltip shows on a first run.
    /// </summary>
    private const string toopTipShow = "versionNotSetSoShow";

    public RectTransform RectTransform;
    public Image ConnectionTipIconImage;
    public Image ConnectionTipButtonImage;

    public string ShowToolTip
    {
        get
        {
            return PlayerPrefsWrapper.GetString(showToolTipKey, toopTipShow);
        }
        set
        {
            // Null or empty values are ignored, so the stored version is kept.
            if (!string.IsNullOrEmpty(value))
            {
                PlayerPrefsWrapper.SetString(showToolTipKey, value);
            }
        }
    }

    void Start()
    {
        if (ShowToolTip != AppManager.Instance.Version)
        {
            ConnectionTipIconImage.sprite = ApplicationSpriteManager.Instance.Load("LobbySettingsTooltipIcon");
            ConnectionTipButtonImage.sprite = ApplicationSpriteManager.Instance.Load("LobbySettingsTooltipButtonClose");
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void OnClose()
    {
        ShowToolTip = AppManager.Instance.Version;
        StartCoroutine(AnimiateAndDie());
    }

    private IEnumerator AnimiateAndDie()
    {
        float progress = 0;
        while (progress < 1)
        {
            // Progress rises by twice the frame time, so the slide ends after about half a second.
            progress = Mathf.Clamp01(progress + Time.deltaTime * 2);
            // Each frame lerps from the current y, not the start, so the motion eases out toward
            // −60.
            RectTransform.anchoredPosition = new Vector2(RectTransform.anchoredPosition.x, Mathf.Lerp(RectTransform.anchoredPosition.y, -60, progress));
            yield return null;
        }
        Destroy(gameObject);
    }
}
