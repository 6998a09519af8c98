// The lobby's part of the scene, as the editor would have wired it: the info button and its sliding
// panel with the settings menu (pages: language, settings, guides, about), the settings tooltip, the
// language buttons, a project tile's title and edit panel, and the teacher resources tour's links.
using System.Collections.Generic;
using System.Linq;
using Managers;
using UI.Lobby;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
	public static partial class Scene
	{
		static void BuildLobbyParts(LobbyManager lobby)
		{
			GameObject go = lobby.gameObject;
			lobby.LobbyProjectPrefab = LobbyProjectPrefab();
			lobby.InfoButton = Clickable(go, "InfoButton", lobby.OnShowInfo);
			lobby.ImageInfoButton = lobby.InfoButton.image;

			var tooltip = Add<SettingsTooltipManager>(go, "SettingsTooltip");
			tooltip.RectTransform = (RectTransform)tooltip.transform;
			Button close = Clickable(tooltip.gameObject, "SettingsTooltipClose", tooltip.OnClose);
			tooltip.ConnectionTipButtonImage = close.image;
			Child(close.gameObject, "Text", typeof(Text), typeof(TextLocalizer)).GetComponent<TextLocalizer>().LocalizerKey = "LobbySettingsTooltipButtonClose";

			// The panel waits beside the screen (anchors 1..2) until it slides in.
			GameObject info = Child(go, "InfoPanel");
			lobby.InfoPanelRectTransform = (RectTransform)info.transform;
			lobby.InfoPanelRectTransform.anchorMin = new Vector2(1f, 1f);
			lobby.InfoPanelRectTransform.anchorMax = new Vector2(2f, 1f);
			var menu = info.AddComponent<SelectedInfoManager>();
			menu.ButtonsContainer = Child(info, "InfoPanelButtons");
			lobby.InfoPanelButtonsRectTransform = (RectTransform)menu.ButtonsContainer.transform;
			menu.SettingsScrollLayoutManager = Add<SettingsScrollLayoutManager>(info, "InfoPages");
			menu.AvailableMenus = new[] { "Language", "Settings", "Guides", "About" }.Select(name => InfoPage(menu, name)).ToList();

			// Language: a button a language, made by the manager from its prefab.
			var languages = Add<LobbyLanguageButtonManager>(menu.AvailableMenus[0], "LobbyLanguageButtonManager");
			languages.SelectedFlagImageSmall = Child(menu.ButtonsContainer.transform.GetChild(0).gameObject, "SelectedFlag", typeof(Image)).GetComponent<Image>();
			GameObject languageButton = FrameLoop.NewPrefab("LanguageButton", typeof(RectTransform));
			AddComponents(languageButton, new[] { typeof(Button), typeof(LanguageButton) });
			var language = languageButton.GetComponent<LanguageButton>();
			language.Button = languageButton.GetComponent<Button>();
			language.Background = language.Button.image;
			language.Text = Child(languageButton, "Text", typeof(Text)).GetComponent<Text>();
			language.Flag = Child(languageButton, "Flag", typeof(Image)).GetComponent<Image>();
			languages.LanguageButtonPrefab = languageButton;

			// Settings: the tour's toggle, its replay, and deleting all projects.
			GameObject settings = menu.AvailableMenus[1];
			var intro = Add<OnboardingSettingsPanelManager>(settings, "IntroductionToggle");
			intro.Toggle = intro.gameObject.AddComponent<Toggle>();
			intro.ToggleBackground = Child(intro.gameObject, "Background", typeof(Image)).GetComponent<Image>();
			intro.Toggle.onValueChanged.AddListener(intro.OnToggleIntroduction);
			Clickable(settings, "ReplayIntroductionButton", lobby.OnReplayIntroductionpressed);
			lobby.SettingsLobbyDeleteAllIcon = Clickable(settings, "DeleteAllProjectsButton", lobby.OnDeleteAllProjects).image;

			// Guides: shown by the language's computational thinking support.
			GameObject guides = Add<TeacherGuideManager>(menu.AvailableMenus[2], "TeacherGuides").gameObject;
			Guide(guides, "GuideTeacher", false, lobby.OnShowGuideTeacher);
			Guide(guides, "GuideTeacherScience", false, lobby.OnShowGuideTeacherScience);
			Guide(guides, "GuideTeacherComputationalThinking", true, lobby.OnShowGuideTeacherComputationalThinking);
			Guide(guides, "GuideIntroduction", true, lobby.OnShowGuideIntroducation);
			Guide(guides, "GuideToolbox", true, lobby.OnShowGuideToolbox);

			// About: the policies.
			var about = Add<AboutIconLoader>(menu.AvailableMenus[3], "About");
			about.PrivacyIcon = Clickable(about.gameObject, "PrivacyPolicyButton", lobby.OnShowPrivacyPolicy).image;
			about.CookieIcon = Clickable(about.gameObject, "CookiePolicyButton", lobby.OnShowCookiePolicy).image;

			// The tours' page dots; the teacher resources tour holds its links beside its pages, and
			// the tips link opens the slides.
			var resources = (GameObject)Resources.Load("Onboarding/TeacherResources");
			foreach (System.Type link in new[] { typeof(LinkTeacherGuides), typeof(LinkLessonPlans), typeof(LinkSupport), typeof(LinkTeacherTips) })
			{
				Child(resources, link.Name, typeof(Image), link);
			}
			FrameLoop.RegisterResource("Onboarding/TeacherResourcesSlides", Placeholders.Tour("TeacherResourcesSlides", typeof(TeacherResourcesManager)));
			foreach (string tour in new[] { "Onboarding", "TeacherResources", "TeacherResourcesSlides" })
			{
				var prefab = (GameObject)Resources.Load("Onboarding/" + tour);
				Child(prefab, tour + "PageDots", typeof(GridLayoutGroup), typeof(PagePositionIndicator));
				FillAll(prefab);
			}
		}

		/// <summary>A menu button under the panel's buttons and its page, shown while it is selected; the language page is selected at start.</summary>
		static GameObject InfoPage(SelectedInfoManager menu, string name)
		{
			var button = Add<SettingsButtonViewEventHandler>(menu.ButtonsContainer, "Settings" + name + "Button");
			Child(button.gameObject, "Text", typeof(Text));
			button.SettingsContentToShow = Child(menu.SettingsScrollLayoutManager.gameObject, name + "Page");
			button.SelectOnstartup = name == "Language";
			button.SettingsContentToShow.SetActive(button.SelectOnstartup);
			return button.SettingsContentToShow;
		}

		static void Guide(GameObject guides, string name, bool computationalThinking, UnityEngine.Events.UnityAction open)
		{
			Button button = Clickable(guides, name, open);
			var guide = button.gameObject.AddComponent<TeacherGuideButton>();
			guide.IsComputationalThinking = computationalThinking;
			guide.PreviewThumbnailImage = button.image;
			guide.TitleTextRectTransform = (RectTransform)Child(button.gameObject, "Title", typeof(Text)).transform;
			guide.SizeTextRectTransform = (RectTransform)Child(button.gameObject, "Size", typeof(Text)).transform;
		}

		static Button Clickable(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
		{
			var button = Add<Button>(parent, name);
			button.onClick.AddListener(onClick);
			return button;
		}

		/// <summary>A project tile: pressed, it opens the project; its edit button opens the edit
		/// panel (delete, duplicate, export, accept the name) and the title's input field.</summary>
		static GameObject LobbyProjectPrefab()
		{
			GameObject tile = FrameLoop.NewPrefab("LobbyProject", typeof(RectTransform));
			AddComponents(tile, new[] { typeof(Image), typeof(LobbyProject) });
			var project = tile.GetComponent<LobbyProject>();
			project.Background = tile.GetComponent<Image>();
			var title = Add<LobbyProjectTitle>(tile, "ProjectTitle");
			project.Title = title;
			title.LobbyProject = project;
			title.Title = Child(title.gameObject, "TitleText", typeof(Text)).GetComponent<Text>();
			title.InputFieldBackground = Child(title.gameObject, "TitleInputBackground", typeof(Image)).GetComponent<Image>();
			title.TitleInput = Add<InputField>(title.gameObject, "TitleInput");
			title.TitleInput.onValueChanged.AddListener(title.OnChangeValue);
			title.TitleInput.onEndEdit.AddListener(title.EndEdit);
			project.EditButton = Add<Button>(tile, "ProjectEditButton");
			project.EditNameButtonImage = project.EditButton.image;

			var panel = Add<LobbyProjectEditPanel>(tile, "ProjectEditPanel");
			project.EditPanel = panel;
			panel.LobbyProject = project;
			panel.ProjectTitle = title;
			panel.EditButton = project.EditButton;
			panel.ButtonDelete = Add<PointerDownButton>(panel.gameObject, "ProjectDelete");
			panel.ButtonDuplicate = Add<PointerDownButton>(panel.gameObject, "ProjectDuplicate");
			panel.ButtonExport = Add<PointerDownButton>(panel.gameObject, "ProjectExport");
			panel.AcceptRenameButton = Add<Button>(panel.gameObject, "ProjectRenameAccept");
			panel.AcceptRenameButtonImage = panel.AcceptRenameButton.image;
			panel.gameObject.SetActive(false);
			return FillPrefab(tile, 1);
		}
	}
}
