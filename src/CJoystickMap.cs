/*
 * Maps each controller Axis value to a button index, an axis index, a multiplier, a display name
 * and a sprite. CacheData walks every Axis value and resolves it through the GetValue searches
 * over the serialized arrays. It stores the results in lookup tables indexed by the value's
 * integer. The Get methods only read those tables, so CacheData must run first and again after the
 * arrays change. SaveAsJSON and LoadJSON move four of the arrays to and from a JSON file, and
 * loading rebuilds the cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using RhoTools;

using Axis   = RhoTools.RhoInput.CJoystick.Axis;

// Store axes and buttons and if button is used as axis.
public class CJoystickMap : ScriptableObject
{ 
    /// <summary>
    /// Pairs an Axis with an index. In buttonList the index is a button number and in axisList an
    /// axis number. CacheData treats a negative index as unassigned.
    /// </summary>
    [Serializable]
    public class AxisAssign
    {
        public Axis axis;
        public int button;
    };

    /// <summary>
    /// Scale for one axis; an Axis with no entry gets 1 from GetValue.
    /// </summary>
    [Serializable]
    public class AxisMultiplier
    {
        public Axis axis;
        public float multiplier;
    };

    [Serializable]
    public class AxisName
    {
        public Axis   axis;
        public string name;
    }

    [Serializable]
    public class AxisSprite
    {
        public Axis   axis;  
        public Sprite sprite;
    }

    /// <summary>
    /// Keys of the JSON file. Each entry stores the Axis name as text under input, with its value
    /// under button, axis, multiplier or name.
    /// </summary>
    const string NAME       = "name";
    const string TAG_LIST   = "tag_list";
    const string BUTTONS    = "buttons";
    const string AXES       = "axes";
    const string AXIS_MULTIPLIERS = "axis_multipliers";
    const string NAMES      = "names";
    const string INPUT      = "input";
    const string BUTTON     = "button";
    const string AXIS       = "axis";
    const string MULTIPLIER = "multiplier";

    public string           mapName;
    public AxisAssign[]     buttonList;
    public AxisAssign[]     axisList;
    public AxisMultiplier[] axisMultiplierList;
    public AxisName[]       namesList;
    public AxisSprite[]     spritesList;
    public Sprite           sprite;
    
    /// <summary>
    /// _cached is set only by CacheData and cleared by SetChanged. The tables below it are indexed
    /// by the integer of an Axis value.
    /// </summary>
    bool                _cached = false;
    int[]               _buttonsMap;
    int[]               _axesMap;
    float[]             _axesMultipliers;
    string[]            _names;
    Sprite[]            _axisSprites;
    /// <summary>
    /// Axis values that had a non-negative button or axis index, in the order the enum values are
    /// returned.
    /// </summary>
    Axis[]              _buttonList;
    Axis[]              _axisList;


    public bool cached { get { return _cached; } }
  
    public void CacheData()
    {
        // Tables are sized by the number of Axis values and indexed by each value's integer. Every
        // value must therefore cast to an index below that count, as with an enum numbered from
        // zero.
        Axis[] axes = CEnumUtils.GetValues<Axis>();

        _buttonsMap      = new int[axes.Length];
        _axesMap         = new int[axes.Length];
        _axesMultipliers = new float[axes.Length];
        _names           = new string[axes.Length];
        _axisSprites     = new Sprite[axes.Length];

        List<Axis> buttonList = new List<Axis>();
        List<Axis> axisList   = new List<Axis>();

        for ( int i = 0 ; i < axes.Length ; i++ )
        {
            Axis axis    = axes[i];
            int  axisInt = (int)axis;

            // If buttonList holds two entries for the same Axis, the first one wins. With no entry
            // the slot gets -1 and that Axis stays out of _buttonList.
            int button = GetValue( this.buttonList, axis );
            _buttonsMap[ axisInt ] = button;
  
            int axisIndex = GetValue( this.axisList, axis );
            _axesMap[ axisInt ] = axisIndex;

            _axesMultipliers[ axisInt ] = GetValue( axisMultiplierList, axis );
            _names[ axisInt ]           = GetValue( namesList, axis );

            _axisSprites[ axisInt ] = GetValue( spritesList, axis );

            if ( button >= 0 )
                buttonList.Add( axis );

            if ( axisIndex >= 0)
                axisList.Add( axis );

        }

        this._buttonList = buttonList.ToArray();
        this._axisList   = axisList.ToArray();
        _cached          = true;
    }

    /// <summary>
    /// Linear search that returns the first match. When the key is absent, the overloads return -1,
    /// 1, an empty string or null. A null array throws on its Length.
    /// </summary>
    public static int GetValue( AxisAssign[] aList, Axis aKey )
    {
        for ( int i = 0 ; i < aList.Length ; i++ )
        {
            AxisAssign elem = aList[ i ];

            if ( elem.axis == aKey )
                return elem.button;
        }

        return -1;
    }
    
    public static float GetValue( AxisMultiplier[] aList, Axis aKey )
    {
        for ( int i = 0 ; i < aList.Length ; i++ )
        {
            AxisMultiplier elem = aList[ i ];

            if ( elem.axis == aKey )
                return elem.multiplier;
        }

        return 1f;
    }

    public static string GetValue( AxisName[] aList, Axis aKey )
    {
        for ( int i = 0 ; i < aList.Length ; i++ )
        {
            AxisName elem = aList[ i ];

            if ( elem.axis == aKey )
                return elem.name;
        }

        return "";
    }

    public static Sprite GetValue( AxisSprite[] aList, Axis aKey )
    {
        for ( int i = 0 ; i < aList.Length ; i++ )
        {
            AxisSprite elem = aList[ i ];

            if ( elem.axis == aKey )
                return elem.sprite;
        }

        return null;
    }

    /// <summary>
    /// Both list getters return the cached arrays themselves, not copies, so a caller that edits
    /// them changes the map's state.
    /// </summary>
    public Axis[] GetAxisList()
    {
        return _axisList;
    }

    public Axis[] GetButtonList()
    {
        return _buttonList;
    }

    /// <summary>
    /// The Get methods index the tables filled by CacheData. Before the first CacheData those
    /// tables are null, and any lookup throws.
    /// </summary>
    public int GetButton( Axis aButton )
    {
        return _buttonsMap[ (int)aButton ];
    }

    public int GetAxis( Axis aAxis )
    {
        return _axesMap[ (int)aAxis ];
    }

    public float GetAxisMultiplier( Axis aAxis )
    {
        return _axesMultipliers[ (int)aAxis ];
    }

    public string GetName( Axis aAxis )
    {
        return _names[ (int)aAxis ];
    }

    public Sprite GetSprite( Axis aAxis )
    {
        return _axisSprites[ (int)aAxis ];
    }

    /// <summary>
    /// Reads the cached tables, so CacheData must have run.
    /// </summary>
    public void PrintMap()
    {
        Debug.Log( mapName );
        Debug.Log( "    Axes:" );

        for ( int i = 0 ; i < _axesMap.Length ; i++ )
        {
            Debug.Log( "    " + (Axis)i + ": " + _axesMap[ i ] );
        }

        Debug.Log( "    Buttons:" );

        for ( int i = 0 ; i < _buttonsMap.Length ; i++ )
        {
            Debug.Log( "    " + (Axis)i + ": " + _buttonsMap[ i ] );
        }
    }

    /// <summary>
    /// Only the flag changes. The tables keep serving the old values until CacheData runs again.
    /// </summary>
    public void SetChanged()
    {
        _cached = false;
    }

    public void SaveAsJSON( string aDir )
    {
        // Only name, buttons, axes, axis_multipliers and names get content. tag_list is written as
        // an empty array, and the sprites are not written.
        JSONNode rootObject = JSON.Parse( "{}" );

        rootObject[ NAME ] = mapName;
        rootObject[ TAG_LIST ] = new JSONArray();
        rootObject[ BUTTONS ] = new JSONArray();
        rootObject[ AXES ] = new JSONArray();
        rootObject[ AXIS_MULTIPLIERS ] = new JSONArray();
        rootObject[ NAMES ] = new JSONArray();

        JSONNode buttonsObject = rootObject[ BUTTONS ];
        for ( int i = 0 ; i < buttonList.Length ; i++ )
        {
            AxisAssign assignTemp = buttonList[ i ];

            // Example: an entry pairing Axis A with 3 becomes an object with input "A" and button
            // 3.
            buttonsObject[ i ][ INPUT ] = assignTemp.axis.ToString();
            buttonsObject[ i ][ BUTTON ].AsInt = assignTemp.button;
        }

        JSONNode axesObject = rootObject[ AXES ];
        for ( int i = 0 ; i < axisList.Length ; i++ )
        {
            AxisAssign assignTemp = axisList[ i ];

            axesObject[ i ][ INPUT ] = assignTemp.axis.ToString();
            // The axis index sits in AxisAssign.button but is written under the axis key.
            axesObject[ i ][ AXIS ].AsInt = assignTemp.button;
        }

        JSONNode axisMultipliersObject = rootObject[ AXIS_MULTIPLIERS ];
        for ( int i = 0 ; i < axisMultiplierList.Length ; i++ )
        {
            AxisMultiplier assignTemp = axisMultiplierList[ i ];

            axisMultipliersObject[ i ][ INPUT ] = assignTemp.axis.ToString();
            axisMultipliersObject[ i ][ MULTIPLIER ].AsFloat = assignTemp.multiplier;
        }

        JSONNode namesObject = rootObject[ NAMES ];
        for ( int i = 0 ; i < namesList.Length ; i++ )
        {
            AxisName assignTemp = namesList[ i ];

            namesObject[ i ][ INPUT ] = assignTemp.axis.ToString();
            namesObject[ i ][ NAME ] = assignTemp.name;
        }

        // The compact SimpleJSON text is re-indented before CTxtManager.Write receives it.
        string json = CPrettyJSON.FormatJson( rootObject.ToString() );
        CTxtManager.Write( aDir, json );
    }

    public void LoadJSON( string aDir )
    {
        // A null root leaves every field as it was.
        JSONNode rootObject = CJSonReader.Load( aDir );

        if ( rootObject != null )
        {
            string name = (string)rootObject[ NAME ];
            JSONArray buttonsObject = rootObject[ BUTTONS ].AsArray;
            JSONArray axesObject = rootObject[ AXES ].AsArray;
            JSONArray axisMultipliersObject = rootObject[ AXIS_MULTIPLIERS ].AsArray;
            JSONArray namesObject = rootObject[ NAMES ].AsArray;

            List<AxisAssign> buttonsList = new List<AxisAssign>();
            for ( int i = 0 ; i < buttonsObject.Count ; i++ )
            {
                AxisAssign tempAssign = new AxisAssign();
                JSONNode tempObject = buttonsObject[ i ];

                // Entries whose input text CEnumUtils.TryParse rejects are skipped, so unknown
                // Axis names drop out without error.
                if ( CEnumUtils.TryParse( tempObject[ INPUT ], out tempAssign.axis ) )
                {
                    tempAssign.button = tempObject[ BUTTON ].AsInt;
                    buttonsList.Add( tempAssign );
                }
            }

            List<AxisAssign> axesList = new List<AxisAssign>();
            for ( int i = 0 ; i < axesObject.Count ; i++ )
            {
                AxisAssign tempAssign = new AxisAssign();
                JSONNode tempObject = axesObject[ i ];

                if ( CEnumUtils.TryParse( tempObject[ INPUT ], out tempAssign.axis ) )
                {
                    tempAssign.button = tempObject[ AXIS ].AsInt;
                    axesList.Add( tempAssign );
                }
            }

            List<AxisMultiplier> axisMultipliersList = new List<AxisMultiplier>();
            for ( int i = 0 ; i < axisMultipliersObject.Count ; i++ )
            {
                AxisMultiplier tempAssign = new AxisMultiplier();
                JSONNode tempObject = axisMultipliersObject[ i ];

                if ( CEnumUtils.TryParse( tempObject[ INPUT ], out tempAssign.axis ) )
                {
                    tempAssign.multiplier = tempObject[ MULTIPLIER ].AsFloat;
                    axisMultipliersList.Add( tempAssign );
                }
            }

            List<AxisName> namesList = new List<AxisName>();
            for ( int i = 0 ; i < namesObject.Count ; i++ )
            {
                AxisName tempAssign = new AxisName();
                JSONNode tempObject = namesObject[ i ];

                if ( CEnumUtils.TryParse( tempObject[ INPUT ], out tempAssign.axis ) )
                {
                    tempAssign.name = tempObject[ NAME ];
                    namesList.Add( tempAssign );
                }
            }

            // The four arrays are replaced and the cache rebuilt only when the name converts to
            // non-null. spritesList keeps its current contents, and CacheData reads it as is.
            if ( name != null )
            {
                this.mapName = name;
                this.axisList = axesList.ToArray();
                this.buttonList = buttonsList.ToArray();
                this.axisMultiplierList = axisMultipliersList.ToArray();
                this.namesList = namesList.ToArray();

                CacheData();
            }
        }
    }
}
