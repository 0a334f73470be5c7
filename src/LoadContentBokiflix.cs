/*
 * Holds the login and course retrieval helpers behind a static instance. The first instance to
 * wake becomes LoadContentBokiflix.instance; later ones only log a warning and stay unregistered.
 * Login wraps the online login and stores the credentials for offline use after success, while
 * GetCourses fetches the assigned courses with the screen kept awake.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadContentBokiflix : MonoBehaviour
{
    int _progressTotal;
    bool _tryingToLogin; //no me dejaba correr mas de un login al tiempo tiraba error el refreshlogin.
    public static LoadContentBokiflix instance;

    void Awake()
    {
        if (LoadContentBokiflix.instance != null)
        {
            Debug.LogWarning("more than one instance being created");
            return;
        }

        LoadContentBokiflix.instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void RefreshLogin(Action aCallback)
    {
        EventSystem.current.SetSelectedGameObject(null);
        CConnection.Inst.Refresh(aCallback, null);
    }

    /// <summary>
    /// Offline mode skips retrieval and calls back at once. Otherwise the sleep timeout and
    /// background setting are restored before aCallback runs.
    /// </summary>
    public void GetCourses(Action aCallback)
    {
        if (CCourseRetriever.Offline)
        {
            aCallback();
            return;
        }

        _tryingToLogin = false;
        int tTimeout = Screen.sleepTimeout;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.runInBackground = true;
        CCourseRetriever.Inst.GetAssignedCourses
        (
            () =>
            {
                Application.runInBackground = false;
                Screen.sleepTimeout = tTimeout;
                aCallback();
            },
            (int aTotal) =>
            {
                _progressTotal = aTotal;
            },
            OnProgress
        );
    }

    void OnProgress()
    {
        Debug.Log("on progress");
    }

    public void Login(string aUsername, string aPassword, Action aCallback, Action<long, string> aErrorCallback = null)
    {
        _tryingToLogin = true;
        // On success the caller's callback runs first, then the flag clears and the credentials
        // are stored for offline login. Failures clear the flag and reach aErrorCallback only when
        // one was given.
        CConnection.Inst.Login(aUsername, aPassword, () =>
        {
            aCallback();
            _tryingToLogin = false;
            OfflineLogin.Instance.UpdateUserCredentials(aUsername, aPassword);
        }, (long errorCode, string errorMessage) =>
        {
            _tryingToLogin = false;
            if (aErrorCallback != null)
            {
                aErrorCallback(errorCode, errorMessage);
            }
        });
    }
}
