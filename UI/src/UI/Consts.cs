/*
 * Holds the shared constants for the UI. These are keys for saved settings, key strings for the
 * saved form of strips, instructions, parameters and comments, layout and timing values, mode
 * names, colors, and the nested ImageName table of sprite names. Two members compute a value:
 * SoundLevel maps a level in decibel-like units onto a step from 0 to 10, and
 * MaximumNumberOfHubConnections reads a platform flag on every access. Members declared const are
 * copied into calling code when it compiles, so changing one needs callers rebuilt. The static
 * readonly colors are set once when the class is first used. The plain static fields can be
 * reassigned by any code at runtime.
 */
using System.Threading;
using ZenvaRio;
using UnityEngine;

namespace UI
{
  /// <summary>
  /// Static, so it has no instances and no per-object state. Several string constants here and in
  /// ImageName hold the same text, yet they are separate members, so editing one does not update
  /// the other.
  /// </summary>
  public static class Consts
  {
    /// <summary>
    /// The string text, not the field name, is the key. A value saved under the old text is not
    /// found under new text, so renaming the text leaves earlier saved values unread.
    /// </summary>
    public const string GoldenCodeStorageKey = "lastEnteredCode";
    public const string EULAAcceptedStorageKey = "30dh5-sdfk23-asdf80as-2";

    /// <summary>
    /// Used as text, so it can be changed freely. No other member here depends on it.
    /// </summary>
    public const string DefaultNewSmartHubName = "LPF2 Smart Hub 2 I/O";

    /// <summary>
    /// 0.15625 is 10/64 and 0.765625 is 49/64, so both are held exactly as float and add to exactly
    /// 0.921875 (59/64). Keep new values in 64ths to keep that exactness.
    /// </summary>
    public const float CanvasCaptureY = 0.15625f;
    public const float CanvasCaptureYHeight = 0.765625f;

    /// <summary>
    /// The lerp span (0.25) is 0.05 longer than the interval (0.2). The two are independent
    /// constants, and changing one does not adjust the other.
    /// </summary>
    public const float VolumeLerpOverSeconds = 0.25f;
    public const float VolumeIntervalInSeconds = 0.2f;

    /// <summary>
    /// A string, unlike the int bounds below. "0" is not among the numbers 1 to 28 written as text,
    /// so it cannot collide with a numbered sound name built from that range.
    /// </summary>
    public const string UserRecordedSoundName = "0";
    public const int UserRecordingLength = 6;

    /// <summary>
    /// If both bounds are taken as inclusive, FirstSoundName through LastSoundName covers 28 names
    /// (28 - 1 + 1).
    /// </summary>
    public const int FirstSoundName = 1;
    public const int LastSoundName = 28;
    /// <summary>
    /// Equal to LastSoundName but declared on its own, so the background range can grow or shrink
    /// without moving the sound range.
    /// </summary>
    public const int LastDisplaybackgroundName = 28;

    /// <summary>
    /// An int count. A limit of 43 admits names of length 0 through 43 when checked with &lt;=, or
    /// up to 42 when checked with &lt;.
    /// </summary>
    public const int MaxProjectNameLength = 43;

    /// <summary>
    /// Two separate keys, so a language name and its code are stored and read independently.
    /// Clearing one leaves the other in place.
    /// </summary>
    public const string LanguageNameStorageKey = "LanguageName";
    public const string LanguageCodeStorageKey = "LanguageCode";

    /// <summary>
    /// Key strings for saved programs. Some contain spaces ("Strip Instructions"), so any reader or
    /// writer must match the text exactly, including the spaces and letter case.
    /// </summary>
    public const string KeyStripsArray                 = "Strips";
    public const string KeyStripObject                 = "Strip";
    public const string KeyStripInstructions            = "Strip Instructions";
    public const string KeyLoopInnerInstructions        = "Loop Inner Instructions";

    /// <summary>
    /// The array key and the per-item object key differ only by the plural "s" on the array key.
    /// Confusing the two changes which level of the saved data is addressed.
    /// </summary>
    public const string KeyDetachedParametersArray     = "DetachedParameters";
    public const string KeyDetachedParameterObject     = "DetachedParameter";

    public const string KeyCommentsArray               = "Comments";
    public const string KeyCommentObject               = "Comment";
    public const string KeyCommentValue                = "CommentValue";

    /// <summary>
    /// The generic field names hold text that begins with "Strip". Any code that reads or writes
    /// positions through these fields uses "Strip Position X" and "Strip Position Y", whatever kind
    /// of object it positions.
    /// </summary>
    public const string KeyObjectPositionX             = "Strip Position X";
    public const string KeyObjectPositionY             = "Strip Position Y";

    public const string KeyBlockMode                   = "Mode";
    public const string KeyPort                        = "Port";

    /// <summary>
    /// These are separate members from KeyStripObject and the others above. Each names one kind of
    /// entry, and they must stay distinct strings so entries of different kinds do not overwrite
    /// each other.
    /// </summary>
    public const string KeyInstructionObject           = "Instruction";
    public const string KeyParameterObject             = "Parameter";
    public const string KeyParameterType               = "ParameterType";

    public const string KeyInstructionType             = "InstructionType";
    /// <summary>
    /// "InstructionOnKey" differs from "InstructionType" in text. Keep the two unequal so both
    /// values can sit side by side under one object.
    /// </summary>
    public const string KeyInstructionOnKey            = "InstructionOnKey";

    public const string KeyParameterRawValue           = "RawValue";

