/*
 * Defines a weak ground enemy. Static string tables name its sounds, animation clips and effects.
 * The controller body sets up health, gives feedback when a buff is applied and sends damage from
 * its weapon collider. Nested behavior-tree actions drive its entrance, idling, taunting, turning,
 * moving, attacking, reacting to hits and dying; each returns a fixed id from GetId and reports
 * its outcome by setting Status. Both attack actions take the squad's WeakAttacking flag in Enter
 * when CanWeakAttack allows and clear it in Exit. Hit reactions choose a clip from the damage
 * flags, and OnAnimationEnd chains knockdown clips into recover or death by comparing clip names.
 */
using System;
using UnityEngine;

public class BrimSoldierController : enemyGroundController
{
	/// <summary>
	/// Sound cue names grouped so that one entry can be picked at random. Buff, Taunt, CriticalHit
	/// and the two petrify bags each hold a single name.
	/// </summary>
	public static class SoundEffectBags
	{
        public static string[] Death = new string[]{ "sfx_brimsoldier_die_1",
													 "sfx_brimsoldier_die_2",
													 "sfx_brimsoldier_die_3"};
        public static string[] Hurt = new string[]{	 "sfx_brimsoldier_hurt_1",
													 "sfx_brimsoldier_hurt_2",
													 "sfx_brimsoldier_hurt_3",
													 "sfx_brimsoldier_hurt_4"};
        public static string[] HitNorm = new string[]{"sfx_blade_bodyhit1",
													 "sfx_blade_bodyhit2",
													 "sfx_blade_bodyhit3",
													 "sfx_blade_bodyhit4"};
        public static string[] HitStrong = new string[]{"sfx_heavyblade_bodyhit1",
													 "sfx_heavyblade_bodyhit2"};
        public static string[] Taunt = new string[]{ "sfx_brimsoldier_introgrowl" } ;
		public static string[] Attack = new string[]{"sfx_brimsoldier_attack_1",
													 "sfx_brimsoldier_attack_2",
													 "sfx_brimsoldier_attack_3"};		
        public static string[] CriticalHit = new string[]{ "sfx_criticalhit" };
        public static string[] Buff = new string[]{ "sfx_powerup" } ;
        public static string[] PetriFreeze = new string[]{ "sfx_petri_freeze" } ;
        public static string[] PetriShatter = new string[]{ "sfx_petri_freeze_break_out" } ;
    }
	
	/// <summary>
	/// Clip bags for random picks. KnockdownTossed holds the same string as
	/// AnimationIds.KnockdownGround, so OnAnimationEnd handles a tossed knockdown exactly like a
	/// ground knockdown.
	/// </summary>
	public static class AnimationBags 
 	{
        public static string[] KnockdownTossed = new string[]{"KNOCKDOWN_GROUND"}; 
        public static string[] Strafe = new string[]{"SIDESTEP_LEFT","SIDESTEP_RIGHT"};
        public static string[] ShortAttack = new string[]{"ATTACK_KNEE_BASH","ATTACK_TAIL_SWEEP","ATTACK_TAIL_UPSWIPE"};      
        public static string[] LongAttack = new string[]{"ATTACK_SINGLE_BOMB_TOSS","ATTACK_DOUBLE_BOMB_TOSS"};   
        public static string[] Taunt = new string[]{"TAUNT"};    	
	}
	 
	public static class AnimationIds
	{
        public const string AttackSingleBomb   	     = "ATTACK_SINGLE_BOMB_TOSS";
        public const string AttackDoubleBombToss     = "ATTACK_DOUBLE_BOMB_TOSS";
        public const string AttackTailSweep  		 = "ATTACK_TAIL_SWEEP";
        public const string AttackTailUpSwipe	     = "ATTACK_TAIL_UPSWIPE";
        public const string AttackKneeBash     	     = "ATTACK_KNEE_BASH";

        public const string KnockdownGround          = "KNOCKDOWN_GROUND"; 
        /// <summary>
        /// Every recover constant resolves to KNOCKDOWN_RECOVER and every death constant to
        /// KNOCKDOWN_DEATH, so all four knockdown kinds share one recover clip and one death clip.
        /// Because OnAnimationEnd compares by string, the end of either shared clip reaches its
        /// final branch.
        /// </summary>
        public const string KnockdownGroundRecover   = "KNOCKDOWN_RECOVER"; 
        public const string KnockdownGroundDeath     = "KNOCKDOWN_DEATH"; 

        public const string KnockdownAirFlop         = "KNOCKDOWN_AIRFLOP"; 
        public const string KnockdownAirFlopRecover  = "KNOCKDOWN_RECOVER"; 
        public const string KnockdownAirFlopDeath    = "KNOCKDOWN_DEATH"; 

