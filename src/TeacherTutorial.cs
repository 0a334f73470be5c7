/*
 * Tutorial panel for teachers in the login menu. It stays open only for a teacher who has not seen it
 * yet; closing it records in the saved data that it was seen.
 */
using UnityEngine;

public class TeacherTutorial : MonoBehaviour
{
    private void Start()
    {
        if (SaveData.Inst.teacherTutorial || !CConnection.UserProfile.is_teacher)
        {
            gameObject.SetActive(false);
        }
    }

    public void Close()
    {
        SaveData.Inst.teacherTutorial = true;
        SaveData.Save();
        gameObject.SetActive(false);
    }
}
