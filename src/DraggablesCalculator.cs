/*
 * Reports whether a world point falls inside the BoxCollider2D on the first child of any listed
 * draggable, skipping the card's own parent.
 */
using UnityEngine;
using UnityEngine.UI;
 
public class DraggablesCalculator : MonoBehaviour
{
    public GameObject[] draggables;
    // Start is called before the first frame update
    void Start()
    {
         
    }

    // Update is called once per frame
    void Update()
    {
         
    }

    public bool IsOverlapping(Transform cardObject, Vector3 cardPosition)
    {

        bool overlapped = false;
 
        foreach (GameObject item in draggables)
        {
             
             // The entry that is the card's own parent is skipped, and the loop goes on after a
             // hit, logging each overlap.
             if (cardObject.parent.gameObject != item)
             {
                BoxCollider2D slot = item.transform.GetChild(0).gameObject.GetComponent<BoxCollider2D>();
     
                // Collider bounds are in world space, so cardPosition must be a world position.
                if(slot.bounds.Contains(cardPosition))
                {
                    overlapped = true;
                    Debug.Log("overlap detected");
                }
             }
        }
 
        return overlapped;
    }
}
