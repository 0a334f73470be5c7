/*
 * Loads course data from three places: resources bundled with the build, JSON files saved under
 * the app's data folder, and the server. It also gathers the image and audio file names that
 * course content refers to. The static methods read local data, and GetLocalCourses merges bundled
 * and saved courses, sorted by grade and then by title. The instance, reached through Inst,
 * fetches course lists. Each valid listed course that is not saved yet is built, polled by a
 * coroutine until loaded, and saved. The caller's callback runs once every entry is marked done.
 * Failures set IsError and Error and OR a bit into ErrorCode, which GetAssignedCourses resets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using HtmlAgilityPack;
using UnityEngine.Networking;
using SimpleJSON;

public class CCourseRetriever {

    /// <summary>
    /// These are the JSON keys read from server course entries. COURSES_FOLDER names both the
    /// bundled Resources folder and the subfolder of the data path.
    /// </summary>
    public const string ID = "id";
    public const string TITLE = "title";
    public const string DESCRIPTION = "description";
    public const string COUNRTY = "country";
    public const string UNITS = "units";
    public const string GRADE = "grade";
    public const string COURSES_FOLDER = "courses";    
    public const string UNITS_FOLDER = "units";
    public static bool Offline = false;

    /// <summary>
    /// Each value is a separate bit, so several failures combine with |=. For example, a course
    /// failure plus a grade failure gives 0b_1001, which is 9.
    /// </summary>
    [Flags]
    public enum ErrorCodes {
        None = 0b_0000,
        CouldntRetrieveCourse = 0b_0001,
        CouldntRetrieveUnit = 0b_0010,
        CouldntRetrievePage = 0b_0100,
        CouldntRetrieveGrade = 0b_1000,
        CouldntRetrieveGame=0b_1_0000,
        CouldntRetrieveUser=0b_10_0000

    }
    public ErrorCodes ErrorCode { get; private set; }

    public bool Done { get; private set; }
    public string Error { get; private set; }
    public bool IsError { get; private set; }
    private static CCourseRetriever _inst;

    /// <summary>
    /// The single instance is created on first access and reused after that.
    /// </summary>
    public static CCourseRetriever Inst { get {
            if (_inst == null) {
                _inst = new CCourseRetriever();
            }
            return _inst;
        } }
    /// <summary>
    /// Every bundled text asset not named with ".meta" is parsed as a course and paired with the
    /// asset named its name plus ".meta". First throws InvalidOperationException if that companion
    /// asset is absent.
    /// </summary>
    public static CCourse[] GetOfflineCourses()
    {
        TextAsset[] courses = Resources.LoadAll<TextAsset>(COURSES_FOLDER);
        List<CCourse> list = new List<CCourse>();
        foreach (TextAsset coursData in courses.ToList())
        {
            if (coursData.name.EndsWith(".meta") == true)
            {                
                continue;
            }
            CCourse curso = JsonUtility.FromJson<CCourse>(coursData.text);
            TextAsset metaData= courses.First(asset => asset.name == coursData.name + ".meta");
            curso.LoadMeta(metaData.text);
            list.Add(curso);
        }
        list.Sort(SortCourse);
        return list.ToArray();
    }
    /// <summary>
    /// Saved courses replace bundled ones that have the same id. For example, bundled ids 1 and 2
    /// with saved ids 2 and 3 give bundled 1 plus saved 2 and 3, sorted with SortCourse.
    /// </summary>
    public static CCourse[] GetLocalCourses() {
        List<CCourse> list = GetOfflineCourses().ToList();
        List<CCourse> downloadedCourses = new List<CCourse>();
        string fullDir = COptions.Inst.dataPath + "/" + COURSES_FOLDER;
        if (Directory.Exists(fullDir))
        {
            string[] files = Directory.GetFiles(fullDir, "*.json");
            for (int i = 0; i < files.Length; i++)
            {
                // The companion ".meta.json" files are skipped so that only course files are
                // parsed as CCourse.
                if (files[i].EndsWith(".meta.json") == true){
                    continue;
                }
                try {
                    CCourse curso = JsonUtility.FromJson<CCourse>(File.ReadAllText(files[i]));
                    // Failed downloads are retried first. A course that still reports failure is
                    // handed to GlobalValues.SaveCourseWhenOK, and it is still listed.
                    curso.RetryFailedDownloads();
                    if (curso.Failed()){
                        GlobalValues.SaveCourseWhenOK(curso);
                    }

                    curso.LoadMeta();
                    downloadedCourses.Add(curso);
                }
                catch (Exception e) {
                    Debug.LogWarning("Couldn't load course: " + files[i]+" "+e.Message);
                }
            }
        }
        // This must run before AddRange. Removing after adding would also drop the saved courses,
        // because each of them matches its own id.
        list.RemoveAll(c => downloadedCourses.Exists(o => c.id == o.id));

        list.AddRange(downloadedCourses);

        list.Sort(SortCourse);

        
        return list.ToArray();
    }

    /// <summary>
    /// Compares grade titles first and clamps the result to -1 or 1, then breaks ties with the
    /// course title. For example, grade "1" against grade "2" gives -1 whatever the course titles
    /// are.
    /// </summary>
    static int SortCourse(CCourse aCourse1, CCourse aCourse2) {
        int comp = String.Compare(aCourse1.grade.title, aCourse2.grade.title);
        if (comp < 0) {
            return -1;
        }
        if (comp > 0) {
            return 1;
        }
        return String.Compare(aCourse1.title, aCourse2.title);

    }
    /// <summary>
    /// Deletes every file in the courses folder, meta files included, but leaves the folder itself
    /// in place.
    /// </summary>
    public static void RemoveAllLocalCourses() {
        string fullDir = COptions.Inst.dataPath + "/" + COURSES_FOLDER;
        if (Directory.Exists(fullDir))
        {
            string[] files = Directory.GetFiles(fullDir);
            for (int i = 0; i < files.Length; i++)
            {
                File.Delete(files[i]);
            }
        }
    }

    /// <summary>
    /// Every file in the units folder is parsed, whatever its extension. A missing folder gives an
    /// empty array, and unreadable files are logged and skipped.
    /// </summary>
    public static CCourse.Unit[] GetLocalUnits()
    {
        string fullDir = COptions.Inst.dataPath + "/" + UNITS_FOLDER;
        if (Directory.Exists(fullDir))
        {
            string[] files = Directory.GetFiles(fullDir);
            List<CCourse.Unit> list = new List<CCourse.Unit>();
            for (int i = 0; i < files.Length; i++)
            {
                try
                {
                    CCourse.Unit unit = JsonUtility.FromJson<CCourse.Unit>(File.ReadAllText(files[i]));
                    list.Add(unit);
                }
                catch
                {
                    Debug.LogWarning("Couldn't load unit: " + files[i]);
                }
            }
            return list.ToArray();
        }
        else
        {
            return new CCourse.Unit[0] { };
        }
    }

    /// <summary>
    /// Always requests the student course list, and also the teacher list when the profile is a
    /// teacher. The URLs are deduplicated with a HashSet, so aCallback fires only after one
    /// completion per distinct URL.
    /// </summary>
    public void GetAssignedCourses(Action aCallback, Action<int> aTotal, Action aOndownloadCourse) {
        ErrorCode = ErrorCodes.None;
        List<string> tURL = new List<string> { CConnection.CoursesAsStudentDir[CConnection.UserProfile.id] };
        if (CConnection.UserProfile.is_teacher == true) {
            tURL.Add(CConnection.CoursesAsTeacherDir[CConnection.UserProfile.id]);
        }
        int tFinished = 0;
        Action tCallback = () => {
            tFinished++;
            // If the student and teacher URLs are identical, the set holds one URL, so the first
            // completion is enough.
            if (tFinished >= new HashSet<string>(tURL).Count) {
                if (aCallback != null)
                {
                    aCallback();
                    Debug.Log("termina de descargar cursos");
                }

                    
            }
        };
        foreach (string tURL2 in new HashSet<string>(tURL)) {
            Debug.Log("Getting: " + tURL2);
            CConnection.Inst.Get(tURL2, (aRequest) => {
                OnGetCourseList(aRequest, tCallback, aTotal, aOndownloadCourse);
            });
        }

    }

    /// <summary>
    /// Processes a curricula's course list the same way, but passes the caller's callback straight
    /// through without any counting.
    /// </summary>
    public void DownloadCurriculaCourses(int curriculaId, Action callback, Action<int> total, Action onDownloadCourse) {
        CConnection.Inst.Get(CConnection.CurriculaCoursesUrl(curriculaId), (r) => {
            OnGetCourseList(r, callback, total, onDownloadCourse);
        });
    }

    /// <summary>
    /// A failed request records the error and still calls aCallback, so callers that count
    /// completions keep progressing. On success, each array entry is checked. A valid entry already
    /// saved is done at once. A valid entry not saved is downloaded and saved before it is marked
    /// done. An invalid entry is marked done without a download.
    /// </summary>
    public void OnGetCourseList(UnityWebRequest aRequest, Action aCallback, Action<int> aTotal, Action aOndownloadCourse) {
        if (aRequest.isNetworkError || aRequest.isHttpError) {
            Debug.LogWarning(aRequest.error+" "+aRequest.downloadHandler.text);
            IsError = true;
            Error = aRequest.error;
            ErrorCode |= ErrorCodes.CouldntRetrieveCourse;
            aCallback();
            return;
        }

        string tHtmlText = aRequest.downloadHandler.text;

        string fullDir = COptions.Inst.dataPath + "/" + COURSES_FOLDER;
        if (!Directory.Exists(fullDir)) { Directory.CreateDirectory(fullDir); }
        Debug.Log( aRequest.downloadHandler.text);
        JSONArray tCourses = JSON.Parse(aRequest.downloadHandler.text).AsArray;
        List<JSONNode> downloadedCourses = new List<JSONNode>();

        // A response that is not an array skips all processing and calls aCallback directly.
        if (tCourses.IsArray) {
            if (aTotal != null)
                aTotal(tCourses.Count);

            // tDone and tIDs hold one slot per listed course, indexed by the entry's position in
            // the array.
            bool[] tDone = new bool[tCourses.Count];
            int[] tIDs = new int[tCourses.Count];
            for (int i = 0; i < tCourses.Count; i++) {
                // A C# for loop shares a single i across iterations, so the lambda below captures
                // the copy tInd to mark its own slot rather than the final value of i.
                int tInd = i;
                if (CheckCourseIntegrity(tCourses[tInd]) == true) {


                    CourseID tCorseID = new CourseID {
                        ID = tCourses[i][ID].AsInt,
                        title = tCourses[i][TITLE]
                    };
                    tIDs[i] = tCorseID.ID;

                    // A saved file whose parsed id matches counts as downloaded, so the course is
                    // not fetched again.
                    if (IsCourseLocal(tCorseID) == true) {
                        downloadedCourses.Add(tCourses[tInd]);
                        tDone[i] = true;
                        if (aOndownloadCourse != null)
                            aOndownloadCourse();
                    } else {
                        // When the course finishes loading it is saved and its slot is set.
                        // aCallback runs when that was the last pending slot.
                        ApplyCourse(tCourses[tInd], (aCourse) => {
                            aCourse.Save();
                            tDone[tInd] = true;
                            if (ListUtils.AllTrue(tDone))
                                aCallback();
                            if (aOndownloadCourse != null)
                                aOndownloadCourse();
                        });
                    }
                }
                else {
                    // An invalid entry still records its numeric id when there is one, and -1
                    // otherwise, so tIDs keeps one value per position.
                    if (tCourses[i][ID] != null && tCourses[i][ID].IsNumber) {
                        tIDs[i] = tCourses[i][ID].AsInt;
                    }
                    else {
                        tIDs[i] = -1;
                    }
                    Debug.Log("Integrity error: \n" + tCourses.ToString());
                    tDone[tInd] = true;
                    if (aOndownloadCourse != null)
                        aOndownloadCourse();
                }
            }
            // The ids of every listed course, valid or not, are added to the user profile, which
            // is then saved along with the offline credentials.
            CConnection.UserProfile.AddCourses(tIDs);
            CConnection.SaveUser();
            OfflineLogin.Instance.UpdateUserCredentials(CConnection.Token, CConnection.UserProfile);

            // This covers lists where every entry was local or invalid. When downloads are still
            // pending, their completion lambdas call aCallback instead.
            if (ListUtils.AllTrue(tDone)) {
                aCallback();
            }
        }
        else {
            aCallback();
        }
    }

    /// <summary>
    /// An entry is valid only with an array under "units", a "grade" value, and a numeric "id". For
    /// example, an entry with "id":"7" as a string fails.
    /// </summary>
    private bool CheckCourseIntegrity(JSONNode aData) {
        SimpleJSON.JSONNode tUnits = aData[UNITS];
        if (tUnits == null || tUnits.IsArray == false) {
            return false;
        }
        if (aData[GRADE] == null) {
            return false;
        }
        SimpleJSON.JSONNode tID = aData[ID];
        if (tID==null || tID.IsNumber == false) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Looks for "&lt;id&gt;.json" in the courses folder and re-parses it to confirm that the
    /// stored id matches. It creates the folder if it is missing.
    /// </summary>
    private bool IsCourseLocal(CourseID aCourse) {
        string tDataDir = COptions.Inst.dataPath + "/" + COURSES_FOLDER + "/";
        if (!Directory.Exists(tDataDir)) { Directory.CreateDirectory(tDataDir); }
        string tFileName = tDataDir + aCourse.ID + ".json";
        bool tRet = false;
        if (File.Exists(tFileName)) {
            tRet = JsonUtility.FromJson<CCourse>(File.ReadAllText(tFileName)).id == aCourse.ID;
        }
        return tRet;
    }
    public void GetCourse(int aCourseID, Action<CCourse> aCallback) {
        CConnection.Inst.Get(CConnection.CoursesDir[aCourseID],
            (aRequest) => {
                OnGetCourse(aRequest, aCallback);
            });
    }

    /// <summary>
    /// On a network or HTTP error the callback receives null. Otherwise the parsed body is built
    /// into a course through ApplyCourse.
    /// </summary>
    private void OnGetCourse(UnityWebRequest aRequest, Action<CCourse> aCallback) {
        if (aRequest.isNetworkError || aRequest.isHttpError) {
            Debug.LogWarning(aRequest.error);
            IsError = true;
            Error = aRequest.error;
            ErrorCode |= ErrorCodes.CouldntRetrieveCourse;
            if(aCallback!=null)
                aCallback(null);
            return;
        }
        string tHtmlText = aRequest.downloadHandler.text;
        JSONNode tObject = JSON.Parse(tHtmlText);
        ApplyCourse(tObject, aCallback);
    }
    /// <summary>
    /// Builds a CCourse from the JSON and then polls it on GlobalValues.Inst's coroutine runner, so
    /// the callback runs only after the course reports Loaded.
    /// </summary>
    private static void ApplyCourse(JSONNode aData, Action<CCourse> aCallback) {
       
        CCourse tCourse = new CCourse(CConnection.Inst);
        tCourse.ApplyData(aData);
        Debug.Log("Downloading course: " + tCourse.id + ") " + tCourse.title);
        GlobalValues.Inst.StartCoroutine(OnCourseDone(tCourse, aCallback));
    }

    /// <summary>
    /// Checks once per frame. If Loaded never becomes true, the callback is never invoked.
    /// </summary>
    static IEnumerator OnCourseDone(CCourse aCourse, Action<CCourse> aCallback) {
        while(aCourse.Loaded == false) {
            yield return null;
        }
        if (aCallback != null)
            aCallback(aCourse);
    }

    private void GetGrade(int aGradeID, Action<CCourse.Grade> aCallback) {
        CConnection.Inst.Get(CConnection.GradesDir[aGradeID],
            (aRequest) => {
                OnGetGrade(aRequest, aGradeID, aCallback);
            });
    }

    /// <summary>
    /// Only network errors take the failure path here. An HTTP error response still goes to
    /// Grade.ApplyData.
    /// </summary>
    private void OnGetGrade(UnityWebRequest aRequest, int aID, Action<CCourse.Grade> aCallback) {
        if (aRequest.isNetworkError) {
            Debug.LogWarning(aRequest.error);
            IsError = true;
            Error = aRequest.error;
            ErrorCode |= ErrorCodes.CouldntRetrieveGrade;
            if (aCallback != null)
                aCallback(null);
            return;
        }
        
        CCourse.Grade tGrade = new CCourse.Grade(CConnection.Inst);
        tGrade.ApplyData(aRequest);
        aCallback(tGrade);
    }

    /// <summary>
    /// Collects references from the HTML of every page and from every game in every unit.
    /// Duplicates are kept.
    /// </summary>
    public static List<string> GetAllImages(CCourse aCourse) {
        List<string> tRet = new List<string>();
        for (int i = 0; i < aCourse.units.Length; i++) {
            for (int j = 0; j < aCourse.units[i].pages.Length; j++) {
                GetImages(aCourse.units[i].pages[j].text, ref tRet);
            }
            for (int j = 0; j < aCourse.units[i].games.Length; j++) {
                GetImages(aCourse.units[i].games[j], ref tRet);
            }
        }
        return tRet;
    }

    /// <summary>
    /// Returns the first reference found in the first page's HTML, or null. The unit needs at least
    /// one page.
    /// </summary>
    public static string GetFirstUnitImage(CCourse.Unit aUnit) {
        List<string> tRet = new List<string>();
        GetImages(aUnit.pages[0].text, ref tRet);
        if (tRet.Count > 0) {
            return tRet[0];
        }
        return null;
    }

    public static List<string> GetAllUnitImages(CCourse.Unit aUnit) {
        List<string> tRet = new List<string>();
        for (int i = 0; i < aUnit.pages.Length; i++) {
            GetImages(aUnit.pages[i].text, ref tRet);
        }
        for (int i = 0; i < aUnit.games.Length; i++) {
            GetImages(aUnit.games[i], ref tRet);
        }
        return tRet;
    }

    /// <summary>
    /// Adds one entry for each unit that has an image, in unit order. Units without an image return
    /// "" and are filtered out here.
    /// </summary>
    public static List<string> GetFirstImages(CCourse aCourse) {
        List<string> tRet = new List<string>();
        for (int i = 0; i < aCourse.units.Length; i++) {
            string tImage = GetFirstImageInUnit(aCourse.units[i]);
            if (tImage.Trim() != "") {
                tRet.Add(tImage);
            }
        }
        return tRet;
    }
    
    /// <summary>
    /// Pages are scanned in order with aOnlyOne set, and the scan stops at the first page that
    /// yields any reference.
    /// </summary>
    private static string GetFirstImageInUnit(CCourse.Unit aUnit) {
        List<string> tList = new List<string>();
        for (int i = 0; i < aUnit.pages.Length; i++) {
            GetImages(aUnit.pages[i].text, ref tList, true, false);
            if (tList.Count > 0) {
                return tList[0];
            }
        }
        return "";
    }

    /// <summary>
    /// Item images, nested item images and the slot are always collected. Item titles count as file
    /// names only for "dnd2" and "draganddrop", and the game title for any type starting with
    /// "dnd". For example, a "dnd1" game adds its title but no item titles.
    /// </summary>
    public static void GetImages(CCourse.Game aGame, ref List<string> aList) {
        bool bCanHaveText = aGame.type == "dnd2" || aGame.type == "draganddrop";
        for (int i = 0; i < aGame.items.Length; i++) {
            if (aGame.items[i].image != null && aGame.items[i].image.Trim() != "") {
                aList.Add(aGame.items[i].image);
            }
            if (bCanHaveText == true && aGame.items[i].title != null && aGame.items[i].title.Trim() != "") {
                aList.Add(aGame.items[i].title);
            }
            if (aGame.items[i].images.Length > 0) {
                for (int j = 0; j < aGame.items[i].images.Length; j++) {
                    aList.Add(aGame.items[i].images[j].image);
                }
            }
        }
        if (aGame.type.StartsWith("dnd") || aGame.type == "draganddrop") {
            if (aGame.title != null && aGame.title.Trim() != "") {
                aList.Add(aGame.title);
            }
        }
        if (aGame.slot != null && aGame.slot.Trim() != "") {
            aList.Add(aGame.slot);
        }
    }

    /// <summary>
    /// Appends file references from tags in a fixed order: img, sequence, animation, touch, button
    /// img, button audio, then wordcomplete audio. With aOnlyOne set it returns after the first tag
    /// that adds something. Null HTML leaves the list unchanged.
    /// </summary>
    public static void GetImages(string aHtmlText, ref List<string> aList, bool aOnlyOne = false, bool debug = false) {
        if (aHtmlText == null) {
            return;
        }
        HtmlDocument tDoc = new HtmlDocument();
        tDoc.LoadHtml(aHtmlText);

        var tNodes = tDoc.DocumentNode.SelectNodes("//img");
        if (tNodes != null) {
            foreach (HtmlNode tNode in tNodes) {
                var tAttribute = tNode.Attributes["src"];
                if (tAttribute != null) {
                    aList.Add(tAttribute.Value);
                    if(aOnlyOne==true)
                        return;
                }
            }
        }

        //<sequence sec="" images="aaa_0167.jpg,Flower_1.jpg,Flower_2.jpg" fps="6"></sequence>
        var tSeqNodes = tDoc.DocumentNode.SelectNodes("//sequence");
        if (tSeqNodes != null) {
            foreach (HtmlNode tNode in tSeqNodes) {
                var tAttribute = tNode.Attributes["images"];
                if (tAttribute != null) {
                    // The list is split on commas without trimming. For example, "a.jpg, b.jpg"
                    // adds "a.jpg" and " b.jpg", and an empty attribute adds one empty string.
                    string[] tList = tAttribute.Value.Split(',');
                    aList.AddRange(tList);
                    if( tList.Length>0 && aOnlyOne == true)
                        return;
                }
            }
        }

        tSeqNodes = tDoc.DocumentNode.SelectNodes("//animation");
        if (tSeqNodes != null) {
            foreach (HtmlNode tNode in tSeqNodes) {
                var tAttribute = tNode.Attributes["images"];
                if (tAttribute != null) {
                    string[] tList = tAttribute.Value.Split(',');
                    aList.AddRange(tList);
                    if (tList.Length > 0 && aOnlyOne == true)
                        return;
                }
            }
        }
        //<touch type="grow" src="a_b.jpg"/>
        tSeqNodes = tDoc.DocumentNode.SelectNodes("//touch");
        if (tSeqNodes != null) {
            foreach (HtmlNode tNode in tSeqNodes) {
                var tAttribute = tNode.Attributes["src"];
                if (tAttribute != null) {
                    aList.Add(tAttribute.Value);
                    if (aOnlyOne == true)
                        return;
                }
            }
        }
        //<button type="object" img="8.jpg" image_over="8_over.jpg" audio="8.mp3">
        tSeqNodes = tDoc.DocumentNode.SelectNodes("//button");
        if (tSeqNodes != null) {
            foreach (HtmlNode tNode in tSeqNodes) {
                var tAttribute = tNode.Attributes["img"];
                if (tAttribute != null) {
                    aList.Add(tAttribute.Value);
                    if (aOnlyOne == true)
                        return;
                }
            }
        }
        // This second pass over the same button nodes adds the audio names after every button
        // image.
        if (tSeqNodes != null) {
            foreach (HtmlNode tNode in tSeqNodes) {
                var tAttribute = tNode.Attributes["audio"];
                if (tAttribute != null) {
                    aList.Add(tAttribute.Value);
                    if (aOnlyOne == true)
                        return;
                }
            }
        }
        tSeqNodes = tDoc.DocumentNode.SelectNodes("//wordcomplete");
        if (tSeqNodes != null) {
            foreach (HtmlNode tNode in tSeqNodes) {
                var tAttribute = tNode.Attributes["audio"];
                if (tAttribute != null) {
                    aList.Add(tAttribute.Value);
                    if (aOnlyOne == true)
                        return;
                }
            }
        }
    }
    /// <summary>
    /// Returns true only when no element is false, so an empty array gives true.
    /// </summary>
    public static bool AllDone(bool[] aList) {
        for (int i = 0; i < aList.Length; i++) {
            if (aList[i] == false) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Pairs a course id with its title. IsCourseLocal reads only ID.
    /// </summary>
    public class CourseID {
        public int ID;
        public string title;
    }
}
