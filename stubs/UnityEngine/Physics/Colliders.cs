// Stand-in engine (not the real engine): colliders, their sizes and their shapes in world space.
using System;

namespace UnityEngine
{
	// Without a shape of its own, a collider is a box the size of its transform's scale.
	public class Collider : Component
	{
		bool mEnabled = true;
		// Counts the times the collider was switched back on: touches from before are over, without an exit message.
		[NonSerialized] internal int mGeneration;

		public bool enabled { get { return mEnabled; } set { if (value && !mEnabled) mGeneration++; mEnabled = value; } }
		public bool isTrigger { get; set; }
		public Bounds bounds { get { return WorldShape().Bounds(); } }

		internal bool Live { get { return mEnabled && !mDestroyed && mGameObject != null && mGameObject.activeInHierarchy; } }
		// The rigidbody on this object or the nearest parent, which the collider moves with.
		internal Rigidbody Body
		{
			get
			{
				for (Transform t = transform; t != null; t = t.mParent)
				{
					Rigidbody body = t.mGameObject.GetComponent<Rigidbody>();
					if (body != null) return body;
				}
				return null;
			}
		}
		internal virtual Shape WorldShape()
		{
			Transform t = transform;
			return Shape.Box(t.position, t.rotation, Shape.Abs(t.lossyScale) * 0.5f);
		}
		internal static float MaxAbs(float p, float q) { return Math.Max(Math.Abs(p), Math.Abs(q)); }
	}

	public sealed class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override Shape WorldShape()
		{
			Vector3 s = transform.lossyScale, c = transform.TransformPoint(center);
			return Shape.Segment(c, c, radius * MaxAbs(MaxAbs(s.x, s.y), s.z));
		}
	}

	public sealed class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		// The axis the capsule stands along: 0 X, 1 Y, 2 Z.
		public int direction { get; set; } = 1;

		internal override Shape WorldShape()
		{
			Vector3 s = transform.lossyScale;
			int axis = Mathf.Clamp(direction, 0, 2);
			float r = radius * (axis == 0 ? MaxAbs(s.y, s.z) : axis == 1 ? MaxAbs(s.x, s.z) : MaxAbs(s.x, s.y));
			float halfSegment = Math.Max(height * Math.Abs(Shape.Get(s, axis)) * 0.5f - r, 0f);
			Vector3 dir = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
			Vector3 c = transform.TransformPoint(center), w = transform.rotation * dir * halfSegment;
			return Shape.Segment(c - w, c + w, r);
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Shape WorldShape()
		{
			return Shape.Box(transform.TransformPoint(center), transform.rotation, Shape.Abs(Vector3.Scale(transform.lossyScale, size)) * 0.5f);
		}
	}

	// The mesh's triangles are not tested: the collider is the box of the mesh's bounds (without a mesh, of the transform's scale).
	public sealed class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		internal override Shape WorldShape()
		{
			if (sharedMesh == null) return base.WorldShape();
			Bounds local = sharedMesh.bounds;
			return Shape.Box(transform.TransformPoint(local.center), transform.rotation, Shape.Abs(Vector3.Scale(transform.lossyScale, local.extents)));
		}
	}
}
