// Stand-in for Unity's engine (UnityEngine): audio sources, clips and the listener (plays no sound).
using System;

namespace UnityEngine
{
	public enum AudioRolloffMode { Linear = 1 }

	public sealed class AudioClip : Object
	{
		AudioClip() { }

		public float length { get; internal set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume = 1f;

		internal static void ResetState() { volume = 1f; }
	}

	// Plays for its clip's length of simulated time (a looping clip until Stop).
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float spatialBlend;
		public AudioRolloffMode rolloffMode;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public float dopplerLevel = 1f;

		bool playing;
		float playEnd;
		float oneShotEnd;

		public bool isPlaying
		{
			// Pitch is ignored, so a clip always plays for its full length, while in Unity pitch
			// changes the playback rate and so the duration.
			get { return (playing && (loop || Time.time < playEnd)) || Time.time < oneShotEnd; }
		}

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			playing = clip != null;
			if (playing) playEnd = Time.time + delay + clip.length;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip != null) oneShotEnd = Math.Max(oneShotEnd, Time.time + clip.length);
		}

		public void Stop()
		{
			playing = false;
			oneShotEnd = 0f;
		}

		void OnEnable()
		{
			if (playOnAwake && clip != null) Play();
		}

		void OnDisable() { Stop(); }
	}
}
