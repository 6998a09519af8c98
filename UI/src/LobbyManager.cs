/*
 * Runs the lobby screen. It lists saved projects as buttons, creates, duplicates, imports, exports
 * and deletes projects, slides an info panel in and out, and opens onboarding, teacher resources
 * and guide documents. Enabling the object calls DetermineWritablePaths and then RefreshProjects.
 * That clears the buttons and starts LoadProjects, which reads every .proj file in the save path,
 * sorts the projects and builds one button each through CreateProjectButton. The lists
 * lobbyProjects and lobbyButtons are kept in step by CreateProjectButton, DeleteProject and
 * DeleteAllProjectButtons. Language changes recompute enableImportExport, which controls whether
 * the import button and the export buttons are shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UI;
using UI.Lobby;
using Utils;
using Localization;
using Managers;
using Model.Project;

/// <summary>
/// Unity lifecycle callbacks drive this component. SetState switches the GameObject on and off, so
/// each return to the lobby runs OnDisable and then OnEnable, which rebuilds the project list from
/// disk.
/// </summary>
public class LobbyManager : MonoBehaviour
    {
        public Image ImageExitButton;
        public Image ImageLobbyLogo;
        public Image ImageQuickStartButton;
        public Button QuickStartButton;
        public Image ImageTeacherResourcesButton;
        public Button ButtonTeacherResources;
        public Image ImageClassroomProjectsButton;
        public Button ButtonClassroomProjects;
        public Image ImageQuickStartBackgroundCircles;
        public Image ImageMyProjectsBackgroundCircles;
        public Image ImageGlowingSnail;
        public Image SettingsLobbyDeleteAllIcon;
        //info
        public Image ImageInfoButton;

        /// <summary>
        /// Update animates only the horizontal anchors of this panel, moving it between fully on
        /// screen (anchors 0..1) and pushed off to the right (anchors 1..2).
        /// </summary>
        public RectTransform InfoPanelRectTransform;
        public RectTransform InfoPanelButtonsRectTransform;
        public Button InfoButton;

        /// <summary>
        /// Runs from 0 to 1 over the slide. A value of 1 means no slide is running. OnShowInfo
        /// resets it to 0, and Update adds 5 per second, so a slide lasts 0.2 seconds.
        /// </summary>
        private float infoAnimationProgress = 1.0f;
        /// <summary>
        /// Backing field. Assign through IsInfoPanelShown so that OnShowInfoPanelStateChange
        /// listeners are told about the change.
        /// </summary>
        private bool isInfoPanelShown = false;
        /// <summary>
        /// Set to true once LoadProjects or LoadNewProject has built its buttons. Awake and
        /// OnDisable set it back to false.
        /// </summary>
        public bool ProjectsLoaded { get; private set; } = false;

        /// <summary>
        /// Set in Awake, so it refers to the most recently awakened lobby.
        /// </summary>
        public static LobbyManager Instance;

        /// <summary>
        /// True while the panel is open, and also while it slides in either direction. A panel that
        /// is closing still counts as showing until progress reaches 1. Right after OnShowInfo
        /// closes the panel, progress is exactly 0, so this returns false until the next Update
        /// advances it.
        /// </summary>
        public bool IsShowingInfoPanel {
            get {
                return IsInfoPanelShown || (infoAnimationProgress < 1f && infoAnimationProgress > 0f);    
            }
        }

        private bool IsInfoPanelShown {
            get {
                return isInfoPanelShown;
            }
            // The callback fires on every assignment, even when the value does not change.
            set {
                isInfoPanelShown = value;
                if(OnShowInfoPanelStateChange != null) {
                    OnShowInfoPanelStateChange();
                }
            }
        }

        public delegate void OnShowInfoPanelStateChangeDelegate();
        /// <summary>
        /// Multicast delegate that is invoked by the IsInfoPanelShown setter. When no listener is
        /// attached it is null, and the setter checks for that.
        /// </summary>
        public OnShowInfoPanelStateChangeDelegate OnShowInfoPanelStateChange;
       
        /// <summary>
        /// Instantiated once per project. It needs a LobbyProject component on its root and a
        /// LobbyProjectEditPanel somewhere below, which may be inactive because the lookup includes
        /// inactive children.
        /// </summary>
        public GameObject LobbyProjectPrefab;
        /// <summary>
        /// Its UpdateContentWidthAndHeight is called after every change to the set of buttons, so
        /// the scroll content matches the new number of children.
        /// </summary>
        public ProjectPanel ProjectPanels;
        /// <summary>
        /// Parent of the project buttons. CreateProjectButton inserts new buttons at sibling index
        /// 2, or at 3 when the import button occupies index 2.
        /// </summary>
        public GameObject ProjectPanelContent;

        public Button NewProject;
        public Image NewProjectIcon;
        public Image NewProjectBackground;

        public Button ImportProject;
        public Image ImportProjectIcon;
        public Image ImportProjectBackground;

        /// <summary>
        /// Parallel to lobbyButtons: one LobbyProject and its edit panel per project button. Both
        /// lists are filled, pruned and cleared together.
        /// </summary>
        private List<LobbyProject> lobbyProjects = new List<LobbyProject>();
        public List<LobbyProjectEditPanel> lobbyButtons = new List<LobbyProjectEditPanel>();

        /// <summary>
        /// Guards against opening onboarding twice. Once the instance is destroyed, Unity's object
        /// comparison treats the field as false, so onboarding can be opened again.
        /// </summary>
        private GameObject onboardingGameObject;
        /// <summary>
        /// Cached result of isImportExportAvailable. It is refreshed only by
        /// SetImportExportAvailability, on Awake and on each language change.
        /// </summary>
        private bool enableImportExport;

        private GameObject teacherResourcesGameObject;

        /// <summary>
        /// This class only reads the flag. On the IsChromeApp platform, LoadProjects does not
        /// continue past its wait until the flag is true.
        /// </summary>
        public bool ProjectsAreReady;

        /// <summary>
        /// Plays the onboarding again if it is not already open. It logs where the request came
        /// from, closes the info panel if it is showing, then instantiates the onboarding prefab
        /// next to the lobby.
        /// </summary>
        public void OnReplayIntroductionpressed()
        {
            if (!onboardingGameObject)
            {
                // The lambda reads IsShowingInfoPanel when it is invoked, not when it is queued.
                AnalyticsLogger.Instance.AddAdobeLoggerAction(() => 
                {
                    AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("replayOnboarding", new Dictionary<string, object>()
                    {
                        { "From" , IsShowingInfoPanel ? "Settings": "Lobby"}
                    });
                });

                if(IsShowingInfoPanel)
                {
                    // OnShowInfo toggles the panel, so this call starts the closing slide before
                    // onboarding covers the screen.
                    OnShowInfo();
                }
                // The `as` cast yields null if the loaded resource is not a GameObject, and the
                // null check below relies on that.
                onboardingGameObject = Instantiate(Resources.Load("Onboarding/Onboarding")) as GameObject;
                if (onboardingGameObject != null && onboardingGameObject.transform)
                {
                    // Parenting to the lobby's parent makes onboarding a sibling of the lobby
                    // instead of its child. Passing false keeps the prefab's own local layout
                    // values.
                    onboardingGameObject.transform.SetParent(transform.parent, false);
                    onboardingGameObject.GetComponentInChildren<OnboardingManager>().Initialize("closeOnboarding");
                }
            }
        }

        /// <summary>
        /// Same pattern as onboarding. At most one teacher resources overlay exists at a time, and
        /// it is placed next to the lobby.
        /// </summary>
        public void OnPlayTeacherResourcesPressed()
        {
            if (!teacherResourcesGameObject)
            {
                AnalyticsLogger.Instance.AddAdobeLoggerAction(() => 
                {
                    AnalyticsLogger.Instance.AdobeLogger.tracker.Navigation.TrackState("TeacherResources");
                });

                teacherResourcesGameObject = Instantiate(Resources.Load("Onboarding/TeacherResources")) as GameObject;
                if (teacherResourcesGameObject != null && teacherResourcesGameObject.transform)
                {
                    teacherResourcesGameObject.transform.SetParent(transform.parent, false);
                    teacherResourcesGameObject.GetComponentInChildren<TeacherResourcesManager>().Initialize("closeTeacherResources");
                }
            }
        }

        public void OnDeleteAllProjects()
        {
            // The dialog text key depends on the platform. Choosing No runs an empty action, so
            // nothing is deleted.
            string message = PlatformDefines.IsChromeApp() ? "LobbyDeleteAllProjectsDialogGoogleDrive" : "LobbyDeleteAllProjectsDialogLocal";

            DialogManager.Instance.DisplayGenericTwoButtonDialog(message, 
                () => {
                    
                    AnalyticsLogger.Instance.AddAdobeLoggerAction(() => 
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("custom.deleteallprojects", new Dictionary<string, object>()
                        {});
                    });

                    StartCoroutine(DeleteAllProjectsAsync());

               },
               () => { },
               "ButtonYes",
               "ButtonNo"
               );
       }

        /// <summary>
        /// Deletes every listed project behind the loading screen, one project per frame, and keeps
        /// the screen up for at least one second. For example, three projects at about 16 ms per
        /// frame finish in about 50 ms, and the loop below then waits out the remaining time.
        /// </summary>
        private IEnumerator DeleteAllProjectsAsync()
        {
            LoadScreen.Instance.ShowLoadingBackground(LoadScreen.LoadScreenMode.Model, false);

            DateTime start = System.DateTime.Now;
            
            // Yields one frame so the loading background is drawn before deletion starts.
            yield return null;

            // iterate backwards as DeleteProject modifies lobbyButtons.
            for (int i = lobbyButtons.Count - 1; i >= 0; i--)
            {
                // DeleteProject removes this entry from lobbyButtons and lobbyProjects, which is
                // why a backward index stays valid.
                DeleteProject(lobbyButtons[i].LobbyProject, lobbyButtons[i]);
                yield return null;
            }

            // make sure the operation takes at least one second
            while (System.DateTime.Now.Subtract(start).TotalSeconds < 1)
            {
                yield return null;
            }

            LoadScreen.Instance.ShowLoadingBackground(LoadScreen.LoadScreenMode.Off, false);

        }

        public void OnLobbyExitButtonPressed()
        {
            // On other platforms the exit button does nothing.
            if (PlatformDefines.IsStandalone() || PlatformDefines.IsWindowsStoreApp() )
            {
                Application.Quit();
            }
        }

        public void Awake()
        {
            ProjectsLoaded = false;
            // OnEnable runs between Awake and Start, so Instance is set before the first project
            // load starts.
            Instance = this;

            LanguageManager.Instance.OnLanguageChanged += OnLanguageChanged;
            // Called once at startup so that import and export availability matches the current
            // language before Start wires up the buttons.
            OnLanguageChanged();
        }

        public void OnLanguageChanged()
        {
            Debug.Log(LanguageManager.Instance.SelectedLanguage.LanguageCode);
            // Reapplies availability to the import button and to every existing project's export
            // button.
            SetImportExportAvailability();
        }

        /// <summary>
        /// Imports a project file under a new ID. The name comes from the file name; for example
        /// "/exports/Robot.proj" gives "Robot". If a listed project already has that name, the name
        /// gets a suffix, such as "Robot-1". PersisterUtilities.ImportProject unpacks the file into
        /// the temp folder and returns an ID. The unpacked .proj is given a fresh Guid and the
        /// chosen name, then moved into the save path, and an animated button is created for it.
        /// </summary>
        public void DoImportProject(string projectPath)
        {
            var projectName = Path.GetFileNameWithoutExtension(projectPath);
            if (ProjectExists(projectName))
            {
                projectName = GetDuplicatedProjectName(projectName);
            }
            var guid = PersisterUtilities.ImportProject(projectPath);
            // The project is only moved out and its button built when the import returned an ID.
            if (String.IsNullOrEmpty(guid)) {
                return;
            }
            // Path of the unpacked project file inside the temp folder. It is joined with "/" in
            // the same way as the other save-path strings.
            var tempPath = PersisterUtilities.ApplicationProjectSavePath() + "/temp/" + guid + ".proj";

            var newProject = PersisterUtilities.LoadProjectFile(tempPath);
            // A fresh ID means importing the same file twice produces two separate projects
            // instead of one overwriting the other.
            Guid newGuid = Guid.NewGuid();
            newProject.Id = newGuid;
            newProject.Name = projectName;
            PersisterUtilities.SaveProjectFileAs(newProject, tempPath);

            // Every subdirectory left in temp becomes the new project's data directory,
            // "<save>/<newGuid>/".
            var tempChildDirs = Directory.GetDirectories(PersisterUtilities.ApplicationProjectSavePath() + "/temp/");
            foreach (var dir in tempChildDirs) {
                Debug.Log("dir path: " + dir);
                Directory.Move(dir, PersisterUtilities.ApplicationProjectSavePath() + "/" + newGuid.ToString() + "/");
            }
            // Every file left in temp is moved to the new project's file path,
            // "<save>/<newGuid>.proj".
            var tempChildFiles = Directory.GetFiles(PersisterUtilities.ApplicationProjectSavePath() + "/temp/");
            foreach (var file in tempChildFiles)
            {
                Debug.Log("file path: " + file);
                Directory.Move(file, PersisterUtilities.ApplicationProjectSavePath() + "/" + newGuid.ToString() + ".proj");
            } 
                
            // Passing projectName makes DoLoadProject apply the chosen name to the loaded copy as
            // well.
            LoadNewProject(PersisterUtilities.GetProjectFilePath(newGuid), projectName);
            
        }
        private void ImportNewProject()
        {
            // While import is disabled, the picker never opens.
            if (!enableImportExport)
            {
                return;
            }
            ProjectFilePicker.ShowOpenProjectPicker(PersisterUtilities.GetDefaultExportDir(), path =>
            {
                // An empty or null path from the picker is treated as a cancelled pick.
                if (!String.IsNullOrEmpty(path))
                {
                    DoImportProject(path);
                }
            });
        }


        /// <summary>
        /// Subscribes to application mode changes, handles the platform-specific exit and info
        /// buttons, loads every lobby sprite, and wires the click handlers. RemoveAllListeners only
        /// drops listeners that were added at runtime, so handlers set in the inspector stay
        /// attached.
        /// </summary>
        private void Start()
        {
            AppManager.Instance.OnApplicationModeChanged += SetState;
            SettingsLobbyDeleteAllIcon.sprite = ApplicationSpriteManager.Instance.Load("lobbySettingsDeleteAlllButton");
            if (PlatformDefines.IsWindows10StoreOrDesktop() || PlatformDefines.IsStandaloneOSXApp())
            {
                if (ImageExitButton)
                {
                    ImageExitButton.sprite = ApplicationSpriteManager.Instance.Load("lobby_btn_exit");
                }
            }
            else
            {
                // Where no exit button is kept, the info button moves to x = -40 and keeps its
                // current y.
                ImageInfoButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(-40.0f, ImageInfoButton.GetComponent<RectTransform>().anchoredPosition.y);

                if (ImageExitButton)
                {
                    // The exit button is destroyed rather than hidden, which is why later code
                    // checks ImageExitButton before using it.
                    Destroy(ImageExitButton.gameObject);
                }
            }

            NewProjectBackground.sprite = ApplicationSpriteManager.Instance.Load("lobby_project_background");
            NewProjectIcon.sprite = ApplicationSpriteManager.Instance.Load("lobby_project_new_icon");

            NewProject.onClick.RemoveAllListeners();
            NewProject.onClick.AddListener(delegate
            {
                UnityEngine.Debug.Log("Clicked on new project button");
                AnalyticsLogger.Instance.AddAdobeLoggerAction(() => 
                {
                    AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.NewProject();
                });

                // The ID is created before the project so that the completion callback can open
                // the same ID.
                var newProjectId = Guid.NewGuid();
                ExtDebug.Log("Creating new project with guid: " + newProjectId);
                CreateNewProject(newProjectId, () => {
                    UnityEngine.Debug.Log("Instance is our enemy");
                    // Looks up the AppManager in the scene. If none is found, the new project
                    // stays saved on disk and the lobby remains open.
                    AppManager manager = FindObjectOfType(typeof(AppManager)) as AppManager;
                    if (manager)
                    {
                        manager.LoadProjectAndGotoProgramming(newProjectId);
                    }
                    else
                    {
                        UnityEngine.Debug.Log("AppManager is not here!");
                    }
                });
            });

            ImportProjectBackground.sprite = ApplicationSpriteManager.Instance.Load("lobby_project_background");
            ImportProjectIcon.sprite = ApplicationSpriteManager.Instance.Load("import");
            ImportProject.onClick.RemoveAllListeners();
            // ImportNewProject checks enableImportExport itself, so a click does nothing while
            // import is off.
            ImportProject.onClick.AddListener(delegate {
                ImportNewProject();
            });
            ImageLobbyLogo.sprite = ApplicationSpriteManager.Instance.Load("lobbylogo");
            //info
            ImageInfoButton.sprite = ApplicationSpriteManager.Instance.Load("LobbyInfoButton");

            ImageQuickStartButton.sprite = ApplicationSpriteManager.Instance.Load("lobbyYourFirstProjectButton");
            ImageTeacherResourcesButton.sprite = ApplicationSpriteManager.Instance.Load("lobbyTeacherResourcesButton");
            ImageClassroomProjectsButton.sprite = ApplicationSpriteManager.Instance.Load("lobbyClassroomProjectsButton");
            ImageQuickStartBackgroundCircles.sprite = ApplicationSpriteManager.Instance.Load("lobbyGreyOnWhiteCirclesSolid");
            ImageMyProjectsBackgroundCircles.sprite = ApplicationSpriteManager.Instance.Load("lobbyWhiteOnGreenCircles");
            ImageGlowingSnail.sprite = ApplicationSpriteManager.Instance.Load("lobbySnailIcon");

            QuickStartButton.onClick.RemoveAllListeners();
            // The quick start, teacher resources and classroom project buttons each forward to a
            // single handler.
            QuickStartButton.onClick.AddListener(() => {
                AppManager.Instance.LoadGlowingSnailProjectAndGotoProgramming();
            });

            ButtonTeacherResources.onClick.RemoveAllListeners();
            ButtonTeacherResources.onClick.AddListener(() =>
            {
                OnPlayTeacherResourcesPressed();
            });

            ButtonClassroomProjects.onClick.RemoveAllListeners();
            ButtonClassroomProjects.onClick.AddListener(() =>
            {
                AppManager.Instance.LoadClassroomProjectsAndGotoProgramming();
            });
        }

        /// <summary>
        /// Advances the info panel slide while progress is below 1. At 60 frames per second, each
        /// frame adds about 0.083, so the slide takes about 12 frames.
        /// </summary>
        private void Update()
        {
            if (infoAnimationProgress < 1f)
            {
                infoAnimationProgress = Mathf.Clamp01(infoAnimationProgress + Time.deltaTime * 5f);
                if (IsInfoPanelShown)
                {
                    // When opening, anchorMin.x goes from 1 to 0 and anchorMax.x from 2 to 1,
                    // sliding the panel in from the right edge.
                    InfoPanelRectTransform.anchorMin = new Vector2(1f - infoAnimationProgress, 1f);
                    InfoPanelRectTransform.anchorMax = new Vector2(2f - infoAnimationProgress, 1f);
                }
                else
                {
                    // When closing, the anchors move from 0..1 to 1..2, sliding the panel back out
                    // to the right.
                    InfoPanelRectTransform.anchorMin = new Vector2(0f + infoAnimationProgress, 1f);
                    InfoPanelRectTransform.anchorMax = new Vector2(1f + infoAnimationProgress, 1f);
                }

                // Clamp01 returns exactly 1 at the end of a slide, so this exact comparison
                // matches on the last frame. The unselected info icon comes back only after the
                // closing slide has finished.
                if (infoAnimationProgress == 1f && !IsInfoPanelShown)
                {
                    ImageInfoButton.sprite = ApplicationSpriteManager.Instance.Load("LobbyInfoButton");
                }
            }
        }


        public void SetState(ApplicationMode newMode)
        {
            // Active only in Lobby mode. Leaving the lobby clears the buttons through OnDisable,
            // and returning reloads them through OnEnable.
            gameObject.SetActive(newMode == ApplicationMode.Lobby);
        }

        private void OnEnable()
        {
            // Must run before RefreshProjects, because LoadProjects reads
            // ApplicationProjectSavePath.
            Model.Project.PersisterUtilities.DetermineWritablePaths();

            RefreshProjects();
        }

        /// <summary>
        /// Moves misplaced project files into the save path without overwriting anything already
        /// there. It runs three passes: .proj files at the IOUtil root "/", .proj files directly
        /// under persistentDataPath, and data directories under persistentDataPath. Only the
        /// IsChromeApp branch of LoadProjects calls it, inside a try block that logs any exception.
        /// </summary>
        private void RepairProjectPathStructure()
        {
            string projectSavePath = Model.Project.PersisterUtilities.ApplicationProjectSavePath();

            if (!projectSavePath.EndsWith("/"))
            {
                // Adds a trailing slash so that plain string concatenation below produces
                // "<save>/<name>".
                projectSavePath += "/";
            }

            // Move project root files to proper location
            string[] rootFiles = IOUtil.Directory.GetFiles("/", "*.proj");
            foreach (string rootFile in rootFiles)
            {
                // For example, a root file "/Abc.proj" maps to "<save>/Abc.proj". The file is
                // moved only when that target does not exist yet.
                var duplicatedProjPath = projectSavePath + rootFile.TrimStart('/');

                if(!IOUtil.File.Exists(duplicatedProjPath)) {
                    Debug.Log("RepairProjectPathStructure :: Moving project " + rootFile + " to " + duplicatedProjPath);
                    IOUtil.File.Move(rootFile, duplicatedProjPath);
                }                
            }

            // Move project files to proper location
            string[] persistedRootFiles = IOUtil.Directory.GetFiles(Application.persistentDataPath + "/", "*.proj");
            foreach (string persistedRootFile in persistedRootFiles)
            {
                int index = persistedRootFile.IndexOf("/");
                if (index != -1)
                {
                    // Keeps only the text after the last slash. For example, "<persist>/X.proj"
                    // becomes "X.proj".
                    string persistedRootFilename = persistedRootFile.Substring(persistedRootFile.LastIndexOf("/") + 1);
                    string projPath = projectSavePath + persistedRootFilename;
                    if (IOUtil.File.Exists(persistedRootFile) && !IOUtil.File.Exists(projPath))
                    {
                        Debug.Log("RepairProjectPathStructure :: Moving " + persistedRootFile + " to " + projPath);
                        IOUtil.File.Move(persistedRootFile, projPath);
                    }
                }
            }

            string[] directories = IOUtil.Directory.GetDirectories(Application.persistentDataPath + "/");
            foreach (string dir in directories)
            {
                // Splits the trimmed path on "/". For example, "/a/b/c/" becomes "", "a", "b",
                // "c", which is 4 parts, so it passes the check below. A shallower path such as
                // "/a/b" gives 3 parts and is skipped.
                var paths = dir.TrimEnd('/').Split('/');
                if ((paths.Length - 1) >= 3)
                {
                    // Takes the last path segment without slashes. For example, "/a/b/abc/" gives
                    // "abc", which is expected to match a project's data folder name.
                    string directoryName = dir.Substring(dir.TrimEnd('/').LastIndexOf("/") + 1).TrimEnd('/');

                    string projPath = projectSavePath + directoryName;
                    if (IOUtil.Directory.Exists(dir))
                    {
                        string projectFile = projectSavePath + directoryName + ".proj";
                        // Used only in the log message below.
                        bool projetFileExists = IOUtil.File.Exists(projectFile);
                        // If the destination folder already exists, files are merged in one at a
                        // time and existing files are left alone. Otherwise the whole directory is
                        // moved in a single step.
                        if (IOUtil.Directory.Exists(projPath))
                        {
                            string[] projectFiles = IOUtil.Directory.GetFiles(dir,"*.*");
                            foreach (var pf in projectFiles)
                            {
                                // Takes the file name after the last slash, which then becomes the
                                // file's name inside the destination folder.
                                string projectDataFilename = pf.Substring(pf.TrimEnd('/').LastIndexOf("/") + 1).TrimEnd('/');

                                var projectDataPath = projPath + "/" + projectDataFilename;
                                if (!IOUtil.File.Exists(projectDataPath))
                                {
                                    Debug.Log("RepairProjectPathStructure :: Moving project data file - " + pf + " to " + projectDataPath);
                                    IOUtil.File.Move(pf, projectDataPath);
                                }                                    
                            }
                        }
                        else
                        {
                            Debug.Log("RepairProjectPathStructure :: Moving project data directory: " + dir + " to " + projPath +", projectFileExists ("+ projectFile + "): "+ projetFileExists);
                            IOUtil.Directory.Move(dir, projPath);
                        }                        
                    }
                }
            }

        }

        /// <summary>
        /// Loads one project file and adds its button with the highlight animation. Used after an
        /// import instead of a full reload. The list holds at most one project, so sorting it
        /// changes nothing. Timings are in milliseconds, taken from Ticks / TicksPerMillisecond.
        /// </summary>
        private void LoadNewProject(string projectPath, string projectName)
        {
            long start = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

            List<Project> retrievedProjects = new List<Project>();

            DoLoadProject(projectPath, retrievedProjects, projectName);
            retrievedProjects.Sort((p1, p2) => { return p1.LastOpenDate.CompareTo(p2.LastOpenDate); });

            long loadTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

            foreach (var project in retrievedProjects)
            {
                CreateProjectButton(project, false, true);
            }

            long buttonCreationTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

            AnalyticsLogger.Instance.LogApplicationEvent("LoadNewProject :: Created " + retrievedProjects.Count + " project buttons in " + (buttonCreationTime - loadTime) + " ms", LoggerTarget.Local);

            ProjectPanels.UpdateContentWidthAndHeight();
            ProjectsLoaded = true;

            AnalyticsLogger.Instance.LogApplicationEvent("LoadNewProject :: Completed in " + (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond - start) + " ms", LoggerTarget.Local);
        }

        /// <summary>
        /// Appends the loaded project to retrievedProjects, replacing its name when projectName is
        /// not empty. A file that fails to load is only logged. The logs say whether the file is
        /// missing or unreadable, and whether its data folder exists next to it.
        /// </summary>
        private void DoLoadProject(string projectPath, List<Project> retrievedProjects, string projectName = "")
        {
            Project proj = PersisterUtilities.LoadProjectFile(projectPath);
            if (proj != null)
            {
                if(projectName!="")
                {
                    proj.Name = projectName; 
                }
                retrievedProjects.Add(proj);
            }
            else
            {
                if (IOUtil.File.Exists(projectPath))
                {
                    Debug.Log("LoadProjects :: Failed loading project '" + projectPath + "' ");
                }
                else
                {
                    Debug.Log("LoadProjects :: Project '" + projectPath + "' was not found");
                }

                // Derives the data folder from the file path. For example, "<save>/id.proj"
                // becomes "<save>/id/".
                var projectFolderPath = projectPath.Replace(".proj", "/");
                if (IOUtil.Directory.Exists(projectFolderPath))
                {
                    AnalyticsLogger.Instance.LogApplicationEvent("LoadProjects :: Failed loading project '" + projectPath + "' ignoring project folder: " + projectFolderPath, LoggerTarget.Local);
                }
                else
                {                    
                    AnalyticsLogger.Instance.LogApplicationEvent("LoadProjects :: Project '" + projectPath + "' folder: " + projectFolderPath + " not found", LoggerTarget.Local);
                }
            }
        }

        /// <summary>
        /// Coroutine behind RefreshProjects. It greys out and disables the New and Import buttons,
        /// waits and repairs paths on the IsChromeApp platform, reads every .proj file, re-enables
        /// the buttons, and creates the project buttons. If an exception occurs while reading, it
        /// is logged and the projects read so far are still shown.
        /// </summary>
        private IEnumerator LoadProjects()
        {
            long start = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

            NewProject.interactable = false;
            // The 0.75 alpha shows the buttons as disabled until loading ends.
            NewProject.image.color = new Color(1, 1, 1, 0.75f);
            

            ImportProject.interactable = false;
            ImportProject.image.color = new Color(1, 1, 1, 0.75f);
            
            if (PlatformDefines.IsChromeApp())
            {
                long startWaitProjectsAreReady = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                // WaitUntil checks the flag once per frame.
                yield return new WaitUntil(() => ProjectsAreReady);
                long endWaitProjectsAreReady = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

                AnalyticsLogger.Instance.LogApplicationEvent("LoadProjects :: Waited " + (endWaitProjectsAreReady - startWaitProjectsAreReady) + " ms for ProjectsAreReady", LoggerTarget.Local);

                try
                {
                    long start_repair = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                    RepairProjectPathStructure();
                    long end_repair = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                    AnalyticsLogger.Instance.LogApplicationEvent("LoadProjects :: Repair completed in "+(end_repair - start_repair)+ " ms", LoggerTarget.Local);
                }
                catch (Exception e)
                {
                    AnalyticsLogger.Instance.LogApplicationEvent("LoadProjects :: Error during RepairProjectPathStructure: " + e.ToString(), LoggerTarget.Local);
                }
            }

            // Yields one frame so the disabled buttons are drawn before the file reads block the
            // frame.
            yield return null;

            List<Project> retrievedProjects = new List<Project>();

            try
            {
                long getProjectFilesStart = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

                string[] projectsFiles = IOUtil.Directory.GetFiles(Model.Project.PersisterUtilities.ApplicationProjectSavePath(), "*.proj");
                AnalyticsLogger.Instance.LogApplicationEvent("LoadProjects :: GetFiles returned " + projectsFiles.Count()+ " projects to load", LoggerTarget.Local);

                foreach (string projectPath in projectsFiles)
                {
                    DoLoadProject(projectPath, retrievedProjects);
                }

                long projectFilesLoaded = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                AnalyticsLogger.Instance.LogApplicationEvent("LoadProjects :: " + retrievedProjects.Count() + " projects loaded in " + (projectFilesLoaded - getProjectFilesStart) + " ms", LoggerTarget.Local);
            }
            catch (Exception e)
            {
                AnalyticsLogger.Instance.LogApplicationEvent("Error while loading projects: " + e.ToString(), LoggerTarget.Local);
            }

            yield return null;

            NewProject.interactable = true;
            NewProject.image.color = Color.white;

            ImportProject.interactable = true;
            ImportProject.image.color = Color.white;

            // Sorts in ascending order by LastOpenDate. Each button is then inserted at the same
            // sibling index, which pushes earlier ones to the right. For dates A < B < C,
            // inserting A, then B, then C at index 2 gives the display order C, B, A, so the most
            // recently opened project comes first.
            retrievedProjects.Sort((p1, p2) => { return p1.LastOpenDate.CompareTo(p2.LastOpenDate); });
            
            long projectLoadingTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

            foreach (var project in retrievedProjects)
            {
                CreateProjectButton(project, false);
            }

            long buttonCreationTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

            AnalyticsLogger.Instance.LogApplicationEvent("LoadProjects :: Created " + retrievedProjects.Count + " project buttons in " + (buttonCreationTime - projectLoadingTime) + " ms", LoggerTarget.Local);

            ProjectPanels.UpdateContentWidthAndHeight();
            // Set only after all buttons exist and the layout has been recomputed.
            ProjectsLoaded = true;

            AnalyticsLogger.Instance.LogApplicationEvent("LoadProjects :: Completed in " + (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond - start) + " ms", LoggerTarget.Local);

        }

        private void OnDisable()
        {
            ProjectsLoaded = false;
            // Clears the buttons so that the next OnEnable rebuilds them without duplicates.
            DeleteAllProjectButtons();
        }

        /// <summary>
        /// Toggles the info panel and restarts the slide from 0. Any open edit panels and renames
        /// are closed first. When opening, it logs the action and shows the selected icon. When
        /// closing, Update restores the normal icon once the slide ends.
        /// </summary>
        public void OnShowInfo()
        {
            ResetAllLobbyProjectStates();

            if(!IsInfoPanelShown)
            {
                AnalyticsLogger.Instance.AddAdobeLoggerAction(() => 
                {
                    AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.Navigation.OpenSettings();
                });
                ImageInfoButton.sprite = ApplicationSpriteManager.Instance.Load("LobbyInfoButtonSelected");
            }            

            infoAnimationProgress = 0f;
            IsInfoPanelShown = !IsInfoPanelShown;
        }

        public void RefreshProjects()
        {
            // Buttons are cleared right away and come back only when the LoadProjects coroutine
            // finishes.
            DeleteAllProjectButtons();
            StartCoroutine(LoadProjects());
        }

        /// <summary>
        /// Instantiates and registers one project button. If a preview image exists on disk, it is
        /// loaded as the thumbnail, and the export button's visibility is set. When autoOpened is
        /// false, the button is inserted after the fixed leading children; when true, it stays at
        /// the end. withAnimation plays a brief scale pulse.
        /// </summary>
        private void CreateProjectButton(Project project, bool autoOpened, bool withAnimation = false)
        {
            GameObject projectButton = Instantiate(LobbyProjectPrefab);
            LobbyProject lobbyProject = projectButton.GetComponent<LobbyProject>();
            lobbyProject.Initialize(project.Id, project.Name);
            lobbyProjects.Add(lobbyProject);

            LobbyProjectEditPanel projectEditPanel = projectButton.GetComponentInChildren<LobbyProjectEditPanel>(true);

            // Set up the canvas preview for the lobby project
            string canvasFilePath = PersisterUtilities.GetProjectCanvasLobbyPreviewPath(project.Id);
            if (IOUtil.File.Exists(canvasFilePath))
            {
                byte[] bytes = IOUtil.File.ReadAllBytes(canvasFilePath);
                
                // The 2x2 size is only a placeholder: LoadImage resizes the texture to the image.
                // Passing true to LoadImage marks the texture as no longer readable from script.
                Texture2D newTex = new Texture2D(2, 2, TextureFormatHelper.GetTextureFormat(), false);
                newTex.wrapMode = TextureWrapMode.Clamp;
                newTex.LoadImage(bytes, true);
                lobbyProject.CanvasPreview.texture = newTex;
                 // The aspect ratio never drops below 0.8. For example, a 400x600 preview gives
                 // 0.667, which becomes 0.8, while 800x600 stays at 1.333.
                 lobbyProject.CanvasAspectRatioFitter.aspectRatio = Mathf.Max(0.8f, (float)newTex.width / newTex.height );
            }

            lobbyProject.SetExportButton(isImportExportAvailable());

            // Passing false makes the button keep its prefab-local layout instead of its world
            // position.
            projectButton.transform.SetParent(ProjectPanelContent.transform, false);

            if (!autoOpened)
            {
                // SetImportExportAvailability places the import button at index 2, so project
                // buttons go at 3 when import is on and at 2 when it is off.
                int insertIndex = enableImportExport ? 3 : 2;
                projectButton.transform.SetSiblingIndex(insertIndex);
            }

            lobbyButtons.Add(projectEditPanel);

            if(withAnimation)
            {
                StartCoroutine(DistinguishProjectButton(projectEditPanel));
            }
        }

        /// <summary>
        /// Waits until the end of the frame so the button has its place in the layout. It then
        /// scales the button up 10% over 0.3 seconds, holds for 0.1 seconds, and scales it back
        /// over 0.3 seconds, about 0.7 seconds in total.
        /// </summary>
        IEnumerator DistinguishProjectButton(LobbyProjectEditPanel btn)
        {
            yield return new WaitForEndOfFrame();
            RectTransform btnRect = btn.LobbyProject.GetComponent<RectTransform>();
            Vector3 initialScale = btnRect.transform.localScale;
            Vector3 destScale = initialScale * 1.1f;
            yield return CoroutineHelper.TimedLoop(0.3f,
                progress =>
                {
                    btnRect.transform.localScale = Vector3.Lerp(initialScale, destScale, progress);
                    return true;
                });
            yield return new WaitForSeconds(0.1f);
            yield return CoroutineHelper.TimedLoop(0.3f,
                progress =>
                {
                    btnRect.transform.localScale = Vector3.Lerp(destScale, initialScale, progress);
                    return true;
                });
        }

        /// <summary>
        /// Creates a project from the default template under the given ID. onComplete runs after
        /// the project file is saved and the data is copied. No button is made, because the caller
        /// goes straight to programming.
        /// </summary>
        public void CreateNewProject(Guid newProjectId, Action onComplete)
        {
            ResetAllLobbyProjectStates();

            StartCoroutine(DuplicateProject(true, PersisterUtilities.GetDefaultProjectFilePath(), 
                PersisterUtilities.GetDefaultProjectDataPath(), newProjectId, onComplete));
        }

        /// <summary>
        /// Finds the smallest positive suffix not used by projects whose name starts with
        /// originalProjectName and is not equal to it. Each project file is read from disk by ID,
        /// and the last run of digits in its name is used. For example, with "Robot-1" and
        /// "Robot-3" present, the result is 2. "Robot2000" would count as 2000.
        /// </summary>
        private int FindLowestClonedProjectIndex(string originalProjectName)
        {
            List<int> existingIndices = new List<int>();
            foreach (var btn in lobbyProjects)
            {
                Project proj = PersisterUtilities.LoadProjectFile(btn.ProjectID);
                if(proj.Name.StartsWith(originalProjectName) && proj.Name != originalProjectName)
                {
                    int index;
                    Regex pattern = new Regex(@"\d+", RegexOptions.RightToLeft); // search backwards for the number
                    if (int.TryParse(pattern.Match(proj.Name).Value, out index))
                    {
                        existingIndices.Add(index);
                    }
                }
            }

            // get lowest number index
            int ret = 1;
            // Counts up from 1 to the first gap, so with nothing present the result is 1.
            while(existingIndices.Contains(ret))
            {
                ++ret;
            }

            return ret;
        }

        /// <summary>
        /// Same search over names that start with the localized default project name. A name
        /// without digits, such as the bare default name, has nothing to parse and is skipped. For
        /// example, with "Project1" and "Project2" present, the result is 3.
        /// </summary>
        private int FindLowestNewProjectIndex()
        {
            List<int> existingIndices = new List<int>();
            foreach (var btn in lobbyProjects)
            {
                Project proj = PersisterUtilities.LoadProjectFile(btn.ProjectID);
                if(proj.Name.StartsWith(LanguageManager.Instance.GetSelectedLocalizedText(Consts.DefaultProjectNameLocalizerKey).Value))
                {
                    int index;
                    Regex pattern = new Regex(@"\d+", RegexOptions.RightToLeft); // Search backwards for the number
                    if (int.TryParse(pattern.Match(proj.Name).Value, out index))
                    {
                        existingIndices.Add(index);
                    }
                }
            }

            int ret = 1;
            while(existingIndices.Contains(ret))
            {
                ++ret;
            }

            return ret++;
        }

        private string GetDuplicatedProjectName(string originalName)
        {
            // Keeps at most the first 35 characters before adding "-" and the index. For example,
            // a 40-character name becomes its first 35 characters followed by "-1".
            return originalName.Substring(0, Mathf.Min(originalName.Length, 35)) + "-" + FindLowestClonedProjectIndex(originalName);
        }

        /// <summary>
        /// Exact, case-sensitive comparison against the names of currently listed buttons only.
        /// </summary>
        private bool ProjectExists(string projectName)
        {
            foreach (var btn in lobbyProjects)
            {
                if (btn.Name == projectName)
                {
                    return true;
                }
            }

            return false;
        }

        public string ValidateProjectName (string projectName)
        {
            // Checked once: an unused name is returned unchanged, and a used one comes back in
            // suffixed form.
            if (ProjectExists(projectName))
            {
                projectName = GetDuplicatedProjectName(projectName);
            }
            return projectName;
        }

        /// <summary>
        /// Closes the edit panel and ends renaming on every project except the sender, leaving the
        /// sender's state as it is.
        /// </summary>
        public void LobbyProjectButtonClicked(LobbyProject sender)
        {
            foreach (var btn in lobbyProjects)
            {
                if(btn != sender)
                {
                    btn.EditPanel.ShowEditPanel(false);
                    btn.Title.EndRename();
                }
            }
        }

        /// <summary>
        /// Closes every edit panel and ends every rename. This runs before opening the info panel
        /// or creating a project.
        /// </summary>
        public void ResetAllLobbyProjectStates()
        {
            foreach (var btn in lobbyButtons)
            {
                btn.ShowEditPanel(false);
            }

            foreach (var btn in lobbyProjects)
            {
                btn.Title.EndRename();
            }
        }

        /// <summary>
        /// Clones a project under newProjectId, with current creation and open dates. When creating
        /// a new project on the IsChromeApp platform, the template JSON is fetched with a web
        /// request; otherwise it is read from the file. A new project is named after the localized
        /// default plus the lowest free index, for example "Project3". A duplicate gets
        /// GetDuplicatedProjectName. Only duplicates get a button here. onComplete may be null.
        /// </summary>
        public IEnumerator DuplicateProject(bool isCreatingNewProject, string
            originalProjectFilePath, string originalProjectDataPath, Guid newProjectId, Action onComplete)
        {
            ExtDebug.Log("Creating duplicate project with id: " + newProjectId);
            Project clonedProject;

            if (PlatformDefines.IsChromeApp() && isCreatingNewProject)
            {
                ExtDebug.Log("Chrome: Creating duplicate project...");

                using (UnityEngine.Networking.UnityWebRequest webRequest = UnityEngine.Networking.UnityWebRequest.Get(PrefixFilePath(originalProjectFilePath))) {
                    yield return webRequest.SendWebRequest();

                    if (webRequest.isNetworkError)
                    {
                        Debug.Log("Error: " + webRequest.error);
                    }
                    else
                    {
                        Debug.Log("Received: " + webRequest.downloadHandler.text);
                    }
                    clonedProject = PersisterUtilities.ReadFromJsonString<Project>(webRequest.downloadHandler.text);
                }
                ExtDebug.Log("Chrome: Webrequest finished");
            }
            else
            {
                clonedProject = PersisterUtilities.ReadFromJsonFile<Project>(originalProjectFilePath);
            }

            clonedProject.CreationDate = DateTime.Now;
            clonedProject.LastOpenDate = DateTime.Now;

            clonedProject.Id = newProjectId;

            if (isCreatingNewProject)
            {
                clonedProject.Name = LanguageManager.Instance.GetSelectedLocalizedText(Consts.DefaultProjectNameLocalizerKey).Value + FindLowestNewProjectIndex();
            }
            else
            {
                clonedProject.Name = GetDuplicatedProjectName(clonedProject.Name);
            }

            ExtDebug.Log("Saving project file...");
            // The project file is saved before its data is copied, so the project exists on disk
            // even while the data copy is still running.
            PersisterUtilities.SaveProjectFile(clonedProject);
            ExtDebug.Log("Project file saved!");

            ExtDebug.Log("Duplicating project data folder...");

            // Yielding the started coroutine suspends this one until every folder and file of the
            // data copy is done.
            yield return StartCoroutine(DuplicateAllData(isCreatingNewProject, originalProjectDataPath, 
                PersisterUtilities.GetProjectDataDirectoryPath(clonedProject.Id, false)));

            if (!isCreatingNewProject)
            {
                ExtDebug.Log("New project not being created. Creating button anyways...");
                CreateProjectButton(clonedProject, isCreatingNewProject);
                ProjectPanels.UpdateContentWidthAndHeight();
            }

            ExtDebug.Log("Done! Duplicate project has been created.");
            onComplete?.Invoke();
        }

        /// <summary>
        /// Opens a save picker for one project and exports it to the chosen path. It is a coroutine
        /// only in form and finishes at once. The export itself happens in the picker callback, and
        /// an empty path is treated as a cancel.
        /// </summary>
        public IEnumerator ExportProject(LobbyProject lobbyProject)
        {
            if (!enableImportExport)
            {
                yield break;
            }

            var project = Model.Project.PersisterUtilities.LoadProjectFile(lobbyProject.ProjectID);

            // Set before the picker opens so that the click which started the export is not also
            // treated as a drag.
            lobbyProject.IgnoreNextDrag = true;

            ProjectFilePicker.ShowSaveProjectPicker(PersisterUtilities.GetExportedProjectFileName(project.Name), PersisterUtilities.GetDefaultExportDir(), path =>
            {
                if (!String.IsNullOrEmpty(path))
                {
                    PersisterUtilities.ExportProject(project, path);
                }
            });

            yield break;
        }

        /// <summary>
        /// Duplicates all of a project's data
        /// </summary>
        /// <param name="originalProjectDataPath">Project data path of the project to clone</param>
        /// <param name="newProjectDataPath">Project data path of the newly cloned project</param>
        private IEnumerator DuplicateAllData(bool isCreatingNewProject, string originalProjectDataPath, string newProjectDataPath)
        {
            // When creating a new project on the IsChromeApp platform, the template's folder and
            // file lists come from the "folders" and "files" arrays in
            // streamingAssets/Default.txt, and each file is downloaded. Otherwise, each directory
            // and file that IOUtil returns under the original data path is recreated under the new
            // one. If the source directory is missing, nothing is copied. Destination paths are
            // made by replacing originalProjectDataPath with newProjectDataPath.
            if (PlatformDefines.IsChromeApp() && isCreatingNewProject)
            {
                string defaultDataPath = Application.streamingAssetsPath + "/Default.txt";
                if (PlatformDefines.IsEditor())
                {
                    defaultDataPath = "file://" + defaultDataPath;
                }
                WWW defaultFolderContent = new WWW(defaultDataPath);
                yield return defaultFolderContent;

                var parsedData = JSONSerializer.ParseJSON(defaultFolderContent.text).GetDictionary();

                var deepFolders = parsedData["folders"].GetArray();
                foreach (var folder in deepFolders)
                {
                    // Entries are appended directly to streamingAssetsPath, so each is expected to
                    // start with "/". The replace below only changes paths that contain
                    // originalProjectDataPath.
                    string fullFolderPath = Application.streamingAssetsPath + folder.GetString();
                    IOUtil.Directory.CreateDirectory(fullFolderPath.Replace(originalProjectDataPath, newProjectDataPath));
                }

                var files = parsedData["files"].GetArray();
                foreach (var file in files)
                {
                    string filePath = Application.streamingAssetsPath + file.GetString();
                    WWW fileWWW = PlatformDefines.IsEditor() ? new WWW("file://" + filePath) : new WWW(filePath);
                    yield return fileWWW;

                    IOUtil.File.WriteAllBytes(filePath.Replace(originalProjectDataPath, newProjectDataPath), fileWWW.bytes);
                }
            }
            else
            {
                if (IOUtil.Directory.Exists(originalProjectDataPath))
                {
                    // Copy folders
                    var folders = IOUtil.Directory.GetDirectories(originalProjectDataPath);
                    foreach (var folder in folders)
                    {
                        IOUtil.Directory.CreateDirectory(folder.Replace(originalProjectDataPath, newProjectDataPath));
                    }

                    //Copy files
                    var files = IOUtil.Directory.GetFiles(originalProjectDataPath, "*");
                    foreach (var file in files)
                    {
                        IOUtil.File.Copy(file, file.Replace(originalProjectDataPath, newProjectDataPath));
                    }
                }
               
            }
            // Ensures the coroutine yields at least once, even on the copy branch, which does not
            // wait.
            yield return null;
        }

        private string PrefixFilePath(string path)
        {
            // Outside the editor, the path is used unchanged.
            if (!Application.isEditor)
            {
                return path;
            }

            return "file://" + path;
        }

        /// <summary>
        /// Removes one project from both lists and destroys its button, deletes the .proj file and
        /// data directory when they exist, and then recomputes the layout. Unity defers Destroy
        /// until the end of the frame, so ProjectID can still be read below.
        /// </summary>
        public void DeleteProject(LobbyProject projectToDelete, LobbyProjectEditPanel projectButton)
        {
            lobbyProjects.Remove(projectToDelete);
            lobbyButtons.Remove(projectButton);
            Destroy(projectToDelete.gameObject);

            // Delete project file
            string fileToDelete = PersisterUtilities.GetProjectFilePath(projectToDelete.ProjectID);
            if (IOUtil.File.Exists(fileToDelete))
            {
                IOUtil.File.Delete(fileToDelete);
            }

            // Delete project data directory.
            string directoryToDelete = PersisterUtilities.GetProjectDataDirectoryPath(projectToDelete.ProjectID, false);
            if (IOUtil.Directory.Exists(directoryToDelete))
            {
                IOUtil.Directory.DirectoryDelete(directoryToDelete);
            }

            ProjectPanels.UpdateContentWidthAndHeight();
        }

        /// <summary>
        /// Version of DeleteProject that doesn't require any gui
        /// </summary>
        /// <param name="projectId">ID of the project to delete</param>
        public void DeleteProjectWithoutGUI(Guid projectId)
        {
            // Delete project file
            string fileToDelete = PersisterUtilities.GetProjectFilePath(projectId);
            // Unlike DeleteProject, this touches neither list and no button, so a listed button
            // for this ID would remain until the next refresh.
            if (IOUtil.File.Exists(fileToDelete))
            {
                IOUtil.File.Delete(fileToDelete);
            }

            // Delete project data directory.
            string directoryToDelete = PersisterUtilities.GetProjectDataDirectoryPath(projectId, false);
            if (IOUtil.Directory.Exists(directoryToDelete))
            {
                IOUtil.Directory.DirectoryDelete(directoryToDelete);
            }
        }

        private void DeleteAllProjectButtons()
        {
            foreach (var btn in lobbyProjects)
            { 
                // Unity's object comparison skips buttons that are already destroyed. Edit panels
                // live under the same GameObjects, so they are destroyed too.
                if (btn && btn.gameObject)
                {
                    Destroy(btn.gameObject);                    
                }
            }

            lobbyProjects.Clear();
            lobbyButtons.Clear();
        }

        public bool isImportExportAvailable()
        {
            // True only when the language code is exactly "japanese" and the platform is Windows.
            return LanguageManager.Instance.SelectedLanguage.LanguageCode == "japanese" && PlatformDefines.IsWindows();
        }

        private void SetImportExportAvailability()
        {
            enableImportExport = isImportExportAvailable();
            // Hiding the import button and detaching it from the content keeps it out of the
            // sibling indices used for project buttons.
            ImportProject.gameObject.SetActive(enableImportExport);
            foreach (var btn in lobbyProjects)
            {
                btn.SetExportButton(enableImportExport);
            }

            if (enableImportExport)
            {
                // Places the import button at index 2, which is why CreateProjectButton then
                // inserts project buttons at index 3.
                ImportProject.transform.SetParent(ProjectPanels.ContenRectTransform);
                ImportProject.transform.SetSiblingIndex(2);
            }
            else {
                ImportProject.transform.SetParent(null);
            }
        }

        /// <summary>
        /// Opens the configured teacher guide document and logs which guide was opened. An empty
        /// URL is logged as an error and nothing opens. The four handlers below follow the same
        /// pattern with their own URL and label.
        /// </summary>
        public void OnShowGuideTeacher() {
            if(!String.IsNullOrEmpty(ConfigurationManager.Instance.Configuration.AppSpecifics.TeacherGuideURL))
            {
                AnalyticsLogger.Instance.AddAdobeLoggerAction(() => 
                {
                    AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("openPDF", new Dictionary<string, object>()
                    {
                        {"Open", "GuideTeacher" }
                    });
                });

                CaptureToolPane.Instance.CurrentCaptureManager.PresentPDFToExternalApp(ConfigurationManager.Instance.Configuration.AppSpecifics.TeacherGuideURL);
            }
            else
            {
                Debug.LogError("Unable to find Guide at " + ConfigurationManager.Instance.Configuration.AppSpecifics.TeacherGuideURL);
            }
        }

        /// <summary>
        /// Same as OnShowGuideTeacher, using the introduction guide URL.
        /// </summary>
        public void OnShowGuideIntroducation() {
            if(!String.IsNullOrEmpty(ConfigurationManager.Instance.Configuration.AppSpecifics.TeacherGuideIntroductionURL))
            {
                AnalyticsLogger.Instance.AddAdobeLoggerAction(() => 
                {
                    AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("openPDF", new Dictionary<string, object>()
                    {
                        {"Open", "GuideIntroduction" }
                    });
                });
                CaptureToolPane.Instance.CurrentCaptureManager.PresentPDFToExternalApp(ConfigurationManager.Instance.Configuration.AppSpecifics.TeacherGuideIntroductionURL);
            }
            else
            {
                Debug.LogError("Unable to find Guide at " + ConfigurationManager.Instance.Configuration.AppSpecifics.TeacherGuideIntroductionURL);
            }
        }

        /// <summary>
        /// Same pattern, using the science guide URL.
        /// </summary>
        public void OnShowGuideTeacherScience() {
            if(!String.IsNullOrEmpty(ConfigurationManager.Instance.Configuration.AppSpecifics.TeacherGuideScienceURL))
            {

                AnalyticsLogger.Instance.AddAdobeLoggerAction(() => 
                {
                    AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("openPDF", new Dictionary<string, object>()
                    {
                        {"Open", "GuideTeacherScience" }
                    });
                });

                CaptureToolPane.Instance.CurrentCaptureManager.PresentPDFToExternalApp(ConfigurationManager.Instance.Configuration.AppSpecifics.TeacherGuideScienceURL);
            }
            else
            {
                Debug.LogError("Unable to find Guide at " + ConfigurationManager.Instance.Configuration.AppSpecifics.TeacherGuideScienceURL);
            }
        }

        /// <summary>
        /// Same pattern, using the computational thinking guide URL.
        /// </summary>
        public void OnShowGuideTeacherComputationalThinking() {
            if(!String.IsNullOrEmpty(ConfigurationManager.Instance.Configuration.AppSpecifics.TeacherGuideComputationalURL))
            {

                AnalyticsLogger.Instance.AddAdobeLoggerAction(() => 
                {
                    AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("openPDF", new Dictionary<string, object>()
                    {
                        {"Open", "GuideTeacherComputationalThinking" }
                    });
                });

                CaptureToolPane.Instance.CurrentCaptureManager.PresentPDFToExternalApp(ConfigurationManager.Instance.Configuration.AppSpecifics.TeacherGuideComputationalURL);
            }
            else
            {
                Debug.LogError("Unable to find Guide at " + ConfigurationManager.Instance.Configuration.AppSpecifics.TeacherGuideComputationalURL);
            }
        }

        /// <summary>
        /// Same pattern, using the toolbox guide URL.
        /// </summary>
        public void OnShowGuideToolbox() {
            if(!String.IsNullOrEmpty(ConfigurationManager.Instance.Configuration.AppSpecifics.TeacherGuideToolboxURL))
            {

                AnalyticsLogger.Instance.AddAdobeLoggerAction(() => 
                {
                    AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("openPDF", new Dictionary<string, object>()
                    {
                        {"Open", "GuideToolbox" }
                    });
                });

                CaptureToolPane.Instance.CurrentCaptureManager.PresentPDFToExternalApp(ConfigurationManager.Instance.Configuration.AppSpecifics.TeacherGuideToolboxURL);
            }
            else
            {
                Debug.LogError("Unable to find Guide at " + ConfigurationManager.Instance.Configuration.AppSpecifics.TeacherGuideToolboxURL);
            }
        }

        /// <summary>
        /// Opens the privacy policy in the browser. Unlike the guide handlers, an empty URL is
        /// ignored without any log.
        /// </summary>
        public void OnShowPrivacyPolicy()
        {
            string url = ConfigurationManager.Instance.Configuration.AppSpecifics.PrivacyPolicyURL;
            if (!string.IsNullOrEmpty(url))
            {
                CaptureToolPane.Instance.CurrentCaptureManager.OpenURLInBrowser(url);
            }
        }

        /// <summary>
        /// Same as OnShowPrivacyPolicy, using the cookie policy URL.
        /// </summary>
        public void OnShowCookiePolicy()
        {
            string url = ConfigurationManager.Instance.Configuration.AppSpecifics.CookiePolicyURL;
            if (!string.IsNullOrEmpty(url))
            {
                CaptureToolPane.Instance.CurrentCaptureManager.OpenURLInBrowser(url);
            }
        }
    }
