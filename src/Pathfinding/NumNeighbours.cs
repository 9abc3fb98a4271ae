using UnityEngine;

namespace Pathfinding {
	/** Type of neighbours for a node in a 2D grid */
	public enum NumNeighbours {
		/// <summary>
		/// Four uses orthogonal neighbours only; Eight adds the diagonals.
		/// </summary>
		Four,	
		Eight
	}
}
