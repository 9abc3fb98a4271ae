// Stand-in engine (not the real engine): terrains hold their data and place; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
	public sealed class TerrainData : Object
	{
		public Vector3 size { get; set; }
	}

	public sealed class Terrain : Behaviour
	{
		public TerrainData terrainData;
		// The first enabled terrain on an active object (none in a world that has none).
		public static Terrain activeTerrain
		{
			get { return FindObjectsOfType<Terrain>().FirstOrDefault(t => t.enabled); }
		}
		public Vector3 GetPosition() { return transform.position; }
	}
}
