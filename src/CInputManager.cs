/*
 * Singleton that finds connected controllers, keeps one CJoystick per device and updates them each
 * frame. XInput pads fill the first slots and Unity's joystick names fill the rest, each matched
 * to a configured map by name. Each update compares Unity's name list with the last one seen; on
 * any change it fires the registered callback and rebuilds the array. Updates come from Unity's
 * Update until APIUpdate is first called, after which the caller drives them.
 */
using UnityEngine;
using RhoTools.RhoInput;
using System;
using RhoTools;

public class CInputManager : MonoBehaviour
{
    public const int    KEYBOARD_NUM    = -2;
    private const string XINPUT_NAME = "XBox 360 Joystick (CXInput)";

    [SerializeField]
    private CInputConfig    _inputConfig;
    [SerializeField]
    public bool             useXInput;

    /// <summary>
    /// Slots 0 to XInput count minus one hold XInput pads; Unity joystick i sits at that count plus
    /// i. Null slots are allowed.
    /// </summary>
    private CJoystick[]     _joysticks;
    private string[]        _joystickNames;

    /// <summary>
    /// Stays true until APIUpdate is called, then stays false.
    /// </summary>
    private bool            _unityUpdate = true;

    private Action          _joysticksChangeCallback;

    private Sprite[] _defaultAxisSprites;


    /// <summary>
    /// Needs Awake to have set Inst and Start to have built the array.
    /// </summary>
    public static CJoystick[] joysticks
    {
        get
        {
            return Inst._joysticks;
        }
    }

    public static CInputManager Inst
    {
        get;
        private set;
    }

    private void Awake()
    {
        // A second manager destroys its whole GameObject and keeps the first instance.
        if(Inst != null && Inst != this)
        {
            Destroy(this.gameObject);
            return;
        }
        Inst = this;

        if (_inputConfig.defaultMap == null)
        {
            Debug.LogError("You must set a default joystick map");
        }
        // Name fragments must be upper case before GetJoystickMap or CheckJoysticks runs.
        _inputConfig.Capitalize();
        CJoystick.Axis[] axes = CEnumUtils.GetValues<CJoystick.Axis>();
        int size = axes.Length;
        CJoystick.Axis axis;
        int axisIndex;
        _defaultAxisSprites = new Sprite[size];
        // Each slot is found by the enum's integer value, so the values must run from 0 to size
        // minus 1.
        for (int i = 0; i < size; i++)
        {
            axis = axes[i];
            axisIndex = (int)axis;
            _defaultAxisSprites[axisIndex] = CJoystickMap.GetValue(_inputConfig.defaultAxisSprites, axis);
        }
        _unityUpdate = true;

    }

    // Start is called before the first frame update
    void Start()
    {
        // CInputControl is set up, and gets the inspector's XInput setting, before the first
        // joystick scan.
        CInputControl.Init();
        CInputControl.useXInput = useXInput;
        CheckJoysticks();
    }

    // Update is called once per frame
    void Update()
    {
        if(_unityUpdate)
        {
            InUpdate();
        }
    }

    /// <summary>
    /// For callers that drive input themselves. The first call stops Update from polling, so input
    /// then refreshes only through this method.
    /// </summary>
    public void APIUpdate()
    {
        _unityUpdate = false;
        InUpdate();
    }

    private void InUpdate()
    {
        CJoystick joy;
        // Joysticks and CInputControl update before the device check, so a rebuilt array is first
        // updated on the next call.
        for (int i = 0; i < _joysticks.Length; i++)
        {
            joy = _joysticks[i];
            if (joy != null)
            {
                joy.Update();
            }
        }
        CInputControl.Update();

        string[] newJoystickNames = Input.GetJoystickNames();
        // The comparison is by position, so the same names in a new order also count as a change.
        if(ListsAreDifferent(newJoystickNames, _joystickNames))
        {
            Debug.Log("Rechecking joysticks");
            // The callback runs before the rebuild, so it still sees the old joysticks array.
            Action callback = _joysticksChangeCallback;
            if (callback != null)
            {
                callback();
            }
            _joystickNames = newJoystickNames;
            CheckJoysticks();
        }
        
    }

