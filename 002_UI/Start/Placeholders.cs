// The Resources the app loads by name that are art, sound or prefabs: made here at run time in
// their plainest form (blank sprites, silent clips, the onboarding tour's prefabs) and registered
// with the engine stand-in under the names the app asks for.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
	public static class Placeholders
	{
		// The sprites the app asks the sprite managers for by name on its way to the lobby.
		static readonly string[] spriteNames =
		{
			"startupLogo", "lobbySettingsDeleteAlllButton", "lobby_btn_exit", "lobby_project_background", "lobby_project_new_icon",
			"import", "lobbylogo", "LobbyInfoButton", "LobbyInfoButtonSelected", "lobbyYourFirstProjectButton",
			"lobbyTeacherResourcesButton", "lobbyClassroomProjectsButton", "lobbyGreyOnWhiteCirclesSolid",
			"lobbyWhiteOnGreenCircles", "lobbySnailIcon", "onboardingGetStartedButton", "onboardingCloseButton",
			"TopBarWebBG_PointFiltering", "DividerIndent_PointFiltering", "stopbutton_normal", "stopbutton_highlight", "microphone",
		};

		public static void Register()
		{
			FrameLoop.RegisterResource("SpriteManager/SpriteManager1X", SpriteManagerPrefab("SpriteManager1X", ""));
			FrameLoop.RegisterResource("SpriteManager/SpriteManager2X", SpriteManagerPrefab("SpriteManager2X", "@2x"));
			// AudioManager plays the sounds numbered 1 to 28.
			for (int i = 1; i <= 28; i++)
			{
				FrameLoop.RegisterResource("Sounds/" + i, AudioClip.Create(i.ToString(), 22050, 1, 44100, false));
			}
			FrameLoop.RegisterResource("Onboarding/Onboarding", Tour("Onboarding", typeof(OnboardingManager)));
			FrameLoop.RegisterResource("Onboarding/TeacherResources", Tour("TeacherResources", typeof(TeacherResourcesManager)));
		}

		public static Sprite BlankSprite(string name)
		{
			var texture = new Texture2D(64, 64) { name = name };
			Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
			sprite.name = name;
			return sprite;
		}

		static GameObject SpriteManagerPrefab(string name, string postfix)
		{
			GameObject prefab = Scene.Prefab(name, typeof(SpriteManager));
			prefab.GetComponent<SpriteManager>().sprites = spriteNames.Select(n => BlankSprite(n + postfix)).ToList();
			return prefab;
		}

		/// <summary>A paged tour: its pages under the manager, and beside them the title, the arrows
		/// and the close and get-started buttons, which are clicked through their EventTriggers.</summary>
		static GameObject Tour(string name, Type manager)
		{
			GameObject prefab = Scene.Prefab(name);
			var tour = (OnboardingManager)Scene.Child(prefab, name + "Pages", manager).GetComponent(manager);
			tour.States = tour.pageTitleTranslationKeys.Select(k => new OnboardingManager.OnboardingTargetState { Name = k, Objects = new OnboardingManager.OnbardingObjectTarget[0] }).ToArray();
			foreach (string key in tour.pageTitleTranslationKeys)
			{
				Scene.Child(tour.gameObject, key);
			}
			tour.PageTitleText = Scene.Child(prefab, name + "Title", typeof(Text)).GetComponent<Text>();
			tour.ArrowLeftButton = Scene.Child(prefab, name + "Left", typeof(Image), typeof(EventTrigger));
			tour.ArrowRightButton = Scene.Child(prefab, name + "Right", typeof(Image), typeof(EventTrigger));
			tour.GetStartedButton = Scene.Child(prefab, name + "GetStarted", typeof(Image), typeof(EventTrigger));
			tour.GetStartedButtonImage = tour.GetStartedButton.GetComponent<Image>();
			tour.CloseButton = Scene.Child(prefab, name + "Close", typeof(Image), typeof(EventTrigger));
			tour.CloseButtonImage = tour.CloseButton.GetComponent<Image>();
			tour.CloseButtonTransform = (RectTransform)tour.CloseButton.transform;
			return Scene.FillAll(prefab);
		}
	}
}
