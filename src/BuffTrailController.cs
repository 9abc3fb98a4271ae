/*
 * Moves a buff trail effect toward an enemy controller. FlyToTarget records the start point, sets
 * the particle emit time to the fly duration and activates the effect. Each OnUpdate then lerps
 * from the start toward the target's current position. Flying stops only on deactivation.
 */
using UnityEngine;

public class BuffTrailController : effectInstanceManager 
{
    private bool					mIsFlying;
    private float					mFlyTime;
    private float					mFlyDuration                = 1.0f;
    private Vector3					mStartPosition;
    private enemyController         mTargetController;

    public float FlyDuration
    {
        get { return mFlyDuration; }
        set { mFlyDuration = value; }
    }

    public enemyController TargetController
    {
        get { return mTargetController; }
        set { mTargetController = value; }
    }
	
	public void FlyToTarget()
	{
		mIsFlying = true;
        mFlyTime = 0.0f;
        mStartPosition = transform.position;
        mLegacyParticleEmitDuration = mFlyDuration;
        Activate(false);
	}

    protected override void OnAwake()
    {
        base.OnAwake();
        mIsFlying = false;
        mFlyTime = 0.0f;
        // Awake resets FlyDuration to 1 and clears TargetController, so earlier assignments are
        // overwritten.
        mFlyDuration = 1.0f;
        mStartPosition = Vector3.zero;
        mTargetController = null;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate() ;

        if (mIsFlying)
        {
            mFlyTime += Time.deltaTime;

            if (mTargetController != null)
            {
                // Lerp clamps the fraction. With a 1 second duration the trail is a quarter of the
                // way there after 0.25 s, and it follows the target once it arrives.
                float percent = mFlyTime / mFlyDuration;
                Vector3 targetPos = mTargetController.GetPosition();
                Vector3 pos = Vector3.Lerp(mStartPosition, targetPos, percent);
                transform.position = pos;
            }
        }
    }

    protected override void OnActivate()
    {
        base.OnActivate();
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        mIsFlying = false;
    }
}
