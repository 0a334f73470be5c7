/*
 * Cover shown while a scene loads; GlobalValues holds the one in use. Load shows it and loads the
 * scene, filling the progress bar as the load goes; once the scene is in, the cover hides itself,
 * unless the caller asked it to wait for the scene, which then calls DoneLoading when its content is
 * ready. ForceUpdate redraws the progress for scenes whose own loading keeps the frames busy.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    [SerializeField] private Image _progressBar;

    private AsyncOperation _operation;

    private static LoadingScreen Current => GlobalValues.LoadingScreen;

    public static void Load(string aScene, bool aWaitForScene = false, Action aOnLoaded = null)
    {
        LoadingScreen tScreen = Current;
        tScreen._progressBar.fillAmount = 0f;
        tScreen.gameObject.SetActive(true);
        // GlobalValues stays across scenes and stays active while the cover comes and goes.
        GlobalValues.Inst.StartCoroutine(tScreen.LoadRoutine(aScene, aWaitForScene, aOnLoaded));
    }

    public static void DoneLoading()
    {
        Current.gameObject.SetActive(false);
    }

    public static void ForceUpdate()
    {
        LoadingScreen tScreen = Current;
        if (tScreen.gameObject.activeSelf)
        {
            tScreen._progressBar.fillAmount = tScreen._operation != null ? tScreen._operation.progress : 1f;
        }
    }

    private IEnumerator LoadRoutine(string aScene, bool aWaitForScene, Action aOnLoaded)
    {
        // One frame for the cover to be drawn before the load begins.
        yield return null;
        _operation = SceneManager.LoadSceneAsync(aScene);
        while (!_operation.isDone)
        {
            ForceUpdate();
            yield return null;
        }
        _operation = null;
        ForceUpdate();
        if (aOnLoaded != null)
        {
            aOnLoaded();
        }
        if (!aWaitForScene)
        {
            DoneLoading();
        }
    }
}
