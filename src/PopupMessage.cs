/*
 * Shows one message instance, created hidden from a prefab under this object, by scaling it from
 * zero to full size over _popupTime, and hides it by scaling it back down. While shown, the
 * message hides on any touch, or by itself after _autoHideTime real-time seconds when that value
 * is positive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupMessage : MonoBehaviour
{
    [SerializeField] private GameObject _msgPrefab;
    [SerializeField] private float _popupTime = 0.3f;
    [SerializeField] private float _autoHideTime = 10f;

    private Transform _message;
    private bool _shown;

    private void Start()
    {
        _shown = false;
        _message = Instantiate(_msgPrefab, transform, false).transform;
        _message.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (_shown && CTouchInputControl.GetOneTouchDown())
        {
            HideMessage();
        }
    }

    public void ShowMessage()
    {
        if (!_shown)
        {
            StartCoroutine(ShowCoroutine());
        }
    }

    public void HideMessage()
    {
        if (_shown)
        {
            // Stopping all coroutines cancels a pending auto-hide wait before the shrink starts.
            StopAllCoroutines();
            StartCoroutine(HideCoroutine());
        }
    }

    private IEnumerator ShowCoroutine()
    {
        var time = 0f;

        _message.gameObject.SetActive(true);
        _message.localScale = Vector3.zero;

        while (time < _popupTime)
        {
            // The grow is linear: with _popupTime at 0.3, the scale is 0.5 at 0.15 s.
            _message.localScale = Vector3.one * time / _popupTime;
            yield return null;
            time += Time.deltaTime;
        }

        _message.localScale = Vector3.one;
        // _shown becomes true only after the grow finishes, so touches during the animation do not
        // hide the message.
        _shown = true;

        if (_autoHideTime > 0)
        {
            yield return new WaitForSecondsRealtime(_autoHideTime);
            HideMessage();
        }
    }

    private IEnumerator HideCoroutine()
    {
        var time = 0f;

        _message.gameObject.SetActive(true);
        _message.localScale = Vector3.one;

        while (time < _popupTime)
        {
            _message.localScale = Vector3.one - (Vector3.one * time / _popupTime);
            yield return null;
            time += Time.deltaTime;
        }

        _message.localScale = Vector3.zero;
        _shown = false;
    }
}
