using UnityEngine;
using UnityEngine.UI;

public class IndexBottomMenu : MonoBehaviour
{
    [Header("Button Sprites")]
    [SerializeField] private Image index;
    [SerializeField] private Image panel;
    [SerializeField] private Image settings;

    [Header("Idle button sprites")]
    [SerializeField] private Sprite indexBtnIdle;
    [SerializeField] private Sprite panelBtnIdle;
    [SerializeField] private Sprite settingsBtnIdle;



    [Header("Active button sprites")]
    [SerializeField] private Sprite indexBtnSelected;
    [SerializeField] private Sprite panelBtnSelected;
    [SerializeField] private Sprite settingsBtnSelected;

    void Start()
    {
        
    }

    void Update()
    {
        
    }
    //general behavior called by the button in our bottom menu to show our index
    public void IndexIsActive() {
        index.sprite = indexBtnSelected;
        panel.sprite = panelBtnIdle;
        settings.sprite = settingsBtnIdle;
    }
    //general behavior called by the button in our bottom menu to show our panel
    
    public void PanelIsActive() {
        index.sprite = indexBtnIdle;
        panel.sprite = panelBtnSelected;
        settings.sprite = settingsBtnIdle;
    }

    //general behavior called by the button in our bottom menu to show our settings
    public void SettingsIsActive() {
        index.sprite = indexBtnIdle;
        panel.sprite = panelBtnIdle;
        settings.sprite = settingsBtnSelected;
    }
}
