using UnityEngine;



/** Type of heuristic to be used in the A* pathfinding algorithms. */
public enum Heuristic {
	/// <summary>
	/// No explicit values, so member order sets the numbers.
	/// </summary>
	Manhattan,

	DiagonalManhattan,
	Euclidean,
	None
}
