// Stand-in engine (not the real engine): audio clips: a name and a length in samples at a frequency; no sound data.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal AudioClip(string name, float length) : this(name, (int)Math.Round(length * 44100f), 1, 44100) { }
		AudioClip(string name, int samples, int channels, int frequency)
		{
			this.name = name;
			this.samples = samples;
			this.channels = channels;
			this.frequency = frequency;
		}

		// Host-facing: a clip of lengthSamples samples per channel played at frequency samples a second.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip(name, lengthSamples, channels, frequency);
		}

		public float length { get { return frequency > 0 ? samples / (float)frequency : 0f; } }
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
	}
}
