// Stand-in for Unity's UnityEngine.ScriptableObject: CreateInstance fills serialized fields and runs Awake/OnEnable.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		internal static readonly List<ScriptableObject> s_Live = new List<ScriptableObject>();

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject tAsset = (ScriptableObject)Activator.CreateInstance(type, true);
			Serialization.FillNulls(tAsset);
			s_Live.Add(tAsset);
			EngineLoop.SendLifecycle(tAsset, "Awake");
			EngineLoop.SendLifecycle(tAsset, "OnEnable");
			return tAsset;
		}
	}

	public class TextAsset : Object
	{
		private readonly byte[] m_Bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

		public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}
}
