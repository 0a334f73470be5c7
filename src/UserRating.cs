/*
 * Collects a rating from either a teacher or a student, chosen by GlobalValues.TeacherMode.
 * ApiStart shows the matching menu. Submit sends that menu's slider values to DataCollection,
 * marks the role as rated in SaveData, saves, and returns to the previous menu.
 */
using UnityEngine;
using DoozyUI;

public class UserRating : MonoBehaviour
{
    [SerializeField]
    private UIElement _previousMenu;

    [SerializeField]
    private GameObject _teacherMenu;

    [SerializeField]
    private GameObject _studentMenu;

    [SerializeField]
    private FillSlider _studentRating;

    [SerializeField]
    private FillSlider _teacherExcitementRating;

    [SerializeField]
    private FillSlider _teacherTeachingRating;


    public void ApiStart()
    {
        _teacherMenu.SetActive(GlobalValues.TeacherMode);
        _studentMenu.SetActive(!GlobalValues.TeacherMode);
    }

    public void Submit()
    {
        // Submit reads TeacherMode again instead of checking which menu is visible, so the mode
        // must not change between ApiStart and Submit.
        if (GlobalValues.TeacherMode)
        {
            DataCollection.SetTeacherExcitementRating((int)_teacherExcitementRating.value);
            DataCollection.SetTeacherTeachingRating((int)_teacherTeachingRating.value);

            // Only the flag for the current role is set; the other role's flag keeps its saved
            // value.
            SaveData.Inst.ratedTeacher = true;
            SaveData.Save();
        }
        else
        {
            DataCollection.SetStudentRating((int)_studentRating.value);

            SaveData.Inst.ratedStudent = true;
            SaveData.Save();
        }

        MainMenu.Inst.ShowMenu(_previousMenu);
    }
}