    /// <summary>
    /// Port number and connector side are stored under different keys, so one port entry carries
    /// both values at once.
    /// </summary>
    public const string KeyHardwarePortNumber          = "PortNumber";
    public const string KeyHardwarePortConnectorSide   = "ConnectorSide";

    /// <summary>
    /// Both thresholds are 8 but are declared separately, so the volume and distance triggers can
    /// be tuned apart.
    /// </summary>
    public const int VolumeTriggerThreshold = 8;
    public const int DistanceSensorTriggerThreshold = 8;

    /// <summary>
    /// A float offset of 0.1 in world units along Z.
    /// </summary>
    public const float IconSpriteRendererZOffset = 0.1f;
    /// <summary>
    /// A multiplier of 1.15 adds 15 percent. For example, an offset of 2.0 becomes 2.0 × 1.15 =
    /// 2.3.
    /// </summary>
    public const float ParameterBlockPushOffsetMultiplier = 1.15f;

    public const float PaletteViewSmoothTime = 0.5f;

    /// <summary>
    /// An int count, so only whole numbers fit. Unlike the float timings around it, it cannot
    /// express fractions.
    /// </summary>
    public const int SnapFrameWaitDelay = 3;

    public const float TouchkeyboardWaitTimeout = 3f;

    /// <summary>
    /// Placeholder texts. One is letters and one is digits, which keeps text and integer parameters
    /// visibly different by default.
    /// </summary>
    public const string ParameterTextDefaultText    = "abc";
    public const string ParameterIntegerDefaultText = "123";

    /// <summary>
    /// Mode strings whose text matches ImageName.BlockIconDisplay* word for word. They stay
    /// separate constants, so changing one side breaks that match. The last three hold
    /// "DisplayLarger", "DisplaySmaller" and "DisplayHide", which is not what their field names
    /// suggest, so go by the text.
    /// </summary>
    public const string ModeDisplayAdd            = "DisplayAdd";
    public const string ModeDisplaySubtract       = "DisplaySubtract";
    public const string ModeDisplayDivide         = "DisplayDivide";
    public const string ModeDisplayMultiplication = "DisplayMultiplication";
    public const string ModeDisplayFullSize       = "DisplayLarger";
    public const string ModeDisplayMediumSize     = "DisplaySmaller";
    public const string ModeDisplayClosed         = "DisplayHide";

    /// <summary>
    /// ModeMotorLeft holds the counter-clockwise text and ModeMotorRight the clockwise text. The
    /// same two strings appear as ImageName.BlockIconMotorDirectionLeft and ...Right.
    /// </summary>
    public const string ModeMotorLeft  = "MotorCounterClockwise";
    public const string ModeMotorRight = "MotorClockwise";

    /// <summary>
    /// Six tilt modes whose text equals the matching ImageName.ParameterIconTilt* names.
    /// "TiltSensorChange" sits beside the five direction values as its own mode.
    /// </summary>
    public const string ModeTiltLeft      = "TiltSensorLeft";
    public const string ModeTiltRight     = "TiltSensorRight";
    public const string ModeTiltBackward  = "TiltSensorBackward";
    public const string ModeTiltForward   = "TiltSensorForward";
    public const string ModeTiltNeutral   = "TiltSensorNeutral";
    public const string ModeTiltChange    = "TiltSensorChange";

    /// <summary>
    /// Four distance modes with the same text as ImageName.ParameterIconDistance*.
    /// "DistanceSensorDefault" is a mode value of its own, not a missing value.
    /// </summary>
    public const string ModeDistanceDefault = "DistanceSensorDefault";
    public const string ModeDistanceCloser  = "DistanceSensorCloser";
    public const string ModeDistanceFurther = "DistanceSensorFurther";
    public const string ModeDistanceChange  = "DistanceSensorChange";

    /// <summary>
    /// Prefixes include the underscore. For example, UserSoundPrefix + "3" gives "UserClip_3", so
    /// callers should append only the suffix.
    /// </summary>
    public const string UserSoundPrefix  = "UserClip_";
    public const string ZoomLevelPrefix  = "ZoomLevel_";

    /// <summary>
    /// Returns an int from 0 to 10, the number of thresholds the input exceeds. Ten ascending
    /// checks each overwrite Level, so the last one that passes wins. Tracing -10: it passes -60
    /// through -12 (eight checks) and fails -8, giving 8. If the checks were reordered, a lower
    /// threshold tested later would overwrite a higher level.
    /// </summary>
    public static int SoundLevel( double PlaybackSound )
    {
      // Stays 0 for any input at or below -60. It also stays 0 for NaN, since every comparison
      // with NaN is false.
      var Level = 0;

      // The comparisons are strict. Exactly -60 gives 0 and -59.9 gives 1. In the same way,
      // exactly -57 stays at 1.
      if( PlaybackSound > -60 ) Level = 1;
      if( PlaybackSound > -57 ) Level = 2;
      if( PlaybackSound > -47 ) Level = 3;
      if( PlaybackSound > -38 ) Level = 4;
      if( PlaybackSound > -30 ) Level = 5;
      if( PlaybackSound > -23 ) Level = 6;
      if( PlaybackSound > -17 ) Level = 7;
      if( PlaybackSound > -12 ) Level = 8;
      // The literals -08 and -05 are plain decimal numbers, since C# has no octal literals.
      // Exactly -8 therefore stays at level 8.
      if( PlaybackSound > -08 ) Level = 9;
      // Any input above -5 returns 10, with no upper cap, so 0 or positive inputs also give 10.
      if( PlaybackSound > -05 ) Level = 10;
      
      return Level;
    }

