// Stand-in for the engine's audio: silent; sources and clips keep their values (volume, clip, time, playing), and a
// playing source's time runs on with the game's time until its clip ends.
namespace UnityEngine {
	public class AudioClip : Object {
		public float length { get; set; }
		public static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }
	}

	public class AudioSource : Behaviour {
		float startedAt, pausedTime;
		bool playing;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get { return playing && (loop || clip == null || time < clip.length); } }
		public float time {
			get {
				if (!playing) return pausedTime;
				float t = (Time.time - startedAt) * pitch;
				if (clip == null || clip.length <= 0f) return t;
				return loop ? t % clip.length : Mathf.Min(t, clip.length);
			}
			set { pausedTime = value; startedAt = Time.time - value / (pitch == 0f ? 1f : pitch); }
		}
		public void Play() { startedAt = Time.time; playing = true; }
		public void Stop() { playing = false; pausedTime = 0f; }
	}
}
