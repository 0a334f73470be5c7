/*
 * Animates a panel growing out of a source rect to its open position and scale, and shrinking back
 * into a target rect before it is deactivated. Open and Close both run OpenTransition, which lerps
 * world position and local scale over _transitionTime and then snaps to the end values.
 */
using UnityEngine;
using System.Collections;

public class ZoomOpen : MonoBehaviour
{
    public Vector3 openPosition;
    public Vector3 openScale;
    [SerializeField]
    private float _transitionTime = 0.3f;

    public void Open(RectTransform aSource)
    {
        // Scale is zeroed before activation so the panel does not show at full size on its first
        // frame.
        transform.localScale = Vector3.zero;
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(OpenTransition(aSource.position, Vector3.zero, TransformLocalPos(openPosition), openScale));
    }

    public void Close(RectTransform aTarget)
    {
        StartCoroutine(OpenTransition(transform.position, transform.localScale, aTarget.position, Vector3.zero, true));
    }

    /// <summary>
    /// openPosition is local to the parent; it is converted to world space because the coroutine
    /// moves transform.position.
    /// </summary>
    Vector3 TransformLocalPos(Vector3 aPos)
    {
        if (transform.parent != null)
        {
            return transform.parent.TransformPoint(aPos);
        }
        else
        {
            return aPos;
        }
    }

    IEnumerator OpenTransition(Vector3 startPos, Vector3 startScale, Vector3 targetPos, Vector3 targetScale, bool close = false)
    {
        float tTime = 0;
        while (tTime < _transitionTime)
        {
            float p = tTime / _transitionTime;
            transform.position = Vector3.Lerp(startPos, targetPos, p);
            transform.localScale = Vector3.Lerp(startScale, targetScale, p);
            tTime += Time.deltaTime;
            yield return null;
        }

        transform.position = targetPos;
        transform.localScale = targetScale;

        if (close)
        {
            this.gameObject.SetActive(false);
        }
    }

}
