/*
 * Narrows each direct child of marginsToChange by a percentage of the screen width read from
 * GlobalValues; every call subtracts again.
 */
using UnityEngine;

public class StandaloneMarginEnforcer : MonoBehaviour
{
    [SerializeField]
    RectTransform marginsToChange;

    public void Enforce()
    {
        foreach (RectTransform margin in marginsToChange)
        {
            margin.sizeDelta = new Vector2(margin.sizeDelta.x - (Screen.width * GlobalValues.Inst._standaloneMarginPercent / 100f), margin.sizeDelta.y);
        }
    }
}
