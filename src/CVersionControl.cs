/*
 * Requests the client configuration from the server and parses the latest build numbers and
 * versions for each platform. On an HTTP or network error it returns without doing anything.
 * Otherwise it reads the latest Windows build and this project's stored Windows build number.
 */
using UnityEngine;
using UnityEngine.Networking;

public class CVersionControl : MonoBehaviour {

    /// <summary>
    /// The field names must match the JSON keys, because JsonUtility maps by name. The version
    /// strings stay "0" when a key is absent.
    /// </summary>
    [System.Serializable]
    class VersionData {
        public int latest_build_win;
        public int latest_build_unix;
        public int latest_build_osx;
        public string latest_version_win = "0";
        public string latest_version_unix = "0";
        public string latest_version_osx = "0";
    }
    /// <summary>
    /// These are keys into RhoTools.ProjectPrefs for the stored build number of each platform.
    /// </summary>
    const string BUILD_WINDOWS = "CBuilderWindowsBuildNumber";
    const string BUILD_LINUX = "CBuilderLinuxBuildNumber";
    const string BUILD_OSX = "CBuilderOSXBuildNumber";
    public void CheckVersion() {

        CConnection.Inst.Get(CConnection.ClientConfiguration.ToString(), OnGetVersion);
    }

    private void OnGetVersion(UnityWebRequest aRequest) {
        if ( aRequest.isHttpError == true || aRequest.isNetworkError == true) {
            return;
        }
        VersionData tData = JsonUtility.FromJson<VersionData>(aRequest.downloadHandler.text);
        int tWinBuild = tData.latest_build_win;
        int tMyBuild = RhoTools.ProjectPrefs.GetInt (BUILD_WINDOWS);
    }
}
