/*
 * Holds the horizontal strip of palette views, sizes the scroll content to fit them, and animates
 * scrolling to a chosen item. Awake caches the scroll rect and the horizontal layout group on its
 * content, and publishes Instance. Initialize must run after Awake: it takes every view from the
 * app manager's factory and adds it. Each added view is parented under the content, then sized one
 * frame later by a coroutine, which also recomputes the content width from all views. Pointer
 * handlers record the pressed view on the shared CustomScrollRect.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UI
{
    using System.Linq;
    using Managers;
    using Messaging;
    using UnityEngine;
    using UnityEngine.UI;
    using Utils;
    using Views;

    public class PalettePanel : BaseUIElement
    {
        public static PalettePanel Instance { get; private set; }

        // the palette
        private readonly List<PaletteView> paletteViews = new List<PaletteView>();

        // the layout group for the palette
        private HorizontalLayoutGroup horizontalLayoutGroup;

        public CustomScrollRect CustomScrollRect;

        #region Animation

        /// <summary>
        /// ScrollTo scrolls so that the target sits this many items past the left edge. Duration
        /// grows with the distance travelled, but never drops below MinScrollDuration.
        /// </summary>
        private const int ScrollToItemIndex = 5;
        private const float MinScrollDuration = 0.5f;
        private const float ScrollDurationMultiplier = 0.001f;

        #endregion

        protected override void Awake()
        {
            base.Awake();
            this.CustomScrollRect = GetComponent<CustomScrollRect>();
            // The layout group's spacing and padding feed both the width calculation and the
            // scroll target, so the content object must carry one.
            this.horizontalLayoutGroup = this.CustomScrollRect.content.GetComponent<HorizontalLayoutGroup>();
            Instance = this;
        }

        /// <summary>
        /// Nothing to do
        /// </summary>
        public override void InitializeFromAwake()
        {
        }

        public void Initialize()
        {
            // Generate palette items from view factory
            var views = AppManager.Instance.PaletteViewFactory.CreateViews();
            foreach (var view in views)
            {
                this.AddView(view);
            }

            // Chrome app builds scroll far less per input step than other builds (0.1 against 6).
            if (PlatformDefines.IsChromeApp())
            {
                this.CustomScrollRect.scrollSensitivity = 0.1f;
            }
            else
            {
                this.CustomScrollRect.scrollSensitivity = 6f;
            }
        }

		/// <summary>
		/// Returns the index of the views.
		/// </summary>
		/// <returns>The index of the views.</returns>
		/// <param name="instructionName">Instruction name.</param>
		public int GetViewIndex(string instructionName)
		{
			// Matches on the string form of the instruction type. FindIndex returns -1 when no
			// view matches.
			return paletteViews.FindIndex(v => v.InstructionTypeDefinition.InstructionType.ToString() == instructionName);
		}

        public PaletteView GetView(int index)
        {
            // An index at or past Count throws the generic Exception instead of returning a view.
            if (this.paletteViews.Count > index)
            {
                return this.paletteViews.ToArray()[index];
            }
            else
            {
                throw new Exception("Out of array bounds");
            }
        }

        public void AddView(PaletteView paletteView)
        {
            this.paletteViews.Add(paletteView);

            var t = paletteView.transform;
            // Passing false makes the view take the content's local space. Position and scale are
            // then reset, so the layout group decides placement.
            t.SetParent(this.CustomScrollRect.content.transform, false);
            t.localPosition = Vector3.zero;
            t.localScale = Vector3.one;

            StartCoroutine(SetView(paletteView));
        }

        private IEnumerator SetView(PaletteView view)
        {
            // yield return null resumes next frame. Sizing the view and recomputing the width
            // happen then, not in the frame the view was parented.
            yield return null;
            view.SetSizes();
            SizeToFitContent();
        }

        public void OnPointerDown()
        {
            // Picks the first view whose screen rectangle, tested with the main camera, contains
            // the touch point. If no view contains it, the previous selection stays.
            Vector3 pointerDownPosition = PositionHelper.GetTouchPosition();
            foreach (var paletteView in this.paletteViews)
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(
                        paletteView.transform as RectTransform,
                        new Vector2(pointerDownPosition.x, pointerDownPosition.y),
                        Camera.main))
                {
                    this.CustomScrollRect.SelectedPaletteView = paletteView;
					break;
                }
            }
        }

        public void OnPointerUp()
        {
            this.CustomScrollRect.InstantiatedView = false;
        }

        /// <summary>
        /// Updates scroll rect based on the content recttransform
        /// </summary>
        public void SizeToFitContent()
        {
            this.UpdateScrollRectUI();
        }

        /// <summary>
        /// Updates the displayed scrollrects elements based on internally defined elements
        /// </summary>
        private void UpdateScrollRectUI()
        {
            // The width is the sum of the view widths, plus spacing between neighbours, plus left
            // and right padding. For example, three views of 100 with spacing 10 and padding 5 on
            // each side give 300 + 20 + 10 = 330.
            var delta = 0f;
            foreach (var paletteView in this.paletteViews)
            {
                delta += paletteView.GetComponent<RectTransform>().sizeDelta.x;
            }

            delta += ((this.paletteViews.Count - 1) * this.horizontalLayoutGroup.spacing) + this.horizontalLayoutGroup.padding.left + this.horizontalLayoutGroup.padding.right;

            foreach (var paletteView in this.paletteViews)
            {
                // Every view is shown again with the shared smooth time each time the width is
                // recomputed, not only the newest one.
                paletteView.Show(Consts.PaletteViewSmoothTime);
            }

            // resize the palette
            this.CustomScrollRect.content.sizeDelta = new Vector2(delta, this.CustomScrollRect.content.sizeDelta.y);
            var v = this.CustomScrollRect.content.transform.localPosition;
            // The content is moved right by half its new width, for example x = 165 for a width of
            // 330.
            v.x = delta * 0.5f;
            this.CustomScrollRect.content.transform.localPosition = v;
        }


        #region Animation

        /// <summary>
        /// Scrolls palette to the item at index and returns the coroutine to be awaited.
        /// </summary>
        public Coroutine ScrollTo(int index)
        {
            // Callers can yield on the returned Coroutine to wait until the animation ends.
            return StartCoroutine(AnimateScrollTo(index));
        }

        private IEnumerator AnimateScrollTo(int index)
        {
            var delta = 0f;
            int itemCount = 0;
            // Sums the widths of the items before index - ScrollToItemIndex, then adds spacing and
            // padding. For example, with index 8 the target is 3: three widths of 100 give 300,
            // plus 2 × spacing 10, plus padding 2×5 + 5 = 15, for 335. The content then moves to x
            // = -335.
            int targetIndex = index - ScrollToItemIndex;
            foreach (var paletteView in this.paletteViews)
            {
                if (itemCount++ < targetIndex)
                {
                    delta += paletteView.GetComponent<RectTransform>().sizeDelta.x;
                }
            }

            float spacing = (targetIndex - 1) * this.horizontalLayoutGroup.spacing;
            float padding = 2 * this.horizontalLayoutGroup.padding.left + this.horizontalLayoutGroup.padding.right;
            delta += spacing + padding;

            // Indexes below ScrollToItemIndex can give a negative total. It is clamped to 0, so
            // the palette scrolls to its start.
            if (delta < 0)
            {
                delta = 0;
            }

            Vector2 initialPos = this.CustomScrollRect.content.anchoredPosition;
            var finalPos = new Vector2(-delta, initialPos.y);

            float distance = Math.Abs(finalPos.x - initialPos.x);
            // For example, 800 px of travel takes 0.8 s, while 300 px would take 0.3 s and is
            // raised to the 0.5 s minimum.
            var duration = Math.Max(MinScrollDuration, ScrollDurationMultiplier * distance);
            yield return CoroutineHelper.TimedLoop(duration, progress =>
            {
                // Vector2.Lerp clamps progress to 0..1, so the content never passes finalPos.
                this.CustomScrollRect.content.anchoredPosition = Vector2.Lerp(initialPos, finalPos, progress);
                // always continue coroutine since modifying scroll rect transform elsewhere
                return true;
            });
        }

        #endregion
    }
}
