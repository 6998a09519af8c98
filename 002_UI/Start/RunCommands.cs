// The Bluetooth keyboard's hand: its detection plugin reports each character to the manager's
// object by message, as the native plugin does through Unity's SendMessage.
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
	}
}
