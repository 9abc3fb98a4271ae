// Stand-in engine (not the real engine): keyframed curves evaluated as cubic Hermite segments from the keys' tangents.
using System;
using System.Linq;

namespace UnityEngine
{
	public struct Keyframe
	{
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}

	[Serializable]
	public sealed class AnimationCurve
	{
		Keyframe[] mKeys;

		// Host-facing too: a curve through the given keys, in time order.
		public AnimationCurve(params Keyframe[] keys) { mKeys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }

		public int length { get { return mKeys.Length; } }
		public Keyframe this[int index] { get { return mKeys[index]; } }

		// Before the first key and after the last the curve holds the end values.
		public float Evaluate(float time)
		{
			if (mKeys.Length == 0) return 0f;
			if (time <= mKeys[0].time) return mKeys[0].value;
			Keyframe last = mKeys[mKeys.Length - 1];
			if (time >= last.time) return last.value;
			int i = 0;
			while (time >= mKeys[i + 1].time) i++;
			Keyframe a = mKeys[i], b = mKeys[i + 1];
			float span = b.time - a.time;
			// An infinite tangent makes a stepped segment that holds the first key's value.
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (time - a.time) / span, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * span * a.outTangent
				+ (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * span * b.inTangent;
		}
	}
}