    /// <summary>
    /// The getter checks the platform flag on every read and does not cache it. It returns 3 when
    /// the flag is true and 1 otherwise, so callers should not assume the value stays fixed if the
    /// flag can change.
    /// </summary>
    public static int MaximumNumberOfHubConnections
    {
      get { return LEGOPlatformUtils.Windows.UWP_IsUsingNativeSDK ? 3 : 1; }
    }

    /// <summary>
    /// Plain static fields, neither const nor readonly. Any code can reassign them at runtime, and
    /// other code then reads the new value, because these are not copied into callers when they
    /// compile.
    /// </summary>
    public static float DPILimit2x   = 200f;
    public static float SnapSpeedInSeconds = 0.1f;
    /// <summary>
    /// Starts with a space. Appended to "Name", it gives "Name Input Caret", so the base name must
    /// not already end in a space.
    /// </summary>
    public static string InputCaretPostFix = " Input Caret";
    /// <summary>
    /// A lookup key for a localized text, not the text itself.
    /// </summary>
    public static string DefaultProjectNameLocalizerKey = "LobbyDefaultProjectName";

    /// <summary>
    /// Built from Color32 bytes and converted to float Color by dividing each channel by 255. For
    /// example, 228 becomes about 0.894. Color is a struct and the field is readonly, so the value
    /// cannot be replaced and callers work on copies.
    /// </summary>
    public static readonly Color LightGrayColor                    = new Color32( 228, 228, 228, 255 );
    /// <summary>
    /// Same bytes (179) as LightGrayTextColor, but a separate field, so either can change without
    /// the other.
    /// </summary>
    public static readonly Color DarkGrayColor                     = new Color32( 179, 179, 179, 255 );
    public static readonly Color DarkerGrayColor                   = new Color32( 153, 153, 153, 255 );
    public static readonly Color BlueColor                         = new Color32( 41, 171, 226, 255 );
    public static readonly Color LanguageSelectionBlueColor        = new Color32( 28, 170, 228, 255 );

    /// <summary>
    /// Same bytes as ColorConnectionGrey (128, 128, 128, 255). The two are kept apart on purpose so
    /// each can change alone.
    /// </summary>
    public static readonly Color GrayTextColor                     = new Color32( 128, 128, 128, 255 );
    public static readonly Color LightGrayTextColor                = new Color32( 179, 179, 179, 255 );
    public static readonly Color DarkGrayTextColor                 = new Color32( 53, 53, 53, 255 );
    public static readonly Color BlueTextColor                     = new Color32( 43, 159, 217, 255 );
    public static readonly Color WhiteColor                        = new Color32( 255, 255, 255, 255 );
    public static readonly Color BlackColor                        = new Color32( 0, 0, 0, 255 );

    public static readonly Color WaveformOutsideColor              = new Color32( 224, 224, 224, 255 );
    public static readonly Color WaveformBackgroundColor           = new Color32( 240, 240, 240, 255 );
    /// <summary>
    /// Built from float channels rather than Color32. 251/255 ≈ 0.984, 149/255 ≈ 0.584, 0 and 1.0,
    /// which is the same as Color32(251, 149, 0, 255) after conversion.
    /// </summary>
    public static readonly Color WaveformUserClipOrangeColor       = new Color( 251f/255f, 149f/255f, 0f/255f, 255f/255f );
    public static readonly Color CaptureToolLivePreviewBackgroundColor = new Color32( 51, 51, 51, 255 );

    public static readonly Color LobbyButtonHighlightColor         = new Color32( 245, 245, 245, 255 );
    /// <summary>
    /// Black channels with alpha 102, and 102/255 is exactly 0.4. The visible gray comes only from
    /// blending black over whatever lies beneath.
    /// </summary>
    public static readonly Color TransparentGrayColor              = new Color32( 0, 0, 0, 102 );
    /// <summary>
    /// Alpha 128 gives about 0.502, so the selection tint lets the text behind it show through.
    /// </summary>
    public static readonly Color InputFieldSelectionColor          = new Color32( 168, 207, 255, 128 );
    public static readonly Color CaretColor                        = new Color32( 51, 51, 51, 255 );

    public static readonly Color ColorConnectionGreen              = new Color32( 0, 150, 62, 255 );
    public static readonly Color ColorConnectionGrey               = new Color32( 128, 128, 128, 255 );
    /// <summary>
    /// Alphas of 64 (about 0.251) and 5 (about 0.0196) give faint and nearly invisible forms of the
    /// base colors.
    /// </summary>
    public static readonly Color ColorConnectionFadedGrey          = new Color32( 128, 128, 128, 64 );
    public static readonly Color ColorConnectionFadedWhite         = new Color32( 255, 255, 255, 64 );
    public static readonly Color ColorConnectionTransparentWhite   = new Color32( 255, 255, 255, 5 );

    /// <summary>
    /// Bytes 49, 175, 225, which are close to, but not equal to, BlueColor (41, 171, 226).
    /// </summary>
    public static readonly Color ColorSettingsCheckmarkEnabled     = new Color32( 49, 175, 225, 255 );

