/*
 * Resizes the settings scroll content to fit the active page, shortly after it is asked to.
 */
using UI;
using UnityEngine;
using UI.Settings;

public class SettingsScrollLayoutManager : MonoBehaviour
{
    public void UpdateLayout()
    {
        // The short delay lets newly activated content lay out before its size is read.
        Invoke("UpdateLayoutDelayed", 0.03f);
    }

    void UpdateLayoutDelayed()
    {
        RectTransform rectTransform = GetComponent<RectTransform>();

        foreach (Transform childTransform in transform)
        {
            if (childTransform.gameObject.activeInHierarchy)
            {
                // The last child's bottom edge is used as the page height: its height plus the
                // size of its y offset.
                Transform lastChild = childTransform.GetChild(childTransform.childCount - 1);
                RectTransform lastChildRectTranform = lastChild.GetComponent<RectTransform>();

                float newHeight = lastChildRectTranform.sizeDelta.y + Mathf.Abs(lastChildRectTranform.anchoredPosition.y);

                // Adds 70 of margin, plus 50 more past 650; a last child 400 high at y −300 gives
                // 700 + 120 = 820. If several children are active, the last one wins.
                rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, newHeight + 70 + ((newHeight > 650) ? 50 : 0));
            }
        }
    }
}
