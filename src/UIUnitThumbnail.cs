/*
 * Shows one course unit as a clickable thumbnail. SetUnit stores the unit and its unit/course ID
 * pair, writes a shortened title and starts loading the first image of the unit's first page.
 * Clicks go to the owning UIUnitList, which decides what is selected and calls SetNewState. The
 * state only switches the highlight image on or off.
 */
using static CCourse;
using System.Collections.Generic;
using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class UIUnitThumbnail : MonoBehaviour
{
    /// <summary>
    /// Width passed to GlobalValues.GetScaledImagePath when asking for a downsized copy of the unit
    /// image.
    /// </summary>
    public const int ThumbnailWidth = 388;

    [Header("Assets")]
    public RectTransform rectContainer;
    public Image imageThumbnail;
    public Image imageSelected;
    public TextMeshProUGUI textTitle;
    public Button buttonUnit;
    public UIUnitList sourceList;

    private Unit source;
    private UIUnitList.UnitID sourceID;
    private UnitThumbnailState state;


    public UnitThumbnailState State
    {
        get
        {
            return state;
        }
    }
    public Unit Source
    {
        get
        {
            return source;
        }
    }
    public UIUnitList.UnitID SourceID
    {
        get
        {
            return sourceID;
        }
    }


    #region Public

    public void SetUnit(Unit unit, int courseID)
    {
        this.source = unit;

        this.sourceID = new UIUnitList.UnitID(unit.id, courseID);

        string title = unit.title;

        // Titles over 45 characters keep their first 45 and gain "...", so a 60-character title
        // becomes 48 characters.
        if(title.Length > 45)
        {
            title = title.Substring(0, 45);

            title =title + "...";
        }

        this.textTitle.text = title;

        LoadThumbnail();
    }

    public void ClickUnit()
    {
        sourceList.ClickUnit(this);
    }

    public void SetNewState(UnitThumbnailState newState)
    {
        // A call with the current state returns early, so the highlight only changes on a real
        // state change.
        if (this.state == newState) return;

        this.state = newState;
        switch (state)
        {
            case UnitThumbnailState.Default:
                AnimationDeselected();
                break;
            case UnitThumbnailState.Selected:
                AnimationSelected();
                break;
        }
    }

    #endregion

    #region Private

    private void ThumbnailLoaded(Sprite sprite)
    {
        this.imageThumbnail.sprite = sprite;
    }

    public static string GetUnitImageForThumbnail(Unit unit)
    {
        List<string> images = new List<string>();

        // Null when the first page holds no image.
        CCourseRetriever.GetImages(unit.GetPage(aIndex: 0).text, ref images);

        return images.Count > 0 ? images[0] : null;
    }

    #endregion

    private void LoadThumbnail()
    {
        string imgPath = GetUnitImageForThumbnail(this.source);
        if (imgPath == null) return;

        string scaledImgPath = GlobalValues.GetScaledImagePath(imgPath, ThumbnailWidth);

        // Tries the scaled copy first and requests the original path only if that yields no
        // sprite; neither request is saved to the web cache.
        StartCoroutine(GlobalValues.GetImageRoutine(scaledImgPath, (thumbSprite) =>
        {
            if(thumbSprite != null)
            {
                ThumbnailLoaded(thumbSprite);
            }
            else
            {
                StartCoroutine(GlobalValues.GetImageRoutine(imgPath, (sprite) => { ThumbnailLoaded(sprite); }, shouldSaveWebCache: false));
            }
        },shouldSaveWebCache:false));
    }

    private void AnimationSelected()
    {
        this.imageSelected.gameObject.SetActive(true);
    }
    private void AnimationDeselected()
    {
        this.imageSelected.gameObject.SetActive(false);
    }


    public enum UnitThumbnailState
    {
        Default,
        Selected
    }
}
