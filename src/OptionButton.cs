/*
 * Wraps an animated option with a label and a 2D collider. SetActive plays the animator state
 * named by _activeAnim, hashed once in Awake, and OverlapPoint hit-tests a world point.
 */
using UnityEngine;
using TMPro;

public class OptionButton : MonoBehaviour
{
    [SerializeField] private TextMeshPro _text;
    [SerializeField] private string _activeAnim;
    int _activeHash;
    Animator _animator;
    Collider2D _collider;

    private void Awake()
    {
        _activeHash = Animator.StringToHash(_activeAnim);
        _animator = GetComponent<Animator>();
        _collider = GetComponent<Collider2D>();
    }

    public void SetActive()
    {
        _animator.Play(_activeHash);
    }

    public void SetText(string aText)
    {
        _text.text = aText;
    }

    public bool OverlapPoint(Vector2 aPoint)
    {
        return _collider.OverlapPoint(aPoint);
    }
}
