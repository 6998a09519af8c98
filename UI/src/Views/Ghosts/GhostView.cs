/*
 * Caches the horizontal width of the attached Renderer's world-space bounds once Initialize is
 * called.
 */
using UnityEngine;

namespace Views.Ghosts
{
    public class GhostView : MonoBehaviour
    {
        public float OwnBoundarySizeX { get; private set; }

        public void Initialize()
        {
            OwnBoundarySizeX = GetComponent<Renderer>().bounds.size.x;
        }
    }
}
