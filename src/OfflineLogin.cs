/*
 * Keeps a list of saved user records on disk so a user can sign in without a server, either by
 * username and password or by a stored token. The single instance reads the saved_users file when
 * it is first requested. Each update method edits the list in memory and then writes the whole
 * list back. Passwords are stored as salted PBKDF2 hashes with a prefix; a stored value without
 * that prefix is checked as an MD5 of the password plus salt. A successful login puts the saved
 * token and profile into CConnection, loads game and settings data, then runs the caller's
 * callback.
 */
using Crypto;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class OfflineLogin
{
    /// <summary>
    /// Created on first access of Instance, and creating it reads the saved file through the
    /// private constructor.
    /// </summary>
    private static OfflineLogin _instance;
    public static OfflineLogin Instance
    {
        get
        {
            if (_instance == null) _instance = new OfflineLogin();
            return _instance;
        }
    }

    /// <summary>
    /// Every saved user in file order; lookups by name or by token return the first match.
    /// </summary>
    private List<SavedUserCredentials> savedUserCredentials = new List<SavedUserCredentials>();

    [Serializable]
    public class SavedUserCredentials
    {
        public string user;
        public string pass;
        public string salt;
        public CConnection.TokenData token;
        public CConnection.Profile profile;

        public SavedUserCredentials()
        {

        }

        public SavedUserCredentials(string user, string pass, string salt)
        {
            this.user = user;
            this.pass = pass;
            this.salt = salt;
        }

        /// <summary>
        /// Records built from an online session store no password hash, only the token and profile.
        /// </summary>
        public SavedUserCredentials(CConnection.TokenData token, CConnection.Profile profile)
        {
            user = profile.username;
            pass = null;
            salt = "";
            this.token = token;
            this.profile = profile;
        }

        public override string ToString()
        {
            return JsonUtility.ToJson(this);
        }

    }

    [Serializable]
    private class SavedUserCredentialsData
    {
        /// <summary>
        /// Wrapper so the list serializes as one object with an array field.
        /// </summary>
        public SavedUserCredentials[] credentials = new SavedUserCredentials[] { };

        public SavedUserCredentialsData()
        {

        }

        public SavedUserCredentialsData(List<SavedUserCredentials> credentials)
        {
            this.credentials = credentials.ToArray();
        }
    }

    private const string FILE_NAME = "saved_users";

    private const string HASH_PREFIX = "pbkdf2:";

    private OfflineLogin()
    {
        LoadCredentials();
    }

    /// <summary>
    /// Derives 32 bytes with 10000 PBKDF2 iterations over the UTF-8 salt. Base64 turns them into 44
    /// characters, so the stored value is the 7-character prefix plus 44, which is 51 characters. A
    /// null password is hashed as empty.
    /// </summary>
    private static string HashPassword(string pass, string salt)
    {
        using (var kdf = new System.Security.Cryptography.Rfc2898DeriveBytes(pass ?? "", System.Text.Encoding.UTF8.GetBytes(salt), 10000))
        {
            return HASH_PREFIX + Convert.ToBase64String(kdf.GetBytes(32));
        }
    }

    private void LoadCredentials()
    {
        var savedData = new SavedUserCredentialsData();
        CSaveLoad.Load(ref savedData, FILE_NAME);
        savedUserCredentials.AddRange(savedData.credentials);
    }

    private void SaveCredentials()
    {
        CSaveLoad.Save(new SavedUserCredentialsData(savedUserCredentials), FILE_NAME);
    }

    public void UpdateUserCredentials(string user, string pass)
    {
        // A new salt is made on every call, so saving the same password twice gives different
        // hashes; an existing record keeps its token and profile.
        var salt = KeyGenerator.GetUniqueKey(10);
        var hash = HashPassword(pass, salt);
        var userCreds = GetUserCredentials(user);

        if (userCreds == null)
        {
            userCreds = new SavedUserCredentials(user, hash, salt);
            savedUserCredentials.Add(userCreds);
        }
        else
        {
            userCreds.user = user;
            userCreds.pass = hash;
            userCreds.salt = salt;
        }

        SaveCredentials();
    }

    /// <summary>
    /// Leaves the password hash and salt of an existing record untouched.
    /// </summary>
    public void UpdateUserCredentials(CConnection.TokenData token, CConnection.Profile profile)
    {
        var userCreds = GetUserCredentials(profile.username);

        if (userCreds == null)
        {
            userCreds = new SavedUserCredentials(token, profile);
            savedUserCredentials.Add(userCreds);
        }
        else
        {
            userCreds.user = profile.username;
            userCreds.token = token;
            userCreds.profile = profile;
        }

        SaveCredentials();
    }

    private SavedUserCredentials GetUserCredentials(string username)
    {
        foreach (var creds in savedUserCredentials)
        {
            if (creds.user.Equals(username))
            {
                return creds;
            }
        }

        return null;
    }

    private SavedUserCredentials GetTokenCredentials(CConnection.TokenData token)
    {
        if (token == null) return null;
        // Tokens are matched by their serialized JSON, so two tokens with equal field values count
        // as the same.
        var tokenJson = JsonUtility.ToJson(token);
        foreach (var creds in savedUserCredentials)
        {
            if (creds.token != null && JsonUtility.ToJson(creds.token) == tokenJson)
            {
                return creds;
            }
        }

        return null;
    }

    /// <summary>
    /// Token and profile are set before the two loads so that they run for the restored user; the
    /// callback comes last.
    /// </summary>
    private void forceLogin(SavedUserCredentials credentials, Action callback)
    {
        GlobalValues.sessionStarted = true;
        CConnection.Token = credentials.token;
        CConnection.UserProfile = credentials.profile;
        CGameSave.Load();
        SaveData.Load();
        callback();
    }

    public void ForceLogin(string user, Action callback, Action<long, string> onError = null)
    {
        var credentials = GetUserCredentials(user);

        if (credentials == null)
        {
            if (onError != null) onError(0, "No se encontraron datos del usuario");
            return;
        }

        forceLogin(credentials, callback);
    }

    public void Login(CConnection.TokenData token, Action aCallback, Action<long, string> aErrorCallback = null)
    {
        Debug.Log("LOGIN OFFLINE CON TOKEN");
        var credentials = GetTokenCredentials(token);
        if (credentials == null)
        {
            if (aErrorCallback != null) aErrorCallback(0, "No se encontraron datos del usuario");
            return;
        }

        forceLogin(credentials, aCallback);
    }

    public void Login(string user, string pass, Action aCallback, Action<long, string> aErrorCallback = null)
    {
        Debug.Log("LOGIN OFFLINE CON USER Y PASS");
        var credentials = GetUserCredentials(user);
        if(credentials == null)
        {
            if (aErrorCallback != null) aErrorCallback(0, "Usuario incorrecto");
            return;
        }

        // The hash scheme follows the stored value: the prefix means PBKDF2 with the saved salt,
        // otherwise MD5 of the password with the salt appended.
        var hash = credentials.pass != null && credentials.pass.StartsWith(HASH_PREFIX)
            ? HashPassword(pass, credentials.salt)
            : MD5.Md5Sum(pass + credentials.salt);
        if (credentials.pass != hash)
        {
            if (aErrorCallback != null) aErrorCallback(0, "Password Incorrecto");
            return;
        }

        forceLogin(credentials, aCallback);
    }

}
