/*
 * Callback signatures for nodes, graphs, paths, scans and parameterless events, plus one that
 * returns next target points.
 */
using UnityEngine;
using Pathfinding;

public delegate void NodeDelegate (Node node);

public delegate void OnGraphDelegate (NavGraph graph);

public delegate void OnPathDelegate (Path p);

public delegate void OnScanDelegate (AstarPath script);

public delegate void OnVoidDelegate ();

public delegate Vector3[] GetNextTargetDelegate (Path p, Vector3 currentPosition);
