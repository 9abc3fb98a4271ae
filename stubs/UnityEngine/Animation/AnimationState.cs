// Stand-in engine (not the real engine): one named clip of an Animation, with its time, speed, weight and wrap mode.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public sealed class AnimationState
	{
		// Float steps of a frame land a hair short of the clip's end; within this it counts as reached.
		const float Epsilon = 1e-4f;
		const int MaxCycles = 1000;

		readonly Animation mOwner;
		bool mEnabled;
		float mTime;
		float mFadeTarget, mFadeRate;
		bool mFading, mStopWhenFaded;
		// Set when playback starts or time is set: events exactly at that point fire on the next advance.
		internal bool mFresh;
		// Counts stops, so firing events can tell when a receiver stopped or restarted the state.
		internal int mGeneration;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			mOwner = owner;
			this.clip = clip;
			this.name = name;
			wrapMode = clip.wrapMode;
			speed = 1f;
			weight = 1f;
		}

		public string name { get; private set; }
		public AnimationClip clip { get; private set; }
		public float length { get { return clip.length; } }
		public float speed { get; set; }
		public float weight { get; set; }
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }
		public float time { get { return mTime; } set { mTime = value; mFresh = true; } }
		public bool enabled
		{
			get { return mEnabled; }
			set { if (value && !mEnabled) mFresh = true; mEnabled = value; }
		}

		// Default reads the clip's mode, then the component's; Once when none is set.
		internal WrapMode EffectiveWrapMode
		{
			get
			{
				if (wrapMode != WrapMode.Default) return wrapMode;
				if (clip.wrapMode != WrapMode.Default) return clip.wrapMode;
				return mOwner.wrapMode != WrapMode.Default ? mOwner.wrapMode : WrapMode.Once;
			}
		}

		internal void FadeTo(float target, float fadeLength, bool stopWhenFaded)
		{
			mFadeTarget = target;
			mStopWhenFaded = stopWhenFaded && target <= 0f;
			mFading = true;
			mFadeRate = fadeLength > 0f ? Math.Abs(target - weight) / fadeLength : float.MaxValue;
		}
		internal void CancelFade() { mFading = false; }
		internal bool FadingIn { get { return mFading && mFadeTarget > 0f; } }

		internal void Stop()
		{
			mEnabled = false;
			mFading = false;
			mTime = 0f;
			mGeneration++;
		}

		// Advances time by one frame; returns the clip events crossed, in the order met, and whether the clip ended
		// (Once) or faded out.
		internal List<AnimationEvent> Advance(float deltaTime, out bool finished)
		{
			float t0 = mTime, t1 = mTime + deltaTime * speed, len = length;
			WrapMode mode = EffectiveWrapMode;
			bool forward = t1 >= t0;
			finished = false;
			if (mode == WrapMode.Once && (forward ? t1 >= len - Epsilon : t1 <= Epsilon))
			{
				finished = true;
				t1 = forward ? len : 0f;
			}
			var crossed = new List<KeyValuePair<float, AnimationEvent>>();
			AnimationEvent[] events = clip.events;
			if (events.Length > 0 && (t1 != t0 || mFresh))
			{
				bool cyclic = (mode == WrapMode.Loop || mode == WrapMode.PingPong) && len > 0f;
				float lo = Math.Min(t0, t1), hi = Math.Max(t0, t1);
				int k0 = cyclic ? Mathf.FloorToInt(lo / len) : 0, k1 = cyclic ? Math.Min(Mathf.FloorToInt(hi / len), k0 + MaxCycles) : 0;
				foreach (AnimationEvent e in events)
					for (int k = k0; k <= k1; k++)
					{
						float u = cyclic ? k * len + (mode == WrapMode.PingPong && (k & 1) != 0 ? len - e.time : e.time) : e.time;
						bool inside = forward ? u > t0 && u <= t1 : u < t0 && u >= t1;
						if (inside || (mFresh && u == t0)) crossed.Add(new KeyValuePair<float, AnimationEvent>(u, e));
					}
			}
			mFresh = false;
			mTime = t1;
			if (mFading)
			{
				float step = mFadeRate * Math.Abs(deltaTime);
				weight = Math.Abs(mFadeTarget - weight) <= step ? mFadeTarget : weight + Math.Sign(mFadeTarget - weight) * step;
				if (weight == mFadeTarget) { mFading = false; finished |= mStopWhenFaded; }
			}
			var ordered = forward ? crossed.OrderBy(p => p.Key) : crossed.OrderByDescending(p => p.Key);
			return ordered.Select(p => p.Value).ToList();
		}
	}
}
