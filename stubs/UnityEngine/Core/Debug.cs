// Stand-in for Unity's UnityEngine.Debug: writes to the console, and hands each line to logMessageReceived.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogException(Exception e) { Write(LogType.Exception, e); }
		/// <summary>
		/// Draws nothing, unlike Unity, which draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

		private static void Write(LogType aType, object aMessage)
		{
			string tText = aMessage == null ? "Null" : aMessage.ToString();
			Console.WriteLine((aType == LogType.Log ? "" : "[" + aType + "] ") + tText);
			Application.RaiseLog(tText, aType == LogType.Exception ? aMessage.ToString() : "", aType);
		}
	}
}
