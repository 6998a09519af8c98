/*
 * Exposes the programming canvas's components and its world-scale factor through a static
 * Instance, set in Start or earlier by calling Init directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgrammingCanvas : MonoBehaviour
{
    public static ProgrammingCanvas Instance;
    public float CanvasScaleFactor
    {
        get
        {
            // Reads only the x axis of the world scale.
            return canvasRectTransform.lossyScale.x;
        }
    }
    public Canvas Canvas;
    public CanvasScaler CanvasScaler;
    public CanvasGroup CanvasGroup;
    public GameObject Content;
    public GameObject GhostContainer;

    public RectTransform canvasRectTransform;

    private void Start()
    {
        Init();
    }

    public void Init()
    {
        Instance = this;
    }
}
