/*
 * Runs the main menu screen through a single static instance. It switches between an indexed array
 * of panels and routes yes/no questions through the shared confirm menu. Book and game loading is
 * handed to GlobalValues, mostly queued for the next frame. Awake sets Inst and caches the bottom
 * bar before other code uses them. The book-loading methods set GlobalValues flags (start at part,
 * start in page, after search, stored page) before GlobalValues.LoadBook runs, so whatever reads
 * those flags on load sees this call's values. Update polls the configured keys each frame to
 * toggle the close menu.
 */
using UnityEngine.UI;
using UnityEngine;
using System;

public class MainMenu : MonoBehaviour {

	public const string KEY = "activationKey";

	public const int ACTIVITIES = 2;
	public const int TASKS = 3;

	private const string REVOKE = "revoke";

	/// <summary>
	/// Panel index written back into GlobalValues.menu at the end of ApiStart, so the next ApiStart
	/// opens this panel rather than the one it just restored.
	/// </summary>
	[SerializeField] private int _menu = 1;

    /// <summary>
    /// Panels are addressed by index: ShowSplash opens entry 0, and RefreshStudentsList expects
    /// entry 4 to carry a StudentsMenu component.
    /// </summary>
    [SerializeField] private DoozyUI.UIElement[] _menues;
    [SerializeField] public ConfirmMenu confirmMenu;
    [SerializeField] private GameObject _navBarObject;
    [SerializeField] private GameObject _minimizeButton;
    [SerializeField] private DoozyUI.UIElement _userRating;
    [SerializeField] private string _userRatingMessage = "¿Calificar aplicación?";
    [SerializeField] private string _userRatingYes = "Calificar";
    [SerializeField] private string _userRatingNo = "Más tarde";

    [SerializeField] private KeyMenu _keyMenu;
    [SerializeField] private DoozyUI.UIElement _closeMenu;

    [SerializeField] private GameObject[] _quitButtons;

    [SerializeField][Header("Teclas en PC")] private KeyCode[] _quitKey;

    [SerializeField] [Header("Para Offline")] private DoozyUI.UIElement _offlineSplash;
    [SerializeField] private GameObject[] _offlineEnabledObjects;
    [SerializeField] private GameObject[] _offlineDisabledObjects;

    [SerializeField] private string licenseExpiredMessage = "Su licencia ha expirado";
    [SerializeField] private string licenseExpiredConfirmYes = "Cerrar";

    /// <summary>
    /// With expirationMonth this forms the first day of that month. checkLicense compares strictly,
    /// so the license counts as expired from the second day of that month on.
    /// </summary>
    [SerializeField] private int expirationYear = 2020;
    [SerializeField] private int expirationMonth = 1;

    [SerializeField] [Header("Para CCNN")] private Image[] imagesToChange;
    [SerializeField] Sprite[] CCNN1_sprites;
    [SerializeField] Sprite[] CCNN2_sprites;
    [SerializeField] GameObject[] CCNN1_ONLY_objs;
    [SerializeField] GameObject[] CCNN2_ONLY_objs;
    [SerializeField] GameObject[] Torbevan_objs;
    [SerializeField] GameObject[] credits;

    [SerializeField] [Header("Textos de confirmación")] [TextArea]
    private string _confirmResetText = "¿Estás seguro?\nSe perderán todos los datos guardados de las opciones.";
    [SerializeField] [TextArea]
    private string _confirmDeleteSaveText = "¿Estás seguro?\nSe restaurará la configuración inicial y se perderán los datos de actividades y juegos.";
    [SerializeField] [TextArea]
    private string _confirmRemoveDataText = "¿Estás seguro?\nSe borrarán todos los datos guardados localmente y se deberán volver a descargar si se quiere acceder a ellos.";
    [SerializeField] [TextArea]
    private string _confirmForceUpdateText = "¿Estás seguro?\nPuede llevar unos minutos en actualizar.";
    [SerializeField] [TextArea]
    private string _confirmUpdateAppText = "Hay una versión nueva disponible.\nTe recomendamos descargarla ahora.";

