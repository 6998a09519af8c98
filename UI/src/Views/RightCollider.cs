/*
 * Reports trigger contacts of an instruction block's right-side collider as right snap candidates.
 * Entering or leaving instruction bodies and loop right ends sets or removes the candidate. Other
 * collider types are only logged, and a missing ColliderInfo is an error.
 */
using UnityEngine;
using Messaging;
using Managers;
using Model;

namespace Views
{
	public class RightCollider : MonoBehaviour
	{
		public InstructionBlockView ParentBlockView;

		void OnTriggerEnter2D(Collider2D staticViewBodyCollider)
		{
			ColliderInfo colliderInfo = staticViewBodyCollider.GetComponent<ColliderInfo>();
			if (colliderInfo)
			{
				switch (colliderInfo.ColliderType)
				{
					case ColliderType.InstructionStatic:
					case ColliderType.LoopRightStatic:							
					// The candidate goes to the Snap of the leftmost instruction in this block's
					// strip, not to this block, so the strip's head holds the right candidates
					// whichever block of the strip touches.
					ParentBlockView.Instruction.GetLeftMostInstructionInStrip().View.Snap.SetRightSnapCandidate(colliderInfo.InstructionBlockView.Instruction, colliderInfo.transform);
					break;

					default:
					Debug.Log("Right Entered Unexpected Case " + staticViewBodyCollider.name + " " + colliderInfo.ColliderType);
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
					// Removal also targets the strip's leftmost instruction, matching where the
					// entry stored the candidate.
					ParentBlockView.Instruction.GetLeftMostInstructionInStrip().View.Snap.RemoveRightSnapCandidateView(colliderInfo.InstructionBlockView.Instruction);
					break;

					default:
					Debug.Log("Right Exited Unexpected Case " + staticViewBodyCollider.name + " " + colliderInfo.ColliderType);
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
