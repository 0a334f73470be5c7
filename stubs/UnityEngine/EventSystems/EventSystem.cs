// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the current system and the selected object (input is the host's part).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> s_Systems = new List<EventSystem>();
		private GameObject m_CurrentSelected;

		public static EventSystem current
		{
			get { return s_Systems.Find(s => s != null); }
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			m_CurrentSelected = selected;
		}

		protected virtual void OnEnable()
		{
			s_Systems.Add(this);
		}

		protected virtual void OnDisable()
		{
			s_Systems.Remove(this);
		}
	}
}
