using System;
using System.Collections;
using System.Collections.Generic;
using ArabicSupport;
using BTKeyboardDetection;
using Content;
using Execution;
using ZenvaRio;
using Messaging;
using Model;
using Model.Persistence;
using Model.Project;
using UI;
using UI.CanvasInput;
using UI.Lobby;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using Utils;
using Views;

namespace Managers
{
	/// <summary>
	/// The App Manager is a singleton monobehaviour that is global to the entire app.
	/// It holds references to other top level manager classes, handles saving and
	/// loading projects, and keeps track of the application mode.
	/// </summary>
	public class AppManager : MonoBehaviour
	{
		public List<PrefabPlatformSetting> PrefabPlatformSettings = new List<PrefabPlatformSetting>();
		public GameObject SnapRuleManagerPrefab;
		public GameObject ViewManagerPrefab;
		public GameObject InstructionViewFactoryPrefab;
		public GameObject InstructionBlockViewFactoryPrefab;
		public GameObject ParameterBlockViewFactoryPrefab;
		public GameObject CommentBlockViewFactoryPrefab;
		public GameObject PaletteViewFactoryPrefab;
		public GameObject GhostViewManagerPrefab;
		public GameObject DispatcherPrefab;
		public GameObject AudioManagerPrefab;

		/// <summary>
		/// A singleton accessor for finding the AppManager. Ideally there should be only one, but in
		/// situations where there are multiple initializable entry points (ie, an exe and an apk),
		/// this will take the first one to get created. Any extra ones will destroy themselves, and thus
		/// this should never be assigned twice (until it is destroyed and removed from the scene).
		/// </summary>
		public static AppManager Instance { get; private set; }

		public SnapRuleManager SnapRuleManager { get; private set; }
		public ViewManager ViewManager { get; private set; }
		public InstructionViewFactory InstructionViewFactory { get; private set; }
		public InstructionBlockViewFactory InstructionBlockViewFactory { get; private set; }
		public ParameterBlockViewFactory ParameterBlockViewFactory { get; private set; }
		public CommentBlockViewFactory CommentBlockViewFactory { get; private set; }
		public PaletteViewFactory PaletteViewFactory { get; private set; }
		public GhostViewManager GhostViewManager { get; private set; }
		public Dispatcher Dispatcher { get; private set; }
		public AudioManager AudioManager { get; private set; }
		public GhostHandAssistantManager GhostHandAssistantManager { get; private set; }
		public ILEGODeviceManager LEGODeviceManager { get; private set; }
		public IBTKeyboardDetectionManager BTKeyboardDetectionManager { get; private set; }
		public ExecutionEngine ExecutionEngine { get; private set; }
		public string Version { get; private set; }
		public Guid CurrentProjectID = Guid.Empty;

		private void OnDestroy()
		{
			Debug.Log("AppManager destroyed!");
		}

		public enum WeDoPlatform
		{
			Unknown,
			WindowsStoreApp,
			UniveralWindowsPackage,
			Windows7Desktop,
			Android,
			iOS,
			OSX,
			ChromeOS,
			Windows10Desktop
		}

		[Serializable]
		public struct PrefabPlatformSetting
		{
			public string Name;
			public GameObject Prefab;
			public List<AppManager.WeDoPlatform> CompatiblePlatforms;
		}

		public static WeDoPlatform CurrentWeDoPlatform
		{
			get
			{
				if (PlatformDefines.IsAndroidApp())
				{
					return WeDoPlatform.Android;
				}
				if (PlatformDefines.IsIosApp())
				{
					return WeDoPlatform.iOS;
				}
				if (PlatformDefines.IsStandaloneOSXApp())
				{
					return WeDoPlatform.OSX;
				}
				if (PlatformDefines.IsWindowsUWP())
				{
					return WeDoPlatform.UniveralWindowsPackage;
				}
				if (PlatformDefines.IsWindows10DesktopApp())
				{
					return WeDoPlatform.Windows10Desktop;
				}
				if (PlatformDefines.IsWindows7DesktopApp())
				{
					return WeDoPlatform.Windows7Desktop;
				}
				if (PlatformDefines.IsWindowsStoreApp())
				{
					return WeDoPlatform.WindowsStoreApp;
				}
				if (PlatformDefines.IsChromeApp())
				{
					return WeDoPlatform.ChromeOS;
				}
				return WeDoPlatform.Unknown;
			}
		}

