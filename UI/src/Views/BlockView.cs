/*
 * Base for draggable blocks on a programming canvas: sizes, collider layouts and sprite swaps all
 * come from the background sprite's pixel rect scaled by PPUScale. Initialize must run first. It
 * caches components, adds a CanvasGroup, creates a hidden ghost when a Snap component exists, and
 * registers with the view manager. PostFactoryInitialize then sizes the ghost and colliders, so
 * the ghost and sprites must already exist. For a snap, the block jumps at once while its child
 * backgrounds keep their on-screen place. LateUpdate then lerps each background back to zero
 * offset after a frame delay shared by all blocks, running a one-shot completion and removing the
 * snap strip.
 */
using System.Collections;
using System.Collections.Generic;
using UI;
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Views.Ghosts;

namespace Views
{
    public abstract class BlockView : MonoBehaviour
    {
        /// <summary>
        /// Fetched in Initialize; whether Snap is present decides if a ghost is created, and
        /// LateUpdate uses Snap when a snap animation ends.
        /// </summary>
        [System.NonSerialized]
        public DragAndDrop DragAndDrop;
        [System.NonSerialized]
        public Snap Snap;

        public InputField InputField;
        public BoxCollider2D RightCollider;
        public BoxCollider2D LeftCollider;
        public BoxCollider2D TopCollider;
        public Image IconImage;
        
        /// <summary>
        /// SetHighlight swaps between these two only when a highlight icon sprite is set.
        /// </summary>
        [System.NonSerialized]
        public Sprite IconImageSprite;
        [System.NonSerialized]
        public Sprite HighlightIconImageSprite;

        /// <summary>
        /// SetHighlight and SetLiftup choose among these three; BackgroundImageSprite also feeds
        /// PPUScale and gates SetBackgroundSize.
        /// </summary>
        [System.NonSerialized]
        public Sprite BackgroundImageSprite;
        [System.NonSerialized]
        public Sprite BackgroundHighlightImageSprite;
        [System.NonSerialized]
        public Sprite BackgroundLiftUpImageSprite;

        [System.NonSerialized]
        public RectTransform BlockViewRectTransform;
        [System.NonSerialized]
        public RectTransform BackgroundRectTransform;
        [System.NonSerialized]
        public CanvasGroup BlockCanvasGroup;

        public Image BackgroundImage;
        public GameObject GhostPrefab;

        /// <summary>
        /// Filled by CreateInitialDisabledGhost and left null when the block has no Snap, while
        /// ConfigureGhostSize needs them set.
        /// </summary>
        [System.NonSerialized]
        private GhostView ghost;
        [System.NonSerialized]
        protected RectTransform ghostRectTransform;
        [System.NonSerialized]
        private Image ghostImage;

        [System.NonSerialized]
        public Dictionary<string, Sprite> ModeImages = new Dictionary<string, Sprite>();
        /// <summary>
        /// ConfigureStaticColliders casts each entry to BoxCollider2D, so every element must be
        /// one.
        /// </summary>
        public Collider2D[] StaticColliders2D = new Collider2D[0];

        #region ArbitrarySizing

        public abstract float TotalVisualSizeX();
        public abstract GhostView GetGhostRepresentation();


        /// <summary>
        /// 1 with 2x sprites and 0.5 otherwise; multiplies the fixed pixel constants below.
        /// </summary>
        public float PixelMeasureFactor
        {
            get
            {
                return ApplicationSpriteManager.Use2X ? 1.0f : 0.5f;
            }
        }

        /// <summary>
        /// Ratio of the background sprite's pixels per unit to the canvas scaler's reference. Sizes
        /// divide by it: a 200 ppu sprite against a reference of 100 gives 2, so a 300 px wide rect
        /// measures 150 units. Needs BackgroundImageSprite set.
        /// </summary>
        public float PPUScale
        {
            get
            {
                return (BackgroundImageSprite.pixelsPerUnit / (ProgrammingCanvas.Instance.CanvasScaler.referencePixelsPerUnit));
            }
        }

