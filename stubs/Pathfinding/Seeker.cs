// Stand-in (not the real library): the A* pathfinding library's Seeker, AstarPath and Path. With no navigation graph
// (no scene), the path found is the straight one from start to end, delivered a frame after the request as the library does.
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

namespace Pathfinding
{
	public class Path
	{
		public bool error;
		public string errorLog = "";
		public List<Vector3> vectorPath;
	}
}

// The scene's pathfinding object: paths are only computed while one is alive.
public class AstarPath : MonoBehaviour
{
	public static AstarPath active;

	void Awake() { active = this; }
	void OnDestroy() { if (active == this) active = null; }
}

public class Seeker : MonoBehaviour
{
	public OnPathDelegate pathCallback;
	Path mPending;

	// A newer request replaces one still pending: only the latest path calls back.
	public Path StartPath(Vector3 start, Vector3 end)
	{
		mPending = null;
		if (AstarPath.active == null)
		{
			Debug.LogError("There is no AstarPath object in the scene");
			return null;
		}
		var path = new Path { vectorPath = new List<Vector3> { start, end } };
		mPending = path;
		StartCoroutine(Deliver(path));
		return path;
	}

	IEnumerator Deliver(Path path)
	{
		yield return null;
		// Dropped when a newer request replaced it or the pathfinding object went meanwhile.
		if (path != mPending || AstarPath.active == null) yield break;
		mPending = null;
		if (pathCallback != null) pathCallback(path);
	}
}
