/*
 * Holds the controller mapping data: one map and a name list for Xbox pads, per-device maps
 * matched by name fragments with Linux and Mac variants, and defaults for devices that match
 * nothing.
 */
using UnityEngine;

public class CInputConfig : ScriptableObject
{
    [System.Serializable]
    public class JoystickMap
    {
        public string[]             names;
        public CJoystickMap         map;
        public CJoystickMap         linuxMap;
        public CJoystickMap         macMap;
    }

    public CJoystickMap     xboxMap;
    public string[]         xboxNames;

    public JoystickMap[]    maps;
    public CJoystickMap     defaultMap;
    public Sprite           defaultControllerSprite;
    public CJoystickMap.AxisSprite[] defaultAxisSprites;

    
    /// <summary>
    /// Upper-cases every per-device name fragment in place. CInputManager upper-cases device names
    /// and matches them with a case-sensitive Contains, so this must run before any lookup.
    /// </summary>
    public void Capitalize()
    {
        JoystickMap map;
        string[] names;

        for (int i = 0; i < maps.Length; i++)
        {
            map = maps[i];
            names = map.names;
            for (int j = 0; j < names.Length; j++)
            {
                names[j] = names[j].ToUpper();
            }
        }
    }
}
