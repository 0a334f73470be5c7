/*
 * Builds the home screen's course lists from the session. A logged-out session shows nothing;
 * otherwise Home shows the group's curricula (filtered or full) or all courses, plus a "Mi Curso"
 * list kept first. The show-more button switches between the filtered and full views and reloads
 * behind a loading popup. Group changes reload at once when Home is visible, or on its next show
 * otherwise, and teacher edits to "Mi Curso" are written back as the group's custom course.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIHome : MonoBehaviour
{
    /// <summary>
    /// Button labels for the two views; LoadCourses sets the one that matches the current mode.
    /// </summary>
    string buttonTextOnShowMore = "Ver Más";
    string buttonTextOnShowLess = "Ver Menos";

    [Header("Assets")]
    public UIUnitListManager listsCoursesManager;
    public Button buttonShowMore;

    /// <summary>
    /// False shows the filtered group curricula when one exists; true shows the full curricula, or
    /// all courses.
    /// </summary>
    private bool showAllCurricula = false;

    public bool ShowingAllContent
    {
        get
        {
            return showAllCurricula;
        }
    }

    public GameObject ErrorPanel;

    //---------------------------------------------------Initialization---------------------------------------------------//

    public void Initialize()
    {
        // These hooks are in place before SetContent, so later group changes and panel hides are
        // handled.
        SingletonMonoBehaviour<UIPanelController>.Instance.GetPanelByName("TopBar").gameObject.GetComponent<UITopBar>().onChangedSelectedGroup += OnChangedSelectedGroup;
        SingletonMonoBehaviour<UIPanelController>.Instance.GetPanelByName("Home").OnHide.AddListener(OnPanelHide);

        buttonShowMore.onClick.AddListener(OnShowMoreButtonPressed);

        SetContent();
    }

    public void SetContent()
    {
        //Default
        if (!Session.Instance.IsLoggedIn())
        {
            // Logged out: an empty list set is shown, show-more is hidden and no listeners are
            // added.
            LoadNull();
            return;
        }

        //Load New Data
        {
            LoadCourses();
            // Persists teacher edits of "Mi Curso" (see OnListModified); students instead get
            // their custom course reloaded on every Home show.
            listsCoursesManager.onListModified += OnListModified;

            //Student Events
            if (Session.Instance.GetSessionType() == Session.SessionType.Student)
            {
                //Course will update on every show
                SingletonMonoBehaviour<UIPanelController>.Instance.GetPanelByName("Home").OnShow.AddListener(OnPanelShowStudent);
            }
        }
    }

    public void SetCustomCourseContent()
    {
        LoadCustomCourse();
    }

    //---------------------------------------------------Panel Handling---------------------------------------------------//

    private void OnPanelHide()
    {
        // Deselects units when leaving Home.
        listsCoursesManager.ClearSelection();
    }

    private void OnPanelShowSelectedGroupChanged()
    {
        // One-shot: the handler removes itself after reloading, so only the first show after a
        // group change reloads.
        StartCoroutine(LoadCoursesWithLoading());
        SingletonMonoBehaviour<UIPanelController>.Instance.GetPanelByName("Home").OnShow.RemoveListener(OnPanelShowSelectedGroupChanged);
    }
    
    private void OnPanelShowStudent()
    {
        LoadCustomCourse();
    }

    //---------------------------------------------------Event Handling---------------------------------------------------//
    
    private void OnChangedSelectedGroup()
    {
        if (!SingletonMonoBehaviour<UIPanelController>.Instance.GetPanelByName("Home").Showing)
        {
            // Removing before adding leaves only one pending listener after several changes made
            // while hidden.
            SingletonMonoBehaviour<UIPanelController>.Instance.GetPanelByName("Home").OnShow.RemoveListener(OnPanelShowSelectedGroupChanged);
            SingletonMonoBehaviour<UIPanelController>.Instance.GetPanelByName("Home").OnShow.AddListener(OnPanelShowSelectedGroupChanged);
            return;
        }

        StartCoroutine(LoadCoursesWithLoading());
        listsCoursesManager.ClearSelection();
    }

    private void OnListModified(UIUnitList list)
    {
        if (!Session.Instance.IsLoggedIn()) return;
        // Only the "Mi Curso" list is saved, and only for non-students.
        if (list.Source.Name != "Mi Curso") return;
        if (Session.Instance.GetSessionType() == Session.SessionType.Student) return;

        Session.Instance.SetGroupCustomCourse(list.Source.GetAllUnits());
    }

    private void OnShowMoreButtonPressed()
    {
        //Make the content tobe hiden shown and vice-versa
        if (showAllCurricula)
        {
            // Flips the mode and reloads. LoadCourses, run by the coroutine after its delay, sets
            // the button label again for the new mode.
            showAllCurricula = false;
            StartCoroutine(LoadCoursesWithLoading());
            buttonShowMore.GetComponentInChildren<TextMeshProUGUI>().text = buttonTextOnShowMore;
        }
        else
        {
            showAllCurricula = true;
            StartCoroutine(LoadCoursesWithLoading());
            buttonShowMore.GetComponentInChildren<TextMeshProUGUI>().text = buttonTextOnShowMore;
        }
    }

    //---------------------------------------------------Data Loading---------------------------------------------------//

    private void LoadNull()
    {
        listsCoursesManager.SetLists(new List<UIUnitList.ListSource>());
        buttonShowMore.gameObject.SetActive(false);
    }

    private void LoadCourses()
    {
        // Filtered view when not showing all and the group has curricula; otherwise the full
        // curricula, or every course when the group has none.
        if (!showAllCurricula && Session.Instance.ExistsGroupCurricula())
        {
            LoadFilteredCourses();

            //Show More button text
            buttonShowMore.GetComponentInChildren<TextMeshProUGUI>().text = buttonTextOnShowMore;
            ErrorPanel.SetActive(false);
        }
        else
        {
            if (Session.Instance.ExistsGroupCurricula())
                LoadFullCurricula();
            else
                LoadAllCourses();

            //Show More button text
            buttonShowMore.GetComponentInChildren<TextMeshProUGUI>().text = buttonTextOnShowLess;
            ErrorPanel.SetActive(false);
        }

        // In every mode "Mi Curso" is refreshed and placed on top.
        LoadCustomCourse();
        buttonShowMore.gameObject.SetActive(true);
        listsCoursesManager.ClearSelection();
    }

    private void LoadFullCurricula()
    {
        var courses = Session.Instance.GetGroupCurriculaCourses();

        List<UIUnitList.ListSource> list = new List<UIUnitList.ListSource>();
        foreach(var c in courses)
        {
            // One list per course, named after its subject, with each unit paired with its course.
            List<CCourse.Tuple> tuples = new List<CCourse.Tuple>();
            for(int i = 0; i < c.units.Length; i++)
            {
                tuples.Add(new CCourse.Tuple(c.units[i], c));
            }

            var courseName = c.subject.title;
            UIUnitList.ListSource ls = new UIUnitList.ListSource(tuples);
            ls.SetListName(courseName);
            list.Add(ls);
        }

        listsCoursesManager.SetLists(list);
    }

    private void LoadAllCourses()
    {
        CCourse[] courses = Session.Instance.GetAllCourses();

        for (int i = 0; i < courses.Length; i++)
        {
            // Adds a list for each new course title or refills an existing one, rather than
            // replacing the whole set as the other modes do.
            if (listsCoursesManager.GetListByName(courses[i].title) == null)
            {
                listsCoursesManager.AddList(courses[i]);
            }
            else
            {
                List<CCourse.Tuple> tuples = new List<CCourse.Tuple>();
                for (int u = 0; u < courses[i].units.Length; u++)
                {
                    tuples.Add(new CCourse.Tuple(courses[i].units[u], courses[i]));
                }
                listsCoursesManager.SetUnitsToList(tuples, courses[i].title);
            }
        }
    }

    private void LoadFilteredCourses()
    {
        var curricula = Session.Instance.GetGroupFilteredCourses();

        List<UIUnitList.ListSource> list = new List<UIUnitList.ListSource>();
        // One list per group of tuples, named after the first tuple's subject, so each group needs
        // at least one tuple.
        foreach(List<CCourse.Tuple> tuples in curricula.Values)
        {
            var courseName = tuples[0].course.subject.title;
            UIUnitList.ListSource ls = new UIUnitList.ListSource(tuples);
            ls.SetListName(courseName);
            list.Add(ls);
        }

        listsCoursesManager.SetLists(list);
    }

    private void LoadCustomCourse()
    {
        // Creates or updates "Mi Curso" so the list is not duplicated.
        if (listsCoursesManager.GetListByName("Mi Curso") != null)
        {
            listsCoursesManager.SetUnitsToList(Session.Instance.GetGroupCustomCourse(), "Mi Curso");
        }
        else
        {
            listsCoursesManager.AddList("Mi Curso", Session.Instance.GetGroupCustomCourse());
        }

        listsCoursesManager.SetListAtTop("Mi Curso");

        TextMeshProUGUI emptytext = listsCoursesManager.GetListByName("Mi Curso").EmptyText;
        var user = Session.Instance.GetLoggedUser();
        // Empty-list hint: teachers get instructions for adding units, everyone else a generic
        // message.
        emptytext.text = "Tus cursos aparecerán aquí.";
        if (user != null && user.is_teacher)
        {
            emptytext.text = "Agrega unidades usando (+) y diseña este curso que se compartirá con tu grupo.";
        }
    }

    private IEnumerator LoadCoursesWithLoading()
    {
        UILoader.Start(UILoaderComponents.PanelType.PopUp, UILoaderComponents.ContentType.Wheel);
        UILoader.UpdateText("Cargando cursos y unidades.");

        // The short delays let the popup show around the load, and the one-frame yield lets the
        // lists lay out before the scroll buttons are updated.
        yield return new WaitForSeconds(0.3f);
        LoadCourses();
        yield return null;
        listsCoursesManager.UpdateScrollButtons();

        yield return new WaitForSeconds(0.3f);
        UILoader.End();
    }
}
