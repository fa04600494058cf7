// Engine stand-in: UnityEngine.AudioSource — play state only: a clip plays from Play() for its length
// (scaled by pitch, on the real-time clock; a looping or length-less clip until Stop/Pause).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public bool ignoreListenerVolume;
		bool playing;
		float startedAt, offset;

		static float Now => Time.realtimeSinceStartup;
		float Length => clip != null ? clip.length : 0;

		public void Play() { playing = true; startedAt = Now; offset = 0; }
		public void Stop() { playing = false; offset = 0; }
		public void Pause() { if (playing) offset = time; playing = false; }

		float Elapsed => offset + (Now - startedAt) * pitch;

		public bool isPlaying => playing && (loop || Length <= 0 || Elapsed < Length);

		public float time
		{
			get
			{
				if (!playing) return offset;
				float e = Elapsed;
				return Length > 0 ? (loop ? e % Length : Mathf.Min(e, Length)) : e;
			}
			set { offset = value; startedAt = Now; }
		}
	}
}
