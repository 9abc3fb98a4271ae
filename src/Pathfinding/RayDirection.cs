/*
 * Chooses whether rays go up, down, or both ways.
 */
using UnityEngine;

namespace Pathfinding {
	public enum RayDirection {
		Up, Down, Both
	}
}
