// The Bluetooth keyboard's hand: its detection plugin reports each character to the manager's
// object by message, as the native plugin does through Unity's SendMessage. And the room's sound,
// as loud as the microphone stand-in is told it hears.
using System.Globalization;
using BTKeyboardDetection;
using UnityEngine;

namespace Start
{
	static class RunCommands
	{
		[Command("btkey", "btkey <character>: a Bluetooth keyboard's character, as its detection plugin reports it")]
		static void BluetoothKey(string character)
		{
			Object.FindObjectOfType<BTKeyboardDetectionManager>().SendMessage("BTKeyboardDetectionManagerStateChanged", character);
			Debug.Log("[Start] btkey: " + character);
		}

		[Command("mic", "mic <peak>: the loudness the microphone hears from now on, a peak from 0 (silence) to 1")]
		static void Sound(string peak)
		{
			Microphone.Loudness = float.Parse(peak, CultureInfo.InvariantCulture);
			Debug.Log("[Start] mic: " + peak);
		}
	}
}
