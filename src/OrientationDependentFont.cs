/*
 * Applies one of two FontData settings to a legacy Text or, if there is none, to a TextMeshProUGUI
 * on the same object. It chooses the portrait settings when the screen is narrower than it is
 * tall, and the landscape settings otherwise. Start registers the matching handler with
 * MobileEvents and runs it once so the first orientation is set. OnDestroy removes both handlers
 * because either one may have been added.
 */
using UnityEngine;
using UnityEngine.UI;


public class OrientationDependentFont : MonoBehaviour
{
    [SerializeField]
    FontData _landscapeData;
    [SerializeField]
    FontData _portraitData;

    Text _text;
    TMPro.TextMeshProUGUI _tmp;


    void Awake()
    {
        _text = GetComponent<Text>();

        if (_text == null)
        {
            _tmp = GetComponent<TMPro.TextMeshProUGUI>();
        }
    }

    void Start()
    {
        if (_text != null)
        {
            MobileEvents.AddOnScreenSizeChange(OnScreenChangeText);
            OnScreenChangeText();
        }
        else if(_tmp != null)
        {
            MobileEvents.AddOnScreenSizeChange(OnScreenChangeTMP);
            OnScreenChangeTMP();
        }
    }

    private void OnDestroy()
    {
        MobileEvents.RemoveOnScreenSizeChange(OnScreenChangeText);
        MobileEvents.RemoveOnScreenSizeChange(OnScreenChangeTMP);
    }

    void OnScreenChangeText()
    {
        // A square screen counts as landscape.
        if (Screen.width < Screen.height)
        {
            _portraitData.Apply(_text);
        }
        else
        {
            _landscapeData.Apply(_text); 
        }
    }

    void OnScreenChangeTMP()
    {
        if (Screen.width < Screen.height)
        {
            _portraitData.Apply(_tmp);
        }
        else
        {
            _landscapeData.Apply(_tmp);
        }
    }
}
