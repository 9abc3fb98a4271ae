// Stand-in engine (not the real engine): the character controller, an upright capsule that Move slides along what blocks it.
using System;
using System.Linq;

namespace UnityEngine
{
	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public sealed class CharacterController : Collider
	{
		// How close a move takes the capsule to what blocks it.
		const float Skin = 0.001f;

		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public Vector3 center { get; set; }
		// True when the last Move was stopped going down.
		[NonSerialized] bool mGrounded;
		public bool isGrounded { get { return mGrounded; } }

		internal override Shape WorldShape() { return ShapeAt(transform.position); }

		// The capsule does not turn with the object; scale stretches its height and widens its radius.
		Shape ShapeAt(Vector3 position)
		{
			Vector3 s = transform.lossyScale;
			float r = radius * MaxAbs(s.x, s.z), h = Math.Max(height * Math.Abs(s.y), 2f * r);
			Vector3 c = position + Vector3.Scale(s, center), w = Vector3.up * (h * 0.5f - r);
			return Shape.Segment(c - w, c + w, r);
		}

		// Moves by motion, stopped by the solid colliders in the way and sliding along their surfaces.
		public CollisionFlags Move(Vector3 motion)
		{
			if (!Live) return CollisionFlags.None;
			Transform self = transform;
			Vector3 pos = self.position;
			var flags = CollisionFlags.None;
			Shape start = ShapeAt(pos);
			Bounds reach = start.Bounds();
			reach.extents += Shape.Abs(motion);
			var blockers = Physics.LiveColliders()
				.Where(c => !c.isTrigger && !c.transform.IsChildOf(self))
				.Select(c => c.WorldShape()).Where(sh => Shape.Touch(reach, sh.Bounds(), Skin)).ToList();
			Vector3 move = motion;
			for (int i = 0; i < 4 && move.sqrMagnitude > 1e-12f; i++)
			{
				float len = move.magnitude, best = len;
				Vector3 dir = move / len, normal = Vector3.zero;
				Shape me = ShapeAt(pos);
				foreach (Shape other in blockers)
				{
					Vector3 p, q, n;
					float t;
					if (me.Distance(other, out p, out q) <= Skin)
					{
						n = (p - q).normalized;
						if (n.sqrMagnitude > 0.5f && Vector3.Dot(dir, n) < 0f) { best = 0f; normal = n; }
					}
					else if (me.Sweep(dir, best, other, Skin, out t, out n) && t < best) { best = t; normal = n; }
				}
				pos += dir * best;
				if (normal.sqrMagnitude < 0.5f) break;
				flags |= normal.y > 0.05f ? CollisionFlags.Below : normal.y < -0.05f ? CollisionFlags.Above : CollisionFlags.Sides;
				move = dir * (len - best);
				move -= normal * Vector3.Dot(move, normal);
			}
			self.position = pos;
			mGrounded = (flags & CollisionFlags.Below) != 0;
			return flags;
		}
	}
}