		private bool ShowWebViewOnFocusChange { get; set; }

		public delegate void ApplicationModeChangedDelegate(ApplicationMode newMode);

		public ApplicationModeChangedDelegate OnApplicationModeChanged;

		private ApplicationMode applicationMode = ApplicationMode.Startup;

		public ApplicationMode ApplicationMode
		{
			get { return applicationMode; }
		}

		public void SetApplicationMode(ApplicationMode value)
		{
			if (applicationMode != value)
			{
				switch (value)
				{
					case ApplicationMode.Lobby:
						AnalyticsLogger.Instance.AddAdobeLoggerAction(() => AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.Navigation.OpenLobby());
						break;
					case ApplicationMode.Programming:
						AnalyticsLogger.Instance.AddAdobeLoggerAction(() => AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.Navigation.OpenCanvas());
						break;
				}

				applicationMode = value;
				if (OnApplicationModeChanged != null)
				{
					OnApplicationModeChanged(applicationMode);
				}
			}
		}

		private Coroutine delayedSaveCoroutine = null;
		private Coroutine projectSaverCoroutine = null;

		public string CurrentProjectSavePath
		{
			get
			{
				// With no current project, each read gives a path for a new random id, so two
				// reads never match.
				return (this.CurrentProjectID != Guid.Empty ?
				        PersisterUtilities.GetProjectDataDirectoryPath(CurrentProjectID) :
				        PersisterUtilities.GetProjectDataDirectoryPath(Guid.NewGuid()));
			}
		}
		public string CurrentProjectSavePathRelative
		{
			get
			{
				return (this.CurrentProjectID != Guid.Empty ?
				        PersisterUtilities.GetProjectDataDirectoryPath(CurrentProjectID, true) :
				        PersisterUtilities.GetProjectDataDirectoryPath(Guid.NewGuid(), true));
			}
		}

		public void ObligatoryStartupComplete()
		{
			SetApplicationMode(ApplicationMode.Lobby);
		}

		/// <summary>
		/// When the focus changed back to the application, the webview related to the Student Documentation Tool
		/// appeared above all other content, like the Splash Screen and the Loading Screen. The webview will be
		/// set to visible by the Webview instance as soon as the webview is loaded. So we need to hide it again.
		/// </summary>
		/// <param name="focusStatus">If set to <c>true</c> when the application focus is set.</param>
		void OnApplicationFocus(bool focusStatus)
		{
			// Shows the webview again only when focus returns after a pause hid it.
			if (focusStatus && ShowWebViewOnFocusChange && ShowWebViewOnFocusChange)
			{
				TopBar.Instance.WebViewManager.Show();
				ShowWebViewOnFocusChange = false;
			}
		}

		public void LoadClassroomProjectsAndGotoProgramming()
		{
			AnalyticsLogger.Instance.AddAdobeLoggerAction(() =>
				AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("lobby.classroomProjects", new Dictionary<string, object>()));

			StartCoroutine(LoadQuickStartProjectAndGotoProgrammingCoroutine());
		}

		public void LoadGlowingSnailProjectAndGotoProgramming()
		{
			AnalyticsLogger.Instance.AddAdobeLoggerAction(() =>
				AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("lobby.glowingSnail", new Dictionary<string, object>()));

			StartCoroutine(LoadQuickStartProjectAndGotoProgrammingCoroutine("50073bec-7b47-4014-b7f3-1c6fd174c113"));
		}

		public void LoadProjectAndGotoProgramming(Guid projectID)
		{
			StartCoroutine(LoadProjectDataAndGotoProgrammingWithLoadScreenCoroutine(projectID));
		}

		private void OnViewLoadingCompleted(string viewId)
		{
			// Load views only end the load screen once the app is in Programming; lobby loads
			// leave it as it is.
			if (Instance.ApplicationMode == ApplicationMode.Programming)
			{
				// Allow (but not force) showing of the webview
				TopBar.Instance.AllowShowingWebView();
				LoadScreen.Instance.ShowLoadingBackground(LoadScreen.LoadScreenMode.Off);
			}
		}