        /// <summary>
        /// Width of the displayed sprite's rect in canvas units, or 0 with no sprite shown. It is
        /// divided by the scale of BackgroundImageSprite, not of the shown sprite.
        /// </summary>
        public virtual float OwnBounderySizeX
        { 
            get
            {
                return !CurrentBackgroundSprite ? 0.0f : CurrentBackgroundSprite.rect.width / PPUScale;
            }
        }

        public virtual float OwnBounderySizeY
        { 
            get
            {
                return !CurrentBackgroundSprite ? 0.0f : CurrentBackgroundSprite.rect.height / PPUScale;
            }
        }

        /// <summary>
        /// Visual size is boundary minus whitespace: a boundary height of 100 with BottomWhitespace
        /// 18 and TopWhiteSpace 0 gives 82.
        /// </summary>
        public float OwnInitialVisualSizeX
        {
            get
            {
                return OwnBounderySizeX - RightSideWhitespace;
            }
        }

        public float OwnInitialVisualSizeY
        {
            get
            {
                return OwnBounderySizeY - BottomWhitespace - TopWhiteSpace;
            }
        }

        /// <summary>
        /// Used for collider layout; subclasses can override it, and by default it is the initial
        /// visual size.
        /// </summary>
        public virtual float OwnVisualSizeX
        {
            get
            {
                return OwnInitialVisualSizeX;
            }
        }

        public virtual float OwnVisualSizeY
        {
            get
            {
                return OwnInitialVisualSizeY;
            }
        }

        /// <summary>
        /// With PixelMeasureFactor 0.5 and PPUScale 1 this is 45.5 minus the right whitespace.
        /// </summary>
        public virtual float BottomAnchorFromRightVisualEdge
        {
            get
            {
                return (PixelMeasureFactor * 91) / PPUScale - RightSideWhitespace;
            }
        }

        /// <summary>
        /// 36 × 0.5 / 1 = 18 units without 2x sprites, or 36 with them, at PPUScale 1.
        /// </summary>
        public virtual float BottomWhitespace
        {
            get
            {
                return (PixelMeasureFactor * 36) / PPUScale;
            }
        }

        public virtual float TopWhiteSpace
        {
            get
            {
                return 0.0f / PPUScale;
            }
        }

        public virtual float RightSideWhitespace
        {
            get
            {
                return 0.0f;
            }
        }

        #endregion

        #region LiftupSetup
        
        /// <summary>
        /// Reads and writes the background Image directly, so highlight and lift-up swaps show at
        /// once.
        /// </summary>
        public Sprite CurrentBackgroundSprite
        {
            get { return BackgroundImage.sprite; }
            set { BackgroundImage.sprite = value; }
        }

        #endregion

        #region ImageSettersAndGetters

        /// <summary>
        /// Makes the block rect match the sprite's boundary size; does nothing until Initialize has
        /// cached the rect and a background sprite is assigned.
        /// </summary>
        public virtual void SetBackgroundSize()
        {
            if (BlockViewRectTransform && BackgroundImageSprite)
            {
                BlockViewRectTransform.sizeDelta = new Vector2(OwnBounderySizeX, OwnBounderySizeY);
            }
        }

        public Sprite CurrentIconImageSprite
        {
            get { return IconImage.sprite; }
            set { IconImage.sprite = value; }
        }

        /// <summary>
        /// Works only after Initialize has created the ghost; before that it logs an error and
        /// returns null or drops the value.
        /// </summary>
        public Sprite GhostSprite
        {
            get
            {
                if (ghostImage != null)
                {
                    return ghostImage.sprite;
                }
                else
                {
                    Debug.LogError("Need to initialize Blockview before getting Ghost Sprite");
                    return null;
                }
            }
            set
            {
                if (ghostImage != null)
                {
                    ghostImage.sprite = value;
                }
                else
                {
                    Debug.LogError("Need to initialize Blockview before setting Ghost Sprite");
                }
            }
        }

        /// <summary>
        /// Reading moves the ghost onto the block's current position first, so callers get an
        /// aligned ghost.
        /// </summary>
        public GhostView Ghost
        {
            get
            {
                UpdateGhostPosition();
                return ghost;
            }
            set { ghost = value; }
        }

