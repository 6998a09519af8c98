using Model.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    // Base class for all UI elements used in canvases exported from Sketch
    public abstract class BaseUIElement : MonoBehaviour
    {
        protected RectTransform RectTransform;

        // Called from Awake implemented in base class - all initialization and event hookups are done in inheriting classes
        public abstract void InitializeFromAwake();

        protected virtual void Awake()
        {
            // Runs before RectTransform is set, so subclasses must not use RectTransform or
            // ContainsPoint in InitializeFromAwake.
            InitializeFromAwake();
            RectTransform = transform as RectTransform;
        }

        public bool ContainsPoint(Vector2 screenPoint)
        {
            return RectTransformUtility.RectangleContainsScreenPoint(RectTransform, screenPoint, Camera.main);
        }
        
        // To ease comparisons - counts clicking on outside area of the canvas as clicking above any point 
        public bool AbovePoint(Vector2 screenPoint)
        {
            // Points below the screen (negative y) count as above this element.
            return RectTransformUtility.RectangleContainsScreenPoint(RectTransform, screenPoint, Camera.main) || (screenPoint.y < 0);
        }

        // Some infrastructure for easier use in inheriting classes
        protected GameObject InitializeElement(GameObject panel)
        {
            GameObject newElement = Instantiate(panel);
            // worldPositionStays false keeps the prefab's local layout under the new parent.
            newElement.transform.SetParent(transform, false);
            return newElement;
        }

        protected GameObject InitializeElement(GameObject panel, Transform parentTransform)
        {
            GameObject newElement = Instantiate(panel);
            newElement.transform.SetParent(parentTransform, false);
            return newElement;
        }
    }
}
