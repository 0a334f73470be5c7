/*
 * One option card for the true-or-false quiz: it shows its number and trimmed text on both its
 * normal and success faces, remembers whether it is correct and whether it was already judged
 * wrongly, and plays show, hide, success and fail animations as coroutines. Each animation
 * switches the manager's shared buttonsEnabled flag off when it starts, and only the show
 * animation turns it back on, after 0.33 seconds, so player input is blocked between cards. Every
 * animation runs its callback after the given delay, which is how the manager chains cards.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CMultipleChoiceOption : MonoBehaviour {
    [SerializeField] public TextMeshProUGUI _text;
    public TextMeshProUGUI textIndex;
    public TextMeshProUGUI textSuccessCard;
    public TextMeshProUGUI textIndexSuccessCard;
    public CanvasGroup canvasGroup;
    public Image backgroundSuccess;
    public Color colorSuccess;
    public Color colorFail;
    [Header("Animations")]
    public AnimationCurve curveSuccessAnim;
    public float timeSuccessAnim;
    public AnimationCurve curveFailAnim;
    public float timeFailAnim;
    public Color disabledButtonColor;
    Color colorButtonTrue;
    Color colorButtonFalse;
    Color colorButtonNext;

    bool _correct;
    bool _retry;
    int index;

    Animator _anim;

    void Awake() {
        _anim = GetComponent<Animator>();
    }


    public void SetData(string aText, bool aCorrect ,int index) {
        textIndex.text = textIndexSuccessCard.text = index.ToString();
        // Leading and trailing newlines and spaces are removed; the retry flag is reset because
        // the card is new.
        _text.text = textSuccessCard.text = aText.Trim('\n',' ');
        _correct = aCorrect;
        _retry = false;
        this.index = index;
    }

    public bool IsCorrect() {
        return _correct;
    }

    public bool IsRetry() {
        return _retry;
    }

    public void SetRetry() {
        _retry = true;
    }

    /// <summary>
    /// The object is activated before starting the coroutine, since Unity does not run coroutines
    /// on inactive objects, and alpha stays 0 until the in-animation is under way.
    /// </summary>
    public void PlayShow(float callbackDelay, System.Action onEndAnimation) {
        canvasGroup.alpha = 0.0f;
        gameObject.SetActive(true);
        StartCoroutine(ShowAnimation(callbackDelay,onEndAnimation));
    }
    public void PlayHide(float callbackDelay, System.Action onEndAnimation) {
        StartCoroutine(HideAnimation(callbackDelay, onEndAnimation));
    }

    public void PlaySuccess(float callbackDelay, System.Action onEndAnimation) {
        StartCoroutine(AnimationSuccess(callbackDelay, onEndAnimation));
    }

    public void PlayFail(float callbackDelay, System.Action onEndAnimation) {
        StartCoroutine(AnimationFail(callbackDelay, onEndAnimation));
    }

    IEnumerator AnimationFail(float callbackDelay, System.Action onEndAnimation) {
        EnableButtons(false, true);
        _anim.Play("animMultipleChoiceFail", 0, 0.0f);
        float t = 0.0f;
        float percent = 0.0f;
        // Waits frame by frame for timeFailAnim seconds; t is clamped so the last step lands
        // exactly on the end.
        while (t < timeFailAnim) {
            t = Mathf.Clamp(t + Time.deltaTime, 0, timeFailAnim);
            percent = t / timeFailAnim;
            float animAmount = curveFailAnim.Evaluate(percent);
            yield return null;
        }
        yield return new WaitForSeconds(callbackDelay);
        onEndAnimation?.Invoke();
    }

    IEnumerator AnimationSuccess(float callbackDelay, System.Action onEndAnimation) {
        
        EnableButtons(false, true);
        // The success face is tinted by the card's own correctness, not by whether the player's
        // verdict was right.
        backgroundSuccess.color = _correct ? colorSuccess : colorFail;
        _anim.Play("animMultipleChoiceSuccess", 0, 0.0f);
        float t = 0.0f;
        float percent = 0.0f;
        while (t < timeSuccessAnim) {
            t = Mathf.Clamp(t + Time.deltaTime, 0, timeSuccessAnim);
            percent = t / timeSuccessAnim;
            float animAmount = curveSuccessAnim.Evaluate(percent);
            yield return null;
        }
        yield return new WaitForSeconds(callbackDelay);
        onEndAnimation?.Invoke();
    }

    IEnumerator ShowAnimation(float callbackDelay, System.Action onEndAnimation) {
        EnableButtons(false, true);
        canvasGroup.alpha = 0.0f;
        // One frame passes with the card transparent before the in-animation starts.
        yield return null;
        _anim.Play("animMultipleChoiceIn", 0, 0.0f);
        yield return new WaitForSeconds(0.33f);
        canvasGroup.alpha = 1.0f;

        EnableButtons(true, true);
        yield return new WaitForSeconds(callbackDelay);
        onEndAnimation?.Invoke();
    }
    IEnumerator HideAnimation(float callbackDelay,System.Action onEndAnimation) {
        EnableButtons(false, true);
        _anim.Play("animMultipleChoiceOut", 0, 0.0f);
        yield return new WaitForSeconds(0.33f);
        canvasGroup.alpha = 0.0f;
        
        yield return new WaitForSeconds(callbackDelay);
        onEndAnimation?.Invoke();
    }

    /// <summary>
    /// Only enable is used; it writes the manager's single flag, so any card's animation affects
    /// input for all cards.
    /// </summary>
    public void EnableButtons(bool enable,bool interactable)
    {
        CMultipleChoice2Manager.Game.buttonsEnabled = enable;
    }
}
