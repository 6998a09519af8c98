/*
 * Horizontal picker of pictures. Init builds one view per sprite under Content, and clicking a
 * view writes its sprite name to the active parameter and marks it as the only selected view.
 * After two frames, ShowPanel reselects the view matching the parameter's value and scrolls the
 * strip toward it, using the width and spacing of the first view built.
 */
using System.Collections;
using System.Collections.Generic;
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
	public class PictureAdornerPanel : InputPanel
	{
		public RectTransform Content;
		public RectTransform DisplayPicture;
		public ScrollRect ScrollRect;

		protected List<DisplayBackgroundPictureView> views = new List<DisplayBackgroundPictureView>();
		private float elementSize = -1;
		private float elementSpacing = -1;

		private int maxAutoScrollElementCount;
		private const int minAutoScrollElementCount = 4;

		public virtual void Init(List<Sprite> sortedSprites, bool destroyPlaybackButton = true)
		{
			Vector2 sizes = Content.sizeDelta;
			sizes.x = 0;
			foreach (Sprite sprite in sortedSprites)
			{
				string spriteName = sprite.name;
				RectTransform newChild = Instantiate(DisplayPicture);
				newChild.SetParent(Content);
				newChild.localPosition = Vector3.zero;
				newChild.localScale = Vector3.one;
				// Content width is the sum of the copies' widths; spacing is not added.
				sizes.x += newChild.sizeDelta.x;

				DisplayBackgroundPictureView backgroundView = newChild.GetComponent<DisplayBackgroundPictureView>();
				backgroundView.name = spriteName;
				backgroundView.DisplayBackgroundImage.sprite = sprite;
				backgroundView.ImageText.text = spriteName;
				// spriteName and backgroundView are declared inside the loop, so each listener
				// captures its own pair.
				backgroundView.InteractionButton.onClick.AddListener(() => OnButtonClicked(spriteName, backgroundView));

				if (destroyPlaybackButton)
				{
					Destroy(backgroundView.PlaybackContentButton.gameObject);
					Destroy(backgroundView.EditContentButton.gameObject);
				}

				views.Add(backgroundView);

				// Cached from the first view only; SelectView treats every view as having this
				// width.
				if (elementSize < 0)
				{
					elementSize = backgroundView.GetComponent<LayoutElement>().minWidth;
					elementSpacing = Content.GetComponent<HorizontalLayoutGroup>().spacing;
				}
			}

			Content.sizeDelta = sizes;
		}

		public override void ShowPanel(Views.ParameterBlockView parameterView)
		{
			base.ShowPanel(parameterView);

			// With 10 children this is 6, and SelectView caps scroll positions at one more, 7.
			maxAutoScrollElementCount = ScrollRect.content.childCount - minAutoScrollElementCount;
			StartCoroutine(SelectWhenDoneFading());
		}

		private IEnumerator SelectWhenDoneFading()
		{
			//We need to wait for in the Sorting Layout to refresh, else we won't see the sprites
			yield return null;
			yield return null;

			foreach (DisplayBackgroundPictureView view in views)
			{
				view.Selected = view.name == ActiveParameterView.Parameter.Value;
				if (view.name == ActiveParameterView.Parameter.Value)
					OnButtonClicked(view.name, view, true);
			}
		}

		public virtual void SelectView(DisplayBackgroundPictureView view, bool autoScroll)
		{
			if (autoScroll)
			{
				// Converts to a 1-based position and clamps it to between 4 and
				// maxAutoScrollElementCount + 1; because the lower clamp runs first, the extra
				// offset is always two spacings. With width 100, spacing 10 and 10 children, the
				// first view gives 0 × 110 + 20 = 20, the sixth gives 2 × 110 + 20 = 240, and the
				// tenth clamps to 7 for 350; content.offsetMin.x then moves toward the negated
				// value.
				int siblingIndex = view.transform.GetSiblingIndex() + 1;
				float extraOffset = 0;
				if (siblingIndex < minAutoScrollElementCount)
				{
					siblingIndex = minAutoScrollElementCount;
				}
				if (siblingIndex >= minAutoScrollElementCount)
				{
					extraOffset = elementSpacing * 2;
				}
				if (siblingIndex > maxAutoScrollElementCount + 1)
				{
					siblingIndex = maxAutoScrollElementCount + 1;
					extraOffset = elementSpacing * 2;
				}
				float target = (siblingIndex - minAutoScrollElementCount) * (elementSize + elementSpacing) + extraOffset;
				StartCoroutine(AutoScrollAnimation(new Vector2(-target, ScrollRect.content.offsetMin.y)));
			}
		}

		private IEnumerator AutoScrollAnimation(Vector2 target)
		{
			// Each frame covers a share of the remaining distance equal to five times the frame
			// time, so the motion eases out; it stops within 10 units of the target without
			// snapping to it.
			while (Vector2.Distance(ScrollRect.content.offsetMin, target) > 10f)
			{
				ScrollRect.content.offsetMin = Vector2.Lerp(ScrollRect.content.offsetMin, target, Time.deltaTime * 5);
				yield return null;
			}
			yield return null;
		}

		public virtual void OnButtonClicked(string spriteName, DisplayBackgroundPictureView displayBackgroundPictureView, bool autoScroll = false)
		{
			// SelectView scrolls only when autoScroll is true, so clicking a view selects it
			// without moving the strip.
			ActiveParameterView.SetParameterValue(spriteName);

			foreach (DisplayBackgroundPictureView view in views)
			{
				view.Selected = view == displayBackgroundPictureView;
				if (view == displayBackgroundPictureView)
					SelectView(view, autoScroll);
			}
		}
	}
}
