/*
 * Fills one grade block. The title and Grade come from the first course; then there is one subject
 * entry per distinct subject id, built from the first course with that subject.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TMPro;

using UnityEngine;


public class UIIndexGrade : MonoBehaviour
{
    public TextMeshProUGUI Name;
    public GameObject SubjectPrefab;
    public RectTransform SubjectContainer;
    /// <summary>
    /// Set at runtime by Initialize and kept out of Unity serialization; UIIndex compares its
    /// difficulty when scrolling.
    /// </summary>
    [NonSerialized]
    public CCourse.Grade Grade;

    public void Initialize(List<CCourse> courses)
    {
        Name.text = courses[0].grade.title;
        Grade = courses[0].grade;
        foreach (var course_group in courses.GroupBy(c => c.subject.id))
        {
            UIIndexSubject ui_subject = Instantiate(SubjectPrefab).GetComponent<UIIndexSubject>();
            ui_subject.Initialize(course_group.ToList()[0]);
            ui_subject.transform.SetParent(SubjectContainer, false);
        }
        SubjectPrefab.gameObject.SetActive(false);
    }

    public Vector3 GetPosition()
    {
        return GetComponent<RectTransform>().position;
    }
}
