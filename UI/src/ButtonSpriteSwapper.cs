/*
 * Swaps this object's Image between the Normal and Hover sprites as the pointer enters and leaves
 * it; the Image is looked up once, in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonSpriteSwapper : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private Image image;

    public Sprite Normal;
    public Sprite Hover;

    void Start()
    {
        image = GetComponent<Image>();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        image.sprite = Normal;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        image.sprite = Hover;
    }
}
