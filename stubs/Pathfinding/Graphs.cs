// Stand-in (not the real library): the A* pathfinding library's graph types that the library fragments in src/ name, declared only.
namespace Pathfinding
{
	public class Node { }
	public abstract class NavGraph { }
	public class AstarSerializer { }
	public struct Int3 { }
	public class BBTree { }
	public class GraphUpdateObject { }
	public struct GraphHitInfo { }
}
