/*
 * Named priority levels with explicit values: ReallyHigh 0, High 1, Normal 5, Low 8, ReallyLow 20.
 */
using UnityEngine;

namespace Pathfinding
{
	public enum NearestNodePriority {

		Normal = 5,
		
		ReallyHigh = 0,
		High = 1,
		Low = 8,
		
		ReallyLow = 20
	}
}
