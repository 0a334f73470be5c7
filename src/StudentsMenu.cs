/*
 * Switches between the student list and one student's detail view by hiding one DoozyUI element
 * and showing the other.
 */
using UnityEngine;

public class StudentsMenu : MonoBehaviour
{
	public StudentsList List;
	public StudentMenu Student;

	public void Start()
	{
		// Assigned before Load so that every row it creates receives this menu.
		List.StudentsMenu = this;
		List.Load();
		List.gameObject.SetActive(true);
		List.GetComponent<DoozyUI.UIElement>().Show();
	}

	public void OnNextClick(CConnection.Profile profile)
	{
		List.GetComponent<DoozyUI.UIElement>().Hide();
		Student.gameObject.SetActive(true);
		Student.Load(profile);
		Student.GetComponent<DoozyUI.UIElement>().Show();
	}

	public void OnBackClick()
	{
		Student.GetComponent<DoozyUI.UIElement>().Hide();
		List.GetComponent<DoozyUI.UIElement>().Show();
	}

	public void RefreshList()
	{
		List.Load();
	}

}
