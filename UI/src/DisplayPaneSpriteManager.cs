using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages the display pane image sprites. 
/// Note that we want to be able to release all background images and reload them from the ".isbx".
/// High resolution images do not reside in the isbx, releasing them individually after this class accesses them
/// </summary>
public class DisplayPaneSpriteManager : BaseSpriteManager
{ 
    // Sprite for the desired high resolution image background
    private Sprite currentHighResolutionDisplayBackground;
    // Asset List for reused high resolution display backgrounds
    Dictionary<string, Sprite> allHighresSprites = new Dictionary<string, Sprite>();

    public void UnloadAllHighResolutionDisplayBackgrounds()
    {
        // Only the current background is removed from the cache and unloaded; UnloadUnusedAssets
        // then frees whatever else nothing refers to.
        if (currentHighResolutionDisplayBackground)
        {
            allHighresSprites.Remove(currentHighResolutionDisplayBackground.name);
            Resources.UnloadAsset(currentHighResolutionDisplayBackground);
        }
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Request the high resolution display background with the input name. Prepares the SpriteDictionary for High resolution backgrounds
    /// (the if statement portion of this. The else statement firstly does TryLoad. In the future the else case will not use resource.load
    /// as the projects will always be packaged down. Lastly, still unloads ALL of the previous high resolution display backgrounds in
    /// the if statement case and the TryLoad case. Future cases will not need this
    /// </summary>
    /// <param name="spriteName">Name of background</param>
    /// <returns>Sprite project background</returns>
    public Sprite RequestHighresImageLoad(string spriteName)
    {
        // This runs before the lookup, so the previous background has already left the cache and a
        // repeat request for it is loaded again rather than served from the cache.
        UnloadAllHighResolutionDisplayBackgrounds();

        // Checking if this image was already selected previously. If so, use cached asset
        if (allHighresSprites.ContainsKey(spriteName) && allHighresSprites[spriteName] != null)
        {
            currentHighResolutionDisplayBackground = allHighresSprites[spriteName];
        }
        else
        {
            // Resources.Load returns null when no sprite of this name exists under
            // DisplayPaneImages, and that null is returned to the caller.
            currentHighResolutionDisplayBackground = Resources.Load<Sprite>("DisplayPaneImages/" + spriteName);
        }

        return currentHighResolutionDisplayBackground;
    }

    /// <summary>
    /// Check if the input is a loadable image background (including high-res):
    /// </summary>
    /// <param name="spriteName">Name of the background image.</param>
    /// <returns>Boolean for valid background</returns>
    public bool ValidSpriteName(string spriteName)
    {
        // Only the base SpriteDictionary is checked, so a name that exists only as a high
        // resolution image counts as invalid.
        return spriteName != null && SpriteDictionary != null && SpriteDictionary.ContainsKey(spriteName);
    }
}
