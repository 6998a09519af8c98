/*
 * Shows one background picture tile that can be selected, enlarged and given play and edit
 * buttons. Awake loads sprites at once, and DelayedStart loads them again a frame later. It then
 * sizes a mirrored reflection, a fade and the selection frame to the current layout size. Setting
 * Selected switches between the small and large sizes, hides or shows the reflection and outline,
 * and shows the edit button only for user sounds.
 */
using System.Collections;
using Managers;
using Model;
using Model.Project;
using UI;
using UI.CodeInteraction;
using UnityEngine;
using UnityEngine.UI;

public class DisplayBackgroundPictureView : MonoBehaviour {

    public static AudioSource PlayingSource;

    public Image Mirror, Fade, SelectionImage, Outline;
    public Button InteractionButton, PlaybackContentButton, EditContentButton;
    public Image PlaybackContentButtonImage;
    public Image DisplayBackgroundImage;
    Sprite SelectedSprite, UnselectedSprite;
    public Sprite PlaybackButton, StopButton;
    public LayoutElement LayoutElement;
    public Text ImageText;
    public Image SelectionOverlayImage;

    /// <summary>
    /// Halved sizes: unselected 124×77.5, selected frame 180×119.5, selected picture 163×100.5.
    /// </summary>
    readonly Vector2 unselectedSize = new Vector2(248, 155) / 2;
    readonly Vector2 selectedBackgroundSize = new Vector2(360, 239) / 2;
    readonly Vector2 selectedImageSize = new Vector2(326, 201) / 2;
    int mirrorDistanceFromPictureBottom = 3;

    public bool userSound = false;

    /// <summary>
    /// Write-only; nothing stores the value, so the visual state is whatever was last assigned.
    /// </summary>
    public bool Selected
    {
        set
        {
            Outline.enabled = !value;

            Mirror.enabled = !value;
            Fade.enabled = !value;

            if (value)
            {
                LayoutElement.minWidth = selectedBackgroundSize.x;
                LayoutElement.minHeight = selectedBackgroundSize.y;
                SelectionImage.sprite = SelectedSprite;

                DisplayBackgroundImage.gameObject.GetComponent<RectTransform>().sizeDelta = selectedImageSize;
            }
            else
            {
                
                LayoutElement.minWidth = unselectedSize.x;
                LayoutElement.minHeight = unselectedSize.y;
                SelectionImage.sprite = UnselectedSprite;

                DisplayBackgroundImage.gameObject.GetComponent<RectTransform>().sizeDelta = unselectedSize;   
            }
            if (PlaybackContentButton)
            {
                PlaybackContentButton.gameObject.SetActive(value);
            }
            if (EditContentButton)
            {
                // Non-user sounds always hide the edit button, even when selected.
                if (userSound)
                {
                    EditContentButton.gameObject.SetActive(value);
                }
                else
                {
                    EditContentButton.gameObject.SetActive(false);
                }
            }
        }
    }

    void Awake()
    {
        SelectedSprite = ApplicationSpriteManager.Instance.Load("SelectedPics");
        UnselectedSprite = ApplicationSpriteManager.Instance.Load("UnselectedPics");
        if (PlaybackContentButtonImage)
        {
            PlaybackButton = ApplicationSpriteManager.Instance.Load("Playback");
            StopButton = ApplicationSpriteManager.Instance.Load("Stop");
            PlaybackContentButtonImage.sprite = PlaybackButton;
        }
    }

    void Start()
    {
        StartCoroutine(DelayedStart());
    }

    /// <summary>
    /// Waiting one frame means the layout size read below reflects any Selected assignment made
    /// before then.
    /// </summary>
    IEnumerator DelayedStart()
    {
        yield return null;
        
        SelectedSprite = ApplicationSpriteManager.Instance.Load("SelectedPics");
        UnselectedSprite = ApplicationSpriteManager.Instance.Load("UnselectedPics");
        if (PlaybackContentButtonImage)
        {
            PlaybackButton = ApplicationSpriteManager.Instance.Load("Playback");
            StopButton = ApplicationSpriteManager.Instance.Load("Stop");
            PlaybackContentButtonImage.sprite = PlaybackButton;
        }
        
        Vector2 currentSize = new Vector2(LayoutElement.minWidth, LayoutElement.minHeight);

        Mirror.sprite = DisplayBackgroundImage.sprite;
        Mirror.rectTransform.sizeDelta = currentSize;

        // Places the reflection directly under the picture, one picture height down plus a 3-unit
        // gap; for the unselected height of 77.5 this gives y = −80.5.
        Mirror.rectTransform.anchoredPosition = new Vector2(0, -Mirror.rectTransform.sizeDelta.y - mirrorDistanceFromPictureBottom);

        Fade.rectTransform.sizeDelta = currentSize;
        // The fade lies on top of the reflection.
        Fade.rectTransform.anchoredPosition = Mirror.rectTransform.anchoredPosition;

        SelectionImage.rectTransform.sizeDelta = currentSize;

        SelectionOverlayImage.sprite = ApplicationSpriteManager.Instance.Load("CornerTriangle");
    }
}
