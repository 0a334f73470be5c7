/*
 * Shows a shared loading overlay and runs the app's long network steps behind it: login, session
 * refresh, fetching assigned courses and downloading course or unit images. Each download entry
 * point keeps the screen awake and the app running in the background, and it resets the fill bar.
 * It hands OnProgress to the retriever or GlobalValues, so each reported step moves _state toward
 * _progressTotal. The saved sleep timeout and the background flag are restored in the completion
 * callback. Login sets _tryingToLogin, and Update uses it to time the attempt: after
 * _showStopButtonTime a stop button appears, and after _stopLoggingInTime StopLoggingIn logs out
 * and shows a try-again message.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;
using TMPro;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Networking;
public class CLoadContent : MonoBehaviour
{
    /// <summary>
    /// Seconds of login wait before the stop button appears. If it is not below _stopLoggingInTime,
    /// StopLoggingIn resets the attempt first and the button never shows.
    /// </summary>
    [SerializeField] private float _showStopButtonTime = 10f;
    [SerializeField] private float _stopLoggingInTime = 15f;
    [SerializeField] private UIElement _loadingElement;
    [SerializeField] private Animator _loadingAnimator;
    [SerializeField] private TextMeshProUGUI _loadingMsg;
    [SerializeField] private TextMeshProUGUI _loadingMsg2;
    [SerializeField, TextArea] private string _loggingMessage = "Iniciando sesión";
    [SerializeField, TextArea] private string _downloadingCoursesMsg = "Descargando cursos";
    [SerializeField, TextArea] private string _downloadingSingleCourseMsg = "Descargando curso";
    [SerializeField, TextArea] private string _downloadingImgMsg = "Descargando contenidos";
    [SerializeField, TextArea] private string _wrongCredentialsMsg = "La combinación usuario/contraseña no es correcta";
    [SerializeField, TextArea] private string _invalidRequestMsg = "Debe ingresar usuario y contraseña";
    [SerializeField, TextArea] private string _unknownError = "Error desconocido";
    [SerializeField] private GameObject _loadingBarObj;
    [SerializeField] private Image _loadingBarFill;
    [SerializeField] private ConfirmMenu _confirmMenu;
    [SerializeField] private GameObject _stopLoadingButton;
    [SerializeField] private GameObject _connectionMsg;
    [SerializeField] private UIElement _tryAgainMsg;


    /// <summary>
    /// Seconds since the last ShowLoading; Update advances it only while _tryingToLogin is true.
    /// </summary>
    private float _loginTimer;

    private bool _shownButton;

    /// <summary>
    /// Number of steps OnProgress expects, set either by a total callback or from the size of an
    /// image list.
    /// </summary>
    private int _progressTotal;
    /// <summary>
    /// Steps reported so far; UseFillBar resets it to 0.
    /// </summary>
    private int _state;

    /// <summary>
    /// Total images times MAX_DOWNLOAD_TIME, so 12 images give 60 seconds; it is logged when the
    /// total arrives.
    /// </summary>
    private float _waitTime;

    private const float MAX_DOWNLOAD_TIME = 5f;
    private const float MAX_RAW_TIME = 5f;


    private bool _tryingToLogin;
    private Canvas _tryAgainMsgCanvas;
    public static CLoadContent Inst
    {
        get;
        private set;
    }

    void Awake()
    {
        Inst = this;
        _stopLoadingButton.SetActive(false);
        // The try-again Canvas starts disabled and is enabled only in StopLoggingIn, so the
        // message stays invisible until a login attempt times out.
        _tryAgainMsgCanvas = _tryAgainMsg.GetComponent<Canvas>();
        _tryAgainMsgCanvas.enabled = false;
    }

    /// <summary>
    /// Starts a new download with an empty bar. ShowLoading hides the bar, so callers call this
    /// after ShowLoading.
    /// </summary>
    private void UseFillBar()
    {
        _state = 0;
        _loadingBarFill.fillAmount = 0f;
        _loadingBarObj.SetActive(true);
    }

    private void DontUseFillBar()
    {
        _loadingBarObj.SetActive(false);
    }

    public void GetCourses(Action aCallback)
    {
        // Offline, nothing is fetched and the callback runs at once, without the overlay being
        // shown.
        if(CCourseRetriever.Offline)
        {
            aCallback.Invoke();
            return;
        }

        // Clearing the flag stops Update's login timeout from cancelling the course download that
        // follows a login.
        _tryingToLogin = false;
        // The current sleep timeout is kept so the completion callback can restore it.
        int tTimeout = Screen.sleepTimeout;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        ShowLoading(_downloadingCoursesMsg, 1);
        UseFillBar();
        Application.runInBackground = true;
        // The first callback restores the screen and background settings and hides the overlay,
        // the second sets the bar's total, and OnProgress advances the bar.
        CCourseRetriever.Inst.GetAssignedCourses(() =>
        {
            Application.runInBackground = false;
            Screen.sleepTimeout = tTimeout;
            HideLoading();
            aCallback.Invoke();
        }, (int aTotal) =>
        {
            _progressTotal = aTotal;
        }, OnProgress);
    }



    private void OnProgress()
    {
        // Clamped so extra reports cannot push the bar past full; with a total of 4, a fifth
        // report keeps _state at 4 and the fill at 1.
        _state++;
        if(_state > _progressTotal)
        {
            _state = _progressTotal;
        }
        _loadingBarFill.fillAmount = (float)_state / _progressTotal;
    }

    public void ShowLoading(string aMsg, int animation)
    {
        _tryAgainMsg.Hide(true);
        _loadingElement.gameObject.SetActive(true);
        _loadingElement.Show(false);
        _loginTimer = 0;
        _stopLoadingButton.SetActive(false);
        _shownButton = false;
        // Only the first line of aMsg goes to _loadingMsg, and each later line is appended to
        // _loadingMsg2 after a newline, so "A\nB\nC" gives "A" and "\nB\nC".
        string[] tTexts = aMsg.Split('\n');
        _loadingMsg.text = tTexts[0];
        _loadingMsg2.text = "";
        if(tTexts.Length > 1)
        {
            for(int i = 1; i < tTexts.Length; i++)
            {
                _loadingMsg2.text += '\n' + tTexts[i];
            }
        }
        // animation 0 fires the read trigger and 1 fires think; any other value leaves the
        // animator unchanged.
        if(animation == 0)
        {
            _loadingAnimator.SetTrigger("read");
        }
        else if(animation == 1)
        {
            _loadingAnimator.SetTrigger("think");
        }
        // The connection message shows only when aMsg equals the login message, compared by string
        // value.
        if(aMsg == _loggingMessage)
        {
            _connectionMsg.SetActive(true);
        }
        else
        {
            _connectionMsg.SetActive(false);
        }
        DontUseFillBar();
    }

    public void HideLoading()
    {
        // Hide is skipped when the overlay object is inactive, for example if ShowLoading has not
        // run yet.
        if(_loadingElement.gameObject.activeSelf)
        {
            _loadingElement.Hide(false);
        }
    }
    public void RefreshLogin(Action aCallback)
    {
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        CConnection.Inst.Refresh(aCallback);
    }

    public void Login(string aUsername, string aPassword, Action aCallback, Action<long, string> aErrorCallback = null)
    {
        // Set before the request so Update starts timing. ShowLoading, called after the request is
        // issued, then resets _loginTimer and _shownButton for this attempt.
        _tryingToLogin = true;
        CConnection.Inst.Login(aUsername, aPassword, () =>
        {
            HideLoading();
            aCallback.Invoke();
            _tryingToLogin = false;
            // The stored offline-login credentials change only after a successful online login.
            OfflineLogin.Instance.UpdateUserCredentials(aUsername,aPassword);
        }, (long errorCode, string errorMessage) =>
        {
            // The error callback is optional, but the flag is cleared in either case so the
            // timeout stops.
            _tryingToLogin = false;
            if(aErrorCallback != null)
            {
                aErrorCallback.Invoke(errorCode, errorMessage);
            }
        });
        ShowLoading(_loggingMessage, 1);        
    }

    public void ShowError()
    {
        _tryingToLogin = false;

        // The dialog text depends on the error string CConnection reports; any unmatched value is
        // logged and shown as an unknown error.
        if(CConnection.Error == "invalid_grant")
        {
            _confirmMenu.Show(_wrongCredentialsMsg, null, "OK", "No");
        }
        else if(CConnection.Error == "invalid_request")
        {
            _confirmMenu.Show(_invalidRequestMsg, null, "OK", "No");
        }
        else
        {
            Debug.Log(CConnection.Error);
            _confirmMenu.Show(_unknownError, null, "OK", "No");
        }
    }

    public void DownloadAllImages(CCourse[] tCourses, Action aCallback)
    {
        if(CCourseRetriever.Offline)
        {
            aCallback.Invoke();
            return;
        }

        int tTimeout = Screen.sleepTimeout;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Application.runInBackground = true;

        ShowLoading(_downloadingImgMsg, 0);
        UseFillBar();

        // This guard lets the download pass run at most once, even if tCallback is invoked again.
        bool tCallbackCalled = false;
        Action tCallback = () =>
        {
            if(tCallbackCalled)
                {
                return;
            }

            tCallbackCalled = true;

            UseFillBar();

            // OnProgress advances the bar once per image, and the last callback restores the
            // settings, runs aCallback and then sets contentDownloaded. The overlay is not hidden
            // here; Index.CheckIfDoneLoading hides it once its buttons finish loading.
            GlobalValues.DownloadCoursesImages(tCourses, (int aTotal) =>
            {
                _progressTotal = aTotal;
                _waitTime = _progressTotal * MAX_DOWNLOAD_TIME;
                print("Wait for " + _waitTime + " seconds");
            }, OnProgress, () => 
            {
                Screen.sleepTimeout = tTimeout;
                Application.runInBackground = false;
                aCallback.Invoke();
                GlobalValues.contentDownloaded = true;
            });
        };

        tCallback.Invoke();
    }

    public void DownloadUnitImages(CCourse.Unit aUnit, Action aCallback)
    {
        int tTimeout = Screen.sleepTimeout;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Application.runInBackground = true;
        ShowLoading(_downloadingImgMsg, 0);
        UseFillBar();

        // Here the total is known in advance from the unit's image list, so it is assigned
        // directly before the download starts.
        List<string> tImages = CCourseRetriever.GetAllUnitImages(aUnit);
        _progressTotal = tImages.Count;
        GlobalValues.DownloadImageList(tImages, OnProgress, () =>
        {
            Screen.sleepTimeout = tTimeout;
            Application.runInBackground = false;
            HideLoading();
            aCallback.Invoke();
        });
    }

    void Update()
    {
        if(_tryingToLogin)
        {
            // _shownButton makes the stop button activate only once per attempt instead of every
            // frame.
            if(_loginTimer >= _showStopButtonTime && !_shownButton)
            {
                _stopLoadingButton.SetActive(true);
                _shownButton = true;
            }
            if(_loginTimer >= _stopLoggingInTime)
            {
                // StopLoggingIn clears _tryingToLogin, so this branch fires once per attempt.
                StopLoggingIn();
            }
            _loginTimer += Time.deltaTime;
        }
    }

    public void StopLoggingIn()
    {
        GlobalValues.Logout();
        _tryAgainMsgCanvas.enabled = true;
        _tryAgainMsg.Show(false);
        _loginTimer = 0;
        _tryingToLogin = false;
        _shownButton = false;
        _loadingElement.Hide(false);
        // Stops only the coroutines started on this component.
        StopAllCoroutines();
    }
}
