// What the screen would show, as text, since nothing is drawn: "screen [<object>]" lists the active
// objects under the object (the whole scene by default), a line each, indented by depth: the address
// that the input commands take, the centre and size on screen in pixels, and what the object shows
// (text, sprite, texture, a toggle's, slider's or text field's value, a button that can't be pressed,
// transparency). On the programming canvas it then lists the program: each strip's blocks in order
// with their parameter values, modes and ports, a loop's inner blocks in braces, the loose parameter
// and comment blocks.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Managers;
using Model;
using UnityEngine;
using UnityEngine.UI;
using Views;

namespace Start
{
	public static class Listing
	{
		/// <summary>
		/// The address is empty when no object is given, and then the whole scene is listed.
		/// </summary>
		[Command("screen", "screen [<object>]: what the screen shows under the object (the whole scene by default)")]
		static void List(string address)
		{
			// The same list is passed to AddressOf, so every address is worked out against exactly
			// the objects being listed.
			List<GameObject> shown = Pointer.Shown();
			// If Pointer.Find returns null, root stays null and the whole scene is listed, just as
			// with no address.
			GameObject root = address.Length > 0 ? Pointer.Find(address) : null;
			var lines = new StringBuilder();
			foreach (GameObject go in shown)
			{
				int depth = 0;
				bool under = root == null;
				// Walks from the object itself up to the scene root, counting each step. A
				// top-level object gets depth 1 and two spaces of indent, and its child gets depth
				// 2 and four spaces.
				for (Transform t = go.transform; t != null; t = t.parent, depth++)
				{
					under |= t.gameObject == root;
				}
				if (under)
				{
					lines.Append("[Start] screen ").Append(' ', 2 * depth).Append(Pointer.AddressOf(go, shown)).Append(Where(go)).Append(What(go)).Append('\n');
				}
			}
			// The program is appended only in Programming mode, and only when the listing covers
			// the whole scene or something on or under the ProgrammingCanvas.
			if (AppManager.Instance && AppManager.Instance.ApplicationMode == ApplicationMode.Programming && (root == null || root.GetComponentInParent<ProgrammingCanvas>() || root.GetComponent<ProgrammingCanvas>()))
			{
				Program(lines);
			}
			// A single Console.Write keeps all the lines and the closing end marker together.
			System.Console.Write(lines.Append("[Start] screen end\n").ToString());
		}

		static string Number(float f)
		{
			// The float widens to double and Math.Round rounds halves to even, so 2.5 prints as 2
			// and 3.5 as 4.
			return System.Math.Round(f).ToString(CultureInfo.InvariantCulture);
		}

		static string Where(GameObject go)
		{
			// Only objects with a RectTransform under a Canvas get a position, and only while a
			// main camera exists.
			if (!(go.transform is RectTransform rect) || !Camera.main || !go.GetComponentInParent<Canvas>())
			{
				return "";
			}
			var corners = new Vector3[4];
			rect.GetWorldCorners(corners);
			// Corner 0 is bottom-left and corner 2 is top-right. Screen points (100,200) and
			// (300,260) give " @200,230 200x60".
			Vector3 min = Camera.main.WorldToScreenPoint(corners[0]), max = Camera.main.WorldToScreenPoint(corners[2]);
			return " @" + Number((min.x + max.x) / 2f) + "," + Number((min.y + max.y) / 2f) + " " + Number(max.x - min.x) + "x" + Number(max.y - min.y);
		}

