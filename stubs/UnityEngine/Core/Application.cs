// Stand-in for Unity's UnityEngine.Application: the paths and version are set by the host or a test.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
		public static string streamingAssetsPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "StreamingAssets");
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "persistent");
		public static string temporaryCachePath { get; set; } = Path.GetTempPath();
		public static string version { get; set; } = "1.0";
		public static bool runInBackground { get; set; }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool isQuitting { get; private set; }

		public static event LogCallback logMessageReceived;

		internal static void RaiseLog(string aText, string aTrace, LogType aType)
		{
			if (logMessageReceived != null) logMessageReceived(aText, aTrace, aType);
		}

		/// <summary>
		/// Only logs the URL, unlike Unity, which opens it with the system's default handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		/// <summary>
		/// Only sets isQuitting and logs, unlike Unity, where Quit shuts the player down.
		/// </summary>
		public static void Quit()
		{
			isQuitting = true;
			Debug.Log("Application.Quit");
		}
	}
}
