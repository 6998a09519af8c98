using System.Collections.Generic;
using ZenvaRio;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Utils;

namespace UI.Lobby
{
    public class LobbyLanguageButtonManager : MonoBehaviour
    {
        public static LobbyLanguageButtonManager Instance;
        public GameObject LanguageButtonPrefab;
        public Image SelectedFlagImageSmall;

        private List<LanguageButton> languageButtons = new List<LanguageButton>();

        private void Awake()
        {
            Instance = this;
        }

        public void Initialize()
        {
            for (int i = 0; i < LanguageManager.Instance.Languages.Length; ++i)
            {
                if (PlatformDefines.IsChromeApp() && LanguageManager.Instance.Languages[i].SupportedByWebGL == false)
                {
                    continue;
                }
                else if (!PlatformDefines.IsDebugBuild() && LanguageManager.Instance.Languages[i].Released == false)
                {
                    continue;
                }

                var currentLanguageName = LanguageManager.Instance.Languages[i].LanguageName;
                var currentLanguageCode = LanguageManager.Instance.Languages[i].LanguageCode;

                var isoLanguageCode = LanguageManager.Instance.Languages[i].ISOLanguageCode;

                GameObject go = Instantiate(this.LanguageButtonPrefab);
                go.transform.SetParent(transform, false);
                go.name = currentLanguageName;

                LanguageButton languageButton = go.GetComponent<LanguageButton>();

                languageButton.Init(currentLanguageName, isoLanguageCode);
                languageButtons.Add(languageButton);
                languageButton.Button.onClick.AddListener(() =>
                {
                    OnLanguageSelected(currentLanguageName, currentLanguageCode);
                });
            }

            SetSelectedButton(LanguageManager.Instance.SelectedLanguage.LanguageName);
            LobbyManager.Instance.OnShowInfoPanelStateChange += RegisterOnShowLanguagePageEvent;
        }

        void RegisterOnShowLanguagePageEvent()
        {
            if (LobbyManager.Instance.IsShowingInfoPanel && gameObject.activeInHierarchy)
			{
#if UNITY_STANDALONE_WIN || UNITY_EDITOR
				AnalyticsLogger.Instance.AddAdobeLoggerAction(() =>
				{
					AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.Navigation.OpenLanguage();
				});
#endif
            }
        }

        private void OnLanguageSelected(string languageSelected, string languageCodeSelected)
        {
            LanguageManager.Instance.SetSelectedLanguage(languageSelected, languageCodeSelected);
            SetSelectedButton(languageSelected);
        }

        private void SetSelectedButton(string buttonName)
        {
            for (int i = 0; i < languageButtons.Count; ++i)
            {
                languageButtons[i].Background.color = (buttonName == languageButtons[i].name) ?
                    UnityEngine.Color.white :
                    new Color(0, 0, 0, 0);

                languageButtons[i].Text.color = (buttonName == languageButtons[i].name) ?
                    Consts.LanguageSelectionBlueColor :
                    Consts.BlackColor;
            }

            SelectedFlagImageSmall.sprite = ApplicationSpriteManager.Instance.Load(LanguageManager.Instance.SelectedLanguage.ISOLanguageCode + "Sm");
        }
    }
}
