/*
 * Disables the ScrollRect while its content is shorter than the viewport and enables it again once
 * the content is taller, checking every frame.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollViewEnabler : MonoBehaviour
{
    ScrollRect _scrollRect;

    void Awake()
    {
        _scrollRect = GetComponent<ScrollRect>();
    }

    private void Update()
    {

        if (_scrollRect.enabled == true)
        {
            // Both comparisons are strict, so equal heights leave the current state unchanged.
            if (_scrollRect.content.rect.height < _scrollRect.viewport.rect.height)
            {
                _scrollRect.enabled = false;
            }
        }
        else
        {
            if (_scrollRect.content.rect.height > _scrollRect.viewport.rect.height)
            {
                _scrollRect.enabled = true;
            }
        }
    }

}
