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
        bool b = scrollViewDistance.Value > scrollingDistanceToFit ? true : false;

        hasChanged = hasScrolled.Value != b;

        hasScrolled.Value = b;
    }
}
