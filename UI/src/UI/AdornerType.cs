/*
 * Lists adorner kinds; NumericalKeyboard is value 0 and thus the default.
 */
using UnityEngine;
using UnityEngine.UI;
using Views;
using Model;


namespace UI 
{
	public enum AdornerType
	{
		NumericalKeyboard,
		Picture,
        Color,
        AudioPreview,
        Format,
    }
}
