// Stand-in for Unity's UnityEngine.Resources: reads Assets/Resources under Application.dataPath. Text and
// binary files load as TextAsset, images as Texture2D or Sprite, ScriptableObjects from JSON of their fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly string[] s_ImageExt = { ".png", ".jpg", ".jpeg" };
		private static readonly string[] s_TextExt = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".md" };
		private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		/// <summary>
		/// Only Assets/Resources itself is searched here; Unity merges every folder named Resources
		/// anywhere under Assets.
		/// </summary>
		private static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string tBase = Path.Combine(Root, path.Replace('\\', '/'));
			string tDir = Path.GetDirectoryName(tBase);
			if (!Directory.Exists(tDir)) return null;
			foreach (string f in Directory.GetFiles(tDir).OrderBy(f => f, StringComparer.Ordinal))
			{
				if (!Path.GetFileName(f).StartsWith(Path.GetFileName(tBase), StringComparison.Ordinal) || Path.ChangeExtension(f, null) != tBase) continue;
				Object o = LoadFile(f, systemTypeInstance);
				if (o != null) return o;
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string tDir = Path.Combine(Root, path);
			if (!Directory.Exists(tDir)) return new T[0];
			return Directory.GetFiles(tDir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => LoadFile(f, typeof(T)) as T).Where(o => o != null).ToArray();
		}

		private static Object LoadFile(string aFile, Type aType)
		{
			string tKey = aFile + "|" + aType.FullName;
			Object o;
			if (s_Loaded.TryGetValue(tKey, out o) && o != null) return o;
			string tExt = Path.GetExtension(aFile).ToLowerInvariant();
			if (typeof(ScriptableObject).IsAssignableFrom(aType) && tExt == ".json")
			{
				ScriptableObject tAsset = ScriptableObject.CreateInstance(aType);
				JsonUtility.FromJsonOverwrite(File.ReadAllText(aFile), tAsset);
				o = tAsset;
			}
			else if (s_ImageExt.Contains(tExt) && (aType.IsAssignableFrom(typeof(Texture2D)) || aType == typeof(Sprite)))
			{
				Texture2D tTex = new Texture2D(2, 2);
				tTex.LoadImage(File.ReadAllBytes(aFile));
				o = aType == typeof(Sprite) ? (Object)Sprite.Create(tTex, new Rect(0, 0, tTex.width, tTex.height), new Vector2(0.5f, 0.5f)) : tTex;
			}
			else if (s_TextExt.Contains(tExt) && aType.IsAssignableFrom(typeof(TextAsset)))
			{
				o = new TextAsset(File.ReadAllBytes(aFile));
			}
			if (o == null) return null;
			o.name = Path.GetFileNameWithoutExtension(aFile);
			s_Loaded[tKey] = o;
			return o;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (string k in s_Loaded.Where(p => p.Value == assetToUnload).Select(p => p.Key).ToArray()) s_Loaded.Remove(k);
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is unloaded, and the operation comes back already complete; Unity frees
			// assets that nothing references.
			AsyncOperation tOp = new AsyncOperation();
			tOp.Complete();
			return tOp;
		}
	}
}