    /// <summary>
    /// Sprite and asset names looked up by text. Most are const, while the ones at the end are
    /// plain static fields that code can reassign. Some entries share text, so renaming an asset
    /// may require changing several members.
    /// </summary>
    public static class ImageName
    {
      public const string OnboardingGetStartedButton             = "onboardingGetStartedButton";
      public const string OnboardingCloseButton                  = "onboardingCloseButton";
      public const string OnboardingPageButtonActive             = "onboardingActive";
      public const string OnboardingPageButtonInactive           = "onboardingpassive";

      /// <summary>
      /// These have a "Toggle" form, unlike the Onboarding pair above, which uses "active" and
      /// "passive".
      /// </summary>
      public const string TeacherOnboardingPageButtonActive      = "teacherOnboardingToggleActive";
      public const string TeacherOnboardingPageButtonInactive    = "teacherOnboardingToggleInactive";

      public const string LobbyProjectRenameInputField           = "lobbyProjectRenameInputField";
      public const string LobbyProjectNewIcon                    = "lobby_project_new_icon";
      public const string LobbyProjectImportIcon                 = "import";
      public const string LobbyBackgroundLogo                    = "lobbylogo";
      public const string LobbyProjectButtonBackground           = "lobby_project_background";
      public const string LobbyInfoButton                        = "LobbyInfoButton";
      public const string LobbyInfoButtonSelected                = "LobbyInfoButtonSelected";
      public const string LobbyExpandButton                      = "lobby_btn_expand";
      public const string LobbyButtonDuplicate                   = "lobby_btn_duplicate";
      public const string LobbySettingsDeleteAlllButton          = "lobbySettingsDeleteAlllButton";
      public const string LobbyExitButton                        = "lobby_btn_exit";
      public const string LobbyTeacherGuideIconDisabled          = "teacherGuideIconInactive";
      public const string LobbyTeacherGuideIconEnabled           = "teacherGuideIconActive";
      public const string LobbyPrivacyPolicyIcon                 = "lobbyprivacypolicy";
      public const string LobbyCookiePolicyIcon                  = "lobbycookiepolicy";

      public const string LobbySettingsTooltipIcon               = "LobbySettingsTooltipIcon";
      public const string LobbySettingsTooltipButtonClose        = "LobbySettingsTooltipButtonClose";
      public const string LobbySettingsTooltipBackground         = "settingsTooltipBackground";

      /// <summary>
      /// The enabled and disabled names differ only in their last word.
      /// </summary>
      public const string LobbySettingsIntroductionCheckmarkEnabled  = "CheckmarkBackgroundEnabled";
      public const string LobbySettingsIntroductionCheckmarkDisabled = "CheckmarkBackgroundDisabled";

      public const string LobbyGreyOnWhiteCirclesSolid           = "lobbyGreyOnWhiteCirclesSolid";
      public const string LobbyWhiteOnGreenCircles               = "lobbyWhiteOnGreenCircles";
      public const string LobbyTeacherResourcesButton            = "lobbyTeacherResourcesButton";
      public const string LobbyClassroomProjectsButton          = "lobbyClassroomProjectsButton";
      public const string LobbySnailIcon                         = "lobbySnailIcon";
      public const string LobbyYourFirstProjectButton            = "lobbyYourFirstProjectButton";

      /// <summary>
      /// Block naming parts are kept as short separate pieces rather than full names. The color
      /// words in the prefix text differ from the field names, so read the text.
      /// </summary>
      public const string BlockPrefixStart                       = "Start";
      public const string BlockPrefixHardwareOutput              = "BlockGreen";
      public const string BlockPrefixSmarkDeviceOutput           = "BlockRed";
      public const string BlockPrefixFlowControl                 = "BlockYellow";
      public const string LoopPrefix                             = "Loop";

      public const string ParameterPrefixSmartDeviceInput        = "ParameterBlue";
      public const string ParameterPrefixUserInput               = "ParameterBlueWhite";
      public const string ParameterPrefixHardwareInput           = "ParameterOrange";

      /// <summary>
      /// "WithPar" and "WithoutPar" differ only by "out", so a test for "WithPar" must not be a
      /// substring check, since "WithoutPar" does not contain it but similar text might.
      /// </summary>
      public const string BlockStateWithParameter                = "WithPar";
      public const string BlockStateWithoutParameter             = "WithoutPar";
      public const string BlockKeywordNormal                     = "";
      public const string BlockKeywordHighlight                  = "HighLight";
      public const string BlockKeywordLiftUp                     = "Liftup";
      /// <summary>
      /// "Palette" is a separate keyword from the normal, highlight and lift-up states above.
      /// </summary>
      public const string PaletteKeyword                         = "Palette";

      public const string DisplayBackgroundCornerTriangle         = "CornerTriangle";
      public const string DisplayBackgroundSelectedBackground     = "SelectedPics";
      public const string DisplayBackgroundUnselectedBackground   = "UnselectedPics";

      /// <summary>
      /// The same text as AudioRecordingButtonPlayback and AudioRecordingButtonStop below.
      /// </summary>
      public const string DisplayPlaybackStart                    = "Playback";
      public const string DisplayPlaybackStop                     = "Stop";

      public const string DetectedDeviceInputField                = "detectedDeviceInputBackground";

      public const string OpenConnectionCenterButton             = "OpenConnectionCenterButton";
      /// <summary>
      /// The inactive and connected names differ only in the middle word ("NotConnected" against
      /// "Connected").
      /// </summary>
      public const string OpenConnectionCenterButtonStatusInactive = "connectionCenterbuttonNotConnectedIcon";
      public const string OpenConnectionCenterButtonStatusConnected = "connectionCenterbuttonConnectedIcon";

