// Stand-in engine (not the real engine): a collider's shape in world space and the distance, overlap, ray and sweep tests on it.
using System;

namespace UnityEngine
{
	// A rounded segment (sphere when both ends meet, capsule otherwise) or an oriented box.
	internal struct Shape
	{
		internal bool box;
		internal Vector3 a, b;	// the segment's ends; a box keeps its center in a
		internal float r;
		internal Quaternion rot;
		internal Vector3 half;

		internal static Shape Segment(Vector3 a, Vector3 b, float r) { return new Shape { a = a, b = b, r = r, rot = Quaternion.identity }; }
		internal static Shape Box(Vector3 center, Quaternion rot, Vector3 half) { return new Shape { box = true, a = center, b = center, rot = rot, half = half }; }

		internal Shape Moved(Vector3 offset) { Shape s = this; s.a += offset; s.b += offset; return s; }

		internal static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

		internal Bounds Bounds()
		{
			Vector3 ext;
			if (box)
			{
				Vector3 x = rot * new Vector3(half.x, 0f, 0f), y = rot * new Vector3(0f, half.y, 0f), z = rot * new Vector3(0f, 0f, half.z);
				ext = Abs(x) + Abs(y) + Abs(z);
			}
			else ext = Abs(b - a) * 0.5f + new Vector3(r, r, r);
			return new Bounds((a + b) * 0.5f, ext * 2f);
		}

		internal static bool Touch(Bounds p, Bounds q, float margin)
		{
			Vector3 d = Abs(p.center - q.center), e = p.extents + q.extents;
			return d.x <= e.x + margin && d.y <= e.y + margin && d.z <= e.z + margin;
		}

		// The nearest point of the core (the segment, or the solid box) to p.
		internal Vector3 Closest(Vector3 p)
		{
			if (!box) return ClosestOnSegment(a, b, p);
			Vector3 l = Quaternion.Inverse(rot) * (p - a);
			l = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
			return a + rot * l;
		}

		// Distance from p to the surface: negative inside a rounded shape, zero inside a box.
		internal float Distance(Vector3 p) { return (p - Closest(p)).magnitude - r; }

		static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float len2 = ab.sqrMagnitude;
			return len2 < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
		}