    [SerializeField] [Header("Tamaños según plataforma")]
    private RectTransform logoGameObject;
    [SerializeField] private RectTransform unitList;
    [SerializeField] private float standaloneUnitListUpperMargin;
    [SerializeField] private RectTransform logoutButtons;
    [SerializeField] private Vector2 mobileLogoutButtonSize;

    [SerializeField] [Header("Update")]
    private float updatePopupDelay = 5f;
    [SerializeField] private string standaloneUpdateUrl = "http://downloads.example/descarga/";
    [SerializeField] private string androidUpdateUrl = "http://play.google.com/store/apps/details?id=com.example.app";
    [SerializeField] private string iosUpdateUrl = "https://itunes.apple.com/app/id0000000000";
    [SerializeField] private float standaloneLogoHeight = 90f;

    [Header("Other")]
    public CCourse.Unit unit;
    public CCourse course;

    private BottomMenu _navBar;
    /// <summary>
    /// Index into _menues of the visible panel. CurrentMenu and DoShowMenu index with it directly,
    /// so it must stay within the array.
    /// </summary>
    private int _currentMenu;
    public DoozyUI.UIElement CurrentMenu { get { return _menues[_currentMenu]; } }

    public static MainMenu Inst { get; private set; }

    /// <summary>
    /// Sets Inst, caches the BottomMenu and hides the offline splash and both CCNN-only object
    /// groups. credits needs at least two entries: the first is shown and the second hidden.
    /// </summary>
    private void Awake()
    {
        Inst = this;
        _navBar = _navBarObject.GetComponent<BottomMenu>();

        _offlineSplash.gameObject.SetActive(false);

        foreach (GameObject obj in CCNN1_ONLY_objs)
            obj.SetActive(false);
        foreach (GameObject obj in CCNN2_ONLY_objs)
            obj.SetActive(false);

        credits[0].SetActive(true);
        credits[1].SetActive(false);
    }

    /// <summary>
    /// Builds the expiry date from the serialized year and month. When today is later, it opens a
    /// one-button dialog and returns true; the callback ignores the answer, so closing the dialog
    /// always quits the app. Otherwise it returns false and shows nothing.
    /// </summary>
    private bool checkLicense()
    {
        DateTime today = DateTime.Today;
        DateTime expiration = new DateTime(expirationYear, expirationMonth, 1);

        if (today > expiration)
        {
            confirmMenu.Show(licenseExpiredMessage,
                (bool selected) =>
                {
                    Application.Quit();
                },
                licenseExpiredConfirmYes, "", true);

            return true;
        }
        return false;
    }

    private void ApiStart()
    {
        // A negative or too-large stored index falls back to 0, so the array accesses below stay
        // in range.
        if (GlobalValues.menu < 0 || GlobalValues.menu >= _menues.Length)
            GlobalValues.menu = 0;

        // Every panel is activated and then hidden or shown instantly, so each one starts in a
        // known state and only the stored index ends up visible.
        for (int i = 0; i < GlobalValues.menu; ++i)
        {
            DoozyUI.UIElement menu = _menues[i];
            menu.gameObject.SetActive(true);
            menu.Hide(true);
        }
        DoozyUI.UIElement mainMenu = _menues[GlobalValues.menu];
        mainMenu.gameObject.SetActive(true);
        mainMenu.Show(true);

        for (int i = GlobalValues.menu + 1; i < _menues.Length; ++i)
        {
            DoozyUI.UIElement menu = _menues[i];
            menu.gameObject.SetActive(true);
            menu.Hide(true);
        }

        _currentMenu = GlobalValues.menu;
        // Highlights the restored panel in the bottom bar. BottomMenu.Inst must already be set at
        // this point.
        BottomMenu.Inst.SelectMenu(_menues[_currentMenu]);

        // After the stored index has been used, it is reset to the configured default, so a later
        // ApiStart starts from _menu unless something changes it in between.
        GlobalValues.menu = _menu;
        // The last query is kept only when returning from a search-opened book; SearchMenu.Start
        // reads it back and reruns it.
        if (!GlobalValues.afterSearchButtons)
            GlobalValues.lastSearch = "";

        _minimizeButton.SetActive(true);

        // Applies standalone sizes: a fixed logo height, and the unit list's top edge moved down
        // by the margin through a negative offsetMax.y.
        logoGameObject.sizeDelta = new Vector2(logoGameObject.sizeDelta.x, standaloneLogoHeight);
        unitList.offsetMax = new Vector2(unitList.offsetMax.x, -standaloneUnitListUpperMargin);
    }

