/*
 * Steers an agent along A* Pathfinding Project paths. The owner sets CurrentPosition and
 * GoalPosition, calls Update each frame and moves along the flat unit direction it returns. Paths
 * come from the owner's Seeker and arrive asynchronously through OnComputedPath. With
 * AutoUpdatePath on, a new path is requested once the path age passes PathUpdateInterval. Stuck
 * detection combines a count of frames with no movement and a sliding window of distances to the
 * current waypoint.
 */
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class PathNavigator
{
	private bool mAutoUpdatePath = true;

	private float mPathUpdateInterval = 0.5f;

	private float mWaypointThreshold = 1f;

	private const int mNumWaypointDistanceSlots = 10;

	private int mPositionUnchangedFramesMax = 10;

	private float mIsStuckThreshold = 0.05f;

	private Vector3 mPreviousPosition;

	private Vector3 mCurrentPosition;

	private Vector3 mGoalPosition;

	private bool mGoalPositionChanged;

	private Seeker mPathSeeker;

	private int mPositionUnchangedFramesCount;

	private Path mNavPath;

	private float mPathTime;

	private int mWaypointIndex;

	private bool mArrivedAtGoal;

	private bool mIsStuck;

	/// <summary>
	/// Sliding window of the last 10 distances to the current waypoint, oldest first;
	/// mNumWaypointDistances counts the filled entries.
	/// </summary>
	private float[] mNextWaypointDistances = new float[mNumWaypointDistanceSlots];

	private int mNumWaypointDistances;

	public bool ArrivedAtGoal
	{
		get
		{
			return mArrivedAtGoal;
		}
	}

	public bool AutoUpdatePath
	{
		get
		{
			return mAutoUpdatePath;
		}
		set
		{
			mAutoUpdatePath = value;
		}
	}

	public Vector3 CurrentPosition
	{
		get
		{
			return mCurrentPosition;
		}
		set
		{
			mPreviousPosition = mCurrentPosition;
			mCurrentPosition = value;
			float sqrMagnitude = (mPreviousPosition - mCurrentPosition).sqrMagnitude;
			// A move under about 0.03 units (squared 0.001) counts as unchanged. Setting the same
			// value, as Update does, always adds one.
			mPositionUnchangedFramesCount = ((!(sqrMagnitude < 0.001f)) ? 0 : (++mPositionUnchangedFramesCount));
		}
	}

	public Vector3 GoalPosition
	{
		get
		{
			return mGoalPosition;
		}
		set
		{
			mGoalPosition = value;
		}
	}

	public bool HasPath
	{
		get
		{
			return mNavPath != null;
		}
	}

	public bool IsStuck
	{
		get
		{
			// Reading this property has a side effect: a true result resets the unchanged-frame
			// counter.
			if (mPositionUnchangedFramesCount >= mPositionUnchangedFramesMax || mIsStuck)
			{
				mPositionUnchangedFramesCount = 0;
				return true;
			}
			return false;
		}
	}

	public Seeker PathSeeker
	{
		get
		{
			return mPathSeeker;
		}
	}

	public float PathUpdateInterval
	{
		get
		{
			return mPathUpdateInterval;
		}
		set
		{
			mPathUpdateInterval = value;
		}
	}

	public float WaypointThreshold
	{
		get
		{
			return mWaypointThreshold;
		}
		set
		{
			mWaypointThreshold = value;
		}
	}

	public PathNavigator(MonoBehaviour behavior, float waypointThreshold)
	{
		mPathSeeker = behavior.GetComponent<Seeker>();
		if (mPathSeeker == null)
		{
			Debug.Log("Error initializing Path Navigator: Missing Seeker Component!");
		}
		// Paths requested through this Seeker are delivered to OnComputedPath.
		mPathSeeker.pathCallback += OnComputedPath;
		mWaypointThreshold = waypointThreshold;
		ResetWaypointTracking();
	}

	public void Destroy()
	{
		EndPath();
		mPathSeeker = null;
	}

	public void StartPath()
	{
		EndPath();
		RequestNewPath();
	}

	public void EndPath()
	{
		ClearPath();
		mArrivedAtGoal = false;
	}

	public Vector3 Update()
	{
		Vector3 direction = Vector3.zero;
		// These self-assignments go through the setters, so each Update adds one unchanged frame
		// unless the owner moved the agent since.
		CurrentPosition = mCurrentPosition;
		GoalPosition = mGoalPosition;
		UpdatePath();
		if (mNavPath != null)
		{
			List<Vector3> vectorPath = mNavPath.vectorPath;
			if (vectorPath != null)
			{
				Vector3 waypoint = vectorPath[mWaypointIndex];
				float distance = Vector3.Distance(mCurrentPosition, waypoint);
				// Advances at most one waypoint per call and restarts the distance window for the
				// new target.
				if (distance <= mWaypointThreshold)
				{
					mWaypointIndex++;
					ResetWaypointTracking();
					if (mWaypointIndex < vectorPath.Count)
					{
						waypoint = vectorPath[mWaypointIndex];
					}
				}
				if (mWaypointIndex >= vectorPath.Count)
				{
					mArrivedAtGoal = true;
					ClearPath();
				}
				else
				{
					direction = waypoint - mCurrentPosition;
					// Flattening before Normalize keeps the direction horizontal; a zero vector
					// stays zero.
					direction.y = 0f;
					direction.Normalize();
					UpdateWaypointTracking();
				}
			}
			else if (!mAutoUpdatePath && mPathTime > mPathUpdateInterval)
			{
				mIsStuck = true;
			}
		}
		return direction;
	}

	private void UpdateWaypointTracking()
	{
		if (mNavPath != null)
		{
			// When the window is full, everything shifts left to drop the oldest distance before
			// the newest is written to the last slot.
			if (mNumWaypointDistances == mNumWaypointDistanceSlots)
			{
				for (int i = 0; i < mNumWaypointDistanceSlots - 1; i++)
				{
					mNextWaypointDistances[i] = mNextWaypointDistances[i + 1];
				}
			}
			List<Vector3> vectorPath = mNavPath.vectorPath;
			if (vectorPath != null)
			{
				Vector3 waypoint = vectorPath[mWaypointIndex];
				float distance = Vector3.Distance(mCurrentPosition, waypoint);
				if (mNumWaypointDistances < mNumWaypointDistanceSlots)
				{
					mNumWaypointDistances++;
				}
				mNextWaypointDistances[mNumWaypointDistances - 1] = distance;
			}
			if (mNumWaypointDistances == mNumWaypointDistanceSlots)
			{
				// Stuck when 10 samples show less than 0.05 of progress; for example 4.02 down to
				// 4.00 differs by 0.02.
				if (Mathf.Abs(mNextWaypointDistances[0] - mNextWaypointDistances[mNumWaypointDistanceSlots - 1]) < mIsStuckThreshold)
				{
					mIsStuck = true;
				}
			}
		}
	}

	private void ClearPath()
	{
		mNavPath = null;
		mPathTime = 0f;
		mWaypointIndex = 0;
		ResetWaypointTracking();
	}

	private void UpdatePath()
	{
		mPathTime += Time.deltaTime;
		// RequestNewPath clears the path and resets mPathTime, so with the default 0.5 s a request
		// goes out about every half second.
		if (mAutoUpdatePath && mPathTime > mPathUpdateInterval)
		{
			RequestNewPath();
		}
	}

	private void RequestNewPath()
	{
		if (mPathSeeker != null && AstarPath.active != null)
		{
			// Clearing first means HasPath stays false until OnComputedPath delivers the result.
			ClearPath();
			mPathSeeker.StartPath(mCurrentPosition, mGoalPosition);
		}
	}

	public void OnComputedPath(Path path)
	{
		// A null seeker, as after Destroy, makes late callbacks do nothing.
		if (!(mPathSeeker != null))
		{
			return;
		}
		if (!path.error)
		{
			mNavPath = path;
			mPathTime = 0f;
			mWaypointIndex = 0;
			mArrivedAtGoal = false;
			ResetWaypointTracking();
			return;
		}
		if (AstarPath.active != null)
		{
			Debug.Log("Path error: " + path.errorLog);
		}
		// A failed path marks the agent stuck so the owner can react.
		mIsStuck = true;
	}

	private void ResetWaypointTracking()
	{
		mIsStuck = false;
		mNumWaypointDistances = 0;
		for (int i = 0; i < 10; i++)
		{
			mNextWaypointDistances[i] = 0f;
		}
	}
}
