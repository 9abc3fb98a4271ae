using UnityEngine;

namespace Pathfinding.RVO {
	/** Internal structure for holding a line. The line is described by a point and a direction. Internal use only */
	public struct Line {
		/// <summary>
		/// Point-and-direction form; nothing here keeps dir at unit length.
		/// </summary>
		public Vector2 point;
		public Vector2 dir;
	}
}
