/// <summary>
/// Reports the length of a named sound as a float.
/// </summary>
public interface IAudioManager
{
    float GetSoundLength(string soundName);
}