    public void ShowMenu(DoozyUI.UIElement aMenu)
    {
        // The switch is queued through GlobalValues and runs on the next frame, not inside the
        // caller's frame.
        GlobalValues.ExecuteNextFrame(() => DoShowMenu(aMenu));
    }
    private void DoShowMenu(DoozyUI.UIElement aMenu)
    {
        // Hides the current panel and then looks for the requested one by reference. If aMenu is
        // not in _menues, _currentMenu keeps its old value and nothing is shown, so the old panel
        // stays hidden.
        _menues[_currentMenu].Hide(false);

        for (int i = 0; i < _menues.Length; ++i)
        {
            DoozyUI.UIElement lMenu = _menues[i];
            if (lMenu == aMenu)
            {
                _currentMenu = i;
                lMenu.Show(false);
                break;
            }
        }
    }

    public void LoadGame()
    {
        // The card-game flag is set at once, while the scene load waits one frame.
        GlobalValues.Inst.InCardGame = true;
        GlobalValues.ExecuteNextFrame(() => LoadingScreen.Load("TripleTriad Map"));
    }

    public void LoadBook(CCourse.Unit aUnit)
    {
        // The flags are cleared inside the queued call, just before the load, so the unit opens
        // from its start with no page or part set.
        GlobalValues.ExecuteNextFrame(() =>
        {
            GlobalValues.startUnitAtPart = false;
            GlobalValues.startInPage = false;
            GlobalValues.afterSearchButtons = false;
            GlobalValues.LoadBook(aUnit, course);
        });
    }
    public void LoadCurrentUnit()
    {
        LoadBook(unit);
    }

    /// <summary>
    /// Unlike LoadBook, the progression and flags are set immediately, and SetUnit stores the unit
    /// and course before the queued load, so unit and course reflect the chosen unit right away.
    /// </summary>
    public void LoadBookAtPart(CCourse.Unit aUnit, int aProgression)
    {
        GlobalValues.unitProgression = aProgression;
        GlobalValues.startUnitAtPart = true;
        GlobalValues.afterSearchButtons = false;
        SetUnit(aUnit, course);
        GlobalValues.ExecuteNextFrame(() =>
        {
            GlobalValues.LoadBook(aUnit, course);
        });
    }

    public void LoadBookAtPart(int aProgression)
    {
        LoadBookAtPart(unit, aProgression);
    }

    public void LoadBookFromSearch(CCourse.Unit aUnit, CCourse aCourse, int aPageNumber = -1)
    {
        // Applies default section names and marks the load as coming from search, which keeps
        // GlobalValues.lastSearch for the way back (see ApiStart). A page number other than -1
        // also opens the book on that page; with -1, startInPage keeps whatever value it already
        // had.
        aUnit.SetSectionNames(IndexPopup.GetDefaultSectionNames());
        GlobalValues.afterSearchButtons = true;
        GlobalValues.startUnitAtPart = false;
        
        SetUnit(aUnit, aCourse);
        if (aPageNumber != -1)
        {
            GlobalValues.bookPage = aPageNumber;
            GlobalValues.startInPage = true;
        }
        GlobalValues.ExecuteNextFrame(() =>
        {
            GlobalValues.LoadBook(aUnit, aCourse);
        });
    }

    public void DontBotherRating()
    {
        GlobalValues.dontBotherRating = true;
    }

    public void ShowRatingMessage()
    {
        // Yes opens the rating panel through ShowMenu; No records the dont-bother flag.
        confirmMenu.Show(_userRatingMessage, (bool val) =>
        {
            if (val)
                ShowMenu(_userRating);
            else
                DontBotherRating();
        }, _userRatingYes, _userRatingNo);
    }

    public void SetUnit(CCourse.Unit aData, CCourse aCourse)
    {
        unit = aData;
        course = aCourse;
    }

