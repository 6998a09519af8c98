/*
 * Plays a repeating tutorial animation in which a faded copy of a palette block, carrying a hand
 * sprite, slides from the palette onto the start block. Initialize starts StartAsync. StartAsync
 * first waits for any previous run to stop, then runs AnimateGhostHandAssistant, which loops
 * through PrepareGhostView, ShowGhostHand, MoveGhostHand and HideGhostHand until ShouldEnd is
 * true. The flags active and quit are shared by the running loop and by Stop, End and StopAsync:
 * setting quit makes the loop exit at its next ShouldEnd check, and clearing active releases
 * StopAsync. Top bar changes end the animation or restart it with the remembered block name.
 */
using System.Collections;
using UnityEngine;
using Utils;

/// <summary>
/// Ghost Hand Tutorial Manager.
/// </summary>
/// <see cref="UnityEngine.MonoBehaviour"/>
public class GhostHandAssistantManager : MonoBehaviour
{
    /// <summary>
    /// Ghost copy of the palette block, created anew on each loop pass. DestroyGhostHand removes
    /// its parent object and sets this back to null.
    /// </summary>
    private Views.BlockView ghostBlockView;
    private Views.PaletteView paletteView;
    /// <summary>
    /// Start point for the Lerp calls. It is recomputed several times per pass because the palette
    /// can still be scrolling.
    /// </summary>
    private Vector3 initialPos;
    /// <summary>
    /// World-space offset from the palette view's position to the ghost's start point. Setup sets
    /// it once per run.
    /// </summary>
    private Vector3 handOffset;
    private SpriteRenderer spriteRenderer;

    /// <summary>
    /// The hand's scale is multiplied by this on every frame of the scale-up and divided by it on
    /// every frame of the scale-down, so the growth compounds per frame. For example, 12 frames
    /// give 1.005^12 ≈ 1.06, and 12 frames of shrinking bring it back.
    /// </summary>
    private const float HandScaleRadio = 1.005f;
    /// <summary>
    /// World units per second that MoveGhostHand covers between the palette and the start block.
    /// </summary>
    private const float MoveHandSpeed = 10f;
    private const float HideHandSec = 0.2f;
    private const float ScaleHandUpDurationSec = 0.2f;
    private const float RepositionHandSec = 0.5f;
    private const float ScaleHandDownDurationSec = 0.2f;
    private string currentBlockToMove;
    /// <summary>
    /// active is true while StartAsync is animating. quit asks the running loop to stop through
    /// ShouldEnd.
    /// </summary>
    private bool active = false;
    private bool quit = false;

    private void Awake()
    {
        // Top bar changes either end the animation or restart it (see OnTopBarSelectionChange).
        TopBar.Instance.OnTopBarSelectionChange += OnTopBarSelectionChange;
    }

    #region Public operations
    /// <summary>
    /// Initializes the state
    /// </summary>
    /// <param name="blockToMove"></param>
    public void Initialize(string blockToMove)
    {
        // An empty name ends any animation at once and clears the remembered block, so a later top
        // bar change will not restart it.
        if (string.IsNullOrEmpty(blockToMove))
        {
            End(true);
            currentBlockToMove = "";
            return;
        }
        // If the same block is already animating, the running loop is kept instead of being
        // restarted.
        if (active && currentBlockToMove.Equals(blockToMove))
        {
            return;
        }
        StartCoroutine(StartAsync(blockToMove));
    }
    #endregion

    private IEnumerator StartAsync(string blockToMove)
    {
        // Stops running flow
        yield return StopAsync();
        // Setup running flow
        active = true;
        // This must come after the StopAsync wait. Clearing quit earlier would keep the previous
        // loop running.
        quit = false;
        currentBlockToMove = blockToMove;
        // Animate ghost hand
        yield return AnimateGhostHandAssistant(blockToMove);
        // Finish animation
        Cleanup();
        // Clearing active lets any pending StopAsync leave its wait loop.
        active = false;
    }

    private void OnTopBarSelectionChange(TopBar.TopBarGroups selectedGroup)
    {
        // Leaving the content library removes the ghost at once, with no fade.
        if (selectedGroup != TopBar.TopBarGroups.ContentLibrary)
        {
            End(true);
            return;
        }
        // Returning to the content library restarts the animation with the last requested block.
        // An empty name ends it again.
        Initialize(currentBlockToMove);
    }

    /// <summary>
    /// Stops the animation.
    /// </summary>
    public void Stop()
    {
        if (active)
        {
            StartCoroutine(StopAsync());
        }
    }