		static void ClosestSegments(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
		{
			Vector3 d1 = q1 - p1, d2 = q2 - p2, w = p1 - p2;
			float a = d1.sqrMagnitude, e = d2.sqrMagnitude, f = Vector3.Dot(d2, w), s = 0f, t = 0f;
			const float eps = 1e-12f;
			if (a <= eps && e > eps) t = Mathf.Clamp01(f / e);
			else if (a > eps)
			{
				float c = Vector3.Dot(d1, w);
				if (e <= eps) s = Mathf.Clamp01(-c / a);
				else
				{
					float bb = Vector3.Dot(d1, d2), denom = a * e - bb * bb;
					s = denom > eps ? Mathf.Clamp01((bb * f - c * e) / denom) : 0f;
					t = (bb * s + f) / e;
					if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
					else if (t > 1f) { t = 1f; s = Mathf.Clamp01((bb - c) / a); }
				}
			}
			c1 = p1 + d1 * s; c2 = p2 + d2 * t;
		}

		// Distance between the surfaces of this rounded shape and another shape; p and q are the nearest core points.
		internal float Distance(Shape o, out Vector3 p, out Vector3 q)
		{
			if (!o.box) { ClosestSegments(a, b, o.a, o.b, out p, out q); return (p - q).magnitude - r - o.r; }
			// The squared distance to a convex box is convex along the segment: a ternary search finds its least point.
			float lo = 0f, hi = (b - a).sqrMagnitude < 1e-12f ? 0f : 1f;
			for (int i = 0; i < 40 && hi - lo > 1e-6f; i++)
			{
				float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
				Vector3 p1 = a + (b - a) * m1, p2 = a + (b - a) * m2;
				if ((p1 - o.Closest(p1)).sqrMagnitude < (p2 - o.Closest(p2)).sqrMagnitude) hi = m2; else lo = m1;
			}
			p = a + (b - a) * ((lo + hi) * 0.5f);
			q = o.Closest(p);
			return (p - q).magnitude - r;
		}

		internal bool Overlaps(Shape o)
		{
			Vector3 p, q;
			if (box && o.box) return BoxesOverlap(this, o);
			return box ? o.Distance(this, out p, out q) <= 0f : Distance(o, out p, out q) <= 0f;
		}

		static bool BoxesOverlap(Shape s, Shape o)
		{
			Vector3[] ax = { s.rot * Vector3.right, s.rot * Vector3.up, s.rot * Vector3.forward };
			Vector3[] bx = { o.rot * Vector3.right, o.rot * Vector3.up, o.rot * Vector3.forward };
			Vector3 d = o.a - s.a;
			for (int i = 0; i < 3; i++)
			{
				if (Separated(ax[i], d, ax, s.half, bx, o.half) || Separated(bx[i], d, ax, s.half, bx, o.half)) return false;
				for (int j = 0; j < 3; j++)
				{
					Vector3 axis = Vector3.Cross(ax[i], bx[j]);
					if (axis.sqrMagnitude > 1e-10f && Separated(axis, d, ax, s.half, bx, o.half)) return false;
				}
			}
			return true;
		}

		static bool Separated(Vector3 axis, Vector3 d, Vector3[] ax, Vector3 ah, Vector3[] bx, Vector3 bh)
		{
			float ra = 0f, rb = 0f;
			for (int i = 0; i < 3; i++) { ra += Math.Abs(Vector3.Dot(ax[i], axis)) * Get(ah, i); rb += Math.Abs(Vector3.Dot(bx[i], axis)) * Get(bh, i); }
			return Math.Abs(Vector3.Dot(d, axis)) > ra + rb;
		}

		// A ray (unit direction) against the surface; a ray that starts inside misses, as the engine's do.
		internal bool Raycast(Vector3 o, Vector3 d, float max, out float t, out Vector3 n)
		{
			t = float.PositiveInfinity; n = Vector3.zero;
			if (box)
			{
				Quaternion inv = Quaternion.Inverse(rot);
				Vector3 lo = inv * (o - a), ld = inv * d;
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				Vector3 face = Vector3.zero;
				for (int i = 0; i < 3; i++)
				{
					float oi = Get(lo, i), di = Get(ld, i), h = Get(half, i);
					if (Math.Abs(di) < 1e-9f) { if (oi < -h || oi > h) return false; continue; }
					float t1 = (-h - oi) / di, t2 = (h - oi) / di;
					if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
					if (t1 > tmin) { tmin = t1; face = new Vector3(i == 0 ? 1f : 0f, i == 1 ? 1f : 0f, i == 2 ? 1f : 0f) * (di > 0f ? -1f : 1f); }
					if (t2 < tmax) tmax = t2;
					if (tmin > tmax) return false;
				}
				if (tmin < 0f || tmin > max) return false;
				t = tmin; n = rot * face;
				return true;
			}
			if (Distance(o) < 0f) return false;
			Vector3 ab = b - a;
			float len = ab.magnitude;
			HitSphere(o, d, a, ref t);
			HitSphere(o, d, b, ref t);
			if (len > 1e-6f)
			{
				Vector3 u = ab / len, m = o - a;
				Vector3 dp = d - u * Vector3.Dot(d, u), mp = m - u * Vector3.Dot(m, u);
				float A = dp.sqrMagnitude, B = Vector3.Dot(mp, dp), C = mp.sqrMagnitude - r * r, disc = B * B - A * C;
				if (A > 1e-12f && disc >= 0f)
				{
					float tc = (-B - (float)Math.Sqrt(disc)) / A, along = Vector3.Dot(m + d * tc, u);
					if (tc >= 0f && tc < t && along >= 0f && along <= len) t = tc;
				}
			}
			if (t > max) return false;
			Vector3 point = o + d * t;
			n = (point - ClosestOnSegment(a, b, point)).normalized;
			return true;
		}

		void HitSphere(Vector3 o, Vector3 d, Vector3 c, ref float t)
		{
			Vector3 m = o - c;
			float bb = Vector3.Dot(m, d), disc = bb * bb - (m.sqrMagnitude - r * r);
			if (disc < 0f) return;
			float th = -bb - (float)Math.Sqrt(disc);
			if (th >= 0f && th < t) t = th;
		}

		// Moves this rounded shape along dir (unit) until it comes within skin of o; n points from o toward the mover.
		internal bool Sweep(Vector3 dir, float max, Shape o, float skin, out float t, out Vector3 n)
		{
			t = 0f; n = Vector3.zero;
			for (int i = 0; i < 64; i++)
			{
				Vector3 p, q;
				float dist = Moved(dir * t).Distance(o, out p, out q);
				if (dist <= skin)
				{
					n = (p - q).normalized;
					return n.sqrMagnitude > 0.5f;
				}
				t += dist - skin * 0.5f;
				if (t > max) return false;
			}
			return false;
		}
	}
}