        /// <summary>
        /// Copies the block's world position onto the ghost; does nothing when there is no ghost.
        /// </summary>
        public virtual void UpdateGhostPosition()
        {
            if (ghostRectTransform)
            {
                ghostRectTransform.position = transform.position;
            }
        }

        #endregion

        #region InitializationRubbish

        /// <summary>
        /// The ghost goes under the canvas ghost container with local values kept, not under this
        /// block, and its image starts disabled.
        /// </summary>
        void CreateInitialDisabledGhost()
        {
            var effectGameObject = Instantiate(GhostPrefab, transform.position, transform.rotation) as GameObject;
            effectGameObject.name = "Ghost: " + transform.name;

            ghost = effectGameObject.GetComponent<GhostView>();
            ghost.transform.SetParent(ProgrammingCanvas.Instance.GhostContainer.transform, false);
            ghostRectTransform = ghost.GetComponent<RectTransform>();
            ghostImage = ghost.GetComponent<Image>();
            ghostImage.enabled = false;
        }

        /// <summary>
        /// Call after Initialize and after the sprites are set, since sizing reads the ghost sprite
        /// and the background sprite's pixels per unit.
        /// </summary>
        public virtual void PostFactoryInitialize()
        {
            ConfigureGhostSize();
            ConfigureDynamicColliders();
            ConfigureStaticColliders();
            
            
        }

        /// <summary>
        /// Ghost size in canvas units from its own sprite's pixel rect, with the same PPUScale as
        /// the block.
        /// </summary>
        protected void ConfigureGhostSize()
        {
            ghostRectTransform.sizeDelta = new Vector2(ghostImage.sprite.rect.width / (PPUScale), ghostImage.sprite.rect.height / (PPUScale));
        }

        /// <summary>
        /// Each static box spans the visual size. The x offset moves with the pivot so the box
        /// starts at the left edge: width 100 gives 0 at pivot x 0.5 and 50 at pivot 0. The y
        /// offset of minus half the height hangs the box below the top.
        /// </summary>
        protected virtual void ConfigureStaticColliders()
        {
            RectTransform myRect = GetComponent<RectTransform>();
            foreach (var item in StaticColliders2D)
            {
                var boxCollider = (BoxCollider2D)item;
                boxCollider.offset = new Vector2(OwnVisualSizeX * 0.5f + OwnVisualSizeX * (0.0f - myRect.pivot.x), -OwnVisualSizeY * 0.5f);
                boxCollider.size = new Vector2(OwnVisualSizeX , OwnVisualSizeY);
            }
        }

        /// <summary>
        /// Side strips are 0.6 times the visual height wide. The left one sits at the rect's
        /// anchored position and the right one a visual width to the right of the block. The top
        /// box is centred on the block, a square half the visual width.
        /// </summary>
        protected virtual void ConfigureDynamicColliders()
        {
            RectTransform myRect = GetComponent<RectTransform>();
            if (LeftCollider)
            {
                LeftCollider.transform.position = myRect.anchoredPosition3D;
                // Centres the strip on the body: at pivot y 1 it is minus half the visual height,
                // and lower pivots raise it by the uncovered share of the boundary height.
                LeftCollider.offset = -Vector2.up * OwnVisualSizeY * 0.5f + (1.0f - myRect.pivot.y) * OwnBounderySizeY * Vector2.up;
                LeftCollider.size = new Vector2(OwnVisualSizeY * 0.6f, OwnVisualSizeY * 0.95f);
            }
            if (RightCollider)
            {
                RightCollider.transform.position = (transform.position + Vector3.right * OwnVisualSizeX);
                RightCollider.offset = -Vector2.up * OwnVisualSizeY * 0.5f + (1.0f - myRect.pivot.y) * OwnBounderySizeY * Vector2.up;
                RightCollider.size = new Vector2(OwnVisualSizeY * 0.6f, OwnVisualSizeY * 0.9f);
            }
            if (TopCollider)
            {
                TopCollider.offset = TopCollider.transform.InverseTransformPoint(transform.position);
                TopCollider.size = Vector2.one * OwnVisualSizeX * 0.5f;
            }
        }

