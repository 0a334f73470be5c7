using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TabbedContent : MonoBehaviour {

    #region INSPECTOR
    /// <summary>
    /// Transition time for each tab.
    /// </summary>
    [SerializeField]
    private float _transitionTime = 0.2f;
    /// <summary>
    /// Waiting scale of the tab.
    /// </summary>
    [SerializeField]
    private float _waitScale = 0.8f;

    /// <summary>
    /// Init proportion of titles panel.
    /// </summary>
    [SerializeField]
    [Range(0, 1)]
    private float _titlesProp = 0.935f;

    /// <summary>
    /// Content of tab's struct.
    /// </summary>
    [SerializeField]
    private RectTransform _content;
    /// <summary>
    /// Config of tabs.
    /// </summary>
    [SerializeField]
    private TabsConfig _tabsConfig;
    /// <summary>
    /// Tabs associated to GameObjects and titles.
    /// </summary>
    [SerializeField]
    private Tab[] _tabs;
    /// <summary>
    /// Titles object.
    /// </summary>
    [SerializeField]
    private RectTransform _titles;

    private RectTransform[] _tabTransforms;

    /// <summary>
    /// Individuate tab mode or LayoutGroup Mode.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private bool _tabMode;
    #endregion

    #region MEMBERS

    /// <summary>
    /// Tab selected.
    /// </summary>
    private int _selected;

    private float _verticalRatio;

    private Canvas _canvas;
    private CanvasScaler _canvasScaler;

    /// <summary>
    /// Initial anchored position of displayig tab.
    /// </summary>
    private Vector2 _startAnchoredPos;
    /// <summary>
    /// Initial size delta of displayig tab.
    /// </summary>
    private Vector2 _startSizeDelta;

    /// <summary>
    /// Position when started showing .
    /// </summary>
    private Vector2 _fromPos;
    /// <summary>
    /// Transition target.
    /// </summary>
    private Vector2 _target;

    /// <summary>
    /// Current moving tab.
    /// </summary>
    private RectTransform _movingTab;
    /// <summary>
    /// Current scaling tab (previous of target tab).
    /// </summary>
    private RectTransform _scalingTab;

    private Action _onTabMode;

    public Action<int> onChangeTab;
    #endregion

    /// <summary>
    /// Swipe behaviour states.
    /// </summary>
    private enum State { IDLE, SAMPLING, DRAGGING, RETURNING, TRANSITION }
    /// <summary>
    /// Current state of behaviour.
    /// </summary>
    private State _state;
    /// <summary>
    /// Time in current state.
    /// </summary>
    private float _timeState;


    /// <summary>
    /// Tab button and content;
    /// </summary>
    [Serializable]
    public class Tab {
        /// <summary>
        /// Object containin page content.
        /// </summary>
        public GameObject obj;
        /// <summary>
        /// Button of tab.
        /// </summary>
        public Button title;
        /// <summary>
        /// Renderer of tab button.
        /// </summary>
        public Image renderer;
    }


    #region SERVICE METHODS
    private void Awake() {
        GetTabs();

        //Instantiate tab contents.
        for (int a = 0; a < _tabsConfig.tabs.Length; a++) {
            Instantiate(_tabsConfig.tabs[a].content, _tabs[a].title.transform, false);
        }
    }

    public void Start() {
        MobileEvents.AddOnScreenSizeChange(OnScreenSizeChange);

        OnScreenSizeChange();
    }


    private void OnDestroy() {
        MobileEvents.RemoveOnScreenSizeChange(OnScreenSizeChange);
    }

    #endregion


    private void GetTabs() {
        _tabTransforms = new RectTransform[_tabsConfig.tabs.Length];
        for (int a = 0; a < _tabsConfig.tabs.Length; a++) {
            _tabTransforms[a] = _tabs[a].obj.GetComponent<RectTransform>();
        }
    }

    /// <summary>
    /// Change the state.
    /// </summary>
    /// <param name="aState">New state.</param>
    private void SetState(State aState) {
        _state = aState;
        _timeState = 0;
        switch (_state) {
            case State.SAMPLING:
                _fromPos = CTouchInputControl.GetOneTouchPos();
                break;
            case State.DRAGGING:
                //NOTHING
                break;
            case State.TRANSITION:
                _fromPos = _movingTab.anchoredPosition;
                _target = _startAnchoredPos - Vector2.up * Screen.height * _verticalRatio;
                break;
            case State.RETURNING:
                _fromPos = _movingTab.anchoredPosition;
                break;
        }
    }

    public void ApiUpdate() {
        if (_tabMode) {
            switch (_state) {
                case State.IDLE:
                    //NOTHING
                    break;

                case State.TRANSITION:
                    if (_timeState <= _transitionTime) {
                        float tRatio = _timeState / _transitionTime;

                        _movingTab.anchoredPosition = Vector3.Lerp(_fromPos, _target, tRatio);
                        _scalingTab.localScale = Vector3.Lerp(Vector3.one * _waitScale, Vector3.one, tRatio);
                    } else {
                        _movingTab.anchoredPosition = _startAnchoredPos;
                        _movingTab.sizeDelta = _startSizeDelta;
                        _scalingTab.localScale = Vector3.one;

                        _selected++;
                        if (_selected >= _tabTransforms.Length) _selected = 0;
                        SelectTab(_selected);
                        SetState(State.IDLE);
                        return;
                    }
                    break;

                case State.RETURNING:

                    if (_timeState <= _transitionTime) {
                        _movingTab.anchoredPosition = Vector3.Lerp(_fromPos, _startAnchoredPos, _timeState / _transitionTime);
                    } else {
                        _movingTab.anchoredPosition = _startAnchoredPos;
                        _movingTab.sizeDelta = _startSizeDelta;

                        SetState(State.IDLE);
                        return;
                    }

                    break;
            }

            _timeState += Time.deltaTime;
        }
    }

    #region ON SCREEN SIZE CHANGE

    /// <summary>
    /// Callback on screen size change.
    /// </summary>
    private void OnScreenSizeChange() {
        if (_canvas == null) {
            _canvas = GetComponentInParent<Canvas>();
            _canvasScaler = _canvas.GetComponent<CanvasScaler>();
        }
        _verticalRatio = _canvasScaler.referenceResolution.y / Screen.height;

        if (Screen.width < Screen.height) UseTabs();
        else UseLayoutGroup();

    }

    /// <summary>
    /// Switch to tab mode.
    /// </summary>
    public void UseTabs() {
        _tabMode = true;

        _titles.gameObject.SetActive(true);

        _titles.anchorMin = Vector2.up * _titlesProp;
        _titles.anchorMax = Vector2.one;

        _content.anchorMin = Vector2.zero;
        _content.anchorMax = Vector2.right + Vector2.up * _titlesProp;

        if (_tabTransforms == null || _tabTransforms.Length == 0) GetTabs();

        for (int a = 0; a < _tabsConfig.tabs.Length; a++) {
            RectTransform tEle = _tabTransforms[a];
            tEle.anchorMin = Vector2.zero;
            tEle.anchorMax = Vector2.one;
        }

        StartCoroutine(SetTabNextFrame(_selected));

        if (_onTabMode != null) _onTabMode();
    }

    /// <summary>
    /// Switch to layout group.
    /// </summary>
    public void UseLayoutGroup() {
        _titles.gameObject.SetActive(false);

        _content.anchorMin = Vector2.zero;
        _content.anchorMax = Vector2.one;

        if (_tabTransforms == null || _tabTransforms.Length == 0) GetTabs();

        float tRatio = 1f / _tabTransforms.Length;

        for (int a = 0; a < _tabTransforms.Length; a++) {
            RectTransform tAct = _tabTransforms[a];
            tAct.localScale = Vector3.one;
            tAct.SetSiblingIndex(a);
            tAct.anchorMax = Vector2.up + Vector2.right * tRatio * (a + 1);
            tAct.anchorMin = Vector2.right * tRatio * a;
        }
        _tabMode = false;
    }

    #endregion

    /// <summary>
    /// Select a tab directly.
    /// </summary>
    /// <param name="aTab">Tab index.</param>
    public void SelectTab(int aTab) {
        _selected = aTab;
        if (_tabMode) {
            TabsConfig.Tab tTab;

            for (int a = 0; a < _selected; a++) {
                _tabTransforms[a].localScale = Vector3.one * _waitScale;

                tTab = _tabsConfig.tabs[a];
                _tabs[a].renderer.sprite = tTab.normalSprite;
            }

            if (_selected > 0) _scalingTab = _tabTransforms[_selected - 1];
            else if (_selected < _tabTransforms.Length - 1) _scalingTab = _tabTransforms[_selected + 1];
            _scalingTab.SetAsLastSibling();

            _movingTab = _tabTransforms[_selected];
            _movingTab.SetAsLastSibling();
            _movingTab.localScale = Vector3.one;
            _startAnchoredPos = _movingTab.anchoredPosition;
            _startSizeDelta = _movingTab.sizeDelta;

            tTab = _tabsConfig.tabs[_selected];
            _tabs[_selected].renderer.sprite = tTab.selectedSprite;

            for (int a = _selected + 1; a < _tabsConfig.tabs.Length; a++) {
                _tabTransforms[a].localScale = Vector3.one * _waitScale;

                tTab = _tabsConfig.tabs[a];
                _tabs[a].renderer.sprite = tTab.normalSprite;
            }

            if (onChangeTab != null) onChangeTab(_selected);
        }
    }

    /// <summary>
    /// Changes <see cref="TabbedContent"/> to a given tab.
    /// </summary>
    /// <param name="aTab"></param>
    public void SwitchTo(int aTab) {
        // The transition ends on the tab after _selected.
        if (_selected != aTab) { _selected = aTab - 1; SwitchTabs(); }
    }

    /// <summary>
    /// Callback to switch tabs.
    /// </summary>
    public void SwitchTabs() {
        SetState(State.TRANSITION);
    }

    private void GetTouchPos(out Vector2 aPos) {
        aPos = CTouchInputControl.GetOneTouchPos() * _verticalRatio;
    }

    /// <summary>
    /// Selects the default tab.
    /// </summary>
    /// <returns></returns>
    private IEnumerator SetTabNextFrame(int aTab) {
        //Wait one frame to retrieve content data bounds.
        yield return null;

        SelectTab(aTab);

    }

    /// <summary>
    /// Get current tab.
    /// </summary>
    /// <returns></returns>
    public int GetTab() {
        return _selected;
    }

    public bool TabMode() {
        return _tabMode;
    }

    public void SetOnTabMode(Action aCallback) {
        _onTabMode = aCallback;
    }
}
