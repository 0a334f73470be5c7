/*
 * Wraps arrays in an object with an array field, because JsonUtility reads and writes only objects
 * at the top level.
 */
using System; 
using UnityEngine; 

public class JsonHelper
{
    public static T[] GetJsonArray<T>( string json )
    {
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>( "{ \"array\": " + json + "}" );

        return wrapper.array; 
    }

    public static string ArrayToJson<T>( T[] array )
    {
        Wrapper<T> wrapper = new Wrapper<T>
        {
            array = array
        };

        string json = JsonUtility.ToJson( wrapper );

        // Example: {"array":[1,2]} is cut after the first colon to [1,2]}, then before the last
        // brace to [1,2].
        int startIndex = json.IndexOf( ":" );
        string newJson = json.Substring( startIndex + 1 );
        startIndex = newJson.LastIndexOf( '}' );

        return newJson.Substring( 0, startIndex );
    }

    [Serializable] 
    private class Wrapper<T>
    {
        public T[] array;
    }
}
