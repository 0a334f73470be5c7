/*
 * Shows one student's progress page. SetContent starts the Load coroutine, which stores the
 * profile, picks the student's group and downloads per-game stats, waiting on a done flag after
 * each step. SetUnits folds the downloaded records into one UnitStats per unit found in the
 * locally stored courses, and UpdateContent then rebuilds the screen. The header labels hold
 * templates with <val0>/<val1> placeholders, and their original text is saved once and restored
 * before each fill, so the same labels can be reused for another profile. Return, or a group
 * change in the top bar, aborts a running load and goes back to the control panel.
 */
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UIControlPanelDetails : MonoBehaviour
{
    [Header("Assets")]
    public UIPanel controlPanelDetails;
    public GameObject prefabDetailBox;
    public TextMeshProUGUI tmpName, tmpGroup, tmpStars, tmpUsedTime, tmpActivitiesFinished;
    public VerticalLayoutGroup rectContent;
    public ContentSizeFitter rectContentFitter;

    // Sources
    private CConnection.Profile sourceProfile;
    private ProfileManager.Group sourceGroup;

    //Content
    private Dictionary<TextMeshProUGUI, string> dictionaryDefaultStrings;
    /// <summary>
    /// Clones of the detail box prefab made for the current profile; ClearContent destroys and
    /// clears them before each rebuild.
    /// </summary>
    private List<Transform> detailBoxInstances;
    private List<UnitStats> unitStatsList;

    // Controls
    private Coroutine loadingCoroutine;
    /// <summary>
    /// True while Load runs. SetContent ignores new requests during that time, and Return checks it
    /// to decide whether to stop the coroutine.
    /// </summary>
    private bool loading;
    /// <summary>
    /// Completion flags set by each load step. Load resets all three and polls them every frame, so
    /// a step that finishes later through a callback still keeps the order.
    /// </summary>
    private bool doneLoadingProfile;
    private bool doneLoadingUnitsStats;
    private bool doneLoadingGroup;

    //---------------------------------------------------Initialization---------------------------------------------------//

    public void Initialize()
    {

        // Subscribes to group changes so this page is left when another group is picked while it
        // is open.
        SingletonMonoBehaviour<UIPanelController>.Instance.GetPanelByName("TopBar").GetComponent<UITopBar>().onChangedSelectedGroup += OnGroupSelectedChange;

        // Initialize must run before SetContent, which calls setControlsActive on this array.
        visibleControls = new GameObject[]{tmpName.gameObject, tmpGroup.gameObject, tmpStars.gameObject, tmpActivitiesFinished.gameObject, rectContent.gameObject};
    }

    private GameObject[] visibleControls;
    private void setControlsActive(bool active)
    {
        foreach(GameObject c in visibleControls)
        {
            c.SetActive(active);
        }
    }

    public void ButtonReturn()
    {
        Return();
    }

    public void OnGroupSelectedChange()
    {
        // Group changes while this panel is hidden need no action.
        if (!controlPanelDetails.Showing) return;
        Return();
    }

    public void SetContent(CConnection.Profile source)
    {
        // A second request during a load is dropped, not queued.
        if (loading) return;
        // Hides the old data so the previous profile is not visible while the new one loads.
        setControlsActive(false);
        loadingCoroutine = StartCoroutine(Load(source));
    }

    public void Return()
    {
        // Stops the pending load and clears the flag so a later SetContent is accepted again.
        if (loading)
        {
            if (loadingCoroutine != null)
                StopCoroutine(loadingCoroutine);
            loading = false;
        }
        SingletonMonoBehaviour<UIPanelController>.Instance.ShowPanel("ControlPanel");
    }

    private void SetDictionary()
    {
        // Captures the labels' current text as their templates. It is called only once, from
        // UpdateContent, before any placeholder has been replaced. Dictionary.Add would throw if
        // two fields pointed to the same label.
        dictionaryDefaultStrings = new Dictionary<TextMeshProUGUI, string>();
        dictionaryDefaultStrings.Add(tmpName, tmpName.text);
        dictionaryDefaultStrings.Add(tmpGroup, tmpGroup.text);
        dictionaryDefaultStrings.Add(tmpStars, tmpStars.text);
        dictionaryDefaultStrings.Add(tmpUsedTime, tmpUsedTime.text);
        dictionaryDefaultStrings.Add(tmpActivitiesFinished, tmpActivitiesFinished.text);
    }

    //---------------------------------------------------UpdateContent---------------------------------------------------//

    private void UpdateContent()
    {
        // Lazy setup on the first content update.
        if (detailBoxInstances == null) detailBoxInstances = new List<Transform>();
        if (dictionaryDefaultStrings == null) SetDictionary();

        StartCoroutine(ContentUpdater());
    }

    private IEnumerator ContentUpdater() 
    {
        // Restores the templates and removes the old boxes before filling; otherwise the
        // placeholders would already be gone from the labels.
        ClearContent();

        UpdateHeaderContent();

        for (int i = 0; i < unitStatsList.Count; i++)
        { 
            AddDetailBox(unitStatsList[i]);
        }

        setControlsActive(true);
        // Waits one frame so the newly created boxes are part of the layout before the vertical
        // layout and the size fitter are recomputed.
        yield return null;

        rectContent.SetLayoutVertical();
        rectContent.CalculateLayoutInputVertical();
        rectContentFitter.SetLayoutVertical();

    }

    private void UpdateHeaderContent()
    {
        string name = tmpName.text;
        string group = tmpGroup.text;
        string stars = tmpStars.text;
        string usedTime = tmpUsedTime.text;
        string activitiesFinished = tmpActivitiesFinished.text;

        // The name template takes the first name in <val1> and the last name in <val0>; commas are
        // stripped from the last name only.
        name = name.Replace("<val1>", sourceProfile.first_name).Replace("<val0>", sourceProfile.last_name.Replace(",", ""));
        // <val1> has no source here and is replaced by an empty string.
        group = group.Replace("<val0>", sourceGroup.Title).Replace("<val1>", "");
        stars = stars.Replace("<val0>", sourceProfile.curricula_earned_stars.ToString()).Replace("<val1>", sourceProfile.total_curricula_stars.ToString());
        // Used time has no data source and shows 0 for both values.
        usedTime = usedTime.Replace("<val0>", "0").Replace("<val1>", "0");
        activitiesFinished = activitiesFinished.Replace("<val0>", sourceProfile.curricula_activities_played.ToString());

        tmpName.text = name;
        tmpGroup.text = group;
        tmpStars.text = stars;
        tmpUsedTime.text = usedTime;
        tmpActivitiesFinished.text = activitiesFinished;
    }

    private void AddDetailBox(UnitStats stats)
    {
        // Clones the hidden template under the same parent, so the layout group arranges the
        // clones while the template itself stays inactive.
        GameObject instance = Instantiate(prefabDetailBox, prefabDetailBox.transform.parent);
        instance.SetActive(true);

        // Child paths are fixed, and a prefab with other child names makes Find return null. The
        // header is "Unidad " plus the number UnitButton.GetUnitNumber gives for the unit's index
        // in its course, then the unit title.
        instance.transform.Find("Title/TMPHeader").GetComponent<TextMeshProUGUI>().text = "Unidad " + UnitButton.GetUnitNumber(stats.unitIndex) + ". " + stats.unit.title;
        // Example: 3 played records in a unit of 5 games shows "3/5".
        instance.transform.Find("Data/Right/FinishedActivities/TMPFinishedActivities").GetComponent<TextMeshProUGUI>().text = stats.totalActivities + "/" + stats.unit.games.Count();
        instance.transform.Find("Data/Left/Stars/TMPStars").GetComponent<TextMeshProUGUI>().text = stats.stars + "/" + stats.totalStars;

        detailBoxInstances.Add(instance.transform);
    }

    private void ClearContent()
    {
        foreach(KeyValuePair<TextMeshProUGUI, string> kvp in dictionaryDefaultStrings)
        {
            kvp.Key.text = kvp.Value;
        }

        foreach(Transform t in detailBoxInstances)
        {
            Destroy(t.gameObject);
        }
        detailBoxInstances.Clear();

        // Keeps the template hidden; only the clones are shown.
        prefabDetailBox.SetActive(false);
    }

    //---------------------------------------------------Data Loading---------------------------------------------------//

    private IEnumerator Load(CConnection.Profile source)
    {
        loading = true;

        // The loading popup stays up until UpdateContent has started the rebuild.
        UILoader.Start(UILoaderComponents.PanelType.PopUp, UILoaderComponents.ContentType.Wheel);
        UILoader.UpdateText("Cargando información del usuario.");

        doneLoadingProfile = false;
        doneLoadingGroup = false;
        doneLoadingUnitsStats = false;

        // Profile and group are set synchronously, so their wait loops exit at once; only the
        // stats request waits on the network.
        LoadProfile(source);
        while (!doneLoadingProfile) yield return null;

        LoadGroup();
        while (!doneLoadingGroup) yield return null;

        LoadUnitsStats();
        while (!doneLoadingUnitsStats) yield return null;

        // UpdateContent starts its own coroutine, so the loader closes and loading is cleared
        // before that coroutine's layout pass one frame later.
        UpdateContent();

        UILoader.End();
        loading = false;
    }

    private void LoadProfile(CConnection.Profile source)
    {
        sourceProfile = source;
        doneLoadingProfile = true;
    }

    private void LoadGroup()
    {
        // Uses the first group the manager returns for the student's groups; at least one is
        // expected.
        var groupList = SingletonMonoBehaviour<ProfileManager>.Instance.GetGroups(sourceProfile.groups_as_student);
        sourceGroup = groupList[0];
        doneLoadingGroup = true;
    }

    private void LoadUnitsStats() 
    {
        // The response callback parses the body as a JSON array of per-game records and hands it
        // on to SetUnits. doneLoadingUnitsStats is set only along that path, so Load waits until
        // the callback runs.
        CConnection.Inst.Get(CConnection.GameStatsUrl(sourceProfile.id), r =>
        {
            var loadedGameStats = JsonConvert.DeserializeObject<List<DownloadedUnitStats>>(r.downloadHandler.text);

            //Create UnitStats from results
            FinishedDownloadingUnitsStats(loadedGameStats);
        });
    }

    private void FinishedDownloadingUnitsStats(List<DownloadedUnitStats> stats)
    {
        SetUnits(stats);
    }

    private void SetUnits(List<DownloadedUnitStats> stats)
    {
        unitStatsList = new List<UnitStats>();

        //Get the units from the stats
        List<int> unitsIDList = stats.Select(s1 => s1.unit).Distinct().ToList();
        CCourse[] savedCourse = CCourseRetriever.GetLocalCourses();

        //Transform units' ids into CCourse.Units
        List<CCourse.Unit> allUnits = new List<CCourse.Unit>();
        foreach (var course in savedCourse)
        {
            allUnits.AddRange(course.units);
        }
        // Unit ids come in order of first appearance, because Distinct keeps first occurrences.
        // Each id maps to the first matching unit across all local courses, and ids with no local
        // unit are dropped.
        List<CCourse.Unit> units = unitsIDList.Select(id => allUnits.FirstOrDefault(u => u.id == id)).Where(u => u != null).ToList();

        for (int unitNum = 0; unitNum < units.Count; unitNum++)
        {
            CCourse course = null;
            var unit = units[unitNum];
            int unitIndex = -1;
            // Finds the course that contains the unit and the unit's index there; the inner loop
            // keeps the last match. If no course contains the unit, unitIndex stays -1 and course
            // stays null.
            foreach (CCourse cc in savedCourse)
            {
                unitIndex = -1;
                for (int u = 0; u < cc.units.Length; u++)
                {
                    if (cc.units[u].id == unit.id) unitIndex = u;
                }
                if (unitIndex >= 0)
                {
                    course = cc;
                    break;
                }
            }

            // Aggregates this unit's records. Example: records with 3, 2 and 1 stars in a unit of
            // 4 games give stars 6, totalStars 12 (three per game) and totalActivities 3.
            var currentUnitStats = stats.Where(s => s.unit == unit.id);
            int stars = currentUnitStats.Sum(s => s.stars);
            int totalStars = unit.games.Count() * 3;
            int totalActivities = currentUnitStats.Count();

            unitStatsList.Add(new UnitStats(course, unit, unitIndex, stars, totalStars, totalActivities));
        }

        // Releases the final wait in Load.
        doneLoadingUnitsStats = true;
    }

    //---------------------------------------------------Errors---------------------------------------------------//

    public void ShowError(string message)
    {
        // Closing the error popup sends the user to Home.
        InfoPopUp popup = new InfoPopUp("Error", message);
        popup.OnPopUpClose += OnErrorClose;
    }

    private void OnErrorClose(UIPopUp.PopUpCloseTrigger trigger)
    {
        SingletonMonoBehaviour<UIPanelController>.Instance.ShowPanel("Home");
    }

    //---------------------------------------------------Auxiliary Objects---------------------------------------------------//

    public class DownloadedUnitStats
    {
        /// <summary>
        /// Shape of one downloaded per-game record; Json.NET fills these fields by matching the
        /// JSON property names.
        /// </summary>
        public int score;
        public int stars;
        public int game;
        public int unit;
    }

    /// <summary>
    /// One row of the detail list: a unit's totals for this profile, together with its course and
    /// its index inside that course.
    /// </summary>
    public class UnitStats
    {
        public CCourse.Unit unit;
        public CCourse course;
        public int unitIndex;
        public int stars;
        public int totalStars;
        public int totalActivities;

        public UnitStats(CCourse course, CCourse.Unit unit, int unitIndex, int stars, int totalStars, int totalActivities)
        {
            this.course = course;
            this.unit = unit;
            this.unitIndex = unitIndex;
            this.stars = stars;
            this.totalStars = totalStars;
            this.totalActivities = totalActivities;
        }
    }
}
