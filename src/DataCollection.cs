/*
 * Offers static hooks for recording student and teacher roles, ratings, activity start and
 * completion, boss attempts and victories, and time spent. Every method body is empty, so calls
 * have no effect, and none of the string key constants are read.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DataCollection
{
	private const string STUDENT = "student";

	private const string TEACHER = "teacher";

	private const string STUDENT_RATING = "student_rating";

	private const string TEACHER_EXCITEMENT_RATING = "teacher_excitement_rating";

	private const string TEACHER_TEACHING_RATING = "teacher_teaching_rating";

	private const string STUDENT_SESSION_TIME_SPENT = "student_time_spent";

	private const string ACTIVITY_GAMEID = "activity_gameID ";

	private const string ACTIVITY_UNITID = "activity_unitID ";

	private const string BOSS = "Boss";

	private const string DIFFICULTY = "Grade";

	public static void Initialize()
	{
	}

	public static void SetStudent()
	{
	}

	public static void SetTeacher()
	{
	}

	public static void SetStudentRating(int aRating)
	{
	}

	public static void SetTeacherExcitementRating(int aRating)
	{
	}

	public static void SetTeacherTeachingRating(int aRating)
	{
	}

	public static void ActivityStart(int gameID, int unitID)
	{
	}

	/// <summary>
	/// The argument order differs from ActivityStart: stars sit between the game ID and the unit
	/// ID.
	/// </summary>
	public static void ActivityComplete(int gameID, int stars, int unitID)
	{
	}

	public static void BossAttempt(int bossNumber)
	{
	}

	public static void BossVictory(int bossNumber)
	{
	}

	public static void SetTimeSpent(float timeSpent)
	{
	}
}