        /// <summary>
        /// Adds the CanvasGroup that Fade depends on, creates the ghost only for snappable blocks,
        /// and registers with the view manager, which OnDestroy undoes.
        /// </summary>
        public void Initialize()
        {
            DragAndDrop = GetComponent<DragAndDrop>();
            Snap = GetComponent<Snap>();
            BlockViewRectTransform = GetComponent<RectTransform>();
            BlockCanvasGroup = BlockViewRectTransform.gameObject.AddComponent<CanvasGroup>();
            BackgroundRectTransform = BackgroundImage.gameObject.GetComponent<RectTransform>();

            if (Snap != null)
            {
                CreateInitialDisabledGhost();
            }

            AppManager.Instance.ViewManager.AddView(this);
        }
        #endregion

        /// <summary>
        /// The ghost is not a child of this block, so it is destroyed here explicitly.
        /// </summary>
        public virtual void OnDestroy()
        {
            AppManager.Instance.ViewManager.RemoveView(this);

            if (ghost != null)
            {
                Destroy(ghost.gameObject);
            }
        }
        
        public virtual void OnLongPress()
        {
        }

        public virtual void DidSingleTap(BaseEventData eventData)
        {
            
        }

        public virtual void LiftStrip(bool showLiftUp)
        {
            SetLiftup(showLiftUp);
        }

        public virtual void SetLiftup(bool showLiftUp)
        {
            CurrentBackgroundSprite = showLiftUp ? BackgroundLiftUpImageSprite : BackgroundImageSprite;
        }

        /// <summary>
        /// When no highlight icon exists the icon is left as it is and only the background changes.
        /// </summary>
        public virtual void SetHighlight(bool highlight)
        {
            CurrentBackgroundSprite = highlight ? BackgroundHighlightImageSprite : BackgroundImageSprite;
            if (HighlightIconImageSprite!=null)
            {
                CurrentIconImageSprite = highlight ? HighlightIconImageSprite : IconImageSprite;
            }
        }

        /// <summary>
        /// Lets Fade ignore repeated calls with the same value.
        /// </summary>
        private bool faded = false;

        /// <summary>
        /// Fading moves the block onto the deletion canvas at 0.70 alpha; unfading returns it to
        /// the programming canvas content at full alpha. Both moves keep the world position.
        /// </summary>
        public void Fade(bool fade)
        {
            if (fade && !faded)
            {
                faded = true;
                BlockCanvasGroup.alpha = fade ? 0.70f : 1.0f;
                Transform().SetParent(DeletionCanvas.Instance.transform, true);
            }
            else if (!fade && faded)
            {
                faded = false;
                BlockCanvasGroup.alpha = fade ? 0.70f : 1.0f;
                Transform().SetParent(ProgrammingCanvas.Instance.Content.transform, true);
            }
        }

        protected IEnumerator WaitForKeyboardAndAnimateBlockIntoView()
        {
            if (TouchScreenKeyboard.isSupported || Application.isEditor)
            {
            }
            yield break;
        }

        /// <summary>
        /// Static, so every block shares one pending delay; the latest SetPositionAndAnimate sets
        /// it for all.
        /// </summary>
        protected static int frameToWaitFor = 0;
        public delegate void SnapCompletionDelegate();
        public bool CompletingSnappingAnimation = false;
        private Vector3 backupPosition = new Vector3();
        private Vector3 initialAnimationPosition = new Vector3();
        public float newTargetPositionProgress = 0.0f;
        public SnapCompletionDelegate AnimationCompletion = null;

