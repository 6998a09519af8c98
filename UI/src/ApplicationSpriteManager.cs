/*
 * Hands out UI sprites by name from lazily set-up sprite-manager components, picking a 1x or 2x
 * set and adding the matching name suffix. The 1x and 2x managers come from Resources prefabs the
 * first time they are used. The global manager and the display and audio pane managers are
 * components on SpritesGlobalGO and are initialized together on the first request for any of them.
 * Instance is only set once Awake has run.
 */
using UnityEngine;

public class ApplicationSpriteManager : MonoBehaviour
{
    private static ApplicationSpriteManager instance;
    public GameObject Sprites1xGO;
    private SpriteManager sprites1X;
    public GameObject Sprites2xGO;
    private SpriteManager sprites2X;
    public GameObject SpritesGlobalGO;
    private SpriteManager spritesGlobal;
    private DisplayPaneSpriteManager displayPaneSpriteManager;
    private AudioPaneSpriteManager audioPaneSpriteManager;

    void Awake()
    {
        // If more than one of these objects wakes, the last one becomes Instance.
        instance = this;
    }

    public static ApplicationSpriteManager Instance {
        get {
            return instance;
        }
    }

    public SpriteManager Sprites1X {
        get {
            if (sprites1X == null)
            {
                // Overwrites any inspector value with the Resources prefab. GetComponent then
                // reads the component from that loaded asset, and Initialize runs only while the
                // cached field is still null.
                Sprites1xGO = Resources.Load<GameObject>("SpriteManager/SpriteManager1X");
                sprites1X = Sprites1xGO.GetComponent<SpriteManager>();
                sprites1X.Initialize();
            }

            return sprites1X;
        }
    }

    public SpriteManager Sprites2X {
        get {
            if (sprites2X == null)
            {
                Sprites2xGO = Resources.Load<GameObject>("SpriteManager/SpriteManager2X");
                sprites2X = Sprites2xGO.GetComponent<SpriteManager>();
                sprites2X.Initialize();
            }

            return sprites2X;
        }
    }

    public SpriteManager SpritesGlobal {
        get {
            if (spritesGlobal == null)
            {
                // SpritesGlobalGO is never loaded here, so it must already be assigned in the
                // inspector.
                ConfigureGlobalSprites();
            }
            return spritesGlobal;
        }
    }

    private void ConfigureGlobalSprites()
    {
        spritesGlobal = SpritesGlobalGO.GetComponent<SpriteManager>();
        spritesGlobal.Initialize();

        displayPaneSpriteManager = SpritesGlobalGO.GetComponent<DisplayPaneSpriteManager>();
        displayPaneSpriteManager.Initialize();
        audioPaneSpriteManager = SpritesGlobalGO.GetComponent<AudioPaneSpriteManager>();
        audioPaneSpriteManager.Initialize();

        // Use2X returns true, so this always logs the 2x message.
        AnalyticsLogger.Instance.LogApplicationEvent("Using " + (Use2X ? "2x Sprites" : "1X Sprites for DPI of " + Screen.dpi), LoggerTarget.Local);
    }

    public DisplayPaneSpriteManager DisplayPaneSpriteManager {
        get {
            if (displayPaneSpriteManager == null)
            {
                ConfigureGlobalSprites();
            }

            return displayPaneSpriteManager;
        }
    }

    public AudioPaneSpriteManager AudioPaneSpriteManager {
        get {
            if (audioPaneSpriteManager == null)
            {
                ConfigureGlobalSprites();
            }
            return audioPaneSpriteManager;
        }
    }

    private string currentTexturePostFix
    {
        get {
            if (!Use2X)
            {
                return "";
            }

            return "@2x";
        }
    }


    /// <summary>
    /// Whether we use 2X the size or not
    /// </summary>
	public static bool Use2X {
        get {
            return true;
        }
    }

	private SpriteManager GetCorrectSpriteManager() {
		if (!Use2X) {
			return Sprites1X;
		}

		return Sprites2X;
	}

	public Sprite Load(string spriteName) {
        // For example, Load("Play") looks up "Play@2x" in the 2X manager, because Use2X returns
        // true.
        return GetCorrectSpriteManager().FindSpriteByName(spriteName + currentTexturePostFix);
    }
}
