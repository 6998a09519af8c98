/*
 * Numeric keypad that edits the active parameter's value as text. Start gives each button the
 * sprites named after it. ButtonClicked sends each key name to an integer or a float editing path,
 * and both paths update currentEditedText and then write it to the parameter after every key.
 * ShowPanel shows the dot and sign keys only for some parameters.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class NumericalKeyboardPanel : InputPanel
	{
		public Image PlusMinusButton;
		public Image DotButton;
		public Transform Content;

		void Start()
		{
			foreach (Transform child in Content.transform)
			{
				Button button = child.gameObject.GetComponent<Button>();

				if (button != null)
				{
					SpriteState ss = new SpriteState();
					ss.pressedSprite = ApplicationSpriteManager.Instance.Load(button.name + "Pushed");
					button.spriteState = ss;
					button.image.sprite = ApplicationSpriteManager.Instance.Load(button.name + "Normal");
				}
			}
		}

		/// <summary>
		/// Float formats and unbound parameters accept the dot and sign keys. Every other format uses
		/// the integer path.
		/// </summary>
		public void ButtonClicked(string buttonString)
		{
			if (ActiveParameterView.Parameter.Instruction == null
				|| ActiveParameterView.Parameter.ParameterFormat == Model.ParameterFormat.PositiveFloat
				|| ActiveParameterView.Parameter.ParameterFormat == Model.ParameterFormat.Float)
			{
				ButtonClickedFloat(buttonString);
			}
			else
			{
				ButtonClickedInteger(buttonString);
			}
		}

		private void ButtonClickedInteger(string buttonString)
		{
			if (ActiveParameterView != null)
			{
				// Digits append ("12" then "3" gives "123"), and delete drops the last character.
				// Any other key, such as dot or sign, only turns empty text into "0". The
				// parameter receives the text even when deleting leaves it empty.
				int intvalue;
				if (int.TryParse(buttonString, out intvalue))
				{
					currentEditedText += buttonString;
				}
				else if (buttonString.Equals("KeyboardDelete"))
				{
					if (currentEditedText.Length > 0)
					{
						currentEditedText = currentEditedText.Substring(0, currentEditedText.Length - 1);
					}
				}
				else
				{
					if (currentEditedText.Length == 0)
					{
						currentEditedText = "0";
					}
				}
				ActiveParameterView.Parameter.Value = currentEditedText;
			}
		}

		private void ButtonClickedFloat(string buttonString)
		{
			if (ActiveParameterView != null)
			{
				float floatValue;
				if (float.TryParse(buttonString, out floatValue))
				{
					currentEditedText += buttonString;
				}
				else if (buttonString.Equals("KeyboardDot"))
				{
					// Uses the current culture's separator, which float.TryParse also follows, and
					// adds it at most once; on empty text it first writes a leading zero, giving
					// "0." in a culture using a period.
					if (!currentEditedText.Contains(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator))
					{
						if (currentEditedText.Length == 0)
						{
							currentEditedText = "0";
						}
						currentEditedText += NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
					}
				}
				else if (buttonString.Equals("KeyboardDelete"))
				{
					if (currentEditedText.Length > 0)
					{
						currentEditedText = currentEditedText.Substring(0, currentEditedText.Length - 1);
					}
				}
				else if (buttonString.Equals("KeyboardAddSubtract"))
				{
					if (currentEditedText.Length == 0)
					{
						// With nothing typed since the panel opened, the sign key negates the
						// parameter's stored value.
						currentEditedText = ActiveParameterView.Parameter.Value;
					}
					if (float.TryParse(currentEditedText, out floatValue))
					{
						// Parsing and reformatting normalizes the text, so "3." becomes "-3" and
						// the trailing separator is dropped.
						currentEditedText = (floatValue * -1f) + "";
					}
				}
				ActiveParameterView.Parameter.Value = currentEditedText;
			}
		}

		public override void ShowPanel(Views.ParameterBlockView parameterView)
		{
			base.ShowPanel(parameterView);

			// Needs a bound parameter, from this call or an earlier one. The sign key appears for
			// parameters without an instruction and for DisplayAdd instructions. The dot key
			// appears for parameters without an instruction and for float formats, the same cases
			// ButtonClicked routes to the float path.
			PlusMinusButton.enabled = ActiveParameterView.Parameter.Instruction == null || (ActiveParameterView.Parameter.Instruction != null && ActiveParameterView.Parameter.Instruction.InstructionTypeDefinition.InstructionType == Model.InstructionType.DisplayAdd);
			DotButton.enabled = ActiveParameterView.Parameter.Instruction == null || ActiveParameterView.Parameter.ParameterFormat == Model.ParameterFormat.PositiveFloat
																				   || ActiveParameterView.Parameter.ParameterFormat == Model.ParameterFormat.Float;
			PlusMinusButton.gameObject.SetActive(PlusMinusButton.enabled);
			DotButton.gameObject.SetActive(DotButton.enabled);
		}
	}
}
