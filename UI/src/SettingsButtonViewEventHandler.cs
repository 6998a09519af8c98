/*
 * Drives one settings menu entry. Hovering greys its text unless it is selected. A click only
 * raises MenuItemClicked, leaving selection to a listener. Select and Deselect set the text colour
 * and show or hide the matching content object.
 */
using System;
using UI;
using UI.Settings;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SettingsButtonViewEventHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public GameObject SettingsContentToShow;

    public bool SelectOnstartup;

    public event EventHandler<EventArgs> MenuItemClicked;

    Text text;
    bool entered;
    /// <summary>
    /// While selected, hover enter and exit leave the blue selected colour alone.
    /// </summary>
    bool selected;

    // Use this for initialization
    void Start()
    {
        // Select relies on text, so a startup selection must come after this lookup.
        text = GetComponentInChildren<Text>();

        if (SelectOnstartup)
        {
            Select();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!selected)
        {
            text.color = UI.Consts.BlackColor;
        }
    }

    /// <summary>
    /// No selection change here; the subscriber decides which entry becomes selected.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (MenuItemClicked != null)
        {
            MenuItemClicked(this, EventArgs.Empty);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!selected)
        {
            text.color = Consts.LightGrayColor;
        }
    }

    public void Deselect()
    {
        selected = false;
        text.color = Consts.BlackColor;
        SettingsContentToShow.SetActive(false);
    }

    public void Select()
    {
        selected = true;
        text.color = Consts.BlueTextColor;
        SettingsContentToShow.SetActive(true);
    }
}