        public const string KnockdownAirToss         = "KNOCKDOWN_AIRFLOP_TOSSED"; 
        public const string KnockdownAirTossRecover  = "KNOCKDOWN_RECOVER"; 
        public const string KnockdownAirTossDeath    = "KNOCKDOWN_DEATH"; 

        public const string KnockdownGroundToss      = "KNOCKDOWN_TOSSED"; 
        public const string KnockdownGroundTossRecover = "KNOCKDOWN_RECOVER"; 
        public const string KnockdownGroundTossDeath = "KNOCKDOWN_DEATH"; 

		public const string HitLeft            	     = "TAKEDAMAGE_LEFT";
		public const string HitRight          	     = "TAKEDAMAGE_RIGHT";
		public const string Idle              	     = "IDLE";
		public const string Taunt           	     = "TAUNT";
		
		public const string Run             	     = "RUN";		
        public const string RunBack           	     = "RUN_BACKWARDS";	
		    
        public const string Walk              	     = "WALK";		
        public const string WalkBack          	     = "WALK_BACKWARDS";	
        public const string StrafeLeft        	     = "SIDESTEP_LEFT";		
        public const string StrafeRight       	     = "SIDESTEP_RIGHT";	
			
	    public const string TurnLeft          	     = "TURN_LEFT";		
		public const string TurnRight         	     = "TURN_RIGHT";
		
	}
	 
	/// <summary>
	/// Names passed to the effect manager's Emit and Stop. PetriFreeze and ElectricityHit are
	/// emitted by the special-start hooks of the hit action and stopped by the matching end hooks.
	/// </summary>
	public static class EffectIds
	{
        public const string ArmorBuffUp              = "ArmorBuffPowerUp";
        public const string AttackBuffUp             = "AttackBuffPowerUp";
        public const string FireHit                  = "EnemyTorched";
        public const string ElectricityHit           = "EnemyShocked";
        public const string Hit                      = "BloodSplatter";
		public const string PetriFreeze				 = "EnemyFrozen";
		public const string PetriShatter			 = "EnemyFrozenShatter";
	}
	
	/// <summary>
	/// Starts each instance at full MaxHealth and tags its enemy type as Weak.
	/// </summary>
	protected override void OnAwake()
    {
		Health = MaxHealth;
		mType = EnemyType.Weak;
	}
	
	protected override void OnReset()
	{
		base.OnReset();
	}

    // Decides whether to send a damage message to an area hit by the damage collider
    public void WeaponDamageMessage(Collider collider) 
    {
        // A hit reported on the soldier's own damage collider is ignored, so the weapon never
        // damages itself.
        if(collider != DamageCollider)
        {
            // A collider tagged Player is always damaged. When perception reports the current
            // target as the same species, any other collider is damaged too.
            if(collider.CompareTag("Player") || mPerceptionController.Knowledge.TargetSameSpecies)
	        {
		        damageParams tDP = new damageParams();
		        tDP.mDamageAmount = AttackDamage;
                // Every outgoing hit carries strong and ground flags. If BrimSoldierHitAction
                // handles this combination in ProcessStandardAttack, it chooses KnockdownGround.
                tDP.mDamageFlags = (uint)(damageParams.kDamageFlagStrongAttack | damageParams.kDamageFlagGroundAttack);
                tDP.mDamageDirection = ModelTransform.forward;
                        
		        // SendMessageUpwards calls DamageMessage on the hit object and its parents.
		        // DontRequireReceiver prevents an error when no object in that chain has the
		        // method.
		        collider.gameObject.SendMessageUpwards("DamageMessage",tDP,SendMessageOptions.DontRequireReceiver);
		    }
        }   
    }

    // StateMachine overrides

    protected override void OnArmorBuffApplied()
    {
        // Reads index 0 of the one-entry Buff bag, so both buff hooks play the same power-up cue
        // and differ only in the effect they emit.
        mAudioManager.PlayOneShot( SoundEffectBags.Buff[0] ) ;
        mEffectManager.Emit(EffectIds.ArmorBuffUp, false);
    }

    protected override void OnAttackBuffApplied()
    {
        mAudioManager.PlayOneShot( SoundEffectBags.Buff[0] ) ;
        mEffectManager.Emit(EffectIds.AttackBuffUp, false);
    }

	// Actions
	
	public sealed class BrimSoldierEntranceAction : GroundBaseAction
	{
        public const string mId = "BrimSoldierEntranceAction";
		private Vector3 mStartPosition;

