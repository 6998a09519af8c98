// The engine's input module, driven from standard input: pointer, text and key actions, delivered to
// the app's handlers as Unity's EventSystem and Input would deliver them. There is no raycasting: the
// user names the object under the pointer, and the pointer stands at that object's centre on screen.
// An <object> is a name (the first active object of that name), Name[i] (the i-th active object of
// that name, from 0, in the screen listing's order) or a path A/B/C (the objects whose path ends so,
// with [i] after it where several do); a name with spaces goes in double quotes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
	public static class Pointer
	{
		const int DragSteps = 10;
		// The pointer press that down/up commands leave open between lines.
		static PointerEventData pressed;

		/// <summary>The active objects, depth first from each root in the scene's order.</summary>
		public static List<GameObject> Shown()
		{
			var shown = new List<GameObject>();
			void Walk(Transform t)
			{
				if (!t.gameObject.activeInHierarchy)
				{
					return;
				}
				shown.Add(t.gameObject);
				foreach (Transform child in t)
				{
					Walk(child);
				}
			}
			foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToArray())
			{
				Walk(root);
			}
			return shown;
		}

		static string PathOf(GameObject go)
		{
			return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
		}

		/// <summary>The shortest address that names <paramref name="go"/> among the shown objects.</summary>
		public static string AddressOf(GameObject go, List<GameObject> shown)
		{
			List<GameObject> same = shown.Where(g => g.name == go.name).ToList();
			string name = go.name.Contains(" ") ? "\"" + go.name + "\"" : go.name;
			return same.Count == 1 ? name : name + "[" + same.IndexOf(go) + "]";
		}

		public static GameObject Find(string address)
		{
			Match m = Regex.Match(address.Trim().Replace("\"", ""), @"^(.*?)(?:\[(\d+)\])?$");
			string path = m.Groups[1].Value;
			int index = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
			List<GameObject> found = Shown().Where(g => g.name == path || (path.Contains("/") && ("/" + PathOf(g)).EndsWith("/" + path))).ToList();
			if (index >= found.Count)
			{
				throw new ArgumentException("not found: " + address);
			}
			return found[index];
		}

		/// <summary>The object's centre on screen, in pixels from the bottom left.</summary>
		public static Vector2 ScreenPoint(GameObject go)
		{
			Vector3 world = go.transform.position;
			if (go.transform is RectTransform rect)
			{
				var corners = new Vector3[4];
				rect.GetWorldCorners(corners);
				world = (corners[0] + corners[2]) / 2f;
			}
			Camera camera = Camera.main;
			return camera != null ? (Vector2)camera.WorldToScreenPoint(world) : (Vector2)world;
		}

		static Vector2 ParsePoint(string text)
		{
			string[] xy = text.Split(',');
			return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
		}

		/// <summary>Splits off the first argument (quoted where it holds spaces).</summary>
		static string First(string args, out string rest)
		{
			Match m = Regex.Match(args.Trim(), "^(\"[^\"]*\"\\S*|\\S+)\\s*(.*)$");
			rest = m.Groups[2].Value;
			return m.Groups[1].Value;
		}

		static void MovePointer(PointerEventData data, Vector2 position)
		{
			data.delta = position - data.position;
			data.position = position;
			Input.mousePosition = position;
		}

		static PointerEventData Down(GameObject target, Vector2 position)
		{
			var data = new PointerEventData(EventSystem.current) { position = position };
			Input.mousePosition = position;
			Input.SetMouseButton(0, true);
			data.pointerEnter = target;
			data.pointerPress = ExecuteEvents.GetEventHandler<IPointerDownHandler>(target) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
			ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerDownHandler);
			return data;
		}

		/// <summary>The release: up to the pressed object, a click where the press was not dragged
		/// and lands on the same handler, then the end of a drag.</summary>
		static void Up(PointerEventData data, GameObject target)
		{
			Input.SetMouseButton(0, false);
			ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
			if (!data.dragging && data.pointerPress != null && data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
			{
				ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
			}
			if (data.dragging)
			{
				ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
			}
		}

		[Command("click", "click <object>: a pointer press and release on the object (down, up, click)")]
		static IEnumerator Click(string address)
		{
			GameObject target = Find(address);
			PointerEventData data = Down(target, ScreenPoint(target));
			yield return null;
			Up(data, target);
			Debug.Log("[Start] clicked: " + address);
		}

		[Command("down", "down <object>: presses the pointer on the object and holds it")]
		static void PointerDown(string address)
		{
			GameObject target = Find(address);
			pressed = Down(target, ScreenPoint(target));
			Debug.Log("[Start] down: " + address);
		}

		[Command("up", "up [<object>]: releases the pointer held by down (over the object, default where it is)")]
		static void PointerUp(string address)
		{
			if (pressed == null)
			{
				throw new InvalidOperationException("the pointer is not down");
			}
			GameObject target = address.Length > 0 ? Find(address) : pressed.pointerDrag ?? pressed.pointerEnter;
			if (address.Length > 0 || !pressed.dragging)
			{
				MovePointer(pressed, ScreenPoint(target));
			}
			Up(pressed, target);
			pressed = null;
			Debug.Log("[Start] up: " + target.name);
		}

		[Command("press", "press <object> [seconds]: a long press (held 1.5 s by default), then the release")]
		static IEnumerator LongPress(string args)
		{
			string address = First(args, out string rest);
			float seconds = rest.Length > 0 ? float.Parse(rest, CultureInfo.InvariantCulture) : 1.5f;
			GameObject target = Find(address);
			PointerEventData data = Down(target, ScreenPoint(target));
			float end = Time.realtimeSinceStartup + seconds;
			while (Time.realtimeSinceStartup < end)
			{
				yield return null;
			}
			Up(data, target);
			Debug.Log("[Start] pressed: " + address);
		}

		[Command("drag", "drag <object> to <object>|<x>,<y> | drag <object> by <dx>,<dy>: press, drag in steps, release")]
		static IEnumerator Drag(string args)
		{
			string address = First(args, out string rest);
			GameObject source = Find(address);
			Vector2 from = ScreenPoint(source);
			string how = First(rest, out string where);
			Vector2 to = how == "by" ? from + ParsePoint(where)
				: Regex.IsMatch(where, @"^-?[\d.]+,-?[\d.]+$") ? ParsePoint(where)
				: ScreenPoint(Find(where));
			PointerEventData data = Down(source, from);
			yield return null;
			for (IEnumerator steps = DragTo(data, to); steps.MoveNext(); )
			{
				yield return steps.Current;
			}
			// The pointer rests for two frames before it lets go: the 2D triggers meet the block where it was put.
			yield return null;
			yield return null;
			Up(data, data.pointerDrag ?? source);
			yield return null;
			Debug.Log("[Start] dragged: " + address + " to " + to.x.ToString(CultureInfo.InvariantCulture) + "," + to.y.ToString(CultureInfo.InvariantCulture));
		}

		[Command("move", "move <x>,<y>: drags the pointer held by down to the point, in steps (up releases it there)")]
		static IEnumerator Move(string point)
		{
			if (pressed == null)
			{
				throw new InvalidOperationException("the pointer is not down");
			}
			for (IEnumerator steps = DragTo(pressed, ParsePoint(point)); steps.MoveNext(); )
			{
				yield return steps.Current;
			}
			Debug.Log("[Start] moved: " + point);
		}

		/// <summary>Drags the held pointer to the point in steps, a frame each, beginning the drag where
		/// it has not begun yet.</summary>
		static IEnumerator DragTo(PointerEventData data, Vector2 to)
		{
			if (!data.dragging)
			{
				data.dragging = data.pointerDrag != null;
				ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
			}
			Vector2 from = data.position;
			for (int step = 1; step <= DragSteps; step++)
			{
				MovePointer(data, Vector2.Lerp(from, to, step / (float)DragSteps));
				// The app may hand the drag on to another object (a block made from the palette).
				ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
				yield return null;
			}
		}

		[Command("tap", "tap <x>,<y>: a pointer press and release at a screen point over no object")]
		static IEnumerator Tap(string point)
		{
			Input.mousePosition = ParsePoint(point);
			Input.SetMouseButton(0, true);
			yield return null;
			Input.SetMouseButton(0, false);
			yield return null;
			Debug.Log("[Start] tapped: " + point);
		}

		[Command("type", "type [@<object>] <text>: types into the focused text field (or the one named), then Return ends the edit")]
		static IEnumerator Type(string args)
		{
			InputField field;
			string text = args;
			if (args.StartsWith("@"))
			{
				GameObject target = Find(First(args.Substring(1), out text));
				field = target.GetComponent<InputField>();
				if (field == null)
				{
					throw new ArgumentException("no text field: " + target.name);
				}
				Down(target, ScreenPoint(target));
				Input.SetMouseButton(0, false);
				yield return null;
			}
			else
			{
				GameObject selected = EventSystem.current.currentSelectedGameObject;
				field = selected != null ? selected.GetComponent<InputField>() : null;
				if (field == null || !field.isFocused)
				{
					throw new InvalidOperationException("no text field has the focus");
				}
			}
			field.text = "";
			foreach (char c in text)
			{
				field.text += c;
			}
			yield return null;
			Input.SetKey(KeyCode.Return, true);
			field.DeactivateInputField();
			Input.SetKey(KeyCode.Return, false);
			Debug.Log("[Start] typed: " + field.name + " = " + field.text);
		}

		[Command("key", "key <key>: a key press (a character, or a key name such as Return, Escape, Space)")]
		static void Key(string name)
		{
			KeyCode code = name.Length == 1 ? (KeyCode)char.ToLowerInvariant(name[0]) : (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
			Input.PressKey(code, name.Length == 1 ? name[0] : code == KeyCode.Space ? ' ' : '\0');
			Debug.Log("[Start] key: " + name);
		}

		[Command("resize", "resize <width>x<height>: resizes the app's window")]
		static IEnumerator Resize(string size)
		{
			string[] wh = size.Split('x');
			Screen.SetResolution(int.Parse(wh[0]), int.Parse(wh[1]), false);
			yield return null;
			Debug.Log("[Start] resized: " + Screen.width + "x" + Screen.height);
		}
	}
}
