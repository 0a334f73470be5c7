using UnityEngine;

public class ForceLoadingToClose : MonoBehaviour
{
    GameObject loadingScreen;
    // Start is called before the first frame update
    void Start()
    {
        loadingScreen = GameObject.Find("LoadingPanel");
        loadingScreen.SetActive(false);
    }

    void OnDestroy()
    {
        loadingScreen.SetActive(true);
    }
}