      public const string ConnectDialogRenameButton              = "connectionHubDialogRenameHubButton";
      public const string ConnectDialogRenameCheck               = "connectDialogRenameAccept";
      public const string ConnectDialogFeatherBackground         = "connectionHubDialogFeatherFrame";
      public const string ConnectDialogConnectedBackground       = "connectionHubDialogConnectedFrame";
      public const string ConnectionHubDialogHighligthedFrame    = "connectionHubDialogHighligthedFrame";
      public const string ConnectDialogHubIcon                   = "connectionHubDialogFrameHubIcon";
      /// <summary>
      /// The text "icn_remove" does not follow this group's "connectionHubDialog" naming, so search
      /// for it by its text.
      /// </summary>
      public const string ConnectDialogConnectedDisconnect       = "icn_remove";

      /// <summary>
      /// Four battery names, numbered 0 to 3. Code that picks one by number must keep that number
      /// between 0 and 3.
      /// </summary>
      public const string ConnectDialogDeviceBattery0            = "Battery0";
      public const string ConnectDialogDeviceBattery1            = "Battery1";
      public const string ConnectDialogDeviceBattery2            = "Battery2";
      public const string ConnectDialogDeviceBattery3            = "Battery3";

      /// <summary>
      /// Levels 1 to 3 plus a separate error form of level 3. There is no level 0 name.
      /// </summary>
      public const string ConnectDialogConnectionLevel1          = "ConnectDialogConnectionLevel1";
      public const string ConnectDialogConnectionLevel2          = "ConnectDialogConnectionLevel2";
      public const string ConnectDialogConnectionLevel3          = "ConnectDialogConnectionLevel3";
      public const string ConnectDialogConnectionLevel3Error     = "ConnectDialogConnectionLevel3Error";
      
      public const string ConnectDialogBroadcastHand             = "ConnectDialogBroadcastHand";
      /// <summary>
      /// Numbered hub icons 1 and 2, kept apart from ConnectDialogHubIcon above, which has
      /// different text.
      /// </summary>
      public const string ConnectDialogHubIcon1                  = "ConnectDialogHubIcon1";
      public const string ConnectDialogHubIcon2                  = "ConnectDialogHubIcon2";
      public const string ConnectDialogDepairButton              = "ConnectDialogDepairButton";

      public const string ConnectionCenterTipHub                 = "connectionCenterTipHub";
      public const string ConnectionCenterTipHand                = "connectionCenterTipHand";
      public const string ConnectionCenterTipThumbsUpHand        = "connectionCenterTipThumbsUpHand";
      public const string ConnectionCenterRenameHintImage        = "smarthubRenameImage";

      /// <summary>
      /// Normal and highlight forms differ only in the suffix after the underscore.
      /// </summary>
      public const string ButtonStopNormal                       = "stopbutton_normal";
      public const string ButtonStopHighlight                    = "stopbutton_highlight";

      public const string BlockIconRun                           = "Play";

      /// <summary>
      /// Three variants that share the "BubbleComment" stem and differ by suffix: none, "Liftup"
      /// and "Palette".
      /// </summary>
      public const string BubbleComment                          = "BubbleComment";
      public const string BubbleCommentLiftUp                    = "BubbleCommentLiftup";
      public const string BubbleCommentPalette                   = "BubbleCommentPalette";

      /// <summary>
      /// The direction icons here hold the same text as ModeMotorLeft and ModeMotorRight above.
      /// </summary>
      public const string BlockIconMotorPower                    = "MotorSpeed";
      public const string BlockIconMotorOnFor                    = "MotorTime";
      public const string BlockIconMotorStop                     = "MotorStop";
      public const string BlockIconMotorDirectionLeft            = "MotorCounterClockwise";
      public const string BlockIconMotorDirectionRight           = "MotorClockwise";

      public const string BlockIconRGB                           = "RGBLight";

      public const string BlockIconSendMessage                   = "Envelope";
      public const string BlockIconStartOnMessage                = "Mailbox";
      /// <summary>
      /// The highlight form adds "Pressed" to the base name.
      /// </summary>
      public const string BlockIconStartAsGroup                  = "KeyboardKey";
      public const string BlockIconStartAsGroupHighlight         = "KeyboardKeyPressed";
      
      public const string BlockIconPlaySound                     = "Node";

      public const string BlockIconDisplayBackground             = "DisplayBackground";

      public const string BlockIconLoopArrow                     = "LoopWithoutParameter";
      
      public const string BlockIconWaitFor                       = "Hourglass";

      public const string GhostHand                              = "GhostHand";

      /// <summary>
      /// Each zoom control has a gray normal form and a blue selected form, which differ only in
      /// the last word.
      /// </summary>
      public const string ResetZoom                              = "icon_normal_gray";
      public const string ResetZoomSelected                      = "icon_normal_blue";
      public const string ZoomIn                                 = "icon_zoomin_gray";
      public const string ZoomInSelected                         = "icon_zoomin_blue";
      public const string ZoomOut                                = "icon_zoomout_gray";
      public const string ZoomOutSelected                        = "icon_zoomout_blue";
      
