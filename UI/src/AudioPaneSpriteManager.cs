/// <summary>
/// An audio-pane sprite manager that adds nothing to BaseSpriteManager.
/// </summary>
public class AudioPaneSpriteManager : BaseSpriteManager
{
}
