/*
 * Shows one horizontal row of unit thumbnails that mirrors a ListSource, which keeps units in
 * display order, keys them by unit id and course id, and raises events when its contents, order or
 * name change. SetList stores the source, builds one thumbnail per unit and subscribes the row's
 * handlers, so later changes to the source add, destroy or reorder thumbnails without a full
 * rebuild. Clicking a thumbnail toggles the row's single selection and then reports the row to the
 * UIUnitListManager, which reads State and UnitSelected to decide what to show. Scroll buttons
 * follow the normalized scroll position, and ScrollToNewRow jumps by about one viewport of
 * thumbnails.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIUnitList : MonoBehaviour
{
    /// <summary>
    /// Key for a unit within a course; the same unit id under two different course ids gives two
    /// distinct keys.
    /// </summary>
    public struct UnitID
    {
        public int idUnit;
        public int idCourse;

        public UnitID(int idUnit, int idCourse)
        {
            this.idUnit = idUnit;
            this.idCourse = idCourse;
        }

        public static bool operator ==(UnitID a, UnitID b) => a.idUnit == b.idUnit && a.idCourse == b.idCourse;
        public static bool operator !=(UnitID a, UnitID b) => a.idUnit != b.idUnit || a.idCourse != b.idCourse;

        /// <summary>
        /// Only a boxed UnitID passes the type check; anything else, including null, compares
        /// unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;
            UnitID id = (UnitID)obj;
            return this == id;
        }

        public override int GetHashCode()
        {
            // Mixes both ids, so equal keys always hash alike; e.g. (2, 3) gives 47 * 3 * 4 + 2 =
            // 566. Different keys may still collide, and the dictionary then falls back on Equals.
            return 47 * (idUnit + 1) * (idCourse + 1) + idUnit;
        }
    }

    public TextMeshProUGUI EmptyText;
    [Header("Assets")]
    public GameObject prefabUnitThumbnail;
    public GameObject emptyUnitThumbnail;
    public ScrollRect scrollRectContent;
    public RectTransform rectContent;
    public RectTransform rectViewport;
    public HorizontalLayoutGroup layoutGroupContent;
    public TextMeshProUGUI textListTitle;

    public UIUnitListManager sourceListManager;
    public UIFocusScroll scrollFocus;

    public Button buttonScrollLeft;
    public Button buttonScrollRight;

    public enum UnitListState
    {
        Default,
        Selected
    }

    private ListSource source;
    private List<UIUnitThumbnail> unitsInstances;

    /// <summary>
    /// At most one thumbnail per row is selected at a time; null means nothing is selected and
    /// State is Default.
    /// </summary>
    private UIUnitThumbnail unitThumbnailSelected;

    private UnitListState state;

    public UnitListState State { get => state; }

    public CCourse.Tuple UnitSelected
    {
        // Resolves the selected thumbnail's SourceID against the current source, so the result is
        // null when nothing is selected or when the key is no longer in the source.
        get
        {
            if (unitThumbnailSelected == null) return null;
            return source.GetUnit(unitThumbnailSelected.SourceID);

        }
    }
    public ListSource Source { get => source; }

    private void Start()
    {
        // Re-checks the scroll buttons on every scroll movement, not only when units are added or
        // removed.
        scrollRectContent.onValueChanged.AddListener(EvaluateShowScrollButtons);
    }

    public void SetList(ListSource source)
    {
        this.source = source;
        PopulateList();
    }

    public void ClickUnit(UIUnitThumbnail selectedThumbnail)
    {
        // Three cases: clicking the selected thumbnail again clears the selection, clicking
        // another one moves it, and clicking with none selected starts one. The manager is told
        // only afterwards because it reads State to tell a deselection from a change of unit.
        if (unitThumbnailSelected != null)
        {
            // Deselect all
            if (unitThumbnailSelected == selectedThumbnail)
            {
                // Deselecting one
                EndSelection(selectedThumbnail);
            }
            else
            {
                SwitchSelection(selectedThumbnail);
            }
        }
        else
        {
            StartSelection(selectedThumbnail);
        }

        sourceListManager.ClickList(this);

    }

    public void DeselectList()
    {
        // Called by the manager when another row takes the selection or the selection is cleared.
        EndSelection(null);
    }

    public void ButtonScrollRight()
    {
        ScrollToNewRow(1);
    }

    public void ButtonScrollLeft()
    {
        ScrollToNewRow(-1);
    }

    private void PopulateList()
    {
        SetName(source.Name);
        // Thumbnails are created in the source's order, so the child order under rectContent
        // starts out matching it.
        int count = source.UnitsCount;

        // Create instances
        unitsInstances = new List<UIUnitThumbnail>();
        for (int i = 0; i < count; i++)
        {
            CCourse.Tuple newTuple = source.GetUnit(i);
            AddUnit(newTuple);
        }
        // With zero units AddUnit never runs, so this call is what shows the empty placeholder.
        CheckVisibility();

        // Hide prefab
        prefabUnitThumbnail.SetActive(false);
        // Starts the row scrolled fully to the left.
        scrollRectContent.horizontalNormalizedPosition = 0.0f;

        // Source events
        source.OnListNameChanged += SetName;
        // The source raises these only after updating its own collections, so the handlers already
        // see the new UnitsCount.
        source.OnListElementAdded += AddUnit;
        source.OnListElementRemoved += RemoveUnit;
        source.OnListElementMovedUp += MoveUnitUp;
        source.OnListElementMovedDown += MoveUnitDown;
    }

    private void AddUnit(CCourse.Tuple newUnit)
    {
        CheckVisibility();
        // Appends the clone as the last child of the content, matching the source, which appends
        // new units at the end of its order.
        GameObject unitInstance = Instantiate(prefabUnitThumbnail, rectContent.transform, false);
        UIUnitThumbnail unitComp = unitInstance.GetComponent<UIUnitThumbnail>();
        // Activated explicitly because the template is hidden after the first population and
        // clones copy its inactive state.
        unitInstance.SetActive(true);
        unitComp.SetUnit(newUnit.unit, newUnit.course.id);
        unitsInstances.Add(unitComp);

        // EvaluateShowScrollButtons ignores its scroll value argument, so a zero vector is passed.
        EvaluateShowScrollButtons(Vector2.zero);
    }

    private void RemoveUnit(UnitID removeUnitID)
    {
        // Destroys only the first thumbnail whose SourceID matches; an unknown id leaves the row
        // unchanged. Destroy takes effect at the end of the frame, but the entry leaves
        // unitsInstances at once.
        for (int i = 0; i < unitsInstances.Count; i++)
        {
            if (unitsInstances[i].SourceID == removeUnitID)
            {
                Destroy(unitsInstances[i].gameObject);
                unitsInstances.RemoveAt(i);
                break;
            }
        }

        // The source removes the unit before raising the event, so UnitsCount already reflects the
        // removal here.
        CheckVisibility();
        EvaluateShowScrollButtons(Vector2.zero);
    }

    private void SetName(string name)
    {
        textListTitle.text = name;
    }

    /// <summary>
    /// Moves the thumbnail one step right in the layout by raising its sibling index;
    /// unitsInstances keeps its order, since every lookup goes by SourceID.
    /// </summary>
    private void MoveUnitUp(UnitID id)
    {
        for (int i = 0; i < unitsInstances.Count; i++)
        {
            if (unitsInstances[i].SourceID == id)
            {
                Transform tr = unitsInstances[i].transform;
                tr.SetSiblingIndex(tr.GetSiblingIndex() + 1);
                return;
            }
        }
    }

    /// <summary>
    /// Mirror of MoveUnitUp: lowers the sibling index, moving the thumbnail one step left.
    /// </summary>
    private void MoveUnitDown(UnitID id)
    {
        for (int i = 0; i < unitsInstances.Count; i++)
        {
            if (unitsInstances[i].SourceID == id)
            {
                Transform tr = unitsInstances[i].transform;
                tr.SetSiblingIndex(tr.GetSiblingIndex() - 1);
                return;
            }
        }
    }

    private void HideList()
    {
        transform.gameObject.SetActive(false);
    }

    private void ShowList()
    {
        transform.gameObject.SetActive(true);
    }

    private void CheckVisibility()
    {
        if (source.UnitsCount == 0)
        {
            // Show empty status
            emptyUnitThumbnail.SetActive(true);
        }
        else
        {
            emptyUnitThumbnail.SetActive(false);
        }
    }

    #region State-Handling

    /// <summary>
    /// The argument is unused; the previous thumbnail, if any, goes back to Default, so this also
    /// works with nothing selected, which DeselectList relies on.
    /// </summary>
    private void EndSelection(UIUnitThumbnail selected)
    {
        if (unitThumbnailSelected != null) unitThumbnailSelected.SetNewState(UIUnitThumbnail.UnitThumbnailState.Default);
        unitThumbnailSelected = null;
        state = UnitListState.Default;
    }

    /// <summary>
    /// Needs an existing selection: the old thumbnail is reset before the new one is marked.
    /// </summary>
    private void SwitchSelection(UIUnitThumbnail selected)
    {
        unitThumbnailSelected.SetNewState(UIUnitThumbnail.UnitThumbnailState.Default);
        unitThumbnailSelected = selected;
        unitThumbnailSelected.SetNewState(UIUnitThumbnail.UnitThumbnailState.Selected);
        state = UnitListState.Selected;
    }

    private void StartSelection(UIUnitThumbnail selected)
    {
        unitThumbnailSelected = selected;
        unitThumbnailSelected.SetNewState(UIUnitThumbnail.UnitThumbnailState.Selected);
        state = UnitListState.Selected;
    }

    #endregion

    /// <summary>
    /// Lets the manager refresh the buttons of every row through UpdateScrollButtons, outside of
    /// scroll events.
    /// </summary>
    public void EvaluateScrollButtons()
    {
        EvaluateShowScrollButtons(Vector2.zero);
    }

    /// <summary>
    /// Both buttons are hidden when the content width is 0.1 or less. Otherwise a normalized
    /// position below 0.01 counts as the left end and hides only the left button, above 0.99 hides
    /// only the right one, and a value between, e.g. 0.5, shows both.
    /// </summary>
    private void EvaluateShowScrollButtons(Vector2 newScrollValue)
    {
        float contentWidth = rectContent.sizeDelta.x;
        float viewportWidth = rectViewport.sizeDelta.x;
        float contentOffset = rectContent.anchoredPosition.x;
        float contentOffsetNormalized = scrollRectContent.horizontalNormalizedPosition;

        bool scrollLeft = true;
        bool scrollRight = true;

        if (contentWidth > 0.1f)
        {
            if (contentOffsetNormalized < 0.01f)
            {
                scrollLeft = false;
            }
            else if (contentOffsetNormalized > 0.99f)
            {
                scrollRight = false;
            }
        }
        else
        {
            scrollLeft = false;
            scrollRight = false;
        }

        buttonScrollLeft.gameObject.SetActive(scrollLeft);
        buttonScrollRight.gameObject.SetActive(scrollRight);
    }

    /// <summary>
    /// Computes a normalized target one viewport of thumbnails away in the given direction (1
    /// right, -1 left) and hands it to scrollFocus. Each slot takes the thumbnail width plus
    /// spacing on both sides; e.g. a 1000 wide viewport with 200 wide thumbnails and spacing 10
    /// fits floor(1000 / 220) = 4 per row.
    /// </summary>
    private void ScrollToNewRow(int direction)
    {
        float widthThumbnail = prefabUnitThumbnail.GetComponent<UIUnitThumbnail>().rectContainer.sizeDelta.x;
        float unitCount = unitsInstances.Count;

        float spacingContent = layoutGroupContent.spacing;
        float paddingContent = layoutGroupContent.padding.left;

        float widthContentViewable = rectViewport.sizeDelta.x;

        float contentWidth = rectContent.sizeDelta.x;
        float contentOffset = Mathf.Abs(rectContent.anchoredPosition.x);

        int elementsPerRow = Mathf.FloorToInt(widthContentViewable / (widthThumbnail + spacingContent * 2));

        // Leftover viewport width plus both paddings, halved; with the numbers above and padding
        // 20 it is (1000 - 880 + 40) / 2 = 80.
        float thumbnailS = (widthContentViewable - elementsPerRow * (widthThumbnail + spacingContent * 2) + paddingContent * 2) / 2.0f;

        // Calculate new range
        int includedElements = 0;
        float lastElement = -1;
        float currentElementEnd = 0;

        // The left edge of element i is the content offset plus padding, i + 1 spacings and i
        // widths. Only fully visible elements count: lastElement keeps the left edge of the first
        // of them and currentElementEnd the right edge of the last. At offset 0 with the numbers
        // above, elements span 30-230, 240-440, 450-650, 660-860 and 870-1070, so lastElement is
        // 30 and currentElementEnd is 860.
        for (int i = 0; i < unitCount; i++)
        {
            float[] positionElement = new float[2];

            positionElement[0] = rectContent.anchoredPosition.x + paddingContent + (i + 1) * spacingContent + i * widthThumbnail;
            positionElement[1] = positionElement[0] + widthThumbnail;

            if (positionElement[0] > 0 && positionElement[1] > 0)
            {
                if (positionElement[1] < widthContentViewable)
                {
                    if (lastElement == -1)
                    {
                        lastElement = positionElement[0];
                    }
                    includedElements++;
                    currentElementEnd = positionElement[1];
                }
            }
        }

        // If no element is fully visible, lastElement stays -1 and currentElementEnd stays 0, so
        // the target then rests mostly on the offset.
        float newPosition = 0.0f;
        // Move to next row
        
        if (direction == 1)
        {
            // Forward
            newPosition = contentOffset;
            // Forward: the offset plus the right edge of the last visible element minus the
            // margin, divided by contentWidth; e.g. (0 + 860 - 80) / 2000 = 0.39.
            newPosition += currentElementEnd;
            newPosition -= thumbnailS;
            newPosition /= contentWidth;
        }
        else if (direction == -1)
        {
            // Backward
            newPosition = contentOffset;
            // Backward: steps back from the first visible element by one row of slots and both
            // paddings before normalizing.
            newPosition += lastElement;
            newPosition -= elementsPerRow * (widthThumbnail + spacingContent * 2);
            newPosition -= paddingContent * 2;
            newPosition /= contentWidth;

        }
        scrollFocus.Focus(newPosition);
    }


    /// <summary>
    /// Ordered store of the units behind one row: dictionaryUnits maps each key to its tuple for
    /// lookup, and listUnits holds the same keys in display order. Every mutator updates both
    /// before raising its event, and events fire only when they have subscribers.
    /// </summary>
    public class ListSource
    {
        public event Action<CCourse.Tuple> OnListElementAdded;
        public event Action<UnitID> OnListElementRemoved;
        public event Action<string> OnListNameChanged;

        public event Action<UnitID> OnListElementMovedUp;
        public event Action<UnitID> OnListElementMovedDown;

        private string name;

        private Dictionary<UnitID, CCourse.Tuple> dictionaryUnits;
        private List<UnitID> listUnits;
      
        public string Name { get => name; }
        public int UnitsCount { get => listUnits.Count; }

        /// <summary>
        /// Events have no subscribers during construction, so filling the store here raises
        /// nothing; duplicate keys in content are skipped.
        /// </summary>
        public ListSource(List<CCourse.Tuple> content = null)
        {
            dictionaryUnits = new Dictionary<UnitID, CCourse.Tuple>();
            listUnits = new List<UnitID>();

            if (content != null)
            {
                foreach (CCourse.Tuple tuple in content)
                {
                    this.AddUnit(tuple.unit, tuple.course);
                }
            }
        }

        /// <summary>
        /// Named after the course and filled with its units in array order.
        /// </summary>
        public ListSource(CCourse course)
        {
            dictionaryUnits = new Dictionary<UnitID, CCourse.Tuple>();
            listUnits = new List<UnitID>();

            SetListName(course.title);

            for (int i = 0; i < course.units.Length; i++)
            {
                AddUnit(course.units[i], course);
            }
        }

        /// <summary>
        /// Appends the other source's units in its order, skipping keys already present; the other
        /// source is left unchanged.
        /// </summary>
        public void MergeList(ListSource source)
        {
            AddUnits(source.GetAllUnits());
        }

        public void SetListName(string newName)
        {
            name = newName;
            if (OnListNameChanged != null) OnListNameChanged(name);
        }

        /// <summary>
        /// Raises a removal event for every current unit, then an add event for each new unit, so a
        /// bound row rebuilds every thumbnail.
        /// </summary>
        public void SetUnits(List<CCourse.Tuple> content)
        {
            ClearUnits();
            AddUnits(content);
        }

        public void AddUnits(List<CCourse.Tuple> content)
        {
            for (int i = 0; i < content.Count; i++)
            {
                AddUnit(content[i].unit, content[i].course);
            }
        }

        /// <summary>
        /// A second add with the same unit id and course id is ignored and raises no event.
        /// </summary>
        public void AddUnit(CCourse.Unit newUnit, CCourse course)
        {
            UnitID newId = new UnitID(newUnit.id, course.id);
            if (ContainsUnit(newId)) return;

            CCourse.Tuple newTuple = new CCourse.Tuple(newUnit, course);
            dictionaryUnits.Add(newId, newTuple);
            listUnits.Add(newId);
            if (OnListElementAdded != null) OnListElementAdded(newTuple);
        }

        public void RemoveUnit(int unitID, int courseID)
        {
            UnitID newId = new UnitID(unitID, courseID);
            if (!ContainsUnit(newId)) return;
            dictionaryUnits.Remove(newId);
            listUnits.Remove(newId);

            if (OnListElementRemoved != null) OnListElementRemoved(newId);
        }


        /// <summary>
        /// Swaps the unit with its right-hand neighbour, e.g. [A, B, C] with A becomes [B, A, C];
        /// the last unit stays put and raises nothing.
        /// </summary>
        public void MoveUnitUp(int unitID, int courseID)
        {
            // Left- elements get bigger from left to right
            UnitID newId = new UnitID(unitID, courseID);

            // Find current
            int currentIndex = -1;
            for (int i = 0; i < listUnits.Count; i++)
            {
                if (listUnits[i] == newId)
                {
                    currentIndex = i;
                    break;
                }
            }

            if (currentIndex + 1 == listUnits.Count)
            {
                // Can't go any up
                return;
            }
            listUnits.RemoveAt(currentIndex);
            listUnits.Insert(currentIndex + 1, newId);
            if (OnListElementMovedUp != null) OnListElementMovedUp(newId);
        }

        /// <summary>
        /// Swaps the unit with its left-hand neighbour, e.g. [A, B, C] with C becomes [A, C, B];
        /// the first unit stays put.
        /// </summary>
        public void MoveUnitDown(int unitID, int courseID)
        {
            // Right- elements get smaller from left to right
            UnitID newId = new UnitID(unitID, courseID);

            // Find current
            int currentIndex = -1;
            for (int i = 0; i < listUnits.Count; i++)
            {
                if (listUnits[i] == newId)
                {
                    currentIndex = i;
                    break;
                }
            }

            if (currentIndex == 0)
            {
                // Can't go any down
                return;
            }
            listUnits.RemoveAt(currentIndex);
            listUnits.Insert(currentIndex - 1, newId);
            if (OnListElementMovedDown != null) OnListElementMovedDown(newId);
        }



        public void ClearUnits()
        {
            // Count is read once because each removal shrinks the list; the front element is
            // removed every time, raising one removal event per unit.
            int count = listUnits.Count;
            for (int i = 0; i < count; i++)
            {
                RemoveUnit(listUnits[0].idUnit, listUnits[0].idCourse);
            }
        }

        public bool ContainsUnit(int unitID, int courseID)
        {
            UnitID newId = new UnitID(unitID, courseID);
            return ContainsUnit(newId);
        }

        public bool ContainsUnit(UnitID id)
        {
            return dictionaryUnits.ContainsKey(id);
        }

        public CCourse.Tuple GetUnit(int unitID, int courseID)
        {
            UnitID newId = new UnitID(unitID, courseID);

            return GetUnit(newId);
        }
        /// <summary>
        /// Returns null when the key is absent, including on an empty store.
        /// </summary>
        public CCourse.Tuple GetUnit(UnitID id)
        {
            if (dictionaryUnits.Count == 0) return null;
            if (!dictionaryUnits.ContainsKey(id))
            {
                return null;
            }
            else
            {
                return dictionaryUnits[id];
            }
        }

        /// <summary>
        /// Indexes the display order; an index at or past the end gives null.
        /// </summary>
        public CCourse.Tuple GetUnit(int index)
        {
            if (listUnits.Count <= index) return null;

            return GetUnit(listUnits[index]);
        }

        /// <summary>
        /// The list is new, so callers may change it, but the tuples in it are the stored
        /// instances.
        /// </summary>
        public List<CCourse.Tuple> GetAllUnits()
        {
            List<CCourse.Tuple> result = new List<CCourse.Tuple>();
            foreach (UnitID id in listUnits)
            {
                result.Add(dictionaryUnits[id]);
            }
            return result;
        }

        /// <summary>
        /// Past the end this gives default(UnitID) instead of a stored key.
        /// </summary>
        public UnitID GetUnitID(int index)
        {
            if (listUnits.Count <= index)
            {
                return default(UnitID);
            }
            else
            {
                return listUnits[index];
            }
        }
    }
}
