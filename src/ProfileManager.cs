/*
 * Keeps, between runs, the school groups and students that the logged-in users reach. After a login
 * it downloads the user's groups, or for a school administrator the school's groups, each with its
 * students; for an administrator it also fetches each student's access token so that the student can
 * later enter from the group screen without a password, and it remembers the administrator until
 * Reset. It records which curricula have been downloaded, posts the units a teacher selects for a
 * group, and posts each login to the server's login statistics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Keeps one SavedData store of groups, student profiles, the administrator and downloaded
/// curricula ids. Awake loads it, and Save rewrites it whole after each change. A login goes
/// through ManageUserGroups or ManageAdministratorGroups, which gather the profile's group ids and
/// start DownloadGroups. That coroutine fetches each group, then its students, then, for an
/// administrator, each student's token, and stores every result by id. Once every request has
/// answered, it saves and calls back with the groups. GetGroups, GetProfiles and the curricula
/// checks answer only from the saved store.
/// </summary>
public class ProfileManager : SingletonMonoBehaviour<ProfileManager>
{
    [Serializable]
    public class Grade
    {
        public int id;
        public int difficulty;
    }

    [Serializable]
    public class School
    {
        public int id;
        public string title;
    }

    [Serializable]
    public class Curricula
    {
        public int id;
        public bool show_one_grade;
        public List<int> courses = new List<int>();
    }

    [Serializable]
    public class Group
    {
        public int id;
        /// <summary>
        /// The JSON key "title" fills this field, despite its capitalised name.
        /// </summary>
        [JsonProperty("title")]
        public string Title;
        public Grade grade;
        public Curricula curricula;
        public List<int> students = new List<int>();
        public List<int> selected_units = new List<int>();
    }

    public class LoginStats
    {
        public void Add(int aProfileId)
        {
            var tForm = new Dictionary<string, string> { { "profile", aProfileId.ToString() } };
            // No callback is given, so the server's answer is never read.
            CConnection.Inst.Post(CConnection.LoginStatsUrl, tForm, null);
        }
    }

    [Serializable]
    private class SavedData
    {
        public List<Group> groups = new List<Group>();
        public List<CConnection.Profile> profiles = new List<CConnection.Profile>();
        public CConnection.Profile administrator;
        public List<int> downloadedCurricula = new List<int>();
    }

    private const string SAVEFILE = "profile_manager";

    /// <summary>
    /// Holds all the persisted state; a change survives a restart only once Save has run after it.
    /// </summary>
    private SavedData _data = new SavedData();

    public LoginStats loginStats = new LoginStats();

    protected override void Awake()
    {
        // The first one stays across scenes; one that a later scene brings along goes.
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }
        base.Awake();
        DontDestroyOnLoad(gameObject);
        // Replaces _data only when the save file exists; on a first run the empty SavedData stays.
        CSaveLoad.Load(ref _data, SAVEFILE);
    }

    public List<Group> GetGroups(int[] aIds)
    {
        if (aIds == null)
        {
            return new List<Group>();
        }
        // Follows the order of aIds and drops ids not stored: with [3, 9] and only group 3 saved,
        // the result is [group 3].
        return aIds.Select(i => _data.groups.Find(g => g.id == i)).Where(g => g != null).ToList();
    }

    public List<CConnection.Profile> GetProfiles(int[] aIds)
    {
        if (aIds == null)
        {
            return new List<CConnection.Profile>();
        }
        return aIds.Select(i => _data.profiles.Find(p => p.id == i)).Where(p => p != null).ToList();
    }

    public CConnection.Profile LoggedInAdministrator()
    {
        return _data.administrator;
    }

    public void ManageUserGroups(CConnection.Profile aProfile, Action<List<Group>> aCallback)
    {
        StartCoroutine(DownloadGroups(GroupIds(aProfile), false, aCallback));
    }

    public void ManageAdministratorGroups(CConnection.Profile aProfile, Action<List<Group>> aCallback)
    {
        // Stored and saved before the download starts, so the administrator is remembered even if
        // the download never finishes.
        _data.administrator = aProfile;
        Save();
        StartCoroutine(DownloadGroups(GroupIds(aProfile), true, aCallback));
    }

    public Curricula GetProfileCurricula(CConnection.Profile aProfile)
    {
        // Takes the first group, in GroupIds order, that has a curricula; null when none has one.
        return GetGroups(GroupIds(aProfile)).Select(g => g.curricula).FirstOrDefault(c => c != null);
    }

    public bool IsCurriculaDownloaded(Curricula aCurricula)
    {
        return _data.downloadedCurricula.Contains(aCurricula.id);
    }

    public void MarkCurriculaAsDownloaded(Curricula aCurricula)
    {
        if (!_data.downloadedCurricula.Contains(aCurricula.id))
        {
            _data.downloadedCurricula.Add(aCurricula.id);
            Save();
        }
    }

    public void SelectUnitsForGroup(int aGroupId, int[] aUnits)
    {
        Group tGroup = GetGroups(new int[] { aGroupId }).FirstOrDefault();
        if (tGroup != null)
        {
            // The local copy changes at once, before the server answers, and only if the group was
            // already saved.
            tGroup.selected_units = new List<int>(aUnits);
            Save();
        }
        // The units go as one comma-separated value, so [4, 7] is sent as "4,7".
        var tForm = new Dictionary<string, string> { { "units", string.Join(",", aUnits) } };
        CConnection.Inst.Post(CConnection.SelectGroupUnitsUrl(aGroupId), tForm, (UnityWebRequest r) =>
        {
            // On success the server's copy of the group replaces the local one; on failure the
            // local selection stays.
            Group tSaved = Read<Group>(r);
            if (tSaved == null)
            {
                Debug.LogWarning("The units of group " + aGroupId + " were not saved on the server: " + r.error);
                return;
            }
            StoreGroup(tSaved);
            Save();
        });
    }

    public void Reset()
    {
        _data = new SavedData();
        // Clears groups, profiles, administrator and downloaded curricula, and writes that empty
        // state over the save file.
        Save();
    }

    private void Save()
    {
        CSaveLoad.Save(_data, SAVEFILE);
    }

    private static int[] GroupIds(CConnection.Profile aProfile)
    {
        IEnumerable<int> tIds = Enumerable.Empty<int>();
        foreach (int[] tList in new int[][] { aProfile.groups_as_teacher, aProfile.groups_as_student, aProfile.groups_as_administrator })
        {
            if (tList != null)
            {
                tIds = tIds.Concat(tList);
            }
        }
        // Null lists are skipped and repeats removed: teacher [1, 2], student null and
        // administrator [2, 5] give [1, 2, 5].
        return tIds.Distinct().ToArray();
    }

    private static T Read<T>(UnityWebRequest aRequest) where T : class
    {
        // A network or HTTP error gives null, which callers take as nothing downloaded.
        if (aRequest.isNetworkError || aRequest.isHttpError)
        {
            return null;
        }
        return JsonConvert.DeserializeObject<T>(aRequest.downloadHandler.text);
    }

    private void StoreGroup(Group aGroup)
    {
        // Replacing by id keeps one entry per group; the new entry goes to the end of the list.
        _data.groups.RemoveAll(g => g.id == aGroup.id);
        _data.groups.Add(aGroup);
    }

    private void StoreProfile(CConnection.Profile aProfile)
    {
        _data.profiles.RemoveAll(p => p.id == aProfile.id);
        _data.profiles.Add(aProfile);
    }

    // Groups that cannot be downloaded (no connection) keep what was saved from an earlier login.
    private IEnumerator DownloadGroups(int[] aIds, bool aWithTokens, Action<List<Group>> aCallback)
    {
        // Counts requests not yet answered. Each nested request raises it before the callback that
        // issued it lowers it, so it reaches zero only once the whole tree has answered. With no
        // ids it starts at zero and no request is made.
        int tPending = aIds.Length;
        foreach (int tId in aIds)
        {
            CConnection.Inst.Get(CConnection.GroupUrl(tId), (UnityWebRequest r) =>
            {
                Group tGroup = Read<Group>(r);
                if (tGroup != null)
                {
                    StoreGroup(tGroup);
                    // Raised before this callback's own decrement below, so the count cannot hit
                    // zero while the students request is out.
                    tPending++;
                    CConnection.Inst.Get(CConnection.GroupStudentsUrl(tGroup.id), (UnityWebRequest r2) =>
                    {
                        // A failed students request counts as a group with no students.
                        foreach (CConnection.Profile tStudent in Read<List<CConnection.Profile>>(r2) ?? new List<CConnection.Profile>())
                        {
                            StoreProfile(tStudent);
                            if (aWithTokens)
                            {
                                tPending++;
                                CConnection.Inst.Get(CConnection.ProfileOauthTokenUrl(tStudent.id), (UnityWebRequest r3) =>
                                {
                                    CConnection.TokenData tToken = Read<CConnection.TokenData>(r3);
                                    if (tToken != null && !string.IsNullOrEmpty(tToken.access_token))
                                    {
                                        // Stamped with the local time of the download.
                                        tToken.date = DateTime.Now;
                                        OfflineLogin.Instance.UpdateUserCredentials(tToken, tStudent);
                                    }
                                    tPending--;
                                });
                            }
                        }
                        tPending--;
                    });
                }
                tPending--;
            });
        }
        yield return new WaitUntil(() => tPending == 0);
        Save();
        if (aCallback != null)
        {
            // Answers from the saved store, so groups that failed keep their earlier copy and
            // groups never saved are left out.
            aCallback(GetGroups(aIds));
        }
    }
}
