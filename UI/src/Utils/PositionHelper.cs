using UnityEngine;

namespace Utils
{
    public static class PositionHelper
    {
        /// <summary>
        /// Gets touch position from touch or mouse coordinates
        /// </summary>
        /// <returns>Touch or mouse coordinates</returns>
        public static Vector3 GetTouchPosition()
        {
            // The first touch wins over the mouse, and with neither the result is Vector3.zero.
            // Coordinates are in screen pixels.
            var touchPosition = Vector3.zero;

            // if is touch interact example
            if (Input.touchCount > 0)
            {
                touchPosition = Input.GetTouch(0).position;
            }
            // else if is mouse interact example
            else if (Input.mousePresent)
            {
                touchPosition = Input.mousePosition;
            }

            return touchPosition;
        }
    }
}
