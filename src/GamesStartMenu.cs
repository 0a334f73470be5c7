/*
 * Builds the activity list for the current unit and shows the unit's star rating. Start creates
 * one GameButton per entry in GlobalValues.GamesList, with a separator between neighbouring
 * buttons but none after the last, keeps the buttons in _buttonList, then rebuilds the layout and
 * resets the scroll content. Reload refreshes the same buttons and stars without creating new
 * objects, so it only works after Start has run.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;
using System;

public class GamesStartMenu : MonoBehaviour
{
    [SerializeField]
    private RectTransform _root;
    [SerializeField]
    private GameObject _gameButton;
    [SerializeField]
    private GameObject _separator;
    [SerializeField]
    private Image[] _unitStars;
    [SerializeField]
    private Sprite _emptyStar;
    [SerializeField]
    private Sprite _wholeStar;
    [SerializeField]
    private ScrollRect _scrollView;

    private GameButton[] _buttonList;

    System.Collections.IEnumerator Start()
    {
        _buttonList = new GameButton[GlobalValues.GamesLength];
        // The loop stops one short so separators go only between buttons. The final button is
        // created after the loop.
        for (int i = 0; i < GlobalValues.GamesLength - 1; i++)
        {
            var aData = GlobalValues.GamesList[i];

            var aObj = Instantiate(_gameButton, _root, false);
            var aGame = aObj.GetComponent<GameButton>();
            aGame.Load(aData, i);
            _buttonList[i] = aGame;

            if (_separator != null)
            {
                var aSep = Instantiate(_separator, _root, false);
            }
        }

        var aData2 = GlobalValues.GamesList[GlobalValues.GamesLength - 1];
        var aObj2 = Instantiate(_gameButton, _root, false);
        var aGame2 = aObj2.GetComponent<GameButton>();
        aGame2.Load(aData2, GlobalValues.GamesLength - 1);
        _buttonList[GlobalValues.GamesLength - 1] = aGame2;

        // Each activity is worth up to 3 points. The ratio of the unit's saved score to that
        // maximum is clamped to 0..1 and scaled to 0..3 stars, rounding down. For example, 4
        // activities give a maximum of 12, and a score of 9 gives 0.75 * 3 = 2.25, which is 2
        // stars.
        float aMaxPossibleScore = GlobalValues.GamesLength * 3;
        int aStarCount = Mathf.FloorToInt((Mathf.Clamp01(CGameSave.Inst.UnitScore(GlobalValues.currentUnit.id) / aMaxPossibleScore) * 3));
        for (int i = 0; i < aStarCount; i++)
        {
            _unitStars[i].sprite = _wholeStar;
        }
        for (int i = aStarCount; i < _unitStars.Length; i++)
        {
            _unitStars[i].sprite = _emptyStar;
        }
        // The layout rebuild runs a frame after the buttons are instantiated. The scroll reset
        // runs a frame after that, on the rebuilt content.
        yield return null;
        LayoutRebuilder.ForceRebuildLayoutImmediate(_root);
        yield return null;
        try
        {
            // Keeps the content's x position and sets y to 0.
            _scrollView.content.anchoredPosition =  Vector2.right * _scrollView.content.anchoredPosition.x;
        }catch(Exception e)
        {

        }

    }

    public void Reload()
    {
        for (int i = 0; i < _buttonList.Length; i++)
        {
            var aData = GlobalValues.GamesList[i];
            _buttonList[i].Load(aData, i);
        }
        float aMaxPossibleScore = GlobalValues.GamesLength * 3;
        int aStarCount = Mathf.FloorToInt((Mathf.Clamp01(CGameSave.Inst.UnitScore(GlobalValues.currentUnit.id) / aMaxPossibleScore) * 3));
        for (int i = 0; i < aStarCount; i++)
        {
            _unitStars[i].sprite = _wholeStar;
        }
        for (int i = aStarCount; i < _unitStars.Length; i++)
        {
            _unitStars[i].sprite = _emptyStar;
        }
    }

    private void OnDestroy()
    {
    }

    void OnScreenSizeChange()
    {
        StartCoroutine(CheckForScroll());
    }

    private System.Collections.IEnumerator CheckForScroll()
    {
        _scrollView.enabled = true;
        // The view is enabled and sent to the bottom. After three frames it stays enabled only if
        // the vertical scrollbar's object is active.
        _scrollView.verticalNormalizedPosition = 0;
        yield return null;
        yield return null;
        yield return null;
        _scrollView.enabled = _scrollView.verticalScrollbar.gameObject.activeSelf;
    }
}