		/// <summary>
		/// With the default null projectId, ShowLibraryProjects gets null; the glowing snail entry
		/// passes its own id.
		/// </summary>
		private IEnumerator LoadQuickStartProjectAndGotoProgrammingCoroutine(string projectId = null)
		{
			// This coroutine takes current quick start project and load it, but it will do so by
			// assigning a new project ID in the process to not collide with the old project ID.

			// This allows the quick start project to be loaded multiple times.
			LoadScreen.Instance.ShowLoadingBackground(LoadScreen.LoadScreenMode.Fullscreen, immediate: true);
			// One frame lets the fullscreen load screen draw before the blocking load begins.
			yield return null;

			// Create new project
			Guid userProjectId = Guid.NewGuid();
			// A new project id is used every time, so loading a quick start project more than once
			// never overwrites an earlier copy.
			LobbyManager.Instance.CreateNewProject(userProjectId, null);

			// Wait last for project file to be written to disk before proceeding loading the project
			yield return new WaitUntil(() => IOUtil.File.Exists(PersisterUtilities.GetProjectFilePath(userProjectId)));

			// Load project data canvas and start programming mode
			yield return LoadProjectDataAndGotoProgrammingCoroutine(userProjectId);

			// A failed load has gone back to the lobby: the load screen goes and no library opens.
			if (ApplicationMode != ApplicationMode.Programming)
			{
				LoadScreen.Instance.ShowLoadingBackground(LoadScreen.LoadScreenMode.Off);
				yield break;
			}

			// Open library projects panel with the glowing sail
			TopBar.Instance.ShowLibraryProjects(projectId);
		}

		private IEnumerator LoadProjectDataAndGotoProgrammingWithLoadScreenCoroutine(Guid projectID)
		{
			// Disable input and stop other tasks
			LoadScreen.Instance.ShowLoadingBackground(LoadScreen.LoadScreenMode.Fullscreen, immediate: true);

			yield return null;

			// Load project data canvas and start programming mode
			yield return LoadProjectDataAndGotoProgrammingCoroutine(projectID);

			// Allow input and resume tasks
			LoadScreen.Instance.ShowLoadingBackground(LoadScreen.LoadScreenMode.Off);
		}

		/// <summary>
		/// Holds no yield, so the whole load runs synchronously inside the caller's frame and the
		/// method returns null; a caller that yields on it waits one frame afterwards.
		/// </summary>
		private IEnumerator LoadProjectDataAndGotoProgrammingCoroutine(Guid projectID)
		{
			ExtDebug.Log("Going to programming view for project with guid: " + projectID);
			// Drops any stale handle from an earlier save, since a new project is about to become
			// current.
			projectSaverCoroutine = null;

			try
			{
				// Set before anything else because the sound, zoom and save paths below all read
				// CurrentProjectID rather than the parameter.
				CurrentProjectID = projectID;
				// Marks the transition so that code listening for the mode change, or checking for
				// Programming, does not treat the canvas as ready while it is still being rebuilt.
				SetApplicationMode(ApplicationMode.LobbyToProgramming);

				ExtDebug.Log("Loading project by guid");

				Project project = PersisterUtilities.LoadProjectFile(CurrentProjectID);
				ExtDebug.Log(string.Format("Project loaded! Id: {0}, Name: {1}", project.Id, project.Name));
				// LastOpenDate is written back to disk straight away, so the project counts as
				// opened even if a later step throws.
				project.LastOpenDate = System.DateTime.Now;
				ExtDebug.Log("Updating loaded project with modified date...");
				PersisterUtilities.SaveProjectFile(project);
				ExtDebug.Log("Project modification date updated and saved.");

				//load the user made sounds
				ResetMicrophone();
				AdornerManager.Instance.AudioAdornerKeyboard.AddUserSoundsToKeyPanel(CurrentProjectID);

				// Reset scene zoom
				CanvasContentSizeManager.Instance.LoadZoomLevel(CurrentProjectID);

				// Reassemble the behaviours
				if (!String.IsNullOrEmpty(project.CanvasJson))
				{
					Persister.ReadSceneFromJson(project.CanvasJson, ProgrammingCanvas.Instance);
				}

				// Perform explicit cleanup of scene and garbage collection to allow for heaps of extra memory
				// in the programming scene.
				Resources.UnloadUnusedAssets();
				// Runs after the scene is rebuilt so that temporary objects from parsing can be
				// collected before programming starts.
				GC.Collect();

				// Switched to Programming only after the canvas exists; OnViewLoadingCompleted and
				// DelayedSaveIEnumerator both check for this mode.
				SetApplicationMode(ApplicationMode.Programming);
				CanvasContentSizeManager.Instance.CenterView();

				ExtDebug.Log("Programming canvas loaded with project: " + CurrentProjectID);
			}
			catch (Exception e)
			{
				Debug.LogError("[AppManager] Failed to load programming canvas properly: " + e);
				// Remove any partly built canvas content and return to the lobby
				foreach (Transform child in ProgrammingCanvas.Instance.Content.transform)
				{
					if (ProgrammingCanvas.Instance.GhostContainer.transform != child)
					{
						Destroy(child.gameObject);
					}
				}
				SetApplicationMode(ApplicationMode.Lobby);
			}

			return null;
		}


