using UnityEngine;
using Pathfinding;

/// <summary>
/// A value type, so copies share the same verts arrays, since arrays are references.
/// </summary>
public struct VoxelContour {
	/** Number of vertices */
	public int nverts;
	
	/** Vertex coordinates */
	public int[] verts;
	
	public int[] rverts;
	
	/** Region ID */
	public int reg;
	
	/** Area ID */
	public int area;
}

/** Mesh generated for navmesh generation. Consists of Int3 vertices and triangles */
public struct VoxelMesh
{
	public Int3[] verts;
	public int[] tris;
}
