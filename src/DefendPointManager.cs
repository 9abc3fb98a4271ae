/*
 * Holds which child DefendablePoint the player last entered, together with the one active before
 * it. On start it looks up the player and its child defend points, logging an error if either is
 * missing.
 */
using UnityEngine;

public class DefendPointManager : MonoBehaviour 
{
	private GameObject mPlayerGo = null;
	private DefendablePoint[] mDefendPoints = null;
	private DefendablePoint mPrevActiveDefendPoint = null;
	private DefendablePoint mActiveDefendPoint = null;
	
	protected DefendablePoint PrevActiveDefendPoint
	{
		get
		{
			return mPrevActiveDefendPoint;	
		}
	}
	
	public DefendablePoint ActiveDefendPoint
	{
		get
		{
			return mActiveDefendPoint;	
		}
		set
		{
			// The old value moves to PrevActiveDefendPoint, even when the same point is set again.
			mPrevActiveDefendPoint	= mActiveDefendPoint;
			mActiveDefendPoint 		= value;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		mPlayerGo = GameObject.FindGameObjectWithTag("Player");
		if(mPlayerGo == null)
		{
			Debug.LogError("Played gameobject not found!");
		}
		
		mDefendPoints = GetComponentsInChildren<DefendablePoint>();
		if(mDefendPoints.Length == 0)
		{
			Debug.LogError("Defend points not found!");
		}
	}
	
	public void Reset()
	{
	}
}