		/// <summary>
		/// Each clip needs both its JSON file and its binary samples file. A clip with only one of
		/// the two, or that fails to parse, is logged and skipped rather than stopping the others.
		/// </summary>
		private void ResetMicrophone()
		{
			try
			{
				MicrophoneController.Instance.Reset();
				List<string> clipNames = PersisterUtilities.GetUserClipNamesForProjectID(CurrentProjectID);
				List<SerializedUserClip> userClips = new List<SerializedUserClip>();
				foreach (var userClipName in clipNames)
				{
					// The clip name is turned into a two-digit index, and both file paths are
					// built from that index and not from the name.
					var clipPath = PersisterUtilities.GetUserClipPathForProjectID(CurrentProjectID, MicrophoneController.Instance.Name2DigitIndex(userClipName));
					var clipDataPath = PersisterUtilities.GetUserClipDataPathForProjectID(CurrentProjectID, MicrophoneController.Instance.Name2DigitIndex(userClipName));
					if (IOUtil.File.Exists(clipPath) && IOUtil.File.Exists(clipDataPath))
					{
						float[] samples = PersisterUtilities.ReadSamplesFromBinaryFile(clipDataPath);
						if (samples != null)
						{
							SerializedUserClip clip = PersisterUtilities.ReadFromJsonFile<SerializedUserClip>(clipPath);
							if (clip != null)
							{
								// The name always comes from the file name, not from the JSON, so
								// a renamed file keeps its place in the list.
								clip.ClipName = System.IO.Path.GetFileNameWithoutExtension(clipPath);
								clip.Samples = samples;
								userClips.Add(clip);
							}
							else
							{
								Debug.Log("[AppManager] Failed to load User Clip from existing file");
							}
						}
						else
						{
							Debug.Log("[AppManager] Failed to load user clip samples from existing file");
						}
					}
					else
					{
						Debug.Log("[AppManager] Failed to load UserClip Files");
					}
				}
				// With no readable clips, the controller is only Reset and keeps no recorded
				// clips.
				if (userClips.Count > 0)
				{
					MicrophoneController.Instance.SetUserRecordedClips(userClips);
				}
			}
			catch (Exception e)
			{
				Debug.LogError("[AppManager] Failed to load Audio properly: " + e + " " + e.StackTrace);
			}
		}
		public void SaveProjectFileAndDataAndGotoLobby()
		{
			StartCoroutine(SaveProjectFileAndDataAndGotoLobbyCoroutine());
		}

		private IEnumerator SaveProjectFileAndDataAndGotoLobbyCoroutine()
		{
			// Objects waiting on the deletion canvas are destroyed first so they are not picked up
			// by SaveCanvas through FindObjectsOfType.
			foreach (Transform child in DeletionCanvas.Instance.transform)
			{
				Destroy(child.gameObject);
			}

			// Disable input and stop other tasks
			LoadScreen.Instance.ShowLoadingBackground(LoadScreen.LoadScreenMode.Fullscreen, immediate: true);

			yield return null;

			// Hide level chooser/webview etc.
			SetApplicationMode(ApplicationMode.ProgrammingToLobby);
			TopBar.Instance.PreventShowingWebView();

			// Run the project save data coroutine
			projectSaverCoroutine = StartCoroutine(ProjectSaver());
			// The load screen stays up until the whole save, cleanup and switch to the lobby have
			// finished.
			yield return projectSaverCoroutine;

			// Allow input and resume tasks
			LoadScreen.Instance.ShowLoadingBackground(LoadScreen.LoadScreenMode.Off);
		}

