/*
 * Base for dialogs that open once and close once. Open moves the state from Null to Opening and
 * hands the dialog to the UIPopUpComponents singleton, which calls UpdateContent and plays the
 * in-animation before the state becomes Idle. Close, accepted only while Idle, records the
 * trigger, notifies OnPopUpClose and plays the out-animation, after which the subclass's
 * AfterClosing tidies its content.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class UIPopUp {

    public enum PopUpState
    {
        Null,
        Opening,
        Idle,
        Closing,
        Closed
    }

    public enum PopUpCloseTrigger
    {
        Null,
        Automatic,
        CloseButton,
        PositiveButton,
        NegativeButton
    }

    protected PopUpState state;
    public PopUpState State { get { return state; } }

    public abstract Vector2 Size { get; }

    protected PopUpCloseTrigger closeTrigger;
    public PopUpCloseTrigger CloseTrigger { get { return closeTrigger; } }

    protected UIPopUpComponents target;

    public event System.Action<UIPopUp.PopUpCloseTrigger> OnPopUpClose;

    public static void Initialize()
    {
        SceneManager.LoadScene("UIPopUp", loadSceneMode: LoadSceneMode.Additive);
    }

    public static bool Initialized
    {
        get
        {
            return (SingletonMonoBehaviour<UIPopUpComponents>.HasInstance());
        }
    }

    public void Open()
    {
        // Any state but Null returns, so a closed instance cannot be reopened; a new dialog object
        // is needed.
        if (state != PopUpState.Null)
        {
            return;
        }
        StartOpen();
    }

    public void Close(PopUpCloseTrigger trigger)
    {
        if (state != PopUpState.Idle)
        {
            return;
        }
        closeTrigger = trigger;
        // Listeners hear the trigger before the closing animation, and the event is cleared so
        // they run only once.
        OnPopUpClose?.Invoke(trigger);
        OnPopUpClose = null;
        StartClose();
    }

    public abstract void UpdateContent();

    private void StartOpen()
    {
        state = PopUpState.Opening;
        // target is set here, before Open calls UpdateContent, which subclasses use to reach the
        // container.
        target = SingletonMonoBehaviour<UIPopUpComponents>.Instance;
        target.Open(this, FinishOpening);
    }

    private void FinishOpening()
    {
        state = PopUpState.Idle;
    }

    private void StartClose()
    {
        state = PopUpState.Closing;
        target.Close(FinishClose);
    }

    private void FinishClose()
    {
        state = PopUpState.Closed;
        AfterClosing();
    }

    protected abstract void AfterClosing();
}
