/*
 * Moves one freeze projectile along the ground from a start point toward a target transform,
 * following a path from PathNavigator, and damages the target on arrival. A controller sets it up
 * through the properties, then activates it directly or through ActivateDelayed. OnActivate resets
 * the position and starts the path, and OnUpdate advances it every frame. The projectile
 * deactivates itself when it hits, when the target rises too far above the ground, when the
 * navigator reports it stuck, or when no Floor or Wall lies beneath it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PetriFreezeEffectController : effectInstanceManager 
{
	//Constant settings
	private static class SoundEffectBags
	{
		public static string[] HitSounds = new string[] { "sfx_ChainSpark_Hit_1", "sfx_ChainSpark_Hit_2" };
	}
	
	//Local
	const float mkCollisionSqDist = 0.1f;
	private Transform 	mOriginTransform;
	private Transform 	mTargetTransform;
	private float 		mStartDelayInSec;
	
	private Transform	mTransform;
	private CharacterController mCharController;
	private float 		mFreezeTime;
	public float 		mTransitionSpeed = 10.0f;
	private float 		mAttackDamage = 75.0f;
    private bool mIsBoss = false;

    // Update Frame Function References (Runtime Optimization)
    private Vector3 mStartPosition = Vector3.zero;
    private Vector3 mCurrPosition = Vector3.zero;
    private bool mHidden = false;

    // Private Pathfinding
    private PathNavigator mNavigator;
    private LayerMask mLayerMask;
    private float mGiveUpIfEnemyAboveY = 1.0f;
    Vector3 mTestPosition = Vector2.zero;
    public Transform OriginTransform
	{
		get { return mOriginTransform; }
		// The start position is captured when the origin is assigned, not at activation, so a
		// delayed start still launches from where the origin was at assignment.
		set { mOriginTransform = value; mStartPosition = mOriginTransform.position; }
	}
	
	public Transform TargetTransform
	{
		get { return mTargetTransform; }
		set { mTargetTransform = value; }
	}
	
	public float StartDelayInSec
	{
		get { return mStartDelayInSec; }
		set { mStartDelayInSec = value; }
	}
	
	public float TransitionSpeed
	{
		get { return mTransitionSpeed; }
		set { mTransitionSpeed = value; }
	}
	
	public float TimeToCompleteInSec
	{
		// Inverse of the speed: the default 10 gives 0.1.
		get { return ( 1.0f / mTransitionSpeed ); }
	}
	
	public float AttackDamage
	{
		get { return mAttackDamage; }
		set { mAttackDamage = value; }
	}

	public CharacterController Controller
	{
		get { return mCharController; }
		set { mCharController = value; }
	}
	
	public float FreezeTime
	{
		get { return mFreezeTime; }
		set { mFreezeTime = value; }
	}
	
	public float GiveUpY
	{
		get { return mGiveUpIfEnemyAboveY; }
		set { mGiveUpIfEnemyAboveY = value; }
	}

    public bool IsBoss
    {
        get { return mIsBoss; }
        set { mIsBoss = value; }
    }

    protected override void OnAwake()
	{
		base.OnAwake();
		mTransform = transform;
		
		// Floor and Wall layers, used by the ground check in OnUpdate.
		mLayerMask = (1 << LayerMask.NameToLayer("Floor")) + (1 << LayerMask.NameToLayer("Wall"));
		mNavigator = new PathNavigator(this, 1.0f);
	}
	
	protected override void OnActivate()
	{
		base.OnActivate();
		
		if ( mOriginTransform == null || mTargetTransform == null )
		{
			Debug.LogError("Trasforms not set!");
			return;
		}

        // If the target is already deactivated
		if ( mTargetTransform.gameObject.activeSelf == false )
		{
			Deactivate();
		}

        // Reset Current Position
		mCurrPosition = mStartPosition;
        // The projectile travels in the y = 0 plane.
        mCurrPosition.y = 0.0f; //Clamp height;
        mTransform.position = mCurrPosition;
        mHidden = false;

        // Update Pathfinding
        mNavigator.CurrentPosition = mCurrPosition;
        mNavigator.GoalPosition = mTargetTransform.position;
        mNavigator.AutoUpdatePath = true;
        mNavigator.StartPath();
	}
	
	public IEnumerator ActivateDelayed()
	{
		// Waits the configured delay, then activates exactly as a direct Activate call would.
		yield return new WaitForSeconds( mStartDelayInSec );
		
		Activate(true);
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();

        // Already hit and hidden?
        if ( mHidden )
        {
            return;
        }

        // Update Pathfinding
        mNavigator.CurrentPosition = mCurrPosition;
        mNavigator.GoalPosition = mTargetTransform.position;
        Vector3 currDir = mNavigator.Update();
		
		// The navigator's direction is scaled by speed and frame time; at the default speed of 10
		// and with a unit-length direction, this covers 10 units per second.
		mCurrPosition += currDir * mTransitionSpeed * Time.deltaTime;
        mCurrPosition.y = 0.0f;
        mTransform.position = mCurrPosition;
		
		if ( mNavigator.ArrivedAtGoal )
		{
			//Hit  the target
			damageParams parameters;
            parameters = new damageParams();
            // Bosses take the configured attack damage; other targets receive the freeze time as
            // the damage amount.
            if (mIsBoss)
            {
                parameters.mDamageAmount = mAttackDamage;
            }
            else 
            {
                parameters.mDamageAmount = mFreezeTime;
            }
            parameters.mDamageFlags = 67584u;
            parameters.mDamageDirection = currDir.normalized;

            // Hit the target
            mHidden = true;
            mCurrPosition = mTargetTransform.position;
            mCurrPosition.y = 0.0f;
            mTransform.position = mCurrPosition;
			mTargetTransform.SendMessageUpwards("DamageMessage", parameters, SendMessageOptions.DontRequireReceiver);
            Deactivate();
		}
		
		//We are tracking on y axis difference
		if ( mCharController != null )
		{
			// Target height above the ground plane. With the default GiveUpY of 1, a target at y =
			// 1 or higher ends the projectile, but only when a controller was supplied.
			float dist = mTargetTransform.transform.position.y - mCurrPosition.y;
			if ( dist >= mGiveUpIfEnemyAboveY )
			{
                mHidden = true;
                Deactivate();
            }
		}

        // Detect collision & delete petri-freeze if it is colliding with a wall
        if (mNavigator.IsStuck)
        {
            mHidden = true;
            Deactivate();
        }
        else 
        {
            mTestPosition = mCurrPosition;
            mTestPosition.y = 0.5f;
            // The ray starts 0.5 above the projectile and looks for Floor or Wall anywhere below;
            // no hit means the projectile has left the walkable area.
            Ray ray_ = new Ray(mTestPosition, Vector3.down);
            RaycastHit rayResult_;
            if (Physics.Raycast(ray_, out rayResult_, Mathf.Infinity, mLayerMask) == false)
            {
                Deactivate();
            }
        }
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
}
