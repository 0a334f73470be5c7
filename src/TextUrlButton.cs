using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class TextUrlButton : TextElement {
    /// <summary>
    /// Go to url.
    /// </summary>
    public void GoTo() {
        Application.OpenURL(_text != null ? _text.text : _tmp.text);
    }
}
