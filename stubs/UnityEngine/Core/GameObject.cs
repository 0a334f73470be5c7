// Stand-in for Unity's UnityEngine.GameObject: components, active state, lookup by name and tag.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> s_All = new List<GameObject>();

		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_Building;
		internal Scene m_Scene;

		/// <summary>
		/// Any string can be assigned as the tag here, while Unity throws when the tag is not
		/// defined in the tag manager.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is kept as the layer here, while Unity accepts only 0 to 31 and logs an error
		/// for other values.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Scene = SceneManager.SceneForNewObjects;
			s_All.Add(this);
			Add(typeof(Transform), false);
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		private GameObject(bool aShell)
		{
			m_Building = true;
			m_Scene = SceneManager.SceneForNewObjects;
			s_All.Add(this);
		}

		public Transform transform { get { return (Transform)m_Components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!m_Alive) return false;
				for (Transform t = transform; t != null; t = t.m_Parent)
				{
					if (!t.gameObject.m_ActiveSelf || t.gameObject.m_Building) return false;
				}
				return true;
			}
		}
		public Scene scene { get { return transform.root.gameObject.m_Scene; } }

		public void SetActive(bool value)
		{
			if (!m_Alive || m_ActiveSelf == value) return;
			bool tWas = activeInHierarchy;
			m_ActiveSelf = value;
			bool tIs = activeInHierarchy;
			if (tWas != tIs) EngineLoop.HierarchyActiveChanged(this, tIs, true);
		}

		public bool CompareTag(string aTag) { return tag == aTag; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		/// <summary>
		/// Asking for a Transform adds a second one here unchecked, while Unity refuses to add a
		/// Transform to an object that already has one.
		/// </summary>
		public Component AddComponent(Type componentType) { return Add(componentType, true); }

		private Component Add(Type aType, bool aRun)
		{
			foreach (RequireComponent r in aType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type tReq in new[] { r.m_Type0, r.m_Type1 })
				{
					if (tReq != null && GetComponent(tReq) == null) AddComponent(tReq);
				}
			}
			Component tComp = (Component)Activator.CreateInstance(aType, true);
			if (aType == typeof(RectTransform) && m_Components.Count > 0 && !(m_Components[0] is RectTransform))
			{
				((Transform)tComp).TakeOver((Transform)m_Components[0]);
				m_Components[0] = tComp;
			}
			else
			{
				m_Components.Add(tComp);
			}
			tComp.m_GameObject = this;
			tComp.m_Alive = true;
			Serialization.FillNulls(tComp);
			if (aRun && activeInHierarchy) EngineLoop.Awaken(tComp);
			return tComp;
		}

		internal static GameObject CloneShell(GameObject aSource, Dictionary<Object, Object> aMap)
		{
			GameObject tGo = new GameObject(true);
			tGo.name = aSource.name;
			tGo.tag = aSource.tag;
			tGo.layer = aSource.layer;
			tGo.m_ActiveSelf = aSource.m_ActiveSelf;
			aMap[aSource] = tGo;
			foreach (Component c in aSource.m_Components)
			{
				Component tComp = (Component)Activator.CreateInstance(c.GetType(), true);
				tComp.m_GameObject = tGo;
				tComp.m_Alive = true;
				tGo.m_Components.Add(tComp);
				aMap[c] = tComp;
			}
			Transform tSrc = aSource.transform;
			tGo.transform.CopyLocal(tSrc);
			foreach (Transform tChild in tSrc.m_Children)
			{
				GameObject tChildClone = CloneShell(tChild.gameObject, aMap);
				tChildClone.m_Building = false;
				tChildClone.transform.m_Parent = tGo.transform;
				tGo.transform.m_Children.Add(tChildClone.transform);
			}
			return tGo;
		}

		internal void Activate()
		{
			if (activeInHierarchy) EngineLoop.HierarchyActiveChanged(this, true);
		}

		internal void RemoveComponent(Component aComp)
		{
			if (!m_Components.Contains(aComp)) return;
			EngineLoop.Retire(aComp, activeInHierarchy);
			m_Components.Remove(aComp);
			aComp.m_Alive = false;
		}

		internal void DestroyHierarchy()
		{
			if (!m_Alive) return;
			bool tActive = activeInHierarchy;
			foreach (Transform tChild in transform.m_Children.ToArray())
			{
				tChild.gameObject.DestroyHierarchy();
			}
			foreach (Component c in m_Components.ToArray().Reverse())
			{
				EngineLoop.Retire(c, tActive);
				c.m_Alive = false;
			}
			Transform tParent = transform.m_Parent;
			if (tParent != null) tParent.m_Children.Remove(transform);
			s_All.Remove(this);
			m_Alive = false;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && c.m_Alive); }
		public T[] GetComponents<T>() { return m_Components.Where(c => c is T && c.m_Alive).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Walk(this, includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.m_Parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		private static IEnumerable<GameObject> Walk(GameObject aRoot, bool aInactive)
		{
			if (!aInactive && !aRoot.activeInHierarchy) yield break;
			yield return aRoot;
			foreach (Transform tChild in aRoot.transform.m_Children.ToArray())
			{
				foreach (GameObject g in Walk(tChild.gameObject, aInactive)) yield return g;
			}
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool tFound = false;
			foreach (Component c in m_Components.ToArray())
			{
				if (c is MonoBehaviour && c.m_Alive) tFound |= EngineLoop.Call(c, methodName, value);
			}
			if (!tFound && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] tParts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject g in s_All.ToArray())
				{
					if (g.transform.m_Parent == null && g.name == tParts[0] && g.activeInHierarchy)
					{
						Transform t = g.transform.Find(tParts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				}
				return null;
			}
			return s_All.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
	}
}
