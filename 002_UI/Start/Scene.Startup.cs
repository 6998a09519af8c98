// What the startup screens and the remote configuration reach in the scene: the lobby's info panel
// with the teacher guide buttons, each wired to its LobbyManager handler (which opens the guide URL
// from the configuration), and the settings toggle for the intro tour, wired to
// OnboardingSettingsPanelManager.
using UI.Lobby;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Start
{
	public static partial class Scene
	{
		static partial void BuildStartupArea(GameObject canvas)
		{
			var lobby = canvas.GetComponentInChildren<LobbyManager>(true);
			GameObject panel = Child(lobby.gameObject, "InfoPanel");
			lobby.InfoPanelRectTransform = (RectTransform)panel.transform;
			var guides = new (string, UnityAction)[]
			{
				("GuideTeacher", lobby.OnShowGuideTeacher), ("GuideIntroduction", lobby.OnShowGuideIntroducation),
				("GuideScience", lobby.OnShowGuideTeacherScience), ("GuideComputationalThinking", lobby.OnShowGuideTeacherComputationalThinking),
				("GuideToolbox", lobby.OnShowGuideToolbox)
			};
			foreach (var (name, handler) in guides)
			{
				Child(panel, name, typeof(Button)).GetComponent<Button>().onClick.AddListener(handler);
			}
			var intro = Child(panel, "IntroductionSetting", typeof(OnboardingSettingsPanelManager)).GetComponent<OnboardingSettingsPanelManager>();
			intro.Toggle = Child(intro.gameObject, "IntroductionToggle", typeof(Toggle)).GetComponent<Toggle>();
			intro.Toggle.onValueChanged.AddListener(intro.OnToggleIntroduction);
		}
	}
}