	    /// <summary>
	    /// Bit mask for the layer named Wall, shared by the probe in Enter and the probe in Update.
	    /// It is computed once for each action instance.
	    /// </summary>
	    int mWallsMask = 1 << LayerMask.NameToLayer("Wall");
		
		public BrimSoldierEntranceAction(enemyController controller) : base (controller)
		{
		}
		
		public override string GetId()
		{
			return mId;
		}
		
		public override void Enter()
		{
			base.Enter();
            // Gravity stays off until Exit turns it back on.
            Controller.EnableGravity = false;
            // Probes at height 0.5 from a point 4 units ahead back to the soldier. If no wall lies
            // in that span, the status is set to kFailure.
            Vector3 wallCheckPos = new Vector3(Controller.GetPosition().x, 0.5f,Controller.GetPosition().z);
		    if(!Physics.Linecast(wallCheckPos + Controller.transform.forward*4f, wallCheckPos,mWallsMask))
		    {
		        Status = Talvavan.BehaviorTree.eStatus.kFailure;
		    }

			// The start point is kept so that Update can test whether a wall now lies between it
			// and the soldier.
			mStartPosition = Controller.transform.position;
			CrossFadeAnimation(AnimationIds.Run, WrapMode.Loop, 1, 0);
		}
		
		public override void Update()
		{
		    Controller.GoalSpeed = Controller.mRunSpeed;
            // Moves along the soldier's own forward with factor 1. Nothing steers here, so the run
            // is a straight line.
            Controller.Move(Controller.transform.forward,1f);
            // The probe runs from one controller radius behind the soldier back to the start
            // point. It first hits a wall once that point has crossed one, and that ends the
            // entrance with kSuccess. Until then the soldier keeps running forward on every
            // update.
            if(Physics.Linecast(Controller.transform.position - Controller.transform.forward * Controller.CharacterController.radius, mStartPosition ,mWallsMask))
            {
                Status = Talvavan.BehaviorTree.eStatus.kSuccess;
            }
        }

		public override void Exit()
		{
		    Controller.EnableGravity = true;
            // Marks the entrance as done in perception unconditionally, whatever Status was.
            mPerception.Knowledge.SpawnEntranceTransitioned = true;
			base.Exit();
		}
	}
	
	public sealed class BrimSoldierIdleAction : IdleAction
	{
        public const string mId = "BrimSoldierIdleAction";
        public BrimSoldierIdleAction(enemyController controller) : base (controller)
        {
            SetIdleAnimations(AnimationIds.Idle);
        }

        public override string GetId()
        {
            return mId;
        }
    }

    public sealed class BrimSoldierTauntAction : TauntAction
    {
        public const string mId = "BrimSoldierTauntAction";

        public BrimSoldierTauntAction( enemyController controller ) : base( controller )
        {
            // Hands the one-clip taunt bag and the one-cue growl bag to the base TauntAction.
            SetTauntAnimations(AnimationBags.Taunt);
            SetTauntSounds(SoundEffectBags.Taunt);
        }

        public override string GetId()
        {
            return mId;
        }
    }
	
	public sealed class BrimSoldierTurnTowardsTargetAction : TurnTowardsTargetAction
	{
		public const string mId = "BrimSoldierTurnTowardsTargetAction";
		
        public BrimSoldierTurnTowardsTargetAction( enemyController controller ) : base( controller )
        {
            SetTurnAnimations(AnimationIds.TurnLeft, AnimationIds.TurnRight);
        }
        
        public override string GetId()
        {
            return mId;
        }
    }
	
	public sealed class BrimSoldierRetreatAwayFromTargetAction : RetreatAwayFromTargetAction
	{
		public const string mId = "BrimSoldierRetreatAwayFromTargetAction";
		
		public BrimSoldierRetreatAwayFromTargetAction( enemyController controller ) : base( controller )
		{
		}
		
		public override string GetId()
		{
			return mId;
		}
		
		public override void	Enter()
		{
			base.Enter();
			// Loops the backward walk clip for the whole retreat. OnMove never changes the clip.
			CrossFadeAnimation(AnimationIds.WalkBack,WrapMode.Loop,1,0);
		}
		
		protected override void	OnMove( Vector3 direction )
		{
			Controller.GoalSpeed = Controller.mWalkSpeed;
			Vector3 delta = mGoalPosition - Controller.GetPosition();
			// The distance to the goal, clamped to the range 1 to 3, becomes Move's second
			// argument. A goal 0.4 units away gives 1, 2 units gives 2 and 5 units gives 3.
			float percent = Mathf.Clamp( delta.magnitude, 1.0f, 3.0f );
			Controller.Move(direction, percent);
		}
		
