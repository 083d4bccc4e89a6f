// Stand-in for the Unity engine's audio: a source plays for its clip's length; nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float length;
		internal AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public static class AudioListener { public static float volume { get; set; } = 1f; }

	public class AudioSource : Behaviour
	{
		float until = -1f;
		internal int plays;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying => clip != null && Time.realtimeSinceStartup < until;
		public void Play() => PlayDelayed(0f);
		public void PlayDelayed(float delay)
		{
			plays++;
			if (clip != null) until = Time.realtimeSinceStartup + delay + clip.length;
		}
		public void Stop() => until = -1f;
	}
}
