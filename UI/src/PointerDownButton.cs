/*
 * Raises OnClick when the pointer goes down, not when it is released.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerDownButton : MonoBehaviour, IPointerDownHandler
{
    public event EventHandler OnClick;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnClick != null)
        {
            OnClick(this, EventArgs.Empty);
        }
    }
}