		protected override void	OnArrivedAtGoal()
		{
			// Within this class, reaching the goal sets kSuccess and OnStuck sets kFailure;
			// nothing else here sets Status.
			Status = Talvavan.BehaviorTree.eStatus.kSuccess;
		}

		protected override void	OnStuck()
		{
			Status = Talvavan.BehaviorTree.eStatus.kFailure;
		}
	}

    public sealed class BrimSoldierApproachTargetAction : ApproachTargetAction
    {
        public const string mId = "BrimSoldierApproachTargetAction";

        public BrimSoldierApproachTargetAction( enemyController controller ) : base( controller )
        {
        }

        public override string GetId()
        {
            return mId;
        }

        public override void Enter()
        {
            base.Enter();
            CrossFadeAnimation(AnimationIds.Run, WrapMode.Loop, 1, 0);
        }

        protected override void OnMove( Vector3 direction )
        {
            Controller.GoalSpeed = Controller.mRunSpeed;
            Vector3 delta = mCurrentGoalPosition - Controller.GetPosition();
            // Uses the same 1-to-3 clamp as the retreat, measured to mCurrentGoalPosition and at
            // run speed. A goal 10 units away still passes 3.
            float percent = Mathf.Clamp( delta.magnitude, 1.0f, 3.0f );
            Controller.Move( direction, percent );
        }

        protected override void OnArrivedAtGoal()
        {
            Status = Talvavan.BehaviorTree.eStatus.kSuccess;
        }

        protected override void OnStuck()
        {
            Status = Talvavan.BehaviorTree.eStatus.kFailure;
        }
    }
	
	public sealed class BrimSoldierGetIntoEngageFormationAction : GetIntoEngageFormationAction
	{
		public const string mId = "BrimSoldierGetIntoEngageFormationAction";

        public BrimSoldierGetIntoEngageFormationAction( enemyController controller ) : base( controller )
        {
            // Hands walk forward, walk back, strafe left and strafe right to the base action, in
            // that order.
            SetAnimations(AnimationIds.Walk, AnimationIds.WalkBack, AnimationIds.StrafeLeft, AnimationIds.StrafeRight);
        }

        public override string GetId()
        {
            return mId;
        }
    }
	
	public sealed class BrimSoldierSearchForTargetAction : SearchForTargetAction
	{
		public const string mId = "BrimSoldierSearchForTargetAction";

		public BrimSoldierSearchForTargetAction( enemyController controller ) : base( controller )
		{
			SetWalkAnimation(AnimationIds.Walk);
		}

		public override string GetId()
		{
			return mId;
		}
	}
	
	public sealed class AttackLongAction : AttackAction
	{
        /// <summary>
        /// The id string differs from the class name. Any lookup by GetId must use this value.
        /// </summary>
        public const string mId = "AttackGrenadeAction";

        /// <summary>
        /// Records whether Enter claimed the squad's WeakAttacking flag, so that Exit clears only a
        /// flag this action set.
        /// </summary>
        bool mAttackGrantedBySquad;

	    private string mAnimationId;

        private effectInstanceManager mGrenadeLEffectManager;
        private effectInstanceManager mGrenadeREffectManager;

        /// <summary>
        /// Bit mask for the Enemy layer. The sphere cast in Enter uses it to find other enemy
        /// bodies between the soldier and its target.
        /// </summary>
        private int mEnemyLayer = 1 << LayerMask.NameToLayer( "Enemy" );

        public AttackLongAction(enemyController controller) : base( controller )
        {
        }

        public override string GetId()
        {
            return mId;
        }

