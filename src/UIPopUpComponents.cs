/*
 * Hosts every dialog in one shared container kept across scene loads. Open remembers the dialog as
 * source, lets it fill the container and plays the in-animation. The close, positive and negative
 * buttons close that source with the matching trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPopUpComponents : SingletonMonoBehaviour<UIPopUpComponents>
{
    public Animator animatorPopUp;
    public RectTransform popUpContainer;

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    private UIPopUp source;

    public void CloseButtonPressed()
    {
        source.Close(UIPopUp.PopUpCloseTrigger.CloseButton);
    }

    public void PositiveButtonPressed()
    {
        source.Close(UIPopUp.PopUpCloseTrigger.PositiveButton);
    }

    public void NegativeButtonPressed()
    {
        source.Close(UIPopUp.PopUpCloseTrigger.NegativeButton);
    }

    public void Open(UIPopUp source, System.Action OnOpeningFinish)
    {
        // Only the most recently opened dialog receives button presses.
        this.source = source;
        source.UpdateContent();
        StartCoroutine(Opening(OnOpeningFinish));
    }

    public void Close(System.Action OnClosingFinish)
    {
        StartCoroutine(Closing(OnClosingFinish));
    }

    private IEnumerator Opening(System.Action OnOpeningFinish)
    {
        animatorPopUp.Play("animPopUpIn", 0, 0);
        // Realtime waits end after half a second whatever Time.timeScale is.
        yield return new WaitForSecondsRealtime(0.5f);
        OnOpeningFinish?.Invoke();
    }

    private IEnumerator Closing(System.Action OnClosingFinish)
    {
        animatorPopUp.Play("animPopUpOut", 0, 0);
        yield return new WaitForSecondsRealtime(0.5f);
        OnClosingFinish?.Invoke();
    }
}
