/*
 * Base page for a book. Load caches the page's course data, its saved progress and its title, so
 * it must run before OnShow or OnLeave. OnShow rebuilds the book menu from the page's extra
 * contents, grows in any objects registered with ActivateOnShow, sets up the narration player and
 * resets the visit timer. ApiUpdate adds frame time to that timer, and OnLeave uploads this
 * visit's time and saves the running total. The page follows screen size changes from Awake until
 * OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TemplateBase : MonoBehaviour
{
    #region INSPECTOR FIELDS

    private const string NO_TITLE = "noTitle";
    protected const string ROTATE = "rotate";
    private const string SHOW_ROTATE = "showRotation";
    protected const string TEXT = "texto";
    protected const string IMAGE = "imagenHorizontal";
    private const string CURIOSITY = "curiosity";
    private const string DIALOGUE = "dialogue";
    private const string CHARS = "characters";
    private const string TEXTS = "texts";
    private const string COLORS = "colors";
    private const string DEEPEN = "deepen";
    private const string HELP = "help";
    private const string TEACHER_GUIDE = "teacherGuide";
    private const string PUNCTUATION = "punctuation";
    protected const int BUTTON_HEIGHT = 200;
    public const string PROGRESSION = "progression";

    /// <summary>
    /// Title screen.
    /// </summary>
    [SerializeField]
    protected Text title;

    /// <summary>
    /// Used only when the legacy title Text is not assigned.
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI _tmpTitle;
    #endregion

    [SerializeField]
    private float _activateTime = 0.3f;
    [SerializeField]
    private float _delayTime = 0.4f;

    /// <summary>
    /// Title of page.
    /// </summary>
    public string pageTitle;

    /// <summary>
    /// Data of page.
    /// </summary>
    protected SaveData.PageData _pageData;

    /// <summary>
    /// Data cached in loading.
    /// </summary>
    protected CCourse.Page _data;

    /// <summary>
    /// Data of page.
    /// </summary>
    public CCourse.Page Data { get { return _data; } }

    /// <summary>
    /// Number of the page used.
    /// </summary>
    public int Page { get; private set; }

    /// <summary>
    /// The entry used for this page.
    /// </summary>
    public int Progression { get; private set; }
    
    /// <summary>
    /// Reset to false on every Load.
    /// </summary>
    protected bool _buttonsActive;

    [SerializeField]
    protected bool _rotate;

    [SerializeField]
    protected bool _showRotationPrompt;

    [SerializeField]
    private bool _touch;

    [SerializeField]
    private Canvas _canvas;

    /// <summary>
    /// Seconds spent on the page since the last OnShow, accumulated by ApiUpdate.
    /// </summary>
    private float _timeSpent;

    /// <summary>
    /// Loading status of page.
    /// </summary>
    public virtual bool DoneLoading { get; protected set; }

    public virtual bool rebuiltLayoutAlready { get; protected set; } = false;

    public bool hasNarration { get { return narrationClip != null; } }

    /// <summary>
    /// Searches the children on every access and returns null when no NarrationElement exists, so
    /// each use of hasNarration repeats the lookup.
    /// </summary>
    public AudioClip narrationClip {
        get {
            NarrationElement tEle = GetComponentInChildren<NarrationElement>();
            if (tEle == null) return null;
            return tEle.GetClip();
        }
    }

    /// <summary>
    /// Filled by ActivateOnShow and never cleared here, so the registered objects animate again on
    /// every OnShow.
    /// </summary>
    private List<RectTransform> _activateObjects;

    /// <summary>
    /// Reference comparison with the page the book reports as current.
    /// </summary>
    public bool IsCurrentPage { get { return CBook.Inst.GetCurrentPage() == this; } }

    protected virtual void Awake() {
        MobileEvents.AddOnScreenSizeChange(OnScreenSizeChange);

        _activateObjects = new List<RectTransform>();
    }

    protected virtual void OnDestroy() {
        MobileEvents.RemoveOnScreenSizeChange(OnScreenSizeChange);
    }

    /// <summary>
    /// Loads a page.
    /// </summary>
    /// <param name="aPage">Number of page.</param>
    /// <param name="aData">Loaded data.</param>
    public virtual void Load(int aPage, CCourse.Page aData, int aProgression) {
        // Subclasses set this back to true once their own loading finishes, as GameContent does at
        // the end of its Load.
        DoneLoading = false;

        // Saved progress is looked up by the current unit id and the page id.
        _pageData = SaveData.Inst.GetData(GlobalValues.currentUnit.id, aData.id);
        _data = aData;
        pageTitle = aData.title;

        if (title != null) {
            title.text = pageTitle;
            GlobalValues.BookData.titleFont.Apply(title);
        } else if (_tmpTitle != null) {
            _tmpTitle.text = pageTitle;
            GlobalValues.BookData.titleFont.Apply(_tmpTitle);
            _tmpTitle.gameObject.SetActive(false);
            GlobalValues.ExecuteNextFrame(() => {
                _tmpTitle.gameObject.SetActive(true);
                _tmpTitle.ForceMeshUpdate();
            });
        }

        Page = aPage;
        _buttonsActive = false;
        Progression = aProgression;
    }

    public virtual void ApiUpdate() {
        _timeSpent += Time.deltaTime;
    }
    
    public virtual void OnShow() {
        DropMenu.Inst.SetPage(this);

        CBookMenu.Inst.Clear();
        // Only extra types that ActivityButtons allows get a menu button. Of those, only types
        // listed in CCourse.POPUPS get a callback that opens the help for that entry, and each
        // lambda captures its own tExtra.
        foreach (CCourse.ExtraContent tExtra in _data.extraContents) {
            if (ActivityButtons.Inst.CanUseButton(tExtra.type)) {
                CBookMenuButton tButton = CBookMenu.Inst.GetButton(tExtra.type);
                if(tButton != null && ListUtils.Contains(CCourse.POPUPS, tExtra.type)) {
                    tButton.SetCallback(() => {
                        ActivityButtons.Inst.ShowHelp(tExtra);
                    });
                }
            }
        }

        CBookMenu.Inst.SortContent();

        // The grow-in animation runs only when objects were registered.
        if (_activateObjects.Count > 0) {
            StartCoroutine(ActivateRoutine());
        }

        if (!_pageData.seenOnce) {
            _pageData.seenOnce = true;
        }

        // Lets subclasses lay out for the current screen every time the page is shown.
        OnScreenSizeChange();

        if (hasNarration) {
            CBook.Inst.narrationPlayer.SetClip(narrationClip);
            GlobalValues.ExecuteNextFrame(() => {
                CBook.Inst.narrationPlayer.Show();
            });
        } else {
            // With no narration found yet, the check is repeated one frame later, because children
            // may appear after showing. If there is still none, the clip is cleared and the player
            // is hidden a further frame later.
            GlobalValues.ExecuteNextFrame(() => {
                if (hasNarration) {
                    CBook.Inst.narrationPlayer.SetClip(narrationClip);
                    GlobalValues.ExecuteNextFrame(() => {
                        CBook.Inst.narrationPlayer.Show();
                    });
                } else {
                    CBook.Inst.narrationPlayer.SetClip(null);
                    GlobalValues.ExecuteNextFrame(() => {
                        CBook.Inst.narrationPlayer.Hide(false);
                    });
                }

            });
        }

        // The timer restarts here, so the next OnLeave reports only this visit.
        _timeSpent = 0;
    }
    
    public virtual void OnLeave() {
        CBook.Inst.narrationPlayer.Stop();
        
        // The uploaded clone carries only this visit's time. The local _pageData keeps the
        // accumulated total, which Save then stores.
        SaveData.PageData tPageData = _pageData.Clone();

        tPageData.timeSpent = _timeSpent;

        SaveData.UploadPageData(GlobalValues.currentUnit.id, _data.id, tPageData);

        _pageData.timeSpent += _timeSpent;

        Save();
    }

    public virtual void OnScreenSizeChange() {}

    public virtual void StopInteractions() {}

    public virtual void ResumeInteractions() { }

    /// <summary>
    /// Saves progress.
    /// </summary>
    protected void Save() {
        SaveData.Inst.SetData(GlobalValues.currentUnit.id, _data.id, _pageData);
        GlobalValues.Save();
    }
    
    public void ActivateOnShow(RectTransform aObj) {
        aObj.gameObject.SetActive(false);
        _activateObjects.Add(aObj);
    }

    /// <summary>
    /// Waits _delayTime, then activates all objects and waits a frame for layout to settle. It
    /// records each object's height, collapses it to zero height and zero Y scale, and grows it
    /// back over _activateTime. For example, with _activateTime 0.3, at tTime 0.15 an object of
    /// height 200 is 100 tall with Y scale 0.5.
    /// </summary>
    private IEnumerator ActivateRoutine() {
        yield return new WaitForSeconds(_delayTime);

        float tTime = 0;

        float[] tHeights = new float[_activateObjects.Count];

        //PRIMERO PASAR TODO A EMERGER
        foreach (RectTransform tObj in _activateObjects) {
            tObj.gameObject.SetActive(true);
        }

        yield return null;

        for (int a = 0; a < _activateObjects.Count; a++) {
            RectTransform tObj = _activateObjects[a];
            tHeights[a] = tObj.sizeDelta.y;
            // Keeps the width and sets the height to zero.
            tObj.sizeDelta = Vector2.right * tObj.sizeDelta.x;
            // Scale becomes (1, 0, 1), which flattens only the Y axis.
            tObj.localScale = Vector3.right + Vector3.forward;
        }

        yield return null;

        while (tTime < _activateTime) {
            for (int a = 0; a < _activateObjects.Count; a++) {
                RectTransform tObj = _activateObjects[a];
                tObj.sizeDelta = Vector2.right * tObj.sizeDelta.x + Vector2.up * Mathf.Lerp(0, tHeights[a], tTime / _activateTime);
                tObj.localScale = Vector3.right + Vector3.forward + Vector3.up * tTime / _activateTime;

            }
            tTime += Time.deltaTime;
            yield return null;
        }

        // The loop usually exits before reaching ratio 1, so the exact heights and unit scale are
        // restored here.
        for (int a = 0; a < _activateObjects.Count; a++) {
            RectTransform tObj = _activateObjects[a];
            tObj.sizeDelta = Vector2.right * tObj.sizeDelta.x + Vector2.up * tHeights[a];
            tObj.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Affects the book's shadow only while this page is the current one.
    /// </summary>
    public void HideBottomShadow() {
        if(IsCurrentPage)
            CBook.Inst.HideBottomShadow();
    }

    public void ShowBottomShadow() {
        if (IsCurrentPage)
            CBook.Inst.ShowBottomShadow();
    }

    /// <summary>
    /// Use only when layout of page is changed after load.
    /// </summary>
    public virtual void RebuildLayout() { }

    /// <summary>
    /// Get canvas to set in book.
    /// </summary>
    /// <returns></returns>
    public Canvas Canvas() {
        return _canvas;
    }

    public int GetPageID() {
        return _data.id;
    }

    /// <summary>
    /// The default adds nothing and returns the creator unchanged.
    /// </summary>
    public virtual PDFCreator CreatePDF(PDFCreator aCreator) {
        return aCreator;
    }
}
