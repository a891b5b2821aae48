// Stand-in for the engine's audio (UnityEngine): sources and clips hold their values; a clip has length 0, so playing stops at once.
namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public float time;
		public bool isPlaying { get { return false; } }

		public void Play() { }
	}
}
