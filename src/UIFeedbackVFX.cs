/*
 * Spawns a success or failure effect, big or small, on a UI element through a static instance set
 * in Awake. The clone is placed on the target and then moved under this object.
 */
using UnityEngine;

public class UIFeedbackVFX : MonoBehaviour
{
    public static UIFeedbackVFX instance { get; private set; }

    public GameObject vfxOkBig, vfxFailBig;
    public GameObject vfxOkSmall, vfxFailSmall;

    private void Awake()
    {
        instance = this;
    }

    public void VFXPlayBigOK(RectTransform target)
    {
        VFXPlay(target, vfxOkBig);
    }

    public void VFXPlayBigFail(RectTransform target)
    {
        VFXPlay(target, vfxFailBig);
    }

    public void VFXPlaySmallOK(RectTransform target)
    {
        VFXPlay(target, vfxOkSmall);
    }

    public void VFXPlaySmallFail(RectTransform target)
    {
        VFXPlay(target, vfxFailSmall);
    }

    private void VFXPlay(RectTransform target, GameObject vfx)
    {
        // Zeroing anchoredPosition under the target places the clone on it. SetParent then keeps
        // its world position while moving it here, so the clone no longer follows the target.
        RectTransform vfxObj = Instantiate(vfx, target.transform).GetComponent<RectTransform>();
        vfxObj.gameObject.SetActive(true);
        vfxObj.anchoredPosition = Vector3.zero;
        vfxObj.transform.SetParent(transform);
    }
}
