// The canvas's input verb: moving a pointer held by "down" (a drag that is not yet released, so
// that the screen can be looked at mid-drag, e.g. for the ghost of a snap).
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Start
{
	public static class CanvasCommands
	{
		[Command("move", "move <x>,<y>: drags the pointer held by down to the point, in steps (up releases it there)")]
		static IEnumerator Move(string point)
		{
			PointerEventData data = Pointer.pressed ?? throw new InvalidOperationException("the pointer is not down");
			Vector2 to = Pointer.ParsePoint(point);
			if (!data.dragging)
			{
				data.dragging = data.pointerDrag != null;
				ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
			}
			Vector2 from = data.position;
			for (int step = 1; step <= 10; step++)
			{
				Pointer.MovePointer(data, Vector2.Lerp(from, to, step / 10f));
				ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
				yield return null;
			}
			Debug.Log("[Start] moved: " + point);
		}
	}
}
