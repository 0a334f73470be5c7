/*
 * Acts as a single scene-persistent object that holds tunable settings, keeps session state in
 * static fields and offers shared services. Other code reaches these through static accessors that
 * go through Inst. Images and audio are looked up in the writable data folder, then
 * StreamingAssets, then Resources, with a network fetch as the fallback. Thumbnails are built from
 * full images and saved beside them as raw pixel bytes with a JSON meta sidecar. Volume, font and
 * night-mode changes go into SaveData and take effect at once, while Save only sets a flag that
 * Update flushes after a minimum interval. Most static members use Inst, so a GlobalValues object
 * must exist in a loaded scene before they are called.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GlobalValues : MonoBehaviour
{
    /// <summary>
    /// Key of the array inside each unit's games JSON; UnitGameCount and TotalGames report its
    /// element count.
    /// </summary>
    private const string GAMES = "games";

    /// <summary>
    /// Custom audio group index for voice volume, used both in Start and in SetVoiceVolume.
    /// </summary>
    public const int VOICE_GRUOP = 0;
    /// <summary>
    /// Prefix that FilePathToLocal adds to relative paths; disk lookups and the second Resources
    /// attempt in GetAssetFromResources both rely on it.
    /// </summary>
    public const string ASSETS_FOLDER = "assets/";

    /// <summary>
    /// Seconds that SaveCourseCoroutine waits before each attempt to save a course.
    /// </summary>
    private const float INTERVAL_TIME = 30f;
    public const string DEFAULT_IMAGE = "Default/whiteimage.png";

    [SerializeField] public float canvasHeight = 600;

    [SerializeField] private float _sampleTime = 0.1f;
    [SerializeField] private float _swipeMaxTime = 0.3f;
    /// <summary>
    /// Minimum seconds between two SaveData writes; Update flushes a pending Save only once the
    /// timer exceeds this value.
    /// </summary>
    [SerializeField] private float _saveInterval = 3.0f;

    [SerializeField, Header("Games")] private int _rightAnswerPoints = 10;
    [SerializeField] private int _retryAnswerPoints = 5;

    /// <summary>
    /// Start copies its value into maxGameLevel, which selects among the game and tutorial scene
    /// variants.
    /// </summary>
    [SerializeField] private IntVariable gradeDifficulty;
    [SerializeField] private float mobileFontMultiplier = 1.2f;


    [SerializeField] private ScenesList _scenesList = null;

    [SerializeField] public float _standaloneMarginPercent = 20;
    [SerializeField] public float _standaloneScalePercent = 30;

    [SerializeField] private BookData _bookData = null;
    [SerializeField] private AudioDatabase _audioDatabase = null;
    [SerializeField] private ImageDatabase _charactersDB = null;
    [SerializeField] private CardData _cardData = null;
    [SerializeField] private LoadingScreen _loadingScreen = null;
    /// <summary>
    /// LoadDefaultUnit uses these two indexes. It clamps the course index into range but uses the
    /// unit index as is, so the unit index must be valid for the chosen course.
    /// </summary>
    [SerializeField] private int _defaultUnit;
    [SerializeField] private int _defaultCourse;
    [SerializeField] private int _wrongAnswerPoints = 0;

    [SerializeField] private float _forceLogoutTime = 10;
    [SerializeField] public KeyCode[] _enterKeys = {KeyCode.KeypadEnter, KeyCode.Return };

    public static bool InspectorMode => false;
    public UnitVariable unitVariableShower;

    private static GlobalValues _inst;

    /// <summary>
    /// Returns the cached instance or, on first use, searches the loaded scenes for one. This can
    /// run before Awake, in which case Awake finds _inst equal to itself and carries on as the kept
    /// instance. It returns null when no object exists, so the static accessors need one present.
    /// </summary>
    public static GlobalValues Inst
    {
        get
        {
            if (_inst == null)
                _inst = FindObjectOfType<GlobalValues>();
            return _inst;
        }
    }

    public static float SampleTime         => Inst._sampleTime;
    public static float SwipeMaxTime        => Inst._swipeMaxTime;
    public static LoadingScreen LoadingScreen => Inst._loadingScreen;
    public static int RightAnswerPoints     => Inst._rightAnswerPoints;
    public static int WrongAnswerPoints     => Inst._wrongAnswerPoints;
    public static int RetryAnswerPoints     => Inst._retryAnswerPoints;

    public int minScreenWidth;
    public int minScreenHeight;

    #region FONTS
    [Header("Font")]
    [SerializeField] private FontData[] _contentFontDatas = null;
    [SerializeField] private string[] _fontNames = null;
    [SerializeField] private TMPro.TMP_FontAsset[] _TMPFontAssets = null;
    [SerializeField] private Font[] _fontAssets = null;

    [SerializeField] private FontData[] _fullFontDatas = null;
    /// <summary>
    /// Bounds on SaveData.fontSizeMod that ModifyFontSize enforces.
    /// </summary>
    [SerializeField] private int minFontSizeMod = -2;
    [SerializeField] private int maxFontSizeMod = 8;
    #endregion

    /// <summary>
    /// Formats for textures created when images are decoded; LoadTexture, GetSprite and
    /// LoadAndSaveThumbnail pick one from the file extension.
    /// </summary>
    [SerializeField] private TextureFormat _jpegFormat = TextureFormat.ETC_RGB4;
    [SerializeField] private TextureFormat _pngFormat = TextureFormat.RGBA32;
    /// <summary>
    /// Thumbnails wider than this are scaled down to this width, keeping their aspect ratio.
    /// </summary>
    [SerializeField] private int _thumbnailMaxWidth = 400;

    public float   MobileFontMultiplier    => mobileFontMultiplier;

    public static TextureFormat JpegFormat => Inst._jpegFormat;
    public static TextureFormat PngFormat  => Inst._pngFormat;

    [SerializeField] public Sprite _missingImage = null;
    [SerializeField] public Sprite _loadingImage = null;
    public static GameObject FooterPref => Inst._footerPref;

    [SerializeField] GameObject mainMenuLayoutBlocker = null;

    private static Sprite _missingImageSt;
    [SerializeField] 
    private GameObject _footerPref;
    

    private bool inCardGame = false;
    int imagesDownloadedCounter;
    /// <summary>
    /// Number of CheckIfGCMustBeCalled calls between two unloads of unused assets.
    /// </summary>
    [SerializeField] private int imagesToCallGC = 10;
    /// <summary>
    /// Win32 imports used only by OnMinimizeButtonClick; calling them needs a player where
    /// user32.dll exists.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hwnd, int nCmdShow);
    [DllImport("user32.dll")]
    private static extern IntPtr GetActiveWindow();

    /// <summary>
    /// _save marks a pending SaveData write, and _saveTimer counts unscaled seconds since the last
    /// write; Update and DoSave share both.
    /// </summary>
    private bool _save;
    private float _saveTimer;
    /// <summary>
    /// Listeners that UpdateTeacherMode calls with the teacher flag; they are added through
    /// AddTeacherModeCallback.
    /// </summary>
    private Action<bool> _teacherModeCallback;
    private Action<bool> _onNightMode;

    public bool InCardGame
    {
        get => inCardGame;
        set => inCardGame = value;
    }

    public static int BookScene     => Inst._scenesList.book;
    public static int MainScene     => Inst._scenesList.main;
    public static int GameMapScene  => Inst._scenesList.gameMap;
    public static int DeckScene     => Inst._scenesList.deck;
    /// <summary>
    /// Chooses the game scene from maxGameLevel. A value of 1 gives game1, 2 gives game2, and any
    /// other value, including the default 0 before Start runs, gives game3.
    /// </summary>
    public static int GameScene
    {
        get
        {
            int scene = Inst._scenesList.game3;
            if (maxGameLevel == 1)
                scene = Inst._scenesList.game1;
            else if (maxGameLevel == 2)
                scene = Inst._scenesList.game2;
            return scene;
        }
    }
    /// <summary>
    /// Applies the same level mapping as GameScene, but to the tutorial scenes.
    /// </summary>
    public static int GameTutorialScene
    {
        get
        {
            int scene = Inst._scenesList.gameTutorial3;
            if (maxGameLevel == 1)
                scene = Inst._scenesList.gameTutorial1;
            else if (maxGameLevel == 2)
                scene = Inst._scenesList.gameTutorial2;
            return scene;
        }
    }
    public static BookData BookData => Inst._bookData;

    public static bool contentDownloaded;
    public static int BookUnit;
    private GameObjectDatabase _objectDatabase;

    public static bool    loadGames = false;
    public static int     unitProgression = 0;
    public static bool    startUnitAtPart = false;
    public static int     bookPage = 0;//This stores the page in the book that, when there is a need to restore the book, the book will be loaded on this page
    public static bool    startInPage = false;//This is a flag for the book, when it is true the book will load on the specified page
    public static bool afterSearchButtons = false;
    public static bool dontBotherRating = true;
    public static CCourse.Unit currentUnit;
    public static CCourse currentCourse;
    /// <summary>
    /// Start sets this from gradeDifficulty, and GameScene and GameTutorialScene read it.
    /// </summary>
    public static int maxGameLevel;
    public static int currentGame;
    public static int menu = 0;
    public static string lastSearch = "";
    /// <summary>
    /// SetGameDict fills this and it is null until then, so GetGameScene and GetGameName need that
    /// call first.
    /// </summary>
    public static Dictionary<string, TemplatePrefabs.GameName> GameScenes { get; private set; }
    public static bool sessionStarted = false;
    public static bool offlineTeacher = false;
    public void SetSessionStarted(bool state) { sessionStarted = state; }
    public void SetOfflineTeacher(bool state) { offlineTeacher = state; }

    /// <summary>
    /// Reads the user profile on every access instead of caching the value.
    /// </summary>
    public static bool TeacherMode => CConnection.UserProfile.is_teacher;

    /// <summary>
    /// Switches data collection to the current role first and notifies subscribers afterwards, so
    /// listeners run after DataCollection has already changed.
    /// </summary>
    public static void UpdateTeacherMode()
    {
        if (CConnection.UserProfile.is_teacher)
        {
            DataCollection.SetTeacher();
        }
        else
        {
            DataCollection.SetStudent();
        }

        Inst._teacherModeCallback?.Invoke(CConnection.UserProfile.is_teacher);
    }

    /// <summary>
    /// These three read currentUnit, so a unit must be selected first; GameData also needs
    /// currentGame to be a valid index into its games.
    /// </summary>
    public static int GamesLength => currentUnit.games.Length;
    public static CCourse.Game GameData => currentUnit.games[currentGame];
    public static CCourse.Game[] GamesList => currentUnit.games;

    /// <summary>
    /// Keeps one persistent instance: a second copy deactivates and destroys itself before it
    /// touches any state. The kept instance starts the popup and loader systems and survives scene
    /// loads. It also copies the missing-image sprite into a static field so MissingImage works
    /// without going through Inst.
    /// </summary>
    void Awake()
    {
        if (_inst != null && _inst != this)
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
            return;
        }

        LoadOtherScenes();
        _inst = this;
        DontDestroyOnLoad(gameObject);

        if (mainMenuLayoutBlocker != null)
            mainMenuLayoutBlocker.SetActive(true);

        _missingImageSt = _missingImage;
        Screen.orientation = ScreenOrientation.Landscape;
    }

    /// <summary>
    /// True only once both UIPopUp and UILoader report ready; Awake starts them through
    /// LoadOtherScenes.
    /// </summary>
    public static bool Initialized => UIPopUp.Initialized && UILoader.Initialized;

    void LoadOtherScenes()
    {
        UIPopUp.Initialize();
        UILoader.Initialize();
    }
    /// <summary>
    /// Picks a fallback course and unit only when none is selected and the active scene is the book
    /// scene. With three local courses and _defaultCourse set to 5, the index is clamped to 2; with
    /// no local courses nothing changes.
    /// </summary>
    public void LoadDefaultUnit()
    {
        if (currentUnit == null && UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == _scenesList.book)
        {
            CCourse[] courses = CCourseRetriever.GetLocalCourses();
            if (courses.Length > 0)
            {
                if (_defaultCourse < 0)
                    _defaultCourse = 0;
                else if (_defaultCourse >= courses.Length)
                    _defaultCourse = courses.Length - 1;
                currentCourse = courses[_defaultCourse];
                currentUnit = currentCourse.units[_defaultUnit];
            }
        }
    }

    /// <summary>
    /// Runs across three frames. It first copies the grade difficulty and applies the saved
    /// volumes. After one frame it turns the scene's EventSystem off, after another it turns it
    /// back on, and finally it starts data collection. It expects an EventSystem to exist in the
    /// scene.
    /// </summary>
    IEnumerator Start()
    {
        maxGameLevel = gradeDifficulty.Value;

        SetVolumes();
        RhoTools.Audio.AudioManager.SetCustomVol(GlobalValues.VOICE_GRUOP, SaveData.Inst.voiceVolume);

        yield return null;

        var tSys = FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
        tSys.gameObject.SetActive(false);

        yield return null;

        tSys.gameObject.SetActive(true);

        DataCollection.Initialize();
    }

    /// <summary>
    /// Pushes the saved master, music and effects levels to the audio manager; voice volume is set
    /// separately through its custom group.
    /// </summary>
    public static void SetVolumes()
    {
        RhoTools.Audio.AudioManager.SetMasterVol(SaveData.Inst.masterVolume);
        RhoTools.Audio.AudioManager.SetMusicVol(SaveData.Inst.musicVolume);
        RhoTools.Audio.AudioManager.SetFXVol(SaveData.Inst.fxVolume);
    }

    /// <summary>
    /// The timer keeps running while nothing is pending, so a Save made after a long idle period is
    /// written on the next frame, and each later write waits at least _saveInterval. With the 3 s
    /// default, a Save made one second after a write is flushed about two seconds later. Every
    /// frame this also copies currentUnit into unitVariableShower.
    /// </summary>
    void Update()
    {
        if (_save && _saveTimer > _saveInterval)
            DoSave();

        _saveTimer += Time.unscaledDeltaTime;

        unitVariableShower.Value = currentUnit;
    }

    /// <summary>
    /// Clears the pending flag and restarts the interval, then writes through SaveData.
    /// </summary>
    void DoSave()
    {
        _save = false;
        _saveTimer = 0;
        SaveData.Save();
    }

    /// <summary>
    /// Loads the object database listed for BookUnit from Resources. If BookUnit is past the end of
    /// that list, the database is left null and GetObject then returns null for every name.
    /// </summary>
    public static void LoadImageDatabase()
    {
        if (BookUnit < BookData.gameObjects.Length)
            Inst._objectDatabase = Resources.Load<GameObjectDatabase>(BookData.gameObjects[BookUnit]);
        else
            Inst._objectDatabase = null;
    }

    /// <summary>
    /// Releases the database asset right away, then waits one frame through ExecuteNextFrame before
    /// unloading all unused assets.
    /// </summary>
    public static void UnloadImageDatabase()
    {
        Resources.UnloadAsset(Inst._objectDatabase);
        Inst._objectDatabase = null;
        ExecuteNextFrame(() => {
            Resources.UnloadUnusedAssets();
        });
    }

    public static void UnloadUnusedAssets() => Resources.UnloadUnusedAssets();

    /// <summary>
    /// Sets only the unit index; currentUnit and currentCourse keep whatever values they already
    /// held.
    /// </summary>
    public static void LoadBook(int aUnit)
    {
        BookUnit = aUnit;
        global::LoadingScreen.Load("Book", true, null);
    }

    /// <summary>
    /// Turns small caps on for all fonts when the grade title contains the digit 1 or 2, so a title
    /// containing 12 also matches; otherwise it turns them off. BookUnit becomes the unit's index
    /// within the course, or -1 if the unit is not in its units array.
    /// </summary>
    public static void LoadBook(CCourse.Unit aUnit, CCourse aCourse)
    {
        if (aCourse.grade.title.Contains("1") || aCourse.grade.title.Contains("2"))
        {
            SetSmallCaps(true, true);
        }
        else
        {
            SetSmallCaps(false, true);
        }
        currentUnit = aUnit;
        currentCourse = aCourse;
        BookUnit = Array.IndexOf(aCourse.units, aUnit);
        global::LoadingScreen.Load("Book", true, null);
    }

    /// <summary>
    /// Shows a fullscreen loader and moves to the main menu from the loader's start callback.
    /// </summary>
    public static void LoadMainMenu()
    {
        UILoader.Start(UILoaderComponents.PanelType.Fullscreen, UILoaderComponents.ContentType.Wheel, OnLoadToMainMenuStarts);
        UILoader.UpdateText("Regresando al inicio.");
    }

    private static void OnLoadToMainMenuStarts()
    {
        ScenesManagement.Instance.GoToMainMenu();
    }

    public static void SetSearchMenu()
    {
        BottomMenu.Inst.SelectMenu(3);
    }

    public static TextAsset GetUnit(int aUnit) => Inst._bookData.units[aUnit];

    public static int UnitCount() => Inst._bookData.units.Length;

    public static TextAsset GetCurrentUnit() => GetUnit(BookUnit);
    public static int CurrentUnitNumber() => BookUnit;

    /// <summary>
    /// Runs DownloadImageListRoutine on the instance so that static callers can start it.
    /// </summary>
    public static void DownloadImageList(List<string> aList, Action aStepCallback, Action aCallback) => 
        Inst.StartCoroutine(Inst.DownloadImageListRoutine(aList, aStepCallback, aCallback));

    /// <summary>
    /// Counts finished images through the step callback and ends once the count reaches the list
    /// size. ImageDownload builds new lists, so aList.Count stays at the original total. An empty
    /// list finishes at once, but aCallback waits until every image has reported its step.
    /// </summary>
    IEnumerator DownloadImageListRoutine(List<string> aList, Action aStepCallback, Action aCallback)
    {
        int tDownloaded = 0;
        ImageDownload(aList, () => {
            tDownloaded++;
            aStepCallback();
        });
        while (tDownloaded < aList.Count)
            yield return null;
        aCallback();
    }

    /// <summary>
    /// Collects every course's image list first so the total can be reported before any work
    /// starts. It then downloads each list and calls aDone when the shared step counter reaches
    /// that total; with no images it calls aDone directly after the loop. Files already on disk can
    /// report their steps during the loop itself, because StartCoroutine runs a coroutine up to its
    /// first yield immediately.
    /// </summary>
    public static void DownloadCoursesImages(CCourse[] aCourses, Action<int> aTotalCallback, Action aStepCallback, Action aDone)
    {
        List<string>[] tImages = new List<string>[aCourses.Length];
        int tTotal = 0;
        for (int i = 0; i < aCourses.Length; i++)
        {
            tImages[i] = CCourseRetriever.GetAllImages(aCourses[i]);
            tTotal += tImages[i].Count;
        }
        aTotalCallback(tTotal);
        int tSteps = 0;
        for (int i = 0; i < aCourses.Length; i++)
        {
            Inst.ImageDownload(tImages[i], () => {
                aStepCallback?.Invoke();
                if (++tSteps >= tTotal)
                    aDone();
            });
        }
        if (tTotal == 0)
            aDone();
    }
    /// <summary>
    /// Turns backslashes into slashes in each path. A file already on disk, or its .raw form,
    /// reports its step at once; otherwise the coroutine waits for the connection's fetch and
    /// reports from its callback.
    /// </summary>
    IEnumerator downloadImagesCoroutine(List<string> list, Action stepCallback)
    {
        
        foreach (var item in list)
        {
            string tPath;
            string filePath = item.Replace('\\', '/');
            if (!FileInDisk(filePath, out tPath) && !FileInDisk(filePath + ".raw", out tPath))
            {
                yield return CConnection.Inst.ConnectionGetImage(filePath, (aSprite) =>
                {
                    stepCallback();
                }, true);
            }
            else
            {
                stepCallback();
            }
        }
    }

    /// <summary>
    /// Splits the list into batches and starts one coroutine per batch so the batches download in
    /// parallel. The batch size is the count divided by three, with a minimum of one: 10 paths give
    /// batches of 3, 3, 3 and 1, so four coroutines, and 2 paths give two batches of one. The
    /// caller's list is never modified, because each pass assigns a new list to the local variable.
    /// </summary>
    void ImageDownload(List<string> aList, Action aStepCallback)
    {
        int corutines = 4;
        int numberToTake = Mathf.Max(1, aList.Count / (corutines - 1));
        while (aList.Count > 0)
        {
            var list = aList.Take(numberToTake);
            StartCoroutine(downloadImagesCoroutine(list.ToList<string>(), aStepCallback));
            aList = aList.Skip(numberToTake).ToList<string>();
        }
    }
    /// <summary>
    /// A null or empty name gets a null callback straight away and starts no coroutine, so the
    /// caller receives null instead of a Coroutine.
    /// </summary>
    public static Coroutine GetImage(string aName, Action<Sprite> aCallback, bool aThumbnail = false)
    {
        if (string.IsNullOrEmpty(aName))
        {
            aCallback?.Invoke(null);
            return null;
        }
        return Inst.StartCoroutine(GetImageRoutine(aName, aCallback, aThumbnail));
    }

    /// <summary>
    /// Loads an image bundled in Resources. Thumbnails come from raw bytes plus a meta asset, and
    /// full images from a texture asset; a missing texture is reported as null at once. Other
    /// failures are logged, and one frame later the callback receives whatever was built, possibly
    /// null.
    /// </summary>
    public static IEnumerator GetImageRoutineOffline(string aName, Action<Sprite> aCallback, bool aThumbnail = false)
    {
        Sprite tResult = null;
        try
        {
            if (aThumbnail)
            {
                Debug.Log("going to get thumbnail");
                LoadRawSpriteOffline(aName, out tResult);
            }
            else
            {
                Texture tTexture = GetAssetFromResources<Texture>(aName);
                if (tTexture == null)
                {
                    aCallback(null);
                    yield break;
                }
                tResult = Sprite.Create(tTexture as Texture2D, new Rect(0, 0, tTexture.width, tTexture.height), Vector2.one * 0.5f);
            }
        }
        catch(Exception ex) {
            Debug.LogError("Error trying to get offline image: " + ex.Message);
            Debug.LogError(ex.StackTrace);
        }
        yield return null;
        aCallback(tResult);
    }

    /// <summary>
    /// Sprites kept alive between calls, keyed by the exact name passed in; entries are added only
    /// when keepLoaded is true.
    /// </summary>
    private static Dictionary<string, Sprite> resourceSprites = new Dictionary<string, Sprite>();
    /// <summary>
    /// Strips the extension before the Resources lookup, so "ui/star.png" loads "ui/star". A
    /// missing texture throws inside the try, and the method then logs a warning and returns null.
    /// A name already cached returns its sprite without loading, whatever keepLoaded says.
    /// </summary>
    public static Sprite GetSpriteFromResources(string aName, bool keepLoaded = false)
    {
        Sprite spr = null;
        if (resourceSprites.ContainsKey(aName))
        {
            return resourceSprites[aName];
        }
        try
        {
            Texture tTexture = Resources.Load<Texture>(Path.ChangeExtension(aName, null));
            spr = Sprite.Create(tTexture as Texture2D, new Rect(0, 0, tTexture.width, tTexture.height), Vector2.one * 0.5f);
        }
        catch(Exception ex) { 
            Debug.LogWarning("Error trying to get offline image " + ex.Message);
            return null;
        }
        if(keepLoaded)
            resourceSprites.Add(aName, spr);

        return spr;
    }

    /// <summary>
    /// Resolves an image from local files before using the network. A full image tries a raw
    /// texture dump with meta, then the plain file through WWW, then Resources. A thumbnail tries
    /// the stored raw thumbnail, then builds one from a full image on disk, and otherwise downloads
    /// the full image and calls GetImage again. For example, "units/a.png" as a thumbnail looks for
    /// assets/units/a.png_thumb_raw.bytes under the data folder and then under StreamingAssets.
    /// </summary>
    public static IEnumerator GetImageRoutine(string aName, Action<Sprite> aCallback, bool aThumbnail = false, bool shouldSaveWebCache = true)
    {
        String remoteIP = "http://media.example/media/";
        // Full remote URLs with this prefix become relative paths, so the same local cache lookups
        // apply to both forms.
        if (aName.StartsWith(remoteIP))
        {
            aName = aName.Substring(remoteIP.Length);
        }

        aName = aName.Replace('\\', '/');

        // Stray line breaks left in the name would make every disk lookup miss.
        aName = aName.Replace("\n", "");
        aName = aName.Replace("\r", "");
        {
            // For a thumbnail the first candidate is the raw thumbnail dump; for a full image it
            // is the name itself.
            var fName = aName + (aThumbnail ? "_thumb_raw.bytes" : "");
            string tFilePath;
            Sprite rawSprite;
            // A raw dump short-circuits only full images. If the .raw file exists but fails to
            // load, the routine goes on to the other sources.
            if (!aThumbnail &&
                FileInDisk(aName + ".raw", out tFilePath) &&
                LoadRawSprite(tFilePath, out rawSprite))
            {
                aCallback?.Invoke(rawSprite);

                yield break;
            }
            if (FileInDisk(fName, out tFilePath) ||
                FileInDisk(aName + (aThumbnail ? "_thumb.raw" : ""), out tFilePath)
                )
            {
                if (aThumbnail) //should only exist in raw format
                {
                    Sprite thumb;
                    if (LoadRawSprite(tFilePath, out thumb))
                        aCallback?.Invoke(thumb);
                    else
                    {
                        //something caused the thumb to be corrupted
                        File.Delete(tFilePath);
                        // Starts over now that the broken file has been removed.
                        GetImage(aName, aCallback, aThumbnail);
                    }
                }
                else
                {
                    yield return Inst.StartCoroutine(Inst.LoadSprite(tFilePath, aCallback));
                }
            }
            else if (aThumbnail && FileInDisk(aName, out tFilePath))
            {
                // Builds and stores a thumbnail from the full image, then wraps the resulting
                // texture in a centred sprite.
                yield return Inst.StartCoroutine(LoadAndSaveThumbnail(tFilePath, (aTexture) => {
                    Sprite sprite = Sprite.Create(aTexture, new Rect(0, 0, aTexture.width, aTexture.height), Vector2.one * 0.5f);
                    aCallback?.Invoke(sprite);
                }));
            }
            else if (aThumbnail) //If thumbnail does not exist then download the image and generate it
            {
                // The retry's thumbnail flag is FileInDisk's result, so the full-image request
                // made when the download did not land can still end in the Resources lookup.
                yield return Inst.StartCoroutine(CConnection.Inst.ConnectionGetImage(aName, (tSprite) => {
                    GetImage(aName, aCallback, FileInDisk(aName, out _));
                }, true));//this will generate the thumbnail now, or give the image when it could not be downloaded
            }
            else
            {

                // Only full images reach this branch, so fName is the bare name and the lookup
                // goes to Resources.
                yield return GetImageRoutineOffline(fName, aCallback, aThumbnail);
            }
        }
    }

    /// <summary>
    /// Makes sure a thumbnail exists for a remote or relative name, fetching the full image first
    /// when neither the image nor its thumbnail is on disk.
    /// </summary>
    IEnumerator DownloadThumbnailIfNotOnDisk(string aName)
    {
        String remoteIP = "http://media.example/media/";
        if (aName.StartsWith(remoteIP))
        {
            aName = aName.Substring(remoteIP.Length);
        }
        aName = aName.Replace('\\', '/');
        string tFilePath;
        if (!FileInDisk(aName + "_thumb.raw", out tFilePath))
        {
            if (!FileInDisk(aName, out tFilePath))
                yield return Inst.StartCoroutine(CConnection.Inst.ConnectionGetImage(aName, null, true));
            yield return Inst.StartCoroutine(LoadAndSaveThumbnail(tFilePath, null));
        }
    }

    /// <summary>
    /// Maps a path to its meta asset in Resources, so "a/b" becomes "assets/a/b.meta", and parses
    /// that asset with Newtonsoft; returns null when the asset is absent.
    /// </summary>
    public static ImageMeta TryGettingResourcesMeta(string path)
    {
        path = ResourcesMetaPath(FilePathToLocal(path));
        var asset = Resources.Load<TextAsset>(path);
        if(asset == null)
            return null;
        return JsonConvert.DeserializeObject<ImageMeta>(asset.text);
    }
    
    public static string ResourcesMetaPath(string path) => path + ".meta";

    /// <summary>
    /// Adds the prefix only when it is missing: "x.png" becomes "assets/x.png", and a path that
    /// already starts with the prefix comes back unchanged.
    /// </summary>
    public static string FilePathToLocal(string path)
    {
        if (!path.StartsWith(ASSETS_FOLDER))
        {
            path = ASSETS_FOLDER + path;
        }
        return path;
    }

    /// <summary>
    /// Checks the writable data folder before StreamingAssets, so a downloaded copy wins over a
    /// bundled one. On a miss, aFilePath still holds the StreamingAssets candidate rather than
    /// null.
    /// </summary>
    static bool FileInDisk(string aName, out string aFilePath)
    {
        aName = FilePathToLocal(aName);
        aFilePath = COptions.Inst.dataPath + "/" + aName;
        if (System.IO.File.Exists(aFilePath)) {
            return true;
        }
        aFilePath = Application.streamingAssetsPath + "/" + aName;
        if (System.IO.File.Exists(aFilePath)) {
            return true;
        }
        return false;

    }

    /// <summary>
    /// Reads the file through WWW, adding the file URL prefix and making the path absolute when
    /// needed. It scales the image to the given width while keeping its aspect ratio, so 800x600 at
    /// width 400 becomes 400x300. An unreadable file gives a null callback, and the runner hosts
    /// the nested scaling coroutine.
    /// </summary>
    public static IEnumerator ScaleImage(string path, int width, Action<Texture2D> callback, CoroutineRunner runner)
    {
        string wwwPath = path;
        if (!path.StartsWith("file:///"))
        {
            wwwPath = "file:///" + System.IO.Path.GetFullPath(wwwPath);
        }
        WWW www = new WWW(wwwPath);
        yield return www;
        if (www.texture != null)
        {
            Texture2D originalTexture = www.texture;
            float ratio = (float)originalTexture.width / originalTexture.height;
            int height = (int)(width / ratio);
            yield return runner.StartCoroutine(ScaleTexture(originalTexture, width, height, (newTexture) =>
            {
                callback(newTexture);
            }));
        }
        else
        {
            callback(null);
        }
    }

    /// <summary>
    /// Writes the scaled copy into a folder named after the source file without its extension,
    /// creating that folder if needed; nothing is written when scaling returns null.
    /// </summary>
    public static IEnumerator ScaleAndSaveImage(string path, int width, CoroutineRunner runner)
    {
        string extension = System.IO.Path.GetExtension(path).ToLower();
        bool isJpg = (extension == "jpeg") || (extension == "jpg");
        string newPath = GetScaledImagePath(path, width);
        string newPathDir = GetScaledImageDirectory(path);
        if (!System.IO.Directory.Exists(newPathDir))
        {
            System.IO.Directory.CreateDirectory(newPathDir);
        }
        Texture2D newTex = null;
        yield return runner.StartCoroutine(GlobalValues.ScaleImage(path, width, (scaledTex) =>
        {
            newTex = scaledTex;
        }, runner));
        if (newTex != null)
        {
            byte[] content = null;
            if (isJpg)
            {
                content = newTex.EncodeToJPG();
            }
            else
            {
                content = newTex.EncodeToPNG();
            }
            System.IO.File.WriteAllBytes(newPath, content);
        }
    }

    /// <summary>
    /// For example, "img/cat.png" at width 400 gives img/cat/400.png, joined with the platform's
    /// path separator.
    /// </summary>
    public static string GetScaledImagePath(string path, int width)
    {
        string extension = System.IO.Path.GetExtension(path);
        return System.IO.Path.Combine(GetScaledImageDirectory(path), width + extension);
    }

    public static string GetScaledImageDirectory(string path)
    {
        return System.IO.Path.ChangeExtension(path, null);
    }

    public static void SaveScaledImage()
    {

    }

    /// <summary>
    /// Decodes the image, scales it down to _thumbnailMaxWidth when it is wider, and saves the raw
    /// pixel data plus a JSON meta beside the source path so it can be rebuilt without decoding. A
    /// 1600x900 image becomes 400x225. The callback gets the final texture, or null if WWW could
    /// not decode the file, in which case nothing is written.
    /// </summary>
    public static IEnumerator LoadAndSaveThumbnail(string aFilePath, Action<Texture2D> aCallback)
    {
        var path = aFilePath;
        using (WWW www = new WWW(path))
        {
            yield return www;
            Texture2D tTexture = null;
            if (www.texture != null)
            {
                
                TextureFormat tFormat = PngFormat;
                string extension = System.IO.Path.GetExtension(www.url);
                if (extension == "jpg" || extension == "jpeg")
                {
                    tFormat = JpegFormat;
                }
                tTexture = new Texture2D(www.texture.width, www.texture.height, tFormat, false);
                www.LoadImageIntoTexture(tTexture);
                yield return null;
                if (tTexture.width > Inst._thumbnailMaxWidth)
                {
                    float ratio = (float)tTexture.width / tTexture.height;
                    int height = Mathf.RoundToInt(Inst._thumbnailMaxWidth / ratio);
                    yield return Inst.StartCoroutine(
                        GlobalValues.ScaleTexture(tTexture, Inst._thumbnailMaxWidth, height, (aTexture) =>
                        {
                            // Destroys the unscaled texture once the scaled one replaces it, so
                            // only one copy stays in memory.
                            Destroy (tTexture);
                            tTexture = aTexture;
                        }));
                }

                // The raw bytes can only be read back with the width, height and format recorded
                // in the meta.
                var tBytes = tTexture.GetRawTextureData();

                var meta = new ImageMeta
                {
                    width = tTexture.width,
                    height = tTexture.height,
                    format = tTexture.format,
                    mipmap = false,
                    DateDownloaded = DateTime.UtcNow
                };
                System.IO.File.WriteAllText(aFilePath + "_thumb_raw.meta.json", JsonUtility.ToJson(meta));
                System.IO.File.WriteAllBytes(aFilePath + "_thumb_raw.bytes", tBytes);
            }
            aCallback?.Invoke(tTexture);
            www.Dispose();
        }
    }

    /// <summary>
    /// Samples the source bilinearly at normalised coordinates. Both increments reduce to one over
    /// the target size, so index px maps to u = (px % targetWidth) / targetWidth and v = row /
    /// targetHeight. For a 200x100 target, px 250 is column 50 of row 1, so u is 0.25 and v is
    /// 0.01. The result has mipmaps and the source format, and the work yields once at the halfway
    /// point and once more before Apply.
    /// </summary>
    static IEnumerator ScaleTexture(Texture2D source, int targetWidth, int targetHeight, Action<Texture2D> aCallback)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
        Color[] rpixels = result.GetPixels(0);
        float incX = (1.0f / source.width) * ((float)source.width / targetWidth);
        float incY = (1.0f / source.height) * ((float)source.height / targetHeight);
        for (int px = 0; px < rpixels.Length; px++)
        {
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * Mathf.Floor(px / targetWidth));
            if (px == rpixels.Length / 2)
                yield return null;
        }
        result.SetPixels(rpixels, 0);
        yield return null;
        result.Apply();
        aCallback?.Invoke(result);
    }

    /// <summary>
    /// Works like LoadRawSprite but reads from Resources. The extension is stripped; the raw bytes
    /// come from a TextAsset at that path, and the size and format from a TextAsset at that path
    /// with .meta appended. Any failure, including a missing asset, is logged and returns false
    /// with a null sprite.
    /// </summary>
    public static bool LoadRawSpriteOffline(string absoluteImagePath, out Sprite aResult)
    {
        try
        {
            string filePath = Path.ChangeExtension(absoluteImagePath, null);
            var meta = JsonUtility.FromJson<ImageMeta>(Resources.Load<TextAsset>(filePath + ".meta").text);
            var tBytes = Resources.Load<TextAsset>(filePath).bytes;
            var tTexture = new Texture2D(meta.width, meta.height, meta.format, meta.mipmap);
            tTexture.LoadRawTextureData(tBytes);
            tTexture.Apply();
            aResult = Sprite.Create(tTexture, new Rect(0, 0, tTexture.width, tTexture.height), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Error loading thumb " + e.Message);
            aResult = null;
            return false;
        }
    }

    /// <summary>
    /// Rebuilds a texture from raw bytes using the sidecar meta, trying path.meta.json first and
    /// path.meta second. Any exception, such as a missing file or a byte count that does not match
    /// the meta, returns false with a null sprite. GetImageRoutine treats that result as a cache
    /// that is absent or corrupt.
    /// </summary>
    public static bool LoadRawSprite(string absoluteImagePath, out Sprite aResult)
    {
        try
        {
            var metaFile = absoluteImagePath + ".meta.json";
            if (!File.Exists(metaFile))
            {
                metaFile = absoluteImagePath + ".meta";
            }
            var meta = JsonUtility.FromJson<ImageMeta>(File.ReadAllText(metaFile));
            var tBytes = System.IO.File.ReadAllBytes(absoluteImagePath);
            var tTexture = new Texture2D(meta.width, meta.height, meta.format, meta.mipmap);
            tTexture.LoadRawTextureData(tBytes);
            tTexture.Apply();
            aResult = Sprite.Create(tTexture, new Rect(0, 0, tTexture.width, tTexture.height), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
            return true;
        }
        catch
        {
            aResult = null;
            return false;
        }
    }

    /// <summary>
    /// Decodes the file through WWW into a new texture of the configured format without mipmaps;
    /// the callback gets null when WWW produces no texture.
    /// </summary>
    public IEnumerator LoadTexture(string absolutePath, Action<Texture2D> aCallback)
    {
        using (WWW www = new WWW(absolutePath))
        {
            yield return www;
            if (www.texture != null)
            {
                TextureFormat tFormat = PngFormat;
                string extension = System.IO.Path.GetExtension(www.url);
                if (extension == "jpg" || extension == "jpeg")
                {
                    tFormat = JpegFormat;
                }
                Texture2D tTexture = new Texture2D(www.texture.width, www.texture.height, tFormat, false);
                www.LoadImageIntoTexture(tTexture);
                aCallback(tTexture);
            }
            else
            {
                aCallback(null);
            }
            www.Dispose();
        }
    }

    /// <summary>
    /// Runs LoadTexture inline and wraps its texture in a centred sprite; the callback always
    /// fires, with null on failure.
    /// </summary>
    public IEnumerator LoadSprite(string absoluteImagePath, Action<Sprite> aCallback)
    {
        Sprite tSprite = null;
        yield return LoadTexture(absoluteImagePath, (aTexture)=> {
            if (aTexture != null)
            {
                tSprite = Sprite.Create(aTexture, new Rect(0, 0, aTexture.width, aTexture.height), Vector2.one * 0.5f);
            }
        });
        aCallback?.Invoke(tSprite);
    }

    /// <summary>
    /// Needs a finished WWW that holds a texture; the sprite is named after the request URL.
    /// </summary>
    public static Sprite GetSprite(WWW www, out Texture2D aTexture)
    {
        TextureFormat tFormat = PngFormat;
        string extension = System.IO.Path.GetExtension(www.url);
        if (extension == "jpg" || extension == "jpeg")
        {
            tFormat = JpegFormat;
        }
        aTexture = new Texture2D(www.texture.width, www.texture.height, tFormat, false);
        print("GetSprite: " + www);
        www.LoadImageIntoTexture(aTexture);
        Sprite tSprite = Sprite.Create(aTexture, new Rect(0, 0, aTexture.width, aTexture.height), Vector2.one * 0.5f);
        tSprite.name = www.url;
        return tSprite;
    }

    /// <summary>
    /// Looks for the GIF in the data folder, then in StreamingAssets. Otherwise it downloads the
    /// GIF, writes the bytes into the data folder for later calls, and decodes them. Unlike
    /// FileInDisk, it adds no assets/ prefix to the path.
    /// </summary>
    public static void GetGIF(string aPath, Action<List<UniGif.GifTexture>> aCallback)
    {
        string tPath = COptions.Inst.dataPath + "/" + aPath;
        if (!File.Exists(tPath))
        {
            tPath = Application.streamingAssetsPath + "/" + aPath;
            if (!File.Exists(tPath))
            {
                Inst.StartCoroutine(CConnection.Download(CConnection.ImageBaseURL + "/" + aPath, (www) =>
                {
                    File.WriteAllBytes(COptions.Inst.dataPath + "/" + aPath, www.bytes);
                    Inst.StartCoroutine(UniGif.GetTextureListCoroutine(www.bytes, (List<UniGif.GifTexture> gifTexList, int loopCount, int width, int height) => {
                        aCallback(gifTexList);
                    }));
                    www.Dispose();
                    www = null;
                }));
                return;
            }
        }
        Inst.StartCoroutine(Inst.LoadGIF(tPath, aCallback));
    }

    /// <summary>
    /// Reads the whole local file through WWW and passes its bytes to the GIF decoder; the loop
    /// count and size the decoder reports are discarded.
    /// </summary>
    IEnumerator LoadGIF(string absoluteImagePath, Action<List<UniGif.GifTexture>> aCallback)
    {
        WWW localFile = new WWW(absoluteImagePath);
        yield return localFile;
        yield return StartCoroutine(UniGif.GetTextureListCoroutine(localFile.bytes, (List<UniGif.GifTexture> gifTexList, int loopCount, int width, int height) => {
            aCallback(gifTexList);
        }));
    }

    public static Sprite GetCharacter(string aName) => Inst._charactersDB.GetItem(aName);

    // GET AUDIO VIA ITS NAME

    public static IEnumerator GetAudioRoutine(string aName, Action<AudioClip> aCallback)
    {
        // Tries a copy on disk first, then a bundled AudioClip in Resources, and otherwise passes
        // the name and callback to the connection's GetAudio.
        if (aName == null || aName == "")
        {
            yield return null;
        }
        string filePath = aName;
        if (FileInDisk(filePath, out filePath))
        {
            yield return Inst.StartCoroutine(Inst.LoadAudio(filePath, aCallback));
        }
        else
        {
            Debug.Log("trying to get audio from resources " + aName);
            var localAudio = GetAudioFromResources(aName);
            if (localAudio)
            {
                aCallback?.Invoke(localAudio);
                yield break;
            }
            CConnection.Inst.GetAudio(aName, aCallback);
            GetAudioRoutine(aName, aCallback);
        }
        yield return null;
    }
    public static AudioClip GetAudioFromResources(string aName) => GetAssetFromResources<AudioClip>(aName);
    /// <summary>
    /// Tries the path without its extension, then the same path under assets/: "sfx/ding.wav" tries
    /// "sfx/ding" and then "assets/sfx/ding". Returns null when neither loads.
    /// </summary>
    public static T GetAssetFromResources<T>(string aName)where T: UnityEngine.Object
    {
        string tPath = Path.ChangeExtension(aName, null);
        T tAudio = Resources.Load<T>(tPath);
        if (tAudio)
            return tAudio;
        tPath = ASSETS_FOLDER + tPath;
        return Resources.Load<T>(tPath);
    }

    /// <summary>
    /// Waits for WWW to finish reading the file, then passes the decoded AudioClip to the callback.
    /// </summary>
    public IEnumerator LoadAudio(string absoluteImagePath, Action<AudioClip> aCallback)
    {
        WWW localFile = new WWW(absoluteImagePath);
        yield return localFile;
        AudioClip clip = localFile.GetAudioClip();
        aCallback(clip);
    }

    /// <summary>
    /// Looks the name up in the database that LoadImageDatabase loaded; returns null when no
    /// database is loaded.
    /// </summary>
    public static GameObject GetObject(string aName)
    {
        if (Inst._objectDatabase != null)
            return Inst._objectDatabase.GetItem(aName);
        else
            return null;
    }

    /// <summary>
    /// Parses the unit's games JSON on every call. TotalGames does the same for every unit, so both
    /// methods pay for full parses each time they run.
    /// </summary>
    public static int UnitGameCount(int unit) => SimpleJSON.JSON.Parse(BookData.games[unit].text)[GAMES].Count;

    public static int TotalGames() => BookData.games.Sum(u => SimpleJSON.JSON.Parse(u.text)[GAMES].Count);

    /// <summary>
    /// Only marks a save as pending. Update writes it once _saveInterval has passed since the last
    /// write, so a burst of calls costs a single write.
    /// </summary>
    public static void Save() => Inst._save = true;


    /// <summary>
    /// Each volume setter stores its level in SaveData and applies it at once; none of them calls
    /// Save.
    /// </summary>
    public static void SetMasterVolume(float aVol)
    {
        SaveData.Inst.masterVolume = aVol;
        RhoTools.Audio.AudioManager.SetMasterVol(aVol);
    }

    public static void SetMusicVolume(float aVol)
    {
        SaveData.Inst.musicVolume = aVol;
        RhoTools.Audio.AudioManager.SetMusicVol(aVol);
    }

    public static void SetFXVolume(float aVol)
    {
        SaveData.Inst.fxVolume = aVol;
        RhoTools.Audio.AudioManager.SetFXVol(aVol);
    }

    public static void SetVoiceVolume(float aVol)
    {
        SaveData.Inst.voiceVolume = aVol;
        RhoTools.Audio.AudioManager.SetCustomVol(GlobalValues.VOICE_GRUOP, aVol);
    }

    /// <summary>
    /// Rebuilds the lookup from scratch, keyed by each entry's name; a duplicate name makes
    /// Dictionary.Add throw.
    /// </summary>
    public static void SetGameDict(TemplatePrefabs aPrefabs)
    {
        GameScenes = new Dictionary<string, TemplatePrefabs.GameName>();
        foreach (var item in aPrefabs.games)
        {
            GameScenes.Add(item.name, item);
        }
    }

    /// <summary>
    /// Returns -1 for an unknown name; GetGameName returns an empty string in the same case.
    /// </summary>
    public static int GetGameScene(string aGame)
    {
        if (GameScenes.ContainsKey(aGame))
            return GameScenes[aGame].scene;
        else
            return -1;
    }

    public static string GetGameName(string aGame)
    {
        if (GameScenes.ContainsKey(aGame))
            return GameScenes[aGame].publicName;
        else
            return "";
    }
    /// <summary>
    /// Runs the callback after aFrames frames, using the instance's coroutines; with aFrames 0 it
    /// runs immediately inside StartCoroutine.
    /// </summary>
    public static void ExecuteNextFrame(Action aCallback, int aFrames = 1) => Inst.StartCoroutine(NextFrame(aCallback, aFrames));

    public static void ExecuteNextFrame<T>(Action<T> aCallback, T aParam, int aFrames = 1) => Inst.StartCoroutine(NextFrame(aCallback, aParam, aFrames));

    public static void ExecuteAfterTime(Action aCallback, float aTime) => Inst.StartCoroutine(InTime(aCallback, aTime));

    static IEnumerator NextFrame(Action aCallback, int aFrames = 1)
    {
        for (int i = 0; i < aFrames; i++)
            yield return null;
        aCallback();
    }

    static IEnumerator NextFrame<T>(Action<T> aCallback, T aParam, int aFrames = 1)
    {
        for (int i = 0; i < aFrames; i++)
            yield return null;
        aCallback(aParam);
    }

    /// <summary>
    /// Waits in real time, so the delay ignores Time.timeScale.
    /// </summary>
    static IEnumerator InTime(Action aCallback, float aTime)
    {
        yield return new WaitForSecondsRealtime(aTime);
        aCallback();
    }

    /// <summary>
    /// Allows rotation to all four orientations. These flags take effect only when the screen
    /// orientation is set to auto-rotation, while Awake sets a fixed landscape orientation.
    /// </summary>
    public static void AutoRotate()
    {
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
    }

    public static void Landscape()
    {
    }

    public static void Portrait()
    {
    }

    IEnumerator WaittoReEnableAutoRotate() {
        float endtime = Time.time + 0.75f;
        while (Time.time < endtime)
            yield return null;
    }

    /// <summary>
    /// Removing before adding keeps a single subscription per delegate even when a caller registers
    /// twice; AddNightModeCallback works the same way.
    /// </summary>
    public static void AddTeacherModeCallback(Action<bool> aCallback)
    {
        Inst._teacherModeCallback -= aCallback;
        Inst._teacherModeCallback += aCallback;
    }

    /// <summary>
    /// Skips the removal when no instance can be found.
    /// </summary>
    public static void RemoveTeacherModeCallback(Action<bool> aCallback)
    {
        if (Inst != null)
            Inst._teacherModeCallback -= aCallback;
    }

    /// <summary>
    /// Changes the saved size offset by aMod only when the current value allows that direction: an
    /// increase needs a value in [min, max), a decrease a value in (min, max]. With the defaults of
    /// -2 and 8, steps of one stay in range: at 8, +1 is ignored and -1 gives 7. Content fonts are
    /// reapplied after a change.
    /// </summary>
    public static void ModifyFontSize(int aMod)
    {
        if ((SaveData.Inst.fontSizeMod < Inst.maxFontSizeMod && SaveData.Inst.fontSizeMod >= Inst.minFontSizeMod && aMod > 0) ||
            (SaveData.Inst.fontSizeMod <= Inst.maxFontSizeMod && SaveData.Inst.fontSizeMod > Inst.minFontSizeMod && aMod < 0))
        {
            SaveData.Inst.fontSizeMod += aMod;
            ReapplyFonts();
        }
    }

    public static void ResetFontSize()
    {
        SaveData.Inst.fontSizeMod = 0;
        ReapplyFonts();
    }

    /// <summary>
    /// Searches the parallel name and font arrays up to the length of the shorter one. The first
    /// match wins, and the result is null when the name is absent; GetTMPFontAsset does the same
    /// for TextMesh Pro assets.
    /// </summary>
    public static Font GetFontAsset(string aName)
    {
        var tLength = Mathf.Min(Inst._fontNames.Length, Inst._fontAssets.Length);
        for (int i = 0; i < tLength; i++)
            if (Inst._fontNames[i] == aName)
                return Inst._fontAssets[i];
        return null;
    }

    public static TMPro.TMP_FontAsset GetTMPFontAsset(string aName)
    {
        var tLength = Mathf.Min(Inst._fontNames.Length, Inst._TMPFontAssets.Length);
        for (int i = 0; i < tLength; i++)
            if (Inst._fontNames[i] == aName)
                return Inst._TMPFontAssets[i];
        return null;
    }

    public static void SetFont(string aFontName)
    {
        SaveData.Inst.font = aFontName;
        ReapplyFonts();
    }

    public CardData GetCardData() => _cardData;

    /// <summary>
    /// Reapplies only the content fonts by default; allFonts reapplies the full set, as LoadBook
    /// requests when it switches small caps.
    /// </summary>
    public static void ReapplyFonts(bool allFonts = false)
    {
        if (!allFonts)
        {
            for (int i = 0; i < Inst._contentFontDatas.Length; i++)
                Inst._contentFontDatas[i].Reapply();
        }
        else
        {
            for (int i = 0; i < Inst._fullFontDatas.Length; i++)
                Inst._fullFontDatas[i].Reapply();
        }
    }

    /// <summary>
    /// Saves the flag, notifies listeners with it, then reapplies the content fonts.
    /// </summary>
    public static void SetNightMode(bool aValue)
    {
        SaveData.Inst.nightMode = aValue;
        Inst._onNightMode?.Invoke(SaveData.Inst.nightMode);
        ReapplyFonts();
    }

    public static void SetSmallCaps(bool aValue, bool allFonts = false)
    {
        SaveData.Inst.smallCaps = aValue;
        ReapplyFonts(allFonts);
    }

    public static void AddNightModeCallback(Action<bool> aCallback)
    {
        Inst._onNightMode -= aCallback;
        Inst._onNightMode += aCallback;
    }

    /// <summary>
    /// Checks the field rather than Inst, so a removal never triggers a scene search.
    /// </summary>
    public static void RemoveNightModeCallback(Action<bool> aCallback)
    {
        if (_inst != null)
            Inst._onNightMode -= aCallback;
    }
    
    /// <summary>
    /// Finds the current unit's position in the current course by id and formats it through
    /// UnitButton. With no course, no unit or no match, it formats position 0.
    /// </summary>
    public static string GetUnitNumber()
    {
        if(currentCourse != null && currentUnit != null)
            for (int i = 0; i < currentCourse.units.Length; i++)
                if (currentCourse.units[i].id == currentUnit.id)
                    return UnitButton.GetUnitNumber(i);
        return UnitButton.GetUnitNumber(0);
    }

    /// <summary>
    /// Starts a retry loop on the instance that keeps checking the course until it is saved.
    /// </summary>
    public static void SaveCourseWhenOK(CCourse aCourse) => Inst.StartCoroutine(Inst.SaveCourseCoroutine(aCourse));

    /// <summary>
    /// Waits INTERVAL_TIME real seconds, then saves the course if it is loaded and has not failed.
    /// Otherwise it starts another wait and waits on it, so an unsaved course is retried every 30
    /// seconds with no limit. A course already marked as saved ends the loop.
    /// </summary>
    IEnumerator SaveCourseCoroutine(CCourse aCourse)
    {
        yield return new WaitForSecondsRealtime(INTERVAL_TIME);
        if (!aCourse.Saved)
        {
            if (!aCourse.Failed() && aCourse.Loaded)
                aCourse.Save();
            else
                yield return StartCoroutine(SaveCourseCoroutine(aCourse));
        }
    }
    public static Sprite MissingImage => _missingImageSt;

    #region DOWNLOAD_BAR
    /// <summary>
    /// Counts downloaded images and unloads unused assets once the count reaches imagesToCallGC,
    /// then starts counting again; with the default of 10, every tenth call triggers an unload.
    /// </summary>
    public void CheckIfGCMustBeCalled()
    {
        imagesDownloadedCounter++;
        if(imagesDownloadedCounter >= imagesToCallGC)
        {
            UnityEngine.Resources.UnloadUnusedAssets();
            imagesDownloadedCounter = 0;
        }
    }
    #endregion

    #region MinimizeButton
    /// <summary>
    /// Calls the Win32 ShowWindow on the active window, so it works only where user32.dll exists.
    /// </summary>
    public static void OnMinimizeButtonClick()
    {
        ShowWindow(GetActiveWindow(), 2);
    }
    #endregion



    /// <summary>
    /// Logs out of the connection before going back to the login scene; LogoutFromBook only changes
    /// the scene.
    /// </summary>
    public static void Logout()
    {
        CConnection.Inst.Logout();

        ScenesManagement.Instance.GoToLogIn();
    }

    public static void LogoutFromBook()
    {
        ScenesManagement.Instance.GoToLogIn();
    }

    public static void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Logs out, resets the saved data and quits, in that order, so the reset happens before the
    /// application closes.
    /// </summary>
    public static void LogoutAndQuitFromBook()
    {
        CConnection.Inst.Logout();
        SaveData.Reset();
        Quit();
    }

    #region CLASSES
    /// <summary>
    /// Sidecar data for raw texture dumps; width, height, format and the mipmap flag must match the
    /// raw bytes for LoadRawTextureData to accept them. The type is read and written with both
    /// JsonUtility and Newtonsoft.
    /// </summary>
    [Serializable]
    public class ImageMeta
    {
        public int width;
        public int height;
        public TextureFormat format;
        public bool mipmap;
        public string dateDownloaded;
        public string url;
        public string etag;

        /// <summary>
        /// The date is kept in a string field because JsonUtility does not serialise DateTime; the
        /// setter stores DateTime.ToString() and the getter parses it back.
        /// </summary>
        public DateTime DateDownloaded
        {
            get {
                DateTime time = DateTime.UtcNow;
                DateTime.TryParse(dateDownloaded, out time);
                return time;
            }
            set {
                dateDownloaded = value.ToString();
            }
        }
    }

    /// <summary>
    /// Lets ScaleImage and ScaleAndSaveImage run their nested coroutines on whatever object the
    /// caller supplies.
    /// </summary>
    public interface CoroutineRunner
    {
        object StartCoroutine(IEnumerator coroutine);
    }
    #endregion
}
