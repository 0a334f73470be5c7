/*
 * Logs a user into an external portal and then into the app's own service. Login sends hashed
 * credentials to the portal synchronously; on success GetToken fetches a client-credentials access
 * token in a coroutine, GetUserInformation reads the user's profile with that token, and
 * StartBokiLogin turns the profile into a grade and a role letter to build the account passed to
 * CConnection.Inst.Login. The steps pass state through the userName, tokenResponse,
 * userInformationResponse and userInformationString fields, so they must run in that order.
 * Failures reach errorCallback with a code and a message, apart from exceptions caught in GetToken
 * and StartBokiLogin, which are only printed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Security;
using UnityEngine;
using System.IO;
using System.Net;
using UnityEngine.Networking;
using System.Security.Cryptography;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

public class TorbevanConnection : MonoBehaviour
{
    public static TorbevanConnection Inst { get; private set; }

    /// <summary>
    /// The first instance becomes Inst; later instances stay alive but are not registered.
    /// </summary>
    private void Awake() {
        if (Inst == null) {
            Inst = this;
        }
    }

    public string LoginApiURL = "https://preprod-api.example";
    public string UserInfoApiURL = "https://preprod-api-aulas.example";
    public string client_id = "YOUR_CLIENT_ID";
    public string client_secret = "YOUR_CLIENT_SECRET";

    [Header("")]
    [Header("{0} = grade, {1} = rol (t o s)")]
    public string BokiUserName = "torbevan{0}{1}";
    /// <summary>
    /// Formatted in StartBokiLogin with the same grade and role arguments as BokiUserName.
    /// </summary>
    public string BokiPassword = "YOUR_PASSWORD_FORMAT{0}{1}";

    /// <summary>
    /// Portal login reply: Login treats code 200 with message.status 1 as a full login and any
    /// other status under code 200 as the fallback case.
    /// </summary>
    [Serializable]
    private class LoginResponse
    {
        public int code;

        public Message message;

        [Serializable]
        public class Message
        {
            public int status;
        }
    }

    /// <summary>
    /// Token reply read by GetToken; only access_token is used, as the Bearer value in
    /// GetUserInformation.
    /// </summary>
    [Serializable]
    public class TokenResponse
    {
        public string token_type;
        public int expires_in;
        public string access_token;
    }

    /// <summary>
    /// Fields common to both roles, parsed first so that rol_id can pick the teacher or student
    /// shape.
    /// </summary>
    [Serializable]
    public class UserInformationResponse
    {
        public int code;

        public UserInformation message;

        [Serializable]
        public class UserInformation
        {
            public int id;
            public int personal_id;
            public string first_name;
            public string last_name;
            public int rol_id;
            public string rol_name;
        }
    }

    /// <summary>
    /// Teacher shape in which groups is a JSON array; StartBokiLogin reads only the first group's
    /// grade, so a teacher with no groups throws there and the grade stays empty.
    /// </summary>
    [Serializable]
    public class UserInformationTeacherResponse
    {
        public int code;

        public UserInformationTeacher message;

        [Serializable]
        public class UserInformationTeacher
        {
            public int id;
            public int personal_id;
            public string first_name;
            public string last_name;
            public int rol_id;
            public string rol_name;
            public Group[] groups;
            [Serializable]
            public class Group
            {
                public int school_id;
                public int school_torbevan_code;
                public string school_name;
                public string school_subsystem;
                public string cycle;
                public string grade;
                public string group;
                public string subject;
                public Student[] students;
                [Serializable]
                public class Student
                {
                    public int id;
                    public string personal_id;
                    public string first_name;
                    public string last_name;
                    public int rol_id;
                    public string rol_name;
                }
            }
        }
    }

    /// <summary>
    /// Student shape with a single group object; since JsonUtility has no dictionary support,
    /// StartBokiLogin rewrites the raw groups map into this single group field before parsing.
    /// </summary>
    [Serializable]
    public class UserInformationStudentResponse
    {
        public int code;

        public UserInformationStudent message;

        [Serializable]
        public class UserInformationStudent
        {
            public int id;
            public int personal_id;
            public string first_name;
            public string last_name;
            public int rol_id;
            public string rol_name;
            public Group group;
            public string subject;
            public Student[] students;
            [Serializable]
            public class Group
            {
                public int school_id;
                public int school_torbevan_code;
                public string school_name;
                public string school_subsystem;
                public string cycle;
                public string grade;
                public string group;
            }

            [Serializable]
            public class Student
            {
                public int id;
                public string personal_id;
                public string first_name;
                public string last_name;
                public int rol_id;
                public string rol_name;
            }
        }
    }

    /// <summary>
    /// Saved by Login for the user header in GetUserInformation.
    /// </summary>
    private string userName;
    private TokenResponse tokenResponse;
    private UserInformationResponse userInformationResponse;
    /// <summary>
    /// Raw profile JSON, kept so StartBokiLogin can parse it again as the teacher or student shape.
    /// </summary>
    private string userInformationString;

    //đăng nhập vào portal bằng username + pass, nếu portal báo OK thì login vào API của boki, ok xìn call cho action thành công, thất bại thì gọi cho error action
    public void Login(string user, string pass, Action callback, Action<long, string> errorCallback = null) {
        userName = user;
        // Synchronous request: the calling frame waits until the portal answers or throws.
        HttpWebRequest req = WebRequest.Create(new System.Uri(LoginApiURL + "/users/authentication")) as HttpWebRequest;
        string result = string.Empty;
        req.Method = "GET";
        req.ContentType = "text/xml";

        // Lowercase hex MD5 of today's local date, written as eight digits for year, month and
        // day, followed by the user name, so the value changes each day.
        string encodedHash = PHPMd5Hash(System.DateTime.Today.ToString("yyyyMMdd") + user);
        // The password is sent as the Base64 of its MD5 digest, never as the typed text.
        string encodedPass = EncodePass(pass);

        req.Headers.Add("user", user);
        req.Headers.Add("pass", encodedPass);
        req.Headers.Add("hash", encodedHash);

        LoginResponse loginResponse = null;
        try
        {
            // This assigns the process-wide callback, so it applies to every later HttpWebRequest,
            // not only this one.
            ServicePointManager.ServerCertificateValidationCallback =  MyRemoteCertificateValidationCallback;
            using (HttpWebResponse response = req.GetResponse() as HttpWebResponse)
            {
                result = new StreamReader(response.GetResponseStream()).ReadToEnd();
                print("TORBEVAN LOGIN RESULT: " + result);
                loginResponse = JsonUtility.FromJson<LoginResponse>(result);
            }
        }
        catch (Exception e)
        {
            print("TORBEVAN LOGIN ERROR:");
            print(e.Message);
            // Any exception, including the WebException that GetResponse throws for HTTP error
            // statuses, is reported as code -1 with the exception message.
            errorCallback(-1, e.Message);
            return;
        }

        if (loginResponse != null && loginResponse.message != null)
        {
            if (loginResponse.code == 200)
            {
                if (loginResponse.message.status == 1)
                {
                    // Logged in
                    GlobalValues.Inst.SetSessionStarted(true);
                    GlobalValues.Inst.SetOfflineTeacher(false);
                    // The token step is a coroutine, so Login returns before the rest of the chain
                    // runs and callback fires later.
                    StartCoroutine(GetToken(callback, errorCallback));
                }
                else
                {
                    // Login the extra user to see paginator
                    CConnection.Inst.Login("baduser", "baduser", callback, errorCallback, true);
                }
            }
            else
            {
                // A non-200 code is passed both as a number and as text, so 401 gives (401,
                // "401").
                errorCallback(loginResponse.code, ("" + loginResponse.code));
            }
        }
        else
        {
            // A reply that parses without a message, or parses to null, is reported as -1.
            errorCallback(-1, "unknown error");
        }
    }



    /// <summary>
    /// BitConverter gives uppercase pairs joined by dashes, such as "AB-0C-..."; removing the
    /// dashes and lowercasing yields 32 lowercase hex characters, the form PHP's md5 returns.
    /// </summary>
    public static string PHPMd5Hash(string source)
    {
        //MD5 Hash like php
        using (var md5 = MD5.Create())
        {
            var data = Encoding.UTF8.GetBytes(source);
            var hash = md5.ComputeHash(data);
            var hex = BitConverter.ToString(hash);
            return hex.Replace("-", "").ToLower();
        }
    }

    /// <summary>
    /// Base64 of the 16-byte digest, always 24 characters ending in "==", with the text encoded in
    /// the platform default encoding rather than the UTF-8 used by PHPMd5Hash.
    /// </summary>
    public static string EncodePass(string pass)
    {
        return Convert.ToBase64String(MD5.Create().ComputeHash(Encoding.Default.GetBytes(pass)));
    }

    //accepts the certificate only when the default validation reports no errors
    public bool MyRemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        return sslPolicyErrors == SslPolicyErrors.None;
    }

    /// <summary>
    /// Posts the client-credentials grant as a form, and yielding on Send suspends the coroutine
    /// until the reply arrives.
    /// </summary>
    IEnumerator GetToken(Action callback, Action<long, string> errorCallback = null) {
        WWWForm form = new WWWForm();
        form.AddField("grant_type", "client_credentials");
        form.AddField("client_id", client_id);
        form.AddField("client_secret", client_secret);

        UnityWebRequest www = UnityWebRequest.Post(UserInfoApiURL + "/oauth/token", form);
        yield return www.Send();

        // Transport failures and HTTP error statuses both report the response code with the
        // request's error text.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            errorCallback(www.responseCode, www.error);
        }
        else
        {
            try
            {
                // A parse failure is only printed and leaves tokenResponse as it was, so
                // GetUserInformation runs with the previous value.
                tokenResponse = JsonUtility.FromJson<TokenResponse>(www.downloadHandler.text);
            }
            catch (Exception e)
            {
                print("TORBEVAN TOKEN ERROR:");
                print(e.Message);
            }

            try
            {
                // Exceptions that GetUserInformation throws outside its own try, for example while
                // building its headers, are printed here and do not reach errorCallback.
                GetUserInformation(callback, errorCallback);
            }
            catch (Exception e)
            {
                print("TORBEVAN GET USER INFORMATION ERROR:");
                print(e.Message);
            }
        }
    }

    void GetUserInformation(Action callback, Action<long, string> errorCallback = null)
    {
        // Synchronous like Login; it sends the bearer token and the user name saved by Login.
        HttpWebRequest req = WebRequest.Create(new System.Uri(UserInfoApiURL + "/api/user")) as HttpWebRequest;
        string result = string.Empty;
        req.Method = "GET";
        req.ContentType = "text/xml";
        req.Accept = "application/json";

        req.Headers.Add("Authorization", "Bearer " + tokenResponse.access_token);
        req.Headers.Add("user", userName);

        // This local hides the field, and the field is overwritten only once the reply has code
        // 200.
        UserInformationResponse userInformationResponse = null;
        try
        {
            ServicePointManager.ServerCertificateValidationCallback =  MyRemoteCertificateValidationCallback;
            using (HttpWebResponse response = req.GetResponse() as HttpWebResponse)
            {
                result = new StreamReader(response.GetResponseStream()).ReadToEnd();
                print("TORBEVAN GET USER INFORMATION RESULT: " + result);
                // The raw text is kept because UserInformationResponse drops the role-specific
                // group data that StartBokiLogin needs.
                userInformationString = result;
                userInformationResponse = JsonUtility.FromJson<UserInformationResponse>(result);
            }
        }
        catch (Exception e)
        {
            print("TORBEVAN GET USER INFORMATION ERROR:");
            print(e.Message);
            errorCallback(-1, e.Message);
            return;
        }

        if (userInformationResponse != null && userInformationResponse.message != null)
        {
            if (userInformationResponse.code == 200)
            {
                this.userInformationResponse = userInformationResponse;
                StartBokiLogin(callback, errorCallback);
            }
            else
            {
                errorCallback(userInformationResponse.code, ("" + userInformationResponse.code));
            }
        }
        else
        {
            errorCallback(-1, "unknown error");
        }
    }

    void StartBokiLogin(Action callback, Action<long, string> errorCallback = null)
    {
        string name = userInformationResponse.message.rol_name;
        int rol_id = userInformationResponse.message.rol_id;
        string grade = "";
        string rol = "";
        try
        {
            // Role id 300 takes the teacher shape, and any other id is parsed as a student.
            if (rol_id == 300)
            {
                grade = JsonUtility.FromJson<UserInformationTeacherResponse>(userInformationString).message.groups[0].grade;
                rol = "t"; //teacher
            }
            else
            {
                // Replacing "groups":{"0" with "group" removes one opening brace, so the last
                // character, expected to be the root's closing brace, is dropped to rebalance:
                // ..."groups":{"0":{"grade":"2"}}}} becomes ..."group":{"grade":"2"}}}.
                userInformationString = userInformationString.Replace("\"groups\":{\"0\"", "\"group\"");
                userInformationString = userInformationString.Substring(0, userInformationString.Length - 1);
                grade = JsonUtility.FromJson<UserInformationStudentResponse>(userInformationString).message.group.grade;
                rol = "s"; //student
            }
        }
        catch (Exception e)
        {
            // A parse failure leaves both grade and rol empty, and the login below still runs with
            // those empty values.
            print(e.Message);
            print(e.StackTrace);
        }
        // Keeps only the digits, so "3rd" becomes "3"; with grade "3" and role "s", the "{0}{1}"
        // placeholders format to "3s".
        grade = Regex.Replace(grade, "[^0-9]", "");
        string user = string.Format(BokiUserName, grade, rol);
        string pass = string.Format(BokiPassword, grade, rol);

        print("TORBEVAN BOKI LOGIN: " + user);

        // Passes the same trailing true flag as the fallback login in Login and hands the success
        // callback on to CConnection.
        CConnection.Inst.Login(user, pass, callback, errorCallback, true);

    }
}
