/*
 * Hides a tooltip for good once closed. OnClose stores a PlayerPrefs key built from a shared
 * prefix plus Id, and the object deactivates itself whenever that key exists or ForceDisable was
 * called.
 */
using UnityEngine;


public class Tooltip : MonoBehaviour
{
    private const string Key = "TopbarTooltipViewed";

    public string Id = "";

    private bool forcedDisable = false;

    void Awake()
    {
        checkDisabled();
    }

    void checkDisabled()
    {
        if (PlayerPrefs.HasKey(Key + Id) || forcedDisable)
        {
            gameObject.SetActive(false);
        }
    }

    public void ForceDisable()
    {
        forcedDisable = true;
        checkDisabled();
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
        PlayerPrefs.SetInt(Key + Id, 1);
    }
}
