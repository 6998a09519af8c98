/*
 * Turns trigger contacts of a block's left-side collider into snap candidates on the parent
 * block's Snap. Entering a static collider that carries a ColliderInfo registers its instruction
 * and transform as a left candidate (instruction bodies and loop right ends) or as an inside
 * candidate (loop interiors). Leaving removes that candidate again. The enter and exit switches
 * map the same collider types to matching set and remove calls, so a candidate added on entry is
 * withdrawn on exit.
 */
using UnityEngine;
using Messaging;
using Managers;
using Model;

namespace Views
{
	public class LeftCollider : MonoBehaviour
	{		
		public BlockView ParentBlockView;

		void OnTriggerEnter2D(Collider2D staticViewBodyCollider)
		{
			ColliderInfo colliderInfo = staticViewBodyCollider.GetComponent<ColliderInfo>();
			// A collider without a ColliderInfo is logged as an error and registers nothing.
			if (colliderInfo)
			{
				switch (colliderInfo.ColliderType)
				{
					case ColliderType.InstructionStatic:
					case ColliderType.LoopRightStatic:
					ParentBlockView.Snap.SetLeftSnapCandidate(colliderInfo.InstructionBlockView.Instruction, colliderInfo.transform);
					break;

					case ColliderType.LoopInsideStatic:
					ParentBlockView.Snap.SetInsideSnapCandidate(colliderInfo.InstructionBlockView.Instruction, colliderInfo.transform);
					break;

					default:
					Debug.Log("Left Entered Unexpected Case " + staticViewBodyCollider.name + " " + colliderInfo.ColliderType);
					break;
				}
			}
			else
			{
				Debug.LogError("StaticCollider Hit without ColliderInfo on " + staticViewBodyCollider.name);
			}			
		}

		void OnTriggerExit2D(Collider2D staticViewBodyCollider)
		{
			var colliderInfo = staticViewBodyCollider.GetComponent<ColliderInfo>();
			if (colliderInfo)
			{
				switch (colliderInfo.ColliderType)
				{
					case ColliderType.InstructionStatic:
					case ColliderType.LoopRightStatic:
					ParentBlockView.Snap.RemoveLeftSnapCandidate(colliderInfo.InstructionBlockView.Instruction);
					break;

					case ColliderType.LoopInsideStatic:
					ParentBlockView.Snap.RemoveInsideSnapCandidate(colliderInfo.InstructionBlockView.Instruction);
					break;

					default:
					Debug.Log("Left Exited Unexpected Case " + staticViewBodyCollider.name + " " + colliderInfo.ColliderType);
					break;
				}
			}
			else
			{
				Debug.LogError("StaticCollider Hit without ColliderInfo on " + staticViewBodyCollider.name);
			}	
		}
	}
}