      /// <summary>
      /// "Display" is the base. The other names reuse the ModeDisplay* texts above.
      /// </summary>
      public const string BlockIconDisplay                       = "Display";
      public const string BlockIconDisplayAdd                    = "DisplayAdd";
      public const string BlockIconDisplayDivide                 = "DisplayDivide";
      public const string BlockIconDisplayMultiplication         = "DisplayMultiplication";
      public const string BlockIconDisplaySubtract               = "DisplaySubtract";
      public const string BlockIconDisplayLarger                 = "DisplayLarger";
      public const string BlockIconDisplaySmaller                = "DisplaySmaller";
      public const string BlockIconDisplayHide                   = "DisplayHide";

      public const string ParameterIconDistanceDefault           = "DistanceSensorDefault";
      public const string ParameterIconDistanceCloser            = "DistanceSensorCloser";
      public const string ParameterIconDistanceFurther           = "DistanceSensorFurther";
      public const string ParameterIconDistanceChange            = "DistanceSensorChange";
      
      public const string ParameterIconTiltLeft                  = "TiltSensorLeft";
      public const string ParameterIconTiltRight                 = "TiltSensorRight";
      public const string ParameterIconTiltBackward              = "TiltSensorBackward";
      public const string ParameterIconTiltForward               = "TiltSensorForward";
      public const string ParameterIconTiltNeutral               = "TiltSensorNeutral";
      public const string ParameterIconTiltChange                = "TiltSensorChange";

      public const string ParameterIconDisplayInput              = "DisplayInput";
      public const string ParameterIconRandomInput               = "Dice";
      public const string ParameterIconSoundSensor               = "SoundSensor";

      /// <summary>
      /// The ghost prefixes repeat BlockPrefixStart and LoopPrefix, but "Block" and "Parameter"
      /// here are shorter than the colored block prefixes.
      /// </summary>
      public const string GhostBlockPrefixRun                    = "Start";
      public const string GhostBlockPrefixBlock                  = "Block";
      public const string GhostBlockPrefixLoop                   = "Loop";
      public const string GhostParameterPrefix                   = "Parameter";
      public const string GhostPostfixKeyword                    = "Ghost";

      /// <summary>
      /// The tilt names use up, down, left, right and neutral, unlike the forward and backward
      /// wording of the tilt modes.
      /// </summary>
      public const string PortImageViewDistance                  = "icn_small_distance";
      public const string PortImageViewMotor                     = "icn_small_motor";
      public const string PortImageViewQuestionMark              = "Questionmark";
      public const string PortImageViewTiltNeutral               = "icn_small_tilt_neutral";
      public const string PortImageViewTiltDown                  = "icn_small_tilt_down";
      public const string PortImageViewTiltUp                    = "icn_small_tilt_up";
      public const string PortImageViewTiltLeft                  = "icn_small_tilt_left";
      public const string PortImageViewTiltRight                 = "icn_small_tilt_right";

      /// <summary>
      /// The refresh button has inactive and normal forms. The close button has only a normal form.
      /// </summary>
      public const string ConnectHubDialogRefreshButtonInactive  = "btn_reload_inactive";
      public const string ConnectHubDialogRefreshButtonNormal    = "btn_reload_normal";
      public const string ConnectHubDialogCloseButtonNormal      = "ConnectHubDialogCloseButtonNormal";
      
      public const string GenericDialogIconBackground            = "Rectangle";
      public const string GenericDialogBackground                = "genericDialogBackground";
      public const string GenericDialogAcceptButton              = "genericDialogAcceptButton";
      public const string GenericDialogCancelButton              = "genericDialogCancelButton";
      /// <summary>
      /// Holds the same text as ConnectHubDialogCloseButtonNormal, so both point at one asset.
      /// </summary>
      public const string GenericDialogCloseIcon                 = "ConnectHubDialogCloseButtonNormal";
      public const string GenericDialogGreenAcceptButton         = "genericDialogGreenAcceptButton";

      /// <summary>
      /// Several pairs here share text: Record and OnRecord, Playback and OnPlayback, Stop and
      /// OnStop, and Delete and OnDelete, so both states show the same asset.
      /// AudioRecordingSliderLeft holds "SliderHandleRight" and AudioRecordingSliderRight holds
      /// "SliderHandleLeft".
      /// </summary>
      public const string AudioRecordingDialogIcon               = "TopBarMicrophoneActive";
      public const string AudioRecordingButtonRecord             = "Record";
      public const string AudioRecordingButtonOnRecord           = "Record";
      public const string AudioRecordingButtonPlayback           = "Playback";
      public const string AudioRecordingButtonOnPlayback         = "Playback";
      public const string AudioRecordingButtonOnStop             = "Stop";
      public const string AudioRecordingButtonStop               = "Stop";
      public const string AudioRecordingSliderLeft               = "SliderHandleRight";
      public const string AudioRecordingSliderRight              = "SliderHandleLeft";
      public const string AudioRecordingButtonDelete             = "Trash";
      public const string AudioRecordingButtonOnDelete           = "Trash";

      public const string HardwareAddressingCellInternalBackground = "HardwareAddressingCellInternalBackground";
      public const string HardwareAddressingCellMultiBackground  = "HardwareAddressingCellMultiBackground";
      /// <summary>
      /// The six index names are the prefix followed by two digits. The first digit runs from 1 to
      /// 3 and the second from 1 to 2, giving 3 × 2 = 6 names.
      /// </summary>
      public const string ImagePrefixHardwareAddressingIndex     = "hw_adr_";
      public const string HardwareAddressingIndex11              = "hw_adr_11";
      public const string HardwareAddressingIndex12              = "hw_adr_12";
      public const string HardwareAddressingIndex21              = "hw_adr_21";
      public const string HardwareAddressingIndex22              = "hw_adr_22";
      public const string HardwareAddressingIndex31              = "hw_adr_31";
      public const string HardwareAddressingIndex32              = "hw_adr_32";