		/// <summary>
		/// Only root items are stored: instructions with no previous instruction and no containing
		/// loop, and parameters not attached to an instruction. Chained and nested blocks are
		/// expected to be written out through their roots. Comments are all stored.
		/// </summary>
		private void SaveCanvas()
		{
			List<Instruction> instructions = new List<Instruction>();
			foreach (var instructionBlockView in GameObject.FindObjectsOfType<InstructionBlockView>())
			{
				if (instructionBlockView.Instruction.PreviousInstruction == null &&
				    instructionBlockView.Instruction.ContainingLoopInstruction == null)
				{
					instructions.Add(instructionBlockView.Instruction);
				}
			}

			List<Parameter> parameters = new List<Parameter>();
			foreach (var parameterBlockView in GameObject.FindObjectsOfType<ParameterBlockView>())
			{
				if (parameterBlockView.Parameter.Instruction == null)
				{
					parameters.Add(parameterBlockView.Parameter);
				}
			}

			List<CommentBlockView> comments = new List<CommentBlockView>();
			foreach (var commentView in GameObject.FindObjectsOfType<CommentBlockView>())
			{
				comments.Add(commentView);
			}

			// Get handle on project data
			Project project = PersisterUtilities.LoadProjectFile(CurrentProjectID);

			// Save project data
			project.CanvasJson = Persister.WriteViewsToJson(instructions, parameters, comments);
			PersisterUtilities.SaveProjectFile(project);
		}

		/// <summary>
		/// Either called when going back to lobby or when app loses focus
		/// </summary>
		/// <param name="gotoLobby">If set to <c>false</c> the project will only be saved, not going back to lobby.</param>
		private IEnumerator ProjectSaver(bool gotoLobby = true)
		{
			// Does nothing at all when no LobbyManager exists.
			if (LobbyManager.Instance)
			{
				if (gotoLobby)
				{
					// project files will not be saved while the webview manager is resetting its home view
					yield return StartCoroutine(TopBar.Instance.Reset());
				}
				// stop all behaviours
				NotificationCenter.Instance.OnExecutionWasStopped(EventArgs.Empty);

				if (gotoLobby)
				{
					// Save thumbnail
					yield return StartCoroutine(CaptureToolPane.Instance.CaptureCanvasLobbyImage());
				}

				SaveCanvas();
				// On a pause save the documentation tool data is saved here; when going to the
				// lobby, TopBar.Reset above runs first instead.
				if (gotoLobby == false)
				{
					TopBar.Instance.SaveSDTData();
				}
				//save user clips
				try
				{
					List<SerializedUserClip> serializeableUserClips = MicrophoneController.Instance.GetSerializedUserClips();
					for (int i = 0; i < serializeableUserClips.Count; i++)
					{
						SerializedUserClip clip = serializeableUserClips[i];
						if (clip != null)
						{
							// Samples are written to a binary file and then cleared before the
							// JSON is written, which keeps the JSON small. The clip objects in the
							// controller are changed in place and keep empty sample arrays after
							// this.
							PersisterUtilities.WriteSamplesToBinaryFile(PersisterUtilities.GetUserClipDataPathForProjectID(CurrentProjectID, MicrophoneController.Instance.Name2DigitIndex(clip.ClipName)), clip.Samples);
							clip.Samples = new float[0]; // Dont serialize samples to json
							PersisterUtilities.WriteToJsonFile(PersisterUtilities.GetUserClipPathForProjectID(CurrentProjectID, MicrophoneController.Instance.Name2DigitIndex(clip.ClipName)), clip);
						}
					}
				}
				catch (Exception e)
				{
					Debug.LogError("Failed to load Audio properly: " + e);
				}
				MicrophoneController.Instance.StopListening();

				// The canvas objects are only torn down when going to the lobby; a pause save
				// leaves the canvas as it is.
				if (gotoLobby)
				{
					SelectionHighlighter.Instance.ResetAndHide();
					DisplayPaneModel.Instance.ResetProperties();
					ApplicationSpriteManager.Instance.DisplayPaneSpriteManager.UnloadAllHighResolutionDisplayBackgrounds();
					// Cleanup the programming scene
					foreach (Transform child in ProgrammingCanvas.Instance.Content.transform)
					{
						// The ghost container is a child of Content and is kept; only its children
						// are destroyed, in the next loop.
						if (ProgrammingCanvas.Instance.GhostContainer.transform != child)
							Destroy(child.gameObject);
					}
					foreach (Transform child in ProgrammingCanvas.Instance.GhostContainer.transform)
					{
						Destroy(child.gameObject);
					}

					// Load lobby scene
					SetApplicationMode(ApplicationMode.Lobby);

					// Perform explicit cleanup of scene and garbage collection to allow for heaps of extra memory
					// in the programming scene.
					Resources.UnloadUnusedAssets();
					GC.Collect();
				}
			}
		}

