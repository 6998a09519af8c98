// The app's scene and prefabs, built in code as the editor would have saved them. The objects are
// made under one inactive root, so that, as in a scene load, every serialized field is set before
// any Awake runs. Fields not set here by hand are set as the editor's references would be
// (Fill): a reference to one of the app's components points at the object of that type in the
// scene (or prefab) when there is one; any other reference to a component or object gets a child
// object of its own; a field "XPrefab" gets a prefab holding the component named X; arrays,
// lists, strings and serializable classes are empty rather than null.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BTKeyboardDetection;
using DoOnMainThread;
using Managers;
using Views;
using Views.Ghosts;
using UI;
using UI.CanvasInput;
using UI.Lobby;
using UnityEngine;
using UnityEditor.Events;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using ZenvaRio;

namespace Start
{
	public static partial class Scene
	{
		static readonly Assembly appAssembly = typeof(AppManager).Assembly;
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		const int SnapLayer = 8;
		// Where the languages' teacher guides are published (the configuration can name others).
		const string GuideURL = "https://education.vendor.example/downloads/teacher-guides/";

		public static GameObject Build()
		{
			var root = new GameObject("Scene");
			root.SetActive(false);

			// The project's physics settings, then the prefabs that hold more than the component
			// named by their field.
			Physics2D.IgnoreLayerCollision(SnapLayer, SnapLayer);
			prefabs["PaletteView"] = Prefab("PaletteView", typeof(LayoutElement), typeof(PaletteView));
			Child(prefabs["Button"] = Prefab("Button", typeof(Button)), "Text", typeof(Text));
			var format = Prefab("FormatAdorner", typeof(Image), typeof(FormatAdorner)).GetComponent<FormatAdorner>();
			foreach (string button in new[] { "textsizesmall", "textsizelarge", "textalignleft", "textalignright", "textcolorblack", "textcolorred" })
			{
				Child(format.Content.gameObject, button, typeof(Image));
			}
			prefabs["FormatAdorner"] = format.gameObject;
			prefabs["Ghost"] = Prefab("Ghost", typeof(Image), typeof(GhostView));
			prefabs["InstructionBlockView"] = Block("InstructionBlockView", typeof(InstructionBlockView), ColliderType.InstructionStatic);
			prefabs["LoopInstructionBlockView"] = Block("LoopInstructionBlockView", typeof(LoopBlockView), ColliderType.LoopRightStatic);
			prefabs["ParameterBlockView"] = Block("ParameterBlockView", typeof(ParameterBlockView), null);
			prefabs["CommentBlockView"] = Block("CommentBlockView", typeof(CommentBlockView), null);

			// Managers that others read in their Awake come first.
			var language = Add<LanguageManager>(root, "LanguageManager");
			language.Languages = new[]
			{
				new LanguageNameCodePair { LanguageName = "English", LanguageCode = "ENUS", ISOLanguageCode = "en-US", ConfigurationLanguageCode = "en-us", SupportedByWebGL = true, SupportsComputationalThinking = true,
					DefaultTeacherGuideComputationalURL = GuideURL + "en-us/computational-thinking.pdf", DefaultTeacherGuideIntroductionURL = GuideURL + "en-us/introduction.pdf", DefaultTeacherGuideToolboxURL = GuideURL + "en-us/toolbox.pdf" },
				new LanguageNameCodePair { LanguageName = "日本語", LanguageCode = "japanese", ISOLanguageCode = "ja-JP", ConfigurationLanguageCode = "ja-jp", SupportedByWebGL = true, UIDiplayPriority = 1,
					DefaultTeacherGuideURL = GuideURL + "ja-jp/teacher-guide.pdf", DefaultTeacherGuideScienceURL = GuideURL + "ja-jp/science.pdf" },
				new LanguageNameCodePair { LanguageName = "العربية", LanguageCode = "arabic", ISOLanguageCode = "ar-SA", ConfigurationLanguageCode = "ar-sa", SupportedByWebGL = true, UIDiplayPriority = 2, LeftToRightAsDefault = false,
					DefaultTeacherGuideURL = GuideURL + "ar-sa/teacher-guide.pdf", DefaultTeacherGuideScienceURL = GuideURL + "ar-sa/science.pdf" }
			};
			Add<ExecuteOnMainThread>(root, "MainThreadQueue");
			var sprites = Add<ApplicationSpriteManager>(root, "ApplicationSpriteManager");
			sprites.SpritesGlobalGO = Child(sprites.gameObject, "SpritesGlobal", typeof(SpriteManager), typeof(DisplayPaneSpriteManager), typeof(AudioPaneSpriteManager));
			Add<EventSystem>(root, "EventSystem").gameObject.AddComponent<StandaloneInputModule>();
			BuildAppManager(Add<AppManager>(root, "AppManager"));
			Add<ConfigurationManager>(root, "ConfigurationManager");

			// The canvas the app's panels live in, drawn by the main camera (Screen Space - Camera).
			var canvas = Child(root, "Canvas", typeof(Canvas), typeof(ScreenResolutionManager));
			canvas.tag = TagManager.PaletteCanvas;
			((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
			Add<LoadScreen>(canvas, "LoadScreen");
			Add<MicrophoneController>(canvas, "MicrophoneController");
			Add<VideoPlayerController>(canvas, "VideoPlayerController");

			GameObject mainCamera = Child(root, "Main Camera", typeof(Camera));
			mainCamera.tag = "MainCamera";
			canvas.GetComponent<Canvas>().worldCamera = mainCamera.GetComponent<Camera>();
			Child(root, "ProgrammingCamera", typeof(Camera), typeof(ProgrammingCamera));
			var programming = Add<ProgrammingCanvas>(canvas, "ProgrammingCanvas");
			programming.tag = TagManager.ProgrammingCanvas;
			// Behind the blocks, the area that pans the canvas's content when dragged.
			var pan = Child(programming.gameObject, "CanvasScrollRect", typeof(Image), typeof(CanvasScrollRect)).GetComponent<CanvasScrollRect>();
			Place(pan.gameObject, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);
			programming.Content = Child(programming.gameObject, "Content", typeof(CanvasContentSizeManager));
			pan.content = (RectTransform)programming.Content.transform;
			programming.Content.GetComponent<CanvasContentSizeManager>().CanvasScrollRect = pan;
			programming.Content.tag = TagManager.ProgrammingCanvasContent;
			programming.GhostContainer = Child(programming.Content, "GhostContainer");
			programming.GhostContainer.tag = TagManager.ProgrammingCanvasGhostContainer;
			programming.canvasRectTransform = (RectTransform)programming.transform;
			Place(programming.gameObject, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);
			var deletion = Add<DeletionCanvas>(canvas, "DeletionCanvas");
			deletion.tag = TagManager.DeletionCanvas;
			Place(deletion.gameObject, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);
			Add<SelectionHighlighter>(canvas, "SelectionHighlighter");
			var adorners = Add<AdornerManager>(canvas, "AdornerManager");
			BuildPalette(Add<PanelContainer>(canvas, "PanelContainer"));
			var capture = Add<CaptureToolPane>(canvas, "CaptureToolPane");
			capture.LivePreviewRawImage = Child(capture.gameObject, "LivePreviewRawImage", typeof(RawImage), typeof(AspectRatioFitter)).GetComponent<RawImage>();
			Add<CaptureToolPluginCallbackReceiver>(canvas, "CaptureToolPluginCallbackReceiver");
			Add<StopExecutionButton>(canvas, "StopExecutionButton");
			Add<SensorPanelsController>(canvas, "SensorPanelsController");

			GameObject topBar = Child(canvas, "TopBar", typeof(TopBar), typeof(WebViewManager));
			Place(topBar, new Vector2(0f, 1f), Vector2.one, new Vector2(0.5f, 1f), new Vector2(0f, 86f));
			BuildTopBar(topBar);
			BuildLobby(Add<LobbyManager>(canvas, "Lobby"));
			var dialogs = Add<DialogManager>(canvas, "DialogManager");
			dialogs.DialogCanvas = dialogs.gameObject.AddComponent<Canvas>();
			dialogs.tag = TagManager.DialogCanvas;
			dialogs.BaseDialogPanelPrefab = Prefab("BaseDialogPanel", typeof(DialogPanel));
			dialogs.GenericDialog = Prefab("GenericDialog", typeof(GenericDialog));
			dialogs.GenericErrorDialog = Prefab("GenericErrorDialog", typeof(GenericDialog));
			dialogs.AudioDialogContainer = Prefab("AudioRecordingDialog", typeof(AudioRecordingPanel));
			dialogs.NewSmartHubRenameDialog = Prefab("NewSmartHubRenameDialog", typeof(NewHubRenameDialog));
			BuildStartupManager(Add<StartupManager>(canvas, "StartupManager"));

			// The objects of each area of the app, each built in a file of its own (Scene.<Area>.cs).
			BuildCanvasArea(canvas);
			BuildHubArea(canvas);
			BuildRunArea(canvas);
			BuildMediaArea(canvas);
			BuildWebArea(canvas);
			return FillAll(root);
		}

		static partial void BuildCanvasArea(GameObject canvas);
		static partial void BuildHubArea(GameObject canvas);
		static partial void BuildRunArea(GameObject canvas);
		static partial void BuildMediaArea(GameObject canvas);
		static partial void BuildWebArea(GameObject canvas);

		/// <summary>Fills the fields left unset of every behaviour under <paramref name="root"/>.</summary>
		public static GameObject FillAll(GameObject root)
		{
			foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
			{
				Fill(behaviour, root, 0);
			}
			return root;
		}

		static void BuildAppManager(AppManager app)
		{
			// The Windows-desktop entries: the device manager with its callbacks objects, and the
			// Bluetooth keyboard detection.
			var platforms = new List<AppManager.WeDoPlatform> { AppManager.WeDoPlatform.Windows10Desktop, AppManager.WeDoPlatform.Windows7Desktop };
			app.PrefabPlatformSettings.Add(new AppManager.PrefabPlatformSetting
			{
				Name = "LEGODeviceManager",
				Prefab = Prefab("LEGODeviceManager", typeof(LEGODeviceManager), typeof(LEGODeviceCallbacks), typeof(LEGOServiceCallbacks)),
				CompatiblePlatforms = platforms
			});
			app.PrefabPlatformSettings.Add(new AppManager.PrefabPlatformSetting
			{
				Name = "BTKeyboardDetectionManager",
				Prefab = Prefab("BTKeyboardDetectionManager", typeof(BTKeyboardDetectionManager)),
				CompatiblePlatforms = platforms
			});
			// The ten manager prefabs are made by Fill from their field names.
		}

		/// <summary>The top bar's groups, left to right, each clicked through its button; the
		/// documentation tool's and the capture tool's rows of buttons.</summary>
		static void BuildTopBar(GameObject topBar)
		{
			ITopBarGroup[] groups = new[] { typeof(HomeTopbarGroup), typeof(LibraryTopBarGroup), typeof(ModelsTopBarGroup), typeof(CaptureTopBarGroup),
				typeof(MicrophoneTopBarGroup), typeof(SDTTopBarGroup), typeof(HelpTopBarGroup) }
				.Select(type => (ITopBarGroup)Child(topBar, type.Name, typeof(Button), type).GetComponent(type)).ToArray();
			for (int i = 0; i < groups.Length; i++)
			{
				groups[i].GetComponent<Button>().onClick.AddListener(groups[i].OnClick);
				groups[i].GetType().GetField("GroupToLeft")?.SetValue(groups[i], groups[Math.Max(i - 1, 0)]);
				groups[i].GetType().GetField("GroupToRight")?.SetValue(groups[i], groups[Math.Min(i + 1, groups.Length - 1)]);
			}
			var sdt = topBar.GetComponentInChildren<SDTTopBarGroup>(true);
			// The lock toggle first, then the buttons whose names the page receives, shown while the tool is open.
			sdt.SDTSubButtonGroup = Child(sdt.gameObject, "SDTSubButtonGroup");
			GameObject[] sdtButtons = new[] { "lock", "add", "tabs", "remove", "export" }.Select((name, i) => Child(sdt.SDTSubButtonGroup, name,
				i == 0 ? new[] { typeof(Image), typeof(LayoutElement), typeof(Toggle) } : new[] { typeof(Image), typeof(LayoutElement), typeof(ButtonSpriteSwapper), typeof(Button) })).ToArray();
			sdt.SDTLockToggle = sdtButtons[0].GetComponent<Toggle>();
			sdt.SDTLockToggle.onValueChanged.AddListener(on => sdt.OnSDTLock(sdt.SDTLockToggle));
			foreach (GameObject button in sdtButtons.Skip(1))
			{
				button.GetComponent<Button>().onClick.AddListener(() => sdt.OnSDTButton(button));
			}
			sdt.SDTButtonImages = sdtButtons.Select(b => b.GetComponent<Image>()).ToArray();
			sdt.SDTButtonLayoutElements = sdtButtons.Select(b => b.GetComponent<LayoutElement>()).ToArray();
			var capture = topBar.GetComponentInChildren<CaptureTopBarGroup>(true);
			GameObject[] modes = Enumerable.Range(0, 3).Select(i => Child(capture.gameObject, "CaptureToolMode" + i, typeof(LayoutElement), typeof(Button))).ToArray();
			capture.CaptureToolButtonImages = modes.Select(b => b.GetComponent<Image>()).ToArray();
			capture.CaptureToolModeButtons = modes.Select(b => b.GetComponent<Button>()).ToArray();
			capture.CaptureToolButtonLayoutElements = modes.Select(b => b.GetComponent<LayoutElement>()).ToArray();
		}

		static void BuildLobby(LobbyManager lobby)
		{
			lobby.ProjectPanels = Child(lobby.gameObject, "ProjectPanel", typeof(ProjectPanel)).GetComponent<ProjectPanel>();
			lobby.ProjectPanelContent = Child(lobby.ProjectPanels.gameObject, "ProjectPanelContent");
			lobby.ProjectPanels.ContenRectTransform = (RectTransform)lobby.ProjectPanelContent.transform;
			lobby.ProjectPanels.GridLayoutGroup = lobby.ProjectPanelContent.AddComponent<GridLayoutGroup>();
			// The list's two leading fixed entries, after which the project tiles are inserted: one
			// that takes no cell of the grid, then the new-project button.
			Child(lobby.ProjectPanelContent, "LeadingEntry");
			lobby.NewProject = Add<Button>(lobby.ProjectPanelContent, "NewProject");
			lobby.ImageExitButton = Child(lobby.gameObject, "LobbyExitButton", typeof(Button)).GetComponent<Image>();
			lobby.ImageExitButton.GetComponent<Button>().onClick.AddListener(lobby.OnLobbyExitButtonPressed);
			BuildLobbyParts(lobby);
		}

		/// <summary>The palette along the bottom of the screen, in the panel container (a prefab
		/// that the container makes its own copy of): a row of entries scrolled sideways, which
		/// tells the palette where it is pressed and released.</summary>
		static void BuildPalette(PanelContainer panels)
		{
			Place(panels.gameObject, Vector2.zero, Vector2.right, new Vector2(0.5f, 0f), new Vector2(0f, 180f));
			GameObject palette = Prefab("PalettePanel", typeof(CustomScrollRect), typeof(PalettePanel), typeof(EventTrigger));
			Place(palette, Vector2.zero, Vector2.one, new Vector2(0f, 0.5f), Vector2.zero);
			var scroll = palette.GetComponent<CustomScrollRect>();
			scroll.content = (RectTransform)Child(palette, "PaletteContent", typeof(HorizontalLayoutGroup)).transform;
			scroll.content.sizeDelta = new Vector2(0f, 180f);
			scroll.vertical = false;
			var panel = palette.GetComponent<PalettePanel>();
			var trigger = palette.GetComponent<EventTrigger>();
			AddTrigger(trigger, EventTriggerType.PointerDown, panel.OnPointerDown);
			AddTrigger(trigger, EventTriggerType.PointerUp, panel.OnPointerUp);
			panels.PalettePanel = palette;
		}

		static void AddTrigger(EventTrigger trigger, EventTriggerType type, UnityAction call)
		{
			var entry = new EventTrigger.Entry { eventID = type };
			UnityEventTools.AddVoidPersistentListener(entry.callback, call);
			trigger.triggers.Add(entry);
		}

		/// <summary>Sets a UI object's anchors, pivot and size as the editor would have saved them.</summary>
		static void Place(GameObject go, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, Vector2 sizeDelta)
		{
			var rect = (RectTransform)go.transform;
			rect.anchorMin = anchorMin;
			rect.anchorMax = anchorMax;
			rect.pivot = pivot;
			rect.sizeDelta = sizeDelta;
			rect.anchoredPosition = Vector2.zero;
		}

		static void BuildStartupManager(StartupManager startup)
		{
			var contentArea = Prefab("StartupContentArea");
			Child(Child(contentArea, "Message"), "Text", typeof(Text), typeof(TextLocalizer));
			Child(Child(contentArea, "Title"), "Title Text", typeof(Text), typeof(TextLocalizer));
			startup.PrefabContentArea = contentArea;
			startup.PrefabButton = Prefab("StartupButton", typeof(Button), typeof(Text), typeof(TextLocalizer), typeof(EventTrigger));
			startup.PrefabSpinner = Prefab("StartupSpinner", typeof(Image));
			startup.BackgroundImages.Add(Child(startup.gameObject, "Background", typeof(Image)).GetComponent<Image>());
		}

		/// <summary>A block: dragged and snapped, its background and icon images, its attach points,
		/// the snap colliders it moves with (left, right, top; a loop's inner one) and, for an
		/// instruction, the static collider that others snap to, told apart by its ColliderInfo.</summary>
		static GameObject Block(string name, Type view, ColliderType? staticType)
		{
			GameObject prefab = FrameLoop.NewPrefab(name, typeof(RectTransform));
			// A block is placed by its top left corner.
			((RectTransform)prefab.transform).pivot = new Vector2(0f, 1f);
			AddComponents(prefab, new[] { typeof(DragAndDrop), typeof(Snap), view });
			var block = (BlockView)prefab.GetComponent(view);
			block.BackgroundImage = Child(prefab, "Background", typeof(Image)).GetComponent<Image>();
			block.IconImage = Child(prefab, "Icon", typeof(Image)).GetComponent<Image>();
			if (block is InstructionBlockView instruction)
			{
				block.LeftCollider = Collider(prefab, "LeftCollider", typeof(LeftCollider));
				block.RightCollider = Collider(prefab, "RightCollider", typeof(RightCollider));
				block.StaticColliders2D = new Collider2D[] { Collider(prefab, "StaticCollider", null, staticType.Value) };
				if (!(block is LoopBlockView))
				{
					// The sprocket that a parameter dropped on the block snaps below (a loop's right static collider serves for it).
					block.StaticColliders2D = block.StaticColliders2D.Append(Collider(prefab, "SprocketCollider", null, ColliderType.SprocketTopStatic)).ToArray();
				}
				if (block is LoopBlockView loop)
				{
					// The loop sizes none of these: its right bar takes blocks after the loop, the top
					// collider (as wide as the loop, the code sets) blocks put inside, and the inner
					// one, on a dragged empty loop, finds a block to go around.
					LoopCollider(block.StaticColliders2D[0], new Vector2(1f, 1f), new Vector2(-(LoopRightBar + 30f) / 2f, -82f), new Vector2(LoopRightBar - 30f, 164f));
					loop.InnerCollider = LoopCollider(Collider(prefab, "LoopInnerCollider", typeof(LoopInnerCollider)), new Vector2(0f, 1f), new Vector2(LoopLeftBar + 100f, -82f), new Vector2(100f, 82f));
					loop.TopStaticCollider = LoopCollider(Collider(prefab, "TopStaticCollider", null, ColliderType.LoopInsideStatic), new Vector2(0.5f, 1f), new Vector2(-LoopRightBar / 2f, -25f), new Vector2(200f, 50f));
				}
			}
			else if (block is ParameterBlockView)
			{
				block.TopCollider = Collider(prefab, "TopCollider", typeof(TopCollider));
			}
			FillPrefab(prefab, 1);
			if (block is LoopBlockView attached)
			{
				// The empty loop's art is its design size; the points after it and for its parameter keep
				// their place from its right edge as it grows, the inner one from its left.
				((RectTransform)prefab.transform).sizeDelta = new Vector2(LoopWidth, 200f);
				Anchor(attached.RightAttachPoint, new Vector2(1f, 1f));
				Anchor(attached.BottomAttachPoint, new Vector2(1f, 1f));
				Anchor(attached.InnerAttachPoint, new Vector2(0f, 1f));
			}
			// A text parameter's, a comment's and the start-on-key block's text field hand the text
			// on while it is typed and when the edit ends.
			if (block is ParameterBlockView parameter)
			{
				block.InputField.onValueChanged.AddListener(parameter.OnChangeValue);
				block.InputField.onEndEdit.AddListener(parameter.OnInputTextEndEdit);
			}
			else if (block is CommentBlockView comment)
			{
				block.InputField.onValueChanged.AddListener(comment.OnChangeValue);
				block.InputField.onEndEdit.AddListener(comment.EndEdit);
			}
			else if (block is InstructionBlockView keyBlock)
			{
				block.InputField.onValueChanged.AddListener(keyBlock.OnInputFieldChange);
				block.InputField.onEndEdit.AddListener(keyBlock.OnInputFieldEnd);
			}
			return prefab;
		}

		// The loop's bars in its art (double resolution): the inside between them holds one block.
		internal const float LoopLeftBar = 60f, LoopRightBar = 182f, LoopWidth = LoopLeftBar + 200f + LoopRightBar;

		static void Anchor(Transform child, Vector2 anchor)
		{
			((RectTransform)child).anchorMin = ((RectTransform)child).anchorMax = anchor;
		}

		static BoxCollider2D LoopCollider(Collider2D collider, Vector2 anchor, Vector2 offset, Vector2 size)
		{
			var box = (BoxCollider2D)collider;
			Anchor(box.transform, anchor);
			box.offset = offset;
			box.size = size;
			return box;
		}

		static BoxCollider2D Collider(GameObject block, string name, Type script, ColliderType type = ColliderType.None)
		{
			GameObject go = Child(block, name, typeof(BoxCollider2D));
			// Placed from the block's top left corner, as the block sizes its colliders.
			Anchor(go.transform, new Vector2(0f, 1f));
			var collider = go.GetComponent<BoxCollider2D>();
			if (script != null)
			{
				// A snap collider moves with its own body; snap colliders never meet each other.
				go.layer = SnapLayer;
				AddComponents(go, new[] { typeof(Rigidbody2D), script });
			}
			else
			{
				var info = go.AddComponent<ColliderInfo>();
				info.ColliderType = type;
				info.Collider2D = collider;
			}
			return collider;
		}

		static T Add<T>(GameObject parent, string name) where T : Component
		{
			return Child(parent, name, typeof(T)).GetComponent<T>();
		}

		/// <summary>A UI object under <paramref name="parent"/> holding <paramref name="components"/>.</summary>
		public static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			AddComponents(go, components);
			return go;
		}

		/// <summary>A prefab asset (not in the scene) holding <paramref name="components"/>.</summary>
		public static GameObject Prefab(string name, params Type[] components)
		{
			GameObject go = FrameLoop.NewPrefab(name, typeof(RectTransform));
			AddComponents(go, components);
			return FillPrefab(go, 1);
		}

		static GameObject FillPrefab(GameObject prefab, int depth)
		{
			foreach (MonoBehaviour behaviour in prefab.GetComponentsInChildren<MonoBehaviour>(true))
			{
				Fill(behaviour, prefab, depth);
			}
			return prefab;
		}

		static void AddComponents(GameObject go, Type[] components)
		{
			go.AddComponent<RectTransform>();
			foreach (Type type in components)
			{
				if (typeof(Selectable).IsAssignableFrom(type) && !go.GetComponent<Graphic>())
				{
					go.AddComponent<Image>();
				}
				Component component = go.AddComponent(type);
				if (component is Selectable selectable && !selectable.targetGraphic)
				{
					selectable.targetGraphic = go.GetComponent<Graphic>();
				}
				if (component is TextLocalizer localizer)
				{
					localizer.Text = go.GetComponent<Text>();
				}
			}
		}

		/// <summary>Sets the serialized fields of <paramref name="component"/> left unset.</summary>
		static void Fill(Component component, GameObject root, int depth)
		{
			for (Type type = component.GetType(); type != null && type.Assembly == appAssembly; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// A reference named Current... holds what is current at run time; the scene leaves it unset.
					if (field.IsNotSerialized || field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false)) || field.Name.StartsWith("Current"))
					{
						continue;
					}
					object value = field.GetValue(component);
					if (value is UnityEngine.Object obj ? obj : value != null)
					{
						continue;
					}
					object made = Make(field.FieldType, field.Name, component.gameObject, root, depth);
					if (made != null)
					{
						field.SetValue(component, made);
					}
				}
			}
		}

		static object Make(Type type, string name, GameObject owner, GameObject root, int depth)
		{
			if (type == typeof(string))
			{
				return "";
			}
			if (type.IsArray)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(type);
			}
			if (type == typeof(GameObject))
			{
				return name.EndsWith("Prefab") ? PrefabFor(name.Substring(0, name.Length - "Prefab".Length), depth) : Child(owner, name);
			}
			if (type == typeof(Transform) || type == typeof(RectTransform))
			{
				return Child(owner, name).transform;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.Assembly == appAssembly)
				{
					Component existing = root.GetComponentInChildren(type, true);
					if (existing || depth > 3)
					{
						return existing;
					}
				}
				Type concrete = type == typeof(Graphic) ? typeof(Image) : type == typeof(Collider2D) ? typeof(BoxCollider2D) : type;
				if (concrete.IsAbstract)
				{
					return null;
				}
				GameObject child = Child(owner, name, concrete);
				Component made = child.GetComponent(concrete);
				if (type.Assembly == appAssembly)
				{
					Fill(made, root, depth + 1);
				}
				return made;
			}
			if (!typeof(Delegate).IsAssignableFrom(type) && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.IsClass
				&& type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				return Activator.CreateInstance(type);
			}
			return null;
		}

		/// <summary>The prefab for a field "XPrefab": it holds the app's (or the engine's) component
		/// X (or XPanel, XView, XManager, XAdornerPanel, XDialog) when there is one.</summary>
		static GameObject PrefabFor(string name, int depth)
		{
			if (!prefabs.TryGetValue(name, out GameObject prefab))
			{
				Type type = new[] { name, name + "Panel", name + "View", name + "Manager", name + "AdornerPanel", name + "Dialog" }
					.Select(n => appAssembly.GetTypes().Concat(typeof(Button).Assembly.GetTypes())
						.FirstOrDefault(t => t.Name == n && typeof(Behaviour).IsAssignableFrom(t) && !t.IsAbstract))
					.FirstOrDefault(t => t != null);
				prefabs[name] = prefab = FrameLoop.NewPrefab(name, typeof(RectTransform));
				AddComponents(prefab, depth > 3 || type == null ? Type.EmptyTypes : new[] { type });
				FillPrefab(prefab, depth + 1);
			}
			return prefab;
		}
	}
}
