/*
 * Builds a funnel corridor from a range of a node path into left and right point lists.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public interface IFunnelGraph {
	void BuildFunnelCorridor (List<Node> path, int sIndex, int eIndex, List<Vector3> left, List<Vector3> right);
	void AddPortal (Node n1, Node n2, List<Vector3> left, List<Vector3> right);
}
