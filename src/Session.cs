/*
 * Keeps a persistent record of the logged-in user's selected group and answers questions about
 * that user, their groups and the group's curriculum. The group id is read through CSaveLoad when
 * the instance is created and saved whenever a valid group is selected. Most queries first resolve
 * the group with GetSelectedGroup, which falls back to the user's first group when the stored id
 * matches none of theirs. They then combine that group with local course data or with the group's
 * users fetched over HTTP.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using System.Linq;

public class Session : MonoBehaviour 
{
    public enum SessionType
    {
        Null, Student, Teacher, Admin
    }

    public const string SelectedGroupFile = "sessionSelectedGroup";
    /// <summary>
    /// Persisted under SelectedGroupFile.
    /// </summary>
    [SerializeField] private int selectedGroupID;

    private static Session instance;
    public static Session Instance
  	{
	  	get 
	  	{
            if (instance == null)
            {
                // Awake only removes duplicates; instance is assigned only here, and the saved id
                // is restored right after.
                CreateInstance();
            }
			return instance;
	  	}
  	}
    private static void CreateInstance()
    {
      	if (instance != null)
      	{
        	return;
      	}
      
		var sessionObject = new GameObject("Session", typeof(Session));
		DontDestroyOnLoad(sessionObject);
		
	    instance = sessionObject.GetComponent<Session>();
        instance.Load();
    }

    void Awake()
    {
		if (instance != null)
		{
			// Any Session created while one already exists removes its own GameObject.
			Destroy(gameObject);
			return;
		}
    }

    private void Load()
    {
        CSaveLoad.Load(ref selectedGroupID, SelectedGroupFile);
    }

    private void Save()
    {
        CSaveLoad.Save(selectedGroupID, SelectedGroupFile);
    }

    #region Connection

    public ProfileManager.School GetSchool()
    {
        CConnection.Profile me = ProfileManager.Instance.LoggedInAdministrator();
        // Null unless an administrator is logged in.
        if (me is null) return null;

        return me.administrator_of;
    }

    public bool IsSchoolLoggedIn()
    {
        return ProfileManager.Instance.LoggedInAdministrator() != null;
    }

    public bool IsLoggedIn()
    {
        // Reports CConnection.SometimeLoggedIn as it stands, without checking for a current
        // profile.
        return CConnection.SometimeLoggedIn;
    }

    public CConnection.Profile GetLoggedUser()
    {
        return CConnection.UserProfile;
    }

    public SessionType GetSessionType()
    {
        CConnection.Profile profile = GetLoggedUser();
        if (profile != null)
        {
            // A profile with administrator_of set counts as Admin even if is_teacher is true.
            if (profile.administrator_of is null)
            {
                if (profile.is_teacher)
                {
                    return SessionType.Teacher;
                }
                else
                {
                    return SessionType.Student;
                }
            }
            else
            {
                return SessionType.Admin;
            }
        }
        return SessionType.Null;
    }

    public ProfileManager.Group GetSelectedGroup()
    {
        // A stored id that isn't among the user's groups is replaced by the first group and saved;
        // a user with no groups gets null.
        if (GetUserGroupByID(selectedGroupID) == null)
        {
            List<ProfileManager.Group> allGroups = GetAllUserGroups();
            if (allGroups.Count > 0) SetSelectedGroup(allGroups.First().id);
        }
        
        return GetUserGroupByID(selectedGroupID);
    }

    public void SetDefaultSelectedGroup()
    {
        // The saved id is looked up among all groups ProfileManager returns, but SetSelectedGroup
        // still ignores it unless the user belongs to that group.
        ProfileManager.Group savedGroup = GetSavedSelectedGroup();
        if (savedGroup is null)
        {
            List<ProfileManager.Group> groups = GetAllUserGroups();
            if (groups is null || groups.Count == 0)
            {
                return;
            }
            else
            {
                SetSelectedGroup(groups[0].id);
            }
        }
        else
        {
            SetSelectedGroup(savedGroup.id);
        }
    }

    public void SetSelectedGroup(int newGroupID)
    {
        // The id changes, and is saved, only for a group the user belongs to.
        if (GetUserGroupByID(newGroupID) == null) return;

        selectedGroupID = newGroupID;
        
        Save();
    }

    public ProfileManager.Group GetUserGroupByID(int id)
    {
        List<ProfileManager.Group> groups = GetAllUserGroups();
        for (int i = 0; i < groups.Count; i++)
        {
            if (groups[i].id == id)
            {
                return groups[i];
            }
        }
        return null;
    }

    public List<ProfileManager.Group> GetAllUserGroups()
    {
        var user = GetLoggedUser();
        // Union drops duplicates, so a group where the user is both teacher and student appears
        // once.
        int[] groupIDs = user.groups_as_teacher.Union(user.groups_as_student).ToArray();
        return ProfileManager.Instance.GetGroups(groupIDs);
    }

    public ProfileManager.Group GetSavedSelectedGroup()
    {
        return ProfileManager.Instance.GetGroups(new int[] { selectedGroupID }).FirstOrDefault();
    }

    public void GetUsersOnSelectedGroup(Action<List<CConnection.Profile>> downloadedCallback, Action onErrorDownload)
    {
        if (GetSelectedGroup() is null)
        {
            onErrorDownload();
            return;
        }
        CConnection.Inst.Get
        (
            CConnection.GroupStudentsUrl(GetSelectedGroup().id), 
            delegate (UnityWebRequest r)
            {
                // HTTP and network errors both go to onErrorDownload; otherwise the body is read
                // as a JSON list of profiles.
                if (r.isHttpError || r.isNetworkError)
                {
                    onErrorDownload();
                    return;
                }

                var users = JsonConvert.DeserializeObject<List<CConnection.Profile>>(r.downloadHandler.text);
                var filtered = GetStudentsFromSelectedGroup(users);
                downloadedCallback(filtered);
            }
        );
    }
    
    private List<CConnection.Profile> GetStudentsFromSelectedGroup(List<CConnection.Profile> users)
    {
        var selectedGroup = GetSelectedGroup();
        // Keeps only users listed in the group's students; the group is resolved when the response
        // arrives, so a selection change made during the request applies.
        return users.Where(u => selectedGroup.students.Contains(u.id)).ToList();
    }

    #endregion

    #region Custom Curricula

    public List<CCourse.Tuple> GetGroupCustomCourse()
    {
        var group = GetSelectedGroup();
        if (group is null)
            return null;

        var result = new List<CCourse.Tuple>();
        var courses = GetAllCourses();

        // Output follows selected_units order; each id takes its first match across all courses,
        // paired with that course, and ids with no match are skipped.
        foreach (var unitId in group.selected_units)
        {
            bool found = false;
            for (int i = 0; i < courses.Length; i++)
            {
                for (int j = 0; j < courses[i].units.Length; j++)
                {
                    if (courses[i].units[j].id == unitId)
                    {
                        result.Add(new CCourse.Tuple(courses[i].units[j], courses[i]));
                        found = true;
                        break;
                    }
                }
                if (found)
                    break;
            }
        }

        return result;
    }

    public void SetGroupCustomCourse(List<CCourse.Tuple> newCustomCourse)
    {
        // Unit ids are sent in list order for the stored selectedGroupID as it stands, not one
        // resolved through GetSelectedGroup.
        int[] ids = new int[newCustomCourse.Count];
        int i = 0;
        foreach (var item in newCustomCourse)
        {
            ids[i] = item.unit.id;
            i++;
        }

        ProfileManager.Instance.SelectUnitsForGroup(selectedGroupID, ids);
    }

    #endregion

    #region Curricula

    public CCourse[] GetAllCourses()
    {
        return CCourseRetriever.GetLocalCourses();
    }

    #endregion

    #region Dirty Filters

    public Dictionary<int, List<CCourse.Tuple>> GetGroupFilteredCourses()
    {
        List<CCourse> courses = GetGroupCurriculaCourses();
        if (courses is null) return null;

        Dictionary<int, List<CCourse.Tuple>> dict = GetGroupGradeFilteredCourses(courses, GetSelectedGroup().curricula.show_one_grade);
        // An empty result becomes null, so callers get null both when there is no curricula and
        // when no course matches the grade.
        if (dict is null || dict.Count == 0)
        {
            return null;
        }
        return dict;
    }

    public List<CCourse> GetGroupCurriculaCourses()
    {
        var group = GetSelectedGroup();
        if (group is null)
            return null;

        var curricula = group.curricula;
        if (curricula is null || curricula.courses is null || curricula.courses.Count == 0)
            return null;

        List<CCourse> filteredCourses = new List<CCourse>();
        var courses = GetAllCourses();
        // Result follows curricula.courses order; each id takes its first local match, and ids
        // with no local course are dropped.
        for (int i = 0; i < curricula.courses.Count; i++)
        {
            for (int j = 0; j < courses.Length; j++)
            {
                if (courses[j].id == curricula.courses[i])
                {
                    filteredCourses.Add(courses[j]);
                    break;
                }
            }
        }

        return filteredCourses;
    }

    public Dictionary<int, List<CCourse.Tuple>> GetGroupGradeFilteredCourses(List<CCourse> courses, bool show_one_grade)
    {
        var group = GetSelectedGroup();
        if (group is null)
            return null;

        var grade = group.grade;

        Dictionary<int, List<CCourse.Tuple>> subjectDictionary = new Dictionary<int, List<CCourse.Tuple>>();
        Dictionary<int, string> subjectsTitleDict = new Dictionary<int, string>();

        for (int i = 0; i < courses.Count; i++)
        {
            // First pass: courses of exactly the group's grade, bucketed by subject id, with one
            // tuple per unit.
            if (courses[i].grade.id == grade.id)
            {
                if (!subjectDictionary.ContainsKey(courses[i].subject.id))
                {
                    subjectDictionary.Add(courses[i].subject.id, new List<CCourse.Tuple>());
                    subjectsTitleDict.Add(courses[i].subject.id, courses[i].subject.title);
                }

                for (int j = 0; j < courses[i].units.Length; j++)
                {
                    CCourse.Tuple tup = new CCourse.Tuple(courses[i].units[j], courses[i]);
                    subjectDictionary[courses[i].subject.id].Add(tup);
                }
            }
        }

        if (show_one_grade)
        {
            // With show_one_grade only the exact grade is returned.
            return subjectDictionary;
        }

        for (int i = 0; i < courses.Count; i++)
        {
            int difficulty = courses[i].units[0].difficulty;
            // Second pass adds courses whose first unit is one difficulty above or below the
            // grade, for example 2 or 4 for grade difficulty 3, and only into subjects the first
            // pass already created.
            if (difficulty+1 == grade.difficulty || difficulty-1 == grade.difficulty)
            {
                if (subjectDictionary.ContainsKey(courses[i].subject.id))
                {
                    for (int j = 0; j < courses[i].units.Length; j++)
                    {
                        CCourse.Tuple tup = new CCourse.Tuple(courses[i].units[j], courses[i]);
                        subjectDictionary[courses[i].subject.id].Add(tup);
                    }
                }
            }
        }
        return subjectDictionary;
    }

    /// If true a group has its own curricula
    public bool ExistsGroupCurricula()
    {
        // True in exactly the cases where GetGroupCurriculaCourses doesn't return null on a
        // missing group or curricula.
        var group = GetSelectedGroup();
        if (group is null) return false;

        var curricula = group.curricula;
        if (curricula is null || curricula.courses is null || curricula.courses.Count == 0) 
            return false;

        return true;
    }

    #endregion
}