      /// <summary>
      /// The same digit pattern as the addressing names, and each also has a form ending in
      /// "_highlight". The field names vary between "Highlight" and "HighLight", but the text is
      /// the same across all six.
      /// </summary>
      public const string ImagePrefixHubIndex                    = "hub_index_";
      public const string PortImageHubIndex11                    = "hub_index_11";
      public const string PortImageHubIndexHighlight11           = "hub_index_11_highlight";
      public const string PortImageHubIndex12                    = "hub_index_12";
      public const string PortImageHubIndexHighLight12           = "hub_index_12_highlight";
      public const string PortImageHubIndex21                    = "hub_index_21";
      public const string PortImageHubIndexHighLight21           = "hub_index_21_highlight";
      public const string PortImageHubIndex22                    = "hub_index_22";
      public const string PortImageHubIndexHighLight22           = "hub_index_22_highlight";
      public const string PortImageHubIndex31                    = "hub_index_31";
      public const string PortImageHubIndexHighLight31           = "hub_index_31_highlight";
      public const string PortImageHubIndex32                    = "hub_index_32";
      public const string PortImageHubIndexHighLight32           = "hub_index_32_highlight";

      /// <summary>
      /// Thirteen keys (add/subtract, delete, dot and the ten digits), each with a Normal and a
      /// Pushed name, for 26 names in all.
      /// </summary>
      public const string KeyboardAddSubtractNormal              = "KeyboardAddSubtractNormal";
      public const string KeyboardAddSubtractPushed              = "KeyboardAddSubtractPushed";
      public const string KeyboardDeleteNormal                   = "KeyboardDeleteNormal";
      public const string KeyboardDeletePushed                   = "KeyboardDeletePushed";
      public const string KeyboardDotNormal                      = "KeyboardDotNormal";
      public const string KeyboardDotPushed                      = "KeyboardDotPushed";
      public const string KeyboardEightNormal                    = "KeyboardEightNormal";
      public const string KeyboardEightPushed                    = "KeyboardEightPushed";
      public const string KeyboardFiveNormal                     = "KeyboardFiveNormal";
      public const string KeyboardFivePushed                     = "KeyboardFivePushed";
      public const string KeyboardFourNormal                     = "KeyboardFourNormal";
      public const string KeyboardFourPushed                     = "KeyboardFourPushed";
      public const string KeyboardNineNormal                     = "KeyboardNineNormal";
      public const string KeyboardNinePushed                     = "KeyboardNinePushed";
      public const string KeyboardOneNormal                      = "KeyboardOneNormal";
      public const string KeyboardOnePushed                      = "KeyboardOnePushed";
      public const string KeyboardSevenNormal                    = "KeyboardSevenNormal";
      public const string KeyboardSevenPushed                    = "KeyboardSevenPushed";
      public const string KeyboardSixNormal                      = "KeyboardSixNormal";
      public const string KeyboardSixPushed                      = "KeyboardSixPushed";
      public const string KeyboardThreeNormal                    = "KeyboardThreeNormal";
      public const string KeyboardThreePushed                    = "KeyboardThreePushed";
      public const string KeyboardTwoNormal                      = "KeyboardTwoNormal";
      public const string KeyboardTwoPushed                      = "KeyboardTwoPushed";
      public const string KeyboardZeroNormal                     = "KeyboardZeroNormal";
      public const string KeyboardZeroPushed                     = "KeyboardZeroPushed";

      /// <summary>
      /// Eleven colors, each with a Selected name that is the Unselected name plus "Pushed". The
      /// Blue fields hold "Cyan" text.
      /// </summary>
      public const string ColorAdornerWhiteSelected              = "RGBAdornersWhitePushed";
      public const string ColorAdornerWhiteUnselected            = "RGBAdornersWhite";
      public const string ColorAdornerRedSelected                = "RGBAdornersRedPushed";
      public const string ColorAdornerRedUnselected              = "RGBAdornersRed";
      public const string ColorAdornerOrangeSelected             = "RGBAdornersOrangePushed";
      public const string ColorAdornerOrangeUnselected           = "RGBAdornersOrange";
      public const string ColorAdornerYellowSelected             = "RGBAdornersYellowPushed";
      public const string ColorAdornerYellowUnselected           = "RGBAdornersYellow";
      public const string ColorAdornerLimeGreenSelected          = "RGBAdornersLimeGreenPushed";
      public const string ColorAdornerLimeGreenUnselected        = "RGBAdornersLimeGreen";
      public const string ColorAdornerGreenSelected              = "RGBAdornersGreenPushed";
      public const string ColorAdornerGreenUnselected            = "RGBAdornersGreen";
      public const string ColorAdornerBlueSelected               = "RGBAdornersCyanPushed";
      public const string ColorAdornerBlueUnselected             = "RGBAdornersCyan";
      public const string ColorAdornerDarkBlueSelected           = "RGBAdornersDarkBluePushed";
      public const string ColorAdornerDarkBlueUnselected         = "RGBAdornersDarkBlue";
      public const string ColorAdornerPurpleSelected             = "RGBAdornersPurplePushed";
      public const string ColorAdornerPurpleUnselected           = "RGBAdornersPurple";
      public const string ColorAdornerMagentaSelected            = "RGBAdornersMagentaPushed";
      public const string ColorAdornerMagentaUnselected          = "RGBAdornersMagenta";
      public const string ColorAdornerBlackSelected              = "RGBAdornersBlackPushed";
      public const string ColorAdornerBlackUnselected            = "RGBAdornersBlack";

