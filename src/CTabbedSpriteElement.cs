/*
 * Shows one picture with a grid of coloured tab buttons beneath it, each button switching the
 * picture to its own image. Slot 0 of _sprites holds the node's own src, and slots 1..n hold the
 * images of the child button nodes in document order, loaded concurrently and tracked in a
 * parallel done array. Once every slot is done, OnDone lays out the grid and image area and shows
 * slot 0. CTabSprite buttons call back into Show with their slot index, and Show toggles between
 * that image and the base one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HtmlAgilityPack;

public class CTabbedSpriteElement : TextElement {
    [SerializeField]
    private Image _image;
    [SerializeField]
    private GridLayoutGroup _buttonsGrid;
    [SerializeField]
    private CTabSprite _buttonPref;

    private Sprite[] _sprites;
    private CTabSprite[] _buttons;

    private int _curIndex;

    public override void SetText(HtmlNode aNode, XMLInterpreter aInterpreter) {
        DoneLoading = false;
        List<HtmlNode> tButtons = new List<HtmlNode>();
        foreach (HtmlNode item in aNode.ChildNodes) {
            if (item.Name == "button") {
                tButtons.Add(item);
            }
        }



        // One slot more than there are buttons, because slot 0 is the base image shown when no tab
        // is selected.
        _sprites = new Sprite[tButtons.Count + 1];
        // Entries without a src are marked done at once, so the load callbacks and the final check
        // agree on when everything is ready.
        bool[] tDone = new bool[_sprites.Length];


        HtmlAttribute tAttrib = aNode.Attributes["src"];
        if (tAttrib != null) {
            GlobalValues.GetImage(tAttrib.Value, (Sprite aSprite) => {
                _sprites[0] = aSprite;
                tDone[0] = true;

                if (ListUtils.AllTrue(tDone)) {
                    OnDone();
                }
            }, false);
        }
        else {
            tDone[0] = true;
        }


        int tCont = 1;

        _buttons = new CTabSprite[tButtons.Count];
        foreach (HtmlNode item in tButtons) {
            // Copied per iteration so each load callback writes to its own slot rather than the
            // loop's last value.
            int tInd = tCont;
            CTabSprite tButton = Instantiate(_buttonPref, _buttonsGrid.transform, false);
            _buttons[tInd - 1] = tButton;

            tAttrib = item.Attributes["src"];
            if (tAttrib != null) {
                GlobalValues.GetImage(tAttrib.Value, (Sprite aSprite) => {
                    _sprites[tInd] = aSprite;
                    tDone[tInd] = true;

                    if (ListUtils.AllTrue(tDone)) {
                        OnDone();
                    }
                }, false);
            }
            else {
                tDone[tInd] = true;
            }

            tAttrib = item.Attributes["color"];
            // Buttons without a color attribute stay cyan.
            Color tCol = Color.cyan;
            if (tAttrib != null) {
                ColorUtility.TryParseHtmlString(tAttrib.Value, out tCol);
            }

            tButton.SetText(item.InnerText, tInd, tCol, this);

            tCont++;
        }

        // Covers the case where nothing had to be loaded, so no callback would ever call OnDone.
        if (ListUtils.AllTrue(tDone)) {
            OnDone();
        }
    }

    void OnDone () {
        DoneLoading = true;

        // Half-width cells put the buttons in two columns; the number of rows is the button count
        // divided by 2, rounded up. Example: 4 buttons, cell height 50 and spacing 10 give 2 x 60 - 10 = 110.
        _buttonsGrid.cellSize = new Vector2(_transform.rect.width * 0.5f, _buttonsGrid.cellSize.y);

        int listsSize = (_buttons.Length + 1) / 2;
        float newHeight = (_buttonsGrid.cellSize.y + _buttonsGrid.spacing.y) * (listsSize) - _buttonsGrid.spacing.y;

        float tMinWidth = _transform.rect.width;

        if (Screen.height / _canvas.scaleFactor < tMinWidth)
            tMinWidth = Screen.height / _canvas.scaleFactor;

        float tRatio = -1;

        for (int i = 0; i < _sprites.Length; i++) {
            Sprite item = _sprites[i];
            if (item != null) {
                if (item.rect.width < tMinWidth) {
                    tMinWidth = item.rect.width;
                    tRatio = item.rect.width / item.rect.height;
                }
                else if (tRatio < 0) {
                    tRatio = item.rect.width / item.rect.height;
                }
            }
        }

        if (tRatio <= 0)
            tRatio = 1;

        // The image height is worked out as in the sequence element, the base image counted too, and
        // the grid height is added below it.
        _transform.sizeDelta = new Vector2(_transform.sizeDelta.x, tMinWidth / tRatio + newHeight);


        RectTransform tImageTransform = _image.transform as RectTransform;
        // Raises the image's bottom edge so it sits above the button grid.
        tImageTransform.offsetMin = new Vector2(0, newHeight);


        RectTransform tGridTransform = _buttonsGrid.transform as RectTransform;
        tGridTransform.sizeDelta = new Vector2(0, newHeight);

        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent as RectTransform);

        Show(0);
    }

    /// <summary>
    /// Pressing the selected tab again returns to the base image in slot 0; any other index selects
    /// that tab. Button i shows slot i + 1, so every other button is tinted off while the chosen
    /// one keeps its full colour.
    /// </summary>
    public void Show (int aIndex) {
        if (_curIndex == aIndex) {
            _curIndex = 0;
        }
        else {
            _curIndex = aIndex;
        }

        _image.sprite = _sprites[_curIndex];

        if (_curIndex == 0) {
            for (int i = 0; i < _buttons.Length; i++) {
                _buttons[i].SetOff(false);
            }

            return; // return so we don't iterate through the code below (which would be a waste of processes)
        }

        for (int i = 0; i < _curIndex - 1; i++) {
            _buttons[i].SetOff(true);
        }

        _buttons[_curIndex - 1].SetOff(false);


        for (int i = _curIndex; i < _buttons.Length; i++) {
            _buttons[i].SetOff(true);
        }
    }
}
