// The programming canvas's objects and prefabs that the scene would hold: the zoom buttons, the
// keyboards that AdornerManager opens for a parameter (number keypad, colours, pictures) and the
// hub/port addressing view of a block.
using System;
using System.Linq;
using UI;
using UI.CanvasInput;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Views;

namespace Start
{
	public static partial class Scene
	{
		static partial void BuildCanvasArea(GameObject canvas)
		{
			var programming = canvas.GetComponentInChildren<ProgrammingCanvas>(true);
			var size = programming.Content.GetComponent<CanvasContentSizeManager>();
			// The zoom buttons, top right, over the canvas; each named as the manager tells them apart.
			Button Zoom(string name, int row, UnityEngine.Events.UnityAction call)
			{
				GameObject button = Child(programming.gameObject, name, typeof(Button));
				Place(button, Vector2.one, Vector2.one, Vector2.one, new Vector2(80f, 80f));
				((RectTransform)button.transform).anchoredPosition = new Vector2(-20f, -110f - 90f * row);
				button.GetComponent<Button>().onClick.AddListener(call);
				return button.GetComponent<Button>();
			}
			size.zoomIn = Zoom("zoomIn", 0, size.ZoomIn);
			size.zoomOut = Zoom("zoomOut", 1, size.ZoomOut);
			size.reset = Zoom("reset", 2, size.ResetView);

			var adorners = canvas.GetComponentInChildren<AdornerManager>(true);
			adorners.NumericalKeyboardPrefab = NumericalKeyboard();
			adorners.ColorPalettePrefab = FillPrefab(Keyboard("ColorPalette", typeof(ColorKeyboardPanel), 1200f, out _), 1);
			GameObject pictures = Keyboard("PicturePalette", typeof(PictureAdornerPanel), 1400f, out RectTransform content);
			var picture = pictures.GetComponent<PictureAdornerPanel>();
			picture.ScrollRect = pictures.AddComponent<ScrollRect>();
			picture.ScrollRect.content = picture.Content = content;
			picture.ScrollRect.vertical = false;
			GameObject view = FrameLoop.NewPrefab("DisplayPicture", typeof(RectTransform));
			AddComponents(view, new[] { typeof(Image), typeof(LayoutElement), typeof(DisplayBackgroundPictureView) });
			view.GetComponent<LayoutElement>().minWidth = 100f;
			var display = view.GetComponent<DisplayBackgroundPictureView>();
			display.InteractionButton = Child(view, "InteractionButton", typeof(Button)).GetComponent<Button>();
			display.DisplayBackgroundImage = display.InteractionButton.GetComponent<Image>();
			picture.DisplayPicture = (RectTransform)FillPrefab(view, 1).transform;
			// The pictures it offers: the display pane's, by number (0 to 28).
			canvas.transform.parent.gameObject.GetComponentInChildren<DisplayPaneSpriteManager>(true).sprites = Enumerable.Range(0, 29).Select(i => Placeholders.BlankSprite(i.ToString())).ToList();
			adorners.PicturePalettePrefab = FillPrefab(pictures, 1);

			// The addressing view that a block shows on a long press: a press on it changes the port.
			GameObject addressing = prefabs["HardwareAddressingView"];
			((RectTransform)addressing.transform).sizeDelta = new Vector2(150f, 100f);
			addressing.AddComponent<Image>();
			var trigger = addressing.AddComponent<EventTrigger>();
			var entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
			entry.callback.AddListener(addressing.GetComponent<HardwareAddressingView>().OnPointerDown);
			trigger.triggers.Add(entry);
		}

		/// <summary>A keyboard panel along the bottom of the screen with a row of keys in its Content.</summary>
		static GameObject Keyboard(string name, Type panel, float width, out RectTransform content)
		{
			GameObject keyboard = FrameLoop.NewPrefab(name, typeof(RectTransform));
			AddComponents(keyboard, new[] { typeof(Image), panel });
			Place(keyboard, new Vector2(0.5f, 0f), new Vector2(0.5f, 0f), new Vector2(0.5f, 0f), new Vector2(width, 120f));
			content = (RectTransform)Child(keyboard, "Content", typeof(HorizontalLayoutGroup)).transform;
			Place(content.gameObject, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);
			keyboard.GetComponent(panel).GetType().GetField("Content").SetValue(keyboard.GetComponent(panel), content);
			return keyboard;
		}

		/// <summary>The number keypad: digits (KeyboardZero ... KeyboardNine), the sign and decimal
		/// keys and delete, each handing its key to the panel.</summary>
		static GameObject NumericalKeyboard()
		{
			GameObject keyboard = Keyboard("NumericalKeyboard", typeof(NumericalKeyboardPanel), 1400f, out RectTransform content);
			var panel = keyboard.GetComponent<NumericalKeyboardPanel>();
			string[] digits = { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine" };
			foreach (string key in Enumerable.Range(0, 10).Select(i => i.ToString()).Concat(new[] { "KeyboardDot", "KeyboardAddSubtract", "KeyboardDelete" }))
			{
				string name = key.Length == 1 ? "Keyboard" + digits[key[0] - '0'] : key;
				var button = Child(content.gameObject, name, typeof(Button)).GetComponent<Button>();
				UnityEventTools.AddStringPersistentListener(button.onClick, panel.ButtonClicked, key);
				panel.DotButton = key == "KeyboardDot" ? button.image : panel.DotButton;
				panel.PlusMinusButton = key == "KeyboardAddSubtract" ? button.image : panel.PlusMinusButton;
			}
			return FillPrefab(keyboard, 1);
		}
	}
}
