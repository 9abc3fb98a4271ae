/*
 * Graphs that can update an area from an update object.
 */
namespace Pathfinding {
	public interface IUpdatableGraph {
		void UpdateArea (GraphUpdateObject o);
	}
}
