/*
 * Shows the selected group's students in a user list panel. Initialize wires list clicks, panel
 * show and hide, and the top bar's group change. The list is fetched on first show, cleared when
 * the group changes, and reloaded at once only if the panel is visible. A popup loader covers each
 * fetch; it ends after the list is filled or, on failure, one second later before an error popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class UIControlPanel : MonoBehaviour
{
    [Header("Links")]
    public UIPanel controlPanel;
    public UIControlPanelDetails controlPanelDetails;
    public UIUserList userList;

    private CConnection.Profile[] studentsList;

    public void Initialize()
    {
        AddEvents();
    }

    private void AddEvents()
    {
        userList.eventOnUserClick.AddListener(OnUserClick);
        controlPanel.OnShow.AddListener(OnShow);
        controlPanel.OnHide.AddListener(OnHide);
        UITopBar topbar = UIPanelController.Instance.GetPanelByName("TopBar").GetComponent<UITopBar>();
        topbar.onChangedSelectedGroup += OnGroupSelectedChange;
    }

    public void OnHide()
    {
    }

    public void OnShow()
    {
        // Null means never loaded or cleared by a group change, so reopening reuses a loaded list.
        if (studentsList is null) Load();
    }

    public void OnUserClick(UIUserList.User userElement)
    {
        UIPanelController.Instance.ShowPanel("ControlPanelDetails");
        controlPanelDetails.SetContent(userElement.profile);
    }

    public void OnGroupSelectedChange()
    {
        Clear();
        if (!controlPanel.Showing) return;
        Load();
    }

    public void Clear()
    {
        if (userList != null) userList.ClearListElements();
        studentsList = null;
    }

    public void Load()
    {
        UILoader.Start(UILoaderComponents.PanelType.PopUp, UILoaderComponents.ContentType.Wheel);
        UILoader.UpdateText("Cargando lista de usuarios.");

        // The error path goes through a coroutine because ending the loader and showing the popup
        // wait one second.
        Session.Instance.GetUsersOnSelectedGroup(FinishedDownloading, () => { StartCoroutine(OnErrorDownloadingCoroutine()); });
    }

    private IEnumerator OnErrorDownloadingCoroutine() 
    {
        yield return new WaitForSeconds(1);
        UILoader.End();
        new InfoPopUp("Error al obtener estudiantes", "Chequea tu conexión e inténtalo más tarde").Open();
    }

    private void FinishedDownloading(List<CConnection.Profile> records)
    {
        SetStudentsButtons(records);
    }

    private void SetStudentsButtons(List<CConnection.Profile> records)
    {
        studentsList = new CConnection.Profile[records.Count];
        for (int i = 0; i < studentsList.Length; i++)
        {
            studentsList[i] = records[i];
        }

        var userArr = new UIUserList.User[studentsList.Length];
        var selectedGroup = Session.Instance.GetSelectedGroup();
        // An empty name is used when no group is selected.
        string selectedGroupName = selectedGroup is null ? "" : selectedGroup.Title;

        for (int i = 0; i < userArr.Length; i++)
            userArr[i] = new UIUserList.User(studentsList[i], selectedGroupName);

        userList.InvokeInitialize(userArr);
        UILoader.End();
    }
}