        public override void Enter()
        {
            base.Enter();
            // base.Enter may already have settled Status. Only a still-running action goes on to
            // check range and claim resources.
            if (Status != Talvavan.BehaviorTree.eStatus.kRunning)
            {
                return;
            }

            // abandon if target is too close or not on screen
            if (mPerception.Knowledge.TargetDistance < mPerception.mEngageDistance * 0.75 ||
                !Controller.IsOnScreen())
            {
                // With mEngageDistance at 8 the cutoff is 6, so a target 5 units away makes the
                // bomb toss fail.
                Status = Talvavan.BehaviorTree.eStatus.kFailure;
                return;
            }

            // abandon if target is behind an enemy
            var ray = new Ray(Controller.GetPosition() + mPerception.Knowledge.TargetDirection * (Controller.CharacterController.radius + 0.5f),
                              mPerception.Knowledge.TargetDirection );
		    // The ray starts radius + 0.5 units out along the target direction, clear of the
		    // soldier's own capsule. It sweeps a sphere of the soldier's radius over the full
		    // target distance, and any Enemy-layer hit fails the action.
		    if (Physics.SphereCast( ray, Controller.CharacterController.radius, mPerception.Knowledge.TargetDistance, mEnemyLayer))
		    {
                Status = Talvavan.BehaviorTree.eStatus.kFailure;
		        return;
		    }

            mAttackGrantedBySquad = false;
            // The squad grant is optional. With no squad, or when CanWeakAttack is false, the
            // attack still runs but does not set WeakAttacking.
            if (eq.Squad != null && eq.Squad.CanWeakAttack)
            {
                mAttackGrantedBySquad = true;
                eq.Squad.WeakAttacking = true;
            }

            // Picks the single or the double bomb toss clip at random and plays it once.
            mAnimationId = AnimationBags.LongAttack[eq.RandomGenerator.Range(0, AnimationBags.LongAttack.Length)];
            CrossFadeAnimation(mAnimationId, WrapMode.Once, 1.0f, 0.0f);

            // Both hand grenade effects are looked up by name and given this action's listeners.
            // Activation then makes a grenade kinematic, and detaching launches it at the target.
            mGrenadeLEffectManager = Controller.EffectManager.GetEffectGo("GrenadeL").GetComponent<effectInstanceManager>();
		    mGrenadeLEffectManager.OnDetachListener = OnBombEffectDetached;
            mGrenadeLEffectManager.OnActivateListener = OnBombEffectActivated;
            
            mGrenadeREffectManager = Controller.EffectManager.GetEffectGo("GrenadeR").GetComponent<effectInstanceManager>();
            mGrenadeREffectManager.OnDetachListener = OnBombEffectDetached;
		    mGrenadeREffectManager.OnActivateListener = OnBombEffectActivated;
        }

        public override void Exit()
        {
            base.Exit();
            // Releases the squad flag only if this run took it.
            if (mAttackGrantedBySquad)
            {
                eq.Squad.WeakAttacking = false;
                mAttackGrantedBySquad = false;
            }
		
		    // Grenades still attached are deactivated on exit, while detached ones are left to
		    // their physics. The Unity object check also skips a manager that is null or
		    // destroyed.
		    if (mGrenadeLEffectManager && !mGrenadeLEffectManager.IsDetached)
		    {
		        mGrenadeLEffectManager.Deactivate(true);
		    }
		    
		    if (mGrenadeREffectManager && !mGrenadeREffectManager.IsDetached)
		    {
		        mGrenadeREffectManager.Deactivate(true);
		    }
        }

		private void OnBombEffectDetached(effectInstanceManager effectManager)
		{
		    if (effectManager.rigidbody == null)
		    {
		        Debug.LogError("effect gameobject: " + effectManager.name + " requires a rigid body component!");
		    }
		    
		    // Aims from the grenade at a point 1 unit above the target position, turns the grenade
		    // along that line, hands it to physics and pushes it with a force of 100 along the
		    // unit direction.
		    Vector3 direction = ( mPerception.Knowledge.TargetPosition + Vector3.up - effectManager.transform.position ).normalized;
		    effectManager.transform.rotation = Quaternion.LookRotation(direction);
		    effectManager.rigidbody.isKinematic = false;
		    effectManager.rigidbody.AddForce(direction*100f);
		    // Turns on the grenade's collision-triggered particles; OnBombEffectActivated turns
		    // them off again.
		    effectManager.GetComponent<ActivateParticleOnCollisionController>().enabled = true;
		}
		
		private void OnBombEffectActivated(effectInstanceManager effectManager)
		{
		    if (effectManager.rigidbody == null)
		    {
		        Debug.LogError("effect gameobject: " + effectManager.name + " requires a rigid body component!");
		    }
		
		    // Reverses the launch setup: the body is made kinematic again and the collision
		    // controller is switched off.
		    effectManager.rigidbody.isKinematic = true;
		    effectManager.GetComponent<ActivateParticleOnCollisionController>().enabled = false;
		}
	}
	
	public sealed class ApproachAndAttackAction : AttackAction
	{
		public const string mId = "ApproachAndAttackAction";

        bool mAttackGrantedBySquad;
        bool mAttackStarted;

		private string mAnimationId;
		
        public ApproachAndAttackAction( enemyController controller ) : base( controller )
        {
        }

        public override string GetId()
        {
            return mId;
        }

        public override void Enter()
        {
            base.Enter();
            if (Status != Talvavan.BehaviorTree.eStatus.kRunning)
            {
                return;
            }

            // Both flags are reset here so that state from an earlier run of this instance does
            // not carry over.
            mAttackGrantedBySquad = false;
            mAttackStarted = false;

            if (eq.Squad != null && eq.Squad.CanWeakAttack)
            {
                mAttackGrantedBySquad = true;
                eq.Squad.WeakAttacking = true;
            }
        }

