/*
 * Fades in the top menu background as the main scroll content moves up.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

public class LobbyTopMenuViewController : MonoBehaviour {

	public CustomScrollRect MainScrollRect;
    public Image BackgroundImage;
    // Use this for initialization
	
	void Start ()
    {
		if(MainScrollRect)
        {
            var scrollRectTransform = MainScrollRect.content.transform as RectTransform;
            MainScrollRect.onValueChanged.AddListener(v=> {
				if (scrollRectTransform)
				{
					// Alpha follows the content's y offset, clamped to 0–30, so an offset of 15
					// gives half opacity and 30 or more gives full opacity.
					BackgroundImage.color = new Color(1, 1, 1, Mathf.Clamp(scrollRectTransform.anchoredPosition.y, 0, 30) / 30f);
				}
                });
		}
	}

    void OnScrollViewUpdated(Vector2 vector)
    {
    }

}
