/*
 * Holds the persisted settings and per-page progress as a lazily loaded singleton. Inst loads from
 * a file named from the user profile id plus "save", and Save writes back to that same name
 * through CSaveLoad. Progress is keyed by unit, then page, and page time can also be posted to the
 * server through CConnection. Reset saves, reloads, wipes PlayerPrefs, reapplies volumes and
 * raises onReset.
 */
using System;
using System.Collections.Generic;
using Dictionary = System.Collections.Generic.Dictionary<int, SaveData.PageData>;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class SaveData
{
    public const int MAX_SCORE = 3;

    public static Action onReset;

    private const string FILENAME = "save";

    private static SaveData _inst;
    public float masterVolume = 1f;
    public float fxVolume = 1f;
    public float musicVolume = 1f;
    public float voiceVolume = 1f;
    public Dictionary<int, Dictionary> units;
    public bool studentTutorial;
    public bool teacherTutorial;
    public bool ratedStudent;
    public bool ratedTeacher;
    /// <summary>
    /// This field defaults to true while the other seen flags default to false.
    /// </summary>
    public bool newCardNotificationSeen = true;
    public bool deckTutorialSeen;
    public bool ttGameTutorialSeen;
    public bool sparkSeen;
    public int triviaRecord = 5;
    public string font = "";
    public int fontSizeMod;
    public bool nightMode;
    public bool smallCaps;

    private static string currentFileName = "";

    public static SaveData Inst
    {
        get
        {
            if (_inst == null)
            {
                Load();
            }
            return _inst;
        }
    }

    #region Constructors

    /// <summary>
    /// Default constructor.
    /// </summary>
    public SaveData()
    {
        units = new Dictionary<int, Dictionary>();
        masterVolume = 1f;
        fxVolume = 1f;
        musicVolume = 1f;
        voiceVolume = 1f;
        studentTutorial = false;
        teacherTutorial = false;
        ratedStudent = false;
        ratedTeacher = false;
    }

    #endregion

    #region Unit Management

    public void SetData(int aUnit, int aPage, PageData aData)
    {
        // units may be null after deserialization, so it is rebuilt before use.
        if (units == null)
        {
            units = new Dictionary<int, Dictionary>();
        }

        Dictionary unit;
        if (units.ContainsKey(aUnit))
        {
            unit = units[aUnit];
        }
        else
        {
            unit = new Dictionary();
            units.Add(aUnit, unit);
        }
        
        // An existing entry for the page is overwritten; otherwise a new one is added. The
        // PageData reference is stored as given.
        if (unit.ContainsKey(aPage))
        {
            unit[aPage] = aData;
        }
        else
        {
            unit.Add(aPage, aData);
        }
    }

    public static void UploadPageData(int aUnit, int aPage, PageData aData)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>
        {
            {"profile", CConnection.UserProfile.id.ToString()},
            {"unit", aUnit.ToString()},
            {"page", aPage.ToString()},
            {"time_spent", Mathf.FloorToInt(aData.timeSpent * 1000).ToString()},
            {"extra", ""}
        };

        // This reads CConnection.UserProfile.id, so a profile must be present; the URL is looked
        // up by that id.
        UploadDataRec(CConnection.PageStatsAddTime[CConnection.UserProfile.id], dict);
    }

    public static void UploadDataRec(string aURL, Dictionary<string, string> aData, Action<bool> onDone = null)
    {
        CConnection.Inst.Post(aURL, aData, aRequest =>
        {
            // onDone receives true when the request had an HTTP or network error, and false on
            // success.
            if (onDone != null)
                onDone(aRequest.isHttpError || aRequest.isNetworkError);
        });

    }

    public PageData GetData(int aUnit, int aPage)
    {
        Dictionary unit;
        if (units.ContainsKey(aUnit))
        {
            unit = units[aUnit];
        }
        else
        {
            // A missing unit or page returns a fresh PageData that is not stored. Changes to it
            // are kept only if passed back through SetData.
            return new PageData();
        }

        return unit.ContainsKey(aPage) ? unit[aPage] : new PageData();
    }

    public bool PagesSeen(int aNumOfPages)
    {
        int sum = 0;
        // This counts seen pages in Inst rather than this instance and returns as soon as the
        // count is reached. For example, with 2 seen pages and 3 requested it returns false.
        foreach (var unit in Inst.units)
        {
            foreach (var page in unit.Value)
            {
                if (!page.Value.seenOnce) continue;
                sum++;

                if (sum >= aNumOfPages)
                    return true;
            }
        }

        return false;
    }

    #endregion

    #region UnitData

    /// <summary>
    /// Stores the data of one page.
    /// </summary>
    [Serializable]
    public class PageData
    {
        public bool cleared;
        public bool seenOnce;
        public List<VocabularyData> vocabulary;
        public float timeSpent;

        public List<VocabularyData> Vocabulary
        {
            get
            {
                if (vocabulary == null)
                {
                    vocabulary = new List<VocabularyData>();
                }
                return vocabulary;
            }
        }

        public VocabularyData vocabularyDataForId(int id)
        {
            Debug.Log("vocabulary is null; " + (vocabulary == null));
            // Find returns null when no entry has the id.
            return Vocabulary.Find(v => v.id == id);
        }

        public void setVocabularyData(int id, VocabularyData data)
        {
            // An entry with a matching id is replaced in place; otherwise data is appended.
            int index = Vocabulary.FindIndex(v => v.id == id);
            if (index >= 0)
            {
                Vocabulary[index] = data;
            }
            else
            {
                Vocabulary.Add(data);
            }
        }

        public PageData()
        {
            cleared = false;
            seenOnce = false;
            vocabulary = new List<VocabularyData>();
        }

        /// <summary>
        /// The copy shares the same vocabulary list, so edits to the list show in both.
        /// </summary>
        public PageData Clone()
        {
            return new PageData
            {
                cleared = cleared,
                seenOnce = seenOnce,
                vocabulary = vocabulary,
                timeSpent = timeSpent
            };
        }
    }

    [Serializable]
    public class VocabularyData
    {
        public List<Vector2> positions;
        public List<int> drops;

        public List<int> Drops
        {
            get
            {
                if (drops == null)
                {
                    drops = new List<int>();
                }
                return drops;
            }
        }

        public int id;

        public VocabularyData()
        {
            positions = new List<Vector2>();
            drops = new List<int>();
        }
    }

    [Serializable]
    public struct Vector2
    {
        public float x;
        public float y;

        public static implicit operator Vector2(UnityEngine.Vector2 v)
        {
            return new Vector2
            {
                x = v.x,
                y = v.y
            };
        }

        public static implicit operator UnityEngine.Vector2(Vector2 v)
        {
            return new UnityEngine.Vector2(v.x, v.y);
        }
    }

    #endregion

    #region Save / Load

    public static void Load()
    {
        _inst = new SaveData();
        currentFileName = FILENAME;
        if (CConnection.UserProfile != null)
        {
            // For example, profile id 42 gives "42save"; without a profile the name stays "save".
            currentFileName = CConnection.UserProfile.id + currentFileName;
        }

        // _inst is passed by ref, so CSaveLoad can replace the default instance with loaded data.
        CSaveLoad.Load(ref _inst, currentFileName);
    }

    public static void Save()
    {
        if (_inst != null)
        {
            CSaveLoad.Save(_inst, currentFileName);
        }
    }

    public static void Reset()
    {
        // Save writes the current instance before Load rebuilds it from the file named for the
        // current profile.
        Save();
        Load();

        // Resets everything inside PlayerPrefs as well.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

        // Volumes are reapplied after PlayerPrefs is cleared.
        GlobalValues.SetVolumes();

        if (onReset != null)
            onReset();
    }

    #endregion

    #region Trivia Records

    public void SetTriviaRecord(int record)
    {
        triviaRecord = record;
    }
    public int GetTriviaRecord()
    {
        return triviaRecord;
    }

    #endregion
}
