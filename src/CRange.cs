/*
 * Holds a pair of float bounds, either as an attribute with read-only Min and Max or as a
 * serializable struct. Neither checks that min is below max.
 */
using UnityEngine;

public class MinMaxRangeAttribute : System.Attribute
{
    public float Min { get; private set; }
    public float Max { get; private set; }

    public MinMaxRangeAttribute( float min, float max )
    {
        Min = min;
        Max = max;
    }
}

[System.Serializable]
public struct RangedFloat
{
    public float minValue;
    public float maxValue;

    public RangedFloat( float min, float max )
    {
        this.minValue = min;
        this.maxValue = max;
    }
}
