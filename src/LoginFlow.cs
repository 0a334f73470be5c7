/*
 * Switches the login scene between the welcome, group and login canvases, keeping exactly one of
 * them active, and inside the group canvas between the group and student panels. The lists are
 * built in Awake, so the switch methods need Awake to have run first; the scene starts on the
 * welcome canvas. Animator flags mark the not-logged and picked-group states, and the exit button
 * asks for confirmation before quitting.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class LoginFlow : MonoBehaviour
{
    [SerializeField] private GameObject welcomeCanvas;
    [SerializeField] private GameObject groupCanvas;
    [SerializeField] private GameObject loginCanvas;

    [SerializeField] private GameObject groupPanel;
    [SerializeField] private GameObject studentPanel;

    public Button buttonExit;

    private Animator animator;
    private string loggedBoolName = "isNotLogged";
    private string groupBoolName = "pickedGroup";

    private const string groupLogin = "groupLogin";

    private List<GameObject> allCanvas;
    private List<GameObject> groupPanels;

    /// <summary>
    /// Invoked each time IsNotLogged shows the login form; nothing happens when no handler is
    /// subscribed.
    /// </summary>
    public Action OnReturnToMainLogin;

    void Awake()
    {
        allCanvas = new List<GameObject>() { welcomeCanvas, groupCanvas, loginCanvas };
        groupPanels = new List<GameObject>() { groupPanel, studentPanel };

        animator = GetComponent<Animator>();
        enableCanvasAndDisableRest(welcomeCanvas);
        buttonExit.onClick.AddListener(OnButtonExit);
    }

    private void enableCanvasAndDisableRest(GameObject canvas)
    {
        enableAndDisableRest(canvas, allCanvas);
    }

    private void enableAndDisableRest(GameObject panel, List<GameObject> rest)
    {
        // Deactivates the whole list first, including the target, then activates the target, so
        // the target ends active even though it is in the list.
        rest.ForEach(o => o.SetActive(false));
        panel.SetActive(true);
    }

    public void IsNotLogged()
    {
        animator.SetBool(loggedBoolName, true);
        enableCanvasAndDisableRest(loginCanvas);
        if (OnReturnToMainLogin != null)
        {
            OnReturnToMainLogin();
        }
    }

    public void PickedGroup()
    {
        animator.SetBool(groupBoolName, true);
        enableCanvasAndDisableRest(loginCanvas);
    }

    public void GroupLogin()
    {
        enableCanvasAndDisableRest(groupCanvas);
        enableAndDisableRest(groupPanel, groupPanels);
    }

    internal void StudentLogin()
    {
        enableCanvasAndDisableRest(groupCanvas);
        enableAndDisableRest(studentPanel, groupPanels);
    }

    private void OnButtonExit()
    {
        var popUp = new OptionsPopUp("Cerrar aplicación", "¿Está seguro que desea cerrar Talnotec?", "No", "Si", false);
        popUp.OnPopUpClose += OnExitPopUpClose;
        popUp.Open();
    }

    private void OnExitPopUpClose(UIPopUp.PopUpCloseTrigger trigger)
    {
        // Any close trigger other than the positive button leaves the app running.
        if (trigger != UIPopUp.PopUpCloseTrigger.PositiveButton)
            return;

        GlobalValues.Quit();
    }

}
