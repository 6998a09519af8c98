using EnhancedUI;
using Managers;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class that manages the uGUI Canvas parent window
/// manages zoom functionality on the canvas
/// </summary>
namespace UI.CanvasInput
{
    /// <summary>
    /// Animates the canvas content toward a target scale and position in LateUpdate, and stores the
    /// zoom level per project in PlayerPrefs.
    /// </summary>
    public class CanvasContentSizeManager : MonoBehaviour
    {
        public enum ZoomLevel
        {
            /// <summary>
            /// Members run from largest to smallest scale. ZoomIn decrements and ZoomOut increments
            /// the level, so reordering them inverts the buttons. Their names are also the saved
            /// values.
            /// </summary>
            X200, X150, X100, X075, X050
        }

        private ZoomLevel currentZoomLevel = ZoomLevel.X100;

        private RectTransform contentRectTransform;

        // Animation is finished when progress = 1
        public float AnimationProgress = 1f;

        /// <summary>
        /// A per-second rate: an animation reaches progress 1 after about 1 / 7.5 ≈ 0.13 s of
        /// frames without dragging.
        /// </summary>
        private const float canvasLerpMovementspeed = 7.5f;
        public CanvasScrollRect CanvasScrollRect;
        private Vector3 targetSize;
        private Vector3 targetPosition;

        /// <summary>
        /// Stores instance reference
        /// </summary>
        public static CanvasContentSizeManager Instance;

        /// <summary>
        /// The blue color for the "Selected" State
        /// </summary>
        [Tooltip("The blue color for the Zoom+/Zoom-/Reset Buttons")]
        public Color blue;

        /// <summary>
        /// Boring gray! Will pierce your soul.
        /// </summary>
        [Tooltip("The gray (used in all states except for selected)")]
        public Color gray;

        /// <summary>
        /// The uGUI Button that is representing the Zoom+ functionality
        /// </summary>
        [Tooltip("The Zoom In Button")]
        public Button zoomIn;

        /// <summary>
        /// The uGUI Button that is representing the Zoom- functionality
        /// </summary>
        [Tooltip("The Zoom Out Button")]
        public Button zoomOut;

        /// <summary>
        /// The uGUI Button that is representing the reset functionality; It resets zoom + position back to default
        /// </summary>
        [Tooltip("The Reset Button")]
        public Button reset;

        private void Awake()
        {
            Instance = this;
            UpdateZoomPanButtonColors();
            // Initialize must run before any zoom, reset or drag end, because those paths use
            // contentRectTransform.
            CanvasScrollRect.OnDragEnd += OnDragEnd;
        }

        void OnDragEnd()
        {
            // Save position for cancelled animations
            targetPosition = contentRectTransform.anchoredPosition;
        }