		static string What(GameObject go)
		{
			var what = new StringBuilder();
			foreach (Component c in go.GetComponents<Component>())
			{
				// Disabled behaviours add nothing, so only enabled components are reported.
				if (c is Behaviour b && !b.enabled)
				{
					continue;
				}
				// The first matching case wins. Toggle, Slider and InputField are Selectables, so
				// a disabled one still reports its value rather than "disabled"; only other
				// Selectables, such as Button, reach the disabled case.
				switch (c)
				{
					case Text text when text.text.Length > 0:
						// Newlines are escaped so that each object stays on one line.
						what.Append(" text=\"").Append(text.text.Replace("\n", "\\n")).Append('"');
						break;
					case Image image when image.sprite:
						what.Append(" sprite=").Append(image.sprite.name);
						break;
					case RawImage raw when raw.texture:
						what.Append(" texture=").Append(raw.texture.name);
						break;
					case Toggle toggle:
						what.Append(" toggle=").Append(toggle.isOn ? "on" : "off");
						break;
					case Slider slider:
						what.Append(" slider=").Append(slider.value.ToString(CultureInfo.InvariantCulture));
						break;
					case InputField field:
						what.Append(" input=\"").Append(field.text).Append('"').Append(field.isFocused ? " focused" : "");
						break;
					case Selectable selectable when !selectable.interactable:
						what.Append(" disabled");
						break;
					case AudioSource source when source.isPlaying:
						what.Append(" playing=").Append(source.clip.name).Append(source.volume < 1f ? " volume=" + source.volume.ToString(CultureInfo.InvariantCulture) : "");
						break;
					case CanvasGroup group when group.alpha < 1f:
						what.Append(" alpha=").Append(group.alpha.ToString("0.##", CultureInfo.InvariantCulture));
						break;
				}
			}
			return what.ToString();
		}

		static void Program(StringBuilder lines)
		{
			// The implicit bool test on each view drops null and destroyed views.
			List<BlockView> blocks = AppManager.Instance.ViewManager.ViewOnCanvas.Where(v => v).ToList();
			foreach (InstructionBlockView block in blocks.OfType<InstructionBlockView>())
			{
				Instruction instruction = block.Instruction;
				// Each strip is printed only from its first block. Later blocks and blocks inside
				// loops are reached by walking from that head.
				if (instruction != null && instruction.PreviousInstruction == null && !instruction.IsInsideLoop())
				{
					lines.Append("[Start] strip ").Append(Strip(instruction)).Append('\n');
				}
			}
			// A loose parameter is one whose Parameter belongs to no instruction.
			foreach (ParameterBlockView block in blocks.OfType<ParameterBlockView>().Where(p => p.Parameter != null && p.Parameter.Instruction == null))
			{
				lines.Append("[Start] loose ").Append(Parameter(block.Parameter)).Append('\n');
			}
			foreach (CommentBlockView block in blocks.OfType<CommentBlockView>())
			{
				lines.Append("[Start] comment \"").Append(block.InputField ? block.InputField.text : "").Append("\"\n");
			}
		}

		static string Strip(Instruction first)
		{
			var blocks = new List<string>();
			// Follows NextInstruction until it is null or not an Instruction, then joins the
			// blocks with " > ". The result looks like "TypeA > TypeB(Kind=5 port=Hub/Side)".
			for (Instruction instruction = first; instruction != null; instruction = instruction.NextInstruction as Instruction)
			{
				string block = instruction.InstructionTypeDefinition.InstructionType.ToString();
				var details = new List<string>();
				if (instruction.Parameter is Model.Parameter parameter)
				{
					details.Add(Parameter(parameter));
				}
				if (!string.IsNullOrEmpty(instruction.Mode))
				{
					details.Add("mode=" + instruction.Mode);
				}
				if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress)
				{
					details.Add("key=" + instruction.OnKeyCharacter);
				}
				if (instruction.Port != null)
				{
					details.Add("port=" + Port(instruction.Port));
				}
				if (instruction is LoopInstruction loop && !loop.IsEmpty())
				{
					// The recursion prints a loop's inner strip in braces, so nested loops nest
					// their braces as well.
					details.Add("{ " + Strip(loop.LeftMostInstructionInsideLoop) + " }");
				}
				if (instruction.IsExecuting())
				{
					details.Add("running");
				}
				// A block with no details prints its bare type, without empty parentheses.
				blocks.Add(details.Count > 0 ? block + "(" + string.Join(" ", details) + ")" : block);
			}
			return string.Join(" > ", blocks);
		}

		/// <summary>A port as hub and side, e.g. One/Left.</summary>
		static string Port(Hardware.HardwarePort port)
		{
			return port.Hub + "/" + port.ConnectorSide;
		}

		static string Parameter(Model.Parameter parameter)
		{
			string text = parameter.Type + "=" + parameter.Value;
			if (!string.IsNullOrEmpty(parameter.Mode))
			{
				text += " mode=" + parameter.Mode;
			}
			return parameter.Port != null ? text + " port=" + Port(parameter.Port) : text;
		}
	}
}
