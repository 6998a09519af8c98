/*
 * Drives a Unity UI pane from the DisplayPaneModel singleton. Whenever the model raises its change
 * notification, the pane shows or hides itself, refreshes its label, background sprite and resize
 * button, and installs a per-frame animation toward either the large centered layout or the small
 * layout. LateUpdate runs that animation step each frame until the step reports it is finished. In
 * small mode the pane can be dragged, clamped so it stays clear of the top bar and palette strips.
 * Ending a drag reruns the model-change handler, which snaps the pane to the nearest of nine
 * anchor points, while the two button callbacks only ask the model for a new mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Content.Assets.Sdk.DataModels;
using Managers;
using Messaging;
using Model;
using Newtonsoft.Json;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils;

namespace Content
{
    public class DisplayPane : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
    {
	    public Text Label;
		public Image BackgroundImage;
        public Image DisplayBorderImage;

		public RectTransform DisplayRectTransform;
		public RectTransform DisplayImageRectTransform;
		public RectTransform InnerBorderRecttransform;

	    public SpriteState Smaller;
	    public SpriteState Larger;
	    public Button ResizeButton;
	    public Sprite EnlargeNormal;
	    public Sprite SmallerNormal;
		/// <summary>
		/// Heights of the strips the pane must stay clear of: the palette along the bottom edge and
		/// the top bar along the top. Both snapping and drag clamping subtract these from the
		/// canvas half-height.
		/// </summary>
		public float PalettePixelHeight = 120;
		public float TopbarPixelHeight = 60;

	    /// <summary>
	    /// Current animation step, which returns true while more frames are needed and false once
	    /// done, after which LateUpdate clears it. A later model change simply replaces whatever
	    /// step is running.
	    /// </summary>
	    private Func<bool> AnimationFunc;
	    /// <summary>
	    /// Progress gained per second of frame time, so an animation reaches progress 1 after about
	    /// 0.2 seconds.
	    /// </summary>
	    private const float animationSpeed = 5;
	    /// <summary>
	    /// Gap kept between the pane's edge and the canvas edge or the top and bottom strips, used
	    /// by both snapping and dragging.
	    /// </summary>
	    private const float edgePixelBuffer = 10;

	    /// <summary>
	    /// Mode reached by the last finished animation, using the same strings passed to the
	    /// model's SetMode. DisplayHide makes the next animation start from zero size at the canvas
	    /// origin.
	    /// </summary>
	    private string lastDisplayPaneMode = "DisplayHide";
	    private Vector2 centerAnchoredPosition;
	    /// <summary>
	    /// The small size is exactly half the large one in each dimension (440.8 × 2 = 881.6 and
	    /// 275.5 × 2 = 551).
	    /// </summary>
	    private Vector2 displaySmallSize = new Vector2(440.80002f, 275.5f);
        private Vector2 displayLargeSize = new Vector2(881.60004f, 551f);
        private Canvas parentCanvas;
		private RectTransform parentCanvasRectTransform;
		private RectTransform rectTransform;

		#region Monobehaviour Overrides
		private void Start()
		{
			// Resting spot of the large pane and also the center candidate when snapping, 30 units
			// above the canvas origin.
			centerAnchoredPosition = new Vector2(0, 30);

			// Matches the model's visibility at startup; deactivating here still lets the rest of
			// Start finish.
			gameObject.SetActive(DisplayPaneModel.Instance.IsShown);

		    // Paired with the removal in OnDestroy so the notification center stops calling this
		    // handler once the pane is destroyed.
		    NotificationCenter.Instance.DisplayPaneModelChangeNotification += OnDisplayPaneModelChange;

			// Canvas references needed by the drag and snapping math; they stay null until Start
			// has run.
			parentCanvas = transform.GetComponentInParent<Canvas>();
			parentCanvasRectTransform = parentCanvas.GetComponent<RectTransform>();
		    rectTransform = GetComponent<RectTransform>();
		}

		private void OnDestroy()
		{
		    NotificationCenter.Instance.DisplayPaneModelChangeNotification -= OnDisplayPaneModelChange;
		}

		/// <summary>
		/// Used for animations as they need to be animatable
		/// </summary>
		private void LateUpdate()
	    {
		    // Runs one animation step and drops the function as soon as it reports completion.
		    if (AnimationFunc != null && !AnimationFunc())
		    {
			    AnimationFunc = null;
		    }
	    }
		#endregion

	    /// <summary>
	    ///     The main update function which is triggered when the model sends out a notification
	    ///     Depending on mode will update label, style and position
	    /// </summary>
	    private void OnDisplayPaneModelChange(object sender, EventArgs e)
	    {
	        // Activates first so the rest of the handler and the animation run on an active
	        // object; deactivation is left to the end of the handler.
	        if (DisplayPaneModel.Instance.IsShown && !gameObject.activeSelf)
	        {
	            gameObject.SetActive(DisplayPaneModel.Instance.IsShown);
	        }

	        // Broadcast on every model change, shown or hidden, carrying the current visibility.
	        NotificationCenter.Instance.OnDisplayPaneViewChangeNotification(
	            new NotificationCenter.DisplayPaneViewChangeEventArgs(DisplayPaneModel.Instance.IsShown));


	        if (DisplayPaneModel.Instance.Label != null)
	        {
	            string label = DisplayPaneModel.Instance.Label;

	            // Labels over 50 characters keep their first 50 and get two dots appended, so a
	            // 60-character label becomes 52 characters.
	            if (DisplayPaneModel.Instance.Label.Length > 50)
	            {
	                label = DisplayPaneModel.Instance.Label.Substring(0, 50) + "..";
	            }
				var localizedString = LanguageManager.CompensateLeftToRight(label);
				Label.text = localizedString.Value;
	        }

	        // Reloads the background only when there is no sprite or its name differs from the
	        // model's ImageId, and only if the sprite manager accepts that id; otherwise the old
	        // sprite stays.
	        if (BackgroundImage.sprite && (BackgroundImage.sprite.name != DisplayPaneModel.Instance.ImageId) ||
	            !BackgroundImage.sprite)
	        {
	            if (ApplicationSpriteManager.Instance.DisplayPaneSpriteManager
	                .ValidSpriteName(DisplayPaneModel.Instance.ImageId))
	            {
	                BackgroundImage.sprite = ApplicationSpriteManager.Instance.DisplayPaneSpriteManager
	                    .RequestHighresImageLoad(DisplayPaneModel.Instance.ImageId);
	            }
	        }

			// Hiding only records the mode; the running animation is left in place, and the object
			// is switched off at the end of the handler, which stops LateUpdate from calling it.
			if (!DisplayPaneModel.Instance.IsShown)
			{
				lastDisplayPaneMode = "DisplayHide";
			}
			else if (DisplayPaneModel.Instance.IsFullscreen)
			{
				ResizeButton.image.sprite = SmallerNormal;
				ResizeButton.spriteState = Smaller;
				// The resize button is hidden while the top bar's web view is showing.
				ResizeButton.gameObject.SetActive(!TopBar.Instance.WebViewManager.IsShowing);

				// The lambda captures progress, so each installed animation has its own counter
				// starting at 0.
				var progress = 0f;
				AnimationFunc = () =>
				{
					Vector2 initialSizeDelta;
					Vector3 initialAnchoredPosition;
					// Start values are read inside the lambda on every frame, so unless the last
					// mode was a hide, each frame lerps from wherever the pane currently is; this
					// eases the approach to the large size and center.
					if (lastDisplayPaneMode == "DisplayHide")
					{
						initialSizeDelta = Vector2.zero;
						initialAnchoredPosition = Vector2.zero;
					}
					else
					{
						initialSizeDelta = DisplayRectTransform.sizeDelta;
						initialAnchoredPosition = DisplayRectTransform.anchoredPosition;
					}

					if (progress < 1)
					{
						progress = Mathf.Clamp01(progress + Time.deltaTime * animationSpeed);
						DisplayRectTransform.sizeDelta = Vector2.Lerp(initialSizeDelta, displayLargeSize, progress);
						DisplayRectTransform.anchoredPosition = Vector3.Lerp(initialAnchoredPosition, centerAnchoredPosition,
							progress);

						// The font size also lerps from its current value toward 65 and is
						// truncated to an int each frame.
						Label.fontSize = (int) Mathf.Lerp(Label.fontSize, 65, progress);

						DisplayBorderImage.color = new Color32(184, 184, 184, 255);

						return true;
					}

					// Recorded only once progress has reached 1, on the frame that ends the
					// animation.
					lastDisplayPaneMode = "DisplayLarger";
					return false;
				};
			}
			else if (DisplayPaneModel.Instance.IsShown)
			{
				ResizeButton.image.sprite = EnlargeNormal;
				ResizeButton.spriteState = Larger;
				ResizeButton.gameObject.SetActive(!TopBar.Instance.WebViewManager.IsShowing);

				var progress = 0f;
				// Unlike the fullscreen branch, start values are captured once before the lambda,
				// so this is a straight interpolation, and the snap target is computed from that
				// start position.
				Vector2 initialSizeDelta;
				Vector3 initialAnchoredPosition;
				if (lastDisplayPaneMode == "DisplayHide")
				{
					initialSizeDelta = Vector2.zero;
					initialAnchoredPosition = Vector2.zero;
				}
				else
				{
					initialSizeDelta = DisplayRectTransform.sizeDelta;
					initialAnchoredPosition = DisplayRectTransform.anchoredPosition;
				}

				var targetAchoredPosition = NearestSnappingPosition(initialAnchoredPosition);
				AnimationFunc = () =>
				{
					if (progress < 1)
					{
						progress = Mathf.Clamp01(progress + Time.deltaTime * animationSpeed);
						DisplayRectTransform.sizeDelta = Vector2.Lerp(initialSizeDelta, displaySmallSize, progress);
						DisplayRectTransform.anchoredPosition = Vector3.Lerp(initialAnchoredPosition, targetAchoredPosition,
							progress);

						// Same per-frame lerp from the current font size, here toward 18.
						Label.fontSize = (int) Mathf.Lerp(Label.fontSize, 18, progress);

						DisplayBorderImage.color = new Color32(184, 184, 184, 255);

						return true;
					}

					lastDisplayPaneMode = "DisplaySmaller";
					return false;
				};
			}

	        if (!DisplayPaneModel.Instance.IsShown && gameObject.activeSelf)
	        {
	            gameObject.SetActive(DisplayPaneModel.Instance.IsShown);
	        }
	    }

		/// <summary>
		/// Builds nine candidate centers: four corners, four edge midpoints and
		/// centerAnchoredPosition. Each is inset by half the pane's size at call time plus
		/// edgePixelBuffer, and kept clear of the top bar and palette. Returns the candidate
		/// closest to currentPosition; on equal distances the earlier list entry wins because
		/// OrderBy is stable. Example: with a 1024×768 canvas and a 440.8×275.5 pane, top-left is
		/// (−512+220.4+10, 384−60−137.75−10) = (−281.6, 176.25), and bottom-left y is
		/// −384+120+137.75+10 = −116.25.
		/// </summary>
		private Vector3 NearestSnappingPosition(Vector3 currentPosition)
		{
			var topLeftCorner = new Vector2(-GetCanvasHalfWidth() + GetDisplayHalfWidth() + edgePixelBuffer,
				GetCanvasHalfheight() - TopbarPixelHeight - GetDisplayHalfHeight() - edgePixelBuffer);
			var topRightCorner = new Vector2(GetCanvasHalfWidth() - GetDisplayHalfWidth() - edgePixelBuffer,
				GetCanvasHalfheight() - TopbarPixelHeight - GetDisplayHalfHeight() - edgePixelBuffer);
			var bottomLeftCorner = new Vector2(-GetCanvasHalfWidth() + GetDisplayHalfWidth() + edgePixelBuffer,
				-GetCanvasHalfheight() + PalettePixelHeight + GetDisplayHalfHeight() + edgePixelBuffer);
			var bottomRightCorner = new Vector2(GetCanvasHalfWidth() - GetDisplayHalfWidth() - edgePixelBuffer,
				-GetCanvasHalfheight() + PalettePixelHeight + GetDisplayHalfHeight() + edgePixelBuffer);
			var topMiddle = new Vector2(centerAnchoredPosition.x,
				GetCanvasHalfheight() - TopbarPixelHeight - GetDisplayHalfHeight() - edgePixelBuffer);
			var bottomMiddle = new Vector2(centerAnchoredPosition.x,
				-GetCanvasHalfheight() + PalettePixelHeight + GetDisplayHalfHeight() + edgePixelBuffer);
			var rightMiddle = new Vector2(GetCanvasHalfWidth() - GetDisplayHalfWidth() - edgePixelBuffer,
				centerAnchoredPosition.y);
			var leftMiddle = new Vector2(-GetCanvasHalfWidth() + GetDisplayHalfWidth() + edgePixelBuffer,
				centerAnchoredPosition.y);

			var distanceTopLeft = Vector2.Distance(currentPosition, topLeftCorner);
			var distanceTopRight = Vector2.Distance(currentPosition, topRightCorner);
			var distanceBottomLeft = Vector2.Distance(currentPosition, bottomLeftCorner);
			var distanceMiddle = Vector2.Distance(currentPosition, centerAnchoredPosition);
			var distanceBottomRight = Vector2.Distance(currentPosition, bottomRightCorner);
			var distanceTopMiddle = Vector2.Distance(currentPosition, topMiddle);
			var distanceBottomMiddle = Vector2.Distance(currentPosition, bottomMiddle);
			var distanceRightMiddle = Vector2.Distance(currentPosition, rightMiddle);
			var distanceLeftMiddle = Vector2.Distance(currentPosition, leftMiddle);

			return new List<KeyValuePair<float, Vector2>>
			{
				new KeyValuePair<float, Vector2>(distanceTopLeft, topLeftCorner),
				new KeyValuePair<float, Vector2>(distanceTopRight, topRightCorner),
				new KeyValuePair<float, Vector2>(distanceBottomLeft, bottomLeftCorner),
				new KeyValuePair<float, Vector2>(distanceMiddle, centerAnchoredPosition),
				new KeyValuePair<float, Vector2>(distanceBottomRight, bottomRightCorner),
				new KeyValuePair<float, Vector2>(distanceTopMiddle, topMiddle),
				new KeyValuePair<float, Vector2>(distanceBottomMiddle, bottomMiddle),
				new KeyValuePair<float, Vector2>(distanceRightMiddle, rightMiddle),
				new KeyValuePair<float, Vector2>(distanceLeftMiddle, leftMiddle)
			}.OrderBy(x => x.Key).First().Value;
		}

		/// <summary>
		/// Dragging works only in small mode. The pointer is converted to canvas-local coordinates,
		/// shifted by the grab offset from OnBeginDrag, and clamped to the same bounds as the
		/// snapping corners (x within ±281.6 in the 1024×768 example).
		/// </summary>
		public void OnDrag(PointerEventData eventData)
        {
            if (DisplayPaneModel.Instance.IsShown && !DisplayPaneModel.Instance.IsFullscreen)
            {
                // Reads Input.mousePosition rather than the event data's position.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(parentCanvasRectTransform, Input.mousePosition
                , parentCanvas.worldCamera, out translatedPosition);
                translatedPosition += selectedOffset;

                translatedPosition.x = Mathf.Clamp(translatedPosition.x,
                    -GetCanvasHalfWidth() + GetDisplayHalfWidth() + edgePixelBuffer,
                    GetCanvasHalfWidth() - GetDisplayHalfWidth() - edgePixelBuffer);

                translatedPosition.y = Mathf.Clamp(translatedPosition.y,
                    -GetCanvasHalfheight() + PalettePixelHeight + GetDisplayHalfHeight() + edgePixelBuffer,
                    GetCanvasHalfheight() - TopbarPixelHeight - GetDisplayHalfHeight() - edgePixelBuffer);

	            rectTransform.anchoredPosition = translatedPosition;
            }
        }


        private float GetDisplayHalfHeight()
        {
            return rectTransform.sizeDelta.y / 2;
        }

        private float GetDisplayHalfWidth()
        {
            return rectTransform.sizeDelta.x / 2;
        }

        private float GetCanvasHalfheight()
        {
            return parentCanvasRectTransform.sizeDelta.y / 2;
        }

        private float GetCanvasHalfWidth()
        {
            return parentCanvasRectTransform.sizeDelta.x / 2;
        }

	    public void OnEndDrag(PointerEventData eventData)
		{
		    // Reruns the full model-change handler, which in small mode animates the pane from
		    // where the drag ended to the nearest snapping point.
		    OnDisplayPaneModelChange(null, null);
		}
		public void OnBeginDrag(PointerEventData eventData)
        {
            // Stores how far the pane's center sits from the pointer, so dragging keeps the same
            // grab point instead of jumping the center under the cursor.
            selectedOffset = rectTransform.anchoredPosition - GetPosition(eventData);
        }

        /// <summary>
        /// Shared as the out target of both GetPosition and OnDrag; its value is overwritten on
        /// every use.
        /// </summary>
        private Vector2 translatedPosition = Vector2.zero;
        private Vector2 selectedOffset;

        private Vector2 GetPosition(PointerEventData eventData)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentCanvasRectTransform, Input.mousePosition
                , parentCanvas.worldCamera, out translatedPosition);
            return translatedPosition;
        }

		#region Button Callbacks
		/// <summary>
		/// Requests the opposite mode by name; these names match the strings stored in
		/// lastDisplayPaneMode.
		/// </summary>
		public void OnToggle()
		{
			if (DisplayPaneModel.Instance.IsFullscreen)
			{
				DisplayPaneModel.Instance.SetMode("DisplaySmaller");
			}
			else
			{
				DisplayPaneModel.Instance.SetMode("DisplayLarger");
			}
		}

		public void OnHide()
		{
			DisplayPaneModel.Instance.SetMode("DisplayHide");
		}
		#endregion
	}
}
