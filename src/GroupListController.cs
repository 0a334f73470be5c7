/*
 * Builds a horizontal carousel with one button per group and slides the container so that a chosen
 * button sits at the list center. Initialize clones the prefab for each group and waits a frame.
 * It then works out, for each button, the container x offset that centers it, and makes the middle
 * button the first target. FixedUpdate eases the container toward the target's offset unless a
 * drag is in progress, and sets each button's alpha and scale from its distance to center. Drag
 * release, the arrow buttons and clicks change the target index and raise focus and click events
 * with group ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GroupListController : MonoBehaviour
{
    [Serializable]
    public class GroupClickEvent : UnityEvent<int> { }

    [Header("Assets")]
    public GameObject buttonPrefab;
    public RectTransform listContainer;
    public RectTransform listCenter;
    public Button buttonRight;
    public Button buttonLeft;

    [Header("Values")]
    public bool autoStart;
    public bool focusOnClick;
    public float snapSpeed;
    public AnimationCurve animCurveFadeButton;
    public AnimationCurve animCurveSizeButton;
    public ProfileManager.Group[] groupsList;

    [Header("Events")]
    public GroupClickEvent eventOnGroupClick;
    public GroupClickEvent eventOnGroupFocus;

    private Button[] buttonsGroup;
    /// <summary>
    /// Container anchoredPosition.x at which button i is centered, indexed in step with
    /// buttonsGroup and groupsList.
    /// </summary>
    private float[] fixedButtonsPositions;

    /// <summary>
    /// -1 means no target, and FixedUpdate then skips snapping.
    /// </summary>
    private int buttonTargetIndex = -1;
    private bool dragging;
    /// <summary>
    /// Keeps FixedUpdate idle until Initialize has filled both arrays.
    /// </summary>
    private bool loaded;

    void Start()
    {
        buttonRight.onClick.AddListener(OnButtonRight);
        buttonLeft.onClick.AddListener(OnButtonLeft);
        if (autoStart) InvokeInitialize();
    }

    /// <summary>
    /// Replaces groupsList, while the parameterless overload reuses the inspector list; the object
    /// is activated first because a coroutine can't be started on an inactive GameObject.
    /// </summary>
    public void InvokeInitialize(params ProfileManager.Group[] groups)
    {
        gameObject.SetActive(true);
        groupsList = groups;
        StartCoroutine(Initialize());
    }

    public void InvokeInitialize()
    {
        gameObject.SetActive(true);
        StartCoroutine(Initialize());
    }

    private IEnumerator Initialize()
    {
        // Removes buttons from a previous run so re-initializing doesn't stack duplicates.
        if (buttonsGroup != null)
        {
            for (int i = 0; i < buttonsGroup.Length; i++)
            {
                Destroy(buttonsGroup[i].gameObject);
            }
        }

        buttonsGroup = new Button[groupsList.Length];

        // Create button for every group on the list
        for (int i = 0; i < groupsList.Length; i++)
        {
            var group = groupsList[i];
            var groupName = group.Title;
            buttonsGroup[i] = Instantiate(buttonPrefab, listContainer.transform).GetComponent<Button>();
            buttonsGroup[i].GetComponentInChildren<TextMeshProUGUI>(true).text = groupName;
            // Adding the callback event. Using i will always be incremented, so we need a local variable.
            buttonsGroup[i].onClick.AddListener(() => { OnButtonClick(group.id); });
            buttonsGroup[i].gameObject.SetActive(true);
        }

        // The prefab is only hidden, not removed, because its size is still read below.
        buttonPrefab.SetActive(false);

        // Gives the new buttons one frame to be laid out before any sizes are read.
        yield return null;

        var listWidth = listContainer.sizeDelta.x;
        var listCenterPosition = listCenter.anchoredPosition;
        var buttonSize = buttonPrefab.GetComponent<RectTransform>().sizeDelta;
        // Offset from the center to the first button's center: half the list width minus half a
        // button.
        var distanceMax = listWidth * 0.5f - (buttonSize.x * 0.5f);

        // Pre calculate fixed values for each button
        fixedButtonsPositions = new float[groupsList.Length];
        for (int i = 0; i < fixedButtonsPositions.Length; i++)
        {
            // Each later button needs the container one prefab width further left; with center x
            // 0, width 600 and buttons 200 wide the offsets are 200, 0 and -200.
            fixedButtonsPositions[i] = ((listCenterPosition.x + distanceMax) - buttonSize.x * i);
        }
        // Middle button, leaning left on even counts: 3 groups gives ceil(1.5)-1 = 1, and 4 groups
        // gives ceil(2)-1 = 1.
        buttonTargetIndex = (int) Mathf.Clamp(Mathf.Ceil(groupsList.Length / 2f) - 1, 0, groupsList.Length - 1);
        loaded = true;
    }

    void FixedUpdate()
    {
        if (!loaded) return;
        if (buttonTargetIndex != -1 && !dragging)
        {
            var pos = new Vector2(fixedButtonsPositions[buttonTargetIndex], 0);
            // Moves a fixed fraction of the remaining gap each step, for example snapSpeed 10 at
            // 0.02 s covers 20%; Lerp clamps the factor, so values of 1 or more jump straight to
            // the target.
            listContainer.anchoredPosition =
                Vector2.Lerp(listContainer.anchoredPosition, pos, Time.fixedDeltaTime * snapSpeed);
        }
        UpdateButtonsGraphics();
    }

    private void UpdateButtonsGraphics()
    {
        // Animation for visible buttons
        for (int i = 0; i < buttonsGroup.Length; i++)
        {
            // A centered button evaluates both curves at 0.
            var distance = Mathf.Abs(fixedButtonsPositions[i] - listContainer.anchoredPosition.x);
            var color = buttonsGroup[i].targetGraphic.color;
            color.a = animCurveFadeButton.Evaluate(distance);
            buttonsGroup[i].targetGraphic.color = color;
            buttonsGroup[i].transform.localScale = Vector3.one * animCurveSizeButton.Evaluate(distance);
        }
    }

    public void OnDragging()
    {
        // While set, FixedUpdate stops snapping so the drag alone moves the container.
        dragging = true;
    }

    public void OnRelease()
    {
        // Picks the nearest button before clearing dragging, so snapping resumes toward it.
        SetButtonTarget();
        dragging = false;
    }

    private void SetButtonTarget()
    {
        int closestId = -1;
        var closestValue = float.PositiveInfinity;
        for (int i = 0; i < fixedButtonsPositions.Length; i++)
        {
            var distance = Mathf.Abs(fixedButtonsPositions[i] - listContainer.anchoredPosition.x);
            // Strict comparison keeps the lower index on ties.
            if (distance < closestValue)
            {
                closestId = i;
                closestValue = distance;
            }
        }
        buttonTargetIndex = closestId;
        OnButtonTarget(groupsList[buttonTargetIndex].id);
    }
    
    public void OnButtonClick(int groupID)
    {
        if (focusOnClick) 
        {
            // An id not in the list gives -1, which turns snapping off.
            this.buttonTargetIndex = GroupNameToIndex(groupID);
            OnButtonTarget(groupID);
        }
        // Fires on every click, after the focus event when focusOnClick is set.
        eventOnGroupClick.Invoke(groupID);
    }

    private void OnButtonTarget(int groupID)
    {
        eventOnGroupFocus.Invoke(groupID);
    }

    private void OnButtonLeft()
    {
        // Stops at either end with no wrap-around.
        if (buttonTargetIndex <= 0) return;
        buttonTargetIndex--;
        OnButtonTarget(groupsList[buttonTargetIndex].id);
    }

    private void OnButtonRight()
    {
        if (buttonTargetIndex + 1 == groupsList.Length) return;
        buttonTargetIndex++;
        OnButtonTarget(groupsList[buttonTargetIndex].id);
    }

    public int GroupNameToIndex(int groupID)
    {
        for (int i = 0; i < groupsList.Length; i++)
            if (groupsList[i].id == groupID)
                return i;
        return -1;
    }
}
