/*
 * Builds an index of the group's curricula: courses sorted by grade difficulty, then by subject
 * title, with one grade block per difficulty filled with subject and unit entries. Each time the
 * panel shows, it scrolls to the block matching the selected group's grade.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIIndex : MonoBehaviour
{
    public GameObject GradePrefab;
    public RectTransform GradesContainer;
    public UIPanel controlPanel;
    public ScrollRect Scroller;
    public RectTransform ScrollContent;

    public void Start()
    {
        AddEvents();
        Initialize();
    }

    public void Initialize()
    {
        var sorted_all_courses = Session.Instance.GetGroupCurriculaCourses().OrderBy(c => c.grade.difficulty).ThenBy(c => c.subject.title);
        foreach (var course_group in sorted_all_courses.GroupBy(c => c.grade.difficulty))
        {
            // Instantiated without a parent, then attached with worldPositionStays false so its
            // local layout values are kept.
            UIIndexGrade ui_grade = Instantiate(GradePrefab).GetComponent<UIIndexGrade>();
            ui_grade.Initialize(course_group.ToList());
            ui_grade.transform.SetParent(GradesContainer, false);
            ui_grade.gameObject.SetActive(true);
        }
        // The prefab is a scene template and is hidden after the clones are made.
        GradePrefab.gameObject.SetActive(false);
    }

    private void AddEvents()
    {
        controlPanel.OnShow.AddListener(OnShow);
        controlPanel.OnHide.AddListener(OnHide);
    }

    public void OnHide()
    {

    }

    public void OnShow()
    {
        StartCoroutine(MoveToGrade());
    }

    IEnumerator MoveToGrade()
    {
        // Waits a frame so the layout has placed the grade blocks.
        yield return null;
        UIIndexGrade[] grades = GetComponentsInChildren<UIIndexGrade>();
        foreach (UIIndexGrade grade in grades)
        {
            // Example: a block at local y -400, content height 2000 and viewport rect.y -300 give
            // 400/1400 ≈ 0.29, so the scroll goes to about 0.71.
            float vertical_offset = -grade.transform.localPosition.y / (ScrollContent.sizeDelta.y + Scroller.viewport.GetComponent<RectTransform>().rect.y * 2);
            // Without a selected group, the scroll position is left as it is.
            if (Session.Instance.GetSelectedGroup() != null && grade.Grade.difficulty == Session.Instance.GetSelectedGroup().grade.difficulty)
            {
                Scroller.verticalNormalizedPosition = 1 - vertical_offset;
            }
        }
    }
}
