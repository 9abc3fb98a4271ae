/** Value shown when drawing the graph for debugging */
public enum GraphDebugMode {
	Areas = 0,
	/// <summary>
	/// G, H and F are the A* cost so far, the heuristic estimate and their sum.
	/// </summary>
	G = 1,
	H = 2,
	F = 3,
	Penalty = 4,
	Connections = 5,
	Tags = 6
}
