/*
 * Shows or hides a background object, and turns pointer input on or off for a set of cards.
 */
using UnityEngine;
using UnityEngine.UI;


public class ForceCardsToNotWork : MonoBehaviour
{
    public GameObject panel;
    public GameObject blackBackground;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void ActivateBackground()
    {
        blackBackground.SetActive(true);
    }

    public void DeActivateBackground()
    {
        blackBackground.SetActive(false);
    }

    public void DeactivateRaycast()
    {
        // Only direct children of the panel are visited, and each must have a first child with a
        // GraphicRaycaster.
        foreach (Transform t in panel.transform)
        {
            t.transform.GetChild(0).GetComponent<GraphicRaycaster>().enabled = false;
        }
    }

    public void ActivateRaycast()
    {
        foreach (Transform t in panel.transform)
        {
            t.transform.GetChild(0).GetComponent<GraphicRaycaster>().enabled = true;
        }
    }
}
