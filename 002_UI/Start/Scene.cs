// The app's scene and prefabs, built in code as the editor would have saved them. The objects are
// made under one inactive root, so that, as in a scene load, every serialized field is set before
// any Awake runs. Fields not set here by hand are set as the editor's references would be
// (Fill): a reference to one of the app's singletons points at the object of that type in the
// scene; any other reference to a component or object gets a child object of its own, a prefab
// field gets a prefab holding the app's component of that name; arrays, lists, strings and
// serializable classes are empty rather than null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BTKeyboardDetection;
using DoOnMainThread;
using Managers;
using UI;
using UI.CanvasInput;
using UI.Lobby;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenvaRio;

namespace Start
{
	public static class Scene
	{
		static readonly Assembly appAssembly = typeof(AppManager).Assembly;
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		public static GameObject Build()
		{
			var root = new GameObject("Scene");
			root.SetActive(false);

			// Managers that others read in their Awake come first.
			var language = Add<LanguageManager>(root, "LanguageManager");
			language.Languages = new[]
			{
				new LanguageNameCodePair { LanguageName = "English", LanguageCode = "ENUS", ISOLanguageCode = "en-US", ConfigurationLanguageCode = "en-us", SupportedByWebGL = true }
			};
			Add<ExecuteOnMainThread>(root, "MainThreadQueue");
			var sprites = Add<ApplicationSpriteManager>(root, "ApplicationSpriteManager");
			sprites.SpritesGlobalGO = Child(sprites.gameObject, "SpritesGlobal", typeof(SpriteManager), typeof(DisplayPaneSpriteManager), typeof(AudioPaneSpriteManager));
			Add<EventSystem>(root, "EventSystem").gameObject.AddComponent<StandaloneInputModule>();
			BuildAppManager(Add<AppManager>(root, "AppManager"));
			Add<ConfigurationManager>(root, "ConfigurationManager");

			// The canvas the app's panels live in.
			var canvas = Child(root, "Canvas", typeof(Canvas), typeof(ScreenResolutionManager));
			canvas.tag = TagManager.PaletteCanvas;
			((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
			Add<LoadScreen>(canvas, "LoadScreen");
			Add<MicrophoneController>(canvas, "MicrophoneController");
			Add<VideoPlayerController>(canvas, "VideoPlayerController");

			var programming = Add<ProgrammingCanvas>(canvas, "ProgrammingCanvas");
			programming.tag = TagManager.ProgrammingCanvas;
			programming.Content = Child(programming.gameObject, "Content", typeof(CanvasContentSizeManager));
			programming.Content.tag = TagManager.ProgrammingCanvasContent;
			programming.GhostContainer = Child(programming.Content, "GhostContainer");
			programming.GhostContainer.tag = TagManager.ProgrammingCanvasGhostContainer;
			programming.canvasRectTransform = (RectTransform)programming.transform;
			Add<DeletionCanvas>(canvas, "DeletionCanvas").tag = TagManager.DeletionCanvas;
			Add<SelectionHighlighter>(canvas, "SelectionHighlighter");
			Add<AdornerManager>(canvas, "AdornerManager");
			var panels = Add<PanelContainer>(canvas, "PanelContainer");
			var palette = Child(panels.gameObject, "PalettePanel", typeof(CustomScrollRect), typeof(PalettePanel));
			palette.GetComponent<CustomScrollRect>().content = (RectTransform)Child(palette, "PaletteContent", typeof(HorizontalLayoutGroup)).transform;
			panels.PalettePanel = palette;
			Add<CaptureToolPane>(canvas, "CaptureToolPane");
			Add<StopExecutionButton>(canvas, "StopExecutionButton");
			Add<SensorPanelsController>(canvas, "SensorPanelsController");

			var topBar = Child(canvas, "TopBar", typeof(TopBar), typeof(WebViewManager));
			BuildLobby(Add<LobbyManager>(canvas, "Lobby"));
			Add<LobbyLanguageButtonManager>(canvas, "LobbyLanguageButtonManager");
			Add<DialogManager>(canvas, "DialogManager").tag = TagManager.DialogCanvas;
			BuildStartupManager(Add<StartupManager>(canvas, "StartupManager"));

			return FillAll(root);
		}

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

		static void BuildLobby(LobbyManager lobby)
		{
			lobby.ProjectPanels = Child(lobby.gameObject, "ProjectPanel", typeof(ProjectPanel)).GetComponent<ProjectPanel>();
			lobby.ProjectPanelContent = Child(lobby.ProjectPanels.gameObject, "ProjectPanelContent");
			lobby.ProjectPanels.ContenRectTransform = (RectTransform)lobby.ProjectPanelContent.transform;
			lobby.ProjectPanels.GridLayoutGroup = lobby.ProjectPanelContent.AddComponent<GridLayoutGroup>();
			lobby.ImageExitButton = Child(lobby.gameObject, "LobbyExitButton", typeof(Button)).GetComponent<Image>();
			lobby.ImageExitButton.GetComponent<Button>().onClick.AddListener(lobby.OnLobbyExitButtonPressed);
			lobby.LobbyProjectPrefab = Prefab("LobbyProject", typeof(LobbyProject));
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

		public static T Add<T>(GameObject parent, string name) where T : Component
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
			foreach (MonoBehaviour behaviour in prefab.GetComponents<MonoBehaviour>())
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
					if (field.IsNotSerialized || field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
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
				Type concrete = type == typeof(Graphic) ? typeof(Image) : type == typeof(Collider2D) ? typeof(BoxCollider2D) : type;
				if (concrete.IsAbstract)
				{
					return null;
				}
				if (type.Assembly == appAssembly)
				{
					Component existing = root.GetComponentInChildren(type, true);
					if (existing || depth > 3)
					{
						return existing;
					}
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

		/// <summary>The prefab for a field "XPrefab": it holds the app's component X (or XPanel,
		/// XView, XManager) when there is one.</summary>
		static GameObject PrefabFor(string name, int depth)
		{
			if (!prefabs.TryGetValue(name, out GameObject prefab))
			{
				Type type = new[] { name, name + "Panel", name + "View", name + "Manager" }
					.Select(n => appAssembly.GetTypes().FirstOrDefault(t => t.Name == n && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract))
					.FirstOrDefault(t => t != null);
				prefabs[name] = prefab = FrameLoop.NewPrefab(name, typeof(RectTransform));
				AddComponents(prefab, depth > 3 || type == null ? Type.EmptyTypes : new[] { type });
				FillPrefab(prefab, depth + 1);
			}
			return prefab;
		}
	}
}