		public void ReceiveSaveDataforProjectID(Guid id, string data)
		{
			Project project = PersisterUtilities.LoadProjectFile(id);
			project.SDTLockedState = TopBar.Instance.GetSDTLockStatus();
			project.StudentDocumentationToolProject = data;
			PersisterUtilities.SaveProjectFile(project);
		}

		/// <summary>
		/// Function called when application quit and always on standalone build (Windows, OSX)
		/// even if normal calling without forcing quit from the user
		/// </summary>
		public void OnApplicationQuit()
		{
			// With the standalone build (Windows and UWP), Application quit event is triggered
			// when minimizing the app. On the Windows build, the auto quit flag is used to quit
			// the app after saving the project and going back to lobby. The auto quit flag necessary because
			// the windows build only goes from Programming mode to Lobby mode when quitting the app.
			// The UWP goes from Programming to Suspended normally and Kiosk mode when the user closes the app.
			if (PlatformDefines.IsStandalone() && ApplicationMode == ApplicationMode.Programming && !autoQuitEnabled)
			{
				autoQuitEnabled = true;
				// The first quit is cancelled so the save and the switch to the lobby can finish
				// before the app exits.
				Application.CancelQuit();
				SaveProjectFileAndDataAndGotoLobby();

				// Wait to actually quit the app until lobby is showing.
				StartCoroutine(CloseWhenInLobby());
			}
		}

		private bool autoQuitEnabled;

		private IEnumerator CloseWhenInLobby()
		{
			while (ApplicationMode != ApplicationMode.Lobby)
			{
				yield return null;
			}

			// Gives Unity half a second after the lobby mode change before quitting.
			yield return new WaitForSeconds(0.5f);

			Application.Quit();
		}

