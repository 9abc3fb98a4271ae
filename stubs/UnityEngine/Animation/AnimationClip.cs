// Stand-in engine (not the real engine): animation clips (a length, a wrap mode and timed events) and their events.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		List<AnimationEvent> mEvents = new List<AnimationEvent>();

		public AnimationClip() { }
		// Host-facing: a clip as the editor would import it, with its name and length in seconds.
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }

		public float length { get; private set; }
		public WrapMode wrapMode { get; set; }
		public AnimationEvent[] events { get { return mEvents.OrderBy(e => e.time).ToArray(); } }
		public void AddEvent(AnimationEvent evt) { mEvents.Add(evt); }
	}

	public sealed class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public string stringParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
		// The state that fired the event, set as it fires.
		public AnimationState animationState { get; internal set; }
	}
}
