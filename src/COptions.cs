/*
 * Holds client options (saved app version, data directory, remembered usernames) in a singleton
 * that loads on first use and is stored through CSaveLoad under "options". Loading sets the data
 * path from Application.persistentDataPath and then from an optional settings.txt beside the
 * application's data folder. On a later frame, when connected, it fetches the client configuration
 * and starts the main menu's update popup if the running version is older than the Windows latest
 * version. The options are saved in that deferred step whether or not the request is made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class COptions
{
	private const string SETTINGS_FILE = "../settings.txt";

	private const string DATA_PATH = "data_path";

	private const string FILENAME = "options";

	private static COptions _inst;

	public static COptions Inst
	{
		get
		{
			if (COptions._inst == null)
			{
				COptions.Load();
			}
			return COptions._inst;
		}
	}

	/// <summary>
	/// The constructor already applies the path and the settings file, but both run again after
	/// CSaveLoad.Load, so a dataPath restored from the file does not survive.
	/// </summary>
	public static void Load()
	{
		COptions._inst = new COptions();
		CSaveLoad.Load<COptions>(ref COptions._inst, FILENAME);
		if (COptions._inst.usernames == null)
		{
			COptions._inst.usernames = new List<string>();
		}
		COptions._inst.InitDataPath();
		COptions._inst.ApplySettingsFile();
		GlobalValues.ExecuteNextFrame(delegate
		{
			if (CConnection.isConnected)
			{
				CConnection.Inst.Get(CConnection.ClientConfigurationUrl(), delegate(UnityWebRequest r)
				{
					Debug.Log(r.downloadHandler.text ?? "");
					string latest_version_win = JsonConvert.DeserializeObject<ClientConfiguration>(r.downloadHandler.text).latest_version_win;
					if (COptions.CompareVersions(Application.version, latest_version_win, true) > 0)
					{
						GlobalValues.Inst.StartCoroutine(COptions.ShowUpdatePopup());
					}
				});
			}
			COptions.Save();
		}, 1);
	}

	// The update popup is the main menu's: it shows once the main menu is up.
	private static IEnumerator ShowUpdatePopup()
	{
		yield return new WaitUntil(() => MainMenu.Inst != null);
		MainMenu.Inst.ShowUpdatePopup();
	}

	public static void Save()
	{
		CSaveLoad.Save<COptions>(COptions._inst, FILENAME);
	}

	/// <summary>
	/// Writes the default instance to disk at once; constructing it still applies the path and the
	/// settings file.
	/// </summary>
	public static void Reset()
	{
		COptions._inst = new COptions();
		COptions.Save();
	}

	public void InitDataPath()
	{
		this.dataPath = Application.persistentDataPath;
	}

	public COptions()
	{
		this.usernames = new List<string>();
		this.InitDataPath();
		this.ApplySettingsFile();
	}

	/// <summary>
	/// Each line is split on '='. Lines with fewer than two parts are skipped, and any text after a
	/// second '=' is dropped.
	/// </summary>
	private void ApplySettingsFile()
	{
		if (File.Exists(Application.dataPath + "/../settings.txt"))
		{
			StreamReader streamReader = File.OpenText(Application.dataPath + "/../settings.txt");
			while (streamReader.Peek() >= 0)
			{
				string line = streamReader.ReadLine();
				Debug.Log(line);
				string[] keyValue = line.Split('=');
				if (keyValue.Length >= 2)
				{
					this.ApplyItem(keyValue);
				}
			}
			streamReader.Close();
		}
	}

	private void ApplyItem(string[] items)
	{
		string key = items[0].Trim();
		string value = items[1].Trim();
		Debug.Log("Key: " + key + ", Value: " + value);
		// Only data_path is recognised. A blank value, or one whose root directory does not exist,
		// falls back to Application.dataPath and not to the persistent path used by default.
		// Example: a relative path has an empty root, Directory.Exists fails, so the fallback is
		// used.
		if (key == DATA_PATH)
		{
			this.dataPath = value;
			string pathRoot = Path.GetPathRoot(this.dataPath);
			if (string.IsNullOrEmpty(this.dataPath.Trim()) || !Directory.Exists(pathRoot))
			{
				this.dataPath = Application.dataPath;
			}
		}
	}

	public void AddUsername(string aUsername)
	{
		if (this.usernames == null)
		{
			this.usernames = new List<string>();
		}
		if (!this.usernames.Contains(aUsername))
		{
			this.usernames.Add(aUsername);
		}
	}

	/// <summary>
	/// Compares major, then minor, then the patch number when compareLastDigit is set. Returns 1
	/// when version1 is lower, -1 when it is higher and 0 when equal. An unparsable part of
	/// version1 gives 1, and one of version2 gives -1. Each string needs two dot-separated parts,
	/// or three when the patch is compared. Example: 1.4.2 against 1.5.0 gives 1 at the minor step.
	/// </summary>
	public static int CompareVersions(string version1, string version2, bool compareLastDigit)
	{
		string[] parts1 = version1.Split('.');
		string[] parts2 = version2.Split('.');
		int number1 = 0;
		int number2 = 0;
		if (!int.TryParse(parts1[0], out number1))
		{
			return 1;
		}
		if (!int.TryParse(parts2[0], out number2))
		{
			return -1;
		}
		if (number1 < number2)
		{
			return 1;
		}
		if (number1 > number2)
		{
			return -1;
		}
		if (!int.TryParse(parts1[1], out number1))
		{
			return 1;
		}
		if (!int.TryParse(parts2[1], out number2))
		{
			return -1;
		}
		if (number1 < number2)
		{
			return 1;
		}
		if (number1 > number2)
		{
			return -1;
		}
		if (!compareLastDigit)
		{
			return 0;
		}
		if (!int.TryParse(parts1[2], out number1))
		{
			return 1;
		}
		if (!int.TryParse(parts2[2], out number2))
		{
			return -1;
		}
		if (number1 < number2)
		{
			return 1;
		}
		if (number1 <= number2)
		{
			return 0;
		}
		return -1;
	}

	/// <summary>
	/// Null, empty or "0.0.0" counts as too old; otherwise only major and minor are compared.
	/// Example: running 2.1.0 with 2.0.9 saved gives -1, so true, while 2.1.3 saved gives 0, so
	/// false.
	/// </summary>
	public bool IsSavedDataVersionTooOld()
	{
		Debug.Log("saved appVersion: " + this.appVersion);
		if (this.appVersion == null || this.appVersion == "0.0.0" || this.appVersion == string.Empty)
		{
			Debug.Log("Data version too old!");
			return true;
		}
		return COptions.CompareVersions(Application.version, this.appVersion, false) < 0;
	}

	public void SetAppVersion()
	{
		this.appVersion = Application.version;
		COptions.Save();
	}

	public string appVersion;

	public string dataPath;

	public List<string> usernames;

	public class ClientConfiguration
	{
		public string latest_version_win;

		public string latest_build_win;

		public string latest_version_linux;

		public string latest_build_linux;

		public string latest_version_osx;

		public string latest_build_osx;

		public string latest_data_version;

		public object[] builds;

		public string no_license_message;
	}
}
