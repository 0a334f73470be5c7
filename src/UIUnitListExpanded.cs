/*
 * Detail panel for one unit: SetUnitExpandedInfo fills the title, difficulty icon and temario
 * lines, fetches a banner image by coroutine, and shows or hides the custom-list buttons. Those
 * buttons act on the list named "Mi Curso" through the UIUnitListManager singleton and appear only
 * for Teacher and Admin sessions, with the move buttons limited to when that list is the selected
 * row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIUnitListExpanded : MonoBehaviour
{
    [Header("Assets")]
    public TextMeshProUGUI textTitle;
    public TextMeshProUGUI textTemario;
    public Image imageDifficulty;
    public Image imageUnitBanner;

    public Sprite[] spritesDifficultyLevels;

    public Button[] buttonsUnitStart;
    public Button buttonAddToCustomList;
    public Button buttonRemoveFromCustomList;

    public GameObject buttonsMove;

    private CCourse.Unit sourceUnit;
    private CCourse sourceCourse;

    private bool customCourseButtonsAvailable = false;

    public void SetUnitExpandedInfo(CCourse.Unit unit, CCourse course)
    {
        // Runs first so the button refresh at the end uses the current session type.
        UpdateUserPermissions();
        sourceUnit = unit;
        sourceCourse = course;

        textTitle.text = sourceUnit.title;
        
        // Halves the difficulty, rounds with halves going to the even integer, clamps to 1..3 and
        // subtracts 1 for the sprite index. E.g. 5 gives 2.5, rounded to 2, index 1; 9 gives 4.5,
        // rounded to 4, clamped to 3, index 2. spritesDifficultyLevels needs at least three
        // entries.
        int difficultyVisualAsInteger = Mathf.RoundToInt(unit.difficulty / 2.0f);
        difficultyVisualAsInteger = Mathf.Clamp(difficultyVisualAsInteger, 1, 3);
        imageDifficulty.sprite = spritesDifficultyLevels[difficultyVisualAsInteger-1];
        string finalText = "";
        for (int i = 0; i < sourceUnit.temario.Length; i++)
        {
            finalText += sourceUnit.temario[i];
            finalText += "\n";
        }
        textTemario.text = finalText;
        LoadBanner();
        RefreshButtonsCustomList();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ButtonAddToCustomList()
    {
        UIUnitListManager.Instance.AddUnitToList(sourceUnit, sourceCourse, "Mi Curso");
        RefreshButtonsCustomList();
    }

    public void ButtonRemoveFromCustomList()
    {
        UIUnitListManager.Instance.RemoveUnitFromList(sourceUnit, sourceCourse, "Mi Curso");

        // When the selected row is "Mi Curso" itself, the removed unit's thumbnail is destroyed,
        // so the whole selection is cleared and the panel hidden; otherwise only the buttons are
        // refreshed. ListSelected must be set.
        if (UIUnitListManager.Instance.ListSelected.Source.Name == "Mi Curso")
        {
            UIUnitListManager.Instance.ClearSelection();
        }
        else
        {
            RefreshButtonsCustomList();
        }
    }

    public void ButtonMoveRight()
    {
        // Right maps to MoveUnitUp in the source, toward higher indices; left maps to
        // MoveUnitDown.
        UIUnitListManager.Instance.MoveRightUnitFromList(sourceUnit, sourceCourse, "Mi Curso");
    }

    public void ButtonMoveLeft()
    {
        UIUnitListManager.Instance.MoveLeftUnitFromList(sourceUnit, sourceCourse, "Mi Curso");
    }

    private void RefreshButtonsCustomList()
    {
        if (customCourseButtonsAvailable)
        {
            if (UIUnitListManager.Instance.ListSelected.Source.Name == "Mi Curso")
            {
                buttonsMove.SetActive(true);
            }
            else
            {
                buttonsMove.SetActive(false);
            }
            if (UIUnitListManager.Instance.ListContainsUnit(sourceUnit, sourceCourse, "Mi Curso"))
            {
                buttonAddToCustomList.gameObject.SetActive(false);
                buttonRemoveFromCustomList.gameObject.SetActive(true);
            }
            else
            {
                buttonAddToCustomList.gameObject.SetActive(true);
                buttonRemoveFromCustomList.gameObject.SetActive(false);
            }
        }
        else
        {
            buttonsMove.SetActive(false);
            buttonAddToCustomList.gameObject.SetActive(false);
            buttonRemoveFromCustomList.gameObject.SetActive(false);
        }
    }

    private void BannerLoaded(Sprite sprite)
    {
        imageUnitBanner.sprite = sprite;
    }

    private void LoadBanner()
    {
        List<string> bannerPath = new List<string>();
        // Searches the first page's text for image paths; with none found the banner sprite is
        // cleared to null.
        CCourseRetriever.GetImages(sourceUnit.GetPage(0).text, ref bannerPath, false, false);
        if (bannerPath.Count == 0)
        {
            BannerLoaded(null);
            return;
        }

        // Only the first path is loaded; the sprite is assigned when the coroutine calls back,
        // which does not happen if this panel is deactivated first.
        StartCoroutine(GlobalValues.GetImageRoutine(bannerPath[0], (Sprite aSprite) => { BannerLoaded(aSprite); }));
    }

    public void UpdateUserPermissions()
    {
        switch (Session.Instance.GetSessionType())
        {
            // A session type not listed leaves the previous setting unchanged.
            default:
                break;
            case Session.SessionType.Null:
                customCourseButtonsAvailable = false;
                break;
            case Session.SessionType.Student:
                customCourseButtonsAvailable = false;
                break;
            case Session.SessionType.Teacher:
                customCourseButtonsAvailable = true;
                break;
            case Session.SessionType.Admin:
                customCourseButtonsAvailable = true;
                break;
        }

    }


}
