/// <summary>
/// Exposes a width and height, with Initialize and a check for whether a change was detected.
/// </summary>
public interface IResolutionManager
{
    int Width { get; }
    int Height { get; }

    void Initialize();
    bool ChangeDetected();
}
