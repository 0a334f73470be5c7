// Stand-in for Unity's UnityEngine.SceneManagement: scenes load at the next frame; a scene's objects come from
// the builder that the host or a test registers for its name (none: an empty scene).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int m_Handle;

		public string name { get { return SceneManager.Info(this).name; } }
		public int buildIndex { get { return SceneManager.buildScenes.IndexOf(name); } }
		public bool IsValid() { return m_Handle != 0 && SceneManager.s_Scenes.ContainsKey(m_Handle); }
		public GameObject[] GetRootGameObjects()
		{
			int h = m_Handle;
			return GameObject.s_All.Where(g => g.transform.m_Parent == null && g.m_Scene.m_Handle == h).ToArray();
		}

		public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
		public override bool Equals(object o) { return o is Scene && ((Scene)o).m_Handle == m_Handle; }
		public override int GetHashCode() { return m_Handle; }
	}

	public static class SceneManager
	{
		internal class SceneInfo
		{
			public string name;
			public bool loaded;
		}

		private class Pending
		{
			public string name;
			public LoadSceneMode mode;
			public AsyncOperation op;
			public Scene unload;
		}

		// Build settings: scene names by build index.
		public static readonly List<string> buildScenes = new List<string>();
		// What each scene holds: called while the scene is being loaded, so new objects go into it.
		public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

		internal static readonly Dictionary<int, SceneInfo> s_Scenes = new Dictionary<int, SceneInfo>();
		private static readonly List<int> s_Order = new List<int>();
		private static readonly List<Pending> s_Pending = new List<Pending>();
		private static int s_NextHandle = 1;
		private static Scene s_Active;
		private static Scene s_Building;
		private static Scene s_DontDestroy;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		static SceneManager() { Reset(); }

		internal static void Reset()
		{
			s_Scenes.Clear();
			s_Order.Clear();
			s_Pending.Clear();
			s_Building = default(Scene);
			s_DontDestroy = NewScene("DontDestroyOnLoad");
			s_Order.Remove(s_DontDestroy.m_Handle);
			s_Active = NewScene("");
		}

		private static Scene NewScene(string aName)
		{
			Scene s = new Scene { m_Handle = s_NextHandle++ };
			s_Scenes[s.m_Handle] = new SceneInfo { name = aName, loaded = true };
			s_Order.Add(s.m_Handle);
			return s;
		}

		internal static SceneInfo Info(Scene s)
		{
			SceneInfo i;
			return s_Scenes.TryGetValue(s.m_Handle, out i) ? i : new SceneInfo { name = "" };
		}

		internal static Scene DontDestroyScene { get { return s_DontDestroy; } }
		internal static Scene SceneForNewObjects { get { return s_Building.m_Handle != 0 ? s_Building : s_Active; } }

		public static int sceneCount { get { return s_Order.Count; } }
		public static int sceneCountInBuildSettings { get { return buildScenes.Count; } }
		public static Scene GetActiveScene() { return s_Active; }
		public static Scene GetSceneAt(int index) { return new Scene { m_Handle = s_Order[index] }; }
		public static Scene GetSceneByName(string name)
		{
			// Only an exact match on the name counts here; Unity also accepts the scene's path.
			foreach (int h in s_Order)
			{
				if (s_Scenes[h].name == name) return new Scene { m_Handle = h };
			}
			return default(Scene);
		}
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.IsValid()) return false;
			Scene tOld = s_Active;
			s_Active = scene;
			if (activeSceneChanged != null) activeSceneChanged(tOld, scene);
			return true;
		}

		private static string NameOf(int aIndex)
		{
			if (aIndex < 0 || aIndex >= buildScenes.Count) throw new ArgumentException("Scene with build index " + aIndex + " couldn't be loaded because it is not in the build settings");
			return buildScenes[aIndex];
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode loadSceneMode) { LoadSceneAsync(sceneName, loadSceneMode); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			// Any name is queued, whether or not it is listed in buildScenes; Unity refuses a
			// scene missing from the build settings and logs an error.
			Pending p = new Pending { name = sceneName, mode = mode, op = new AsyncOperation() };
			s_Pending.Add(p);
			return p.op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			// Any valid scene is queued, including the last loaded one; Unity refuses to unload
			// the last loaded scene, while here it goes, and with none left the active scene keeps
			// its now invalid handle.
			if (!scene.IsValid()) return null;
			Pending p = new Pending { unload = scene, op = new AsyncOperation() };
			s_Pending.Add(p);
			return p.op;
		}

		internal static void ProcessPending()
		{
			foreach (Pending p in s_Pending.ToArray())
			{
				s_Pending.Remove(p);
				if (p.name == null) Unload(p.unload);
				else Load(p.name, p.mode);
				p.op.Complete();
			}
		}

		private static void Unload(Scene aScene)
		{
			if (!s_Scenes.ContainsKey(aScene.m_Handle)) return;
			foreach (GameObject g in aScene.GetRootGameObjects()) g.DestroyHierarchy();
			s_Scenes[aScene.m_Handle].loaded = false;
			s_Order.Remove(aScene.m_Handle);
			s_Scenes.Remove(aScene.m_Handle);
			if (s_Active == aScene && s_Order.Count > 0) s_Active = new Scene { m_Handle = s_Order[0] };
			if (sceneUnloaded != null) sceneUnloaded(aScene);
		}

		private static void Load(string aName, LoadSceneMode aMode)
		{
			if (aMode == LoadSceneMode.Single)
			{
				foreach (int h in s_Order.ToArray()) Unload(new Scene { m_Handle = h });
			}
			Scene s = NewScene(aName);
			s_Building = s;
			try
			{
				Action tBuild;
				if (builders.TryGetValue(aName, out tBuild)) tBuild();
			}
			finally
			{
				s_Building = default(Scene);
			}
			if (aMode == LoadSceneMode.Single) SetActiveScene(s);
			if (sceneLoaded != null) sceneLoaded(s, aMode);
		}
	}

	public static class SceneUtility
	{
		public static string GetScenePathByBuildIndex(int buildIndex)
		{
			// The path is always Assets/Scenes/<name>.unity here; Unity returns the path stored in
			// the build settings, wherever the scene lies.
			return buildIndex >= 0 && buildIndex < SceneManager.buildScenes.Count ? "Assets/Scenes/" + SceneManager.buildScenes[buildIndex] + ".unity" : "";
		}
	}
}