      public const string TopbarButtonGotoLobby                  = "TopBarHome";

      /// <summary>
      /// "_PointFiltering" is part of the asset name text and must stay in it for the lookup to
      /// match.
      /// </summary>
      public const string WebViewCanvasBackground                = "TopBarWebBG_PointFiltering";
      public const string TopBarButtonDivider                    = "DividerIndent_PointFiltering";

      public const string TopbarButtonMicrophone                 = "TopBarMicrophone";
      public const string TopbarButtonMicrophoneActive           = "TopBarMicrophoneActive";

      public const string TopBarSDTButtonDivider                 = "TopBarButtonDivider_PointFiltering";

      public const string TopbarButtonLibrary                    = "TopBarBooks";
      public const string TopbarButtonLibrarySelected            = "TopBarBooksActive";

      public const string TopbarButtonGroupBackground            = "TopBarBG_PointFiltering";
      public const string TopbarButtonLibrarySubButton           = "TopBarBookNormal";
      public const string TopbarButtonLibrarySubButtonActive     = "TopBarBookActive";

      public const string TopbarButtonModel                      = "TopBarSettings";
      public const string TopbarButtonModelSelected              = "TopBarSettingsActive";
      public const string TopbarButtonModelSubButton1            = "TopBarBlockNormal";
      public const string TopbarButtonModelSubButton1Active      = "TopBarBlockActive";
      public const string TopbarButtonModelSubButton2            = "TopBarPlayNormal";
      public const string TopbarButtonModelSubButton2Active      = "TopBarPlayActive";

      public const string TopbarButtonCaptureTool                = "TopBarCamera";
      public const string TopbarButtonCaptureToolSelected        = "TopBarCameraActive";
      public const string TopbarButtonCaptureToolCamera          = "capture_toggle_icn_picture";
      public const string TopbarButtonCaptureToolCameraOn        = "capture_toggle_icn_picture_on";
      public const string TopbarButtonCaptureToolVideo           = "capture_toggle_icn_video";
      public const string TopbarButtonCaptureToolVideoOn         = "capture_toggle_icn_video_on";
      public const string TopbarButtonCaptureToolScreenshot      = "capture_toggle_icn_screenshot";
      public const string TopbarButtonCaptureToolScreenshotOn    = "capture_toggle_icn_screenshot_on";

      public const string TopbarButtonStudentDocumentationTool   = "TopBarNote";
      public const string TopbarButtonStudentDocumentationToolSelected   = "TopBarNoteActive";

      /// <summary>
      /// The Student Documentation Tool buttons use "Default" and "Select" suffixes. The lock pair
      /// is instead two separate words, "Lock" and "Unlock".
      /// </summary>
      public const string TopbarButtonSDTAddPage                 = "AddDefault";
      public const string TopbarButtonSDTAddPageSelected         = "AddSelect";
      public const string TopbarButtonSDTTemplate                = "TabsDefault";
      public const string TopbarButtonSDTTemplateSelected        = "TabsSelect";
      public const string TopbarButtonSDTDeletePage              = "Remove";
      public const string TopbarButtonSDTDeletePageSelected      = "RemoveSelect";
      public const string TopbarButtonSDTExport                  = "Export";
      public const string TopbarButtonSDTExportSelected          = "ExportSelect";
      public const string TopbarButtonSDTLocked                  = "Lock";
      public const string TopbarButtonSDTUnlocked                = "Unlock";

      /// <summary>
      /// "Rectangle 3" contains a space and must match exactly.
      /// </summary>
      public const string BackgroundCaptureToolPane              = "Rectangle 3";
      public const string ButtonCaptureImage                     = "Oval";
      public const string ButtonCameraFlipImage                  = "Flip_icon";
      public const string ButtonCameraPreview                    = "capture_toggle_selection";
      public const string BackgroundCaptureToolLastPreview       = "capture_preview_background";

      /// <summary>
      /// The field name reads "Executation", but only the text "TopBarStop" matters.
      /// </summary>
      public const string TopbarButtonHaltExecutation            = "TopBarStop";

      public const string TopbarButtonHelp                       = "TopBarHelp";
      public const string TopbarButtonHelpSelected               = "TopBarHelpActive";

      /// <summary>
      /// From here on the fields are static strings, not const. They can be reassigned at runtime,
      /// and other code sees the change.
      /// </summary>
      public static string GenericButtonFrame                    = "splice";

      public static string StartupLogo                           = "startupLogo";
      public static string StartupGoldenCodeSubmitButton         = "StartupSubmitButton";

      public static string LoadingScreenIcon                     = "loadingScreenIcon";
      public static string LoadingScreenIconAntenna              = "loadingScreenIconAntenna";
      public static string LoadingScreenIconEye                  = "loadingScreenIconEye";
      public static string LoadingScreenModelBackground          = "modelLoadingBackground";

      public static string ConnectPanelIcon                      = "hubPlus";
      public static string RecordPanelIcon                       = "microphone";
    }

    /// <summary>
    /// Canvas is 0 and later members take the next numbers (Views 1, Palette 2). Inserting a member
    /// before the end shifts every later value by one.
    /// </summary>
    public enum SortingOrder
    {
      Canvas = 0,
      Views,
      Palette,
    }
  }
}
