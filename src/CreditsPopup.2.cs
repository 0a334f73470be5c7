/*
 * Shows and hides the UIElement on the same object. The object is activated at once, while the
 * element's Show and Hide calls are both deferred to the next frame through GlobalValues.
 */
using UnityEngine;
using DoozyUI;

public class CreditsPopup : MonoBehaviour
{
    private UIElement _uiElement;

    private void Awake()
    {
        _uiElement = GetComponent<UIElement>();
    }

    public void Show()
    {
        gameObject.SetActive(true);

        // The object is activated this frame, and the element is shown on the next.
        GlobalValues.ExecuteNextFrame(() =>
        {
            _uiElement.Show(false);
        });
    }

    public void Hide()
    {
        GlobalValues.ExecuteNextFrame(() =>
        {
            _uiElement.Hide(false);
        });
    }
}