    private IEnumerator StopAsync()
    {
        // The loop sees quit at its next ShouldEnd check. Polling each frame until StartAsync
        // clears active makes the cleanup run only after that loop has left.
        quit = true;
        while (active)
        {
            yield return new WaitForEndOfFrame();
        }
        Cleanup();
    }

    /// <summary>
    /// Ends the animation (with a nice fade away) or immediately
    /// </summary>
    /// <param name="immediately">if true, ends right away. Otherwise does a fade away.</param>
    public void End(bool immediately = false)
    {
        quit = true;
        // A fade is shown only when the ghost is still visible in context, that is, in programming
        // mode with the content library selected.
        if (immediately || !ShouldFadeAway())
        {
            Cleanup();
        }
        else
        {
            StartCoroutine(HideGhostHand());
        }
    }

    private static bool ShouldFadeAway()
    {
        return Managers.AppManager.Instance.ApplicationMode == ApplicationMode.Programming &&
            TopBar.Instance.CurrentActiveSelection == TopBar.TopBarGroups.ContentLibrary;
    }

    #region Ghost hand logic
    private void Cleanup()
    {
        // Stop any animation
        DestroyGhostHand();
    }

    private void DestroyGhostHand()
    {
        if (ghostBlockView != null)
        {
            // Destroying the parent also destroys the ghost view and the hand sprite below it.
            if (ghostBlockView.transform.parent && ghostBlockView.transform.parent.gameObject != null)
            {
                Destroy(ghostBlockView.transform.parent.gameObject);
            }
            ghostBlockView = null;
        }
    }

