// Stand-in for Unity's UnityEngine.Animator: no clips are drawn; it keeps the parameters set (by name hash, as
// Unity does). The animation events of
// the scene's clips are given with AddEvent where the scene is built: a trigger or bool set, or a state
// played, sends each of its events' methods to the animator's object once the event's time has passed.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
		private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		private readonly Dictionary<int, List<KeyValuePair<float, string>>> m_Events = new Dictionary<int, List<KeyValuePair<float, string>>>();
		private readonly List<KeyValuePair<float, string>> m_Pending = new List<KeyValuePair<float, string>>();

		public static int StringToHash(string name) { return (int)Crc32.Compute(Encoding.UTF8.GetBytes(name)); }

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value)
		{
			m_Bools[id] = value;
			if (value) Run(id);
		}
		public void SetTrigger(string name) { SetBool(name, true); }
		public void SetTrigger(int id) { SetBool(id, true); }
		public void ResetTrigger(string name) { SetBool(name, false); }
		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { m_Floats[id] = value; }

		public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			Run(stateNameHash);
		}

		// The clip that aTriggerOrState starts calls aFunction aTime seconds in.
		public void AddEvent(string aTriggerOrState, string aFunction, float aTime = 0f)
		{
			int tId = StringToHash(aTriggerOrState);
			if (!m_Events.ContainsKey(tId)) m_Events[tId] = new List<KeyValuePair<float, string>>();
			m_Events[tId].Add(new KeyValuePair<float, string>(aTime, aFunction));
		}

		private void Run(int id)
		{
			List<KeyValuePair<float, string>> tEvents;
			if (!m_Events.TryGetValue(id, out tEvents)) return;
			foreach (KeyValuePair<float, string> e in tEvents) m_Pending.Add(new KeyValuePair<float, string>(Time.time + e.Key, e.Value));
		}

		private void Update()
		{
			foreach (KeyValuePair<float, string> e in m_Pending.ToArray())
			{
				if (e.Key > Time.time) continue;
				m_Pending.Remove(e);
				gameObject.SendMessage(e.Value);
			}
		}

		public void Rebind()
		{
			m_Bools.Clear();
			m_Floats.Clear();
			m_Pending.Clear();
		}
	}
}
