/*
 * Base for the sliding input panels. ShowPanel activates the object, binds the edited parameter
 * and slides the panel to fadeInTargetYPosition. HidePanel slides it to fadeOutTargetYPosition,
 * deactivates it and reports the edited text to analytics. Both stop any running coroutine first,
 * so a show interrupts a hide and the reverse. Subclasses collect keystrokes in currentEditedText.
 */
using System.Collections;
using System.Collections.Generic;
using ModalDialog;
using Views;
using UnityEngine;

namespace UI
{
	public class InputPanel : BaseUIElement
	{
		public bool CloseOnMouseClickOutside = true;
		public int LastShowRequestFrameCount;
		public bool Hidden { get; private set; }

		protected string currentEditedText = "0";
		public int fadeInTargetYPosition = 60;
		public int fadeOutTargetYPosition = -60;

		private Views.ParameterBlockView activeParameterView;
		private RectTransform rectTransform;

		public ParameterBlockView ActiveParameterView
		{
			protected get
			{
				return activeParameterView;
			}
			set
			{
				activeParameterView = value;

				if (activeParameterView != null)
				{
					// Binding a parameter empties the buffer, so the first key typed replaces the
					// old value instead of appending to it.
					currentEditedText = "";
				}
			}
		}

		public override void InitializeFromAwake()
		{
			rectTransform = GetComponent<RectTransform>();
		}

		public virtual void ShowPanel(ParameterBlockView parameterView)
		{
			StopAllCoroutines();
			gameObject.SetActive(true);

			// A null view keeps the previously bound parameter.
			if (parameterView)
			{
				SelectionHighlighter.Instance.SetPosition(this, parameterView);
				ActiveParameterView = parameterView;
			}
			LastShowRequestFrameCount = Time.frameCount;
			StartCoroutine(SlideIn());
		}

		private IEnumerator SlideIn()
		{
			Hidden = false;
			transform.SetAsLastSibling();

			float yFrom = rectTransform.anchoredPosition3D.y;
			float yTo = fadeInTargetYPosition;

			float progress = 0f;
			while (progress < 1f)
			{
				// Advances by four times the frame time, so a slide lasts about a quarter second,
				// about 15 frames at 60 fps; it always lerps from the y the panel had when the
				// slide began.
				progress = Mathf.Clamp01(progress + (Time.deltaTime * 4f));
				rectTransform.anchoredPosition3D = Vector3.Lerp(new Vector3(rectTransform.anchoredPosition3D.x, yFrom, rectTransform.anchoredPosition3D.z),
					new Vector3(rectTransform.anchoredPosition3D.x, yTo, rectTransform.anchoredPosition3D.z), progress);

				yield return null;
			}
		}

		public virtual bool HidePanel()
		{
			StopAllCoroutines();

			// Hidden becomes true only when SlideOut finishes, so a second call during the slide
			// restarts it from the current position and logs again.
			if (!Hidden)
			{
				SelectionHighlighter.Instance.Hide(this);
				StartCoroutine(SlideOut());

				if(!string.IsNullOrEmpty(currentEditedText)) {
					AnalyticsLogger.Instance.AddAdobeLoggerAction(() => AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.BlockParameterChange("NumberInput", currentEditedText));
				}
			}
			return true;
		}

		private IEnumerator SlideOut()
		{
			float yFrom = rectTransform.anchoredPosition3D.y;
			float yTo = fadeOutTargetYPosition;

			float progress = 0f;
			while (progress < 1f)
			{
				progress = Mathf.Clamp01(progress + (Time.deltaTime * 4f));
				rectTransform.anchoredPosition3D = Vector3.Lerp(new Vector3(rectTransform.anchoredPosition3D.x, yFrom, rectTransform.anchoredPosition3D.z),
					new Vector3(rectTransform.anchoredPosition3D.x, yTo, rectTransform.anchoredPosition3D.z), progress);

				yield return null;
			}

			gameObject.SetActive(false);
			Hidden = true;
		}
	}
}
