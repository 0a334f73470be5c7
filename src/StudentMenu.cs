/*
 * Shows one student's progress per unit. Load requests the student's game stats. SetUnits groups
 * them by unit, matches each unit against the locally stored courses and fills one card per unit.
 * Cards are pooled: Load hides them all, and SetUnits reactivates or creates only as many as there
 * are matched units.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

public class StudentMenu : MonoBehaviour
{
    public TextMeshProUGUI Name;
    public TextMeshProUGUI Accomplishments;
    public RectTransform CardHolder;
    public GameObject CardPrefab;

    private List<StudentUnitCard> cards = new List<StudentUnitCard>();
    private CConnection.Profile profile;
    [SerializeField] private GameObject _loading;

    /// <summary>
    /// Holds one played activity from the stats response; Json.NET fills it by field name.
    /// </summary>
    public class GameStat
    {
        public int score;
        public int stars;
        public int game;
        public int unit;

    }

    public void Load(CConnection.Profile profile)
    {
        _loading.SetActive(true);
        foreach (var card in cards)
		{
            card.gameObject.SetActive(false);
		}

        this.profile = profile;
        Name.text = profile.last_name + ", " + profile.first_name;
        CConnection.Inst.Get(CConnection.GameStatsUrl(profile.id), (UnityWebRequest r) =>
        {
            Debug.Log(CConnection.GameStatsUrl(profile.id));
            List<GameStat> data = JsonConvert.DeserializeObject<List<GameStat>>(r.downloadHandler.text);
            SetUnits(data);
        });

    }

    private void SetUnits(List<GameStat> stats)
    {
        // This uses integer division, so 10 total stars show as 3 activities.
        Accomplishments.text = stats.Count() + " actividades realizadas de " + (profile.total_stars / 3);

        // Distinct keeps each unit id once, in the order it is first seen in the stats.
        var unit_ids = stats.Select(s1 => s1.unit).Distinct().ToList();

        var allCourses = CCourseRetriever.GetLocalCourses();
        var allUnits = new List<CCourse.Unit>();

        foreach (var course in allCourses)
        {
            allUnits.AddRange(course.units);
        }
        // Units with no match among the local courses are dropped and get no card.
        var units = unit_ids.Select(id => allUnits.FirstOrDefault(u => u.id == id)).Where(u => u != null).ToList();

        for (int i = 0; i < units.Count(); i++)
        {
            CCourse currentCourse = null;
            CCourse.Unit unit = units[i];
            int unit_index = -1;
            // Finds the course that holds the unit and the unit's position in it; the unit came
            // from these courses, so a match exists.
            foreach (var course in allCourses)
            {
                unit_index = -1;
                for (int j = 0; j < course.units.Length; j++)
                {
                    if (course.units[j].id == unit.id)
                    {
                        unit_index = j;
                    }

                }
                if (unit_index >= 0)
                {
                    currentCourse = course;
                    break;
                }
            }
            // Example: stats of 2 and 3 stars for a unit with 4 games give 5 of 12 stars and 2
            // activities played.
            int unitAccomplishment = stats.Where(s => s.unit == unit.id).Sum(s => s.stars);
            int unitTotalStars = unit.games.Count() * 3;
            int unitActivitiesPlayed = stats.Count(s => s.unit == unit.id);

            StudentUnitCard card;
            if (i >= cards.Count)
            {
                // Parenting with worldPositionStays false keeps the prefab's layout values under
                // CardHolder.
                card = Instantiate(CardPrefab).GetComponent<StudentUnitCard>();
                card.transform.SetParent(CardHolder, false);
                cards.Add(card);
            }
            else
            {
                card = cards[i];
            }
            card.gameObject.SetActive(true);
            card.SetData(unit_index, currentCourse, unit.title, unitAccomplishment, unitTotalStars, unitActivitiesPlayed);
        }
        _loading.SetActive(false);
    }
}
