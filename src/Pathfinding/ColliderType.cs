/*
 * Selects a sphere, capsule or ray collision shape.
 */
using UnityEngine;

namespace Pathfinding {
	/** Collider type */
	public enum ColliderType {
		Sphere,
		Capsule,
		Ray
	}

}