		/// <summary>
		/// Function called when a forced quit is being done. The saving is still handle in the OnApplicationQuit(), but this function
		/// allow the app to properly close on other platforms than Windows.
		/// </summary>
		public IEnumerator OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus)
			{
				LANController.Instance.Pause();

				if (ApplicationMode == ApplicationMode.Programming)
				{
					// On ChromeOS the webview is neither hidden nor shown again on pause or
					// resume.
					if (!PlatformDefines.IsChromeApp())
					{
						// When you select another windows with the mouse (click on taskbar or taskview) or a
						// modal windows (like the print macOS / iOS), the webview show be hidden.
						if (TopBar.Instance.WebViewManager.IsShowing)
						{
							ShowWebViewOnFocusChange = true;
						}
						// Error occured if we use idle webview state.
						TopBar.Instance.WebViewManager.Hide(true);
					}

					// On Windows Store the saver runs inside this method, while on Android it runs
					// as its own coroutine whose handle is kept; other platforms do not save here.
					if (PlatformDefines.IsWindowsStoreApp())
					{
						yield return ProjectSaver(false);
					}
					else if (PlatformDefines.IsAndroidApp())
					{
						projectSaverCoroutine = StartCoroutine(ProjectSaver(false));
						yield return projectSaverCoroutine;
					}
				}

				WriteLogToFile();
			}
			else
			{
				if (ApplicationMode == ApplicationMode.Programming && !PlatformDefines.IsChromeApp())
				{
					// Listening does not resume while the capture tool is selected or without
					// microphone permission.
					if (TopBar.Instance.CurrentActiveSelection != TopBar.TopBarGroups.CaptureTool &&
						AndroidPlatformHelper.HasMicPermission())
					{
						MicrophoneController.Instance.ResumeListening();
					}

					// Ensure to show the webview once the focus return to the app.
					if (ShowWebViewOnFocusChange)
					{
						TopBar.Instance.WebViewManager.Show();
						ShowWebViewOnFocusChange = false;
						// If we are hiding the webview insted of minimizing the app, then we need
						// to send message to js once when comes to foreground.
						if(!PlatformDefines.IsStandaloneWinApp() || PlatformDefines.IsWindows10DesktopApp())
						{
							if(!PlatformDefines.IsAndroidApp())
							{
								TopBar.Instance.WebViewManager.EvaluatingJavaScript("window.unityEmitMessage('resumeVideo')");
							}
						}
					}
				}

				// Start UDP listening socket when going from Inactive mode to active Mode.
				LANController.Instance.Initialize();
			}
		}

		public void InitWithLEGODeviceManager(ILEGODeviceManager deviceManager)
		{
			// Either Init method also sets Instance, so they can be used without Awake, for
			// example when objects are set up by hand.
			Instance = this;
			LEGODeviceManager = deviceManager;
		}

		public void InitWithExecutionEngine(ExecutionEngine executionEngine)
		{
			Instance = this;
			ExecutionEngine = executionEngine;
		}

		public void Awake()
		{
			// Reset app manager.
			if (Instance != null && Instance != this)
			{
				Destroy(gameObject);
				return;
			}

			// Force rendering at 45 FPS.
			Application.targetFrameRate = 45;

			Instance = this;
			DontDestroyOnLoad(this);

			TextAsset textAsset = Resources.Load("Version") as TextAsset;
			// Throws if the Version text asset is missing from Resources.
			Version = textAsset.text;

			AnalyticsLogger.Instance.LogApplicationEvent("WeDo version: " + Version, LoggerTarget.Local);
		}

		private void InitializePrefabs()
		{
			LanguageManager.Instance.Initialize();
			AudioManager.Initialize();
			// Called after SpawnPrefabs has assigned these properties; running it before
			// Initialize would hit null references.
			PaletteViewFactory.Initialize();
			InstructionViewFactory.Initialize();
			InstructionBlockViewFactory.Initialize();
			ParameterBlockViewFactory.Initialize();
			CommentBlockViewFactory.Initialize();
			ViewManager.Initialize();
			GhostViewManager.Initialize();
			Dispatcher.Initialize();
			SnapRuleManager.Initialize();

			// TopBar needs to be initialized before anything which uses the Student Documentation tool and before the lobby.
			WebViewConfigurationController.Init();
			// Must come before anything that uses the documentation tool and before the lobby.
			TopBar.Instance.Initialize();

			// Must be initialized before canvas height adjuster
			PalettePanel.Instance.Initialize();

			DialogManager.Instance.Initialize();

			CanvasContentSizeManager.Instance.Initialize();

			CaptureToolPane.Instance.Initialize();
			StopExecutionButton.Instance.Initialize();
			SensorPanelsController.Instance.Initialize();
			ConfigurationManager.Instance.Initialize();
			LobbyLanguageButtonManager.Instance.Initialize();
			
			// Replace the standalone input module with a newly configured one
			UnityEngine.Object.Destroy(EventSystem.current.GetComponent<StandaloneInputModule>());
			var inputModule = EventSystem.current.gameObject.AddComponent<StandaloneInputModule>();
			// 0.1 actions per second means a held navigation key repeats about once every ten
			// seconds.
			inputModule.inputActionsPerSecond = 0.1f;

			// keep the input module active even if this is in the asset-loading scene
			inputModule.forceModuleActive = true;
		}

		public void Initialize()
		{
			ChromeAppManager.Initialize();

			Debug.Log("[AppManager] detected CurrentWeDoPlatform: " + CurrentWeDoPlatform);

			// Platform dependent prefabs.
			foreach (PrefabPlatformSetting s in PrefabPlatformSettings)
			{
				// A prefab is created once for each matching entry; a platform listed more than
				// once in one entry still gives a single copy. With Unknown, only entries that
				// list Unknown are used.
				if (s.CompatiblePlatforms.Contains(CurrentWeDoPlatform))
				{
					UnityEngine.Object.Instantiate(s.Prefab, transform);
				}
			}

			// Instantiate all generic prefabs.
			SpawnPrefabs();

			ITimer wallTimer = new MonoTimer(1);
			// Needs the Dispatcher from SpawnPrefabs above, which is read through Instance, so
			// Awake must already have set Instance.
			ExecutionEngine = new ExecutionEngine(AppManager.Instance.Dispatcher, wallTimer);

			// The device manager comes from the platform prefabs created above and is null if none
			// of them holds one.
			LEGODeviceManager = UnityEngine.Object.FindObjectOfType(typeof(LEGODeviceManager)) as LEGODeviceManager;
			BTKeyboardDetectionManager = FindObjectOfType(typeof(BTKeyboardDetectionManager)) as BTKeyboardDetectionManager;

			if (BTKeyboardDetectionManager != null)
			{
				BTKeyboardDetectionManager.Activate(true);
			}

			InitializePrefabs();

			// Instantiate Ghost Services.
			GhostHandAssistantManager = gameObject.AddComponent<GhostHandAssistantManager>();
			// The handler is added after TopBar is initialized in InitializePrefabs.
			TopBar.Instance.WebViewManager.OnViewLoaded += OnViewLoadingCompleted;
		}

		private void SpawnPrefabs()
		{
			GameObject instructionFactoryGO = ConfigureManagerGameObject(GameObject.Instantiate(InstructionViewFactoryPrefab));
			InstructionViewFactory = instructionFactoryGO.GetComponent<InstructionViewFactory>();

			GameObject instructionBlockFactoryGO = ConfigureManagerGameObject(GameObject.Instantiate(InstructionBlockViewFactoryPrefab));
			InstructionBlockViewFactory = instructionBlockFactoryGO.GetComponent<InstructionBlockViewFactory>();

			GameObject parameterBlockFactoryGO = ConfigureManagerGameObject(GameObject.Instantiate(ParameterBlockViewFactoryPrefab));
			ParameterBlockViewFactory = parameterBlockFactoryGO.GetComponent<ParameterBlockViewFactory>();

			GameObject commentBlockFactoryGO = ConfigureManagerGameObject(GameObject.Instantiate(CommentBlockViewFactoryPrefab));
			CommentBlockViewFactory = commentBlockFactoryGO.GetComponent<CommentBlockViewFactory>();

			GameObject palleteFactoryGO = ConfigureManagerGameObject(GameObject.Instantiate(PaletteViewFactoryPrefab));
			PaletteViewFactory = palleteFactoryGO.GetComponent<PaletteViewFactory>();

			GameObject viewManagerGO = ConfigureManagerGameObject(GameObject.Instantiate(ViewManagerPrefab));
			ViewManager = viewManagerGO.GetComponent<ViewManager>();

			GameObject GhostViewManagerGO = ConfigureManagerGameObject(GameObject.Instantiate(GhostViewManagerPrefab));
			GhostViewManager = GhostViewManagerGO.GetComponent<GhostViewManager>();

			GameObject dispatcherGO = ConfigureManagerGameObject(GameObject.Instantiate(DispatcherPrefab));
			Dispatcher = dispatcherGO.GetComponent<Dispatcher>();

			GameObject audioManagerGO = ConfigureManagerGameObject(GameObject.Instantiate(AudioManagerPrefab));
			AudioManager = audioManagerGO.GetComponent<AudioManager>();

			GameObject SnapRuleManagerGO = ConfigureManagerGameObject(GameObject.Instantiate(SnapRuleManagerPrefab));
			SnapRuleManager = SnapRuleManagerGO.GetComponent<SnapRuleManager>();
		}

		private GameObject ConfigureManagerGameObject(GameObject go)
		{
			if (this.GetComponent<Transform>() != null)
			{
				go.transform.SetParent(this.transform);
			}
			else
			{
				go.transform.SetParent(null);
			}
			return go;
		}

		public void EnqueDelayedSave()
		{
			// Each new request cancels the pending one, so the canvas is saved only once edits
			// have stopped for two seconds.
			CancelDelayedSave();
			delayedSaveCoroutine = StartCoroutine(DelayedSaveIEnumerator());
		}

		public void CancelDelayedSave()
		{
			if (delayedSaveCoroutine != null)
			{
				StopCoroutine(delayedSaveCoroutine);
			}
		}

		private IEnumerator DelayedSaveIEnumerator()
		{
			yield return new WaitForSeconds(2);
			// A save that fires after leaving Programming does nothing, so it cannot write a
			// canvas that is being torn down.
			if (ApplicationMode == ApplicationMode.Programming)
			{
				SaveCanvas();
			}
		}

		private void WriteLogToFile()
		{
		}
	}
}
