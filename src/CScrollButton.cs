/*
 * Scroll moves a ScrollRect by a fixed step of normalized position on one axis.
 */
using UnityEngine;
using UnityEngine.UI;

public class CScrollButton : MonoBehaviour
{
    [SerializeField] private float amountToScroll = 0.1f;
    [SerializeField] private bool verticalScrolling;
    [SerializeField] private ScrollRect scrollPage;

    void Start()
    {
        Debug.Log("1");
    }

	/// <summary>
	/// Normalized positions run from 0 to 1, so the default 0.1 moves a tenth of the scrollable
	/// range.
	/// </summary>
	public void Scroll()
	{
        if (verticalScrolling)
        {
            scrollPage.verticalNormalizedPosition += amountToScroll;
        }
        else
        {
            scrollPage.horizontalNormalizedPosition += amountToScroll;
        }
	}
}
