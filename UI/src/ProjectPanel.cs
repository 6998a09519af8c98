/*
 * Lays out the lobby project grid so that the columns fill the canvas width. When the screen
 * resolution changes, it works out the column count and horizontal spacing from the canvas width.
 * It then sets the content height from the row count and the inner view height from the
 * quick-start area plus the content. Any pointer press on the panel resets all lobby project
 * states.
 */
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ProjectPanel : MonoBehaviour, IPointerDownHandler
{
    public GridLayoutGroup GridLayoutGroup;
    public RectTransform canvasRectTransform;
    public RectTransform ContenRectTransform;
    public RectTransform InnerViewRectTransform;
    public RectTransform QuickStartRectTransform;
    int CurrentWidthCount;
    float ContentOriginalHeight;
    const float minimumCellSpacing = 18f;


    void Awake()
    {
        // Stored once and used as the minimum content height, so few rows never shrink the panel
        // below its designed height.
        ContentOriginalHeight = ContenRectTransform.sizeDelta.y;
    }

    void Start()
    {
        ScreenResolutionManager.Instance.OnScreenResolutionChanged += OnScreenResolutionChanged;
    }

    void OnDestroy()
    {
        // The manager may already be destroyed during teardown, so unsubscribe only if it still
        // exists.
        if (ScreenResolutionManager.Instance)
        {
            ScreenResolutionManager.Instance.OnScreenResolutionChanged -= OnScreenResolutionChanged;
        }
    }

    void OnScreenResolutionChanged(int newWidth, int newHeight)
    {
        UpdateContentWidthAndHeight();
        
    }

    public void UpdateContentWidthAndHeight()
    {
        if (!canvasRectTransform)
        {
            canvasRectTransform = GameObject.FindGameObjectWithTag(TagManager.PaletteCanvas).GetComponent<RectTransform>();
        }
        if (canvasRectTransform)
        {
            float totalContentWidthWithoutPadding = canvasRectTransform.sizeDelta.x - GridLayoutGroup.padding.left - GridLayoutGroup.padding.right;
            float cellWidth = GridLayoutGroup.cellSize.x;

            // At least one column, even when the canvas is narrower than a cell.
            CurrentWidthCount = Mathf.Max(1, Mathf.FloorToInt(totalContentWidthWithoutPadding / cellWidth));

            // Leftover width is spread over the gaps. For a width of 1030 and cells of 200 that
            // gives 5 columns and 30/4 = 7.5 spacing.
            float newSpacing = CalculateIndividualSpacing(totalContentWidthWithoutPadding % cellWidth, CurrentWidthCount);
         
            // Spacing under 18 drops a column. In the example that leaves 4 columns and spacing
            // (1030 − 800)/3 ≈ 76.7.
            if (newSpacing > 0 && newSpacing < minimumCellSpacing && CurrentWidthCount > 1)
            {
                --CurrentWidthCount;

                newSpacing = CalculateIndividualSpacing(totalContentWidthWithoutPadding - CurrentWidthCount * cellWidth, CurrentWidthCount);
            }

            GridLayoutGroup.spacing = new Vector2(newSpacing, GridLayoutGroup.spacing.y);


            int rowCount;
            
            // Counts one or two cells beyond lobbyButtons, depending on whether import/export is
            // available.
            if (LobbyManager.Instance.isImportExportAvailable())
            {
                rowCount = Mathf.CeilToInt((LobbyManager.Instance.lobbyButtons.Count + 2) / (float)CurrentWidthCount);
            }
            else  
            {
                rowCount = Mathf.CeilToInt((LobbyManager.Instance.lobbyButtons.Count + 1) / (float)CurrentWidthCount);
            }

            // Height is rows × cell height + (rows − 1) × spacing + vertical padding, never less
            // than the original height.
            float newHeight = Mathf.Max(rowCount * GridLayoutGroup.cellSize.y + (rowCount - 1) * GridLayoutGroup.spacing.y + GridLayoutGroup.padding.top + GridLayoutGroup.padding.bottom, ContentOriginalHeight);

            ContenRectTransform.sizeDelta = new Vector2(ContenRectTransform.sizeDelta.x, newHeight);
        }
        // Runs even when no canvas was found, and then uses the unchanged content height.
        InnerViewRectTransform.sizeDelta = new Vector2(ContenRectTransform.sizeDelta.x, QuickStartRectTransform.sizeDelta.y + ContenRectTransform.sizeDelta.y);
    }

    /// <summary>
    /// Divides by the number of gaps between columns; one column divides by 1 so the whole leftover
    /// is returned.
    /// </summary>
    static float CalculateIndividualSpacing(float totalSpacingWidth, int currentWidthCount)
    {
        return totalSpacingWidth / (currentWidthCount - ((currentWidthCount > 1) ? 1 : 0));
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        LobbyManager.Instance.ResetAllLobbyProjectStates();
    }
}
