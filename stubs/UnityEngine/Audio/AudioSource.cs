// Stand-in for Unity's UnityEngine.AudioSource: nothing is heard; the play position follows the frames'
// unscaled time (times pitch), so isPlaying turns false once the clip's length has passed.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		private bool m_Playing;
		private float m_StartTime;
		private float m_StartPosition;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public int priority { get; set; } = 128;
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

		private float Elapsed { get { return m_StartPosition + (Time.unscaledTime - m_StartTime) * pitch; } }

		public float time
		{
			get
			{
				if (!m_Playing || clip == null || clip.length <= 0f)
					return m_StartPosition;
				return loop ? Elapsed % clip.length : Mathf.Min(Elapsed, clip.length);
			}
			set
			{
				m_StartPosition = value;
				m_StartTime = Time.unscaledTime;
			}
		}

		public bool isPlaying
		{
			get
			{
				bool main = m_Playing && clip != null && (loop || Elapsed < clip.length);
				return main;
			}
		}

		public void Play()
		{
			m_Playing = true;
			time = 0f;
		}

		public void Stop()
		{
			m_Playing = false;
			m_StartPosition = 0f;
		}
	}
}
