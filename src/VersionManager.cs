/*
 * Run by the login screen on start. When the data on disk was saved by a version too old for this
 * one, it removes the downloaded courses and their assets, closes the session and forgets the saved
 * groups; then it records the running version as the version of the data.
 */
using UnityEngine;

public class VersionManager : SingletonMonoBehaviour<VersionManager>
{
    public void ManageVersion()
    {
        if (COptions.Inst.IsSavedDataVersionTooOld())
        {
            Debug.Log("Saved data is too old, removing it.");
            CCourseRetriever.RemoveAllLocalCourses();
            CIO.RemoveDirectoryAndAllItsContent(COptions.Inst.dataPath + "/assets/");
            CConnection.Inst.Logout();
            ProfileManager.Instance.Reset();
        }
        COptions.Inst.SetAppVersion();
    }
}
