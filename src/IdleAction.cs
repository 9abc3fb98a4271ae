/*
 * Loops IDLE, except in the dragon mini-game, and counts the seconds spent idle. After
 * mSpecialIdleStartTime seconds it plays IDLE_SWORD_TWIRL once. When that clip ends,
 * OnAnimationEnd goes back to the loop and restarts the count. In the boss-battle camera it also
 * faces along the camera each frame.
 */
using UnityEngine;

public class IdleAction : BaseAction
{
    
    /// <summary>
    /// Seconds of idling before the twirl, measured with Time.deltaTime.
    /// </summary>
    private float mSpecialIdleStartTime = 15.0f;
    private bool mSpecialIdleStarted;
    private float mSpecialIdleTimeLapsed;
    private WeaponTrailManager mWeaponTrailManager;
  
    
	public IdleAction(amiraController controller, ActionManager manager)
        : base(controller, manager)
    {
        mId = ActionManager.ActionIds.Idle;
        mPriority = ActionManager.ActionPriority.Idle;
        Preemptable = false;

        mWeaponTrailManager = mController.GetComponentInChildren<WeaponTrailManager>();
    }
	
    protected override void OnEnter()
    {
        base.OnEnter();
        if( !Onslaught.Instance.ActiveChapter.IsDragonMiniGame )
        {
            CrossFadeAnimation("IDLE", WrapMode.Loop);
        }
        mSpecialIdleStarted = false;
        mSpecialIdleTimeLapsed = 0.0f;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        
        if (mCameraScript != null && mCameraScript.CameraType == CameraFollow.eCameraType.kBossBattle)
            mController.FaceDirection(Camera.main.transform.forward);

        mSpecialIdleTimeLapsed += Time.deltaTime;
        
        // The flag stops the twirl from being restarted on every frame while it plays, because the
        // timer keeps growing in the meantime.
        if (mSpecialIdleTimeLapsed > mSpecialIdleStartTime && mSpecialIdleStarted == false)
        {
            CrossFadeAnimation("IDLE_SWORD_TWIRL");
            mSpecialIdleStarted = true;
        }
    }
    
    protected override void OnExit()
    {
        base.OnExit();
        // Runs on every exit, whether or not the twirl played.
        mWeaponTrailManager.DeactivateActiveTrail();
    }
	
	protected override void OnAnimationEnd(string animationId)
    {
        if (animationId == "IDLE_SWORD_TWIRL")
        {
            CrossFadeAnimation("IDLE", WrapMode.Loop);
            // Resetting both values makes the next twirl wait another full 15 seconds.
            mSpecialIdleStarted = false;
            mSpecialIdleTimeLapsed = 0.0f;
        }
    }
}
