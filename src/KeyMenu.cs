/*
 * Shows a prompt on this object's UIElement and compares the typed text with the serialized key. A
 * match saves the text in PlayerPrefs under "activationKey" and hides the prompt one frame later.
 * A mismatch tints the input's Image with _wrongColor.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DoozyUI;

[RequireComponent(typeof(UIElement))]
public class KeyMenu : MonoBehaviour
{
    [SerializeField] public string key;
    [SerializeField] private InputField _keyInput;
    [SerializeField] private Color _wrongColor = Color.red;

    private UIElement _element;
    private Image _image;
    private void Awake()
    {
        _image = _keyInput.GetComponent<Image>();
    }

    /// <summary>
    /// Looks up the UIElement on first use and caches it, so Show and EnterKey work before anything
    /// else has set it.
    /// </summary>
    private UIElement Getelement()
    {
        if(_element == null)
        {
            _element = GetComponent<UIElement>();
        }
        return _element;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        Getelement().Show(false);
        _keyInput.Select();
    }

    public void EnterKey()
    {
        if(_keyInput.text == key)
        {
            PlayerPrefs.SetString("activationKey", _keyInput.text);
            GlobalValues.ExecuteNextFrame(()=>
            {
                Getelement().Hide(false);
            });
        }
        else
        {
            _image.color = _wrongColor;
        }
    }

    private void Update()
    {
        // While the prompt is visible, Return or keypad Enter submits in the same way as EnterKey.
        if(_element.isVisible)
        {
            if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                EnterKey();
            }
        }
    }
}
