/*
 * Marks a point as active when any collider enters its trigger and reports itself to the
 * DefendPointManager on its parent. It also sorts positions into nested danger, warning and
 * suspicious rings by distance. The ring tests compare squared distances against squared radii, so
 * each boundary belongs to the inner ring, and the rings only split cleanly when radii grow from
 * danger to suspicious.
 */
using UnityEngine;

public class DefendablePoint : MonoBehaviour 
{
	[System.Serializable]	
	public class AreaDescription
	{
		public float 	mRadius;
		public Color	mColor;
	}
	
	public AreaDescription 	mDangerArea;
	public AreaDescription	mWarningArea;
	public AreaDescription	mSuspiciousArea;
	public int				mOrder;
	
    private bool 			mIsActive = false;
	private DefendPointManager mDefendPointManager = null;
	
	public bool IsActive
	{
		get
		{
			return mIsActive;	
		}
	}

	
	public int Order
	{
		get
		{
			return mOrder;	
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// The manager must be on the direct parent; OnTriggerEnter uses it without a null check.
		mDefendPointManager = transform.parent.GetComponent<DefendPointManager>();	
		if(mDefendPointManager == null)
		{
			Debug.LogError("Could not find a DefendPointManager component on the parent gameobject!");
			return;
		}
	}
	
	public void OnTriggerEnter(Collider collider)
	{	
		mIsActive 						= true;
		mDefendPointManager.ActiveDefendPoint 	= this;
	}
	
	
	/// <summary>
	/// Exiting clears mIsActive only; the manager keeps this as its active point until another
	/// point is entered.
	/// </summary>
	public void OnTriggerExit(Collider collider)
	{
		mIsActive = false;
	}
	
	void OnDrawGizmosSelected() 
	{
		// ignore editor instances where there's nothing to gizmo
		if (transform) 
		{
			Gizmos.color = mDangerArea.mColor;
			Gizmos.DrawWireSphere(transform.position, mDangerArea.mRadius);
			
			Gizmos.color = mWarningArea.mColor;
			Gizmos.DrawWireSphere(transform.position, mWarningArea.mRadius);
			
			Gizmos.color = mSuspiciousArea.mColor;
			Gizmos.DrawWireSphere(transform.position, mSuspiciousArea.mRadius);
		}
	}
	
	public bool IsTargetInsideDangerArea(Vector3 position)
	{
		float sqrDistance = (position - transform.position).sqrMagnitude;
		if(sqrDistance <= mDangerArea.mRadius * mDangerArea.mRadius)
		{
			return true;
		}
		
		return false;
	}
	
	public bool IsTargetInsideWarningArea(Vector3 position)
	{
		float sqrDistance = (position - transform.position).sqrMagnitude;
		// With danger 5 and warning 10, a point 7 away gives 49, above 25 and at most 100, so this
		// returns true while the danger test returns false.
		if(sqrDistance > mDangerArea.mRadius * mDangerArea.mRadius &&
			sqrDistance <= mWarningArea.mRadius * mWarningArea.mRadius)
		{
			return true;
		}
		
		return false;
	}

	public bool IsTargetInsideSuspiciousArea(Vector3 position)
	{
		float sqrDistance = (position - transform.position).sqrMagnitude;
		if(sqrDistance > mWarningArea.mRadius * mWarningArea.mRadius &&
			sqrDistance <= mSuspiciousArea.mRadius * mSuspiciousArea.mRadius)
		{
			return true;
		}
		
		return false;
	}

	public bool IsTargetOutsideDefendableArea(Vector3 position)
	{
		float sqrDistance = (position - transform.position).sqrMagnitude;
		if(sqrDistance > mSuspiciousArea.mRadius * mSuspiciousArea.mRadius)
		{
			return true;
		}
		
		return false;
	}
}