    /// <summary>
    /// The checks return true, in order, when: quit was requested, the app is not in programming
    /// mode, there is no palette view, or there is no start block.
    /// </summary>
    private bool ShouldEnd()
    {
        if (quit)
        {
            return true;
        }
        if (Managers.AppManager.Instance.ApplicationMode != ApplicationMode.Programming)
        {
            return true;
        }
        if (!paletteView)
        {
            return true;
        }
        if (!GetStartBlock())
        {
            return true;
        }
        Views.InstructionBlockView startBlockInstructionView = GetStartBlockInstructionView();
        // With exactly one block attached to the start block's right side, the animation ends only
        // if that block has the same instruction type as the demonstrated one. An attached block
        // without instruction data lets it continue.
        if (startBlockInstructionView && startBlockInstructionView.RightAttachPoint && startBlockInstructionView.RightAttachPoint.childCount == 1)
        {
            // There is already a block there, we need to end
            Views.InstructionBlockView blockView = startBlockInstructionView.RightAttachPoint.GetChild(0).GetComponentInChildren<Views.InstructionBlockView>();
            if (blockView == null || blockView.Instruction == null || blockView.Instruction.InstructionTypeDefinition == null)
            {
                return false;
            }
            if (blockView.Instruction.InstructionTypeDefinition.InstructionType == paletteView.InstructionTypeDefinition.InstructionType)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region Show ghost hand animation

    private IEnumerator AnimateGhostHandAssistant(string blockToMove)
    {
        // Find the view index for the block name to move
        int viewIndex = UI.PalettePanel.Instance.GetViewIndex(blockToMove);
        // A negative index means the block is not on the palette, so nothing is shown. StartAsync
        // then clears active.
        if (viewIndex < 0)
        {
            yield break;
        }
        // Set target for animation
        Setup(viewIndex);
        // Wait until start has been used and is back on the palette
        yield return new WaitForSeconds(1f);

        if (ShouldEnd())
        {
            yield break;
        }

        // Scroll to view
        yield return UI.PalettePanel.Instance.ScrollTo(viewIndex);
        yield return new WaitForSeconds(RepositionHandSec);

        // Continually animate ghost hand
        do
        {
            // Setup sprite
            PrepareGhostView();
            // Sequence of animations
            yield return StartCoroutine(ShowGhostHand());
            if (ShouldEnd())
            {
                break;
            }
            if (ghostBlockView)
            {
                // ShowGhostHand hides the block while the hand appears. It becomes visible again
                // here just before the slide.
                ghostBlockView.BlockCanvasGroup.alpha = 1;
            }
            yield return StartCoroutine(MoveGhostHand());
            if (ShouldEnd())
            {
                break;
            }
            yield return new WaitForSeconds(1f);
            // This fades out and destroys the ghost. The next pass builds a fresh one in
            // PrepareGhostView.
            yield return HideGhostHand(true);
            yield return new WaitForSeconds(0.5f);
        } while (!ShouldEnd());
    }

    private void Setup(int viewIndex)
    {
        paletteView = UI.PalettePanel.Instance.GetView(viewIndex);

        RectTransform paletteRectTrans = paletteView.GetComponent<RectTransform>();
        Rect paletteRect = paletteRectTrans.rect;

        // Set initial values
        initialPos = paletteView.transform.position + paletteView.transform.TransformPoint(new Vector3(-paletteRect.width / 2, paletteRect.height, 0));
        // TransformVector applies the view's rotation and scale but not its position. For example,
        // a 100×50 rect gives the local vector (-100, 50, 0), which is then converted to world
        // space.
        handOffset = paletteView.transform.TransformVector(new Vector3(-paletteRect.width, paletteRect.height, 0));
    }

    private static GameObject GetStartBlock()
    {
        // Looked up by object name on every call. Callers treat null as the start block being
        // missing.
        return GameObject.Find("Start IV");
    }

    private Views.InstructionBlockView GetStartBlockInstructionView()
    {
        // This relies on the start block existing. ShouldEnd checks GetStartBlock before calling
        // it.
        return GetStartBlock().GetComponentInChildren<Views.InstructionBlockView>();
    }

    /// <summary>
    /// Initializes the ghost hand block
    /// </summary>
    private void PrepareGhostView()
    {
        // New sprite
        DestroyGhostHand();
        // Instantiate ghost block
        ghostBlockView = FindObjectOfType<Managers.ViewManager>().InitiateGhostInstructionDrag(
            initialPos,
            paletteView.InstructionTypeDefinition.InstructionType,
            null);

        // The hand begins fully transparent and is parented to the ghost, so it moves and is
        // destroyed with it.
        spriteRenderer = SetupGhostHandSprite();

        ghostBlockView.DragAndDrop.IgnoreMouse = true;
        ghostBlockView.Fade(true);

        // Turning off raycast targets keeps the ghost from catching clicks meant for the real
        // palette and canvas.
        foreach (UnityEngine.UI.Image i in ghostBlockView.GetComponentsInChildren<UnityEngine.UI.Image>())
        {
            i.raycastTarget = false;
        }

        // Nested drag handlers are disabled so the ghost's inner blocks cannot be dragged.
        foreach (UI.DragAndDrop oldDragAndDrop in ghostBlockView.BackgroundImage.GetComponentsInChildren<UI.DragAndDrop>())
        {
            oldDragAndDrop.enabled = false;
            oldDragAndDrop.IgnoreMouse = true;
        }
        // Parameter views and their input fields are disabled so the ghost's values cannot be
        // edited.
        foreach (Views.ParameterBlockView p in ghostBlockView.BackgroundImage.GetComponentsInChildren<Views.ParameterBlockView>())
        {
            p.enabled = false;
            p.InputField.enabled = false;
        }

        // Simulate a grab for the block on the palette
        FindObjectOfType<Managers.ViewManager>().InitiateItemDrag(
            initialPos,
            ghostBlockView.gameObject,
            ghostBlockView,
            new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
    }

    private SpriteRenderer SetupGhostHandSprite()
    {
        // Hand
        GameObject ghostHandTransform = new GameObject();
        SpriteRenderer spriteRenderer = ghostHandTransform.AddComponent<SpriteRenderer>();
        ghostHandTransform.transform.parent = ghostBlockView.transform;
        spriteRenderer.sprite = ApplicationSpriteManager.Instance.Load("GhostHand");
        spriteRenderer.sortingLayerName = "ProgrammingCanvas";
        // Local offset of the hand from the ghost block's origin.
        spriteRenderer.transform.localPosition = new Vector3(150f, -100f, 0f);
        spriteRenderer.transform.localScale = new Vector3(1f, 1f, 1f);
        spriteRenderer.color = new Color(1, 1, 1, 0);
        return spriteRenderer;
    }

    private IEnumerator ShowGhostHand()
    {
        // ShowGhostHand runs in three phases: 0.2 s of fading in and growing, 0.5 s following the
        // palette, and then, after a 0.5 s pause, 0.2 s of shrinking. Each callback returns false
        // when the sprite is gone or the run should end.
        ghostBlockView.BlockCanvasGroup.alpha = 0;

        // Setup Initial Position
        initialPos = GetInitialGhostPosition();
        ghostBlockView.transform.position = initialPos;

        // Set fade and resize in a time parameterized way
        yield return CoroutineHelper.TimedLoop(ScaleHandUpDurationSec, progress =>
        {
            if (!spriteRenderer)
            {
                return false;
            }
            if (ShouldEnd())
            {
                End(false);
                return false;
            }
            // The alpha is progress/2, so the hand peaks at half opacity when progress reaches 1.
            spriteRenderer.color = new Color(1, 1, 1, progress / 2);
            spriteRenderer.transform.localScale *= HandScaleRadio;
            Vector3 targetPos = GetInitialGhostPosition();
            if (ghostBlockView)
            {
                // The ghost is lerped toward the palette's current position, which follows the
                // palette while it scrolls.
                ghostBlockView.transform.position = Vector3.Lerp(initialPos, targetPos, progress);
            }
            return true;
        });

        // Update initial position cause palette is moving
        initialPos = GetInitialGhostPosition();
        yield return CoroutineHelper.TimedLoop(RepositionHandSec, progress =>
        {
            if (ShouldEnd())
            {
                End(false);
                return false;
            }
            Vector3 targetPos = GetInitialGhostPosition();
            if (ghostBlockView)
            {
                ghostBlockView.transform.position = Vector3.Lerp(initialPos, targetPos, progress);
            }
            return true;
        });
        initialPos = GetInitialGhostPosition();

        yield return new WaitForSeconds(0.5f);
        // Set fade and resize in a time parameterized way
        yield return CoroutineHelper.TimedLoop(ScaleHandDownDurationSec, progress =>
        {
            if (ShouldEnd())
            {
                End(false);
                return false;
            }
            if (!spriteRenderer)
            {
                return false;
            }
            // Dividing by the same ratio undoes the per-frame growth from the first phase.
            spriteRenderer.transform.localScale /= HandScaleRadio;
            Vector3 targetPos = GetInitialGhostPosition();
            if (ghostBlockView)
            {
                ghostBlockView.transform.position = Vector3.Lerp(initialPos, targetPos, progress);
            }
            return true;
        });
    }

    private IEnumerator HideGhostHand(bool cleanupWhenDone = true)
    {
        if (spriteRenderer && ghostBlockView)
        {
            // The fade starts from the hand's current alpha. The block's alpha takes the same
            // value, for example 0.5 × (1 − 0.5) = 0.25 halfway through.
            float startHandAlpha = spriteRenderer.color.a;
            yield return CoroutineHelper.TimedLoop(HideHandSec, progress =>
            {
                if (!spriteRenderer)
                {
                    return false;
                }
                var blockAlpha = (1 - progress) * startHandAlpha;
                spriteRenderer.color = new Color(1, 1, 1, blockAlpha);
                if (ghostBlockView)
                {
                    ghostBlockView.BlockCanvasGroup.alpha = blockAlpha;
                }
                return true;
            });
        }

        if (cleanupWhenDone)
        {
            Cleanup();
        }
    }

    private IEnumerator MoveGhostHand()
    {
        // Setup Initial Position
        initialPos = GetInitialGhostPosition();
        // Dividing by the distance keeps the world speed constant. For example, a distance of 5,
        // speed 10 and deltaTime 0.02 give a step of 0.04, so about 25 frames. If the two points
        // coincide, the step becomes infinite and the loop ends after one frame.
        for (float f = 0.0f; f < 1.0f; f += MoveHandSpeed * Time.deltaTime / Vector3.Distance(GetFinalGhostPosition(), initialPos))
        {
            if (ShouldEnd())
            {
                End(false);
                yield break;
            }
            // Check if end block is still there, may have been destroyed
            if (!GetStartBlock() || !ghostBlockView)
            {
                // When the start block or the ghost is gone, the ghost is left where it is and not
                // snapped to the target.
                yield break;
            }
            // Update position
            ghostBlockView.transform.position = Vector3.Lerp(initialPos, GetFinalGhostPosition(), f);
            yield return null;
        }
        // The last step usually stops short of 1, so the ghost is snapped exactly onto the target.
        if (ghostBlockView)
        {
            ghostBlockView.transform.position = GetFinalGhostPosition();
        }
    }

    private Vector3 GetInitialGhostPosition()
    {
        if (!paletteView)
        {
            // A zero vector is returned when the palette view is missing.
            return new Vector3();
        }
        return paletteView.transform.position + handOffset;
    }

    private Vector3 GetFinalGhostPosition()
    {
        GameObject startBlock = GetStartBlock();
        if (!startBlock)
        {
            return new Vector3();
        }
        // The target is two world units to the right of the start block's position.
        return startBlock.transform.position + (Vector3.right * 2);
    }
    #endregion
}
