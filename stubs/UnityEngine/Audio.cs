// Stand-in for Unity's engine: audio sources, clips and the listener (silent; play state follows game time).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f;
		public float volume = 1f;
		public bool loop;
		bool playing, paused;
		float startTime, pausedAt;

		public void Play()
		{
			if (playing && paused)
				startTime += Time.time - pausedAt;
			else
				startTime = Time.time;
			paused = false;
			playing = clip != null;
		}

		public void Pause()
		{
			if (playing && !paused)
			{
				paused = true;
				pausedAt = Time.time;
			}
		}

		public void Stop()
		{
			playing = paused = false;
		}

		public bool isPlaying
		{
			get
			{
				if (!playing || paused)
					return false;
				return loop || clip.length <= 0f || (Time.time - startTime) * Mathf.Abs(pitch) < clip.length;
			}
		}

		// host: the clip of the last PlayOneShot, as no sound is heard
		public AudioClip lastOneShot;

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			lastOneShot = clip;
		}
	}
}
