/*
 * Component whose Start and Update are both empty, so it adds no behaviour at runtime.
 */
using UnityEngine;
using DG.Tweening;

public class DragAndDropManager : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }
}
