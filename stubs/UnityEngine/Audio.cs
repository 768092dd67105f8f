// Stand-in for UnityEngine's AudioSource and AudioClip (Unity engine, not available here): no sound is made;
// a source plays its clip for the clip's length (after any PlayDelayed delay), then stops
// or, with loop, starts over.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		float delay;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		public float time { get; set; }

		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay)
		{
			if (clip == null) return;
			this.delay = delay;
			time = 0f;
			isPlaying = true;
		}
		public void Stop() { isPlaying = false; time = 0f; }

		void Update()
		{
			if (!isPlaying) return;
			if (clip == null) { Stop(); return; }
			float dt = Time.deltaTime;
			if (delay > 0f)
			{
				delay -= dt;
				if (delay > 0f) return;
				dt = -delay;
				delay = 0f;
			}
			time += dt;
			if (time < clip.length) return;
			if (loop && clip.length > 0f) time %= clip.length;
			else Stop();
		}
	}
}
