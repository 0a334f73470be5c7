/*
 * Builds one numbered icon per page inside the scroll content and sends icon clicks and scroll
 * stops to CBook.Inst.ChangePage with a zero-based page index.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class CPageScrollController : MonoBehaviour
{
    [SerializeField]
    private ScrollControl _control;

    [SerializeField]
    private GameObject _pageIconPref;


    /// <summary>
    /// Appends icons without removing existing ones; labels are one-based, so page 0 shows "1".
    /// </summary>
    public void SetPages(int aLength) {
        for (int i = 0; i < aLength; i++) {
            var tInstance = Instantiate(_pageIconPref, _control.Content, false);
            tInstance.GetComponentInChildren<TextMeshProUGUI>().text = (i + 1).ToString();
            // Copied so each listener keeps its own page index.
            int tPage = i;
            tInstance.GetComponent<Button>().onClick.AddListener(() => {
                CBook.Inst.ChangePage(tPage);
            });
        }
        _control.Select(0, true);
    }

    public void OnScrollStop() {
        CBook.Inst.ChangePage(_control.GetCurrentSelected());
    }

    public void SelectPage(int aPage){
        _control.Select(aPage, true);
    }

    public void EnableScrolling() {
        _control.enabled = true;
    }

    public void DisableScrolling(){
        _control.enabled = false;
    }
}
