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
	/// <summary>
	/// Builds every such resource in code and registers it with FrameLoop under its Resources path:
	/// two sprite managers, one per resolution, 28 sounds and two tours. Register must therefore
	/// run before the app loads any of these names.
	/// </summary>
	public static class Placeholders
	{
		// The sprites the app asks the sprite managers for by name (its literal names and those it
		// composes on the way to the lobby and the palette).
		static readonly string[] spriteNames = @"
			0 123 30dh5-sdfk23-asdf80as-2 AddDefault AddSelect Battery0 Battery1 Battery2 Battery3 Block
			BlockGreen BlockGreenWithParPalette BlockGreenWithoutParPalette BlockRed BlockRedWithParPalette
			BlockRedWithoutParPalette BlockYellow BlockYellowWithParPalette BubbleComment BubbleCommentLiftup
			BubbleCommentPalette CheckmarkBackgroundDisabled CheckmarkBackgroundEnabled Comment CommentValue
			Comments ConnectDialogBroadcastHand ConnectDialogConnectionLevel1 ConnectDialogConnectionLevel2
			ConnectDialogConnectionLevel3 ConnectDialogConnectionLevel3Error ConnectDialogDepairButton
			ConnectDialogHubIcon1 ConnectDialogHubIcon2 ConnectHubDialogCloseButtonNormal ConnectorSide
			CornerTriangle DetachedParameter DetachedParameters Dice DicePalette Display DisplayAdd DisplayAddPalette
			DisplayBackground DisplayBackgroundPalette DisplayDivide DisplayHide DisplayInput DisplayInputPalette
			DisplayLarger DisplayMultiplication DisplayPalette DisplaySmaller DisplaySmallerPalette DisplaySubtract
			DistanceSensorChange DistanceSensorChangePalette DistanceSensorCloser DistanceSensorDefault
			DistanceSensorFurther DividerIndent_PointFiltering Envelope EnvelopePalette Export ExportSelect Flip_icon
			Ghost GhostHand HardwareAddressingCellInternalBackground HardwareAddressingCellMultiBackground HighLight
			Hourglass HourglassPalette Instruction InstructionOnKey InstructionType KeyboardAddSubtractNormal
			KeyboardAddSubtractPushed KeyboardDeleteNormal KeyboardDeletePushed KeyboardDotNormal KeyboardDotPushed
			KeyboardEightNormal KeyboardEightPushed KeyboardFiveNormal KeyboardFivePushed KeyboardFourNormal
			KeyboardFourPushed KeyboardKey KeyboardKeyPalette KeyboardKeyPressed KeyboardNineNormal KeyboardNinePushed
			KeyboardOneNormal KeyboardOnePushed KeyboardSevenNormal KeyboardSevenPushed KeyboardSixNormal
			KeyboardSixPushed KeyboardThreeNormal KeyboardThreePushed KeyboardTwoNormal KeyboardTwoPushed
			KeyboardZeroNormal KeyboardZeroPushed LanguageCode LanguageName Liftup LobbyDefaultProjectName
			LobbyInfoButton LobbyInfoButtonSelected LobbySettingsTooltipButtonClose LobbySettingsTooltipIcon Lock Loop
			LoopPalette LoopWithoutParameter LoopWithoutParameterPalette Mailbox MailboxPalette Mode MotorClockwise
			MotorClockwisePalette MotorCounterClockwise MotorCounterClockwisePalette MotorSpeed MotorSpeedPalette
			MotorStop MotorStopPalette MotorTime MotorTimePalette Node NodePalette Onboarding/Onboarding
			Onboarding/TeacherResources Onboarding/TeacherResourcesSlides OpenConnectionCenterButton Oval
			Palette Parameter ParameterBlue ParameterBluePalette ParameterBlueWhite ParameterBlueWhitePalette
			ParameterGhost ParameterOrange ParameterOrangePalette ParameterType Play PlayPalette Playback Port
			PortNumber Questionmark RGBAdornersBlack RGBAdornersBlackPushed RGBAdornersCyan RGBAdornersCyanPushed
			RGBAdornersDarkBlue RGBAdornersDarkBluePushed RGBAdornersGreen RGBAdornersGreenPushed
			RGBAdornersLimeGreen RGBAdornersLimeGreenPushed RGBAdornersMagenta RGBAdornersMagentaPushed
			RGBAdornersOrange RGBAdornersOrangePushed RGBAdornersPurple RGBAdornersPurplePushed RGBAdornersRed
			RGBAdornersRedPushed RGBAdornersWhite RGBAdornersWhitePushed RGBAdornersYellow RGBAdornersYellowPushed
			RGBLight RGBLightPalette RawValue Record Rectangle Remove RemoveSelect SelectedPics SliderHandleLeft
			SliderHandleRight SoundSensor SoundSensorPalette Start StartWithParPalette StartWithoutParPalette
			StartupSubmitButton Stop Strip Strips TabsDefault TabsSelect TiltSensorBackward TiltSensorChange
			TiltSensorChangePalette TiltSensorForward TiltSensorLeft TiltSensorNeutral TiltSensorRight
			TopBarBG_PointFiltering TopBarBlockActive TopBarBlockNormal TopBarBookActive TopBarBookNormal
			TopBarBooks TopBarBooksActive TopBarButtonDivider_PointFiltering TopBarCamera TopBarCameraActive
			TopBarHelp TopBarHelpActive TopBarHome TopBarMicrophone TopBarMicrophoneActive TopBarNote TopBarNoteActive
			TopBarPlayActive TopBarPlayNormal TopBarSettings TopBarSettingsActive TopBarStop TopBarWebBG_PointFiltering
			Trash Unlock UnselectedPics UserClip_ Version WithPar WithoutPar ZoomLevel_ abc btn_reload_inactive
			btn_reload_normal capture_preview_background capture_toggle_icn_picture capture_toggle_icn_picture_on
			capture_toggle_icn_screenshot capture_toggle_icn_screenshot_on capture_toggle_icn_video
			capture_toggle_icn_video_on capture_toggle_selection connectDialogRenameAccept connectionCenterTipHand
			connectionCenterTipHub connectionCenterTipThumbsUpHand connectionCenterbuttonConnectedIcon
			connectionCenterbuttonNotConnectedIcon connectionHubDialogConnectedFrame connectionHubDialogFeatherFrame
			connectionHubDialogFrameHubIcon connectionHubDialogHighligthedFrame connectionHubDialogRenameHubButton
			detectedDeviceInputBackground en-US en-USSm ja-JP ja-JPSm ar-SA ar-SASm GuideTeacher GuideTeacherScience
			GuideTeacherComputationalThinking GuideIntroduction GuideToolbox genericDialogAcceptButton genericDialogBackground
			genericDialogCancelButton genericDialogGreenAcceptButton hubPlus hub_index_ hub_index_11
			hub_index_11_highlight hub_index_12 hub_index_12_highlight hub_index_21 hub_index_21_highlight hub_index_22
			hub_index_22_highlight hub_index_31 hub_index_31_highlight hub_index_32 hub_index_32_highlight hw_adr_
			hw_adr_11 hw_adr_12 hw_adr_21 hw_adr_22 hw_adr_31 hw_adr_32 icn_remove icn_small_distance icn_small_motor
			icn_small_tilt_down icn_small_tilt_left icn_small_tilt_neutral icn_small_tilt_right icn_small_tilt_up
			icon_normal_blue icon_normal_gray icon_zoomin_blue icon_zoomin_gray icon_zoomout_blue icon_zoomout_gray
			import lastEnteredCode loadingScreenIcon loadingScreenIconAntenna loadingScreenIconEye
			lobbyClassroomProjectsButton lobbyGreyOnWhiteCirclesSolid lobbyProjectRenameInputField
			lobbySettingsDeleteAlllButton lobbySnailIcon lobbyTeacherResourcesButton lobbyWhiteOnGreenCircles
			lobbyYourFirstProjectButton lobby_btn_duplicate lobby_btn_exit lobby_btn_expand lobby_project_background
			lobby_project_new_icon lobbycookiepolicy lobbylogo lobbyprivacypolicy microphone modelLoadingBackground
			onboardingActive onboardingCloseButton onboardingGetStartedButton onboardingpassive settingsTooltipBackground
			smarthubRenameImage splice startupLogo stopbutton_highlight stopbutton_normal teacherGuideIconActive
			teacherGuideIconInactive teacherOnboardingToggleActive teacherOnboardingToggleInactive
".Split(new[] { ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries);

		public static void Register()
		{
			// Both sprite managers hold the same names. The 2x one appends @2x to every name and
			// doubles the block art's size.
			FrameLoop.RegisterResource("SpriteManager/SpriteManager1X", SpriteManagerPrefab("SpriteManager1X", ""));
			FrameLoop.RegisterResource("SpriteManager/SpriteManager2X", SpriteManagerPrefab("SpriteManager2X", "@2x"));
			// AudioManager plays the sounds numbered 1 to 28.
			for (int i = 1; i <= 28; i++)
			{
				// AudioClip.Create with 22050 samples, one channel and 44100 Hz, not streamed,
				// gives a silent mono clip half a second long, named by its bare number.
				FrameLoop.RegisterResource("Sounds/" + i, AudioClip.Create(i.ToString(), 22050, 1, 44100, false));
			}
			// Both tours go through Tour. Only the manager type differs, and
			// TeacherResourcesManager must be an OnboardingManager for the cast inside Tour to
			// succeed.
			FrameLoop.RegisterResource("Onboarding/Onboarding", Tour("Onboarding", typeof(OnboardingManager)));
			FrameLoop.RegisterResource("Onboarding/TeacherResources", Tour("TeacherResources", typeof(TeacherResourcesManager)));
		}

		/// <summary>A blank sprite, square or as wide as <paramref name="width"/> (a loop's art: its bars
		/// and one block between them).</summary>
		internal static Sprite BlankSprite(string name, int size = 64, float width = 0f)
		{
			// A width of zero or less falls back to size. The defaults give a 64x64 square; size
			// 100 with width 350 gives a 350x100 sprite.
			width = width > 0f ? width : size;
			// The width is truncated to an int for the texture, and the pixels are left as the new
			// texture's defaults.
			var texture = new Texture2D((int)width, size) { name = name };
			// The rect covers the whole texture, and the pivot is its centre.
			Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, width, size), new Vector2(0.5f, 0.5f));
			// Both the texture and the sprite carry the name, so name lookups find it, and Listing
			// reports this name as sprite=.
			sprite.name = name;
			return sprite;
		}

		static GameObject SpriteManagerPrefab(string name, string postfix)
		{
			// Scene.Prefab creates the object with a SpriteManager, whose sprites list is filled
			// below.
			GameObject prefab = Scene.Prefab(name, typeof(SpriteManager));
			// The blocks' backgrounds are named by colour, parameter and state.
			var blocks = from colour in new[] { "Start", "BlockGreen", "BlockRed", "BlockYellow", "Block", "Loop" }
				from parameter in new[] { "WithPar", "WithoutPar" }
				from state in new[] { "", "HighLight", "Liftup", "Ghost" }
				select colour + parameter + state;
			// Four colours by four states give 16 names, such as ParameterOrangeHighLight. The
			// blocks above give 6 by 2 by 4, or 48 names, such as StartWithParLiftup.
			var parameters = from colour in new[] { "ParameterBlue", "ParameterBlueWhite", "ParameterOrange", "Parameter" }
				from state in new[] { "", "HighLight", "Liftup", "Ghost" }
				select colour + state;
			// A block's art is as large as the block: 200 pixels square at double resolution.
			int blockSize = postfix == "" ? 100 : 200;
			// The fixed names minus the composed ones get 64-pixel squares; Except also drops
			// duplicates within that list. The composed names get block-sized art, so a name such
			// as ParameterBlue appears only once, at block size. Names starting with Loop are
			// widened to blockSize / 200 times Scene.LoopWidth: half of LoopWidth at 1x and all of
			// it at 2x.
			prefab.GetComponent<SpriteManager>().sprites = spriteNames.Except(blocks).Except(parameters).Select(n => BlankSprite(n + postfix))
				.Concat(blocks.Concat(parameters).Distinct().Select(n => BlankSprite(n + postfix, blockSize, n.StartsWith("Loop") ? blockSize / 200f * Scene.LoopWidth : blockSize))).ToList();
			return prefab;
		}

		/// <summary>A paged tour: its pages under the manager, and beside them the title, the arrows
		/// and the close and get-started buttons, which are clicked through their EventTriggers.</summary>
		internal static GameObject Tour(string name, Type manager)
		{
			// The root holds the pages object and, beside it, the title, arrows and buttons.
			GameObject prefab = Scene.Prefab(name);
			// GetComponent is followed by a cast, so the manager type must be OnboardingManager or
			// derive from it; any other type throws InvalidCastException.
			var tour = (OnboardingManager)Scene.Child(prefab, name + "Pages", manager).GetComponent(manager);
			// Makes one state per page title key, named after the key and with no target objects.
			// States and pages therefore line up by index, and with no keys there are no pages.
			tour.States = tour.pageTitleTranslationKeys.Select(k => new OnboardingManager.OnboardingTargetState { Name = k, Objects = new OnboardingManager.OnbardingObjectTarget[0] }).ToArray();
			foreach (string key in tour.pageTitleTranslationKeys)
			{
				// Each page is an empty child named by its key, created in the same order as
				// States.
				Scene.Child(tour.gameObject, key);
			}
			// The title and the four controls are children of the tour root, not of the pages
			// object.
			tour.PageTitleText = Scene.Child(prefab, name + "Title", typeof(Text)).GetComponent<Text>();
			tour.ArrowLeftButton = Scene.Child(prefab, name + "Left", typeof(Image), typeof(EventTrigger));
			tour.ArrowRightButton = Scene.Child(prefab, name + "Right", typeof(Image), typeof(EventTrigger));
			tour.GetStartedButton = Scene.Child(prefab, name + "GetStarted", typeof(Image), typeof(EventTrigger));
			tour.GetStartedButtonImage = tour.GetStartedButton.GetComponent<Image>();
			tour.CloseButton = Scene.Child(prefab, name + "Close", typeof(Image), typeof(EventTrigger));
			tour.CloseButtonImage = tour.CloseButton.GetComponent<Image>();
			// The cast requires the close button's transform to be a RectTransform, and throws
			// otherwise.
			tour.CloseButtonTransform = (RectTransform)tour.CloseButton.transform;
			return Scene.FillAll(prefab);
		}
	}
}
