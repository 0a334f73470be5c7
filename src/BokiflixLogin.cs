/*
 * Drives the login screen. On startup it waits for global initialization and tries to resume an
 * earlier online session through a token refresh; otherwise it opens school student mode or the
 * login form. A manual login goes online first and falls back to the offline credentials when the
 * error code is 1. Every successful path meets in DoWhenLogged, which downloads the profile's
 * curricula courses and then their images, before afterDownloadingStuff chooses between the main
 * menu and the login flow. Group and student picks arrive as GroupLogin events, and the picked
 * group is kept in selectedGroup so the later student pick can record it in the session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BokiflixLogin : MonoBehaviour
{
    public GameObject userNameField;
    public GameObject passwordField;

    public GameObject welcomeCanvas;

    public GameObject buttonStudentMode;

    /// <summary>
    /// Receives the highest leading grade digit found among the local course grade titles, as
    /// computed in FillCourses.
    /// </summary>
    public IntVariable gradeDifficulty;
    public GroupLogin GroupLogin;

    private UnityEngine.UI.InputField username;
    private UnityEngine.UI.InputField password;
    private TokenVariable userToken;

    [SerializeField] private CConnectionData _connectionData;

    private int TIMEOUT;

    private LoginFlow loginFlow;

    /// <summary>
    /// Set by onGroupSelected and read by onStudentSelected when it records the session's group, so
    /// a group has to be picked before a student; it stays null until then.
    /// </summary>
    private ProfileManager.Group selectedGroup;

    IEnumerator Start()
    {
        SingletonMonoBehaviour<VersionManager>.Instance.ManageVersion();

        loginFlow = GetComponent<LoginFlow>();
        username = userNameField.GetComponent<UnityEngine.UI.InputField>();
        password = passwordField.GetComponent<UnityEngine.UI.InputField>();

        // These handlers are attached before the yield below, so they are live while the routine
        // is still waiting for initialization.
        GroupLogin.OnGroupSelected += onGroupSelected;
        GroupLogin.OnStudentSelected += onStudentSelected;
        loginFlow.OnReturnToMainLogin += CheckIfSchoolIsLogged;

        // Yields one frame at a time until GlobalValues reports initialization; nothing below runs
        // until then.
        while (!GlobalValues.Initialized)
        { 
            yield return null;
        }

        // Tries to resume a session first, then CheckIfLogged routes to the course download,
        // student mode or the login form.
        CheckIfRefresh(CheckIfLogged);
        
        // Shows the student mode button only when a school session exists.
        CheckIfSchoolIsLogged(); 
    }

    /// <summary>
    /// Online login with the form values. On success, administrators of a school (administrator_of
    /// set with a nonzero id) load the administrator's groups, and other users load their own
    /// groups; both then continue to DoWhenLogged. A success callback with LoggedIn still false
    /// shows a generic error.
    /// </summary>
    public void Login()
    {
        UILoader.Start(UILoaderComponents.PanelType.PopUp, UILoaderComponents.ContentType.Wheel);
        UILoader.UpdateText("Iniciando sesión.");
            CConnection.Inst.Login(username.text, password.text, () =>
            {
                if (CConnection.LoggedIn)
                {
                    if (CConnection.UserProfile.administrator_of != null && CConnection.UserProfile.administrator_of.id != 0)
                    {
                        DownloadGroups();
                    }
                    else
                    {
                        Debug.Log("going to download gorups");
                        DownloadUserGroups();
                    }
                }
                else
                {
                    UILoader.End();
                    InfoPopUp infoPopUp = new InfoPopUp("Error iniciando sesión", "No se pudo entrar en este momento");
                    infoPopUp.Open();
                }
            }, (long errorCode, string errorMessage) =>
            {
                Debug.Log("try offline login");
                // Error code 1 retries the same credentials offline; if that also fails, the
                // pop-up shows the online error message, not the offline one.
                if (errorCode == 1)
                {
                    OfflineLogin.Instance.Login(username.text, password.text, DoWhenLogged, (long _, string message) =>
                    {
                        UILoader.End();
                        InfoPopUp infoPopUp = new InfoPopUp("Error iniciando sesión", errorMessage);
                        infoPopUp.Open();
                    });
                }
                else
                {
                    UILoader.End();
                    InfoPopUp infoPopUp = new InfoPopUp("Error iniciando sesión", errorMessage);
                    infoPopUp.Open();
                }
            });
    }

    /// <summary>
    /// Switches to the student panel and fills it with the picked group's students; First throws if
    /// the profile manager returns no group for the id.
    /// </summary>
    private void onGroupSelected(int groupId)
    {
        loginFlow.StudentLogin();
        selectedGroup = SingletonMonoBehaviour<ProfileManager>.Instance.GetGroups(new int[] { groupId }).First();
        GroupLogin.FillStudents(selectedGroup);
    }

    private void onStudentSelected(int studentId)
    {
        var student = SingletonMonoBehaviour<ProfileManager>.Instance.GetProfiles(new int[] { studentId }).First();

        // Logs the student in offline by username alone, then runs the normal post-login path and
        // stores the group remembered by onGroupSelected.
        OfflineLogin.Instance.ForceLogin(student.username, () =>
            {
                DoWhenLogged();
                Session.Instance.SetSelectedGroup(selectedGroup.id);
            },
            (long code, string message) =>
            {
                new InfoPopUp("Error iniciando sesión", message).Open();
            }
        );
    }

    /// <summary>
    /// Refreshes only a session that was open before but is not logged in now. A refresh failure
    /// falls back to CheckIfLogged, while a successful refresh and the no-refresh case run
    /// onRefresh.
    /// </summary>
    private void CheckIfRefresh(Action onRefresh)
    {
        if (CConnection.SometimeLoggedIn && !CConnection.LoggedIn)
        {
            CConnection.Inst.Refresh(onRefresh, (long _, string _2) => { CheckIfLogged(); });
        }
        else
        {
            onRefresh.Invoke();
        }
    }

    /// <summary>
    /// Routing order: an earlier online session wins over a logged-in school, which wins over
    /// showing the login form.
    /// </summary>
    void CheckIfLogged()
    {
        if (CConnection.SometimeLoggedIn)
        {
            DoWhenLogged();
        }
        else if (Session.Instance.IsSchoolLoggedIn())
        {
            StartStudentMode();
        }
        else
        {
            loginFlow.IsNotLogged();
        }
    }

    public void CheckIfSchoolIsLogged()
    {
        if (Session.Instance.IsSchoolLoggedIn())
        {
            buttonStudentMode.SetActive(true);
        }
        else
        {
            buttonStudentMode.SetActive(false);
        }
    }

    /// <summary>
    /// Guard for a press without a school session; CheckIfSchoolIsLogged hides the button in that
    /// case.
    /// </summary>
    public void ButtonEnterStudentMode()
    {
        if (!Session.Instance.IsSchoolLoggedIn())
            return;

        StartCoroutine(LoadStudentModeFromButton());
    }

    IEnumerator LoadStudentModeFromButton()
    {
        UILoader.Start(UILoaderComponents.PanelType.PopUp, UILoaderComponents.ContentType.Wheel);
        UILoader.UpdateText("Ingresando en modo alumno.");

        // Keeps the loader visible for a random 1 to 2 seconds before switching to student mode.
        float wait = UnityEngine.Random.Range(1f, 2f);
        yield return new WaitForSeconds(wait);

        StartStudentMode();

        UILoader.End();
    }

    /// <summary>
    /// Fills the group picker from the logged-in administrator's school title and its administrator
    /// group ids.
    /// </summary>
    private void StartStudentMode()
    {
        var administrator = SingletonMonoBehaviour<ProfileManager>.Instance.LoggedInAdministrator();

        loginFlow.GroupLogin();
        GroupLogin.SetSchoolName(administrator.administrator_of.title);
        GroupLogin.FillGroups(SingletonMonoBehaviour<ProfileManager>.Instance.GetGroups(administrator.groups_as_administrator));
    }

    void clearFields()
    {
        password.text = "";
        username.text = "";
    }

    /// <summary>
    /// Common end of every login path: it clears the form, records the profile id in the login
    /// stats, and turns fullscreen off for teachers and on for everyone else. It then opens the
    /// loader and, in the loader's callback, starts the course download, the pending game upload,
    /// the score sync and the save.
    /// </summary>
    void DoWhenLogged()
    {
        clearFields();

        if (CConnection.UserProfile != null)
        {
            SingletonMonoBehaviour<ProfileManager>.Instance.loginStats.Add(CConnection.UserProfile.id);
            //Extra screen mode set
            Screen.fullScreen = !CConnection.UserProfile.is_teacher;
        }

        UILoader.Start(UILoaderComponents.PanelType.PopUp, UILoaderComponents.ContentType.Wheel, () =>
        {
            Debug.Log("going to download courses");
            DownloadCourses();
            CGameSave.Inst.UploadPendingGames();
            CGameSave.Inst.SyncScore();
            SaveData.Save();
        });
    }


    void DownloadUserGroups() {
        UILoader.Start(UILoaderComponents.PanelType.PopUp, UILoaderComponents.ContentType.Wheel, () => {
            UILoader.UpdateText("Cargando grupos");
            SingletonMonoBehaviour<ProfileManager>.Instance.ManageUserGroups(CConnection.UserProfile, (List<ProfileManager.Group> groups) => {
                DoWhenLogged();
            });
        });
    }

    void DownloadGroups() {
        UILoader.Start(UILoaderComponents.PanelType.PopUp, UILoaderComponents.ContentType.Wheel, () =>
        {
            UILoader.UpdateText("Cargando grupos del administrador");
            SingletonMonoBehaviour<ProfileManager>.Instance.ManageAdministratorGroups(CConnection.UserProfile, (List<ProfileManager.Group> groups) =>
            {
                DoWhenLogged();
            });
        });
    }

    /// <summary>
    /// Downloads the curricula courses only when the profile has curricula, they are not yet marked
    /// downloaded and the connection is online. Otherwise it ends the loader and goes straight to
    /// afterDownloadingStuff.
    /// </summary>
    void DownloadCourses()
    {
        UILoader.UpdateText("Cargando cursos");
        // The total callback replaces progressTotal. For example, after a total of 40, the 10th
        // finished course shows 10/40 = 0.25. Before that callback arrives, the divisor is 100.
        int progressTotal = 100; //Initially 100, amount of courses changed at runtime
        // Saved so the completion handler can restore the device sleep timeout.
        int tTimeout = Screen.sleepTimeout;

        var currentDownloaded = 0;

        var curricula = SingletonMonoBehaviour<ProfileManager>.Instance.GetProfileCurricula(CConnection.UserProfile);
        if (curricula != null && !SingletonMonoBehaviour<ProfileManager>.Instance.IsCurriculaDownloaded(curricula) && CConnection.LoggedIn)
        {
            // The app keeps running in the background during the download, and the completion
            // handler resets this.
            Application.runInBackground = true;
            CCourseRetriever.Inst.DownloadCurriculaCourses(curricula.id, () =>
                {
                    Debug.Log("downloading all courses");

                    Application.runInBackground = false;
                    Screen.sleepTimeout = tTimeout;

                    FillCourses(curricula);
                },
                (int aTotal) =>
                {
                    progressTotal = aTotal;
                },
                () =>
                {
                    currentDownloaded++;

                    // The loader starts as a wheel and switches to a progress bar on the first
                    // finished item.
                    if(UILoader.Instance.contentType != UILoaderComponents.ContentType.ProgressBar)
                    {
                        UILoader.UpdateContentType(UILoaderComponents.ContentType.ProgressBar);
                    }
                    UILoader.UpdateProgressBar((float)currentDownloaded / progressTotal);
                }
            );
        }
        else
        {
            Debug.Log("there is no curricula or already downloaded");
            UILoader.End();
            afterDownloadingStuff();
        }
    }

    /// <summary>
    /// Admin sessions are logged out and routed again through CheckIfLogged instead of entering the
    /// main menu. Other sessions with an earlier online login go to the main menu, and without one
    /// the login form is shown.
    /// </summary>
    private void afterDownloadingStuff()
    {
        if (CConnection.SometimeLoggedIn)
        {
            if (Session.Instance.GetSessionType() == Session.SessionType.Admin)
            {
                GlobalValues.Logout();
                CheckIfLogged();
                return;
            }
            
            ScenesManagement.Instance.GoToMainMenu();
        }
        else
        {
            Debug.Log("not sometime logged in after downloading stuff");
            loginFlow.IsNotLogged();
        }
    }

    /// <summary>
    /// Runs after the course download. It starts the image download for all local courses behind a
    /// progress bar; that download's completion marks the curricula downloaded and continues in
    /// afterDownloadingStuff. It then derives the difficulty level from the grade titles.
    /// </summary>
    public void FillCourses(ProfileManager.Curricula curricula)
    {   
        UILoader.UpdateText("Cargando imágenes");
        UILoader.UpdateContentType(UILoaderComponents.ContentType.ProgressBar);
        UILoader.UpdateProgressBar(0f);

        var tCourses = CCourseRetriever.GetLocalCourses();
        var totalImages = 0;
        var totalImagesDownloaded = 0;

        // Progress is the number of downloaded images over the total reported by the first
        // callback; for example, 3 of 12 gives 0.25.
        DownloadAllImages(tCourses, (int totalImagesToDownload) =>
        {
            totalImages = totalImagesToDownload;
        }, () =>
        {
            totalImagesDownloaded++;
            UILoader.UpdateProgressBar((float)totalImagesDownloaded / totalImages);
        }, () => {
            SingletonMonoBehaviour<ProfileManager>.Instance.MarkCurriculaAsDownloaded(curricula);
            afterDownloadingStuff();
        });

        int maxGradeLvl = 1;
        int numGrade = 1;
        foreach (CCourse course in tCourses)
        {
            // Only the first character of the grade title is parsed. A title starting with 2 gives
            // 2, which turns on small caps (below 3) and raises maxGradeLvl if higher. Titles
            // starting with a non-digit are skipped, and with no digit titles the level stays 1.
            bool validGrade = int.TryParse(course.grade.title[0].ToString(), out numGrade);
            if (validGrade)
            {
                if (numGrade < 3)
                    GlobalValues.SetSmallCaps(true, true);

                if (numGrade > maxGradeLvl)
                    maxGradeLvl = numGrade;
            }
        }
        SetDifficultyLevel(maxGradeLvl);
    }


    /// <summary>
    /// Keeps the screen awake and the app running in the background while GlobalValues downloads
    /// the course images. The completion handler restores both, then calls aCallback if one was
    /// given, and finally sets contentDownloaded.
    /// </summary>
    public void DownloadAllImages(CCourse[] tCourses, Action<int> totalImagesCallback, Action imageDownloadedCallback, Action aCallback)
    {
        var tTimeout = Screen.sleepTimeout;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.runInBackground = true;
        bool tCallbackCalled = false;

        new Action(() =>
        {
            if (tCallbackCalled)
                return;

            tCallbackCalled = true;

            GlobalValues.DownloadCoursesImages(
                tCourses,
                (int aTotal) =>
                {
                    Debug.Log("downloading " + aTotal);
                    totalImagesCallback(aTotal);
                },
                () =>
                {
                    Debug.Log("image downloaded");
                    imageDownloadedCallback();
                },
                () =>
                {
                    Screen.sleepTimeout = tTimeout;
                    Application.runInBackground = false;
                    
                    if(aCallback != null)
                        aCallback();

                    // Set after aCallback runs, so code inside aCallback still sees the previous
                    // value.
                    GlobalValues.contentDownloaded = true;
                }
            );
        })();
    }

    public void SetDifficultyLevel(int level)
    {
        gradeDifficulty.Value = level;
    }
}
