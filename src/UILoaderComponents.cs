/*
 * Plays the loading overlay for UILoader. StartLoad picks the fullscreen or pop-up panel
 * animation, then a coroutine starts the progress-bar or wheel content with a randomly mirrored
 * cloud jump and reports back 0.7 seconds later. EndLoad plays the matching outro and reports
 * after the same delay. The singleton is kept across scene loads and holds the current UILoader in
 * loadSettings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class UILoaderComponents : SingletonMonoBehaviour<UILoaderComponents> {

    public enum PanelType
    {
        Fullscreen,
        PopUp
    }

    public enum ContentType
    {
        ProgressBar,
        Wheel
    }

    [System.Serializable]
    public class UnityEventString : UnityEngine.Events.UnityEvent<string>
    {

    }

    [Header("Assets")]
    public Animator loaderPanelAnimator;
    public Animator loaderContentAnimator;
    public Animator cloudyAnimator;
    public TextMeshProUGUI textDescription;
    public Image progressBar;
    public Image backgroundFullScreen;
    public Image backgroundPopUp;
    public RectTransform containerAnimatorCloudy;

    [Header("LoadSettings")]
    public UILoader loadSettings;

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    public void StartLoad(UILoader settings, System.Action onAnimationStartLoadingEnd)
    {
        loadSettings = settings;
        switch (loadSettings.panelType)
        {
            case PanelType.Fullscreen:
                // Reparenting keeps the container's world position; its anchored position is reset
                // to zero a frame later in StartLoadAnimationWait.
                containerAnimatorCloudy.transform.SetParent(backgroundFullScreen.transform);
                // Each Play call restarts the state on layer 0 from normalized time 0, so a
                // repeated start replays the animation from the beginning.
                loaderPanelAnimator.Play("animLoadingPanelFullScreenIn", 0, 0);
                break;
            case PanelType.PopUp:
                containerAnimatorCloudy.transform.SetParent(backgroundPopUp.transform);
                loaderPanelAnimator.Play("animLoadingPanelPopUpIn", 0, 0);
                break;
        }
        StartCoroutine(StartLoadAnimationWait(onAnimationStartLoadingEnd));
    }

    private IEnumerator StartLoadAnimationWait(System.Action onAnimationStartLoadingEnd)
    {
        yield return null;


        switch (loadSettings.contentType)
        {
            case ContentType.ProgressBar:
                loaderContentAnimator.Play("animLoadingContentProgressBar", 0, 0);
                break;
            case ContentType.Wheel:
                loaderContentAnimator.Play("animLoadingContentWheel", 0, 0);
                break;
        }

        containerAnimatorCloudy.anchoredPosition = new Vector2(0, 0);
        // Random.Range(0f, 1f) above 0.5 gives 1, otherwise -1, so the cloud is mirrored
        // horizontally through its x scale about half the time.
        float randomOrientation = (Random.Range(0f, 1f) > 0.5f) ? 1 : -1;
        containerAnimatorCloudy.transform.localScale = new Vector3(randomOrientation, 1, 1);

        string randomCloudyAnimation = (Random.Range(0f, 1f) > 0.5f) ? "animCloudyLoadingJump01" : "animCloudyLoadingJump02";
        cloudyAnimator.Play(randomCloudyAnimation, 0, 0);

        // WaitForSeconds uses scaled time, so this delay follows Time.timeScale, unlike the
        // pop-ups' realtime wait.
        yield return new WaitForSeconds(0.7f);
        onAnimationStartLoadingEnd();
    }

    private void Update()
    {
        if (UILoader.CurrentState == UILoader.UILoaderState.Loading)
        {
            UpdateAnimations();
        }
    }

    private void UpdateAnimations()
    {
    }

    public void EndLoad(System.Action onAnimationFinishLoadingEnd)
    {
        switch (loadSettings.panelType)
        {
            case PanelType.Fullscreen:
                loaderPanelAnimator.Play("animLoadingPanelFullScreenOut", 0, 0);
                break;
            case PanelType.PopUp:
                loaderPanelAnimator.Play("animLoadingPanelPopUpOut", 0, 0);
                break;
        }
        StartCoroutine(EndLoadWait(onAnimationFinishLoadingEnd));
    }

    private IEnumerator EndLoadWait(System.Action onAnimationFinishLoadingEnd)
    {
        // Matches the intro delay; the callback is UILoader's OnEndFinishAnimation, which clears
        // the static instance.
        yield return new WaitForSeconds(0.7f);
        onAnimationFinishLoadingEnd();
    }

    public void UpdateProgress(float progress)
    {
        // Image.fillAmount is kept in the 0 to 1 range, so a progress of 0.5 shows a half-filled
        // bar on a filled image.
        progressBar.fillAmount = progress;
    }

    public void UpdateText(string text)
    {
        textDescription.text = text;
    }

    public void UpdateContentType(ContentType type)
    {
        // loadSettings is the running UILoader, so its contentType changes too before the content
        // animation is replayed the same way StartLoadAnimationWait does it.
        loadSettings.contentType = type;
        switch (loadSettings.contentType)
        {
            case ContentType.ProgressBar:
                loaderContentAnimator.Play("animLoadingContentProgressBar", 0, 0);
                break;
            case ContentType.Wheel:
                loaderContentAnimator.Play("animLoadingContentWheel", 0, 0);
                break;
        }
    }
}
