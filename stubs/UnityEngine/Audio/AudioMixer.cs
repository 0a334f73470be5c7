// Stand-in for Unity's UnityEngine.Audio mixer types: exposed parameters kept in a dictionary; on a
// transition the snapshot weighted most becomes the active one.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		private readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();

		public AudioMixerSnapshot activeSnapshot { get; private set; }

		public bool SetFloat(string name, float value)
		{
			m_Params[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value) { return m_Params.TryGetValue(name, out value); }

		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
		{
			float best = float.MinValue;
			for (int i = 0; i < snapshots.Length && i < weights.Length; i++)
			{
				if (weights[i] > best)
				{
					best = weights[i];
					activeSnapshot = snapshots[i];
				}
			}
		}
	}

	public class AudioMixerSnapshot : Object
	{
	}

	public class AudioMixerGroup : Object
	{
	}
}
