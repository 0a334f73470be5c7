/*
 * Holds the connection settings for the app as a Unity asset that can be created from the Data
 * menu in the editor. The settings are the protocol, the server address, the client credentials,
 * one relative path segment for each API resource, a contact address and the storage settings for
 * images.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ConnectionData", menuName = "Data/Connection data")]
public class CConnectionData : ScriptableObject {

    public string protocol = "http://";
    public string client_id;
    public string client_secret;

    public string server_url;
    public string login_dir;
    public string api_dir;
    public string profiles;
    public string schools;
    public string groups;
    public string courses_as_student;
    public string courses_as_teacher;
    public string courses;
    public string grades;
    public string pages;
    public string units;
    public string games;
    public string extra_contents;
    /// <summary>
    /// The fields above, apart from protocol, start empty and are filled in on the asset. The
    /// fields from here on default to their resource paths in code.
    /// </summary>
    public string students = "students";
    public string game_stats = "unit_game_stats";
    public string page_stats = "unit_page_stats";
    public string page_stats_add_time = "unit_page_stats/add_time";
    public string client_configuration = "client_configuration";
    public string me = "me";

    public string suggestions_mail = "dev@brasavel.com";

    [Header("Storage")]
    public string image_server = "https://s3.amazonaws.com/elvavan/assets/";
    /// <summary>
    /// This is a header name in the x-amz-meta form that Amazon S3 uses for user-defined object
    /// metadata.
    /// </summary>
    public string dateUploadedMeta = "x-amz-meta-date-uploaded";
    public string downloadLink;


}
