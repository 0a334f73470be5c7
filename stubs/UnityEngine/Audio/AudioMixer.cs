// Stand-in for Unity's UnityEngine.Audio mixer types: exposed parameters kept in a dictionary; snapshots
// change nothing that the app reads.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		private readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			m_Params[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value) { return m_Params.TryGetValue(name, out value); }

		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
		{
		}
	}

	public class AudioMixerSnapshot : Object
	{
	}

	public class AudioMixerGroup : Object
	{
	}
}
