// Stand-in for Unity's UnityEngine.Object: Unity's null rule (a destroyed object, or a component made with
// `new`, equals null), Instantiate's deep copy of serialized fields, Destroy at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool m_Alive = true;
		[NonSerialized] private string m_Name = "";
		[NonSerialized] private static int s_NextId;
		[NonSerialized] private readonly int m_Id = ++s_NextId;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		public int GetInstanceID() { return m_Id; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object)) return false;
			return Same(this, o);
		}

		public override int GetHashCode() { return m_Id; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		private static bool Same(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || !a.m_Alive;
			bool bNull = ReferenceEquals(b, null) || !b.m_Alive;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object a, Object b) { return Same(a, b); }
		public static bool operator !=(Object a, Object b) { return !Same(a, b); }
		public static implicit operator bool(Object o) { return !Same(o, null); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			EngineLoop.QueueDestroy(obj, t);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			GameObject tGo = obj as GameObject;
			if (tGo != null)
			{
				tGo.DestroyHierarchy();
				return;
			}
			Component tComp = obj as Component;
			if (tComp != null)
			{
				// A Transform is removed here like any other component, while Unity refuses to
				// destroy a Transform component and logs an error.
				tComp.gameObject.RemoveComponent(tComp);
				return;
			}
			if (obj is ScriptableObject)
			{
				EngineLoop.SendLifecycle(obj, "OnDisable");
				EngineLoop.SendLifecycle(obj, "OnDestroy");
				ScriptableObject.s_Live.Remove((ScriptableObject)obj);
			}
			obj.m_Alive = false;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject tGo = target as GameObject ?? (target as Component)?.gameObject;
			if (tGo == null) return;
			tGo.transform.root.gameObject.m_Scene = SceneManager.DontDestroyScene;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> tFound = new List<Object>();
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				tFound.AddRange(ScriptableObject.s_Live.Where(s => type.IsInstanceOfType(s)));
				return tFound.ToArray();
			}
			foreach (GameObject tGo in GameObject.s_All.ToArray())
			{
				if (!tGo.activeInHierarchy) continue;
				if (type == typeof(GameObject)) tFound.Add(tGo);
				else tFound.AddRange(tGo.m_Components.Where(c => type.IsInstanceOfType(c)));
			}
			return tFound.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, t => { t.position = position; t.rotation = rotation; }); }

		private static Object Clone(Object original, Transform parent, bool worldPositionStays, Action<Transform> place)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is ScriptableObject)
			{
				ScriptableObject tCopy = ScriptableObject.CreateInstance(original.GetType());
				Serialization.CopyFields(original, tCopy, new Dictionary<Object, Object>());
				tCopy.name = original.name + "(Clone)";
				return tCopy;
			}
			GameObject tSource = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> tMap = new Dictionary<Object, Object>();
			GameObject tClone = GameObject.CloneShell(tSource, tMap);
			foreach (KeyValuePair<Object, Object> tPair in tMap.ToList())
			{
				if (tPair.Key is Component)
				{
					Serialization.CopyFields(tPair.Key, tPair.Value, tMap);
				}
			}
			tClone.name = tSource.name + "(Clone)";
			if (parent != null)
			{
				tClone.transform.SetParent(parent, worldPositionStays);
			}
			if (place != null) place(tClone.transform);
			tClone.m_Building = false;
			tClone.Activate();
			return tMap[original];
		}
	}
}
