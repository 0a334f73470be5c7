/*
 * Each frame, when a scroll distance is set, compares it with scrollingDistanceToFit. Only when
 * the scrolled state flips does it show one object group and hide the other.
 */
using UnityEngine;

public class UIController : MonoBehaviour
{
    public BoolVariable hasScrolled;
    public FloatVariable scrollViewDistance;
    public float scrollingDistanceToFit;

    public GameObject[] ObjectsActiveWhenNoScrolled;
    public GameObject[] objectsViewHasScrolled;

    private bool hasChanged;

    public void UpdateState()
    {
        foreach (var go in ObjectsActiveWhenNoScrolled)
        {
            go.gameObject.SetActive(!hasScrolled.Value);
        }

        foreach (var go in objectsViewHasScrolled)
        {
              go.gameObject.SetActive(hasScrolled.Value);
        }
    }

    void Update()
    {
        if (scrollViewDistance != null)
        {
            CheckIfScrolled();
        }

        if(hasChanged)
        {
            UpdateState();
            hasChanged = false;
        }
    }

    private void CheckIfScrolled()
    {
        // The comparison is strict: with a threshold of 50, a distance of 50 counts as not
        // scrolled and 51 as scrolled.
        bool scrolled = scrollViewDistance.Value > scrollingDistanceToFit;

        hasChanged = hasScrolled.Value != scrolled;

        hasScrolled.Value = scrolled;
    }
}
