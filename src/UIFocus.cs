/*
 * Computes the scroll point that brings a course carousel into view and signals it through
 * focusScrollPoint and focusNow. ToggleAddedCarousels switches the index mapping used when a
 * second course list is shown.
 */
using DG.Tweening;
using UnityEngine;

public class UIFocus : MonoBehaviour
{
    public GameObject parentOfCarousels;
    public RectTransform details;
    public FloatVariable focusScrollPoint;
    public IntVariable FirstSiblingIndex;
    public BoolVariable focusNow;
    public IntVariable detailsChildNumber;

    private bool AddedCarouselsAreActive;

    void Start()
    {
        AddedCarouselsAreActive = false;
    }

    public void FocusCourse(int unitNumber)
    {
        // For example, unit 2 with FirstSiblingIndex 3 gives child 5; with added carousels active,
        // the unit is added again, giving 7.
        int childNumberToFocus = unitNumber + FirstSiblingIndex.Value; //fijo para todos los elementos antes que la lista de units

        if (AddedCarouselsAreActive) // flag para cuando hay una segunda lista de courses
        {
            childNumberToFocus += unitNumber;
        }
        Debug.Log("childnumberttofocus " + childNumberToFocus);
        float detailsHeight = 0;

        // While the details panel is active and its index is at most one past the target, its
        // height is added to the scroll point.
        if (detailsChildNumber.Value - 1 <= childNumberToFocus && details.gameObject.activeSelf)
        {
            detailsHeight = details.rect.height;
        }

        var childTransform = parentOfCarousels.gameObject.transform.GetChild(childNumberToFocus);

        // If the target is the details panel itself, the next child is focused instead and no
        // height is added.
        if (detailsChildNumber.Value == childNumberToFocus && details.gameObject.activeSelf)
        {
            Debug.Log("excepcion");
            childNumberToFocus++;
            childTransform = parentOfCarousels.gameObject.transform.GetChild(childNumberToFocus);
            detailsHeight = 0;
            Debug.Log(childTransform.GetInstanceID());
        }

        focusScrollPoint.Value = -childTransform.GetComponent<RectTransform>().anchoredPosition.y + detailsHeight;
        focusNow.Value = true;

    }

    public void ToggleAddedCarousels()
    {
        AddedCarouselsAreActive = !AddedCarouselsAreActive;
    }
}
