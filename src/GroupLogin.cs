/*
 * Group and student picker for school student mode. Clicks in the group and student lists are
 * raised again as OnGroupSelected and OnStudentSelected with the clicked id, and the caller fills
 * the lists through FillGroups and FillStudents. The return button shows the loader for a random 1
 * to 2 seconds before LoginFlow switches to the login form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class GroupLogin : MonoBehaviour
{

    public LoginFlow loginFlow;

    public GroupListController GroupList;

    public UIUserList StudentList;

    public TextMeshProUGUI TextStudentListHeader;
    public TextMeshProUGUI TextSchool;

    public event Action<int> OnGroupSelected;
    public event Action<int> OnStudentSelected;

    void Start()
    {
        GroupList.eventOnGroupClick.AddListener((int groupId) =>
        {
            OnGroupSelected(groupId);
        });

        StudentList.eventOnUserClick.AddListener((user) =>
        {
            OnStudentSelected(user.id);
        });
    }

    public void FillGroups(List<ProfileManager.Group> groups)
    {
        GroupList.InvokeInitialize(groups.ToArray());
    }

    public void SetSchoolName(String name)
    {
        // Removes every occurrence of the word Escuela from the title before inserting it in bold
        // into the welcome text.
        name = name.Replace("Escuela", "");
        TextSchool.text = "¡Bienvenido a la escuela <b>" + name + "</b>!";
    }
    public void ButtonReturnToLogin()
    {
        StartCoroutine(AnimationLogOut());
    }

    IEnumerator AnimationLogOut()
    {
        UILoader.Start(UILoaderComponents.PanelType.PopUp, UILoaderComponents.ContentType.Wheel);
        UILoader.UpdateText("Cargando Login.");

        float wait = UnityEngine.Random.Range(1f, 2f);
        yield return new WaitForSeconds(wait);

        loginFlow.IsNotLogged();

        UILoader.End();
        yield return null;
    }

    public void FillStudents(ProfileManager.Group group)
    {
        TextStudentListHeader.text = "Estudiantes del grupo " + group.Title;

        // Each student becomes a list entry with its id and names; the remaining fields get an
        // empty string and zeros.
        UIUserList.User[] students = SingletonMonoBehaviour<ProfileManager>.Instance.GetProfiles(group.students.ToArray())
            .Select(student => new UIUserList.User(student.id, student.first_name, student.last_name, "", 0, 0)).ToArray();

        // An empty group shows a warning whose closing returns LoginFlow to the group panel; the
        // list below is still cleared and filled, with nothing in it.
        if (students.Length == 0)
        {
            //Notify user that group has no students
            InfoPopUp popUp = new InfoPopUp("Advertencia", "El grupo " + group.Title + " no contiene ningún usuario.");
            popUp.OnPopUpClose += OnCloseEmptyGroupPopUp;
            popUp.Open();
        }

        StudentList.ClearListElements();
        StudentList.InvokeInitialize(students);

    }

    private void OnCloseEmptyGroupPopUp(UIPopUp.PopUpCloseTrigger trigger)
    {
        loginFlow.GroupLogin();
    }
}
