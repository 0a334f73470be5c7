/*
 * Singleton that owns the stack of UIUnitList rows, each identified by its source's name. SetLists
 * reconciles the rows with a new set of sources, the edit methods forward to the named row's
 * ListSource and raise onListModified, and ClickList, called by a row after it updates its own
 * selection, decides whether the shared expanded panel is shown, refilled or hidden. The panel is
 * moved beneath the selected row, and its start buttons launch the selected unit behind a loading
 * screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIUnitListManager : SingletonMonoBehaviour<UIUnitListManager>
{
    public event Action<UIUnitList> onListModified;

    [Header("Assets")]
    public GameObject prefabList;
    public RectTransform rectContent;
    public UIUnitListExpanded expandedList;
    public UIFocusScroll focusScroll;

    private List<UIUnitList> listsInstances;

    private UIUnitList listSelected;

    public UIUnitList ListSelected
    {
        get
        {
            return listSelected;
        }
    }

    private void Start()
    {
        AddExpandedListButtonEvents();
    }

    #region List & Selection Handling

    private void AddExpandedListButtonEvents()
    {
        for (int i = 0; i < expandedList.buttonsUnitStart.Length; i++)
        {
            // Copied per iteration so each listener captures its own index; the for loop variable
            // alone is shared by all the closures.
            int unitPart = i;
            expandedList.buttonsUnitStart[i].onClick.AddListener(delegate () { LoadUnit(unitPart); });
        }
    }

    public void SetMyCourseEmptyText(string text)
    {
    }

    /// <summary>
    /// Merges same-named sources into the first one, e.g. names [A, B, A] become [A holding both A
    /// sets, B], which modifies that first source. Rows whose names are absent are removed, unknown
    /// names get new rows, and existing rows have their units replaced.
    /// </summary>
    public void SetLists(List<UIUnitList.ListSource> newLists)
    {
        prefabList.SetActive(false);

        // New list is not garantee to have only different names, so we merge distinct ones.

        List<UIUnitList.ListSource> cleanedLists = new List<UIUnitList.ListSource>();

        for (int i = 0; i < newLists.Count; i++)
        {
            bool containsList = false;

            foreach (UIUnitList.ListSource cleanedList in cleanedLists)
            {
                if (cleanedList.Name == newLists[i].Name)
                {
                    cleanedList.MergeList(newLists[i]);
                    containsList = true;
                    break;
                }
            }

            if (!containsList)
            {
                cleanedLists.Add(newLists[i]);
            }
            
        }

        // Delete non existing lists
        if (listsInstances != null)
        {
            // Names are collected first because RemoveList changes listsInstances, which this loop
            // walks.
            List<string> listsToErase = new List<string>();

            for (int i = 0; i < listsInstances.Count; i++)
            {
                bool existsInNewList = false;

                for (int j = 0; j < cleanedLists.Count; j++)
                {
                    if (cleanedLists[j].Name == listsInstances[i].Source.Name)
                    {
                        existsInNewList = true;
                        break;
                    }
                }

                if (!existsInNewList)
                {
                    listsToErase.Add(listsInstances[i].Source.Name);
                }
            }

            for (int i = 0; i < listsToErase.Count; i++)
            {
                RemoveList(listsToErase[i]);
            }
        }

        // Add new lists / Set lists
        for (int i = 0; i < cleanedLists.Count; i++)
        {
            UIUnitList listUI = GetListByName(cleanedLists[i].Name);

            if (listUI == null)
            {
                AddList(cleanedLists[i]);
            }
            else
            {
                // Clears and re-adds every unit of the existing row, so all its thumbnails are
                // rebuilt; the row keeps its own source object.
                SetUnitsToList(cleanedLists[i].GetAllUnits(), listUI.Source.Name);
            }
        }
    }

    /// <summary>
    /// Adds a new horizontal row for view units.
    /// </summary>
    public UIUnitList AddList(CCourse course)
    {
        prefabList.SetActive(false);
        UIUnitList.ListSource ls = new UIUnitList.ListSource(course);
        ls.SetListName(course.title);

        return AddList(ls);
    }

    /// <summary>
    /// Adds a new horizontal row for view units.
    /// </summary>
    public UIUnitList AddList(string name, List<CCourse.Tuple> content = null)
    {
        prefabList.SetActive(false);
        UIUnitList.ListSource ls = new UIUnitList.ListSource(content);
        ls.SetListName(name);

        return AddList(ls);
    }

    /// <summary>
    /// Adds a new horizontal row for view units.
    /// </summary>
    public UIUnitList AddList(UIUnitList.ListSource source)
    {
        // Returns null and shows nothing when a row with the same name already exists.
        prefabList.SetActive(false);
        if (listsInstances == null) listsInstances = new List<UIUnitList>();
        prefabList.SetActive(false);

        // Check for duplicates
        if (GetListByName(source.Name) == null)
        {
            GameObject listObj = Instantiate(prefabList, rectContent, false);
            UIUnitList listScript = listObj.GetComponent<UIUnitList>();
            listObj.name = "List " + this.name;
            // New rows go first among rectContent's children, so the latest one appears at the
            // top.
            listObj.transform.SetAsFirstSibling();
            listObj.SetActive(true);

            listScript.SetList(source);
            listsInstances.Add(listScript);
            return listScript;
        }

        return null;
    }

    /// <summary>
    /// Search & remove a horizontal row by its name.
    /// </summary>
    public void RemoveList(string name)
    {
        // Removes only the first row with the name; an unknown name does nothing.
        UIUnitList list = GetListByName(name);
        if (list == null) return;

        listsInstances.Remove(list);
        Destroy(list.gameObject);
    }

    public void SetListAtTop(string listName)
    {
        UIUnitList list = GetListByName(listName);
        if (list == null) return;
        list.transform.SetAsFirstSibling();
    }
    #endregion

    #region Unit-Selection

    public void ClickList(UIUnitList selected)
    {
        // Same row with State Default means its selected thumbnail was clicked again, so the panel
        // is hidden; same row still Selected means another unit of that row was picked, so the
        // panel is refilled; a different row takes over the selection.
        if (listSelected != null)
        {
            // Deselect all
            if (listSelected == selected)
            {
                // Deselecting one
                if (listSelected.State == UIUnitList.UnitListState.Default)
                {
                    EndSelection(selected);
                }
                else if (listSelected.State == UIUnitList.UnitListState.Selected)
                {
                    RefreshSelection(selected);
                }
            }
            else
            {
                SwitchSelection(selected);
            }
        }
        else
        {
            StartSelection(selected);
        }
    }

    public void ClickExpandedUnitPart(int unitPartIndex)
    {
        LoadUnit(unitPartIndex);
    }

    public void ClearSelection()
    {
        EndSelection(null);
    }

    #endregion

    #region Unit-list Handling
    public void AddUnitToList(CCourse.Unit unit, CCourse course, string listName)
    {
        UIUnitList ls = GetListByName(listName);
        if (ls == null)
        {
            return;
        }
        ls.Source.AddUnit(unit, course);
        // Raised whenever the named row exists, even if the source ignored the call as a duplicate
        // or missing unit.
        if (onListModified != null)
        {
            onListModified(ls);
        }
    }

    public void RemoveUnitFromList(CCourse.Unit unit, CCourse course, string listName)
    {
        UIUnitList ls = GetListByName(listName);
        if (ls == null)
        {
            return;
        }
        ls.Source.RemoveUnit(unit.id, course.id);
        if (onListModified != null)
        {
            onListModified(ls);
        }
    }

    public void MoveLeftUnitFromList(CCourse.Unit unit, CCourse course, string listName)
    {
        UIUnitList ls = GetListByName(listName);
        if (ls == null)
        {
            return;
        }
        // Left maps to MoveUnitDown, toward index 0, and right to MoveUnitUp.
        ls.Source.MoveUnitDown(unit.id, course.id);
        if (onListModified != null)
        {
            onListModified(ls);
        }
    }

    public void MoveRightUnitFromList(CCourse.Unit unit, CCourse course, string listName)
    {
        UIUnitList ls = GetListByName(listName);
        if (ls == null)
        {
            return;
        }
        ls.Source.MoveUnitUp(unit.id, course.id);
        if (onListModified != null)
        {
            onListModified(ls);
        }
    }

    public void SetUnitsToList(List<CCourse.Tuple> content, string listName)
    {
        UIUnitList ls = GetListByName(listName);
        if (ls == null)
            return;
        // Replaces every unit, unlike SetUnitsToListComplex, and raises no onListModified.
        ls.Source.SetUnits(content);
    }

    public void SetUnitsToListComplex(UIUnitList.ListSource source, string listName)
    {
        // Removes only units absent from source and appends only missing ones, so kept units keep
        // their thumbnails and order; added units go to the end rather than to their position in
        // source.
        UIUnitList instList = GetListByName(listName);
        if (instList == null)
            return;
        List<CCourse.Tuple> instListUnits = instList.Source.GetAllUnits();
        List<CCourse.Tuple> sourceUnits = source.GetAllUnits();

        for (int i = 0; i < instListUnits.Count; i++)
        {
            UIUnitList.UnitID id = new UIUnitList.UnitID(instListUnits[i].unit.id, instListUnits[i].course.id);
            if (!source.ContainsUnit(id))
            {
                instList.Source.RemoveUnit(id.idUnit, id.idCourse);
            }
        }

        for (int i = 0; i < sourceUnits.Count; i++)
        {
            UIUnitList.UnitID id = new UIUnitList.UnitID(sourceUnits[i].unit.id, sourceUnits[i].course.id);

            if (!instList.Source.ContainsUnit(id))
            {
                instList.Source.AddUnit(sourceUnits[i].unit, sourceUnits[i].course);
            }
        }
    }

    #endregion

    internal void UpdateScrollButtons()
    {
        foreach (UIUnitList ls in listsInstances)
        {
            ls.EvaluateScrollButtons();
        }
    }

    public bool ListContainsUnit(CCourse.Unit unit, CCourse course, string listName)
    {
        UIUnitList ls = GetListByName(listName);
        if (ls == null)
            return false;

        return ls.Source.ContainsUnit(unit.id, course.id);
    }

    #region Get-by

    public UIUnitList GetListByName(string name)
    {
        // Returns the first row whose source name matches; null before any row exists.
        if (listsInstances == null) return null;
        for (int i = 0; i < listsInstances.Count; i++)
        {
            if (listsInstances[i].Source.Name == name)
            {
                return listsInstances[i];
            }
        }
        return null;
    }

    #endregion
    #region Selection Managers

    private void EndSelection(UIUnitList selected)
    {
        // The row is deselected only if it still holds a unit; a row whose own click already
        // cleared it is left alone. The argument is unused.
        if (listSelected != null && listSelected.UnitSelected != null)
            listSelected.DeselectList();
        listSelected = null;

        HideExpandedList();
    }

    private void SwitchSelection(UIUnitList selected)
    {
        // The old row's thumbnail is reset before the new row becomes current.
        listSelected.DeselectList();
        listSelected = selected;

        ShowExpandedList();
    }

    private void StartSelection(UIUnitList selected)
    {
        listSelected = selected;

        ShowExpandedList();
    }

    private void RefreshSelection(UIUnitList selected)
    {
        // Needs listSelected to hold a selected unit.
        CCourse.Tuple t = listSelected.UnitSelected;
        expandedList.SetUnitExpandedInfo(t.unit, t.course);
    }
    #endregion

    private void ShowExpandedList()
    {
        expandedList.Show();

        // Needs listSelected to hold a selected unit, since the tuple is used without a null
        // check.
        CCourse.Tuple t = listSelected.UnitSelected;
        expandedList.SetUnitExpandedInfo(t.unit, t.course);

        // Set sibling index for being just after current, if its index is further away set to desired index
        int desiredSiblingIndex = listSelected.transform.GetSiblingIndex();

        // Puts the panel right after the row. If the panel sits above it, moving it to the row's
        // index shifts the row up by one, e.g. panel 1 and row 4 end as row 3, panel 4; if it sits
        // below, row 2 and panel 5 end as panel 3.
        if (expandedList.transform.GetSiblingIndex() < desiredSiblingIndex)
        {
            expandedList.transform.SetSiblingIndex(desiredSiblingIndex);
        }
        else
        {
            expandedList.transform.SetSiblingIndex(desiredSiblingIndex + 1);
        }
    }

    private void HideExpandedList()
    {
        expandedList.Hide();
    }

    private void LoadUnit(int unitPartIndex)
    {
        // Button 0 gives unitProgression -1 and startUnitAtPart false; button 2 gives 1 and true.
        GlobalValues.unitProgression = unitPartIndex - 1;
        GlobalValues.startUnitAtPart = unitPartIndex != 0;
        GlobalValues.afterSearchButtons = false;
        // The selected unit is read only once the loading screen has started, so the selection
        // must still be set then.
        UILoader.Start(UILoaderComponents.PanelType.Fullscreen, UILoaderComponents.ContentType.Wheel, () => OnLoadUnitLoadScreenStart());
        UILoader.UpdateText("Cargando Unidad.");
    }

    private void OnLoadUnitLoadScreenStart()
    {
        CCourse.Tuple t = listSelected.UnitSelected;
        ScenesManagement.Instance.GoToUnit(t.unit, t.course);
    }
}
