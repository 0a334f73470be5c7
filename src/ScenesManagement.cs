/*
 * Keeps one persistent instance, maps group difficulty and activity type strings to scene names,
 * and switches scenes. GoToScene refuses while a switch is running or when the target is already
 * open. When the loader UI state is Null it does a plain single load. Otherwise it loads the
 * target additively; on sceneLoaded it unloads the earlier scenes except the loader scene and then
 * ends the loader. loadingScene stays true from GoToScene until that chain finishes. activeScenes
 * carries the snapshot of open scenes from GoToScene to the sceneLoaded callback.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class ScenesManagement : MonoBehaviour 
{
    public enum LoadSceneType {None, LoadingPopUp, LoadingFullscreen};

    /// <summary>
    /// Scene left open during additive transitions instead of being unloaded.
    /// </summary>
    public const string nameLoadingScene = "UILoader";

    public const string nameLoginScene = "Login";
    public const string nameHomeScene = "Index_TalnotecFlix";

    public const string nameUnitScene = "Book";

    public const string nameCardsGameLevel1Scene = "TripleTriad 2 Cards";
    public const string nameCardsGameLevel2Scene = "TripleTriad 6 Cards";
    public const string nameCardsGameLevel3Scene = "TripleTriad 9 Cards";

    public const string nameCardsGameMapScene = "TripleTriad Map";
    public const string nameCardsGameDeckScene = "TripleTriad Deck";

    public const string nameCardsGameTutorialScene = "TripleTriadTutorial";

    public const string nameActivityMemoryScene = "Memory";
    public const string nameActivityClassificationScene = "Classification";
    public const string nameActivityMultipleChoiseVer1Scene = "MultipleChoice1 Tarjetas";
    public const string nameActivityMultipleChoiseVer2Scene = "MultipleChoice2 Boton";
    public const string nameActivityFillScene = "Fill";
    public const string nameActivityDragAndDropVer1Scene = "DragAndDrop1";
    public const string nameActivityDragAndDropVer2Scene = "DragAndDropGame";
    public const string nameActivityCatScene = "CatGame";
    public const string nameActivityBalloonsScene = "Balloons";
    public const string nameActivityPuzzleScene = "PuzzleGame";
    public const string nameActivityTrueFalseScene = "TrueFalse";
    public const string nameActivityWordCompleteScene = "Wordcomplete";

    /// <summary>
    /// Build index to scene file name without extension, filled once in Initialize.
    /// </summary>
    private Dictionary<int,string> buildScenes;

    private Scene[] activeScenes;
    private bool loadingScene; 

    private static ScenesManagement instance;
    
    public static string GetCardsGameScene()
    {
        // Halves the difficulty and rounds half to even: 2 gives 1 and the 2-card scene, 3 or 4
        // give 2 and the 6-card scene, 6 or more give the 9-card scene.
        switch (Mathf.RoundToInt(Session.Instance.GetSelectedGroup().grade.difficulty / 2f)) 
        {
            case 0:
                return nameCardsGameLevel1Scene;
            case 1:
                return nameCardsGameLevel1Scene;
            case 2:
                return nameCardsGameLevel2Scene;
            default:
                return nameCardsGameLevel3Scene;
        }
    }

    /// <summary>
    /// Several drag-and-drop types share one scene; unknown types give null.
    /// </summary>
    public static string GetActivitySceneName(string activityType) 
    {
        switch (activityType)
        {
            case "fill": return nameActivityFillScene;
            case "multiplechoice": return nameActivityMultipleChoiseVer1Scene;
            case "multiplechoice2": return nameActivityMultipleChoiseVer2Scene;
            case "memory": return nameActivityMemoryScene;
            case "classification": return nameActivityClassificationScene;
            case "wordcomplete": return nameActivityWordCompleteScene;
            case "draganddrop": return nameActivityDragAndDropVer2Scene;
            case "dnd1": return nameActivityDragAndDropVer1Scene;
            case "dnd2": return nameActivityDragAndDropVer1Scene;
            case "dnd3": return nameActivityDragAndDropVer1Scene;
            case "truefalse": return nameActivityTrueFalseScene;
            case "balloons": return nameActivityBalloonsScene;
            case "puzzle": return nameActivityPuzzleScene;
            case "cat": return nameActivityCatScene;
            default: return null;
        }
    }

    public static ScenesManagement Instance
    {
      get 
      {
        if (instance == null)
        {
          // Adding the component runs Awake at once while instance is still null, so the new
          // object registers itself and builds the scene table there.
          var scenesManagementObject = new GameObject("ScenesManagement", typeof (ScenesManagement));
          DontDestroyOnLoad(scenesManagementObject);
          instance = scenesManagementObject.GetComponent<ScenesManagement>();
        }
        return instance;
      }
    }

    void Awake() 
    {
        if (instance != null)
        {
            Debug.LogWarning("more than one instance being created");
            // A second instance removes its own GameObject and skips setup.
            Destroy(gameObject);
            return;
        }

        instance = this;
        
        // DontDestroyOnLoad applies only to root objects, so the object is unparented first.
        transform.SetParent(null);
        DontDestroyOnLoad(gameObject);
        
        Initialize();
    }

    void Initialize() 
    {
        buildScenes = new Dictionary<int, string>();
        int totalNumScenes = SceneManager.sceneCountInBuildSettings;
        
        for (int i = 0; i < totalNumScenes; i++)
        {
            string path = SceneUtility.GetScenePathByBuildIndex(i);
            // For example "Assets/Scenes/Login.unity" is stored as "Login".
            buildScenes.Add(i, Path.GetFileNameWithoutExtension(path));
        }

    }

    public void GoToMainMenu()
    {
        GoToScene(ScenesManagement.nameHomeScene);
    }

    public void GoToLogIn()
    {
        GoToScene(ScenesManagement.nameLoginScene);
    }

    public void GoToGame()
    {
        GoToScene(GetCardsGameScene());
    }

    public void GoToUnit(CCourse.Unit unit, CCourse course)
    {
        // Stored in GlobalValues together with the unit and course for the Book scene to read
        // after loading.
        if (course.grade.difficulty <= 2) GlobalValues.SetSmallCaps(true);
        else GlobalValues.SetSmallCaps(false);

        GlobalValues.currentUnit = unit;
        GlobalValues.currentCourse = course;
        GoToScene(ScenesManagement.nameUnitScene);
    }

    public void GoToActivity(string activity) 
    {
        // Goes through LoadingScreen rather than GoToScene, so the loadingScene flag and the
        // already-open check play no part here; an index not in the table gives a null name.
        int buildIndex = GlobalValues.GetGameScene(activity);
        LoadingScreen.Load(GetSceneNameByBuildIndex(buildIndex));
    }

    public void GoToScene(string scene, Action onFinished = null)
    {
        Debug.Log("Loading scene: "+scene);
        if (loadingScene)
        {
            Debug.LogWarning("Scene Manager is already loading.");
            return;
        }
        loadingScene = true;

        int totalNumScenes = SceneManager.sceneCount;
        // This snapshot later decides which scenes the additive path unloads.
        activeScenes = new Scene[totalNumScenes];

        for (int i = 0; i < totalNumScenes; i++)
        {
            activeScenes[i] = SceneManager.GetSceneAt(i);
            
            if (activeScenes[i].name == scene)
            {
                Debug.LogWarning("Scene already loaded, wont load it.");
                // Clears the flag before returning so later calls aren't blocked.
                loadingScene = false;
                return;
            }
        }

        if (UILoader.CurrentState == UILoader.UILoaderState.Null)
        {
            // A single-mode load replaces every open scene and starts no callback chain, so the
            // flag is cleared right away.
            SimpleLoadScene(scene);
        }
        else
        {
            ComplexLoadScene(scene);
        }
    }

    public string GetSceneNameByBuildIndex(int buildIndex) 
    {
        if (!buildScenes.ContainsKey(buildIndex))
        {
            return null; 
        }

        return buildScenes[buildIndex];
    }

    void SimpleLoadScene(string scene)
    {
        SceneManager.LoadScene(scene);
        loadingScene = false;
    }

    void ComplexLoadScene(string scene)
    {
        // Subscribed before loading so this load is caught, and removed on the first call.
        SceneManager.sceneLoaded += OnNewSceneLoaded;

        SceneManager.LoadScene(scene, LoadSceneMode.Additive);
    }

    void OnNewSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= OnNewSceneLoaded;

        List<string> scenesToUnload = new List<string>();

        for (int i = 0; i < activeScenes.Length; i++)
        {
            // Keeps the new scene and the loader scene; with Login and UILoader open and Home
            // loading, only Login is unloaded.
            if (activeScenes[i].name != scene.name && activeScenes[i].name != ScenesManagement.nameLoadingScene)
            {
                scenesToUnload.Add(activeScenes[i].name);
            }
        }

        activeScenes = null;
        StartCoroutine(LoadingTransition(scenesToUnload));
    }
    
    IEnumerator LoadingTransition(List<string> scenesToUnload)
    {
        for (int i = 0; i < scenesToUnload.Count; i++){
            // FinishedUnloading is hooked just before the last unload request, and a garbage
            // collection and unused-asset unload are started at that point.
            if(i+1 == scenesToUnload.Count){
                SceneManager.sceneUnloaded += FinishedUnloading;
                GC.Collect();
                Resources.UnloadUnusedAssets();                
            }
            SceneManager.UnloadSceneAsync(scenesToUnload[i]);
            // Unload requests go out 50 ms apart in real time, unaffected by timeScale.
            yield return new WaitForSecondsRealtime(0.05f);
        }
        // With nothing to unload no sceneUnloaded event will come, so the loader is ended
        // directly.
        if (scenesToUnload.Count == 0)
            yield return EndLoadingScreen();
    }

    void FinishedUnloading(Scene scene)
    {
        SceneManager.sceneUnloaded -= FinishedUnloading;
        StartCoroutine(EndLoadingScreen());
    }

    IEnumerator EndLoadingScreen()
    {
        // Waits 0.3 s in real time, then hides the loader and releases the loadingScene guard,
        // which ends the transition.
        yield return new WaitForSecondsRealtime(0.3f);

        UILoader.End();
        loadingScene = false;
    }
}
