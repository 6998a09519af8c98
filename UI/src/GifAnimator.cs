/*
 * Plays a sprite sequence on an Image, with a start delay and a pause before each loop. Start
 * sorts the frames by name and shows the first. Initialize restarts playback. When a loop ends,
 * OnResetAnimation fires, and an animator whose ResetTrigger points here restarts in step with it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GifAnimator : MonoBehaviour
{
	public delegate void ResetAnimation();

	public GifAnimator ResetTrigger;
	public GifAnimator.ResetAnimation OnResetAnimation;
	public Image Image;
	public Sprite[] GifImages;
	public float StartDelay;
	public float ResetDelay;
	public float AnimationIntervalInSeconds = 0.1f;

	private int index;
	private float time;
	private bool run;

	void Start ()
	{
		Array.Sort<Sprite>(GifImages, (x, y) =>
		{
			return string.Compare(x.name, y.name);
		});

		if (GifImages.Length > 0)
		{
			Image.sprite = GifImages[0];
		}

		if (this.ResetTrigger)
		{
			this.ResetTrigger.OnResetAnimation += (this.ReInitialize);
		}
	}

	public void Initialize()
	{
		index = 0;
		time = 0;
		run = true;
	}

	void Update ()
	{
		// The interval is floored at 0.03 s. One full cycle lasts StartDelay plus frames times
		// interval plus ResetDelay.
		float animationLength = (Mathf.Max(0.03f, AnimationIntervalInSeconds) * GifImages.Length);
		var endPointOfResetPoint = StartDelay + ResetDelay + animationLength;

		if (run)
		{
			if (index < GifImages.Length)
            {
				Image.sprite = GifImages[Mathf.Min(index, GifImages.Length)];
            }

			time = time + Time.deltaTime;

			// Holds the first frame until StartDelay has passed, and again after every reset.
			if (index == 0 && StartDelay > time)
			{
				return;
			}

			// With StartDelay 1, interval 0.1 and time 1.25, this gives frame 2. Beyond the last
			// frame no sprite is set, so the final frame stays on screen through ResetDelay.
			index = (int)((time - StartDelay) / Mathf.Max(0.03f, AnimationIntervalInSeconds));

			if (time > endPointOfResetPoint)
			{
				index = 0;
				time = 0;
				if (OnResetAnimation != null)
				{
					OnResetAnimation();
				}
			}
		}
	}

	void ReInitialize()
	{
		this.run = false;
		this.Initialize();
	}
}
