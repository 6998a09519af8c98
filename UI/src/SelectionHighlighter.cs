/*
 * Draws a spotlight around one block view. A Center rect sits on the focused block, and four edge
 * rects (Left, Right, Top, Bottom) are sized to cover the rest of the canvas; all of them fade in
 * and out together. Callers register requests through SetPosition, each identified by an owner and
 * a focused block. Hide removes an owner's requests and falls back to the most recently added one
 * still registered, or starts fading out when none are left. Update moves the alpha toward shown
 * or hidden every frame and re-applies the current request so that the highlight follows a moving
 * block. Once fully faded, the images and the component switch themselves off until Show is set
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Blocks.Rules;
using UnityEngine;
using UnityEngine.UI;
using Views;
using Extensions;

public class SelectionHighlighter : MonoBehaviour
{
    /// <summary>
    /// Two requests are equal when both Focus and Owner match, which lets List.Contains skip a
    /// repeated registration.
    /// </summary>
    [Serializable]
    private class HighLightRequest
    {
        public Transform OriginalParent;
        public UnityEngine.Object Owner;
        public BlockView Focus;

        public HighLightRequest(UnityEngine.Object owner, BlockView focus)
        {
            Owner = owner;
            Focus = focus;

            this.OriginalParent = Focus.Transform().parent;
        }

        public bool Equals(HighLightRequest other)
        {
            return other != null && other.Focus == Focus && other.Owner == Owner;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as HighLightRequest);
        }
    } 
    
    /// <summary>
    /// Kept in registration order; Hide falls back to the last entry.
    /// </summary>
    List<HighLightRequest> activeObjectsRegisteredForhighlight = new List<HighLightRequest>();

    public static SelectionHighlighter Instance;

    public RectTransform RectTransform;
    public RectTransform Canvas;
    public RectTransform Center;
    public RectTransform Left;
    public RectTransform Top;
    public RectTransform Right;
    public RectTransform Bottom;
    public Image[] EdgeImages;
    public Image CenterImage;

    private bool show;

    /// <summary>
    /// Setting false only records the flag, so the images stay visible while they fade;
    /// SetHighlightAlpha switches them off once the alpha reaches 0.
    /// </summary>
    public bool Show
    {
        get { return show; }
        set
        {
            show = value;
            if (show) // dont allow to disable them, they will fade out over time
            {
                foreach (Image edge in EdgeImages)
                {
                    edge.enabled = true;
                }

                CenterImage.enabled = true;
                enabled = true;
            }
        }
    }

    /// <summary>
    /// Current fade level from 0 to 1, stepped by Update and passed to SetHighlightAlpha.
    /// </summary>
    private float

        targetAlpha;

    void Start()
    {
        Instance = this;
    }

    public void SetPosition(BlockView instructionBlockView)
    {
        // The block view is both owner and focus, so Hide(blockView) removes this request.
        SetPosition(new HighLightRequest(instructionBlockView, instructionBlockView), true);
    }

    public void SetPosition(UI.InputPanel adornerPanel, ParameterBlockView parameterBlockView)
    {
        SetPosition(new HighLightRequest(adornerPanel, parameterBlockView), true);
    }

    private void SetPosition(HighLightRequest objectRequestedHighlight, bool attemptToAddToList = true)
    {
        Show = true;

        // The highlight is placed at the block's position minus its drag's initial point.
        Vector3 position = objectRequestedHighlight.Focus.Position() - new Vector3(objectRequestedHighlight.Focus.DragAndDrop.InitialDragPoint.x,
                                                                                    objectRequestedHighlight.Focus.DragAndDrop.InitialDragPoint.y);

        if (attemptToAddToList && !activeObjectsRegisteredForhighlight.Contains(objectRequestedHighlight))
        {
            activeObjectsRegisteredForhighlight.Add(objectRequestedHighlight);
        }

        // The layout is rebuilt only when the position, the focus size or the canvas size has
        // changed since the last call; the lastUsed fields cache those values.
        if (Center.position != position ||
            lastUsedFocusWidth != objectRequestedHighlight.Focus.OwnInitialVisualSizeX ||
            lastUsedFocusHeight != objectRequestedHighlight.Focus.OwnInitialVisualSizeY  ||
            Canvas.sizeDelta != lastUsedCanvasSize)
        {
            Center.position = position;

            // The box is 5 times the focus size, and its height is the larger of the two results:
            // a 40×20 focus gives 200×200, and a 20×40 focus gives 100×200.
            var magicSpacePixelWidthAroundFocus = (objectRequestedHighlight.Focus.OwnInitialVisualSizeX * 5);
            var magicSpacePixelHeightAroundFocus = (objectRequestedHighlight.Focus.OwnInitialVisualSizeY * 5);

            Center.sizeDelta = new Vector2(magicSpacePixelWidthAroundFocus,
                magicSpacePixelHeightAroundFocus < magicSpacePixelWidthAroundFocus
                    ? magicSpacePixelWidthAroundFocus
                    : magicSpacePixelHeightAroundFocus);

            lastUsedCanvasSize = Canvas.sizeDelta;
            lastUsedFocusWidth = objectRequestedHighlight.Focus.OwnInitialVisualSizeX;
            lastUsedFocusHeight = objectRequestedHighlight.Focus.OwnInitialVisualSizeY;
            
            Vector2 canvasSize = Canvas.parent.GetComponent<RectTransform>().sizeDelta;

            // Widths are measured from the centre of the parent canvas. With a 1000 px canvas,
            // Center at x 100 and 200 px wide, Left is 500 + 100 − 100 = 500 and Right is 1000 −
            // 700 = 300, so the three add up to 1000.
            Left.sizeDelta = new Vector2(canvasSize.x / 2f + Center.anchoredPosition.x - Center.sizeDelta.x / 2,
                Left.sizeDelta.y);
            Right.sizeDelta = new Vector2(
                canvasSize.x - (canvasSize.x / 2f + Center.anchoredPosition.x + Center.sizeDelta.x / 2),
                Left.sizeDelta.y);
            // Top and Bottom share Center's x position and width. Each height runs from Center's
            // edge to the canvas edge, minus 61 px.
            Top.anchoredPosition3D = new Vector3(Center.anchoredPosition3D.x, 0, 0);
            Top.sizeDelta =
                new Vector2(Center.sizeDelta.x,
                    canvasSize.y - (canvasSize.y / 2f + Center.anchoredPosition.y + Center.sizeDelta.y / 2) - 61
                    /*breite der navigation oben*/);
            Bottom.anchoredPosition3D = new Vector3(Center.anchoredPosition3D.x, 0, 0);
            Bottom.sizeDelta =
                new Vector2(Center.sizeDelta.x,
                    canvasSize.y / 2f + Center.anchoredPosition.y - Center.sizeDelta.y / 2 -
                    61 /*breite der navigation unten*/);
        }
            
        // Stored so that Update can re-run the positioning every frame.
        currentlyHighlightedBlockView = objectRequestedHighlight;
    }

    public void Hide(UnityEngine.Object objectRequestedHighlight)
    {
        // Iterating backwards keeps removals from shifting entries that have not yet been checked.
        for (int index = activeObjectsRegisteredForhighlight.Count - 1; index > -1; index--)
        {
            if (activeObjectsRegisteredForhighlight[index].Owner == objectRequestedHighlight)
            {
                activeObjectsRegisteredForhighlight.Remove(activeObjectsRegisteredForhighlight[index]);
            }
        }

        if (activeObjectsRegisteredForhighlight.Count > 0)
        {
            // The most recently added remaining request becomes visible again.
            SetPosition(activeObjectsRegisteredForhighlight[activeObjectsRegisteredForhighlight.Count - 1], true);
        }
        else if(activeObjectsRegisteredForhighlight.Count == 0)
        {
            Show = false;
            currentlyHighlightedBlockView = null;
        }
    }

    public void ResetAndHide()
    {
        // Setting alpha 0 while show is false switches the images and the component off in this
        // same call.
        activeObjectsRegisteredForhighlight.Clear();
        Show = false;
        currentlyHighlightedBlockView = null;

        SetHighlightAlpha(0);
    }

    private HighLightRequest currentlyHighlightedBlockView;

    public void Update()
    {
        if (Show)
        {
            // A step of 4 per second makes a full fade take 0.25 s.
            targetAlpha = Mathf.Clamp01(targetAlpha + Time.deltaTime * 4);
        }
        else if (!Show)
        {
            targetAlpha = Mathf.Clamp01(targetAlpha - Time.deltaTime * 4);
        }

        if (currentlyHighlightedBlockView != null)
        {
            // false keeps this per-frame refresh from adding the request to the list again.
            SetPosition(currentlyHighlightedBlockView, false);
        }

        SetHighlightAlpha(targetAlpha);
    }

    /// <summary>
    /// targetAlpha is left unchanged, so while the component is enabled the next Update draws it
    /// again; RestoreCurrentAlpha does the same straight away.
    /// </summary>
    public void HideInstantly()
    {
        SetHighlightAlpha(0);
    }

    public void RestoreCurrentAlpha()
    {
        SetHighlightAlpha(targetAlpha);
    }

    /// <summary>
    /// The edges are black at 40% of the given alpha, and the centre is white at the full alpha.
    /// </summary>
    private void SetHighlightAlpha(float targetAlpha)
    {
        foreach (Image edge in EdgeImages)
        {
            edge.color = new Color(0, 0, 0, targetAlpha * 0.4f);
        }

        CenterImage.color = new Color(1, 1, 1, targetAlpha);

        // The switch-off happens only when hidden and fully transparent; enabled = show then stops
        // Update until the Show setter turns the component back on.
        if (!show && CenterImage.color.a == 0f)
        {
            foreach (Image edge in EdgeImages)
            {
                edge.enabled = false;
            }

            CenterImage.enabled = false;
            enabled = show;
        }
    }

    /// <summary>
    /// Last values applied by SetPosition, compared there to skip rebuilding an unchanged layout.
    /// </summary>
    private float lastUsedFocusWidth, lastUsedFocusHeight;
    private Vector2 lastUsedCanvasSize;
} 
