/*
 * Gives a button hover feedback and turns a drag-free pointer release into a click. Hovering tints
 * the image and text if enabled and grows the font by sizeFactor; leaving undoes this. The last
 * clicked button is remembered across all instances so its text stays blue after the pointer
 * leaves.
 */
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

    public class ButtonColorHighligther : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler {

	public Text text;

	Button button;
	/// <summary>
	/// Shared by every instance, so only the most recently clicked button counts as clicked.
	/// </summary>
	static GameObject clickedButton;
	Image image;
	public bool ChangeColor = false;
	public bool ChangeTextColor = false;
	bool entered = false;

        public int sizeFactor = 4;

		// Use this for initialization
		void Start () {
		image = GetComponent<Image> ();
		button = GetComponent<Button> ();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// The entered flag pairs each shrink with one earlier grow, so the font size returns to
		// where it started.
		if (eventData.selectedObject != null && entered) {
            if (image && ChangeColor)
            {
				image.color = Consts.LightGrayColor; 
            }
			if (text && ChangeTextColor)
				text.color = this.gameObject == clickedButton ? Consts.BlueTextColor : Consts.BlackColor;
					if (text)
						text.fontSize -= sizeFactor;
			entered = false;
		}
	}

	public void OnPointerUp(PointerEventData eventData){
		// A release with zero pointer movement is treated as a tap; the object is stored as
		// clicked before the click is sent to it.
		if (eventData.delta == Vector2.zero && eventData.selectedObject != null) {
			clickedButton = eventData.selectedObject;
			ExecuteEvents.Execute<IPointerClickHandler> (eventData.selectedObject, eventData, ExecuteEvents.pointerClickHandler);
		}
	}

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!eventData.dragging && eventData.selectedObject != null)
        {
			if (image && ChangeColor)
			{
				image.color = Consts.LightGrayTextColor;
			}
           
			if (text && ChangeTextColor)
			{
				text.color = Consts.LightGrayTextColor;
			}
				if (text)
					text.fontSize += sizeFactor;

	        entered = true;
		}
	}

}