    /// <summary>
    /// Returns the first map whose fragment appears anywhere in the upper-cased name, scanning maps
    /// and then fragments in order. An earlier fragment "PAD" therefore wins over a later "GAMEPAD
    /// X". If nothing matches it falls back to the default map, and the chosen map is cached on
    /// first use.
    /// </summary>
    public CJoystickMap GetJoystickMap(string aName)
    {
        string name = aName.ToUpper();
        CJoystickMap map;
        bool nameInList;
        CInputConfig.JoystickMap jMap;
        for (int i = 0; i < _inputConfig.maps.Length; i++)
        {
            jMap = _inputConfig.maps[i];
            for (int j = 0; j < jMap.names.Length; j++)
            {
                nameInList = name.Contains(jMap.names[j]);
                if(nameInList)
                {
                    map = jMap.map;
                    if(!map.cached)
                    {
                        map.CacheData();
                    }
                    return map;
                }
            }
        }
        if (!_inputConfig.defaultMap.cached)
        {
            _inputConfig.defaultMap.CacheData();
        }
        return _inputConfig.defaultMap;
    }

    /// <summary>
    /// Returns null for indices out of range, and also for empty or Xbox-named slots.
    /// </summary>
    public CJoystick GetJoystick(int aIndex)
    {
        if(aIndex >= 0 && aIndex < _joysticks.Length)
        {
            return _joysticks[aIndex];
        }
        return null;
    }

    /// <summary>
    /// Builds a new array from scratch and drops the old CJoystick objects.
    /// </summary>
    public void CheckJoysticks()
    {
        _joystickNames = Input.GetJoystickNames();

        int index = 0;
        XInputDotNetPure.GamePadState[] xboxStates = CXInput.GetStates();
        // For example, 4 XInput states and 3 Unity names give 7 slots, with Unity name i placed in
        // slot 4 + i.
        _joysticks = new CJoystick[ xboxStates.Length + _joystickNames.Length];

        CXBox360 xbox360Joystick;

        index = xboxStates.Length;
        for (int i = 0; i < xboxStates.Length; i++)
        {
            // One shared Xbox map is cached once and reused by every XInput pad, each with its own
            // player index.
            if(!_inputConfig.xboxMap.cached)
            {
                _inputConfig.xboxMap.CacheData();
            }
            xbox360Joystick = new CXBox360();
            xbox360Joystick.SetMap(_inputConfig.xboxMap, i);
            xbox360Joystick.SetPlayerIndex(i);
            xbox360Joystick.name = XINPUT_NAME;
            _joysticks[i] = xbox360Joystick;
        }

        // Reset at the end of each pass, so one Xbox match doesn't blank the devices after it.
        bool handled = false;
        for (int i = 0; i < _joystickNames.Length; i++)
        {
            string name = _joystickNames[i];
            
            // Empty names leave a null slot, which keeps later slots lined up with Unity's
            // joystick numbers.
            if(name != "")
            {
                string upperName = name.ToUpper();

                for (int j = 0; j < _inputConfig.xboxNames.Length; j++)
                {
                    // Names containing an Xbox fragment get a null slot here, because the XInput
                    // slots stand for them.
                    if (upperName.Contains(_inputConfig.xboxNames[j].ToUpper()))
                    {
                        _joysticks[index + i] = null;
                        handled = true;
                    }
                }

                if (!handled)
                {
                    CJoystickMap map = GetJoystickMap(name);
                    CJoystick joystick = new CJoystick();
                    // The map is bound to Unity's joystick index i, not to the array slot.
                    joystick.SetMap(map, i);
                    joystick.name = name;
                    _joysticks[index + i] = joystick;
                }
            }
            else
            {
                _joysticks[index + i] = null;
            }

            handled = false;
        }
    }

    /// <summary>
    /// Neither list may be null.
    /// </summary>
    private static bool ListsAreDifferent(string[] aList1, string[] aList2)
    {
        if(aList1.Length != aList2.Length)
        {
            return true;
        }

        for (int i = 0; i < aList1.Length; i++)
        {
            if(aList1[i] != aList2[i])
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Replaces any earlier callback; only one is held.
    /// </summary>
    public void SetJoystickChangeCallback(Action aCallback)
    {
        _joysticksChangeCallback = aCallback;
    }

    public void PrintMaps()
    {
        for (int i = 0; i < _joysticks.Length; i++)
        {
            if (_joysticks[i] != null)
            {
                _joysticks[i].GetMap().PrintMap();
            }
        }
    }

    /// <summary>
    /// The ref array is replaced by a new one parallel to joysticks, with "EMPTY" in place of null
    /// slots.
    /// </summary>
    public void GetJoystickNames(ref string[] aList)
    {
        aList = new string[_joysticks.Length];
        for (int i = 0; i < _joysticks.Length; i++)
        {
            if(_joysticks[i] != null)
            {
                aList[i] = _joysticks[i].name;
            }
            else
            {
                aList[i] = "EMPTY";
            }
        }
    }

    public Sprite GetDefaultSprite (CJoystick.Axis aKey)
    {
        return _defaultAxisSprites[(int)aKey];
    }

    public Sprite GetDefaultControllerSprite()
    {
        return _inputConfig.defaultControllerSprite;
    }
}
