/*
 * Shows a tip beside an animated critter on a page, toggled by tapping. SetText fills the text and
 * height from the node's text and height attributes. OnClick then alternates between opening and
 * closing the text panel: it drives the animator's show flag, adds or removes itself as a listener
 * on the paginator's spark background button so that a tap there also closes the tip, and calls
 * FreezeAppSpark with the state from before the toggle. OnPageLeave closes everything and resets
 * that state, while OnPageShow brings the animator back in line with the current state.
 */
using DG.Tweening;
using DoozyUI;
using HtmlAgilityPack;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SparkElement : TextElement {
    private const string TEXT = "text";
    private const string HEIGHT = "height";

    [SerializeField] private UIElement textContainer;
    [SerializeField] private Animator critterAnimator;
    [SerializeField] private Image blocker;
    [SerializeField] private Canvas container;
    [SerializeField] private Canvas mask;

    [SerializeField] private float defaultHeight = 100f;

    [Header("S_O attributes")]
    public BoolVariable isSparkActive;

    /// <summary>
    /// Prepended only the first time any spark receives text, gated by the saved sparkSeen flag.
    /// </summary>
    [SerializeField] private string sparkIntroText = "Hola, soy Edi. Mi primer consejo es: ";

    private Button sparkBackgroundButton;

    private bool onCurrentPage;
    private bool shown;
    private CPaginator paginator;
    /// <summary>
    /// Time of the last click that got past the guard in OnClick.
    /// </summary>
    private float clickTime;

    #region Set and init
    protected override void Start() {
        base.Start();
        paginator = FindObjectOfType<CPaginator>();

        // Starts hidden and inactive, and OnClick or OnPageShow activates it again.
        textContainer.Hide(true);
        textContainer.gameObject.SetActive(false);

        // The blocker takes the book's background color for the current day or night mode.
        if (SaveData.Inst.nightMode) {
            blocker.color = GlobalValues.BookData.nightBGColor;
        } else {
            blocker.color = GlobalValues.BookData.dayBGColor;
        }

        onCurrentPage = false;
    }

    public override void SetText(HtmlNode aNode, XMLInterpreter aInterpreter) {
        _interpreter = aInterpreter;

        var attr = aNode.Attributes[TEXT];
        if (attr != null) {
            if (SaveData.Inst.sparkSeen) {
                _tmp.text = attr.Value;
            } else {
                // The intro lengthens the text, so this element's default grows by 25, from 100 to
                // 125, for every later use of defaultHeight on it.
                defaultHeight += 25f;
                _tmp.text = sparkIntroText + attr.Value;
                SaveData.Inst.sparkSeen = true;
            }
        }

        attr = aNode.Attributes[HEIGHT];

        float height = defaultHeight;

        if (attr != null) {
            // A missing, unparseable or zero height falls back to the default: "abc" or "0" give
            // 100 (125 on the intro spark), while "80" gives 80.
            if (!float.TryParse(attr.Value, out height) || height == 0f) {
                height = defaultHeight;
                print("ERROR: incorrect Spark height [" + attr.Value + "], setting default");
            }
        }

        // Only the height changes; the width set by the layout is kept.
        _transform.sizeDelta = new Vector2(_transform.sizeDelta.x, height);

        DoneLoading = true;
        // shown is false until the first click, so a freshly loaded spark starts with the critter
        // hidden.
        critterAnimator.SetBool("show", shown);
    }
    #endregion

    #region Public
    public void OnClick() {
        Debug.Log("clickeado en OnClick");
        onCurrentPage = true;

        if (Time.time + 1f < clickTime || !onCurrentPage) return;

        clickTime = Time.time;

        if (!shown) {
            textContainer.Hide(false);
            Debug.Log("entra aca en !shown");
            textContainer.gameObject.SetActive(true);
            // Show is delayed one frame by ShownFixRoutine, after the container has been
            // reactivated.
            StartCoroutine(ShownFixRoutine());
            critterAnimator.SetBool("show", true);
            // The second child of the paginator's spark background must carry a Button, and
            // OnClick is added to it so that a tap on the background runs the close branch.
            sparkBackgroundButton = paginator.sparkBackground.transform.GetChild(1).GetComponent<Button>();
            sparkBackgroundButton.onClick.AddListener(OnClick);
        } else {
            textContainer.Hide(false);
            critterAnimator.SetBool("show", false);
            sparkBackgroundButton = paginator.sparkBackground.transform.GetChild(1).GetComponent<Button>();
            // Closing hands the paginator back to its IDLE state.
            paginator._state = CPaginator.State.IDLE;
            sparkBackgroundButton.onClick.RemoveListener(OnClick);
        }
        // Gets the state from before the toggle: opening passes false, which turns the sorting
        // overrides off and sets isSparkActive true, and closing passes true, which does the
        // reverse.
        FreezeAppSpark(shown);

        shown = !shown;
    }

    public override void OnPageShow() {
        print("Spark OnPageShow");
        // Rebind resets the animator before the saved show flag is applied, so it does not resume
        // a stale animation state.
        critterAnimator.Rebind();
        critterAnimator.SetBool("show", shown);
        textContainer.gameObject.SetActive(true);
        onCurrentPage = true;
    }
    #endregion
    #region ProtectedOverride
    protected override void OnPageLeave() {
        print("Spark OnPageLeave");
        critterAnimator.Rebind();
        critterAnimator.SetBool("show", false);
        textContainer.Hide(true);
        textContainer.gameObject.SetActive(false);
        // The background listener exists only while shown, so only then is it removed, with
        // FreezeAppSpark(true) run as on a normal close.
        if (shown) {
            sparkBackgroundButton.onClick.RemoveListener(OnClick);
            FreezeAppSpark(shown);
        }
        shown = false;
        onCurrentPage = false;
    }
    #endregion

    /// <summary>
    /// The parameter hides the field of the same name, and only the argument decides the branch.
    /// </summary>
    private void FreezeAppSpark(bool shown) {
        if (shown) {
            container.overrideSorting = true;
            mask.overrideSorting = true;
            isSparkActive.Value = false;
        } else {
            container.overrideSorting = false;
            mask.overrideSorting = false;
            isSparkActive.Value = true;
        }
    }

    private IEnumerator ShownFixRoutine() {
        // Waits one frame before calling Show.
        yield return null;
        textContainer.Show(false);
    }
}
