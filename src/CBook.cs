/*
 * Drives the paged book view, keeping one static instance and filling the paginator with page
 * objects built from the current unit's page data. Load sizes the per-page loaded flags and
 * creates empty paginator slots. It waits for the paginator, optionally jumps to a stored section
 * or page, then calls OnChangePage. Page turns go through ChangePage or GoToProgression, and
 * OnChangePage keeps only the current page and its two neighbours instantiated, then updates
 * arrows, scroll selection and the home button. Stop and Resume methods gate paginator movement
 * and per-frame page updates, and the class can also export one page or the whole unit as PDF.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SFB;
using TMPro;
using RhoTools.Audio;
using DoozyUI; 
using UnityEngine.SceneManagement;

public class CBook : MonoBehaviour
{
	public CPaginator paginator;

	[SerializeField]
	private UIElement _previous;
	[SerializeField]
	private UIElement _next;
	[SerializeField]
	private TemplatePrefabs _prefabs;
	[SerializeField]
	private GameObject _bookUI;
	[SerializeField]
	private Animator _shadowAnimator;
	[SerializeField]
	private string _onTriggerString = "on";
	[SerializeField]
	private CPageScrollController _pageScroll;
	[SerializeField]
	private UIElement _loadingMsg;
	[SerializeField]
	private TextMeshProUGUI _loadingMsgText;
    [SerializeField]
    private TextMeshProUGUI _pageTitleText;
    [SerializeField]
    private TextMeshProUGUI _pageNumText;
	[SerializeField]
	[TextArea]
	private string _creatingPDFMsg = "Creando archivo pdf de la unidad.\nPor favor espere.";
	[SerializeField]
	private UIElement _closeMenu;
	[SerializeField]
	private UIElement _lastPageHomeButton;
	[SerializeField]
	private UIElement _afterSearchPanel;
	[SerializeField]
	private GameObject[] standaloneEnableObjects;
	[SerializeField]
	private GameObject[] torbevanEnableObjects;
	[SerializeField]
	private RectTransform[] standaloneArrows;
	[SerializeField] NarrationPlayer _narrationPlayer;

    private const string TYPE = "templateType";
    private const string CONTENT = "pageObject";
    private const string PREF_NAME = "name";
    private const string PAGES = "Pages";
    public const string TITLE = "title";
	private const string PREFAB_PAGE = "prefabPage";
	private const string TEACHER_PAGE = "teacherPage";
	private const string HIDE_INDEX = "hideIndex";
	private const string UNIT_TITLE = "name";
	private const string UNIT_DESC = "description";
	[SerializeField]
	[Header("Teclas en PC")]
	private KeyCode[] _quitKey;

    /// <summary>
    /// Page whose ApiUpdate runs each frame; it receives OnLeave when OnChangePage picks a
    /// different page.
    /// </summary>
    private TemplateBase _currentPage;
	private TemplateBase _nextPage, _previousPage;
    /// <summary>
    /// One flag per unit page; true means that paginator slot currently holds an instantiated page
    /// object.
    /// </summary>
    private bool[] _loadedPages;
	private Camera _uiCamera;
	/// <summary>
	/// When true, Update skips the current page's ApiUpdate; set by StopPageUpdate and cleared by
	/// ResumePageUpdate.
	/// </summary>
	private bool _stop = false;
    private UnityEngine.UI.Button _buttonNext = null;

    private int _onTrigger;

	/// <summary>
	/// Makes LoadingScreen.DoneLoading fire once per Load, on the first frame the current page
	/// reports DoneLoading.
	/// </summary>
	private bool _doneLoading;

	public string UnitTitle {
		get;
		private set;
	}
	public string UnitDescription {
		get;
		private set;
	}
	
	public static CBook Inst {
		get;
		private set;
	}

	#region Enable/Disable

	/// <summary>
	/// A second instance destroys its own GameObject and leaves Inst untouched; only the first
	/// instance caches the canvas camera and the next-arrow Button.
	/// </summary>
	void Awake()
	{
		if (Inst != null && Inst != this)
		{
			Destroy(gameObject);
		}
		else
		{
			Inst = this;
			_uiCamera = paginator.GetComponentInParent<Canvas>().worldCamera;
			_buttonNext = _next.GetComponentInChildren<UnityEngine.UI.Button>();
			Time.timeScale = 1;
			// Activating before Hide(true) keeps the element in the hierarchy but hidden without
			// animation, so later Show calls can display it.
			_loadingMsg.gameObject.SetActive(true);
			_loadingMsg.Hide(true);
			_closeMenu.gameObject.SetActive(true);
			_closeMenu.Hide(true);

			// Hashed once here so ShowBottomShadow and HideBottomShadow can pass the int id to
			// Animator.SetBool.
			_onTrigger = Animator.StringToHash(_onTriggerString);
		}
	}
    
    #endregion

    #region API methods

    private void ApiStart()
    {
        GlobalValues.SetGameDict(_prefabs);
        _buttonNext.Select();
		_doneLoading = false;
		
		// With no unit chosen, the default unit is loaded and given five section names before
		// loading starts.
		if (GlobalValues.currentUnit == null) {
			GlobalValues.Inst.LoadDefaultUnit();
			GlobalValues.currentUnit.SetSectionNames(new string[]{
				"Portada",
				"Experimento",
				"Lecturas",
				"Actividades",
				"Desafíos",
			});
		}

		StartCoroutine(Load(GlobalValues.currentUnit));
		
		AudioManager.PlayMusic(null, 0.3f);
    }
	
	IEnumerator Load(CCourse.Unit aUnit)
	{
		GlobalValues.UnloadUnusedAssets();
        Time.timeScale = 1;

        _loadedPages = new bool[aUnit.PageCount];
        for (int i = 0; i < _loadedPages.Length; i++)
        {
            _loadedPages[i] = false;
        }
		_pageScroll.SetPages(_loadedPages.Length);
        paginator.CreateEmptyPages(_loadedPages.Length);
		// One frame passes so the empty pages exist before the paginator recomputes its layout.
		yield return null;

		paginator.OnScreenSizeChange();
		// ChangePage does nothing unless the paginator is ready, so the initial jump must wait for
		// it.
		while (!paginator.IsReady())
			yield return null;

		// A stored section takes precedence over a stored page; both jumps are instant.
		if( GlobalValues.startUnitAtPart ) {
			GoToProgression(GlobalValues.unitProgression, true);
		} else if( GlobalValues.startInPage ) {
			Debug.Log("Go to page: " + GlobalValues.bookPage);
			ChangePage(GlobalValues.bookPage, true);
		}

		yield return null;

		// Waiting for movement to end ensures paginator.currentPage holds the destination before
		// OnChangePage builds its neighbours.
		while(paginator.IsMoving())
			yield return null;

		// Cleared so a later Load does not repeat the jump.
		GlobalValues.startUnitAtPart = false;
		GlobalValues.startInPage = false;
	
		// Without this call no page content exists, since the paginator was only given empty
		// slots.
		OnChangePage();
		yield return null;
		if (GlobalValues.afterSearchButtons)
			ArrivingFromSearch();

		foreach( GameObject go in standaloneEnableObjects ) {
			go.SetActive(true);
		}
		CalculateStandaloneArrows();

		foreach( GameObject go in torbevanEnableObjects ) {
			go.SetActive(false);
		}
	}

	/// For the current select board to not highlight when EventSystem.UpdateModule() is called
	void SelectNothing() {
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
	}

	/// <summary>
	/// Instantiates a page from its data: type "games" uses the games prefab and every other type
	/// the basic prefab, and a null title becomes an empty string before Load. The active,
	/// unparented result is placed by the caller: OnChangePage hands it to the paginator, while the
	/// PDF coroutine destroys it after export.
	/// </summary>
	RectTransform CreatePage(int aPage)
	{
		
		CCourse.Page info = GlobalValues.currentUnit.GetPage(aPage);
		
		TemplateBase page;

		if(info.type == "games")
			page = Instantiate<GameContent>(_prefabs.gamesPage);
		else
			page = Instantiate<TemplateBase>(_prefabs.basicPage);

		if(info.title == null)
			info.title = "";

		page.Load(aPage, info, GlobalValues.currentUnit.GetProgression(aPage));

		RectTransform rTrans = page.GetComponent<RectTransform>();
		page.gameObject.SetActive(true);
		
		return rTrans;
	}

	#endregion

	#region Loop functions
    
    private void Update()
    {
		if (_currentPage != null && !_doneLoading && _currentPage.DoneLoading) {
			LoadingScreen.DoneLoading();
			_doneLoading = true;
		}

        if (!_stop && _currentPage != null)
        {
            _currentPage.ApiUpdate();
        }

		// Re-evaluated every frame, so scrolling stays disabled exactly while the spark flag is
		// true.
		if( paginator.isSparkActive.Value )
			_pageScroll.DisableScrolling();
		else
			_pageScroll.EnableScrolling();

		// Any configured quit key toggles the close menu between shown and hidden.
		if (QuitPressed())
		{
			if (_closeMenu.isVisible == false)
			{
				_closeMenu.Show();
			}
			else
			{
				_closeMenu.Hide();
			}
		}
    }
	#endregion
	
    #region Paginate
    
	/// <summary>
	/// Ignored while the spark flag is set. A section-button call resumes a stopped paginator
	/// first, and the page is only set when the paginator is ready and running. In after-search
	/// mode ArrivingFromSearch is triggered again even when no move happened.
	/// </summary>
	public void ChangePage(int nextPage, bool aInstant = false, bool aFromSectionButton = false)
	{
        if (paginator.isSparkActive.Value)
            return;
		
		if( aFromSectionButton )
			paginator.Resume();

		if (paginator.IsReady() && paginator.IsRunning())
		{	
			paginator.SetPage(nextPage, aInstant);
			ShowButtons();
		}
		if (GlobalValues.afterSearchButtons)
			ArrivingFromSearch();
	}

	void ShowButtons()
	{
		// While the paginator is stopped or uninitialized both arrows hide, but the standalone
		// arrows keep their previous state.
		if(!paginator.IsRunning() || !paginator.Initialized) {
			_previous.Hide(false, false);
			_next.Hide(false, false);
		} else {

			// Example: with Length 10, page 0 hides previous and shows next, and page 9 shows
			// previous and hides next; standalone arrow 0 mirrors previous and arrow 1 mirrors
			// next.
			if(paginator.currentPage > 0) {
				_previous.Show(false);
				standaloneArrows[0].gameObject.SetActive(true);
			} else {
				_previous.Hide(false, false);
				standaloneArrows[0].gameObject.SetActive(false);
			}

			if(paginator.currentPage < paginator.Length - 1){
				_next.Show(false);
				standaloneArrows[1].gameObject.SetActive(true);
			} else {
				_next.Hide(false, false);
				standaloneArrows[1].gameObject.SetActive(false);
			}

		}
	}

	public void OnNext()
	{
		// Requests during a page animation or spark are dropped, so rapid clicks cannot queue
		// extra turns.
		if( !paginator.IsMoving() && !paginator.isSparkActive.Value)
			ChangePage(paginator.currentPage + 1);
	}

	public void OnPrevious()
	{
		if( !paginator.IsMoving() && !paginator.isSparkActive.Value)
			ChangePage(paginator.currentPage - 1);
	}

	/// <summary>
	/// Clamps the section index and jumps to that section's stored page. Example: with 5 sections,
	/// 7 becomes 4 and -2 becomes 0.
	/// </summary>
	public void GoToProgression(int aPro, bool aInstant = false, bool aFromSectionButton = false)
	{
		if( aPro < 0 )
			aPro = 0;
		else if( aPro >= GlobalValues.currentUnit.sections.Length )
			aPro = GlobalValues.currentUnit.sections.Length - 1;
		ChangePage(GlobalValues.currentUnit.sections[aPro], aInstant, aFromSectionButton);
	}

	public void OnChangePage()
	{
        // Keeps a three-page window around currentPage. Example: moving from page 4 to 5 of 10
        // removes page 3, creates page 6 and keeps 4 and 5.
        for (int i = 0; i < _loadedPages.Length; i++)
        {
            if (i >= paginator.currentPage - 1 && i <= paginator.currentPage + 1)
            {
                if (_loadedPages[i] == false)
                {
					RectTransform pageContent = CreatePage(i);

					paginator.SetPageContent(pageContent, i);
                    _loadedPages[i] = true;
					
					// Neighbour references are set only when that neighbour is newly created; an
					// already-loaded neighbour keeps the previous reference.
					if( i == paginator.currentPage + 1 )
						_nextPage = paginator.GetPageContent (i).GetComponent<TemplateBase> ();
					else if( i == paginator.currentPage - 1 )
						_previousPage = paginator.GetPageContent (i).GetComponent<TemplateBase> ();
				}
            }
            else
            {
                if (_loadedPages[i] == true)
                {
                    paginator.RemovePageContent(i);
                    _loadedPages[i] = false;
                }
            }
        }

        // OnLeave on the old page runs before OnShow on the new one; if the page did not change,
        // the same page receives both.
        if (_currentPage != null)
        {
            _currentPage.OnLeave();
        }

        _currentPage = paginator.GetCurrentPageContent().GetComponent<TemplateBase>();
		_currentPage.OnShow();

		// Stored so a later Load with startInPage can return to this page.
		GlobalValues.bookPage = paginator.currentPage;

		// In after-search mode, arrows and scroll selection are left as ArrivingFromSearch set
		// them.
		if( !GlobalValues.afterSearchButtons ) {
			ShowButtons();
			_pageScroll.SelectPage(paginator.currentPage);
		}

		// The home button appears only on the last page and only outside after-search mode.
		if (paginator.currentPage == paginator.GetLastPageIndex() && !GlobalValues.afterSearchButtons )
		{
			ShowHomeButton(true);
		}
		else
		{
			ShowHomeButton(false);
		}
	}

	public int GetGameScene(string aGame)
	{
		return GlobalValues.GetGameScene(aGame);
	}

	public void StopPagination()
	{
		if( paginator.IsRunning() )
			paginator.Stop();
	}

	public void ResumePagination()
	{
		paginator.Resume();
		ShowButtons();
	}

	public void StopPageUpdate()
	{
		_stop = true;
	}

	public void ResumePageUpdate()
	{
		_stop = false;
	}

	public void StopAll()
	{
		StopPagination();
		StopPageUpdate();
	}

	/// <summary>
	/// Does more than undo StopAll: it also reactivates the book UI and resumes the current page's
	/// interactions.
	/// </summary>
	public void ResumeAll()
	{
		SetBookActive(true);
		ResumePagination();
		ResumePageUpdate();
		if (_currentPage != null)
			_currentPage.ResumeInteractions();
	}

	public void SetCameraActive(bool aVal)
	{
		_uiCamera.gameObject.SetActive(aVal);
	}

	public void SetBookActive(bool aState)
	{
		_bookUI.SetActive(aState);
	}

	public Camera GetCamera()
	{
		return paginator.GetCamera();
	}

    public void GoToMainMenu()
    {
		GlobalValues.ExecuteNextFrame(GlobalValues.LoadMainMenu, 1);
    }

	public void Logout()
	{
		GlobalValues.ExecuteNextFrame(GlobalValues.LogoutFromBook, 1);
	}

	public void Quit()
	{
		GlobalValues.Quit();
	}

	public void LogoutAndQuit()
	{
		GlobalValues.ExecuteNextFrame(GlobalValues.LogoutAndQuitFromBook, 1);
	}

	public void Minimize()
	{
		GlobalValues.OnMinimizeButtonClick();
	}

    public void GoToGame()
    {
		GlobalValues.ExecuteNextFrame(() => {
			LoadingScreen.Load("TripleTriad Deck", true);
        }, 1);
    }

	public bool PageIsMoving()
	{
		return paginator.IsMoving();
	}

	public string GetUnitTitle()
	{
		return UnitTitle;
	}


	/// Fix layout problems in pages, mainly intended for possible problems for start not in page 1
	public void RebuildLayout()
	{
		// The method-group delegate binds to the page that is current at call time, even if the
		// page changes before it runs.
		GlobalValues.ExecuteNextFrame(_currentPage.RebuildLayout, 1);
	}

	public void Save()
	{
		GlobalValues.Save();
	}

	public void ShowBottomShadow()
	{
		_shadowAnimator.SetBool(_onTrigger, true);
	}

	public void HideBottomShadow()
	{
		_shadowAnimator.SetBool(_onTrigger, false);
	}

	public TemplateBase GetCurrentPage()
	{
		return _currentPage;
	}

	public void CalculateStandaloneArrows() {
		foreach( RectTransform arrow in standaloneArrows ) {
			// Width is Screen.width times the margin percent divided by 200, half the margin on
			// each side. Example: 1920 px at 10 gives 96 px; height is kept.
			arrow.sizeDelta = new Vector2(Screen.width * GlobalValues.Inst._standaloneMarginPercent / 200.0f, arrow.sizeDelta.y);
		}
	}

	/// <summary>
	/// The save dialog opens on the Desktop with the page title, special characters removed, as the
	/// default name; a cancelled dialog gives an empty path and nothing is written.
	/// </summary>
	public void CreateCurrentPagePDF()
	{
		string folder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)+"/";
		string fileName = CStrings.RemoveSpecialCharacters(_currentPage.pageTitle);
		StandaloneFileBrowser.SaveFilePanelAsync("Guardar Pagina de la unidad", folder, fileName, "pdf", (path)=> {
			Debug.Log("Path: "+path);
			if (string.IsNullOrEmpty(path))
				return;
			PDFCreator tPDF = new PDFCreator(_currentPage.pageTitle, "EDU");
			_currentPage.CreatePDF(tPDF).CreatePDF(path);
		});
	}

	public void CreateBookPDF()
	{
		ShowLoadingMsg(_creatingPDFMsg);
		StartCoroutine(CreateBookPDFCoroutine());
	}

	/// <summary>
	/// Builds fresh copies of every page through CreatePage instead of using the paginator's pages,
	/// yielding a frame after each one. The file is written to the Desktop without a dialog, then
	/// the copies are destroyed and the loading message hidden.
	/// </summary>
	IEnumerator CreateBookPDFCoroutine()
	{
		List<TemplateBase> tPages = new List<TemplateBase>();
		PDFCreator tPDF = new PDFCreator("Unidad-"+GlobalValues.BookUnit, "EDU");
		// Page 0 is handled before the loop so no NewPage call precedes the first page.
		TemplateBase tCurrentPage = CreatePage(0).GetComponent<TemplateBase>();
		tPages.Add(tCurrentPage);
		tPDF = tCurrentPage.CreatePDF(tPDF);
		yield return null;
		for(int i = 1; i < _loadedPages.Length; i++) {
			tCurrentPage = CreatePage(i).GetComponent<TemplateBase>();
			// A new PDF page starts only when the previous content left the current one non-empty.
			if( !tPDF.CurrentPageIsEmpty() )
				tPDF.NewPage();
			tPDF = tCurrentPage.CreatePDF(tPDF);
			tPages.Add(tCurrentPage);
			yield return null;
		}

		string path = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)+"/";
		Debug.Log("Path: "+path+"Unidad-" +GlobalValues.BookUnit + ".pdf");
		tPDF.CreatePDF(path+"Unidad-" +GlobalValues.BookUnit + ".pdf");
		yield return null;
		foreach(TemplateBase tPage in tPages)
		{
			Destroy(tPage.gameObject);
		}
		yield return null;
		HideLoadingMsg();
	}

	public void ShowLoadingMsg(string aMsg)
	{
		_loadingMsg.Show(false);
		_loadingMsgText.text = aMsg;
	}

	public void HideLoadingMsg()
	{
		_loadingMsg.Hide(false);
	}

	public NarrationPlayer narrationPlayer {
		get { return _narrationPlayer; }
	}

	public void ShowHomeButton(bool showIt)
	{
		if (showIt)
		{
			_lastPageHomeButton.Show(false);
		}
		else
		{
			_lastPageHomeButton.Hide(false);
		}
	}

	/// <summary>
	/// After a one-second delay it enters after-search mode. It shows the panel, disables
	/// scrolling, selects the stored page, refreshes the arrows, disables the menu button and then
	/// stops pagination and page updates; StayFromSearch reverses each of these.
	/// </summary>
	private void ArrivingFromSearch()
	{
		GlobalValues.ExecuteAfterTime(() =>
		{
			GlobalValues.afterSearchButtons = true;
			_afterSearchPanel.Show();
			_pageScroll.DisableScrolling();
			_pageScroll.SelectPage(GlobalValues.bookPage);
			ShowButtons();
			CBookMenu.Inst.DisableMenuButton();
			StopAll();
		}, 1f);
		
	}

	public void StayFromSearch()
	{
		// Clearing the flag lets OnChangePage manage arrows, scroll selection and the home button
		// again.
		GlobalValues.afterSearchButtons = false;
		ResumePagination();
		ResumePageUpdate();
		_afterSearchPanel.Hide();
		_pageScroll.EnableScrolling();
		CBookMenu.Inst.EnableMenuButton();
	}

	/// <summary>
	/// True only on the frame a configured key goes down; an empty key array never triggers.
	/// </summary>
	private bool QuitPressed()
	{
		for (int i = 0; i < _quitKey.Length; i++)
		{
			if (Input.GetKeyDown(_quitKey[i]))
				return true;
		}
		return false;
	}

	#endregion
}
