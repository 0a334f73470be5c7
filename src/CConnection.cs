/*
 * Central networking component, reached through the single instance set in Awake. It builds API
 * URLs from the serialized _connectionData. It sends GET, POST and PUT requests as coroutines that
 * carry the client credentials and a bearer token, and it downloads images and audio into
 * COptions.Inst.dataPath with a JSON meta file beside each one. Login and Refresh post a grant to
 * login_dir, and OnLogin then stores the returned TokenData through CSaveLoad. OnLogin next
 * fetches ME, persists the Profile and only then calls the caller's callback. At most MAX_REQUESTS
 * GETs run at once; extra ones wait in _requests.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;
using UnityEngine.UI;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

public class CConnection : MonoBehaviour, IDownloader
{

    /// <summary>
    /// Shape of the token endpoint's JSON, filled by JsonUtility in OnLogin and persisted under
    /// SAVEFILE; date is overwritten with local time after a successful login so Expired can
    /// compute the deadline.
    /// </summary>
    [Serializable]
    public class TokenData
    {
        public int expires_in;//"expires_in": 3600
        public DateTime date;//"date": "2017-08-29T17:23:01.906002Z"
        public string access_token;
        public string scope;//"scope":"write"
        public string refresh_token;
        public string error;
        public string error_description;
        /// <summary>
        /// Strings start empty rather than null, so a fresh TokenData (as Logout stores) reads as
        /// logged out: SometimeLoggedIn sees no error and an empty access_token.
        /// </summary>
        public TokenData()
        {
            access_token = "";
            scope = "";
            refresh_token = "";
            error = "";
            error_description = "";
        }
    }

    /// <summary>
    /// Profile returned by the ME endpoint, parsed with Newtonsoft in OnLogin and saved under
    /// USER_FILE; has_license and client_configuration decide whether that login is accepted.
    /// </summary>
    [Serializable]
    public class Profile
    {
        public int id;
        public string username;
        public string email;
        public string first_name;
        public string last_name;
        public bool is_teacher;
        public int[] groups_as_student;
        public int[] groups_as_teacher;
        public int[] courses;
        public int total_stars;
        public int total_curricula_stars;
        public int earned_stars;
        public int curricula_earned_stars;
        public int curricula_activities_played;
        public int activities_played;
        public ProfileManager.School administrator_of;
        public int[] groups_as_administrator;
        public List<ProfileManager.Group> administratorGroupsData;
        public bool has_license;
        public COptions.ClientConfiguration client_configuration;

        //Adds a course only if its not already there
        public void AddCourse(int aCourse)
        {
            // Grows the array by one and copies the old entries so the new id lands last; e.g.
            // {3,5} plus 7 gives {3,5,7}, while adding 5 leaves it unchanged. Requires courses to
            // be non-null.
            if (!ListUtils.Contains(courses, aCourse))
            {

                var last = courses;
                courses = new int[courses.Length + 1];

                for (int i = 0; i < last.Length; i++)
                {
                    courses[i] = last[i];
                }
                courses[courses.Length-1] = aCourse;
            }
        }

        /// <summary>
        /// Builds one array of the old length plus the ids not yet present, keeping input order;
        /// e.g. courses {1,2} with aCourses {2,3} gives newCourses {3} and the result {1,2,3}. Only
        /// the existing array is checked, so an id repeated inside aCourses is added each time.
        /// </summary>
        public void AddCourses(IList<int> aCourses)
        {
            List<int> newCourses = new List<int>();
            if (courses != null)
            {
                foreach (var item in aCourses)
                {
                    if (!ListUtils.Contains(courses, item))
                    {
                        newCourses.Add(item);
                    }
                }
            }
            else
            {
                // With no existing array every input id is new, so the copy loops below start from
                // an empty array.
                courses = new int[0];
                newCourses.AddRange(aCourses);
            }
            var last = courses;
            courses = new int[courses.Length + newCourses.Count];

            for (int i = 0; i < last.Length; i++)
            {
                courses[i] = last[i];
            }
            for (int i = 0; i < newCourses.Count; i++)
            {
                courses[i + last.Length] = newCourses[i];
            }
        }
    }

    /// <summary>
    /// GET waiting for a free slot: Get adds one when MAX_REQUESTS are already running, and
    /// ConnectionGet starts the oldest one as each request finishes.
    /// </summary>
    public class Request
    {
        public string url;
        public Action<UnityWebRequest> callback;
    }

    /// <summary>
    /// Pending image download; ConnectionGetImage takes the first entry from _imgDownloads when it
    /// finishes and starts it with these fields.
    /// </summary>
    public class ImgDownload
    {
        public string url;
        public Action<Sprite> callback;
        public bool onlyDownload;
    }
    
    /// <summary>
    /// Endpoint root: indexing by id gives baseUrl/id/ for one resource, and ToString gives the
    /// list form baseUrl.json/. E.g. baseUrl "api/units" gives "api/units/12/" for 12 and
    /// "api/units.json/".
    /// </summary>
    public class URL
    {
        public string baseUrl;

        public virtual string this[int id]
        {
            get
            {
                return baseUrl + "/" + id.ToString() + "/";
            }
        }

        public override string ToString()
        {
            return baseUrl + ".json/";
        }
    }

    /// <summary>
    /// Resource nested under an id: [5] gives baseUrl/5/post/ and [5, 2] gives baseUrl/5/post/2/.
    /// The one-argument indexer overrides URL's, so a CompositeURL held as a URL still adds the
    /// post segment.
    /// </summary>
    public class CompositeURL : URL
    {
        public string post;
        
        public override string this[int id]
        {
            get
            {
                return baseUrl + "/" + id.ToString() + "/" + post + "/";
            }
        }

        public string this[int id, int index]
        {
            get
            {
                return baseUrl + "/" + id.ToString() + "/" + post + "/" + index.ToString() + "/";
            }
        }
    }

    public class DictURL
    {
        public string baseURL;

        /// <summary>
        /// Replaces each placeholder matched by REGEX with aDict's value for the text between its
        /// first and last characters; e.g. "profiles/{id}/" with id=7 gives "profiles/7/". A name
        /// missing from aDict is replaced by the bare name, so the braces are dropped either way.
        /// </summary>
        public string GetURL(Dictionary<string, string> aDict)
        {
            return System.Text.RegularExpressions.Regex.Replace(baseURL, REGEX, (aMatch) =>
            {
                string value = aMatch.Value.Substring(1, aMatch.Value.Length - 2);
                if (aDict.ContainsKey(value))
                {
                    return aDict[value];
                }
                return value;
            });
        }
    }



    /// <summary>
    /// Save names passed to CSaveLoad for the persisted profile and token.
    /// </summary>
    public const string USER_FILE = "user_profile";
    const string SAVEFILE = "access_token";

    public const string ERROR_INVALID_REQUEST = "invalid_request";
    public const string ERROR_INVALID_CREDENTIALS = "invalid_grant";

    /// <summary>
    /// Get starts a request directly only while fewer than this many ConnectionGet coroutines are
    /// running.
    /// </summary>
    const int MAX_REQUESTS = 4;
    const int MAX_FILE_DOWNLOADS = 2;

    /// <summary>
    /// Key names: client_id and client_secret go out as request headers on GET and PUT but as form
    /// fields on POST.
    /// </summary>
    public const string CLIENT_ID_HEADER = "client_id";
    public const string CLIENT_SECRET_HEADER = "client_secret";
    public const string AUTH_HEADER = "Authorization";
    public const string CONTENT_TYPE_HEADER = "Accept";
    public const string BEARER = "Bearer";
    /// <summary>
    /// Matches one brace-delimited placeholder; the lazy quantifiers stop at the first closing
    /// brace, so "{a}/{b}" yields two matches.
    /// </summary>
    public const string REGEX = "\\{((\\s*?.*?)*?)\\}";
    /// <summary>
    /// Seconds; used as UnityWebRequest.timeout and as the limit of the unscaled-time polling loops
    /// for WWW downloads.
    /// </summary>
    const int TIMEOUT = 300;
    const bool TorbevanAuthentication = false;

    /// <summary>
    /// _requestsNum counts ConnectionGet coroutines in flight; each one increments it at its start
    /// and decrements it after its callback.
    /// </summary>
    List<Request> _requests = new List<Request>();
    int _requestsNum;
    /// <summary>
    /// Image downloads waiting to run, and the counter that ConnectionGetImage decrements when a
    /// download completes.
    /// </summary>
    List<ImgDownload> _imgDownloads = new List<ImgDownload>();
    int _fileDownloadNum;
    /// <summary>
    /// Static, so the cached profile is shared by every caller regardless of instance.
    /// </summary>
    static Profile _userProfile;

    /// <summary>
    /// Reflects only the device's reachability setting; the server is never contacted.
    /// </summary>
    static public bool isConnected { get { return UnityEngine.Application.internetReachability != NetworkReachability.NotReachable; } }
    static public Profile UserProfile
    {
        // First read creates an empty Profile and fills it from USER_FILE, so a missing save still
        // yields a non-null object.
        get
        {
            if (_userProfile == null)
            {
                _userProfile = new Profile();
                CSaveLoad.Load(ref _userProfile, USER_FILE);
                GlobalValues.UpdateTeacherMode();
            }
            return _userProfile;
        }
        set
        {
            // Every assignment is saved at once, and teacher mode is recomputed on both load and
            // set so it follows the current profile.
            _userProfile = value;
            SaveUser();
            GlobalValues.UpdateTeacherMode();
        }
    }


    static public string DateUploadedMeta
    {
        get
        {
            // Needs Inst, so reading it before Awake has run throws.
            return Inst._connectionData.dateUploadedMeta;
        }
    }



    [SerializeField]
    CConnectionData _connectionData;
    static URL _me;
    public static URL ME
    {
        get
        {
            // Like the endpoint properties below, it is built from Inst's data on first read and
            // then reused, so later changes to _connectionData are not picked up.
            if(_me == null) //Me, endpoint for retrieving the logged in profile
            {
                _me = new URL() { baseUrl = Inst._connectionData.api_dir + Inst._connectionData.me };
            }
            return _me;
        }
    }

    static URL _profilesDir;
    public static URL ProfilesDir
    {
        get
        {
            if (_profilesDir == null) //Profiles, endpoint for retrieving profiles --- /profiles/{id}
            {
                _profilesDir = new URL() { baseUrl = Inst._connectionData.api_dir + Inst._connectionData.profiles };
            }
            return _profilesDir;
        }
    }

    static URL _schoolsDir;
    public static URL SchoolsDir
    {
        get
        {
            if(_schoolsDir == null) //Schools, endpoint for retrieving schools --- /schools/{id}
            {
                _schoolsDir = new URL() { baseUrl = Inst._connectionData.api_dir + Inst._connectionData.schools };
            }
            return _schoolsDir;
        }
    }

    public static string GroupUrl(int groupId)
    {
        // The "groups/" segment is fixed here instead of coming from _connectionData; e.g. id 8
        // gives api_dir + "groups/8/".
        return CConnection.Inst._connectionData.api_dir + "groups/" + groupId + "/";
    }

    

    public static string LoginStatsUrl => CConnection.Inst._connectionData.api_dir + "login_stats/";

    static CompositeURL _studentsDir;
    public static CompositeURL StudentsDir //Every students data for a profile, --- /profiles/{id}/students/
    {
        get
        {
            if (_studentsDir == null)
            {
                _studentsDir = new CompositeURL() { baseUrl = Inst._connectionData.api_dir + Inst._connectionData.profiles, post = Inst._connectionData.students};
            }
            return _studentsDir;
        }
    }

    static CompositeURL _coursesAsStudentDir;
    public static CompositeURL CoursesAsStudentDir //Every courses data for a profile, --- /profiles/{id}/courses_as_student/
    {
        get
        {
            if (_coursesAsStudentDir == null)
            {
                _coursesAsStudentDir = new CompositeURL() { baseUrl = Inst._connectionData.api_dir + Inst._connectionData.profiles, post = Inst._connectionData.courses_as_student };
            }
            return _coursesAsStudentDir;
        }
    }

    static CompositeURL _coursesAsTeacherDir;
    public static CompositeURL CoursesAsTeacherDir//Every courses data for a profile, --- /profiles/{id}/courses_as_teacher/
    {
        get
        {
            if (_coursesAsTeacherDir == null)
            {
                _coursesAsTeacherDir = new CompositeURL() { baseUrl = Inst._connectionData.api_dir + Inst._connectionData.profiles, post = Inst._connectionData.courses_as_teacher };
            }
            return _coursesAsTeacherDir;
        }
    }

    static URL _coursesDir;
    public static URL CoursesDir
    {
        get
        {
            if (_coursesDir == null) //courses, endpoint for retrieving courses --- /course/{id}/
            {
                _coursesDir = new URL() { baseUrl = Inst._connectionData.api_dir + Inst._connectionData.courses };
            }
            return _coursesDir;
        }
    }

    static URL _gradesDir;
    public static URL GradesDir
    {
        get
        {
            if (_gradesDir == null) //Grades, endpoint of grades --- /grades/{id} (grade is a course)
            {
                _gradesDir = new URL() { baseUrl = Inst._connectionData.api_dir + Inst._connectionData.grades };
            }
            return _gradesDir;
        }
    }
    /// <summary>
    /// Instance wrappers that index the cached endpoints; e.g. GradeUrl(4) returns the grades base
    /// followed by "/4/".
    /// </summary>
    public string GradeUrl(int gradeId)
    {
        return GradesDir[gradeId];
    }

    static URL _pagesDir;
    public static URL PagesDir //Pages, endpoint of pages --- /pages/{id} (pages are sub part of a unit)
    {
        get
        {
            if (_pagesDir == null)
            {
                _pagesDir = new URL() { baseUrl = Inst._connectionData.api_dir + Inst._connectionData.pages };
            }
            return _pagesDir;
        }
    }

    public string PageUrl(int pageId)
    {
        return PagesDir[pageId];
    }

    static URL _unitsDir;
    public static URL UnitsDir //Units, endpoint of units --- /units/{id} (units are sub parts of a course)
    {
        get
        {
            if (_unitsDir == null)
            {
                _unitsDir = new URL() { baseUrl = Inst._connectionData.api_dir + Inst._connectionData.units };
            }
            return _unitsDir;
        }
    }

    public string UnitUrl(int courseId)
    {
        // The id is passed straight to the units endpoint, giving units base + "/" + id + "/".
        return UnitsDir[courseId];
    }

    static URL _gamesDir;
    public static URL GamesDir //Games, endpoint of games --- /games/{id} (games are content of a page)
    {
        get
        {
            if (_gamesDir == null)
            {
                _gamesDir = new URL() { baseUrl = Inst._connectionData.api_dir + Inst._connectionData.games };
            }
            return _gamesDir;
        }
    }

    public string GameUrl(int gameId)
    {
        return GamesDir[gameId];
    }

    static URL _extraContentsDir;
    public static URL ExtraContentsDir //ExtraContents, endpoint of extraContents --- /extra_contents/{id} (extra_content are content of a page)
    {
        get
        {
            if (_extraContentsDir == null)
            {
                _extraContentsDir = new URL() { baseUrl = Inst._connectionData.api_dir + Inst._connectionData.extra_contents };
            }
            return _extraContentsDir;
        }
    }

    public string ExtraContentUrl(int extraContentId)
    {
        return ExtraContentsDir[extraContentId];
    }

    static URL _clientConfiguration;
    public static URL ClientConfiguration
    {
        get
        {
            if (_clientConfiguration == null)
            {
                _clientConfiguration = new URL() { baseUrl = Inst._connectionData.api_dir + Inst._connectionData.client_configuration };
            }
            return _clientConfiguration;
        }
    }


    /// <summary>
    /// Not cached: recomputed from Inst on every read, unlike the URL properties above.
    /// </summary>
    public static string ProfileBaseUrl { get { return CConnection.Inst._connectionData.api_dir + CConnection.Inst._connectionData.profiles; } }

    public static string GroupStudentsUrl(int group_id)
    {
        return CConnection.Inst._connectionData.api_dir + "groups/" + group_id + "/students/";
    }

    public static string CurriculaUrl(int id)
    {
        return CConnection.Inst._connectionData.api_dir + "curriculas/" + id + "/";
    }

    public static string CurriculaCoursesUrl(int id)
    {
        return CurriculaUrl(id) + "courses/";
    }

    /// <summary>
    /// E.g. id 9 gives ProfileBaseUrl + "/9/oauth2_access_token/".
    /// </summary>
    public static string ProfileOauthTokenUrl(int id)
    {
        return ProfileUrl(id) + "oauth2_access_token/";
    }

    public static string ProfileUrl(int id)
    {
        return ProfileBaseUrl + "/" + id + "/";
    }

    public static string ClientConfigurationUrl()
    {
        // Returns a fixed server-relative path that does not use _connectionData, unlike the
        // ClientConfiguration property.
        return "/api/v1/client_configuration/";
    }

    public static string GameStatsUrl(int profileId)
    {
        // E.g. profileId 9 gives ProfileBaseUrl + "/9/unit_game_stats/", and UpdateScoreUrl
        // appends "update_score/".
        return ProfileBaseUrl + "/" + profileId + "/unit_game_stats/";
    }

    public static string UpdateScoreUrl(int profileId)
    {
        return GameStatsUrl(profileId) + "update_score/";
    }

    public static string SelectGroupUnitsUrl(int groupId)
    {
        return GroupUrl(groupId) + "select_units/";
    }

    //Page stats

    static CompositeURL _gameStats;
    static CompositeURL _pageStats;
    /// <summary>
    /// Per-profile page stats: PageStats[id] gives profiles/id/page_stats-path/, with the segment
    /// names taken from _connectionData.
    /// </summary>
    public static CompositeURL PageStats
    {
        get
        {
            if (_pageStats == null)
            {
                _pageStats = new CompositeURL() { baseUrl = Inst._connectionData.api_dir + Inst._connectionData.profiles, post = Inst._connectionData.page_stats };
            }
            return _pageStats;
        }
    }

    static CompositeURL _pageStatsAddTime;
    public static CompositeURL PageStatsAddTime
    {
        get
        {
            if (_pageStatsAddTime == null)
            {
                _pageStatsAddTime = new CompositeURL() { baseUrl = Inst._connectionData.api_dir + Inst._connectionData.profiles, post = Inst._connectionData.page_stats_add_time };
            }
            return _pageStatsAddTime;
        }
    }

    /// <summary>
    /// Root for image and audio downloads and for GetMeta's HEAD requests.
    /// </summary>
    public static string ImageBaseURL => Inst._connectionData.image_server;

    static TokenData _tokenData;


    public static TokenData Token
    {
        get
        {
            // Loaded once from SAVEFILE over an empty TokenData, so fields absent from the save
            // stay empty strings.
            if (_tokenData == null)
            {
                _tokenData = new TokenData();
                CSaveLoad.Load(ref _tokenData, SAVEFILE);
            }
            return _tokenData;
        }
        set
        {
            // Every assignment writes to disk, which is why OnLogin reassigns Token after changing
            // date.
            _tokenData = value;
            CSaveLoad.Save(_tokenData, SAVEFILE);
        }
    }

    public static CConnection Inst
    {
        // Set by the first Awake only; a later instance leaves the existing one in place.
        get;
        private set;
    }

    public static bool LoggedIn
    {
        get
        {
            // Requires both a stored token without error and an unexpired deadline.
            return SometimeLoggedIn && !Expired;
        }
    }

    public static bool SometimeLoggedIn
    {
        get
        {
            // True for a stored token with blank error text and a non-empty access_token, whatever
            // its expiry.
            if (Token.error == null || Token.error.Trim() == "")
            {
                return Token.access_token != null && Token.access_token != "";
            }
            return false;
        }
    }

    public static bool Expired
    {
        get
        {
            // An expires_in of 0 means no deadline is tracked, so the token never counts as
            // expired.
            if (Token.expires_in == 0)
            {
                return false;
            }
            // Deadline is date plus expires_in seconds in local time; e.g. date 10:00 with 3600
            // expires after 11:00.
            return Token.date.AddSeconds(Token.expires_in) < System.DateTime.Now;
        }
    }

    public static bool ExpiresInTenMinutes
    {
        get
        {
            if (Token.expires_in == 0)
            {
                return false;
            }
            // Same deadline compared with ten minutes from now; e.g. date 10:00 with 3600 turns
            // true after 10:50.
            return Token.date.AddSeconds(Token.expires_in) < System.DateTime.Now.AddMinutes(10);
        }
    }

    public static string Error
    {
        get
        {
            return Token.error;
        }
    }

    private void Awake()
    {
        if (Inst == null)
        {
            Inst = this;
        }
    }

    /// <summary>
    /// Posts a password grant to login_dir with no extra headers; ConnectionPostHeaders adds the
    /// client credentials to the form. The password goes to OnLogin so offline credentials can be
    /// stored.
    /// </summary>
    public void Login(string aUsername, string aPassword, System.Action aCallback, System.Action<long, string> aErrorCallback = null, bool  TorbevanAuthenticated = false)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        form.Add("grant_type", "password");
        form.Add("username", aUsername);
        form.Add("password", aPassword);


        Dictionary<string, string> headers = new Dictionary<string, string>();

        StartCoroutine(ConnectionPostHeaders(_connectionData.login_dir, form, headers, new System.Action<UnityWebRequest>((UnityWebRequest aWWW) =>
        {
            OnLogin(aWWW, aCallback, aErrorCallback, aPassword);
        })));
    }

    public void Logout()
    {
        // Storing an empty token persists the logout, so LoggedIn reads false; downloaded-content
        // flags and both save systems are reset as well.
        Token = new TokenData();
        GlobalValues.contentDownloaded = false;

        CGameSave.Reset();
        SaveData.Reset();
    }

    /// <summary>
    /// Exchanges the stored refresh_token for a new token through the same OnLogin path; no
    /// password is passed, so only the token-based offline data is updated.
    /// </summary>
    public void Refresh(System.Action aCallback, System.Action<long, string> onError = null)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        form.Add("grant_type", "refresh_token");
        form.Add("refresh_token", Token.refresh_token);

        StartCoroutine(ConnectionPost(_connectionData.login_dir, form, new System.Action<UnityWebRequest>((UnityWebRequest aWWW) =>
        {
            Debug.Log("Refreshed token");
            OnLogin(aWWW, aCallback, onError);
        })));
    }

    /// <summary>
    /// Error codes passed to aErrorCallback: 1 for a network failure, the HTTP status for an HTTP
    /// error, 2 for an error field in the token JSON, 3 when reading or storing the profile throws,
    /// and 4 when the profile has no license. aCallback runs only after a profile was stored.
    /// </summary>
    void OnLogin(UnityWebRequest aWWW, System.Action aCallback, System.Action<long, string> aErrorCallback = null, string password = null)
    {

        Debug.Log("OnLogin " + aWWW.url);
        if (aWWW.isNetworkError)
        {
            Debug.LogWarning("Network error: " + aWWW.error);
            if (aErrorCallback != null)
            {
                aErrorCallback(1, "Ocurrió un error de red");
            }
        }
        else if (aWWW.isHttpError)
        {
            if (aErrorCallback != null)
            {
                aErrorCallback(aWWW.responseCode, "Error de autenticación");
            }
        }
        else
        {
            // A 2xx response can still carry an OAuth error field, which is checked before
            // anything is stored.
            TokenData aTokenData = JsonUtility.FromJson<TokenData>(aWWW.downloadHandler.text);
            if (!string.IsNullOrEmpty(aTokenData.error))
            {
                if (aErrorCallback != null)
                {
                    Debug.LogError(aTokenData.error);
                    aErrorCallback(2, "Error de autenticación");
                }
                return;
            }
            // Changing date after the setter has saved only alters memory, so Token is reassigned
            // to itself to save it again with the date.
            Token = aTokenData;
            Token.date = System.DateTime.Now;

            Token = Token;
            // ConnectionGet reads Token when it builds its headers, so this request already
            // carries the new access token.
            Get(ME.ToString(), (UnityWebRequest aRequest) =>
            {
                if (aRequest.isNetworkError)
                {
                    Debug.LogWarning("Network error: " + aRequest.error);
                    if (aErrorCallback != null)
                    {
                        aErrorCallback(1, "Ocurrió un error de red");
                    }
                }
                else if (aRequest.isHttpError)
                {
                    if (aErrorCallback != null)
                    {
                        aErrorCallback(aRequest.responseCode, "Error al obtener usuario");
                    }
                }
                else
                {
                    try
                    {
                        Profile userProfile = Newtonsoft.Json.JsonConvert.DeserializeObject<Profile>(aRequest.downloadHandler.text);
                        if (!userProfile.has_license)
                        {
                            if (aErrorCallback != null)
                            {
                                // Uses the server-provided message when present, otherwise a fixed
                                // default; the token is cleared only when an error callback was
                                // given.
                                string noLicenseMessage = userProfile.client_configuration.no_license_message;
                                if (string.IsNullOrEmpty(noLicenseMessage))
                                {
                                    noLicenseMessage = "El usuario no está activo, por favor regularizar pago";
                                }
                                aErrorCallback(4, noLicenseMessage);
                                Token = new TokenData();
                            }
                            return;
                        }
                        // The setter persists the profile and updates teacher mode before the
                        // session flag is set and the saved progress is loaded.
                        UserProfile = userProfile;
                        GlobalValues.sessionStarted = true;
                        SaveData.Load();
                        CGameSave.Load();

                        // Only a Login call supplies a password; Refresh leaves the stored
                        // username and password as they were.
                        if (password != null)
                        {
                            OfflineLogin.Instance.UpdateUserCredentials(userProfile.username, password);
                        }

                        OfflineLogin.Instance.UpdateUserCredentials(Token, userProfile);
                    }
                    catch (Exception e)
                    {
                        // Any exception from parsing, the license check or saving reports code 3
                        // and skips aCallback.
                        Debug.LogWarning("Error while saving user profile " + e.Message + e.StackTrace);
                        if (aErrorCallback != null)
                        {
                            aErrorCallback(3, "Error al obtener usuario");
                        }
                        return;
                    }

                    if (aCallback != null)
                    {
                        aCallback();
                    }
                }
            });
        }
    }


    /// <summary>
    /// POST with only the bearer header; ConnectionPostHeaders adds client_id and client_secret to
    /// the form.
    /// </summary>
    public void AuthConnection(string aURL, Dictionary<string, string> aForm, Action<UnityWebRequest> aCallback) {
        Dictionary<string, string> tHeaders = new Dictionary<string, string>();
        tHeaders[AUTH_HEADER] = "Bearer " + Token.access_token;
        StartCoroutine(ConnectionPostHeaders(aURL, aForm, tHeaders, aCallback));
    }

    public void Get(string aURL, System.Action<UnityWebRequest> aCallback) {
        // Throttled: at most MAX_REQUESTS run at once, and later calls are queued in call order
        // until a running one ends.
        if (_requestsNum < MAX_REQUESTS)
            StartCoroutine(ConnectionGet(aURL, aCallback));
        else
            _requests.Add(new Request() { url = aURL, callback = aCallback });
    }

    public void Post(string aURL, Dictionary<string, string> aForm, Action<UnityWebRequest> aCallback) {
        // The caller's dictionary is changed in place and keeps the credential fields afterwards.
        aForm[CLIENT_ID_HEADER] = _connectionData.client_id;
        aForm[CLIENT_SECRET_HEADER] = _connectionData.client_secret;
        Dictionary<string, string> tHeaders = new Dictionary<string, string>();
        tHeaders[AUTH_HEADER] = "Bearer " + Token.access_token;
        // Sends the Accept header set to JSON together with the bearer token.
        tHeaders[CONTENT_TYPE_HEADER] = "application/json";
        StartCoroutine(ConnectionPostHeaders(aURL, aForm, tHeaders, aCallback));
    }

    public void Put(string aURL, string aBodyData, Action<UnityWebRequest> aCallback)
    {
        // Not throttled: PUTs start immediately whatever _requestsNum is.
        StartCoroutine(ConnectionPut(aURL, aBodyData, aCallback));
    }

    private IEnumerator ConnectionPut(string aURL, string aBodyData, Action<UnityWebRequest> aCallback)
    {
        // The body is sent as given, with the client credentials, bearer token and Accept header
        // added as headers.
        UnityWebRequest www = UnityWebRequest.Put(_connectionData.protocol + _connectionData.server_url + aURL, aBodyData);
        www.SetRequestHeader(CLIENT_ID_HEADER, _connectionData.client_id);
        www.SetRequestHeader(CLIENT_SECRET_HEADER, _connectionData.client_secret);
        www.SetRequestHeader(AUTH_HEADER, "Bearer " + Token.access_token);
        www.SetRequestHeader(CONTENT_TYPE_HEADER, "application/json");
        www.timeout = TIMEOUT;
        yield return www.SendWebRequest();

        // The request is disposed right after the callback, so the callback must read the response
        // before it returns.
        fireCallbackAndDispose(aCallback, www);
    }

    IEnumerator ConnectionGet(string aURL, Action<UnityWebRequest> aCallback) {
        // Counted before the request starts so Get sees this slot as taken for the whole request.
        _requestsNum++;
        // The full URL is protocol + server_url + aURL, so aURL must be a server-relative path.
        using(UnityWebRequest www = UnityWebRequest.Get(_connectionData.protocol + _connectionData.server_url + aURL)) {
            Debug.Log("GET " + www.url);
            www.SetRequestHeader(CLIENT_ID_HEADER, _connectionData.client_id);
            www.SetRequestHeader(CLIENT_SECRET_HEADER, _connectionData.client_secret);
            www.SetRequestHeader(AUTH_HEADER, "Bearer " + Token.access_token);
            www.SetRequestHeader(CONTENT_TYPE_HEADER, "application/json");

            www.timeout = TIMEOUT;
            yield return www.SendWebRequest();

            if (www.isHttpError || www.isNetworkError)
            {
                Debug.LogError("Error on " + www.url + " " + www.error);
            }

            // Callback runs even on errors, with the failed request, and the request is disposed
            // afterwards; the callback must check isNetworkError and isHttpError itself.
            fireCallbackAndDispose(aCallback, www);
        }
        // Decremented before the queued request starts, so that request's own increment keeps the
        // count exact.
        _requestsNum--;
        if (_requests.Count > 0)
        {
            // The oldest queued request runs first.
            Request aRequest = _requests[0];
            StartCoroutine(ConnectionGet(aRequest.url, aRequest.callback));
            _requests.RemoveAt(0);
        }
    }

    IEnumerator ConnectionPostHeaders(string aURL, Dictionary<string, string> aForm, Dictionary<string, string> headers, Action<UnityWebRequest> aCallback)
    {
        // Client credentials go into the form rather than the headers, overwriting any fields of
        // the same name.
        aForm[CLIENT_ID_HEADER] = _connectionData.client_id;
        aForm[CLIENT_SECRET_HEADER] = _connectionData.client_secret;
        using (UnityWebRequest www = UnityWebRequest.Post(_connectionData.protocol + _connectionData.server_url + aURL, aForm))
        {
            www.timeout = TIMEOUT;
            if(headers != null)
                foreach (var item in headers)
                {
                    www.SetRequestHeader(item.Key, item.Value);
                }
            Debug.Log("POST " + www.url);
            Debug.Log("Headers " + www.GetRequestHeader("X-Torbevan-Authorization"));
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogError("Error on request " + www.url + " " + www.error +" "+www.downloadHandler.text);
            }

            // Callback runs inside the using block, so the response must be read before it
            // returns.
            fireCallback(aCallback, www);
        }
    }


    IEnumerator ConnectionPost(string aURL, Dictionary<string, string> aForm, Action<UnityWebRequest> aCallback)
    {
        // Returns the enumerator directly instead of yielding from it, so no extra coroutine layer
        // is added.
        return ConnectionPostHeaders(aURL, aForm, null, aCallback);
    }

    public void GetMeta(string aURL, Action<UnityWebRequest> aCallback)
    {
        StartCoroutine(GetMetaRoutine(aURL, aCallback));
    }

    public IEnumerator GetMetaRoutine(string aURL, Action<UnityWebRequest> aCallback)
    {
        // HEAD request to the image server, so the callback gets response headers only.
        UnityWebRequest tRequest = UnityWebRequest.Head(_connectionData.image_server + "/" + aURL);
        yield return tRequest.SendWebRequest();
        fireCallback(aCallback, tRequest);
    }

    public void GetAudio(string aURL, Action<AudioClip> aCallback, bool aOnlyDownload = false)
    {
        StartCoroutine(ConnectionGetAudio(aURL, aCallback, aOnlyDownload));
    }

    /// <summary>
    /// E.g. "assets/a.png" gives "assets/a.png.meta.json".
    /// </summary>
    public static string ImageMetaFilePath(string file) => file + ".meta.json";

    public static void SaveImage(string path, byte[] data, GlobalValues.ImageMeta meta = null)
    {
        
        // Creates missing directories first; failures writing the data or the meta are swallowed,
        // and the meta is written only when one is given.
        var dir = Path.GetDirectoryName(path);
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
        try
        {
            File.WriteAllBytes(path, data);
        }
        catch { }
        try
        {
            if (meta != null)
                File.WriteAllText(ImageMetaFilePath(path), JsonUtility.ToJson(meta));
        }
        catch { }
    }

    /// <summary>
    /// Turns backslashes into slashes and removes one leading slash; e.g. "\img\a.png" gives
    /// "img/a.png". Returns null for an empty string; url must not be null.
    /// </summary>
    public static string cleanImageUrl(string url)
    {
        url = url.Replace('\\', '/');

        if (url.Length == 0)
            return null;

        if (url[0] == '/') {
            url = url.Substring(1);
        }

        return url;
    }

    /// <summary>
    /// Reads the code from a status line; e.g. "HTTP/1.1 304 Not Modified" gives 304. Fewer than
    /// three parts gives 0, and a non-numeric second part also gives 0 because TryParse sets the
    /// out value to 0 on failure.
    /// </summary>
    public static int parseResponseCode(string statusLine)
    {
        int code;
        string[] parts = statusLine.Split(new char[] { ' ' });
        if (parts.Length < 3)
        {
            Debug.LogError("invalid response status: " + statusLine);
            code = 0;
        }
        else if (!int.TryParse(parts[1], out code))
        {
            Debug.LogError("invalid response code: " + parts[1]);
        }
        return code;
    }

    /// <summary>
    /// Returns 0 when there are no headers or no STATUS entry, which never matches 304 or any real
    /// code.
    /// </summary>
    public static int getResponseCode(WWW request)
    {
        int responseCode = 0;
        if (request.responseHeaders == null)
        {
            Debug.LogError("no response headers.");
        }
        else if (!request.responseHeaders.ContainsKey("STATUS"))
        {
            Debug.LogError("response headers has no STATUS.");
        }
        else
        {
            responseCode = parseResponseCode(request.responseHeaders["STATUS"]);
        }
        return responseCode;
    }

    /// <summary>
    /// Conditional download: a stored ETag is sent as If-None-Match, a 304 calls back with null,
    /// and a fresh image is written twice under dataPath/assets/. One file holds the original bytes
    /// and the other the compressed raw texture, each with its own meta. A download error calls
    /// back with MissingImage; every other path calls back with null. The counter decrement and
    /// queue step at the end run only after the success and failure paths, not after the error or
    /// 304 returns.
    /// </summary>
    public IEnumerator ConnectionGetImage(string aURL, Action<Sprite> aCallback, bool download__deprecated)
    {
        aURL = cleanImageUrl(aURL);
        // Empty URLs end here with a null callback before any request or counter change.
        if (aURL == null)
        {
            if (aCallback != null)
                aCallback(null);
            yield break;
        }

        var existingMeta = GlobalValues.TryGettingResourcesMeta(aURL);

        Dictionary<string, string> headers = new Dictionary<string, string>();

        if (existingMeta != null)
        {
            headers["If-None-Match"] = existingMeta.etag;
        }

        var url = _connectionData.image_server;
        if (!aURL.StartsWith("/") && !_connectionData.image_server.EndsWith("/"))
        {
            url += "/";
        }
        url += aURL;

        using (WWW www = new WWW(url, null, headers))
        {
            Debug.Log("downloading image " + url + " " + aURL + " " + _connectionData.image_server);
            float timer = 0;
            bool failed = false;
            // Polls each frame with unscaled time, so a timeScale of 0 does not stop the TIMEOUT
            // count; an error also ends the wait early.
            while (!www.isDone)
            {
                if (timer > TIMEOUT || (www.error != null && www.error.Trim() != ""))
                {
                    failed = true;
                    break;
                }
                timer += Time.unscaledDeltaTime;
                yield return null;
            }
            if (www.error != null && www.error.Trim() != "")
            {
                MonoBehaviour.print("Couldn't get the file " + _connectionData.image_server + aURL + "\nError: " + www.error);
                failed = true;
                var img = GlobalValues.MissingImage;
                if (aCallback != null)
                    aCallback(img);
                www.Dispose();
                yield break;
            }
            if(getResponseCode(www) == 304)
            {
                if (aCallback != null)
                    aCallback(null);
                www.Dispose();
                yield break;
            }
            if (!failed)
            {

                string etag = "";
                if (www.responseHeaders.ContainsKey("ETag"))
                {
                    // The ETag is stored without its surrounding quotes and sent back as-is on the
                    // next request.
                    etag = www.responseHeaders["ETag"].Trim('"');
                }

                // Files are always kept under an "assets/" prefix whether or not the URL had one.
                if (!aURL.StartsWith("assets/"))
                {
                    aURL = "assets/" + aURL;
                }
                var imgMeta = new GlobalValues.ImageMeta() {DateDownloaded = DateTime.UtcNow, url = aURL, etag = etag };

                var rawURL = aURL + ".raw";

                var path = COptions.Inst.dataPath + "/" + aURL;
                var rawPath = COptions.Inst.dataPath + "/" + rawURL;

                // Decoded into an uncompressed RGBA32 texture without mipmaps, so width and height
                // come from the actual image before compression.
                var tex = new Texture2D(www.texture.width, www.texture.height, TextureFormat.RGBA32, false);
                www.LoadImageIntoTexture(tex);
                imgMeta.height = tex.height;
                imgMeta.width = tex.width;

                // Compress(false) uses fast, lower-quality compression; the compressed format is
                // recorded in rawMeta so the raw bytes can be loaded again without decoding.
                tex.Compress(false);

                var rawMeta = new GlobalValues.ImageMeta()
                {
                    height = imgMeta.height,
                    width = imgMeta.width,
                    DateDownloaded = imgMeta.DateDownloaded,
                    format = tex.format,
                    mipmap = tex.mipmapCount > 1,
                    etag = etag
                };

                // Files are written only when both resolved paths stay under dataPath, so URLs
                // whose ".." segments lead out of it are downloaded but not saved.
                if (IsInsideDataPath(path) && IsInsideDataPath(rawPath))
                {
                    SaveImage(rawPath, tex.GetRawTextureData(), rawMeta);
                    SaveImage(path, www.bytes, imgMeta);
                }

                if (aCallback != null)
                    aCallback(null);

            }
            else
            {
                if (aCallback != null)
                    aCallback(null);
            }
            www.Dispose();
        }

        // Frees the slot and starts the oldest queued image download.
        GlobalValues.Inst.CheckIfGCMustBeCalled();
        _fileDownloadNum--;
        if (_imgDownloads.Count > 0)
        {
            var item = _imgDownloads[0];
            StartCoroutine(ConnectionGetImage(item.url, item.callback, item.onlyDownload));
            _imgDownloads.RemoveAt(0);
        }
    }

    /// <summary>
    /// Audio counterpart of the image download, without ETag checks or queueing; the URL is always
    /// joined with a slash. The callback gets the clip, or null when aOnlyDownload is set or the
    /// download failed, and successful downloads are saved with a meta file either way.
    /// </summary>
    public IEnumerator ConnectionGetAudio(string aURL, Action<AudioClip> aCallback, bool aOnlyDownload)
    {
        aURL = aURL.Replace('\\', '/');
        using (WWW www = new WWW(_connectionData.image_server + "/" + aURL))
        {
            float timer = 0;
            bool failed = false;
            while (!www.isDone)
            {
                if (timer > TIMEOUT || (www.error != null && www.error.Trim() != ""))
                {
                    failed = true;
                    break;
                }
                timer += Time.unscaledDeltaTime;
                yield return null;
            }
            if (www.error != null && www.error.Trim() != "")
            {
                Debug.Log("Couldn't get the file " + _connectionData.image_server + "/" + aURL + "\nError: " + www.error);
                failed = true;
            }
            if (!failed)
            {

                if (!aURL.StartsWith("assets/"))
                {
                    aURL = "assets/" + aURL;
                }
                var imgMeta = new GlobalValues.ImageMeta() { DateDownloaded = DateTime.UtcNow, url = aURL };

                // The callback fires before the file is written, so the saved copy may not exist
                // yet when it runs.
                if (!aOnlyDownload)
                {
                    if (aCallback != null)
                        aCallback(www.GetAudioClip());
                }
                else
                {
                    if (aCallback != null)
                        aCallback(null);
                }

                var path = COptions.Inst.dataPath + "/" + aURL;
                if (IsInsideDataPath(path))
                {
                    var dir = Path.GetDirectoryName(path);
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    try
                    {
                        File.WriteAllBytes(path, www.bytes);
                    }
                    catch { }
                    try
                    {
                        File.WriteAllText(ImageMetaFilePath(path), JsonUtility.ToJson(imgMeta));
                    }
                    catch { }
                }
            }
            else
            {
                if (aCallback != null)
                    aCallback(null);
            }
            www.Dispose();
        }
    }

    public static IEnumerator Download(string aURL, Action<WWW> aCallback)
    {
        // Uses aURL exactly as given, with no server prefix or headers.
        WWW www = new WWW(aURL);
        yield return www;
        fireCallback(aCallback, www);
    }



    /// <summary>
    /// Shared by GET and PUT: the request is disposed right after the callback.
    /// </summary>
    static void fireCallbackAndDispose(Action<UnityWebRequest> aCallback, UnityWebRequest www) {
        fireCallback(aCallback, www);
        www.Dispose();
    }

    static void fireCallback(Action<UnityWebRequest> aCallback, UnityWebRequest www)
    {
        if (aCallback != null)
            aCallback(www);
    }

    static void fireCallback(Action<WWW> aCallback, WWW www)
    {
        if (aCallback != null)
            aCallback(www);
    }

    public static void SaveUser()
    {
        // Saves the cached field directly without the lazy load the UserProfile getter would
        // trigger.
        CSaveLoad.Save(_userProfile, USER_FILE);
    }

    public static void SendSuggestion(int aCourse, int aUnit, int aPage, string aText)
    {
        // Opens the mail client with a fixed subject and a body template holding the course, unit
        // and page ids and the device model and OS; both parts are escaped with MyEscapeURL.
        Application.OpenURL("mailto:" + CConnection.Inst._connectionData.suggestions_mail
            + "?subject=" + MyEscapeURL("FEEDBACK")
            + "&body=" + MyEscapeURL("Ingrese su mensaje aquí:" + "\n\r\n\r\n\r\n\r" + "________" + "\n\r\n\r" + "Por favor no modifique lo siguiente:" + "\n\r\n\r" + "Curso: " + aCourse + " Unidad: " + aUnit + " Página: " + aPage + "Model: " + SystemInfo.deviceModel + "\n\r\n\r" + "OS: " + SystemInfo.operatingSystem + "\n\r\n\r" + "________"));
    }

    private static bool IsInsideDataPath(string path)
    {
        try
        {
            // A trailing separator is forced so a sibling such as "data2" is not accepted as being
            // inside "data".
            string root = Path.GetFullPath(COptions.Inst.dataPath + "/");
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(path);
            // Both paths are made absolute and compared by ordinal prefix; a path that cannot be
            // resolved returns false.
            return full.StartsWith(root, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
