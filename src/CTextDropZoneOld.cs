/*
 * Drop zone that stores the expected answer text, which CDNDExerciseOld compares with dropped
 * options, and plays shake animations.
 */
using TMPro;
using UnityEngine;

public class CTextDropZoneOld : CDropZoneOld
{
    public string ItemText { get; private set; }

    private Animator anim;
    private RectTransform _rectTransform;

    public RectTransform GetRectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = transform as RectTransform;
            }
            return _rectTransform;
        }
    }

    public void SetText(string aText)
    {
        ItemText = aText;
    }
    void Awake()
    {
        anim = GetComponent<Animator>(); 
    }

    /// <summary>
    /// Fires "shake" when true and "reset" otherwise; it needs the Animator found in Awake.
    /// </summary>
    public void Shake(bool value) 
    {
        if (value)
        {
            anim.SetTrigger("shake");
            return;
        }
        anim.SetTrigger("reset");
    }
}