        private void UpdateZoomPanButtonColors()
        {
            // Blue marks the direction already taken: zoomIn above 100 %, zoomOut below 100 %,
            // reset at exactly 100 %.
            switch (currentZoomLevel)
            {
                case ZoomLevel.X200:
                    SetZoomPanButtonColor(zoomIn, true);
                    SetZoomPanButtonColor(zoomOut, false);
                    SetZoomPanButtonColor(reset, false);
                    break;
                case ZoomLevel.X150:
                    SetZoomPanButtonColor(zoomIn, true);
                    SetZoomPanButtonColor(zoomOut, false);
                    SetZoomPanButtonColor(reset, false);
                    break;
                case ZoomLevel.X100:
                    SetZoomPanButtonColor(zoomIn, false);
                    SetZoomPanButtonColor(zoomOut, false);
                    SetZoomPanButtonColor(reset, true);
                    break;
                case ZoomLevel.X075:
                    SetZoomPanButtonColor(zoomIn, false);
                    SetZoomPanButtonColor(zoomOut, true);
                    SetZoomPanButtonColor(reset, false);
                    break;
                case ZoomLevel.X050:
                    SetZoomPanButtonColor(zoomIn, false);
                    SetZoomPanButtonColor(zoomOut, true);
                    SetZoomPanButtonColor(reset, false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets zoom targets
        /// </summary>
        /// <param name="zoomLevel"></param>
        private void SetTargetSize(ZoomLevel zoomLevel)
        {
            switch (zoomLevel)
            {
                case ZoomLevel.X200:
                    targetSize = new Vector3(2f, 2f, 2f);
                    break;
                case ZoomLevel.X150:
                    targetSize = new Vector3(1.5f, 1.5f, 1.5f);
                    break;
                case ZoomLevel.X100:
                    targetSize = new Vector3(1.0f, 1.0f, 1.0f);
                    break;
                case ZoomLevel.X075:
                    targetSize = new Vector3(0.75f, 0.75f, 0.75f);
                    break;
                case ZoomLevel.X050:
                    targetSize = new Vector3(0.5f, 0.5f, 0.5f);
                    break;
                default:
                    break;
            }

            // Trigger animation
            AnimationProgress = 0f;

            UpdateZoomPanButtonColors();

            Debug.Log("[CanvasContentSizeManager]: saving : " + zoomLevel.ToString());
            // The key is "ZoomLevel_" plus the current project id, and the value is the enum name,
            // for example "X150". Renaming members makes older saved values unreadable by
            // LoadZoomLevel.
            PlayerPrefs.SetString("ZoomLevel_" + AppManager.Instance.CurrentProjectID, zoomLevel.ToString());
        }

        /// <summary>
        /// Sets the color of the assigned Button (will stay)
        /// </summary>
        /// <param name="b">The button whose color to change</param>
        /// <param name="current">if true Sets the blue color</param>
        private void SetZoomPanButtonColor(Button b, bool current)
        {
            string spriteName = "";
            if (current)
            {
                // Buttons are told apart by GameObject name, so zoomIn, zoomOut and reset need
                // distinct names. Any button matching neither zoomIn nor zoomOut gets the reset
                // sprite.
                if (b.name.Equals(zoomIn.name))
                {
                    spriteName = "icon_zoomin_blue";
                }
                else if (b.name.Equals(zoomOut.name))
                {
                    spriteName = "icon_zoomout_blue";
                }
                else
                {
                    spriteName = "icon_normal_blue";
                }
            }
            else
            {
                if (b.name.Equals(zoomIn.name))
                {
                    spriteName = "icon_zoomin_gray";
                }
                else if (b.name.Equals(zoomOut.name))
                {
                    spriteName = "icon_zoomout_gray";
                }
                else
                {
                    spriteName = "icon_normal_gray";
                }
            }

            b.image.sprite = ApplicationSpriteManager.Instance.Load(spriteName);
        }

        /// <summary>
        /// Called by a "UnityEvent" in the zoom + Button
        /// </summary>
        public void ZoomIn()
        {
            // At the limit the level stays put, but SetTargetSize still runs, restarting the
            // animation and saving again.
            if (currentZoomLevel > ZoomLevel.X200)
            {
                currentZoomLevel--;
            }

            SetTargetSize(currentZoomLevel);
        }

        /// <summary>
        /// Called by a "UnityEvent" in the zoom - Button
        /// </summary>
        public void ZoomOut()
        {
            if (currentZoomLevel < ZoomLevel.X050)
            {
                currentZoomLevel++;
            }

            // At the X050 limit the level stays put, but the animation restarts and the level is
            // saved again.
            SetTargetSize(currentZoomLevel);
        }

        /// <summary>
        /// Called by a "Unity Event" in the reset Button
        /// </summary>
        public void ResetView()
        {
            // The position target is set first. SetTargetSize then resets progress too, so scale
            // and position animate together.
            CenterView();
            currentZoomLevel = ZoomLevel.X100;
            SetTargetSize(currentZoomLevel);
        }

        /// <summary>
        /// Called by ResetView
        /// </summary>
        public void CenterView()
        {
            targetPosition = Vector2.zero;
            AnimationProgress = 0f;
        }

        /// <summary>
        /// Enables or Disables physical simulations for all elements "under" the CanvasContentSizeManager
        /// </summary>
        /// <param name="enable">If true enables physical simulations</param>
        public void EnablePhysicsSimulation(bool enable)
        {
            Rigidbody2D[] tmpAllRigidbodiesInTree = GetComponentsInChildren<Rigidbody2D>();

            foreach (Rigidbody2D tmpRigidbody in tmpAllRigidbodiesInTree)
            {
                tmpRigidbody.simulated = enable;
            }
        }

        /// <summary>
        /// Initialization Method
        /// </summary>
        public void Initialize()
        {
            contentRectTransform = GetComponent<RectTransform>();
            // Centre anchors make an anchoredPosition of zero mean the content is centred on its
            // parent. CenterView relies on this.
            contentRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            contentRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            // Each call doubles sizeDelta again, so this must run only once per content object.
            contentRectTransform.sizeDelta = contentRectTransform.sizeDelta * 2f;
            contentRectTransform.anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// Loads the zoom level
        /// </summary>
        public void LoadZoomLevel(Guid projectID)
        {
            string storedZoomLevel = PlayerPrefs.GetString("ZoomLevel_" + projectID);
            Debug.Log("[CanvasContentSizeManager]: loaded zoom level was: " + storedZoomLevel);

            // A missing key returns "", which fails to parse, so the level falls back to 100 %.
            currentZoomLevel = ZoomLevel.X100;

            ZoomLevel zoomLevel;
            if (Enum.TryParse(storedZoomLevel, out zoomLevel))
            {
                currentZoomLevel = zoomLevel;
            }

            SetTargetSize(currentZoomLevel);
        }

        /// <summary>
        /// Handles the "progress" of the animation for size changes
        /// </summary>
        private void LateUpdate()
        {
            // Dragging pauses the animation without advancing progress. It resumes when the drag
            // ends, toward the position saved in OnDragEnd.
            if (AnimationProgress < 1f && !CanvasScrollRect.IsDragging)
            {
                AnimationProgress += Time.deltaTime * canvasLerpMovementspeed;
                // The lerp starts from the current value each frame, which gives an ease-out. At
                // 60 fps the first frame has t = 0.125 and covers 12.5 % of the gap. Once progress
                // reaches 1, the content snaps exactly to the target.
                contentRectTransform.localScale = Vector3.Lerp(contentRectTransform.localScale, targetSize, Mathf.Clamp01(AnimationProgress));
                contentRectTransform.anchoredPosition = Vector2.Lerp(contentRectTransform.anchoredPosition, targetPosition, Mathf.Clamp01(AnimationProgress));
            }
        }
    }
}
