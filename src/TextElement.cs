/*
 * Base text element for HTML-driven pages. It binds to a legacy Text or a TextMesh Pro label,
 * applies a portrait or landscape FontData to it, and applies the font again whenever the screen
 * size or the font settings change. SetText copies a node's inner HTML into the label, records it
 * as text content and marks DoneLoading. Subclasses override SetText and the page show and leave
 * hooks.
 */
using HtmlAgilityPack;
using UnityEngine;
using UnityEngine.UI;

public class TextElement : MonoBehaviour {
    public enum Type {
        Text,
        Image
    }

    [SerializeField] protected Text _text;
    [SerializeField] protected TMPro.TextMeshProUGUI _tmp;

    [SerializeField] protected FontData _fontLandscape;
    [SerializeField] protected FontData _fontPortrait;

    [SerializeField] private bool _activateOnShow;

    protected RectTransform _transform;
    protected BasicContent _container;
    protected XMLInterpreter _interpreter;
    protected Canvas _canvas;

    public bool ActivateOnShow => _activateOnShow;
    /// <summary>
    /// Virtual so that subclasses can report loading on their own terms; the base sets it true at
    /// the end of SetText.
    /// </summary>
    public virtual bool DoneLoading { get; protected set; }
    public Type ContentType { get; protected set; }
    public string Content { get; protected set; }

    protected virtual void Awake() {
        // Registered in Awake and removed in OnDestroy, together with the font settings handler
        // that Start adds.
        MobileEvents.AddOnScreenSizeChange(ApplyFont);
        // Labels are looked up only when neither is assigned: a Text component wins, and TMP is
        // searched for only when there is none.
        if (_text == null && _tmp == null) {
            _text = GetComponent<Text>();
            if (_text == null) {
                _tmp = GetComponent<TMPro.TextMeshProUGUI>();
            }
        }
        ApplyFont();
        _transform = transform as RectTransform;
        _canvas = GetComponentInParent<Canvas>();
    }

    protected virtual void Start() {
        FontsRenderSettings.OnFontSettingsChange += ApplyFont;
        // Fetched again here so that a parent change between Awake and Start is picked up.
        _canvas = GetComponentInParent<Canvas>();
    }

    protected virtual void OnDestroy() {
        MobileEvents.RemoveOnScreenSizeChange(ApplyFont);
        FontsRenderSettings.OnFontSettingsChange -= ApplyFont;
    }

    public virtual void SetText(HtmlNode aNode, XMLInterpreter aInterpreter) {
        // Whitespace-only content destroys the element and leaves DoneLoading false.
        if(aNode.InnerHtml.Trim() == "") {
            Destroy(gameObject);
            return;
        }

        // When both labels are set, only _text receives the content.
        if (_text != null) {
            _text.text = aNode.InnerHtml;
        } else {
            _tmp.text = aNode.InnerHtml;
        }
        _interpreter = aInterpreter;

        ContentType = Type.Text;
        Content = aNode.InnerHtml;
        DoneLoading = true;
    }

    public void ApplyFont() {
        // With no fonts set, the label keeps its own styling.
        if (_fontPortrait == null && _fontLandscape == null) return;

        // With just one font set, that font is used in both orientations.
        if (_fontLandscape == null) {
            if (_text != null) {
                _fontPortrait.Apply(_text);
            } else {
                _fontPortrait.Apply(_tmp);
            }

            return;
        }

        if (_fontPortrait == null) {
            if (_text != null) {
                _fontLandscape.Apply(_text);
            } else {
                _fontLandscape.Apply(_tmp);
            }

            return;
        }

        // Square screens count as landscape, so 1080 by 1080 uses _fontLandscape.
        if (Screen.width >= Screen.height) {
            if (_text != null) {
                _fontLandscape.Apply(_text);
            } else {
                _fontLandscape.Apply(_tmp);
            }
        } else {
            if (_text != null) {
                _fontPortrait.Apply(_text);
            } else {
                _fontPortrait.Apply(_tmp);
            }
        }
    }

    public void SetContainer(BasicContent aContainer) {
        _container = aContainer;
    }

    public virtual void OnPageShow() { }

    protected virtual void OnPageLeave() { }
}
