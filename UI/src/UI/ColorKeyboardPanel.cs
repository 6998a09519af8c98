/*
 * Builds a palette of color buttons and writes the chosen button's number into the active
 * parameter. Init loads a normal and a pushed sprite for each color into two parallel lists, then
 * creates one button per normal sprite, naming and labelling it with its list index. ButtonClicked
 * and ShowPanel both walk the button dictionary with a running index into those lists, pairing
 * each button with the sprites at its enumeration position. Init must run before either of them.
 */
using System.Collections.Generic;
using Managers;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class ColorKeyboardPanel : InputPanel
	{
		public GameObject ButtonPrefab;
		public Transform Content;

		private List<Sprite> normalColors = new List<Sprite>();
		private List<Sprite> pushedColors = new List<Sprite>();
		private Dictionary<Button, Image> buttonImages = new Dictionary<Button, Image>();

		public void Init()
		{
			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersBlack"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersBlackPushed"));
			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersMagenta"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersMagentaPushed"));
			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersPurple"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersPurplePushed"));
			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersDarkBlue"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersDarkBluePushed"));
			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersCyan"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersCyanPushed"));
			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersGreen"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersGreenPushed"));
			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersLimeGreen"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersLimeGreenPushed"));
			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersYellow"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersYellowPushed"));
			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersOrange"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersOrangePushed"));
			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersRed"));
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersRedPushed"));
			// White's pushed sprite is added before its normal one, but each list still gets
			// exactly one White entry, at index 10 of eleven.
			pushedColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersWhitePushed"));
			normalColors.Add(ApplicationSpriteManager.Instance.Load("RGBAdornersWhite"));

			for (int i = 0; i < normalColors.Count; i++)
			{
				GameObject newChild = Instantiate(ButtonPrefab);
				Button newButton = newChild.GetComponent<Button>();
				Image image = newChild.GetComponent<Image>();
				buttonImages.Add(newButton, image);

				newChild.transform.SetParent(Content, false);
				image.sprite = normalColors[i];
				// The index doubles as the stored value: the fourth color, DarkBlue, gets the name
				// and label "3", which ButtonClicked later writes to the parameter.
				newButton.GetComponentInChildren<Text>().text = i.ToString("0");
				newButton.name = i.ToString("0");
				// newButton is declared inside the loop, so each listener captures its own button.
				newButton.onClick.AddListener(() => ButtonClicked(newButton));
			}
		}

		public void ButtonClicked(Button buttonSelected)
		{
			ActiveParameterView.Parameter.Value = buttonSelected.name;

			int index = 0;
			foreach (KeyValuePair<Button, Image> kvp in buttonImages)
			{
				// Only the clicked button shows its pushed sprite; every other button reverts to
				// its normal one.
				kvp.Value.sprite = kvp.Key == buttonSelected ? pushedColors[index] : normalColors[index];
				index++;
			}
		}

		public override void ShowPanel(Views.ParameterBlockView parameterView)
		{
			base.ShowPanel(parameterView);

			int index = 0;
			foreach (KeyValuePair<Button, Image> kvp in buttonImages)
			{
				// Image.name is the GameObject's name, which Init set to the index, so this
				// highlights the button whose number equals the stored value.
				kvp.Value.sprite = ActiveParameterView.Parameter.Value == kvp.Value.name ? pushedColors[index] : normalColors[index];
				index++;
			}
		}

		public override bool HidePanel()
		{
			base.HidePanel();

			ActiveParameterView = null;

			return true;
		}
	}
}
