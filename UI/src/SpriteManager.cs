using UnityEngine;

/// <summary>
/// Sprite manager provides a mechanism to obtain image resources
/// in the common module.
/// </summary>
public class SpriteManager : BaseSpriteManager {
	
}
