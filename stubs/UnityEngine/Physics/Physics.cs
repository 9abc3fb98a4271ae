// Stand-in engine (not the real engine): ray, line, sphere and overlap tests against the live colliders, and the trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
	}

	public static class Physics
	{
		public static Vector3 gravity { get; } = new Vector3(0f, -9.81f, 0f);

		// Enabled colliders on active objects, in the order the objects were made. Triggers count: the engine's rays hit them.
		internal static List<Collider> LiveColliders()
		{
			var list = new List<Collider>();
			foreach (GameObject go in Engine.AllGameObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.mComponents)
					{
						var col = c as Collider;
						if (col != null && col.Live) list.Add(col);
					}
			return list;
		}
		static IEnumerable<Collider> InMask(int layerMask) { return LiveColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0); }

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, distance, layerMask);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir.sqrMagnitude < 0.5f || distance < 0f) return false;
			bool found = false;
			foreach (Collider c in InMask(layerMask))
			{
				float t;
				Vector3 n;
				if (!c.WorldShape().Raycast(origin, dir, distance, out t, out n) || (found && t >= hitInfo.distance)) continue;
				found = true;
				hitInfo = new RaycastHit { point = origin + dir * t, normal = n, distance = t, collider = c };
			}
			return found;
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { RaycastHit hit; return Linecast(start, end, out hit, layerMask); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}

		// A sphere moved along the ray; colliders it already touches at the start are not hit.
		public static bool SphereCast(Ray ray, float radius, float distance, int layerMask)
		{
			Shape sphere = Shape.Segment(ray.origin, ray.origin, radius);
			foreach (Collider c in InMask(layerMask))
			{
				Shape other = c.WorldShape();
				Vector3 p, q, n;
				float t;
				if (sphere.Distance(other, out p, out q) > 0f && sphere.Sweep(ray.direction, distance, other, 1e-4f, out t, out n)) return true;
			}
			return false;
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask) { return OverlapSphere(position, radius, layerMask).Length > 0; }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			Shape sphere = Shape.Segment(position, position, radius);
			return InMask(layerMask).Where(c => sphere.Overlaps(c.WorldShape())).ToArray();
		}

		// Touching pairs from the last step; a pair is the same while neither collider was switched off and on again.
		struct Contact : IEquatable<Contact>
		{
			internal Collider a, b;
			internal int genA, genB;
			internal bool trigger;
			public bool Equals(Contact o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) && genA == o.genA && genB == o.genB && trigger == o.trigger; }
			public override bool Equals(object o) { return o is Contact && Equals((Contact)o); }
			public override int GetHashCode() { return a.mInstanceId * 7919 + b.mInstanceId; }
		}
		static List<Contact> sContacts = new List<Contact>();

		// Once a fixed step: trigger messages where a trigger touches anything and one side moves (a rigidbody or a
		// character controller); collision messages where solid colliders touch and one side is a non-kinematic rigidbody.
		// A pair ends with an exit message only while both colliders are live: one that is switched off, deactivated
		// or destroyed leaves without it, as in the engine.
		internal static void Simulate()
		{
			List<Collider> live = LiveColliders();
			var shapes = live.Select(c => c.WorldShape()).ToArray();
			var boxes = shapes.Select(s => s.Bounds()).ToArray();
			var bodies = live.Select(c => c.Body).ToArray();
			var now = new List<Contact>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					Rigidbody ra = bodies[i], rb = bodies[j];
					if (ra != null && ReferenceEquals(ra, rb)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					bool moves = trigger ? ra != null || rb != null || a is CharacterController || b is CharacterController
						: (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic);
					if (!moves || !Shape.Touch(boxes[i], boxes[j], 0f) || !shapes[i].Overlaps(shapes[j])) continue;
					now.Add(new Contact { a = a, b = b, genA = a.mGeneration, genB = b.mGeneration, trigger = trigger });
				}
			var before = new HashSet<Contact>(sContacts);
			var current = new HashSet<Contact>(now);
			foreach (Contact c in sContacts)
				if (!current.Contains(c) && c.a.Live && c.b.Live && c.a.mGeneration == c.genA && c.b.mGeneration == c.genB)
					Notify(c, c.trigger ? "OnTriggerExit" : "OnCollisionExit");
			sContacts = now;
			foreach (Contact c in now) Notify(c, before.Contains(c) ? (c.trigger ? "OnTriggerStay" : "OnCollisionStay") : (c.trigger ? "OnTriggerEnter" : "OnCollisionEnter"));
		}

		static void Notify(Contact c, string message)
		{
			Send(c.a, c.b, message, c.trigger);
			Send(c.b, c.a, message, c.trigger);
		}

		// The message goes to the collider's object, and to its rigidbody's object when that is another (a parent).
		static void Send(Collider self, Collider other, string message, bool trigger)
		{
			if (self.mDestroyed || other.mDestroyed) return;
			object arg = trigger ? (object)other : new Collision(other);
			Messages.Send(self.gameObject, message, arg);
			Rigidbody body = self.Body;
			if (body != null && body.gameObject != self.gameObject) Messages.Send(body.gameObject, message, arg);
		}
	}
}