        /// <summary>
        /// After the delay, progress grows by deltaTime / SnapSpeedInSeconds each frame, so the
        /// lerp takes about that many seconds: 0.2 s at 60 fps is 12 frames. At 1 the completion
        /// runs once and is cleared, state resets, and the candidate strip is removed from the
        /// snapping set.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (CompletingSnappingAnimation && frameToWaitFor <= Time.frameCount)
            {
                newTargetPositionProgress = Mathf.Clamp01(newTargetPositionProgress + Time.deltaTime / Consts.SnapSpeedInSeconds);
                // A zero start offset leaves nothing to move, so the block only waits out the
                // progress.
                if (initialAnimationPosition!=Vector3.zero)
                {
                    BackgroundRectTransform.anchoredPosition3D = Vector3.Lerp(initialAnimationPosition, Vector3.zero, newTargetPositionProgress);
                }
                if (newTargetPositionProgress == 1.0f)
                {
                    if (AnimationCompletion != null)
                    {
                        AnimationCompletion();
                        AnimationCompletion = null;
                    }
                    initialAnimationPosition = Vector3.zero;
                    newTargetPositionProgress = 0.0f;
                    CompletingSnappingAnimation = false;
                    Snap.SnappingStrips.Remove(Snap.FindCandidateOwner());
                }
            }
        }

        /// <summary>
        /// GetComponentsInChildren also returns this block's own component, so the array includes
        /// this block.
        /// </summary>
        protected BlockView[] childBlockViews;

        protected void UpdateChildHeirachy()
        {
            childBlockViews = gameObject.GetComponentsInChildren<BlockView>();
        }

        public void BackupBackgroundPosition()
        {
            backupPosition = BackgroundRectTransform.position;
        }

        /// <summary>
        /// When the position changes, each block in the hierarchy, this one included, saves its
        /// background's world position. The block then jumps and each background is put back, so it
        /// sits offset from its new parent and lerps home once frameDelay frames pass. An unchanged
        /// position only starts the animation flag.
        /// </summary>
        public void SetPositionAndAnimate(Vector3 positionToSet, int frameDelay=3)
        {
            if (positionToSet != transform.position)
            {
                UpdateChildHeirachy();
                frameToWaitFor = Time.frameCount + frameDelay;
                foreach (var item in childBlockViews)
                {
                    item.BackupBackgroundPosition();
                }
                SetPositionInstantly(positionToSet);
                foreach (var item in childBlockViews)
                {
                    item.RestoreBackgroundPosition();
                }
                return;
            }
            else
            {
                CompletingSnappingAnimation = true;
            }
        }

        /// <summary>
        /// Pair with BackupBackgroundPosition: restores the saved world position and records the
        /// resulting local offset as the lerp start.
        /// </summary>
        public void RestoreBackgroundPosition()
        {
            BackgroundRectTransform.position = backupPosition;
            CompletingSnappingAnimation = true;
            initialAnimationPosition = BackgroundRectTransform.anchoredPosition3D;
            newTargetPositionProgress = 0.0f;
        }

        #region Setters/Getters

        public virtual Vector3 Position()
        {
            return transform.position;
        }
        
        /// <summary>
        /// Z is always set to the canvas plane distance.
        /// </summary>
        public virtual void SetPositionInstantly(Vector2 position)
        {
            transform.position = new Vector3(position.x, position.y, ProgrammingCanvas.Instance.Canvas.planeDistance);
        }

        /// <summary>
        /// With hasParent the parent is moved instead of the block, in local space, both with Z at
        /// the plane distance.
        /// </summary>
        public virtual void SetInitialPosition(Vector2 position, bool hasParent)
        {
            if (hasParent)
            {
                Debug.Log(name + " has been told to set parent " + transform.parent.name + " position to " + position.x + ", " + position.y);
                transform.parent.localPosition = new Vector3(position.x, position.y, ProgrammingCanvas.Instance.Canvas.planeDistance);
            }
            else
            {
                Debug.Log(name + " has been told to set position to " + position.x + ", " + position.y);
                transform.localPosition = new Vector3(position.x, position.y, ProgrammingCanvas.Instance.Canvas.planeDistance);
            }
        }

        /// <summary>
        /// Fade re-parents through this, so an override changes which transform moves between
        /// canvases.
        /// </summary>
        public virtual Transform Transform()
        {
            return transform;
        }

        public virtual Transform ParentTransform()
        {
            return transform.parent;
        }

        public virtual void SetParentTransform(Transform newTransform)
        {
            transform.SetParent(newTransform);
        }
        #endregion
    }
}
