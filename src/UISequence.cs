/*
 * Hides every element at start, then shows them one by one, each after its own delay. Nothing
 * happens if the two arrays differ in length.
 */
using System.Collections;
using System.Collections.Generic;
using DoozyUI;
using UnityEngine;

public class UISequence : MonoBehaviour
{
    [SerializeField] private float[] _times;
    [SerializeField] private UIElement[] _elements;
    private void Start()
    {
        if (_times.Length == _elements.Length)
        {
            for (int i = 0; i < _elements.Length; i++)
            {
                _elements[i].Hide(true);
            }
            StartCoroutine(Sequence());
        }
    }
    private IEnumerator Sequence()
    {
        for (int i = 0; i < _times.Length; i++)
        {
            // The delays add up: times of 0.5 and 1 show the first element at 0.5 s and the second
            // at 1.5 s.
            yield return new WaitForSeconds(_times[i]);
            _elements[i].Show();
        }
    }
}
