/*
 * Stand-in for the Unity engine's audio: clips that have a name and a length but no samples, and
 * sources that keep time as the frames pass. There are no speakers here, so Play prints one line
 * naming the clip; a clip that does not loop stops by itself once its length has passed.
 */
using System;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public sealed class AudioClip : Object
	{
		/// In seconds.
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public float pan;
		public int priority = 128;
		public bool loop;
		public bool playOnAwake = true;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public AudioRolloffMode rolloffMode;
		/// The playing position in seconds.
		public float time;

		bool playing;
		bool paused;

		public bool isPlaying { get { return playing; } }

		/// Plays from the start, or on from where Pause left it.
		public void Play()
		{
			if (clip == null)
				return;
			if (!paused)
				time = 0f;
			paused = false;
			playing = true;
			Console.WriteLine("Audio: " + clip.name);
		}

		public void Pause()
		{
			paused = playing;
			playing = false;
		}

		public void Stop()
		{
			playing = paused = false;
			time = 0f;
		}

		internal void Advance(float deltaTime)
		{
			if (!playing)
				return;
			time += deltaTime * pitch;
			if (time >= clip.length) {
				if (loop && clip.length > 0f)
					time %= clip.length;
				else
					Stop();
			}
		}
	}

	public sealed class AudioReverbFilter : Behaviour
	{
		public float decayHFRatio = 0.5f;
		public float decayTime = 1f;
		public float density = 100f;
		public float diffusion = 100f;
		public float dryLevel;
		public float hfReference = 5000f;
		public float lFReference = 250f;
		public float reflectionsDelay;
		public float reflectionsLevel = -10000f;
		public float reverbDelay = 0.04f;
		public float reverbLevel;
		public float room;
		public float roomHF;
		public float roomLF;
		public float roomRolloff = 10f;
	}
}
