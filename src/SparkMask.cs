/*
 * When the cursor enters this object's collider, calls OnPageShow on the SparkElement found
 * on its grandparent.
 */
using UnityEngine;

public class SparkMask : MonoBehaviour
{
    SparkElement sparkElement;
    // Start is called before the first frame update
    void Start()
    {
        sparkElement = transform.parent.parent.GetComponent<SparkElement>();
    }

    void OnMouseEnter ()
    {
        sparkElement.OnPageShow();
    }
}
