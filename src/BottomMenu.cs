/*
 * Drives a row of bottom navigation tabs, where each index links a UIElement in _menues to the
 * image, sprite pair and label at the same index in the parallel arrays. ShowMenu, whether given
 * an index or a UIElement, restyles the tabs through SelectMenu and then asks MainMenu.Inst to
 * show that menu, unless it is already MainMenu's current menu. SelectMenu only restyles, so a
 * caller can move the highlight to match a menu opened some other way. The isEnabled flag, set
 * through SetEnabled, makes all four show and select methods return early. The shadow animator and
 * the teacher button ignore that flag.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;
using TMPro;

public class BottomMenu : MonoBehaviour
{
    [SerializeField] private UIElement[] _menues;
    [SerializeField] private Image[] _images;
    [SerializeField] private Sprite[] _unselectedSprites;
    [SerializeField] private Sprite[] _selectedSprites;
    [SerializeField] private TextMeshProUGUI[] _texts;
    [SerializeField] private Color _colorSelected;
    [SerializeField] private Color _colorUnselected;
    [SerializeField] private Animator _shadowAnimator;
    [SerializeField] private string _onTriggerString = "on";
    [SerializeField] private GameObject _teacherMenuButton;
    

    public static BottomMenu Inst
    {
        get;
        private set;
    }

    /// <summary>
    /// Hash of _onTriggerString, computed once in Awake so ShowShadow and HideShadow set the
    /// animator bool by id rather than by string.
    /// </summary>
    private int _onTrigger;

    /// <summary>
    /// Checked first by every ShowMenu and SelectMenu overload; while false they do nothing until
    /// SetEnabled(true) is called.
    /// </summary>
    private bool isEnabled = true;

    void Awake()
    {
        Inst = this;
        _onTrigger = Animator.StringToHash(_onTriggerString);
    }

    // 0 = index
    // 1 = trabalho
    // 2 = medalhas
    // 3 = pesquisa
    // 4 = Mais
    // 5 = game
    public void ShowMenu(int aMenu)
    {
        
        print("ShowMenu "+ aMenu);        
        print("isEnabled " + isEnabled);               
        print("_menues[aMenu] == MainMenu.Inst.CurrentMenu "+ (_menues[aMenu] == MainMenu.Inst.CurrentMenu));
        if(!isEnabled)
            return;
 
        // Returning here means tapping the tab of the menu that is already open neither restyles
        // nor re-shows it.
        if(_menues[aMenu] == MainMenu.Inst.CurrentMenu)
            return;
        SelectMenu(aMenu);
        MainMenu.Inst.ShowMenu(_menues[aMenu]);
    }

    public void SelectMenu(int aMenu)
    {
        
        print("SelectMenu "+ aMenu);   
        if(!isEnabled)
            return;
        
        // The loops run around aMenu so that only that index gets the selected sprite; with five
        // tabs and aMenu 2, indices 0, 1, 3 and 4 get their unselected sprites. aMenu must be a
        // valid index into every parallel array.
        for(int i = 0; i < aMenu; i++)
        {
            _images[i].sprite = _unselectedSprites[i];
        }
        _images[aMenu].sprite = _selectedSprites[aMenu];
        for(int i = aMenu + 1; i < _images.Length; i++)
        {
            _images[i].sprite = _unselectedSprites[i];
        }

        // Label colours follow the same split as the sprites, so the selected tab's text uses
        // _colorSelected and all others _colorUnselected.
        for(int i = 0; i < aMenu; i++)
        {
            _texts[i].color = _colorUnselected;
        }
        _texts[aMenu].color = _colorSelected;
        for(int i = aMenu + 1; i < _images.Length; i++)
        {
            _texts[i].color = _colorUnselected;
        }
    }

    public void ShowMenu(UIElement aMenu)
    {
        print("ShowMenu "+ aMenu);         
        if(!isEnabled)
            return;
        // A linear search maps the UIElement back to its tab index; a menu not found in _menues is
        // ignored without any effect.
        for(int i = 0; i < _menues.Length; i++)
        {
            if(_menues[i] == aMenu)
            {
                ShowMenu(i);
                return;
            }
        }
    }

    public void SelectMenu(UIElement aMenu)
    {
        print("SelectMenu "+ aMenu);   
        if(!isEnabled)
            return;
        for(int i = 0; i < _menues.Length; i++)
        {
            if(_menues[i] == aMenu)
            {
                SelectMenu(i);
                return;
            }
        }
    }

    public void EnableTeacherMenu(bool active)
    {
        print("EnableTeacherMenu " + active);
        _teacherMenuButton.SetActive(active);
    }    

    public void ShowShadow()
    {
        print("ShowShadow");   
        // The same animator bool is set true here and false in HideShadow, so the animator's
        // transitions decide how the shadow appears.
        _shadowAnimator.SetBool(_onTrigger, true);
    }

    public void HideShadow()
    {
        print("HideShadow");   
        _shadowAnimator.SetBool(_onTrigger, false);
    } 
    
    public void SetEnabled(bool value)
    {
        print("SetEnabled");   
        isEnabled = value;
    }
    

}
