// The simulated hub's hands (stubs/Windows/SimulatedHub): the hub lives in the SDK host child, which
// publishes it over Remoting on its port; the start reaches it there on the app's own TCP channel.
//   hub [<n>] button down|up | tilt <direction> | distance <cm> | battery <percent> | lowvoltage on|off
//             | plug 1|2 motor|tilt|motion | unplug 1|2 | told
// <n> counts the hubs from 1 (default 1). Each line ends with what the hub was last told: each port's
// IO (a motor with its power), the light's colour and the tone.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Hub = SimulatedHub.Hub;

namespace Start
{
	static class HubCommands
	{
		static readonly string[] Directions = { "neutral", "backward", "right", "left", "forward", "unknown" };
		static readonly string[] Kinds = { "motor", "tilt", "motion" };
		static readonly int[] Types = { Hub.Motor, Hub.TiltSensor, Hub.MotionSensor };

		[Command("hub", "hub [<n>] button down|up, tilt neutral|backward|right|left|forward|unknown, distance <cm>, battery <percent>, lowvoltage on|off, plug 1|2 motor|tilt|motion, unplug 1|2, told: the simulated hub's hands; each prints what the hub was told")]
		static void Act(string args)
		{
			string[] words = args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int number = words.Length > 0 && int.TryParse(words[0], out int parsed) ? parsed : 0;
			words = words.Skip(number > 0 ? 1 : 0).Concat(new[] { "", "", "" }).ToArray();
			number = Math.Max(number, 1);
			var hub = (Hub)Activator.GetObject(typeof(Hub), "tcp://127.0.0.1:36871/SimulatedHub" + (number > 1 ? number.ToString() : ""));
			switch (words[0])
			{
				case "button": hub.SetButton(words[1] == "down"); break;
				case "tilt": hub.SetTilt(IndexOf(Directions, words[1])); break;
				case "distance": hub.SetDistance(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
				case "battery": hub.SetBatteryLevel(int.Parse(words[1])); break;
				case "lowvoltage": hub.SetLowVoltage(words[1] == "on"); break;
				case "plug": hub.Plug(int.Parse(words[1]), Types[IndexOf(Kinds, words[2])]); break;
				case "unplug": hub.Unplug(int.Parse(words[1])); break;
				case "told": break;
				default: throw new ArgumentException("no such hand: " + words[0]);
			}
			string ports = string.Join(" ", new[] { 1, 2 }.Select(port => "port" + port + "=" + Told(hub, port)));
			string light = hub.PortMode(6) == 1 ? "rgb:" + string.Join(",", hub.LightColor(6)) : "index:" + hub.LightColorIndex(6);
			Debug.Log("[Start] hub " + number + " " + ports + " light=" + light + " tone=" + hub.ToneFrequency(5) + "Hz" + (hub.TonePlaying(5) ? " playing" : ""));
		}

		static int IndexOf(string[] names, string name)
		{
			int index = Array.IndexOf(names, name);
			if (index < 0) throw new ArgumentException("not one of " + string.Join("|", names) + ": " + name);
			return index;
		}

		static string Told(Hub hub, int port)
		{
			int type = hub.PortType(port);
			if (type == Hub.Motor) return "motor:" + (hub.MotorBraking(port) ? "brake" : hub.MotorPower(port).ToString());
			return type == 0 ? "empty" : Kinds[Array.IndexOf(Types, type)];
		}
	}
}
