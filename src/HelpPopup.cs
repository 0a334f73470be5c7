/*
 * Shows one-time help popups, at most one at a time, and remembers in PlayerPrefs which ones were
 * dismissed. A popup shows on start or enable if no other popup in its list is shown and its pref
 * key is still 0. Dismissing it through the bound button, or on a screen size change when enabled,
 * stores 1 under the key and scales the popup out. It then opens the next popup whose parent is
 * active and which was not dismissed. Popups share their order through the list from SetPopupList
 * or from a scene search in Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HelpPopup : MonoBehaviour {
    [SerializeField] private string _prefName = "help";
    [SerializeField] private float _transitionTime = 0.3f;
    [SerializeField] private Button _boundButton;
    [SerializeField] private bool _triggerRotation;

    public bool Shown { get; private set; }

	private HelpPopup[] _popups;

    public Button BoundButton
    {
        // Assigning a button also attaches OnAction to it at once.
        set { _boundButton = value; BindAction(); }
    }

    public void SetPopupList(HelpPopup[] aList)
    {
        _popups = aList;
    }

    void Start()
    {
        Shown = false;
        // With no list supplied, the popup searches the scene and checks itself. With a list
        // supplied, CheckShow runs from OnEnable.
        if (_popups == null)
        {
            _popups = GameObject.FindObjectsOfType<HelpPopup>();
            CheckShow();
        }
    }

    void OnEnable()
    {
        CheckShow();
    }

    public void CheckShow()
    {
        // On the first OnEnable, before Start, the list is usually still null, so the check waits
        // for Start.
        if (_popups == null) return;
        
        foreach (HelpPopup popup in _popups)
        {
            if (popup != this && popup.Shown)
            {
                gameObject.SetActive(false);
                return;
            }
        }

        if (Available())
        {
            Show(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void BindAction()
    {
        if (_boundButton != null)
        {
            // Removing before adding keeps repeated binds from registering OnAction twice.
            _boundButton.onClick.RemoveListener(OnAction);
            _boundButton.onClick.AddListener(OnAction);
        }
    }

    void OnDestroy()
    {
        MobileEvents.RemoveOnScreenSizeChange(OnAction);
    }

    private void Show(bool instant)
    {
        this.gameObject.SetActive(true);
        BindAction();
        if (_triggerRotation)
        {
            MobileEvents.AddOnScreenSizeChange(OnAction);
        }
        // An instant show leaves the current scale unchanged.
        if(!instant)
            StartCoroutine(ShowRoutine());
        Shown = true;
    }

    private IEnumerator ShowRoutine()
    {
        // Unscaled time lets the animation run while time scale is zero. With a 0.3 second
        // transition, the scale is 0.5 at 0.15 seconds, and the last step snaps it to exactly one.
        for (float time = 0; time < _transitionTime; time += Time.unscaledDeltaTime)
        {
            transform.localScale = Vector3.one * (time / _transitionTime);
            yield return null;
        }
        transform.localScale = Vector3.one;
    }

    private IEnumerator Hide()
    {
        for (float time = 0; time < _transitionTime; time += Time.unscaledDeltaTime)
        {
            transform.localScale = Vector3.one * (1 - (time / _transitionTime));
            yield return null;
        }
        this.gameObject.SetActive(false);
    }

    public bool Available()
    {
        // A missing key reads as 0, so a popup counts as available until it has been dismissed
        // once.
        return PlayerPrefs.GetInt(_prefName, 0) == 0;
    }

    public void OnAction()
    {
        // Unity's overloaded equality makes a destroyed popup compare equal to null, which guards
        // the screen-size callback.
        if (this == null) return;
        PlayerPrefs.SetInt(_prefName, 1);
        PlayerPrefs.Save();

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(Hide());
        }
        else
        {
            gameObject.SetActive(false);
        }

		// This popup is also in the list, but it was just marked dismissed, so it cannot reopen
		// itself.
		for(int i = 0; i < _popups.Length; ++i)
		{
			HelpPopup popup = _popups[i];
			if (popup.transform.parent.gameObject.activeInHierarchy && popup.Available())
			{
				popup.Show(false);
				return;
			}
		}

		// Bindings are removed only when no further popup opens.
		if (_boundButton != null)
		{
			_boundButton.onClick.RemoveListener(OnAction);
		}
		MobileEvents.RemoveOnScreenSizeChange(OnAction);
	}
}
