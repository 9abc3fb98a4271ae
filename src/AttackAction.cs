/*
 * Runs one melee attack described by mAttackData. On entry it updates the attack damage, records
 * whether the hit was critical, stamps a new attack ID and starts the attack animation. Each
 * update turns the character toward the target or the stored direction until the first weapon's
 * damage turns on. It can then chain straight into a queued attack by swapping mAttackData with
 * mQueuedAttackData and running OnExit followed by OnEnter. OnExit turns off damage on every
 * weapon, hides the active trail and clears the queued flag.
 */
using UnityEngine;

public class AttackAction : BaseAction
{
    private const uint mUniqueAmiraID = 0xFEED0000;
    private uint mUniqueAttackID = 0;
    
    /// <summary>
    /// Nothing in this class sets this to true; a chained attack needs it set together with
    /// mQueuedAttackData. OnExit sets it back to false.
    /// </summary>
    public bool mQueuedAttackAdded = false;
    
    public class AttackData
    {
        public Vector3 mDirection;
        public Collider mTarget;
        public amiraController.Attack mAttack;
        public uint mAttackID;
        /// <summary>
        /// Compared with Time.time in OnUpdate, so a queued attack added more than 0.3 s earlier is
        /// dropped.
        /// </summary>
        public float mTimeAdded;
    }

    public AttackData mAttackData = new AttackData();
    public AttackData mQueuedAttackData = new AttackData();

    private WeaponController[] mWeaponControllers;
    private WeaponTrailManager mWeaponTrailManager;
    private bool mIsCritical;
    
	public AttackAction(amiraController controller, ActionManager manager)
        : base(controller, manager)
    {
        mPriority = ActionManager.ActionPriority.Attack;
        mId = ActionManager.ActionIds.Attack;
        Preemptable = false;
        // DamageActive and OnUpdate read only index 0, so the children must hold at least one
        // WeaponController.
        mWeaponControllers = mController.GetComponentsInChildren<WeaponController>();
        mWeaponTrailManager = mController.GetComponentInChildren<WeaponTrailManager>();
    }

    public bool DamageActive
    {
        get { return mWeaponControllers[0].DamageActive; }
    }
    
    public bool IsCritical
    {
        get { return mIsCritical; }
    }

    protected override void OnEnter()
    {
        base.OnEnter();
        
        if (mController.UpdateAttackDamage(mAttackData.mAttack.Type) == true)
        {
            mIsCritical = true;
        }
        else
        {
            mIsCritical = false;            
        }
        
        // Keeps the counter's low 16 bits under the fixed high bits of mUniqueAmiraID. For
        // example, the first attack gets 0xFEED0001, and after 65536 attacks the low half wraps
        // back to 0000.
        mAttackData.mAttackID = ((++mUniqueAttackID) & 0xFFFF)  | mUniqueAmiraID;
        CrossFadeAnimation(mAttackData.mAttack.AnimationId);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if( !mWeaponControllers[0].DamageActive )
        {
            if( mAttackData.mTarget != null && mAttackData.mTarget.enabled )
            {                
                mController.FaceDirection( mController.GetDirectionFromPositionXZ( mAttackData.mTarget.transform.position ), Time.deltaTime * 8.0f );
            }
            else
            {
                mController.FaceDirection(mAttackData.mDirection, 1.0f );
            }
        }        
        
        // Example: an attack queued at Time.time 10.0 and checked at 10.25 is chained, but one
        // checked at 10.35 is not.
        if (mInterruptable == true && mInterruptType == BaseAction.eInterruptType.kEqual && mQueuedAttackAdded == true && Time.time - mQueuedAttackData.mTimeAdded <= 0.3f)
        {
            AttackData temp = mAttackData;
            mAttackData = mQueuedAttackData;
            mQueuedAttackData = temp;
            
            // OnExit clears mQueuedAttackAdded, so the old attack now sitting in the queued slot
            // is never chained again. OnEnter then gives the swapped-in attack a fresh ID.
            OnExit();
            OnEnter();
        }
    }

    protected override void OnExit()
    {
        base.OnExit();
        
        for( int i = 0; i < mWeaponControllers.Length; i++)
            mWeaponControllers[i].DamageActive = false;
        
        mWeaponTrailManager.DeactivateActiveTrail();
        mQueuedAttackAdded = false;
        
        StopCurrentAnimation();
    }
}
