// The engine's input module, driven from standard input: pointer and key actions on the app's objects.
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Start
{
	public static class Pointer
	{
		[Command("click", "click <object>: a pointer click on the object")]
		static void Click(string name)
		{
			GameObject target = GameObject.Find(name);
			if (target == null)
			{
				Debug.Log("[Start] not found: " + name);
				return;
			}
			ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
			Debug.Log("[Start] clicked: " + name);
		}
	}
}
