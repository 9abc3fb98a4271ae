// Stand-in engine (not the real engine): audio sources that play clips for their length (no sound), and the listener.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		const float Epsilon = 1e-4f;
		AudioClip mClip;
		[NonSerialized] bool mPlaying;
		[NonSerialized] float mTime;
		// Clip seconds left of each one-shot still sounding.
		[NonSerialized] List<float> mOneShots = new List<float>();
		// Whether the engine has enabled this component (on an active object) as last seen.
		[NonSerialized] bool mLive;

		public AudioSource() { volume = 1f; pitch = 1f; playOnAwake = true; }

		// Changing the clip stops what the source was playing.
		public AudioClip clip
		{
			get { return mClip; }
			set { if (ReferenceEquals(value, mClip)) return; mClip = value; mPlaying = false; mTime = 0f; }
		}
		public float volume { get; set; }
		public float pitch { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; }
		// The position in the clip, in seconds.
		public float time
		{
			get { return mTime; }
			set { mTime = mClip == null ? 0f : Mathf.Clamp(value, 0f, mClip.length); }
		}
		public bool isPlaying { get { Sync(); return mPlaying || mOneShots.Count > 0; } }

		public void Play()
		{
			Sync();
			if (!mLive) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			if (mClip == null) return;
			mPlaying = true;
			mTime = 0f;
		}
		public void PlayOneShot(AudioClip clip)
		{
			Sync();
			if (!mLive) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			if (clip != null) mOneShots.Add(clip.length);
		}
		public void Stop() { mPlaying = false; mTime = 0f; mOneShots.Clear(); }

		// Plays the clip when the engine enables the component, as playOnAwake asks; stops when it is disabled.
		void Sync()
		{
			if (mLive == mEnabledCalled) return;
			mLive = mEnabledCalled;
			if (!mLive) Stop();
			else if (playOnAwake && mClip != null) Play();
		}

		// Sound runs in real time (timeScale does not slow it), faster or slower with pitch.
		internal override void EngineUpdate(float deltaTime)
		{
			Sync();
			if (!mLive) return;
			float step = Engine.FrameTime * Math.Abs(pitch);
			if (mPlaying)
			{
				float length = mClip.length;
				mTime += step;
				if (loop) { if (length > 0f && mTime >= length) mTime %= length; }
				else if (mTime >= length - Epsilon) { mPlaying = false; mTime = 0f; }
			}
			for (int i = mOneShots.Count - 1; i >= 0; i--)
			{
				mOneShots[i] -= step;
				if (mOneShots[i] <= Epsilon) mOneShots.RemoveAt(i);
			}
		}
	}

	public sealed class AudioListener : Behaviour
	{
		static AudioListener() { Reset(); }
		internal static void Reset() { volume = 1f; }
		// The master volume of every source heard.
		public static float volume { get; set; }
	}
}
