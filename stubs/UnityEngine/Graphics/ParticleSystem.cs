// Stand-in for Unity's UnityEngine.ParticleSystem: no particles; Play sets isPlaying.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
	}
}
