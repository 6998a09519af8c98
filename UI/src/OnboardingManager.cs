/*
 * Runs a paged onboarding slideshow. Initialize must be called once: it mirrors the layout for
 * right-to-left languages, caches each target's components, counts the showing, wires the arrow,
 * get-started and close clicks, and selects page 0. SelectPage hides all children, sets the title
 * and raises OnSelectedPageChanged. That event runs HandleArrows and a coroutine that moves the
 * page's targets to their configured layout. OnSkip logs the current page to analytics, fades
 * everything out and destroys the parent.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LEGO.Tracking.Interfaces;
using System.Collections.Generic;

public class OnboardingManager : MonoBehaviour
{
    /// <summary>
    /// Gives the end state for one object on a page. Its Transform is lerped toward Position, Size,
    /// Rotation and Color. Initialize overwrites Button, GifAnimator and Image with the components
    /// found on Transform.
    /// </summary>
    [Serializable]
    public class OnbardingObjectTarget
    {
        public RectTransform Transform;
        public Button Button;
        public GifAnimator GifAnimator;
        public bool ButtonInteractable;
        public bool AutoControlFullsize;
        public Color Color = Color.white;
        public Image Image;
        public Vector2 Position;
        public Vector2 Size;
        public Vector3 Rotation;
        public bool StartGif = true;
        /// <summary>
        /// Scales animation progress for this object: a value of 2 reaches the end state at half of
        /// ScrollSnapTimeInSeconds.
        /// </summary>
        public float AnimiationSpeedBoost = 1;
    }

    /// <summary>
    /// Describes one page: the objects it shows and its title color. States is indexed by page
    /// number, parallel to pageTitleTranslationKeys.
    /// </summary>
    [Serializable]
    public class OnboardingTargetState
    {
        public string Name;
        public OnbardingObjectTarget[] Objects;
        public Color Color = new Color(60.0f / 255, 178.0f / 255, 221.0f / 255);
    }

    /// <summary>
    /// PlayerPrefs keys for the show-onboarding setting and the count of showings.
    /// </summary>
    private const string OnboardingShowToggleKey = "b8daa09f-427f-4885-a7bb-1844c28f23da";
    private const string OnboardingShowCountKey = "a7daa09f-427f-4885-a7bb-1844c28f23da";

    [SerializeField]
    public OnboardingTargetState[] States;
    /// <summary>
    /// The page count comes from this array. SelectPage, the arrows and PagePositionIndicator all
    /// bound indices by its length, so States needs at least as many entries.
    /// </summary>
    public string[] pageTitleTranslationKeys = { "OnboardingWelcome", "OnboardingBuildModel", "OnboardingBuildCode", "OnboardingPressPlay" , "OnboardingIntroductionActivities"};
    public bool Destroying = false;
    public GameObject ArrowLeftButton;
    public GameObject ArrowRightButton;
    public GameObject GetStartedButton;
    public Image GetStartedButtonImage;
    public Text GetStartedButtonText;
    public GameObject CloseButton;
    public RectTransform CloseButtonTransform;
    public Image CloseButtonImage;
    public Text PageTitleText;
    public float ScrollSnapTimeInSeconds = 0.5f;
    /// <summary>
    /// Stays at -1 until the first SelectPage, so that SelectPage(0) is not rejected as a repeat.
    /// </summary>
    private int selectedPageIndex = -1;
    public int SelectedPageIndex
    {
        get { return this.selectedPageIndex; }
    }

    public delegate void OnSelectedPageChangedDelegate();
    public OnSelectedPageChangedDelegate OnSelectedPageChanged;

    public static bool OnboardingShowToggle
    {
        // With nothing stored yet, onboarding counts as enabled.
        get { return PlayerPrefsWrapper.GetInt(OnboardingManager.OnboardingShowToggleKey, 1) == 1; }
        set { PlayerPrefsWrapper.SetInt(OnboardingManager.OnboardingShowToggleKey, value ? 1 : 0); }
    }

    public static int OnboardingShowCount
    {
        get { return PlayerPrefsWrapper.GetInt(OnboardingManager.OnboardingShowCountKey, 0); }
        set { PlayerPrefsWrapper.SetInt(OnboardingManager.OnboardingShowCountKey, value); }
    }

    private string closeEventName = "";

    public void SelectPage(int value)
    {
        // Selecting the current page again, or an index out of range, changes nothing and raises
        // no event.
        if (value != this.selectedPageIndex && value >= 0 && value < this.pageTitleTranslationKeys.Length)
        {
            // Hides every child; AnimateToScreen later re-activates only the new page's targets.
            foreach (Transform child in this.transform)
            {
                child.gameObject.SetActive(false);
            }

            this.selectedPageIndex = Mathf.Clamp(value, 0, this.pageTitleTranslationKeys.Length - 1);

            // Stops the previous page's animation, so two coroutines never lerp targets at the
            // same time.
            this.StopAllCoroutines();

            var localizedUIText = LanguageManager.Instance.GetSelectedLocalizedText(pageTitleTranslationKeys[this.selectedPageIndex]);
            LanguageManager.ConfigureTextAlignment(this.PageTitleText, localizedUIText);
            this.PageTitleText.text = localizedUIText.Value;

            // The get-started label is visible only on the last page.
            if (GetStartedButtonText != null)
                GetStartedButtonText.enabled = this.selectedPageIndex == pageTitleTranslationKeys.Length - 1;

            // Subscribers run after the index and title are updated, so they read the new
            // SelectedPageIndex.
            if (this.OnSelectedPageChanged != null)
            {
                this.OnSelectedPageChanged();
            }
        }
    }

    public void Initialize(string CloseEventName)
    {
        this.closeEventName = CloseEventName;
        // Mirroring flips x values in place, so a second Initialize call would flip them back. The
        // close button is re-anchored to the top-left: x -40 with width 60 becomes 100.
        if (!LanguageManager.Instance.SelectedLanguage.LeftToRightAsDefault)
        {
            foreach (RectTransform child in transform)
            {
                child.anchoredPosition = new Vector2(-child.anchoredPosition.x, child.anchoredPosition.y);
            }

            foreach (var state in States)
            {
                foreach (var target in state.Objects)
                {
                    target.Position = new Vector2(-target.Position.x, target.Position.y);
                }
            }

            var oldPosition = CloseButtonTransform.anchoredPosition.x;
            CloseButtonTransform.anchorMin = new Vector2(0, 1);
            CloseButtonTransform.anchorMax = new Vector2(0, 1);
            CloseButtonTransform.anchoredPosition = new Vector2(-oldPosition + CloseButtonTransform.sizeDelta.x, CloseButtonTransform.anchoredPosition.y);
        }

        foreach (var state in States)
        {
            foreach (var target in state.Objects)
            {
                // Component lookups replace any values set in the inspector. A target without a
                // given component ends up with null there, and later steps skip it.
                target.GifAnimator = target.Transform.GetComponent<GifAnimator>();
                target.Image = target.Transform.GetComponent<Image>();
                target.Button = target.Transform.GetComponent<Button>();
            }
        }

        // Each Initialize call counts as one showing in PlayerPrefs.
        OnboardingManager.OnboardingShowCount = OnboardingManager.OnboardingShowCount + 1;

        // Runs once right away, before the handlers are attached; SelectPage(0) below runs it
        // again with index 0.
        this.HandleArrows();
        this.OnSelectedPageChanged += this.HandleArrows;
        this.OnSelectedPageChanged += this.HandleScrollAnimationOnPageChange;

        // Set listener for left arrow
        EventTrigger.TriggerEvent leftArrowTrigger = new EventTrigger.TriggerEvent();
        leftArrowTrigger.AddListener((eventData) =>
        {
            this.OnLeftArrow(eventData);
        });

        EventTrigger.Entry leftArrowEntry = new EventTrigger.Entry
        {
            callback = leftArrowTrigger,
            eventID = EventTriggerType.PointerClick
        };

        // The arrows and the close button must already have an EventTrigger component, because the
        // listener is added to the existing one.
        this.ArrowLeftButton.GetComponent<EventTrigger>().triggers.Add(leftArrowEntry);

        // Set listener for right arrow
        EventTrigger.TriggerEvent rightArrowTrigger = new EventTrigger.TriggerEvent();
        rightArrowTrigger.AddListener((eventData) =>
        {
            this.OnRightArrow(eventData);
        });

        EventTrigger.Entry rightArrowEntry = new EventTrigger.Entry
        {
            callback = rightArrowTrigger,
            eventID = EventTriggerType.PointerClick
        };

        this.ArrowRightButton.GetComponent<EventTrigger>().triggers.Add(rightArrowEntry);

        // The get-started button is optional; the close button below is not.
        if (this.GetStartedButton != null)
        {
            // Set listener for get started button
            EventTrigger.TriggerEvent getStartedButtonTrigger = new EventTrigger.TriggerEvent();
            getStartedButtonTrigger.AddListener((eventData) =>
            {
                this.OnSkip(eventData);
            });

            EventTrigger.Entry getStartedButtonEntry = new EventTrigger.Entry
            {
                callback = getStartedButtonTrigger,
                eventID = EventTriggerType.PointerClick
            };

            this.GetStartedButton.GetComponent<EventTrigger>().triggers.Add(getStartedButtonEntry);

            this.GetStartedButtonImage.sprite = ApplicationSpriteManager.Instance.Load("onboardingGetStartedButton");
        }

        // Set listener for close button
        EventTrigger.TriggerEvent closeButtonTrigger = new EventTrigger.TriggerEvent();
        closeButtonTrigger.AddListener((eventData) =>
        {
            this.OnSkip(eventData);
        });

        EventTrigger.Entry closeButtonEntry = new EventTrigger.Entry
        {
            callback = closeButtonTrigger,
            eventID = EventTriggerType.PointerClick
        };

        this.CloseButton.GetComponent<EventTrigger>().triggers.Add(closeButtonEntry);
        this.CloseButtonImage.sprite = ApplicationSpriteManager.Instance.Load("onboardingCloseButton");

        // Runs last, so page 0 is shown only after every handler is wired; this also starts the
        // page animation through the event.
        this.SelectPage(0);
    }

    /// <summary>
    /// Arrows follow screen direction: in right-to-left languages the left arrow moves forward.
    /// </summary>
    private void OnLeftArrow(BaseEventData data)
    {
        if (!LanguageManager.Instance.SelectedLanguage.LeftToRightAsDefault)
        {
            ShiftPageForward();
        }
        else
        {
            ShiftPageBack();
        }
    }

    private void ShiftPageBack()
    {
        if (this.SelectedPageIndex > 0)
        {
            this.SelectPage(this.SelectedPageIndex - 1);
        }
    }

    private void OnRightArrow(BaseEventData data)
    {
        if (LanguageManager.Instance.SelectedLanguage.LeftToRightAsDefault)
        {
            ShiftPageForward();
        }
        else
        {
            ShiftPageBack();
        }
    }

    private void ShiftPageForward()
    {
        if (this.SelectedPageIndex < (pageTitleTranslationKeys.Length - 1))
        {
            this.SelectPage(this.SelectedPageIndex + 1);
        }
    }

    /// <summary>
    /// Both the get-started and close buttons end here. The page is logged 1-based, so page index 2
    /// is sent as "3".
    /// </summary>
    public void OnSkip(BaseEventData data)
    {
        AnalyticsLogger.Instance.AddAdobeLoggerAction(() =>
        {
            AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom(this.closeEventName, new Dictionary<string, object>() { { "Page", (this.SelectedPageIndex + 1).ToString() } });
        });

        this.StartCoroutine(this.FadedDestroy());
    }

    private IEnumerator FadedDestroy()
    {
        // Marks the panel as closing for any code that reads Destroying.
        this.Destroying = true;

        this.ArrowLeftButton.SetActive(false);
        this.ArrowRightButton.SetActive(false);

        if (this.GetStartedButton != null)
        {
            this.GetStartedButton.SetActive(false);
        }
        
        this.CloseButton.SetActive(false);
        this.PageTitleText.gameObject.SetActive(false);

        // Images under the parent, inactive ones included, are collected once before the fade. The
        // null check skips any destroyed meanwhile.
        Image[] allImages = this.transform.parent.GetComponentsInChildren<Image>(true);

        var progress = 0.0f;
        while (progress < 1.0f)
        {
            // The fade lasts 0.25 s; at 60 fps, each step adds about 0.067, so it ends after
            // roughly 15 frames.
            progress = Mathf.Clamp01(progress + (Time.deltaTime / 0.25f));

            foreach (RectTransform child in this.transform)
            {
                child.localScale = Vector3.one * (1.0f - progress);
            }

            foreach (Image image in allImages)
            {
                if (image != null)
                {
                    // Each image is set to white at falling alpha, which replaces its own tint.
                    image.color = new Color32(255, 255, 255, (byte)((1.0f - progress) * 255f));
                }               
            }

            yield return null;
        }

        // Destroying the parent also removes this object and all siblings.
        Destroy(this.transform.parent.gameObject);
    }

    private void OnDestroy()
    {
        this.OnSelectedPageChanged -= this.HandleArrows;
    }

    private void HandleArrows()
    {
        //Arrows need to swap sides depending on language.
        if (!LanguageManager.Instance.SelectedLanguage.LeftToRightAsDefault)
        {
            // In right-to-left layouts the right arrow goes back, so it hides on the first page,
            // and the left arrow hides on the last.
            this.ArrowRightButton.gameObject.SetActive(this.SelectedPageIndex != 0);
            this.ArrowLeftButton.gameObject.SetActive(this.SelectedPageIndex != (pageTitleTranslationKeys.Length - 1));
        }
        else
        {
            this.ArrowLeftButton.gameObject.SetActive(this.SelectedPageIndex != 0);
            this.ArrowRightButton.gameObject.SetActive(this.SelectedPageIndex != (pageTitleTranslationKeys.Length - 1));
        }
    }

    private void AdjustPageTitleAlpha(float progress)
    {
        // The title uses the page's state color with alpha at twice the progress, so progress 0.5
        // already gives alpha 1.
        var titleColor = States[this.selectedPageIndex].Color;
        titleColor.a = progress * 2;        

        this.PageTitleText.color = titleColor;
    }

    private void HandleScrollAnimationOnPageChange()
    {
        this.StartCoroutine(this.AnimateToScreen());
    }

    IEnumerator AnimateToScreen()
    {
        var progress = 0.0f;

        // Before moving anything, the page's targets are activated and optionally sized to the
        // screen. Their GIF and signal animations restart, and ButtonInteractable sets both Button
        // interactability and Image raycasting.
        foreach (var target in this.States[this.SelectedPageIndex].Objects)
        {
            target.Transform.gameObject.SetActive(true);
            if (target.AutoControlFullsize)
            {
                this.AdjustForScreenAspect(target);
            }

            if (target.GifAnimator != null && target.StartGif)
            {
                target.GifAnimator.Initialize();
            }

            var connectionSignalAnimator = target.Transform.GetComponent<ConnectionSignalAnimator>();
            if (connectionSignalAnimator != null)
            {
                connectionSignalAnimator.Initialize();
            }

            if (target.Button != null)
            {
                target.Button.interactable = target.ButtonInteractable;
            }

            if (target.Image)
            {
                target.Image.raycastTarget = target.ButtonInteractable;
            }
        }

        while (progress < 1.0f)
        {
            progress = Mathf.Clamp01(progress + (Time.deltaTime / this.ScrollSnapTimeInSeconds));

            foreach (var target in this.States[this.SelectedPageIndex].Objects)
            {
                // Each lerp starts from the current value rather than a saved start point, so
                // every frame covers part of the remaining gap. The end state is reached once the
                // factor hits 1. With boost 2, that happens at progress 0.5.
                target.Transform.anchoredPosition = Vector2.Lerp(target.Transform.anchoredPosition, target.Position, Mathf.Clamp01(progress * target.AnimiationSpeedBoost));
                target.Transform.sizeDelta = Vector2.Lerp(target.Transform.sizeDelta, target.Size, Mathf.Clamp01(progress * target.AnimiationSpeedBoost));

                target.Transform.eulerAngles = Vector3.Lerp(target.Transform.eulerAngles, target.Rotation, Mathf.Clamp01(progress * target.AnimiationSpeedBoost));

                if (target.Image)
                {
                    target.Image.color = Color.Lerp(target.Image.color, target.Color, Mathf.Clamp01(progress * target.AnimiationSpeedBoost));
                }
            }

            this.AdjustPageTitleAlpha(progress);

            yield return null;
        }
    }

    private void AdjustForScreenAspect(OnbardingObjectTarget objectTarget)
    {
        // Uses the same floored aspect as FullscreenImageManager. The computed size is also stored
        // as the target's lerp destination, so the animation keeps it.
        var aspect = Mathf.Max(1, (float)ScreenResolutionManager.Instance.Width / ScreenResolutionManager.Instance.Height);

        objectTarget.Size = new Vector2(1024 * aspect, 768 * aspect);
        objectTarget.Transform.sizeDelta = objectTarget.Size;
    }
}
