/*
 * What a course needs to fetch its parts from the server: the address of each kind of part and a GET
 * that answers through a callback. CConnection does it.
 */
using System;
using UnityEngine.Networking;

public interface IDownloader
{
    void Get(string aURL, Action<UnityWebRequest> aCallback);
    string GradeUrl(int aId);
    string UnitUrl(int aId);
    string PageUrl(int aId);
    string GameUrl(int aId);
    string ExtraContentUrl(int aId);
}
