/*
 * String names shared with web content. Names starting with MessageType give a message's type, Key
 * names a field inside a message, and Value gives one allowed value of such a field; only the
 * string values, not the constant names, travel between the app and the page.
 */
namespace Content
{
    public static class WebViewMessageDefinitions
    {
        /// <summary>
        /// Each value here is a const, so C# copies it into every referencing assembly at compile
        /// time; changing a string means rebuilding those callers and updating the web content that
        /// sends or expects it.
        /// </summary>
        public const string MessageTypeNavigateToLobby = "NavigateToLobby";
        public const string MessageTypeUpdateReturnURL = "UpdateReturnURL";
        public const string KeyReturnUrl = "URL";
        public const string ViewLoadingComplete = "ViewLoadingComplete";
        public const string KeyViewId = "ViewId";
        public const string MessageTypeUpdateButtonState = "UpdateButtonState";
        /// <summary>
        /// Enabling and disabling a button use two distinct keys rather than two values of one key.
        /// </summary>
        public const string KeyButtonStateEnable = "EnableButton";
        public const string KeyButtonStateDisable = "DisableButton";
        public const string MessageTypeUpdateWebviewSize = "UpdateWebViewSize";
        public const string KeySize = "Size";
        public const string ValueSizeFull = "Full";
        public const string ValueSizeHalf = "Half";
        public const string ValueSizeThreeQuater = "Quarter";
        public const string MessageTypeShowMediaPicker = "ShowMediaPicker";
        /// <summary>
        /// The text "Type" is also the value of KeyExportType, so a bare "Type" field means media
        /// type or export type only according to the message type it arrives with.
        /// </summary>
        public const string KeyMediaPickerType = "Type";
        /// <summary>
        /// "Image" is also the text of ValueExportTypeImage, so the two constants compare equal as
        /// strings.
        /// </summary>
        public const string ValueMediaTypeImage = "Image";
        public const string ValueMediaTypeVideo = "Video";
        public const string KeyMediaPickerPositionX = "PositionX";
        public const string KeyMediaPickerPositionY = "PositionY";
        public const string KeyMediaPickerIdentifier = "ElementID";
        public const string MessageTypeDeleteMedia = "DeleteMedia";
        public const string KeyMediaPath = "Path";
        public const string MessageTypeContentInteraction = "ContentInteraction";
        public const string KeyContentInteractionType = "InteractionType";
        public const string ValueContentInteractionClicked = "Clicked";
        /// <summary>
        /// The text sent for these constants is their value, not their name; for example,
        /// MessageTypeSDTDataPath goes over the wire as "ApplicationDataPath".
        /// </summary>
        public const string MessageTypeSDTDataPath = "ApplicationDataPath";
        public const string MessageTypeProjectDataPath = "ProjectDataPath";
        public const string MessageTypeCurrentLocationRequest = "CurrentLocationRequest";
        public const string MessageTypeSDTLoadProject = "LoadProject";
        public const string MessageTypeSDTLockedStatus = "LockedStatus";
        public const string MessageTypeLanguage = "Language";
        public const string KeyLanguageType = "Request";
        public const string ValueLanguage = "Current";
        public const string MessageTypeConnectionCenter = "ShowConnectionCenter";
        public const string MessageTypeBlockDragHint = "ShowBlockDragHint";
        public const string MessageTypeFormatAdorner = "FormatAdorner";
        public const string KeyFormatAdornerState = "State";
        public const string ValueFormatAdornerShow = "Show";
        public const string ValueFormatAdornerHide = "Hide";
        public const string MessageTypeAnalyticEvent = "AnalyticEvent";
        public const string KeyAnalyticEventEnter = "Entered";
        public const string MessageTypeAnalyticStateHelp = "AnalyticStateHelp";
        public const string KeyAnalyticEventHelpSection = "Section";
        public const string MessageTypeAnalyticStateProjectLibrary = "AnalyticStateProjectLibrary";
        public const string MessageTypeAnalyticStateModelLibrary = "AnalyticStateModelLibrary";
        public const string MessageTypeAnalyticStateProgramLibrary = "AnalyticStateProgramLibrary";
        public const string MessageTypeAnalyticStateSDT = "AnalyticStateSDT";
        public const string MessageTypeAnalyticOpenProject = "AnalyticOpenProject";
        public const string MessageTypeAnalyticProjectChangePage = "AnalyticProjectChangePage";
        /// <summary>
        /// This key and KeyAnalyticEventProjectChangePage both hold "Name", and both page keys hold
        /// "Page", so either constant of a pair reads the same field.
        /// </summary>
        public const string KeyAnalyticEventOpenProjectName = "Name";
        public const string KeyAnalyticEventProjectChangePage = "Name";
        public const string KeyAnalyticEventOpenProjectPage = "Page";
        public const string MessageTypeAnalyticOpenTeacherAssistant = "AnalyticOpenTeacherAssistant";
        public const string MessageTypeAnalyticPlayProjectVideo = "AnalyticPlayProjectVideo";
        public const string KeyAnalyticEventPlayVideoId = "Id";
        public const string MessageTypeAnalyticOpenBuildingInstructions = "AnalyticOpenBuildingInstructions";
        public const string KeyAnalyticEventOpenInstructionsPage = "Page";
        public const string MessageTypeExport = "Export";
        public const string KeyExportType = "Type";
        public const string ValueExportTypeImage = "Image";
        public const string ValueExportTypePDF = "PDF";
        public const string MessageTypePlayVideo = "PlayVideo";
        public const string MessageTypeNoOp = "NoOp";
        public const string MessageTypeAudioRecorded = "AudioRecorded";
        public const string MessageTypeAudioVolume = "AudioVolume";
        public const string KeyAudioDataURL = "AudioDataURL";
        public const string KeyAudioVolumeValue = "AudioVolumeValue";
        public const string MessageTypeCaptureImage = "CaptureImage";
        public const string KeyImageFilePath = "ImageFilePath";
        public const string KeyCaptureImageCancelled = "CaptureImageCancelled";
        public const string MessageTypeStopVideoRecording = "StopVideoRecording";
        public const string KeyVideoFilePath = "VideoFilePath";
        public const string KeyVideoRecordingCancelled = "VideoRecordingCancelled";
        public const string MessageTypeFileSelectedFromPicker = "FileSelectedFromPicker";
        public const string KeyFilePath = "FilePath";
        public const string KeyMimeType = "MimeType";
        public const string MessageTypeKillswitchReponse = "KillswitchResponse";
        public const string KeyReponseError = "ReponseError";
        public const string KeyData = "Data";
        public const string KeyResponseHeader = "ResponseHeader";
        public const string MessageTypePauseUnpause = "PauseUnpause";
        public const string KeyPause = "Pause";
        /// <summary>
        /// The four PlatformInfo keys that follow are lower camel case ("systemCpu",
        /// "platformInfo", "systemMemory", "language"), unlike the PascalCase keys above, and must
        /// be matched exactly as written.
        /// </summary>
        public const string PlatformInfo = "PlatformInfo";
        public const string PlatformInfoCpuKey = "systemCpu";
        public const string PlatformInfoKey = "platformInfo";
        public const string PlatformInfoMemoryKey = "systemMemory";
        public const string PlatformInfoLanguageKey = "language";
    }
}
