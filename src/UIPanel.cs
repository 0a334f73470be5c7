/*
 * Shows or hides one screen panel by toggling its canvas object, tracking the result in Showing
 * and raising OnShow or OnHide.
 */
using UnityEngine;

public class UIPanel : MonoBehaviour {

    [Header("Assets")]
    public Animator panelAnimator;
    public Canvas panelCanvas;

    [Header("Values")]
    public string name;
    public int id;
    public int layer;
    private bool showing;

    [Header("Events")]
    public UnityEngine.Events.UnityEvent OnShow;
    public UnityEngine.Events.UnityEvent OnHide;

    public bool Showing
    {
        get
        {
            return showing;
        }
    }

    public void Show()
    {
        // The layer doubles as the canvas sorting order, so panels on higher layers draw on top.
        panelCanvas.sortingOrder = layer;
        panelCanvas.gameObject.SetActive(true);

        showing = true;
        OnShow.Invoke();
    }

    public void Hide()
    {
        panelCanvas.gameObject.SetActive(false);
        showing = false;
        OnHide.Invoke();
    }
}
