using UnityEngine;
using Pathfinding;

namespace Pathfinding {
	/// <summary>
	/// Both members are settable, so callers may replace the vertex array or the tree.
	/// </summary>
	public interface INavmesh
	{
		
		/** Vertices in the graph. */
		Int3[] vertices { get; set; }
		
		/** Bounding box tree for quickly finding a triangle in a graph which contains a particular point */
		BBTree bbTree { get; set; }
	}
}
