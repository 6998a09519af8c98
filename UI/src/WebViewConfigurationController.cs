/*
 * Loads the web view configuration JSON from streaming assets into the static
 * CurrentConfiguration, which stays null until the first load finishes. Init starts
 * LoadConfiguration as a coroutine on AppManager. The file is read by web request in a Chrome app,
 * by file read on other non-Android platforms and in the editor, and through the Android asset
 * helper on devices. ParseWebConfigurationJSON then fills a new WevViewConfiguration, and
 * CreateAbsoluteProjectFolderURL works out the project folder locations for each platform. The
 * remaining helpers build absolute paths from the streaming assets path, the file prefix and the
 * current FolderName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

public class WebViewConfigurationController
{
	private static WevViewConfiguration currentConfiguration;
	public static WevViewConfiguration CurrentConfiguration
	{
		get
		{
			return currentConfiguration;
		}
	}

	/// <summary>
	/// <para>Windows Store apps use "/Data/StreamingAssets", Android apps use "file:///android_asset",</para>
	/// <para>all other platforms use Application.streamingAssetsPath.</para>
	/// </summary>
	/// <value>The web view streaming assets path.</value>
	public static string WebViewStreamingAssetsPath
	{
		get
		{
            // Windows Store is tested before Android, so it wins if both report true.
            if (Utils.PlatformDefines.IsWindowsStoreApp())
            {
                return "/Data/StreamingAssets";
            }
            else if (Utils.PlatformDefines.IsAndroidApp())
			{
				return "file:///android_asset";
			}
			else
			{
				return Application.streamingAssetsPath;
			}
		}
	}

	public static void Init()
	{
		// AppManager hosts the coroutine because this class is not a MonoBehaviour.
		Managers.AppManager.Instance.StartCoroutine(LoadConfiguration());
	}

	public static void ChangeConfigurationAbsoluteProjectFolderURL(string url)
	{
		if (!string.IsNullOrEmpty(url))
		{
			Debug.Log("ChangeConfigurationAbsoluteProjectFolderURL: Updating ProjectFolder URL to " + url);
			// The new URL is applied only in a Chrome store build or in any non-debug build;
			// otherwise the URL set at load time is kept.
			if ((Utils.PlatformDefines.IsChromeApp() && Utils.PlatformDefines.IsStoreBuild()) || !Utils.PlatformDefines.IsDebugBuild())
			{
				currentConfiguration.OnlineAbsoluteProjectsFolder = url;	
			}
		}
	}

	private static bool loadingConfiguration = false;

	/// <summary>
	/// Gets a value indicating whether this<see cref="T:WebViewConfigurationController"/> loading configuration.
	/// </summary>
	/// <value><c>true</c> if loading configuration; otherwise, <c>false</c>.</value>
	public static bool LoadingConfiguration
	{
		get
		{
			return loadingConfiguration;
		}
		private set
		{
			loadingConfiguration = value;
		}
	}

	private static IEnumerator LoadConfiguration()
	{
		// A second Init while a load is running returns at once. Once loading has finished, a
		// later Init loads again and replaces the configuration.
		if (loadingConfiguration)
		{
			yield break;
		}

		string configURL = Application.streamingAssetsPath + "/webview_configuration.json";

		string jsonString = "";

		LoadingConfiguration = true;
		if (Utils.PlatformDefines.IsChromeApp() && !Utils.PlatformDefines.IsEditor())
		{
			WWW webViewConfigurationWWW = new WWW(configURL);
			yield return webViewConfigurationWWW;
			jsonString = webViewConfigurationWWW.text;
		}
		else if (!Utils.PlatformDefines.IsAndroidApp() || Utils.PlatformDefines.IsEditor())
		{
			jsonString = IOUtil.File.ReadAllText(configURL, Encoding.UTF8);
		}
		else
		{
			jsonString = Utils.AndroidAssetHelper.ReadFile(configURL);
		}
		// Parsing runs before the flag clears, so LoadingConfiguration stays true until
		// CurrentConfiguration holds the new values.
		ParseWebConfigurationJSON(jsonString);


        LoadingConfiguration = false;
    }

    private static void ParseWebConfigurationJSON(string jsonString)
	{
		var dict = MiniJSON.Json.Deserialize(jsonString) as Dictionary<string, object>;

		// Keys missing from the JSON leave the empty-string defaults in place, and key lookups
		// match case exactly.
		currentConfiguration = new WevViewConfiguration();
        // FolderName is read first because CreateAbsoluteIndexHTMLURL uses
        // CurrentConfiguration.FolderName to make InitURL absolute.
        if (dict.ContainsKey("FolderName"))
        {
            currentConfiguration.FolderName = dict["FolderName"].ToString();
        }
        if (dict.ContainsKey("InitURL"))
        {
            currentConfiguration.InitURL = CreateAbsoluteIndexHTMLURL(dict["InitURL"].ToString());
        }
        if (dict.ContainsKey("ContentLibraryURL"))
		{
			currentConfiguration.ContentLibraryURL = dict["ContentLibraryURL"].ToString();
		}

		if (dict.ContainsKey("ModelLibraryInspirationURL"))
		{
			currentConfiguration.ModelLibraryInspirationURL = dict["ModelLibraryInspirationURL"].ToString();
		}

		if (dict.ContainsKey("ModelLibraryProgrammingURL"))
		{
			currentConfiguration.ModelLibraryProgrammingURL = dict["ModelLibraryProgrammingURL"].ToString();
		}

		if (dict.ContainsKey("ContentToolURL"))
		{
			currentConfiguration.ContentToolURL = dict["ContentToolURL"].ToString();
		}

		if (dict.ContainsKey("HelpURL"))
		{
			currentConfiguration.HelpURL = dict["HelpURL"].ToString();
		}

		// The key is looked up as MediaPreviewUrl and stored in the MediaPreviewURL field.
		if (dict.ContainsKey("MediaPreviewUrl"))
		{
			currentConfiguration.MediaPreviewURL = dict["MediaPreviewUrl"].ToString();
		}

		// This runs after parsing because the prefixed folder is built from FolderName.
		CreateAbsoluteProjectFolderURL();
	}

	private static void CreateAbsoluteProjectFolderURL()
	{
		// The online folder depends only on whether this is a store build.
		if (!Utils.PlatformDefines.IsStoreBuild())
		{
			currentConfiguration.OnlineAbsoluteProjectsFolder = "https://authtool.internal.example/ct/";
		}
		else
		{
			currentConfiguration.OnlineAbsoluteProjectsFolder = "https://cdn.example/wedo/2.4.6/";
		}
		// With FolderName "content", iOS and other platforms get the streaming assets path plus
		// "/content/". Windows desktop gets the same with the file prefix in front, and an Android
		// device gets the android_asset root plus "/content/".
		if (Utils.PlatformDefines.IsWindows10DesktopApp() || Utils.PlatformDefines.IsStandaloneWinApp())
		{
			currentConfiguration.PrefixedAbsoluteProjectsFolder = PrefixManager.GetCurrentFilePrefix() + WebViewStreamingAssetsPath + "/" + CurrentConfiguration.FolderName + "/";
		}
		else if (Utils.PlatformDefines.IsIosApp())
		{
			currentConfiguration.PrefixedAbsoluteProjectsFolder = WebViewStreamingAssetsPath + "/" + CurrentConfiguration.FolderName + "/";
		}
		else if (Utils.PlatformDefines.IsAndroidApp() && !Utils.PlatformDefines.IsEditor() )
		{
			if (Utils.AndroidPlatformHelper.IsObbBuild())
			{
				currentConfiguration.PrefixedAbsoluteProjectsFolder = "file:///android_asset/" + CurrentConfiguration.FolderName + "/";
			}
			else
			{
				currentConfiguration.PrefixedAbsoluteProjectsFolder = "file:///android_asset/" + CurrentConfiguration.FolderName + "/";
			}
		}
		else
		{
			currentConfiguration.PrefixedAbsoluteProjectsFolder = WebViewStreamingAssetsPath + "/" + CurrentConfiguration.FolderName + "/";
		}
	}

    /// <summary>
    /// Creates the absolute sdt folder URL.
    /// </summary>
    /// <returns>The absolute sdt folder URL.</returns>
    public static string CreateAbsoluteSDTFolderURL()
	{
		// Windows Store builds use the relative save path and others the full one, each behind the
		// user content prefix.
		if (Utils.PlatformDefines.IsWindowsStoreApp())
		{
			return PrefixManager.GetUserContentPrefix() + Managers.AppManager.Instance.CurrentProjectSavePathRelative;
		}
		else
		{
			return PrefixManager.GetUserContentPrefix() + Managers.AppManager.Instance.CurrentProjectSavePath;
		}
	}

	public static string CreateAbsoluteIndexHTMLURL(string relativeInitURL)
	{
		// In the Windows editor the page is taken from a folder three levels above
		// Application.dataPath instead of from streaming assets.
		if (Utils.PlatformDefines.IsStandaloneWinApp() && Utils.PlatformDefines.IsEditor())
		{
			return PrefixManager.GetCurrentFilePrefix() + Application.dataPath + "/../../../html_wedo_git/" + relativeInitURL;
		}
		else if (Utils.PlatformDefines.IsStandaloneWinApp() || Utils.PlatformDefines.IsStandaloneOSXApp())
		{
			return PrefixManager.GetCurrentFilePrefix() + WebViewStreamingAssetsPath + "/" + CurrentConfiguration.FolderName + "/" + relativeInitURL;
		}
		else
		{
			return WebViewStreamingAssetsPath + "/" + CurrentConfiguration.FolderName + "/" + relativeInitURL;
		}
	}
}

[System.Serializable]
public class WevViewConfiguration
{
	private string prefixedAbsoluteProjectsFolder = "";
	public string PrefixedAbsoluteProjectsFolder
	{
		get
		{
			// In a Chrome app this returns the online folder instead of the stored value, so a
			// value set through this property is not used there.
			string result = Utils.PlatformDefines.IsChromeApp() ? OnlineAbsoluteProjectsFolder : prefixedAbsoluteProjectsFolder;
			Debug.LogWarning("Using projectFolderPath: " + result);
			
			return result;
		}
		
		set
		{
			prefixedAbsoluteProjectsFolder = value;
		}
	}

	private string onlineAbsoluteProjectsFolder = "";
	public string OnlineAbsoluteProjectsFolder
	{
		get
		{
			string result = onlineAbsoluteProjectsFolder;
			// Each read of either folder property logs a warning with the folder it returns.
			Debug.LogWarning("Using projectFolderPath: " + result);
            return result;
		}

		set
		{
			onlineAbsoluteProjectsFolder = value;
		}
	}

	public string PrefixedAbsoluteSDTFolder
	{
		get
		{
			// Recomputed on every read from AppManager's current project save path.
			return WebViewConfigurationController.CreateAbsoluteSDTFolderURL();
		}
	}

	public string InitURL = "";
    public string FolderName = "";
    public string ContentLibraryURL = "";
	public string ModelLibraryInspirationURL = "";
	public string ModelLibraryProgrammingURL = "";
	public string ContentToolURL = "";
	public string HelpURL = "";
	public string MediaPreviewURL = "";
}
