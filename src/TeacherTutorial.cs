/*
 * The tutorial panel for teachers that the login menu holds.
 */
using UnityEngine;

public class TeacherTutorial : MonoBehaviour
{
}