    public void ShowSplash()
    {
        // Hides the offline splash, switches to panel 0 on the next frame and disables the bottom
        // bar immediately.
        _offlineSplash.gameObject.SetActive(false);

        ShowMenu(_menues[0]);
        NavBarEnabled(false);
    }

    public void RefreshStudentsList()
    {
        _menues[4].GetComponent<StudentsMenu>().RefreshList();
    }

    public void ShowNavBar(bool show)
    {
        _navBarObject.SetActive(show);
    }
    /// <summary>
    /// Hides or shows the bar object and also enables or disables BottomMenu itself, whereas
    /// ShowNavBar only changes visibility.
    /// </summary>
    public void NavBarEnabled(bool enabled)
    {
        ShowNavBar(enabled);
        _navBar.SetEnabled(enabled);
    }

    public void HideQuitButtons()
    {
        for (int i = 0; i < _quitButtons.Length; ++i)
            _quitButtons[i].SetActive(false);
    }
    public void ConfirmQuit()
    {
        GlobalValues.ExecuteNextFrame(() =>
        {
            // The close menu opens one frame after the call.
            _closeMenu.Show(false);
        });
    }

    public void ConfirmResetDefault()
    {
        confirmMenu.Show(_confirmResetText, ResetDefault, "Sí", "No");
    }

    public void ConfirmRemoveData()
    {
        confirmMenu.Show(_confirmRemoveDataText, RemoveData, "Sí", "No");
    }

    /// <summary>
    /// Acts only on a yes answer. It resets SaveData, CGameSave and COptions in that order, then
    /// reloads the main menu so the defaults take effect.
    /// </summary>
    private void ResetDefault(bool aValue)
    {
        if (aValue)
        {
            SaveData.Reset();
            CGameSave.Reset();
            COptions.Reset();
            GlobalValues.LoadMainMenu();
        }
    }

    /// <summary>
    /// On a yes answer, deletes all local courses and the assets folder under the data path, then
    /// logs out, so the content must be downloaded again.
    /// </summary>
    public void RemoveData(bool aValue)
    {
        if (!aValue)
            return;
        
        CCourseRetriever.RemoveAllLocalCourses();
        CIO.RemoveDirectoryAndAllItsContent(COptions.Inst.dataPath + "/assets/");

        GlobalValues.Logout();
    }

    public void ForceUpdate()
    {
        // Shows its own confirmation text but deletes the same local courses and assets as
        // RemoveData, so the next login downloads the courses again.
        confirmMenu.Show(_confirmForceUpdateText, RemoveCourses, "Sí", "No");
    }

    private void RemoveCourses(bool aValue)
    {
        if (!aValue)
            return;
        
        CCourseRetriever.RemoveAllLocalCourses();
        CIO.RemoveDirectoryAndAllItsContent(COptions.Inst.dataPath + "/assets/");

        GlobalValues.Logout();
    }

    public void Quit()
    {
        GlobalValues.Quit();
    }
    public void Minimize()
    {
        GlobalValues.OnMinimizeButtonClick();
    }

    public void Update()
    {
        // Any configured quit key pressed this frame toggles the close menu between shown and
        // hidden.
        if (QuitPressed())
        {
            if (!_closeMenu.isVisible)
                _closeMenu.Show(false);
            else
                _closeMenu.Hide(false);
        }
    }

    /// <summary>
    /// True as soon as any configured key went down this frame; an empty key array never triggers.
    /// </summary>
    private bool QuitPressed()
    {
        for (int i = 0; i < _quitKey.Length; ++i)
        {
            if (Input.GetKeyDown(_quitKey[i]))
                return true;
        }
        return false;
    }

    public void ShowUpdatePopup()
    {
        // Waits updatePopupDelay seconds before asking; a yes answer opens the URL from
        // GetUpdateUrl.
        GlobalValues.ExecuteAfterTime(() =>
        {
            confirmMenu.Show(_confirmUpdateAppText, GoToUpdatePage, "Sí", "No");
        }, updatePopupDelay);
    }

    private void GoToUpdatePage(bool aValue)
    {
        if (aValue)
            Application.OpenURL(GetUpdateUrl());
    }
    private string GetUpdateUrl()
    {
        return standaloneUpdateUrl;
    }
}
