/*
 * Smoothly scrolls a ScrollRect to a normalized position requested by Focus or FocusOnElement, and
 * stops steering once the user scrolls after the request. Update eases toward the target each
 * frame on the vertical axis if the ScrollRect scrolls vertically, otherwise on the horizontal
 * one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIFocusScroll : MonoBehaviour
{
    public ScrollRect scrollTarget;
    public RectTransform rectContainer;

    public float focusSpeed;

    private float focusTargetNormalized;
    private float timeRequestedFocus;
    private float lastTimeScrolled;
    

    private RectTransform[] elements;
    public RectTransform[] Elements
    {
        get
        {
            // Cache of the container's child RectTransforms, rebuilt whenever the child count
            // changes.
            if (elements == null || rectContainer.childCount != elements.Length)
            {
                elements = new RectTransform[rectContainer.childCount];
                for (int i = 0; i < elements.Length; i++)
                {
                    elements[i] = rectContainer.GetChild(i).GetComponent<RectTransform>();
                }
            }
            return elements;
        }
    }

    public void Focus(float val)
    {
        focusTargetNormalized = Mathf.Clamp01(val);
        timeRequestedFocus = Time.time;
    }

    private void Update()
    {
        // Steers only while the latest request is newer than the last user scroll; OnScroll moves
        // lastTimeScrolled forward and so ends the easing.
        if (timeRequestedFocus > lastTimeScrolled)
        {
            // The factor fixedDeltaTime*focusSpeed moves a fixed share each frame. With 0.02 and
            // speed 5, each frame covers 10% of the remaining distance, so the position keeps
            // easing toward the target.
            if (scrollTarget.vertical)
                scrollTarget.verticalNormalizedPosition = Mathf.Lerp(scrollTarget.verticalNormalizedPosition, focusTargetNormalized, Time.fixedDeltaTime * focusSpeed);
            else
                scrollTarget.horizontalNormalizedPosition = Mathf.Lerp(scrollTarget.horizontalNormalizedPosition, focusTargetNormalized, Time.fixedDeltaTime * focusSpeed);
        }
    }

    public void OnScroll()
    {
        lastTimeScrolled = Time.time;
    }

    public void FocusOnElement(RectTransform element)
    {
        bool v = scrollTarget.vertical;
        float containerSize = v ? rectContainer.sizeDelta.y : rectContainer.sizeDelta.x;
        // Example: vertical, with an element at y -300 in a 1200-high container, gives 0.25, which
        // becomes a focus of 0.75 because vertical position 1 is the top.
        float val = Mathf.Abs(v ? element.anchoredPosition.y : element.anchoredPosition.x) / containerSize;
        Focus(v ? 1 - val : val);
    }
}
