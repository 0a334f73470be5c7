/*
 * Exposes single-string methods that set a named Animator bool to true or false, using the
 * Animator that RequireComponent guarantees and Awake caches.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorHelperFunctions : MonoBehaviour
{
    Animator _animator;

    void Awake()
    {
        _animator = GetComponent<Animator>();
    }
    
    public void SetBoolTrue(string aString)
    {
        _animator.SetBool(aString, true);
    }

    public void SetBoolFalse(string aString)
    {
        _animator.SetBool(aString, false);
    }
}