        public override void Update()
        {
            base.Update();
            // Once the target is within attack distance, the melee clip is started a single time;
            // until then the soldier runs at the target. After mAttackStarted is set neither
            // branch acts again, so the clip plays out even if the target leaves range.
            if (mPerception.IsTargetWithinAttackDistance())
            {
                if (!mAttackStarted)
                {
                    // Picks one of the three short attack clips at random.
                    mAnimationId = AnimationBags.ShortAttack[eq.RandomGenerator.Range(0, AnimationBags.ShortAttack.Length)];
                    CrossFadeAnimation(mAnimationId, WrapMode.Once, 1.0f, 0.0f);
                    mAttackStarted = true;
                }
            }
            else
            {
                //move toward target
                if (!mAttackStarted)
                {
                    mAnimationId = AnimationIds.Run;
                    Controller.GoalSpeed = Controller.mRunSpeed;
                    CrossFadeAnimation(mAnimationId, WrapMode.Loop, 1, 0);
                    // Turns toward the target and moves along its direction, passing the full
                    // target distance as Move's second argument.
                    eq.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
                    eq.Move(mPerception.Knowledge.TargetDirection, mPerception.Knowledge.TargetDistance);
				}
            }
        }

        public override void Exit()
        {
            base.Exit();
            if(mAttackGrantedBySquad)
            {
                eq.Squad.WeakAttacking = false;
                mAttackGrantedBySquad = false;
            }
        }
    }
	
	public sealed class BrimSoldierHitAction : HitAction
	{
		public const string mId = "BrimSoldierHitAction";

		public BrimSoldierHitAction( enemyController controller ) : base( controller )
        {
        }

        public override string GetId()
        {
            return mId;
        }

        protected override void ProcessStandardAttack() 
		{
			// Stores the damage, turns toward the target position and reduces health before any
			// reaction is chosen, so every Health test below already includes this hit.
			damageParams tDP = mPerception.Knowledge.DamageParams;
            eq.LastDamage = tDP;
            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(tDP.mDamageAmount, tDP.mDamageFlags);
            eq.EffectManager.Emit(EffectIds.Hit, false);

            // Exactly one impact cue is chosen, by priority: critical, then normal, then strong. A
            // hit flagged neither normal nor strong also gets the hurt cue further down.
            if ((tDP.mDamageFlags & (uint)damageParams.kDamageFlagCriticalAttack) != 0)
            {
                eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol( SoundEffectBags.CriticalHit ) ;
            }
            else if ((tDP.mDamageFlags & (uint)damageParams.kDamageFlagNormalAttack) != 0)
            {
                eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitNorm);
            }
            else if ((tDP.mDamageFlags & (uint)damageParams.kDamageFlagStrongAttack) != 0)
            {
                eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitStrong);
            }

