/*
 * Feeds the parent block's Snap with inner snap candidates from a loop's inner trigger collider.
 * Only instruction static colliders count: entering one registers its instruction and transform,
 * and leaving removes that instruction. Every other collider type is only logged.
 */
using UnityEngine;
using Messaging;
using Managers;
using Model;

namespace Views
{
	public class LoopInnerCollider : MonoBehaviour
	{
		public BlockView ParentBlockView;

		void OnTriggerEnter2D(Collider2D staticViewBodyCollider)
		{
			ColliderInfo colliderInfo = staticViewBodyCollider.GetComponent<ColliderInfo>();
			if (colliderInfo)
			{
				switch (colliderInfo.ColliderType)
				{
					// Loop static colliders fall to the default branch, so no inner candidate is
					// ever taken from a loop here.
					case ColliderType.InstructionStatic:
					ParentBlockView.Snap.SetInnerSnapCandidate(colliderInfo.InstructionBlockView.Instruction, colliderInfo.transform);
					break;

					default:
					Debug.Log("LoopInner Entered Unexpected Case " + staticViewBodyCollider.name + " " + colliderInfo.ColliderType);
					break;
				}
			}
			else
			{
				// Static colliders must carry a ColliderInfo; without one the contact is logged as
				// an error and ignored.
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
					ParentBlockView.Snap.RemoveInnerSnapCandidate(colliderInfo.InstructionBlockView.Instruction);
					break;

					default:
					Debug.Log("LoopInner Exited Unexpected Case " + staticViewBodyCollider.name + " " + colliderInfo.ColliderType);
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
