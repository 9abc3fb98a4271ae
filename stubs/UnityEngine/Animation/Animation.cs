// Stand-in engine (not the real engine): the Animation component: named states that play, fade, queue and fire clip events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public sealed class Animation : Behaviour, IEnumerable
	{
		// Copied by Instantiate and rebuilt fresh for the clone in OnCloned.
		List<AnimationState> mStates = new List<AnimationState>();
		AnimationClip mClip;
		WrapMode mWrapMode;
		[NonSerialized] List<AnimationState> mQueue = new List<AnimationState>();
		// Whether the engine has enabled this component (on an active object) as last seen.
		[NonSerialized] bool mLive;

		public Animation() { playAutomatically = true; }

		public AnimationState this[string name] { get { return mStates.FirstOrDefault(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return mStates.ToList().GetEnumerator(); }

		// The default clip; setting one that has no state yet adds it.
		public AnimationClip clip
		{
			get { return mClip; }
			set { mClip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); }
		}
		public bool playAutomatically { get; set; }
		public WrapMode wrapMode
		{
			get { return mWrapMode; }
			set { mWrapMode = value; foreach (AnimationState s in mStates) s.wrapMode = value; }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) throw new NullReferenceException("AddClip: the clip is null");
			AnimationState old = this[newName];
			if (old != null) { mStates.Remove(old); mQueue.Remove(old); }
			mStates.Add(new AnimationState(this, clip, newName));
		}
		public void RemoveClip(string clipName)
		{
			AnimationState s = this[clipName];
			if (s == null) return;
			mStates.Remove(s);
			mQueue.Remove(s);
		}
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }

		public bool isPlaying { get { Sync(); return mStates.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { Sync(); AnimationState s = this[name]; return s != null && s.enabled; }

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { Sync(); return mClip != null && Play(mClip.name, mode); }
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			Sync();
			AnimationState state = Find(animation);
			if (state == null) return false;
			foreach (AnimationState s in Others(state, mode)) s.Stop();
			state.enabled = true;
			state.weight = 1f;
			state.CancelFade();
			return true;
		}

		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
		{
			Sync();
			AnimationState state = Find(animation);
			if (state == null) return;
			if (fadeLength <= 0f) { Play(animation, mode); return; }
			if (!state.enabled) { state.weight = 0f; state.enabled = true; }
			state.FadeTo(1f, fadeLength, false);
			foreach (AnimationState s in Others(state, mode)) if (s.enabled) s.FadeTo(0f, fadeLength, true);
		}

		// Plays the state once the others of its layer have finished (or at once with PlayNow).
		public void PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers)
		{
			Sync();
			AnimationState state = Find(animation);
			if (state == null) return;
			if (queue == QueueMode.PlayNow) { state.Stop(); Play(animation); }
			else mQueue.Add(state);
		}

		public void Stop() { Sync(); mQueue.Clear(); foreach (AnimationState s in mStates) s.Stop(); }
		public void Stop(string name) { Sync(); AnimationState s = this[name]; if (s != null) s.Stop(); }

		// Poses the object at the enabled states' times; there are no poses in this engine, so nothing changes.
		public void Sample() { }

		AnimationState Find(string name)
		{
			AnimationState s = this[name];
			if (s == null) Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
			return s;
		}

		IEnumerable<AnimationState> Others(AnimationState state, PlayMode mode)
		{
			return mStates.Where(s => s != state && (mode == PlayMode.StopAll || s.layer == state.layer)).ToList();
		}

		// Plays the default clip when the engine enables the component, as playAutomatically asks.
		void Sync()
		{
			if (mLive == mEnabledCalled) return;
			mLive = mEnabledCalled;
			if (mLive && playAutomatically && mClip != null) Play();
		}

		internal override void EngineUpdate(float deltaTime)
		{
			Sync();
			if (!mLive) return;
			foreach (AnimationState s in mStates.ToList())
			{
				if (!s.enabled || !mStates.Contains(s)) continue;
				int generation = s.mGeneration;
				bool finished;
				List<AnimationEvent> events = s.Advance(deltaTime, out finished);
				float newTime = s.time;
				foreach (AnimationEvent e in events)
				{
					if (s.mGeneration != generation || mDestroyed) break;
					Fire(s, e);
				}
				if (finished && s.mGeneration == generation && s.time == newTime) s.Stop();
			}
			foreach (AnimationState q in mQueue.ToList())
				if (!mStates.Any(s => s.enabled && s.layer == q.layer))
				{
					mQueue.Remove(q);
					q.time = 0f;
					Play(q.name);
				}
		}

		// An event goes to every script on the object with a method of its name, with the argument that method takes.
		void Fire(AnimationState state, AnimationEvent e)
		{
			e.animationState = state;
			if (!mGameObject.activeInHierarchy) return;
			foreach (MonoBehaviour mb in mGameObject.GetComponents<MonoBehaviour>())
			{
				MethodInfo m = Messages.Find(mb.GetType(), e.functionName);
				if (m == null || mb.mDestroyed) continue;
				ParameterInfo[] p = m.GetParameters();
				object arg = p.Length == 0 ? null : EventArgument(e, p[0].ParameterType);
				try { Messages.Invoke(mb, e.functionName, arg, false); }
				catch (Exception ex) { Engine.LogException(ex); }
			}
		}

		static object EventArgument(AnimationEvent e, Type type)
		{
			if (type == typeof(AnimationEvent)) return e;
			if (type == typeof(float)) return e.floatParameter;
			if (type == typeof(int)) return e.intParameter;
			if (type.IsEnum) return Enum.ToObject(type, e.intParameter);
			if (type == typeof(string)) return e.stringParameter;
			if (typeof(Object).IsAssignableFrom(type)) return e.objectReferenceParameter;
			return null;
		}

		internal override void OnCloned(Func<object, object> remap)
		{
			List<AnimationState> original = mStates;
			mStates = new List<AnimationState>();
			foreach (AnimationState s in original) mStates.Add(new AnimationState(this, s.clip, s.name));
		}
	}
}
