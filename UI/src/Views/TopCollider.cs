/*
 * Tracks which static blocks a block's top collider is touching. Each one is registered as a top
 * snap candidate on ParentBlockView.Snap when a sprocket-top or loop-right collider is entered,
 * and removed on exit. Other collider types are only logged, and a collider without ColliderInfo
 * is logged as an error.
 */
using UnityEngine;

namespace Views
{
    public class TopCollider : MonoBehaviour
    {
        public BlockView ParentBlockView;
        
        private void OnTriggerEnter2D(Collider2D staticViewBodyCollider)
        {
            var colliderInfo = staticViewBodyCollider.GetComponent<ColliderInfo>();
            // Unity's object truthiness fails for both a missing and a destroyed component.
            if (colliderInfo)
            {
                var colliderType = colliderInfo.ColliderType;

                if (colliderType == ColliderType.SprocketTopStatic
                    || colliderType == ColliderType.LoopRightStatic)
                {
                    // Entering passes the touched collider's transform along with the instruction,
                    // while exit removes by instruction alone.
                    ParentBlockView.Snap.SetTopSnapCandidate(colliderInfo.InstructionBlockView.Instruction, colliderInfo.transform);
                }
                else
                {
                    Debug.Log("Top Entered Unexpected Case " + staticViewBodyCollider.name + " " + colliderInfo.ColliderType);
                }
            }
            else
            {
                Debug.LogError("StaticCollider Hit without ColliderInfo on " + staticViewBodyCollider.name);
            }
        }

        private void OnTriggerExit2D(Collider2D staticViewBodyCollider)
        {
            var colliderInfo = staticViewBodyCollider.GetComponent<ColliderInfo>();
            if (colliderInfo)
            {
                var colliderType = colliderInfo.ColliderType;

                if (colliderType == ColliderType.SprocketTopStatic
                    || colliderType == ColliderType.LoopRightStatic)
                {
                    ParentBlockView.Snap.RemoveTopSnapCandidate(colliderInfo.InstructionBlockView.Instruction);
                }
                else
                {
                    Debug.Log("Top Exited Unexpected Case " + staticViewBodyCollider.name + " " + colliderInfo.ColliderType);
                }
            }
            else
            {
                Debug.LogError("StaticCollider Hit without ColliderInfo on " + staticViewBodyCollider.name);
            }
        }
    }
}
