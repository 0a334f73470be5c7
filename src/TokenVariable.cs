using UnityEngine;


//this scriptable object is made to persist our api token
//at all time, we want to use this token in any moment since
//ir can be out of date (the token has duration) in that case
//we use our provided user data to aquire a another token
//to be using our connection with the api without logging 
//every two minutes.
[CreateAssetMenu(fileName = "newToken", menuName = "ObteLin/Data/Token")]
public class TokenVariable : ScriptableObject
{
    public CConnection.TokenData Value;
}
