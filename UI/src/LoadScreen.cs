using UnityEngine;

/// <summary>
/// Covers the app while something loads. Fullscreen covers everything and takes all input, Model
/// covers the lobby and Content the web content area; Off removes the cover.
/// </summary>
public class LoadScreen : MonoBehaviour
{
    public enum LoadScreenMode
    {
        Off,
        Fullscreen,
        Model,
        Content,
    }

    public static LoadScreen Instance { get; private set; }

    public GameObject FullscreenBackground;
    public GameObject ModelBackground;
    public GameObject ContentBackground;

    private LoadScreenMode pendingMode;
    private bool hasPendingMode;

    void Awake()
    {
        Instance = this;
        Apply(LoadScreenMode.Off);
    }

    /// <summary>
    /// An immediate change applies at once; any other applies at the next frame, so the last
    /// change asked for within a frame wins.
    /// </summary>
    public void ShowLoadingBackground(LoadScreenMode mode, bool immediate = false)
    {
        if (immediate)
        {
            hasPendingMode = false;
            Apply(mode);
        }
        else
        {
            pendingMode = mode;
            hasPendingMode = true;
        }
    }

    void Update()
    {
        if (hasPendingMode)
        {
            hasPendingMode = false;
            Apply(pendingMode);
        }
    }

    private void Apply(LoadScreenMode mode)
    {
        if (FullscreenBackground)
        {
            FullscreenBackground.SetActive(mode == LoadScreenMode.Fullscreen);
        }
        if (ModelBackground)
        {
            ModelBackground.SetActive(mode == LoadScreenMode.Model);
        }
        if (ContentBackground)
        {
            ContentBackground.SetActive(mode == LoadScreenMode.Content);
        }
    }
}
