/*
 * Each frame, in edit mode as well as play mode, places this object at the target's world position
 * plus a fixed offset, and does nothing without a target.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Anchor2D : MonoBehaviour
{
    [SerializeField]
    private Transform _target;
    [SerializeField]
    private Vector3 _delta;

    private Vector3 _savedPos;
    
    void Update()
    {
        if(_target == null)
        {
            return;
        }

        transform.position = _target.position + _delta;
    }
}
