/*
 * Runs one loading overlay at a time through a static instance. Start builds it, plays the intro
 * through the UILoaderComponents singleton and, once that animation ends, calls the start
 * callback; End plays the outro and clears the instance. Initialize must first load the additive
 * "UILoader" scene so the singleton exists, which Initialized reports. The state moves from
 * Starting to Loading to Ending to Finished.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UILoader
{
    public enum UILoaderState
    {
        Null,
        Starting,
        Loading,
        Ending,
        Finished
    }

    [Header("Values")]
    public float progressValue = 0;
    public UILoaderComponents.PanelType panelType;
    public UILoaderComponents.ContentType contentType;

    public event System.Action eventOnLoadStart;
    public event System.Action eventOnLoadEnd;

    public static UILoader Instance
    {
        get
        {
            return instance;
        }
    }

    private static UILoader instance = null;
    private UILoaderComponents uiLoader;
    private UILoaderState currentState;
    private string loadingText = string.Empty;

    public static UILoaderState CurrentState
    {
        get
        {
            if (instance == null)
            {
                return UILoaderState.Null;
            }
            return instance.currentState;
        }
    }

    public static void Initialize()
    {
        SceneManager.LoadScene("UILoader", loadSceneMode:LoadSceneMode.Additive);
    }

    public static bool Initialized
    {
        get
        {
            return (SingletonMonoBehaviour<UILoaderComponents>.HasInstance());
        }
    }

    /// <summary>
    /// While an overlay already exists, even one still playing its intro, the callback runs at once
    /// and the panel and content types passed here are ignored.
    /// </summary>
    public static void Start(UILoaderComponents.PanelType panelType, UILoaderComponents.ContentType contentType, System.Action onLoadStart = null)
    {
        if (instance != null)
        {
            onLoadStart?.Invoke();
            return;
        }

        instance = new UILoader(panelType,contentType, onLoadStart);
    }

    public static void UpdateText(string text)
    {
        if (instance == null)
        {
            return;
        }
        instance.loadingText = text;
        if (instance.uiLoader != null)
        {
            instance.uiLoader.UpdateText(text);
        }
    }

    public static void UpdateProgressBar(float value)
    {
        if (instance == null)
        {
            return;
        }
        instance.progressValue = value;
        instance.uiLoader.UpdateProgress(value);
    }

    public static void UpdateContentType(UILoaderComponents.ContentType type)
    {
        if (instance == null)
        {
            return;
        }
        instance.uiLoader.UpdateContentType(type);
    }

    public static void End()
    {
        if (instance != null)
        {
            instance.PrivateEnd();
        }
    }
    /// <summary>
    /// Matches the SceneManager.sceneUnloaded handler signature and removes itself, so a
    /// subscription ends the overlay on the next unload only.
    /// </summary>
    public static void EndOnSceneUnload(Scene scene)
    {
        instance.PrivateEnd();
        SceneManager.sceneUnloaded -= EndOnSceneUnload;
    }
    /// <summary>
    /// Same one-shot pattern as EndOnSceneUnload, for the next SceneManager.sceneLoaded.
    /// </summary>
    public static void EndOnSceneLoad(Scene scene, LoadSceneMode mode)
    {
        instance.PrivateEnd();
        SceneManager.sceneLoaded -= EndOnSceneLoad;
    }

    private UILoader(UILoaderComponents.PanelType panelType, UILoaderComponents.ContentType contentType, System.Action onLoadStart = null)
    {
        currentState = UILoaderState.Starting;
        this.panelType = panelType;
        this.contentType = contentType;
        eventOnLoadStart += onLoadStart;
        uiLoader = SingletonMonoBehaviour<UILoaderComponents>.Instance;
        PrivateStart();
    }

    /// <summary>
    /// Writes the stored loadingText, which is empty for a new loader, so text from an earlier load
    /// is cleared; callers set their text after Start, as LoadUnit does.
    /// </summary>
    private void PrivateStart()
    {
        uiLoader.StartLoad(this, OnEndStartAnimation);
        uiLoader.UpdateText(loadingText);
    }

    private void OnEndStartAnimation()
    {
        currentState = UILoaderState.Loading;
        eventOnLoadStart?.Invoke();
        // Cleared after the call so start handlers run only once.
        eventOnLoadStart = null;
    }

    private void PrivateEnd()
    {
        currentState = UILoaderState.Ending;
        uiLoader.EndLoad(OnEndFinishAnimation);
    }

    private void OnEndFinishAnimation()
    {
        // Cleared first, so CurrentState reads Null from here on and a later Start builds a fresh
        // loader; Finished is seen only through an Instance reference kept earlier.
        instance = null;
        currentState = UILoaderState.Finished;
        eventOnLoadEnd?.Invoke();
        eventOnLoadEnd = null;
    }
}
