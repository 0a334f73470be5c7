/*
 * Represents a course and its tree of grade, subject, units, pages, extra contents and games, all
 * built from JSON fetched through an IDownloader. ApplyData copies the fields of the course's own
 * JSON, then requests each child by id; each response callback builds a fresh child object, which
 * parses its own JSON the same way and stores it at that child's fixed index in a pre-sized array.
 * Loaded and Failed walk this tree to report progress. RetryFailedDownloads re-requests items
 * marked failed and clears Saved when any are found. Save writes the course with JsonUtility plus
 * a separate meta file for section image names, which LoadMeta copies back by unit index.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Serializable so that Save can write the whole course, with its nested item classes, through
/// JsonUtility.
/// </summary>
[Serializable]
public class CCourse
{
    public const string TEMARIO_FIELD = "topics"; // This can change depending on who placed the .json on the server
    public const string DIFFICULTY_FIELD = "difficulty";

    public const string TYPE_GAMES = "games";

    public const string ID = "id";
    public const string TITLE = "title";
    public const string NAME = "name";
    public const string DESCRIPTION = "description";
    public const string USE_PROGRESSION = "use_progression";
    public const string PAGES = "pages";
    public const string SECTIONS = "sections";
    public const string INDEX = "index";
    public const string SECTION_NAMES = "section_names";
    public const string GAMES = "games";
    public const string COUNRTY = "country";
    public const string UNITS = "units";
    public const string TEXT = "text";
    public const string TEXTS = "texts";
    public const string TEACHER_PAGE = "teacher_page";
    public const string TYPE = "type";
    public const string GRADE = "grade";

    public const string COURSES_FOLDER = "courses";
    public const string UNITS_FOLDER = "units";

    public const string EXTRA_CONTENT = "extra_contents";

    // Types of extra content
    public static readonly string[] POPUPS = new string[] { "teacher_guide", "deepen", "curiosity" };
    /// <summary>
    /// Type values that ExtraContent.ApplyData parses as dialogues; POPUPS lists the type values
    /// parsed as text popups.
    /// </summary>
    public static readonly string[] DIALOGUES = new string[] { "dialogue"};
    public const string CHARACTERS = "characters";
    public const string CHARACTER = "character";
    public const string COLORS = "colors";
    public const string COLOR = "color";
    public const string LINES = "lines";
    public const string LINE = "line";

    
    public const string SLOT = "slot";
    public const string SLOTS = "slots";
    public const string AMOUNT = "amount";
    public const string EXTRA = "extra";
    public const string EXTRASLOTS = "extra_slots";
    public const string EXTRAS = "extras";
    
    public const string ITEMS = "items";

    public const string IMAGE = "image";
    public const string IMAGES = "images";
    
    public const string AUDIO = "audio";

    public const string OPTIONS = "options";
    public const string CORRECT = "correct";
    public const string POSITION = "position";

    /// <summary>
    /// A page whose type is this value is stored with type TYPE_GAMES instead.
    /// </summary>
    public const string ACTIVITIES = "challenge";

    public const string VALUE = "value";

    public const string POS_X = "x";
    public const string POS_Y = "y";

    public const string LAST_UPDATED = "last_updated";

    /// <summary>
    /// Handed down to every child item so that the whole tree requests its data through the same
    /// downloader.
    /// </summary>
    private IDownloader downloader;

    public int id;
    public string title;
    public string description;
    public Grade grade;
    public Subject subject;
    public string country;
    public Unit[] units;
    /// <summary>
    /// Set only by the ApplyData overloads, from a network or HTTP error or a null JSON node;
    /// children keep their own flags, which Failed() reads separately.
    /// </summary>
    public bool failed;

    /// <summary>
    /// Holds the last applied JSON; kept out of serialization so the saved file contains only the
    /// parsed fields.
    /// </summary>
    [NonSerialized]
    private JSONNode _data;

    public IDownloader Downloader { get { return downloader; } }

    public CCourse(IDownloader downloader) {
        this.downloader = downloader;
    }

    /// <summary>
    /// Becomes true after Save and goes back to false when a retry finds a failed item, telling
    /// callers the saved file may be stale.
    /// </summary>
    public bool Saved {
        get; private set;
    }

    private string FilePath {
        get {
            return COptions.Inst.dataPath + "/" + RelativeFilePath;
        }
    }

    private string RelativeFilePath {
        get {
            return COURSES_FOLDER + "/" + id + ".json";
        }
    }

    /// <summary>
    /// Looks the course id up in CConnection.CoursesDir; ReDownload fetches from this address.
    /// </summary>
    protected virtual string URL {
        get {
            return CConnection.CoursesDir[id];
        }
    }

    /// <summary>
    /// False until the grade response has arrived and been applied, because grade is assigned only
    /// in that callback. Each unit slot must also be non-null and report Loaded, so unit slots that
    /// are still empty keep the course unloaded.
    /// </summary>
    public bool Loaded {
        get {
            if (grade == null || !grade.Loaded) {
                return false;
            }
            foreach (Unit u in units) {
                if (u == null || !u.Loaded) {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// On a network or HTTP error the course is only marked failed and its previous field values
    /// stay as they were.
    /// </summary>
    public void ApplyData(UnityWebRequest aRequest) {
        if (aRequest.isNetworkError || aRequest.isHttpError) {
            failed = true;
            return;
        }
        ApplyData(JSON.Parse(aRequest.downloadHandler.text));
    }

    /// <summary>
    /// A null node marks the course failed; otherwise failed is cleared before the fields are
    /// overwritten.
    /// </summary>
    public void ApplyData(JSONNode aJson) {
        _data = aJson;
        if (_data == null) {
            failed = true;
            return;
        }
        failed = false;
        ApplyData();
    }

    /// <summary>
    /// The indexer results convert implicitly to int and string through SimpleJSON, so a missing
    /// key gives that conversion's default.
    /// </summary>
    public void ApplyData() {
        id = _data[ID];
        title = _data[TITLE];
        description = _data[DESCRIPTION];
        country = _data[COUNRTY];

        // The units entry is an array of unit ids; any other value leaves the course with an empty
        // units array.
        JSONNode tUnits = _data[UNITS];
        if (tUnits != null && tUnits.IsArray) {
            JSONArray arr = tUnits.AsArray;
            int[] tList = new int[arr.Count];
            for (int i = 0; i < tList.Length; i++) {
                tList[i] = arr[i].AsInt;
            }
            GetUnitList(tList);
        } else {
            units = new Unit[0];
        }

        // The grade is requested by id; the subject is parsed from an object embedded in the
        // course JSON and needs no request.
        Downloader.Get(Downloader.GradeUrl(_data[GRADE].AsInt), (aRequest) => {
            grade = new Grade(Downloader);
            grade.ApplyData(aRequest);
        });

        JSONNode tSubject = _data["subject"];
        if (tSubject != null) {
            subject = new Subject(Downloader);
            subject.ApplyData(tSubject);
        }
    }

    // Gets list of units from information given
    void GetUnitList(int[] aList) {
        // Sizes units before any response arrives so each callback can write straight to its slot.
        CourseItem.AdjustLength(ref units, aList.Length);
        for (int i = 0; i < aList.Length; i++) {
            // Copies the loop variable so each callback keeps its own index instead of sharing the
            // loop's single variable.
            int tInd = i;
            Downloader.Get(Downloader.UnitUrl(aList[tInd]), (aRequest) => {
                OnGetUnit(aRequest, tInd);
            });
        }
    }
    /// <summary>
    /// A new Unit is stored even when its request failed, so the slot is filled and Failed() can
    /// report it.
    /// </summary>
    void OnGetUnit(UnityWebRequest aRequest, int aIndex) {
        var unit = new Unit(Downloader);
        unit.ApplyData(aRequest);
        units[aIndex] = unit;
    }

    /// <summary>
    /// Passes the UnityWebRequest overload of ApplyData as the callback, so errors go through the
    /// same failed handling.
    /// </summary>
    public void ReDownload() {
        Downloader.Get(URL, ApplyData);
    }

    public string MetaPath {
        get {
            return COptions.Inst.dataPath + "/" + RelativeMetaPath;
        }
    }

    /// <summary>
    /// Replaces the last ".json" of the data file path, so id 7 gives "courses/7.json" and then
    /// "courses/7.meta.json".
    /// </summary>
    public string RelativeMetaPath {
        get {
            int tIndex = RelativeFilePath.LastIndexOf(".json");
            return RelativeFilePath.Remove(tIndex) + ".meta.json";
        }
    }

    /// <summary>
    /// Creates the courses folder under tFolder if it is missing, then writes the course JSON and
    /// the meta file side by side.
    /// </summary>
    public void Save(string tFolder) {
        string tPath = Path.Combine(tFolder, RelativeFilePath);
        string tDir = Path.GetDirectoryName(tPath);
        if (!Directory.Exists(tDir)) {
            Directory.CreateDirectory(tDir);
        }
        File.WriteAllText(tPath, JsonUtility.ToJson(this));
        Debug.Log(tPath);

        // section_image_names is NonSerialized on Unit, so it is written here in a parallel array,
        // one MetaUnit per unit in the same order.
        MetaData tMeta = new MetaData() {
            units = new MetaData.MetaUnit[units.Length]
        };
        for (int i = 0; i < units.Length; i++) {
            MetaData.MetaUnit tUnit = new MetaData.MetaUnit() {
                section_image_names = units[i].section_image_names
            };
            tMeta.units[i] = tUnit;
        }
        File.WriteAllText(Path.Combine(tFolder, RelativeMetaPath), JsonUtility.ToJson(tMeta));
        Saved = true;
    }

    public void Save() {
        Save(COptions.Inst.dataPath);
    }

    /// <summary>
    /// Copies names only for indices both arrays have; with 3 saved entries and 5 units, units 3
    /// and 4 keep their current names.
    /// </summary>
    public void LoadMeta(string text) {
        MetaData tMeta = JsonUtility.FromJson<MetaData>(text);
        int max = Mathf.Min(tMeta.units.Length, units.Length);
        for (int i = 0; i < max; i++) {
            units[i].section_image_names = tMeta.units[i].section_image_names;
        }
    }

    public void LoadMeta() {
        string tPath = MetaPath;
        if (!File.Exists(tPath)) {
            // When no ".meta.json" file exists, falls back to the data path with ".meta" appended,
            // such as "courses/7.json.meta"; if neither exists nothing is loaded.
            tPath = FilePath + ".meta";
        }
        if (File.Exists(tPath)) {
            LoadMeta(File.ReadAllText(tPath));
        }
    }

    /// <summary>
    /// A grade that has not arrived yet (null) does not count as failed; the first failing unit
    /// ends the search.
    /// </summary>
    public bool Failed() {
        if (grade != null && grade.Failed()) {
            return true;
        }
        foreach (Unit u in units) {
            if (u.Failed()) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each item reports its failed flag to RetryCallback before re-requesting itself.
    /// </summary>
    public void RetryFailedDownloads() {
        grade.RetryIfFailed(RetryCallback);
        foreach (Unit u in units) {
            u.RetryIfFailed(RetryCallback);
        }
    }

    /// <summary>
    /// Any failed item seen during a retry clears Saved so the course is saved again later.
    /// </summary>
    void RetryCallback(bool aFailed) {
        if (aFailed) {
            Saved = false;
        }
    }


    /// <summary>
    /// Base for every downloadable item: holds id, title and description, and the failed and Loaded
    /// flags that subclasses extend.
    /// </summary>
    [Serializable]
    public class CourseItem {
        public int id;
        public string title;
        public string description;
        public bool failed = false;

        [NonSerialized]
        protected JSONNode _data;

        private IDownloader downloader;

        public virtual bool Loaded {
            get; protected set;
        }

        public IDownloader Downloader { get { return downloader; } }

        public CourseItem(IDownloader downloader) {
            this.downloader = downloader;
        }

        /// <summary>
        /// Subclasses return their own downloader address; ReDownload fetches from whichever
        /// address the subclass supplies.
        /// </summary>
        protected virtual string URL {
            get {
                return "/" + id + "/";
            }
        }

        public void ApplyData(UnityWebRequest aRequest) {
            if (aRequest.isNetworkError || aRequest.isHttpError) {
                failed = true;
                return;
            }
            ApplyData(JSON.Parse(aRequest.downloadHandler.text));
        }

        public void ApplyData(JSONNode aJson) {
            _data = aJson;
            if (_data == null) {
                failed = true;
                return;
            }
            failed = false;
            ApplyData();
        }

        /// <summary>
        /// Sets Loaded to true; subclasses that must wait for child downloads set it back to false
        /// after calling this.
        /// </summary>
        public virtual void ApplyData() {
            id = _data[ID];
            title = _data[TITLE];
            description = _data[DESCRIPTION];
            Loaded = true;
        }

        public void ReDownload() {
            Downloader.Get(URL, ApplyData);
        }

        /// <summary>
        /// The callback runs first, with the flag's value at call time, and only then is a failed
        /// item requested again.
        /// </summary>
        public virtual void RetryIfFailed(Action<bool> aCallback) {
            aCallback(failed);
            if (failed) {
                ReDownload();
            }
        }

        public virtual bool Failed() {
            return failed;
        }

        /// <summary>
        /// Creates the array at the requested length when it is null, otherwise resizes it through
        /// ListUtils.
        /// </summary>
        public static void AdjustLength<T>(ref T[] aList, int aLength) where T : CourseItem {
            if (aList == null) {
                aList = new T[aLength];
            } else {
                ListUtils.AdjustLength(ref aList, aLength);
            }
            foreach (T item in aList) { //If unit or page had to be initialized again set Loaded false
                if (item != null) {
                    item.Loaded = false;
                }
            }
        }
    }

    [Serializable]
    public class Grade : CourseItem {

        public int difficulty;

        public Grade(IDownloader downloader) : base(downloader) {
        }


        protected override string URL {
            get {
                return Downloader.GradeUrl(id);
            }
        }

        public override void ApplyData() {
            base.ApplyData();
            difficulty = _data[DIFFICULTY_FIELD];
        }
    }

    [Serializable]
    public class Subject : CourseItem {

        public int difficulty;

        public Subject(IDownloader downloader) : base(downloader) {
        }

        protected override string URL {
            get {
                return Downloader.GradeUrl(id);
            }
        }

        public override void ApplyData() {
            base.ApplyData();
            difficulty = _data[DIFFICULTY_FIELD];
        }
    }

    /// <summary>
    /// Parsed into one of two shapes according to its type: a dialogue, held as parallel arrays of
    /// characters, colors and lines, or a text popup.
    /// </summary>
    [Serializable]
    public class ExtraContent : CourseItem {

        public string type;
        public ContentType contentType;

        // For dialogues
        public string[] characters; //images
        public string[] colors; // csv
        public string[] lines; // text

        // For teacher instructions and other text popups;
        public string text;

        public ExtraContent(IDownloader downloader) : base(downloader) {
        }

        protected override string URL {
            get {
                return Downloader.ExtraContentUrl(id);
            }
        }

        /// <summary>
        /// A type matching neither list leaves contentType at its default, TextPopup, the first
        /// member.
        /// </summary>
        public enum ContentType { TextPopup, Dialogue };

        public override void ApplyData() {
            base.ApplyData();
            if (failed) return;
            type = _data[TYPE];

            // Each of the three arrays is read from a list of objects, taking one named field per
            // entry; a missing or non-array list gives an empty array.
            if (ListUtils.Contains(DIALOGUES, type)) {
                JSONNode tCh = _data[CHARACTERS];
                if (tCh != null && tCh.IsArray) {
                    JSONArray arr = tCh.AsArray;
                    characters = new string[arr.Count];
                    for (int i = 0; i < characters.Length; i++) {
                        characters[i] = arr[i][CHARACTER];
                    }
                } else {
                    characters = new string[0];
                }

                JSONNode tCls = _data[COLORS];
                if (tCls != null && tCls.IsArray) {
                    JSONArray arr = tCls.AsArray;
                    colors = new string[arr.Count];
                    for (int i = 0; i < colors.Length; i++) {
                        colors[i] = arr[i][COLOR];
                    }
                } else {
                    colors = new string[0];
                }

                JSONNode tLns = _data[LINES];
                if (tLns != null && tLns.IsArray) {
                    JSONArray arr = tLns.AsArray;
                    lines = new string[arr.Count];
                    for (int i = 0; i < lines.Length; i++) {
                        lines[i] = arr[i][LINE];
                    }
                } else {
                    lines = new string[0];
                }

                contentType = ContentType.Dialogue;
            } else if (ListUtils.Contains(POPUPS, type)) {
                // Popup types keep only the text field; the dialogue arrays are left untouched.
                text = _data[TEXT];
                contentType = ContentType.TextPopup;
            }
        }
    }

    /// <summary>
    /// A page of text whose extra contents are downloaded separately by id; it counts as loaded
    /// only after every one of them has answered.
    /// </summary>
    [Serializable]
    public class Page : CourseItem {
        public string text;
        public string type;
        public bool teacher_page;

        // All extra contents are in this array no matter the type
        public ExtraContent[] extraContents;

        public Page(IDownloader downloader) : base(downloader) {
        }

        protected override string URL {
            get {
                return Downloader.PageUrl(id);
            }
        }

        /// <summary>
        /// Children are retried only when the page itself loaded, since a failed page re-requests
        /// everything when it downloads again.
        /// </summary>
        public override void RetryIfFailed(Action<bool> aCallback) {
            if (!failed) {
                foreach (ExtraContent ec in extraContents) {
                    ec.RetryIfFailed(aCallback);
                }
            }
            base.RetryIfFailed(aCallback);
        }

        public override bool Failed() {
            if (base.Failed()) {
                return true;
            }
            foreach (ExtraContent ec in extraContents) {
                if (ec.Failed()) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Loaded is cleared after the base call so the page waits for its extra contents, unless
        /// it has none.
        /// </summary>
        public override void ApplyData() {
            base.ApplyData();
            if (failed) return;
            Loaded = false;
            text = _data[TEXT];
            type = _data[TYPE];
            JSONNode tt = _data[TEACHER_PAGE];
            // Anything other than a JSON boolean, including a missing key, counts as false.
            if(tt != null && tt.IsBoolean) {
                teacher_page = tt.AsBool;
            }else {
                teacher_page = false;
            }
            if(type == ACTIVITIES) {
                type = TYPE_GAMES;
            }

            JSONNode ecList = _data[EXTRA_CONTENT];
            if (ecList != null && ecList.IsArray) {
                JSONArray arr = ecList.AsArray;
                int[] tList = new int[arr.Count];
                for (int i = 0; i < tList.Length; i++) {
                    // Each entry converts implicitly to an int id.
                    tList[i] = arr[i];
                }
                GetExtraContentList(tList);
            } else {
                extraContents = new ExtraContent[0];
                Loaded = true;
            }
        }

        // Gets list of extra contents from information given
        void GetExtraContentList(int[] aIDs) {
            // An empty id list marks the page loaded at once, because no callback would ever do
            // it.
            AdjustLength(ref extraContents, aIDs.Length);
            if(aIDs.Length == 0) {
                Loaded = true;
                return;
            }
            // Counts answered requests, failed ones included, so the page becomes loaded after all
            // of them have answered; with 3 ids, the third callback sets Loaded.
            int tLoaded = 0;
            for (int i = 0; i < aIDs.Length; i++) {
                int tInd = i;
                Downloader.Get(Downloader.ExtraContentUrl(aIDs[i]), (aRequest) => {
                    OnGetExtraContent(aRequest, tInd);
                    tLoaded++;
                    if (tLoaded >= extraContents.Length) {
                        Loaded = true;
                    }
                });
            }
        }
        void OnGetExtraContent(UnityWebRequest aRequest, int aIndex) {
            var ec = new ExtraContent(Downloader);
            ec.ApplyData(aRequest);
            extraContents[aIndex] = ec;
        }

        /// <summary>
        /// Returns the first extra content whose type equals aTag, or null when none matches.
        /// </summary>
        ExtraContent GetExtraContentByTag(string aTag) {
            foreach(ExtraContent ec in extraContents) {
                if (ec.type == aTag)
                    return ec;
            }
            return null;
        }
    }

    /// <summary>
    /// A unit of pages and games with section boundaries; it is loaded only when every page and
    /// game slot is filled and loaded.
    /// </summary>
    [Serializable]
    public class Unit : CourseItem {
        public bool use_progression;
        public Page[] pages;
        public int[] sections;
        public string[] section_names;
        /// <summary>
        /// Kept out of the course JSON and persisted through the meta file instead.
        /// </summary>
        [NonSerialized]
        public string[] section_image_names;
        public bool ImagesLoaded { get; set; }

        public string date_downloaded;
        /// <summary>
        /// Parses the stored string; when it is null or unparseable, TryParse overwrites t, so
        /// DateTime.MinValue is returned rather than the current time.
        /// </summary>
        public DateTime DateDownloaded {
            get {
                DateTime t = DateTime.UtcNow;
                DateTime.TryParse(date_downloaded, out t);
                return t;
            }
            set {
                date_downloaded = value.ToString();
            }
        }

        public int difficulty;
        public string[] temario;
        public string[] topics;

        public Game[] games;

        public Unit(IDownloader downloader) : base(downloader) {
        }

        /// <summary>
        /// Reports from the pages and games arrays only; null arrays or any empty or unloaded slot
        /// give false.
        /// </summary>
        public override bool Loaded {
            get {
                if(pages == null || games == null) {
                    return false;
                }
                foreach (Page p in pages) {
                    if (p == null || !p.Loaded) {
                        return false;
                    }
                }
                foreach(Game g in games) {
                    if(g==null || !g.Loaded) {
                        return false;
                    }
                }
                return true;
            }
            protected set {
                base.Loaded = value;
            }
        }

        protected override string URL {
            get {
                return Downloader.UnitUrl(id);
            }
        }

        /// <summary>
        /// Pages and games are retried only when the unit itself loaded; otherwise the unit's own
        /// re-download requests them again.
        /// </summary>
        public override void RetryIfFailed(Action<bool> aCallback) {
            if (!failed) {
                foreach(Page p in pages) {
                    p.RetryIfFailed(aCallback);
                }
                foreach(Game c in games) {
                    c.RetryIfFailed(aCallback);
                }
            }
            base.RetryIfFailed(aCallback);
        }

        public override bool Failed() {
            if (base.Failed()) {
                return true;
            }
            foreach (Page p in pages) {
                if (p.Failed()) {
                    return true;
                }
            }
            foreach (Game c in games) {
                if (c.Failed()) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// When the unit has no download date yet, the server date does not parse, the server date
        /// is not earlier than the last download, or something below it failed, the whole body is
        /// parsed again and the games and pages are requested again.
        /// </summary>
        public override void ApplyData() {
            base.ApplyData();
            if (failed)
                return;

            DateTime tLastUpd;
            // Returns early, keeping the existing pages and games, when the unit has a stored
            // download date later than the server's last_updated and nothing in it failed. Only a
            // unit that was already applied, such as one re-downloaded through ReDownload, can
            // have that date.
            if(date_downloaded != null && date_downloaded.Trim() != "" && DateTime.TryParse(_data[LAST_UPDATED], out tLastUpd) && tLastUpd < DateDownloaded && !Failed()) {
                return;
            }

            difficulty = _data[DIFFICULTY_FIELD].AsInt;
            JSONNode temDat = _data[TEMARIO_FIELD];
            if (temDat != null && temDat.IsArray) {
                var count = _data[TEMARIO_FIELD].AsArray.Count;
                temario = new string[count];
                JSONArray arrNd = _data[TEMARIO_FIELD].AsArray;
                for (int i = 0; i < temario.Length; i++) {
                    temario[i] = arrNd[i].Value;
                }
            } else {
                temario = new string[0];
            }

            // Stamped before the child requests are made, so the next ApplyData compares
            // last_updated against this moment.
            DateDownloaded = DateTime.UtcNow;

            JSONNode d = _data[SECTIONS];
            if(d != null && d.IsArray) {
                var arr = d.AsArray;
                sections = new int[arr.Count];
                for (int i = 0; i < sections.Length; i++) {
                    // Converts each one-based index from the JSON to zero-based; entries of 1, 5
                    // and 10 become 0, 4 and 9.
                    sections[i] = arr[i][INDEX].AsInt - 1;
                }
                // An empty or missing sections list becomes a single section starting at page 0,
                // so GetProgression always has an entry.
                if(sections.Length == 0) {
                    sections = new int[1];
                    sections[0] = 0;
                }
            }else {
                sections = new int[1];
                sections[0] = 0;
            }

            // When the key is missing, section_names keeps its previous value, possibly null;
            // SetSectionNames fills the gaps later.
            if(_data[SECTION_NAMES] != null && _data[SECTION_NAMES].IsArray) {
                var arr = _data[SECTION_NAMES].AsArray;
                section_names = new string[arr.Count];
                for (int i = 0; i < section_names.Length; i++) {
                    section_names[i] = arr[i].Value;
                }
            }
            
            use_progression = _data[USE_PROGRESSION];

            // Games are requested before pages, each written to its own slot by index as responses
            // arrive.
            JSONNode tNd = _data[CCourse.GAMES];
            if (tNd != null && tNd.IsArray) {
                var arr = tNd.AsArray;
                var tList = new int[arr.Count];
                for (int i = 0; i < tList.Length; i++) {
                    tList[i] = arr[i].AsInt;
                }
                GetGamesList(tList);
            } else {
                games = new Game[0];
            }

            tNd = _data[PAGES];
            if (tNd != null && tNd.IsArray) {
                var arr = tNd.AsArray;
                var tList = new int[arr.Count];
                for (int i = 0; i < tList.Length; i++) {
                    tList[i] = arr[i].AsInt;
                }
                GetPagesList(tList);
            } else {
                pages = new Page[0];
            }
        }

        // Gets list of games from information given
        void GetGamesList(int[] aList) {
            AdjustLength(ref games, aList.Length);
            for (int i = 0; i < aList.Length; i++) {
                int tInd = i;
                Downloader.Get(Downloader.GameUrl(aList[i]), (aRequest) => {
                    OnGetGame(aRequest, tInd);
                });
            }
        }
        void OnGetGame(UnityWebRequest aRequest, int aIndex) {
            var game = new Game(Downloader);
            game.ApplyData(aRequest);
            games[aIndex] = game;
        }
        // Gets list of pages from information given
        void GetPagesList(int[] aList) {
            AdjustLength(ref pages, aList.Length);
            for (int i = 0; i < aList.Length; i++) {
                int tInd = i;
                Downloader.Get(Downloader.PageUrl(aList[i]), (aRequest) => {
                    OnGetPage(aRequest, tInd);
                });
            }
        }
        void OnGetPage(UnityWebRequest aRequest, int aIndex) {
            var page = new Page(Downloader);
            page.ApplyData(aRequest);
            pages[aIndex] = page;
        }

        public int PageCount {
            get {
                return pages.Length;
            }
        }

        /// <summary>
        /// Returns the index of the section containing the page; with sections 0, 4 and 9, page 5
        /// gives 1, page 12 gives 2 and a negative page is treated as page 0.
        /// </summary>
        public int GetProgression(int aIndex) {
            if (aIndex < 0) {
                aIndex = 0;
            }
            if (sections == null)
                sections = new int[0];
            // Starts at 1 because section 0 always begins at the first page; the first boundary
            // above the page ends the search.
            for(int i = 1; i < sections.Length; i++) {
                if(aIndex < sections[i]) {
                    return i - 1;
                }
            }
            return sections.Length - 1;
        }

        /// <summary>
        /// Marks the images as loaded and calls the callback before yielding a single frame;
        /// aOnStep is not called.
        /// </summary>
        public IEnumerator FindSectionImages(Action aCallback, Action aOnStep = null) {
            ImagesLoaded = true;
            if (aCallback != null)
                aCallback();
            yield return null;
        }

        /// <summary>
        /// Clamps out-of-range indices to the nearest page; with 4 pages, 9 gives page 3 and -2
        /// gives page 0.
        /// </summary>
        public Page GetPage(int aIndex) {
            if (aIndex < 0) aIndex = 0;
            else if (aIndex >= pages.Length) aIndex = pages.Length - 1;
            return pages[aIndex];
        }

        /// <summary>
        /// Finds the first image referenced in the first page's text. When none is found it waits
        /// one frame and then passes an empty string; when the first page is still null, the empty
        /// string is passed without waiting.
        /// </summary>
        public IEnumerator FindFirstImage(Action<string> aCallback) {
            var tImages = new List<string>();
            if (pages[0] != null) {
                CCourseRetriever.GetImages(pages[0].text, ref tImages, false, false);
                if (tImages.Count > 0) {
                    aCallback(tImages[0]);
                    yield break;
                } else {
                    yield return null;
                }
            }
            aCallback("");
        }

        /// <summary>
        /// Collects the images of every page in page order into one array.
        /// </summary>
        public string[] GetAllImages() {
            List<string> tImages = new List<string>();
            foreach(Page p in pages) {
                CCourseRetriever.GetImages(p.text, ref tImages, false, false);
            }
            return tImages.ToArray();
        }

        /// <summary>
        /// Acts only when there are fewer names than both defaults and sections. With 1 name, 3
        /// defaults and 5 sections, the result keeps name 0, takes defaults 1 and 2, and sets names
        /// 3 and 4 to "".
        /// </summary>
        public void SetSectionNames(string[] aDefaults) {
            if(section_names == null) {
                section_names = new string[0];
            }
            if(section_names.Length < aDefaults.Length && section_names.Length < sections.Length) {
                int max = Mathf.Min(sections.Length, aDefaults.Length);
                string[] tSn = new string[sections.Length];
                for (int i = 0; i < section_names.Length; i++) {
                    tSn[i] = section_names[i];
                }
                for (int i = section_names.Length; i < max; i++) {
                    tSn[i] = aDefaults[i];
                }
                for (int i = max; i < sections.Length; i++) {
                    tSn[i] = "";
                }
                section_names = tSn;
            }
        }
    }

    [Serializable]
    public class GameItemImage {
        public string image;
    }

    /// <summary>
    /// Filled directly by Game.ApplyData from the items array of the game JSON; it makes no request
    /// of its own.
    /// </summary>
    [Serializable]
    public class GameItem : CourseItem {
        public string text;
        public bool value;
        public string image;
        public string[] options;
        public string audio;
        public int[] correct;
        public Vector2 position;
        public Vector2[] slots;
        public GameItemImage[] images;

        public GameItem(IDownloader downloader) : base(downloader) { }

    }

    /// <summary>
    /// A game parsed entirely from its own JSON, including its items, so it is loaded as soon as
    /// its response is applied.
    /// </summary>
    [Serializable]
    public class Game : CourseItem {

        public string type;

        public string slot;
        public string[] extra;
        public Vector2[] extraSlots;
        public int amount;

        public GameItem[] items;

        protected override string URL {
            get {
                return Downloader.GameUrl(id);
            }
        }

        public Game(IDownloader downloader) : base(downloader) { }

        public override void ApplyData() {
            base.ApplyData();
            slot = _data[SLOT];
            type = _data[TYPE];
            JSONNode amountNode = _data[AMOUNT];
            // amount changes only when the JSON holds a number; otherwise the previous value
            // stays.
            if (amountNode != null && amountNode.IsNumber) {
                amount = amountNode.AsInt;
            }
            JSONNode extraData = _data[EXTRAS];
            if(extraData!=null && extraData.IsArray) {
                var exarr = extraData.AsArray;
                extra = new string[exarr.Count];
                for(int i = 0; i < extra.Length; i++)
                {
                    JSONNode ecData = exarr[i];
                    extra[i] = ecData[EXTRA];
                }
            }

            JSONNode extraSlotsData = _data[EXTRASLOTS];
            if (extraSlotsData != null && extraSlotsData.IsArray) {
                var exarr = extraSlotsData.AsArray;
                extraSlots = new Vector2[exarr.Count];
                for (int i = 0; i < extraSlots.Length; i++) {
                    JSONNode ecData = exarr[i];
                    extraSlots[i] = new Vector2(ecData[POS_X].AsFloat, ecData[POS_Y].AsFloat);
                }
            }
            
            JSONNode itemData = _data[ITEMS];
            if(itemData!=null && itemData.IsArray) {
                var itarr = itemData.AsArray;
                items = new GameItem[itarr.Count];
                for (int i = 0; i < items.Length; i++) {
                    JSONNode itData = itarr[i];
                    // The item's position is first read from x and y on the item itself and is
                    // then replaced by a nested position object when one is present.
                    var newItem = new GameItem(Downloader) {
                        text = itData[TEXT],
                        description = itData[DESCRIPTION],
                        image = itData[IMAGE],
                        audio = itData[AUDIO],
                        title = itData[TITLE],
                        value = itData[VALUE].AsBool,
                        position = new Vector2(itData[POS_X].AsFloat, itData[POS_Y].AsFloat)
                    };
                    
                    JSONNode optionsData = itData[OPTIONS];
                    if(optionsData != null && optionsData.IsArray) {
                        var opArr = optionsData.AsArray;
                        newItem.options = new string[opArr.Count];
                        for (int j = 0; j < newItem.options.Length; j++) {
                            newItem.options[j] = opArr[j][TEXT];
                        }
                    }
                    
                    JSONNode correctData = itData[CORRECT];
                    if (correctData != null && correctData.IsArray) {
                        var arr = correctData.AsArray;
                        newItem.correct = new int[arr.Count];
                        for (int j = 0; j < newItem.correct.Length; j++) {
                            var t = arr[j][CORRECT];
                            // An entry whose correct field is not a number stays 0 in the array.
                            if (t.IsNumber) {
                                newItem.correct[j] = t.AsInt;
                            }
                        }
                    }

                    JSONNode imagesData = itData[IMAGES];
                    if (imagesData != null && imagesData.IsArray) {
                        var arr = imagesData.AsArray;
                        newItem.images = new GameItemImage[arr.Count];
                        for (int j = 0; j < newItem.images.Length; j++) {
                            var t = arr[j][IMAGE];
                            newItem.images[j] = new GameItemImage {
                                image = t
                            };
                        }
                    }

                    if (itData[POSITION] != null) {
                        newItem.position = new Vector2(itData[POSITION][POS_X].AsFloat, itData[POSITION][POS_Y].AsFloat);
                    }

                    var tSlots = itData[SLOTS];
                    if (tSlots != null && tSlots.IsArray) {
                        JSONArray sArr = tSlots.AsArray;
                        newItem.slots = new Vector2[tSlots.Count];
                        for(int j = 0; j < newItem.slots.Length; j++) {
                            var slot = sArr[j];
                            // The JSONNode values convert implicitly to float.
                            newItem.slots[j] = new Vector2(slot[POS_X], slot[POS_Y]);
                        }
                    }
                    items[i] = newItem;
                }
            }

            // Set even for a failed request, since this method runs only when JSON was parsed and
            // the failed flag is not checked here.
            this.Loaded = true;
        }
    }

    /// <summary>
    /// Layout of the meta file written by Save and read by LoadMeta.
    /// </summary>
    [Serializable]
    private class MetaData {
        public MetaUnit[] units;

        [Serializable]
        public class MetaUnit {
            public string[] section_image_names;
        }
    }

    /// <summary>
    /// Pairs a unit with the course that contains it.
    /// </summary>
    [Serializable]
    public class Tuple {
        public Unit unit;
        public CCourse course;

        public Tuple(Unit unit, CCourse course) {
            this.unit = unit;
            this.course = course;
        }
    }
}