            // For choosing the clip, the normal flag is tested before the strong flag, so a hit
            // carrying both reacts as a normal hit.
            if ((tDP.mDamageFlags & (uint)damageParams.kDamageFlagNormalAttack) != 0)
            {
                if ((tDP.mDamageFlags & (uint)damageParams.kDamageFlagGroundAttack) != 0 ||
                    (tDP.mDamageFlags & (uint)damageParams.kDamageFlagUpAttack) != 0)
                {
                    // Example: Normal|Ground|Front with Health still at 30 fails the up test,
                    // matches front and plays HitRight. Normal|Up that leaves Health at 0 plays
                    // KnockdownGround, whose end then leads to the death clip.
                    if ((tDP.mDamageFlags & (uint)damageParams.kDamageFlagUpAttack) != 0)
                    {
						if(eq.Health <= 0)
						{
                        	CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.Once, 1.0f, 0.0f);
						}
						else
						{
                        	CrossFadeAnimation(AnimationIds.HitLeft, WrapMode.Once, 1.0f, 0.0f);
						}
                    }
                    else if ((tDP.mDamageFlags & (uint)damageParams.kDamageFlagFrontAttack) != 0)
                    {
						if(eq.Health <= 0)
						{
                        	CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.Once, 1.0f, 0.0f);
						}
						else
						{
                        	CrossFadeAnimation(AnimationIds.HitRight, WrapMode.Once, 1.0f, 0.0f);
						}
                    }
                    else if ((tDP.mDamageFlags & (uint)damageParams.kDamageFlagNormalAttack) != 0)
                    {
						if(eq.Health <= 0)
						{
                        	CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.Once, 1.0f, 0.0f);
						}
						else
						{
                        	CrossFadeAnimation(AnimationIds.HitLeft, WrapMode.Once, 1.0f, 0.0f);
						}
                    }
                    else
                    {
						CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.Once, 1.0f, 0.0f);
                    }
                }
                else
                {
                    //noknockdown
                    CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.Once, 1.0f, 0.0f);
                }
            }
            else if ((tDP.mDamageFlags & (uint)damageParams.kDamageFlagStrongAttack) != 0)
            {
                // For strong hits, a ground flag plays KnockdownGround. An up flag also plays
                // KnockdownGround, because the nested strong check matches first. A strong hit
                // with neither flag plays the air toss clip.
                if ((tDP.mDamageFlags & (uint)damageParams.kDamageFlagGroundAttack) != 0)
                {
                    CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.Once, 1.0f, 0.0f);
                }
                else if ((tDP.mDamageFlags & (uint)damageParams.kDamageFlagUpAttack) != 0)
                {
					if((tDP.mDamageFlags & (uint)damageParams.kDamageFlagStrongAttack) != 0)
					{
                    	CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.Once, 1.0f, 0.0f);
					}
					else if ((tDP.mDamageFlags & (uint)damageParams.kDamageFlagNormalAttack) != 0)
					{
						if(eq.Health <= 0)
						{
                        	CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.Once, 1.0f, 0.0f);
						}
						else
						{
                        	CrossFadeAnimation(AnimationIds.HitLeft, WrapMode.Once, 1.0f, 0.0f);
						}
					}
					else if ((tDP.mDamageFlags & ((uint)damageParams.kDamageFlagUpAttack | 
						(uint)damageParams.kDamageFlagFrontAttack)) != 0)
                    {
						if(CurrentAnimationId() != null && CurrentAnimationId() == AnimationIds.KnockdownAirFlop)
						{
							CrossFadeAnimation(AnimationIds.KnockdownAirToss, WrapMode.Once, 1.0f, 0.0f);
						}
						else
						{
							CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.Once, 1.0f, 0.0f);
						}
                    }
					else
					{
                        CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.Once, 1.0f, 0.0f);
					}
                }
                else
                {
                    //noknockdown
                    CrossFadeAnimation(AnimationIds.KnockdownAirToss, WrapMode.Once, 1.0f, 0.0f);
                }
            }
            else
            {
                // A hit flagged neither normal nor strong plays the hurt cue and knocks the
                // soldier down on the ground.
                eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Hurt);
                CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.Once, 1.0f, 0.0f);
            }
				
			// Element flags add their effect on top of whichever reaction was chosen above, and a
			// hit can carry both.
			if ((tDP.mDamageFlags & (uint)damageParams.kDamageFlagFireAttack) != 0)
			{		
				eq.EffectManager.Emit(EffectIds.FireHit, false);
			}
			
			if ((tDP.mDamageFlags & (uint)damageParams.kDamageFlagElectricityAttack) != 0)
			{	
				eq.EffectManager.Emit(EffectIds.ElectricityHit, false);
			}
		}
		
		protected override void ProcessStormSpecial()
		{		
			damageParams tDP = mPerception.Knowledge.DamageParams;
            eq.LastDamage = tDP;
            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(tDP.mDamageAmount, tDP.mDamageFlags);
            eq.EffectManager.Emit(EffectIds.Hit, false);
			
			// The storm, fire, electricity and echo specials share the same damage steps and the
			// critical cue. They differ only in the extra effect they start.
			eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol( SoundEffectBags.CriticalHit ) ;
			
			// KnockdownTossed holds only KNOCKDOWN_GROUND, so a special hit always knocks the
			// soldier down on the ground, and OnAnimationEnd then picks recover or death.
			CrossFadeAnimation(eq.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.Once, 1.0f, 0.0f);
		}
		
		protected override void ProcessFireSpecial()
		{
			damageParams tDP = mPerception.Knowledge.DamageParams;
            eq.LastDamage = tDP;
            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(tDP.mDamageAmount, tDP.mDamageFlags);
            eq.EffectManager.Emit(EffectIds.Hit, false);
			
			eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol( SoundEffectBags.CriticalHit ) ;
			
			CrossFadeAnimation(eq.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.Once, 1.0f, 0.0f);
			
			// do torched fx
			eq.EffectManager.Emit(EffectIds.FireHit, false);
		}
		
		protected override bool OnElectricitySpecialStart()
		{
			damageParams tDP = mPerception.Knowledge.DamageParams;
            eq.LastDamage = tDP;
            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(tDP.mDamageAmount, tDP.mDamageFlags);
            eq.EffectManager.Emit(EffectIds.Hit, false);
						
			eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol( SoundEffectBags.CriticalHit ) ; 
			
			CrossFadeAnimation(eq.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.Once, 1.0f, 0.0f);
			
			// start electric fx
			eq.EffectManager.Emit(EffectIds.ElectricityHit, true);
			
			// The shock effect emitted just above stays until OnElectricitySpecialEnd stops it.
			return true;
		}
		
		protected override void ProcessEchoWakeSpecial()
		{
		    damageParams tDP = mPerception.Knowledge.DamageParams;
            eq.LastDamage = tDP;
            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(tDP.mDamageAmount, tDP.mDamageFlags);
            eq.EffectManager.Emit(EffectIds.Hit, false);
			
			eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

			CrossFadeAnimation(eq.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.Once, 1.0f, 0.0f);
		}

        protected override bool OnPetriFreezeSpecialStart()
        {
            // Petrify applies no damage here. It only faces the target and starts the frozen
            // effect and sound, which OnPetriFreezeSpecialEnd replaces with the shatter effect.
            Controller.TurnTowardsTargetXZ( mPerception.Knowledge.TargetPosition, 0.0f ) ;

            Controller.EffectManager.Emit( EffectIds.PetriFreeze, true ) ;
            Controller.AudioManager.PlayRandomSoundEffect( SoundEffectBags.PetriFreeze ) ;

            return true;
        }

        protected override void OnPetriFreezeSpecialEnd()
        {
            Controller.EffectManager.Stop( EffectIds.PetriFreeze, true ) ;
            Controller.EffectManager.Emit( EffectIds.PetriShatter, false ) ;
            Controller.AudioManager.PlayRandomSoundEffect( SoundEffectBags.PetriShatter ) ;
        }
		
		protected override void OnElectricitySpecialEnd()
		{
			eq.EffectManager.Stop(EffectIds.ElectricityHit, false);
		}
		
		protected override void OnAnimationEnd(string animationId)
		{				
			// A dead soldier's CharacterController is switched off at the end of every clip,
			// before any follow-up clip is chosen.
			if((Controller.Health <= 0))
			{
				Controller.CharacterController.enabled = false;
			}

			// The air flop, air toss and ground knockdown clips each chain into a second clip.
			// When Health is at or below 0 it is the death cue plus KNOCKDOWN_DEATH; otherwise it
			// is KNOCKDOWN_RECOVER.
			if(animationId == AnimationIds.KnockdownAirFlop)
			{
				if(eq.Health <= 0)
				{ 
					//play random death audio and animation
					eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
					CrossFadeAnimation(AnimationIds.KnockdownGroundDeath, WrapMode.Once, 1.0f, 0.0f);
				}
				else
				{
					CrossFadeAnimation(AnimationIds.KnockdownGroundRecover, WrapMode.Once, 1.0f, 0.0f);
				}
			}
			else if(animationId == AnimationIds.KnockdownAirToss)
			{
				if(eq.Health <= 0.0f)
				{ 
					//play random death audio and animation
					eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
					CrossFadeAnimation(AnimationIds.KnockdownGroundDeath, WrapMode.Once, 1.0f, 0.0f);
				}
				else
				{
					CrossFadeAnimation(AnimationIds.KnockdownGroundRecover, WrapMode.Once, 1.0f, 0.0f);
				}
			}
			else if (animationId == AnimationIds.KnockdownGround)
			{
				if(eq.Health <= 0.0f)
				{
					//play random death audio and animation
					eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
					CrossFadeAnimation(AnimationIds.KnockdownGroundDeath, WrapMode.Once, 1.0f, 0.0f);
				}
				else
				{
					CrossFadeAnimation(AnimationIds.KnockdownGroundRecover, WrapMode.Once, 1.0f, 0.0f);
				}
			}
			else
			{
				// Any other clip ending, including the death and recover clips chained above,
				// finishes the action. Trace: KNOCKDOWN_GROUND ends with Health at 0,
				// KNOCKDOWN_DEATH plays, its end lands here, Dead is set and Status becomes
				// kSuccess.
				if(eq.Health <= 0)
				{
					mPerception.Knowledge.Dead = true;
				}

				Status = Talvavan.BehaviorTree.eStatus.kSuccess;	
			}
		}
	}

	public sealed class BrimSoldierDeathAction : DeathAction
	{
		public const string mId = "BrimSoldierDeathAction";

		public	BrimSoldierDeathAction( enemyController controller ) : base( controller )
 		{
			
		}

		public override string GetId()
		{
			return mId;
		}
		
        public override void Enter()
        {
            base.Enter();
            // Calls the controller's Die with both flags true once the base action has entered.
            eq.Die( true, true ) ;
        }
	}
}
