/*
 * Turns taps on links in a TextMeshProUGUI into navigation while active is true. On a new single
 * touch it looks for a link under the touch, using the parent canvas camera. A link id containing
 * pag: is read as a page number and passed to CBook. Any other link id is opened with
 * Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TMProLinkInterpreter : MonoBehaviour
{
    public bool active = true;

    TextMeshProUGUI _text;
    Camera _camera;

    Camera Cam
    {
        get
        {
            if (_camera == null)
            {
                // Looked up lazily and cached; a null result is looked up again on the next
                // access.
                _camera = GetComponentInParent<Canvas>().worldCamera;
            }

            return _camera;
        }
    }

    void Awake()
    {
        _text = GetComponent<TextMeshProUGUI>();
    }

    void Update()
    {
        if (!active)
            return;

        if (CTouchInputControl.GetOneTouchDown())
        {
            int linkTaped = TMP_TextUtilities.FindIntersectingLink(_text, CTouchInputControl.GetOneTouchPos(), Cam);

            if (linkTaped >= 0)
            {
                TMP_LinkInfo linkInfo = _text.textInfo.linkInfo[linkTaped];

                string target = linkInfo.GetLinkID();

                if (target.Length > 0)
                {
                    if (target.Contains("pag:"))
                    {
                        // Drops the first four characters, so pag:12 leaves 12 and ChangePage
                        // receives 11.
                        target = target.Remove(0, 4);
                        int page;
                        if (int.TryParse(target, out page))
                        {
                            CBook.Inst.ChangePage(page-1, false, false);
                        }
                        else
                        {
                            print("Link a página incorrecto: " + target);
                        }
                    }
                    else
                    {
                        Application.OpenURL(target);
                    }
                }                
            }
        }
    }

    public void SetActive(bool aActive)
    {
        active = aActive;
    }

}
