/*
 * Builds the scrolling index of course and unit buttons from locally stored courses, downloading
 * every course image first when that has not been done and the app is online. LoadUnits clears the
 * old buttons and scroll listeners, then adds a title button and unit buttons for each course,
 * extra units under a separate root, and one card game button. Course and unit buttons are tied to
 * the scroll so they check their visibility as the view moves. After a clear, Update polls
 * CheckIfDoneLoading every frame until every button reports doneLoading, which hides the loading
 * overlay and ends the loading screen. Scale and side margins follow the screen's orientation and
 * aspect ratio, and they are recomputed when the screen size changes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class Index : MonoBehaviour
{
    [SerializeField]
    private GameObject _studentTutorial;
    [SerializeField]
    private GameObject _studentTutorialDesktop;
    [SerializeField]
    private GameObject _teacherTutorial;
    //Contenidos
    [SerializeField] private IndexPopup _indexPopup;
    /// <summary>
    /// Fraction of the width trimmed from each side in landscape; AdjustButtonWidth picks one of
    /// these three by aspect ratio.
    /// </summary>
    [SerializeField][Header("Index adjustments according to screen size")] private float percentile_16_9 = 0.26f;
    [SerializeField] private float percentile_16_10 = 0.23f;
    [SerializeField] private float percentile_others = 0.21f;
    [SerializeField] private UnitButton _unitButtonPrefab;
    [SerializeField] private UnitButton _courseTitlePrefab;
    [SerializeField] private GameObject _cardGameButtonPrefab;
    [SerializeField] private Transform _unitsRoot;
    [SerializeField] private Transform _extraRoot;

    [SerializeField] private VerticalLayoutGroup _content;

    [SerializeField] private BookData _bookData;
    [SerializeField] private ScrollRect _scroll;

    [SerializeField] private GameObject[] _offlineDisabledButtons;

    [SerializeField]
    private Sprite[] CCNN_CourseImages;

    public string[] _defaultSectionNames;

	public static Index Inst
	{
		get;
		private set;
	}

    /// <summary>
    /// Every button LoadUnits creates. The list is created on the first ClearButtons and emptied,
    /// not replaced, on later ones.
    /// </summary>
    private List<UnitButton> _buttons;
    private RectTransform _contentTf;

    /// <summary>
    /// doneLoading and clearedButtons drive Update's polling together: polling starts after a clear
    /// and stops when every button is done.
    /// </summary>
    private bool doneLoading;
    private bool clearedButtons;

    /// <summary>
    /// Kept so ClearButtons can destroy it; LoadUnits creates a new one only while this is null.
    /// </summary>
    private GameObject CardGameButtonObject;
    
    public bool saveUnitsTextForTranslation;
    public bool saveUnitsAndPagesTitles;


	void Awake()
	{
		Inst = this;
		_contentTf = _content.GetComponent<RectTransform>();
		MobileEvents.AddOnScreenSizeChange(OnScreenSizeChange);
    }

    public void FillCourses()
    {
        // Reset so that Update polls again until the new set of buttons finishes loading.
        doneLoading = false;
        clearedButtons = false;

        CCourse[] tCourses = CCourseRetriever.GetLocalCourses();
        // When images must first be downloaded, LoadUnits runs in the download callback, after the
        // level scan below.
        if(!GlobalValues.contentDownloaded && !CCourseRetriever.Offline)
        {
            print("no descargó todo");
            CLoadContent.Inst.DownloadAllImages(tCourses, () =>
            {
                LoadUnits(tCourses);
            });
        }
        else
        {
            print("descargó todo");
            LoadUnits(tCourses);
        }


        // Scans the grade titles whose first character is a digit. Any grade below 3 turns on
        // small caps, and the highest digit becomes maxGameLevel: grades starting with 2 and 5
        // give small caps and level 5. Titles without a leading digit are skipped, and if there
        // are none the level stays 1.
        int tMaxLevel = 1;
        int tLevel = 1;
        foreach(CCourse tCourse in tCourses)
        {
          if(int.TryParse(tCourse.grade.title[0].ToString(), out tLevel))
          {
            if(tLevel < 3)
            {
              GlobalValues.SetSmallCaps(true,true);
            }if(tLevel > tMaxLevel)
            {
              tMaxLevel = tLevel;
            }
          }
        }
        GlobalValues.maxGameLevel = tMaxLevel;

      } //FillCourses

        private void LoadUnits(CCourse[] aCourses)
        {
            ClearButtons();
            int tCount;
            CCourse.Unit[] tUnits;

            //Cursos
            foreach(var course in aCourses)
            {
                tCount = 0;
                UnitButton tCourseButton = Instantiate(_courseTitlePrefab, _unitsRoot, false);
                tCourseButton.Mask = _scroll.viewport;
                tCourseButton.SetCourse(course);
                _buttons.Add(tCourseButton);
                // tCourseButton is declared inside the loop body, so each listener captures its
                // own button.
                _scroll.onValueChanged.AddListener((Vector2 aPos) =>
                {
                    tCourseButton.CheckIfVisible();   
                });
                tCourseButton.SetImage(false);
                //Unidades do curso
                for(int i = 0; i < course.units.Length; i++)
                {
                    // tCount restarts at 0 for each course, so the number passed to SetUnit is the
                    // unit's position within its course.
                    UnitButton tButton = Instantiate(_unitButtonPrefab, _unitsRoot, false);
                    tButton.Mask = _scroll.viewport;
                    tButton.SetUnit(tCount, course.units[i], course);
                    _buttons.Add(tButton);
                    _scroll.onValueChanged.AddListener((Vector2 aPos) =>
                    {
                        tButton.CheckIfVisible();
                        tButton.SetImage(false);      
                    });
                    tCount++;
                }
            }

            // Forces the layout at once so button positions are current in this same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_unitsRoot as RectTransform);

            //Extra
            tUnits = CCourseRetriever.GetLocalUnits();

            if(tUnits.Length != 0)
            {
                _extraRoot.gameObject.SetActive(true);
                tCount = 0;
                for(int i = 0; i < tUnits.Length; i++)
                {
                    // Extra units get no mask, no scroll listener and a null course.
                    UnitButton tButton = Instantiate(_unitButtonPrefab, _extraRoot, false);
                    
                    tButton.SetUnit(tCount, tUnits[i], null);
                    _buttons.Add(tButton);
                    tCount++;
                }
                LayoutRebuilder.ForceRebuildLayoutImmediate(_extraRoot as RectTransform);
            }
            else
            {
                _extraRoot.gameObject.SetActive(false);
            }
            if(CardGameButtonObject == null)
            {
            CardGameButtonObject = Instantiate(_cardGameButtonPrefab, _unitsRoot, false);
            }

            CalculateIndexScale();
            AdjustButtonWidth();

            CheckIfDoneLoading();
        }

        private void ClearButtons()
        {
            // All scroll listeners are removed together, since they belong to the buttons about to
            // be destroyed.
            _scroll.onValueChanged.RemoveAllListeners();
            if(_buttons != null)
            {
                foreach(var button in _buttons)
                {
                    // The null checks skip buttons that were already destroyed.
                    if(button != null && button.gameObject != null)
                    Destroy(button.gameObject);
                }
                _buttons.Clear();
            }
            else
                _buttons = new List<UnitButton>();
            
            Destroy(CardGameButtonObject);
            CardGameButtonObject = null;

            clearedButtons = true;

        }

        void Update()
        {
            // While buttons are still loading, the loading screen is refreshed every frame.
            if(!doneLoading && clearedButtons)
            {
                if(!CheckIfDoneLoading())
                    LoadingScreen.ForceUpdate();
            }
            
        }

        public bool CheckIfDoneLoading()
        {
            if(_buttons != null)
            {
                int tDone = 0;
                foreach(var button in _buttons)
                {
                    if(button.doneLoading)
                    {
                        tDone++;
                    }
                }
                // An empty button list also counts as done, since 0 >= 0.
                if(tDone >= _buttons.Count)
                {
                    doneLoading = true;
                    CLoadContent.Inst.HideLoading();
                    LoadingScreen.ForceUpdate();
                    LoadingScreen.DoneLoading();
                    return true;
                }

            }
            return false;
        }

        private void OnEnable()
        {
            float tSpacing = _content.spacing;
            
            // Spacing is set to 0 for one frame and restored to its original value on the next.
            _content.spacing = 0;
            GlobalValues.ExecuteNextFrame(() =>
            {
                _content.spacing = tSpacing;
            });
        }

    public void ShowTutorials()
    {
    }

    public void CalculateIndexScale()
    {
        // In landscape the content shrinks evenly by _standaloneScalePercent, so 20 gives a scale
        // of 0.8; portrait resets it to 1.
        if(Screen.width > Screen.height)
        {
            _contentTf.localScale = new Vector3(1-GlobalValues.Inst._standaloneScalePercent/100f, 1-GlobalValues.Inst._standaloneScalePercent/100f, 1);
        }
        else
        {
            _contentTf.localScale = new Vector3(1, 1, 1);
        }
    }

    public void AdjustButtonWidth()
    {
        float tPercentile = 0f;
        // A 1920x1080 screen gives 1.777, which is at least 1.7277778, so percentile_16_9 applies;
        // 1280x1024 gives 1.25 and percentile_others. Portrait screens and ratios below 1.2 keep
        // 0, so the content spans the full width.
        if(Screen.width > Screen.height)
        {
            float tScreenRatio = (float)Screen.width/Screen.height;
            if(tScreenRatio >= 1.7277778f)//16:9 
            {
                tPercentile = percentile_16_9;
            }
            else if(tScreenRatio >= 1.5500001f)//1.6:10
            {
                tPercentile = percentile_16_10;
            }
            else if(tScreenRatio >= 1.2f)//rest
            {
                tPercentile = percentile_others;
            }
        }
        // The anchors are symmetric: 0.26 places the content between 26 and 74 percent of the
        // parent's width.
        _contentTf.anchorMin = new Vector2(tPercentile, _contentTf.anchorMin.y);
        _contentTf.anchorMax = new Vector2(1-tPercentile, _contentTf.anchorMax.y);
    }


    public void ShowIndex(int aUnit, CCourse.Unit aData, CCourse aCourse)
    {
        MainMenu.Inst.SetUnit(aData, aCourse);
        // The last argument is true when the unit has exactly one section.
        _indexPopup.Show(aUnit, aData, aData.sections.Length == 1);
    }

    public void OnScreenSizeChange()
    {
        CalculateIndexScale();
        AdjustButtonWidth();
    }
    void OnDestroy()
    {
        // Removes the screen-size handler added in Awake.
        MobileEvents.RemoveOnScreenSizeChange(OnScreenSizeChange);
    }

    public Sprite CCNNCourseImage(int aGrade)
    {
        // aGrade counts from 1, so grade 1 maps to the first sprite.
        return CCNN_CourseImages[aGrade - 1];
    }
}
