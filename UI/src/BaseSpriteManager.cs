using System.Collections.Generic;
using UnityEngine;
using Utils;
using Managers;

/// <summary>
/// Name-to-sprite lookup built from the serialized sprites list. Lookups are valid only after
/// Initialize has run.
/// </summary>
public abstract class BaseSpriteManager : Manager
{
    protected Dictionary<string, Sprite> SpriteDictionary;
    public List<Sprite> sprites = new List<Sprite>();

    public Sprite Load(string spriteName)
    {
        return FindSpriteByName(spriteName);
    }

    public override void Initialize()
    {
        // The dictionary is built once. Sprites added to the list after the first Initialize are
        // never indexed.
        if (SpriteDictionary == null)
        {
            SpriteDictionary = new Dictionary<string, Sprite>(sprites.Count);

            // Add our sprites for our prefab
            for (int i = 0; i < sprites.Count; i++)
            {
                // Null slots in the serialized list are skipped, not treated as errors.
                if (sprites[i] != null)
                {
                    // Store a reference to all the sprites
                    if (!SpriteDictionary.ContainsKey(sprites[i].name))
                    {
                        SpriteDictionary.Add(sprites[i].name, sprites[i]);
                    }
                    else
                    {
                        // On a duplicate name the first sprite in list order is kept and the later
                        // one is ignored.
                        Debug.LogError("Sprite repository doesn't support two sprites with the same name: Double sprite: " + sprites[i].name);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns a sprite with a matching name. This is the fastest way to find a sprite.
    /// <param name="spriteName"></param>
    /// <returns></returns>
    /// </summary>
    public Sprite FindSpriteByName(string spriteName)
    {
        // Throws if Initialize has not run, because SpriteDictionary is still null. A missing name
        // returns null, so callers must handle a null sprite.
        if (SpriteDictionary.ContainsKey(spriteName))
        {
            return SpriteDictionary[spriteName];
        }

        //If we didn't find it then its good to know about it here
        Debug.LogError("SpriteRepo.FindSpriteByName: Didn't find sprite with name: " + spriteName);

        return null;
    }

}
