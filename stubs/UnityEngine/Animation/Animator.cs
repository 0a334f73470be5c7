// Stand-in for Unity's UnityEngine.Animator: no clips run; it keeps the parameters set (by name hash, as
// Unity does) and the state last played, which GetCurrentAnimatorStateInfo reports.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
		private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		private AnimatorStateInfo m_State;

		public static int StringToHash(string name) { return (int)Crc32.Compute(Encoding.UTF8.GetBytes(name)); }

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { m_Bools[id] = value; }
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
			m_State = new AnimatorStateInfo(stateNameHash, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
		}


		public void Rebind()
		{
			m_Bools.Clear();
			m_Floats.Clear();
			m_State = new AnimatorStateInfo();
		}
	}

	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; private set; }

		internal AnimatorStateInfo(int hash, float time)
		{
			normalizedTime = time;
		}

	}
}
