/*
 * Defines a flying enemy controller: its tables of animation, effect and sound names, the damage
 * message its weapon sends, and the behavior-tree actions nested in it for entrance, idle,
 * turning, retreat, approach, formation, three attacks, hit reactions and death. The actions read
 * target position, direction and incoming damage from perception knowledge, drive the shared
 * controller, and report back by setting Status to kSuccess or kFailure. Many actions start a clip
 * with ClampForever and finish or chain the next clip in OnAnimationEnd. The short and projectile
 * attacks claim the squad's WeakAttacking flag in Enter and release it in Exit.
 */
using UnityEngine;
using Talvavan.BehaviorTree;

public class HarpyController : enemyAirController
{
	/// <summary>
	/// Maps the logical animation names used by the actions onto clip ids. Several logical names
	/// differ from their clip ids (Hover plays "WALK", Fly plays "WALK_FAST"), and some share one
	/// id: AggroIdle and Idle, and the two cliff names, so comparing an animation id cannot tell
	/// those pairs apart.
	/// </summary>
	public static class AnimationIds
	{
        //IDLE
		public const string AggroIdle = "IDLE";
        
        //ATTACK
		public const string AttackTailA = "ATTACK_FORWARD_A";
		/// <summary>
		/// Played by AttackProjectileAction only after the navigator reports arrival at the chosen
		/// firing position.
		/// </summary>
		public const string AttackProjectile = "ATTACK_FORWARD_B";
		public const string AttackWings = "ATTACK_FORWARD_C";
		public const string AttackTailB = "ATTACK_FORWARD_D";
		/// <summary>
		/// Played by AttackSwoopInAction once it reaches the swoop start point found by
		/// GetSwoopInStartPosition.
		/// </summary>
		public const string AttackSwoopIn = "ATTACK_FORWARD_E";
        
        //KNOCKDOWN
        public const string KnockdownGround = "KNOCKDOWN";
        /// <summary>
        /// The head-attached knockdowns are the ones HarpyHitAction plays while health remains;
        /// OnAnimationEnd follows each with its matching GETUP clip.
        /// </summary>
        public const string KnockdownGroundAttached = "KNOCKDOWN_HEADATTACHED";
        public const string KnockdownGroundDeath = "KNOCKDOWN_DEATH";
        public const string KnockdownGroundAttachedRecover = "KNOCKDOWN_GETUP";
        
        /// <summary>
        /// Reached only through KnockdownTossedOnNoHealth, that is with no health left; when it
        /// ends, OnAnimationEnd plays KnockdownTossedDeath.
        /// </summary>
        public const string KnockdownTossed = "KNOCKDOWN_TOSSED";
        public const string KnockdownTossedAttached = "KNOCKDOWN_TOSSED_HEADATTACHED";
        public const string KnockdownTossedAttachedRecover = "KNOCKDOWN_TOSSED_GETUP";
        public const string KnockdownTossedDeath = "KNOCKDOWN_TOSSED_DEATH";
                
        /// <summary>
        /// Played for several hit cases regardless of health; OnAnimationEnd then picks the death
        /// or getup clip from the health at that moment.
        /// </summary>
        public const string KnockdownAirflop = "KNOCKDOWN_AIRFLOP";
        public const string KnockdownAirflopDeath = "KNOCKDOWN_AIRFLOP_DEATH";
        public const string KnockdownAirflopRecover = "KNOCKDOWN_AIRFLOP_GETUP";
        
        /// <summary>
        /// Chosen by HarpyHitAction when FallOverCliff finds no wall or floor below the point the
        /// hit pushes toward.
        /// </summary>
        public const string KnockdownTossedOverCliff = "KNOCKDOWN_TOSSED_DEATH_CLIFF";
        public const string KnockdownTossedDeathOverCliff = "KNOCKDOWN_TOSSED_DEATH_CLIFF";
        
        //HITS
        public const string Hit = "HIT_REACTION";
        /// <summary>
        /// Used only for normal ground hits carrying the left or right flag while health remains.
        /// </summary>
        public const string HitLeft = "HIT_REACTION_LEFT";
        public const string HitRight = "HIT_REACTION_RIGHT";
        
        //Others
		public const string Idle = "IDLE";
        /// <summary>
        /// Looped by HarpyApproachTargetAction and AttackSwoopInAction while travelling.
        /// </summary>
        public const string Fly = "WALK_FAST";
        /// <summary>
        /// Used both for turning in place and for sideways movement in
        /// HarpyGetIntoEngageFormationAction.
        /// </summary>
        public const string StrafeLeft = "FLOAT_LEFT";
        public const string StrafeRight = "FLOAT_RIGHT";
        public const string Taunt = "TAUNT";
        public const string Hover = "WALK";
        public const string HoverBackward = "WALK_BACKWARD";

        //SPAWNS
        public const string EntranceFromWindow = "ENTRANCE_WINDOW";
		/// <summary>
		/// When this clip ends, HarpyEntranceAction cross-fades into EntranceFromWindowCrashIdle
		/// instead of finishing.
		/// </summary>
		public const string EntranceFromWindowCrash = "ENTRANCE_WINDOW_CRASH";
		public const string EntranceFromWindowCrashIdle = "ENTRANCE_WINDOW_CRASH_IDLE";
        /// <summary>
        /// HarpyEntranceAction picks this when spawned more than 2 units up, and EntranceFromBelow
        /// when more than 2 units down.
        /// </summary>
        public const string EntranceFromAbove = "FLY_SPAWN_B";
        public const string EntranceFromBelow = "FLY_SPAWN_A";
	}
    
    /// <summary>
    /// Transform hierarchy path, slash separated, of the rig's root bone.
    /// </summary>
    public static class BoneNames
	{
		public const string RigRoot = "Harpy/hm:Compensator/hm:Root";
	}

	/// <summary>
	/// Names passed to the effect manager's Emit and Stop calls.
	/// </summary>
	public static class EffectIds
	{
		public const string ArmorBuffUp = "ArmorBuffPowerUp";
		public const string AttackBuffUp = "AttackBuffPowerUp";

		public const string FireHit = "EnemyTorched";
		public const string ElectricityHit = "EnemyShocked";
		public const string Hit = "BloodSplatter";

		/// <summary>
		/// The freeze effect is emitted with a true flag when petrification starts and stopped when
		/// it ends, when the shatter effect takes over.
		/// </summary>
		public const string PetriFreeze = "EnemyFrozen";
		public const string PetriShatter = "EnemyFrozenShatter";
	}
	
	/// <summary>
	/// Name lists from which the audio manager's random-play helpers choose one entry per call.
	/// </summary>
	public static class SoundEffectBags 
    {
		public static string[] Death = new string[] { "sfx_harpy_Death_1", "sfx_harpy_Death_2"};
		public static string[] Hurt = new string[] { "sfx_weaksoldier_hurt1", "sfx_weaksoldier_hurt2", "sfx_weaksoldier_hurt3" };
        public static string[] HitNorm = new string[] { "sfx_blade_bodyhit1", "sfx_blade_bodyhit2", "sfx_blade_bodyhit3", "sfx_blade_bodyhit4" };
        public static string[] HitStrong = new string[] { "sfx_heavyblade_bodyhit1", "sfx_heavyblade_bodyhit2" };
        /// <summary>
        /// Taunt has no entries.
        /// </summary>
        public static string[] Taunt = new string[] { };
        public static string[] Attack = new string[] { "sfx_harpy_attackgruntA_1", "sfx_harpy_attackgruntA_2", "sfx_harpy_attackgruntB_1" };
        public static string[] CriticalHit = new string[] { "sfx_criticalhit" };
        /// <summary>
        /// The buff handlers read index 0 directly, so this list must keep at least one entry.
        /// </summary>
        public static string[] Buff = new string[] { "sfx_powerup" };
        public static string[] PetriFreeze = new string[] { "sfx_petri_freeze" };
        public static string[] PetriShatter = new string[] { "sfx_petri_freeze_break_out" };
	}
	
	/// <summary>
	/// Lists from which SelectRandomFromBag picks one clip. Clips added to the knockdown bags also
	/// need a case in HarpyHitAction.OnAnimationEnd, which only chains KnockdownGround and
	/// KnockdownTossed to death clips; any other clip falls to its last branch.
	/// </summary>
	public static class AnimationBags 
    {
		/// <summary>
		/// One of three melee clips is chosen once per AttackShortAction run.
		/// </summary>
		public static string[] AttackShort = new string[] { AnimationIds.AttackTailA, AnimationIds.AttackTailB, AnimationIds.AttackWings };
		/// <summary>
		/// Each knockdown bag holds a single clip, so the pick is fixed until more entries are
		/// added.
		/// </summary>
		public static string[] KnockdownGroundOnNoHealth = new string[] { AnimationIds.KnockdownGround };
        public static string[] KnockdownTossedOnNoHealth = new string[] { AnimationIds.KnockdownTossed };
	}
    
    
	/// <summary>
	/// Starts every instance at full health and classifies it as EnemyType.Weak.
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
	
	/// <summary>
	/// Called with the collider the weapon touched. The harpy's own DamageCollider is skipped, and
	/// only the player, or any collider while perception's TargetSameSpecies is set, receives
	/// damage.
	/// </summary>
	public void WeaponDamageMessage( Collider collider )
	{
		if (collider != DamageCollider)
		{
			if (collider.CompareTag("Player") || mPerceptionController.Knowledge.TargetSameSpecies)
			{
                // Damage carries AttackDamage, the normal and ground flags, and the model's
                // forward vector as direction; a harpy facing +z hits with direction (0, 0, 1).
                damageParams damageParams = new damageParams();
                damageParams.mDamageAmount = AttackDamage;
                // The flags are combined with bitwise OR and cast to uint to match mDamageFlags.
                damageParams.mDamageFlags = (uint)(damageParams.kDamageFlagNormalAttack | damageParams.kDamageFlagGroundAttack);
                damageParams.mDamageDirection = ModelTransform.forward;
				// SendMessageUpwards calls DamageMessage on the hit object and its parents;
				// DontRequireReceiver keeps Unity from logging an error when none of them has that
				// method.
				collider.gameObject.SendMessageUpwards("DamageMessage", damageParams, SendMessageOptions.DontRequireReceiver);
			}
		}
	}    
	
	
	/// <summary>
	/// Buff feedback plays the first Buff sound and emits the matching power-up effect; the attack
	/// buff below does the same with its own effect.
	/// </summary>
	protected override void OnArmorBuffApplied()
	{
		mAudioManager.PlayOneShot(SoundEffectBags.Buff[0]);
		mEffectManager.Emit(EffectIds.ArmorBuffUp);
	}
	
	protected override void OnAttackBuffApplied() 
	{
		mAudioManager.PlayOneShot(SoundEffectBags.Buff[0]);
		mEffectManager.Emit(EffectIds.AttackBuffUp);
	}
	
	
	/// <summary>
	/// Chooses a spawn entrance from the spawn height and what lies ahead, plays it, and succeeds
	/// once its clip ends. Window entrances zero the CharacterController height for their duration
	/// and Exit restores the saved value.
	/// </summary>
	public sealed class HarpyEntranceAction : AirBaseAction
	{
		public const string mId = "HarpyEntranceAction";
                
		private enum eEntranceType
		{
			kNone,
			kBelow,
			kAbove,
			kWindow
		};
		
		private eEntranceType mType;
                
        private float mCharacterControllerHeight;
        
        /// <summary>
        /// Single-layer bit masks built from layer names, used to filter the two forward raycasts
        /// in Enter.
        /// </summary>
        int mEnemyBreakableMask = 1 << LayerMask.NameToLayer("Enemy Breakable");
		int mWallMask = 1 << LayerMask.NameToLayer("Wall");
		
		//-------------------------------------------
		// Constructor.
		public HarpyEntranceAction(enemyController controller) : base(controller) {}
		
		
		//-------------------------------------------
		// Query Methods.
		public override string GetId() 
		{
			return mId;
		}
		
		//-------------------------------------------
		// Enter.
		public override void Enter()
		{
			base.Enter();

			// Reset on every Enter so that Exit restores the controller height only after an Enter
			// that chose a window entrance.
			mType = eEntranceType.kNone;
			Vector3 position = Controller.transform.position;

			// Example: spawn at y = -5 gives kBelow, y = 6 gives kAbove; any y from -2 to 2
			// inclusive goes on to the window checks.
			if ( position.y < -2.0f )
			{
				mType = eEntranceType.kBelow;

				PlayAnimation( HarpyController.AnimationIds.EntranceFromBelow, WrapMode.Once );
			}
			else if ( position.y > +2.0f )
			{
				mType = eEntranceType.kAbove;

				PlayAnimation( HarpyController.AnimationIds.EntranceFromAbove, WrapMode.Once );
			}
			else
			{
                // Raises the ray origin from the transform position to the height of the
                // CharacterController's center.
                position.y += Controller.CharacterController.center.y;
                
				// Breakable objects are tested before walls, so a breakable within 10 units
				// selects the crash entrance even when a wall is also there.
				if ( Physics.Raycast( position, Controller.transform.forward, 10.0f, mEnemyBreakableMask ) == true )
				{
					PlayAnimation( HarpyController.AnimationIds.EntranceFromWindowCrash, WrapMode.ClampForever );

					mType = eEntranceType.kWindow;
				}
				else if ( Physics.Raycast( position, Controller.transform.forward, 10.0f, mWallMask ) == true )
				{
					PlayAnimation( HarpyController.AnimationIds.EntranceFromWindow, WrapMode.ClampForever );

					mType = eEntranceType.kWindow;
				}
				else
				{
					// Nothing to enter through: the action succeeds at once with no animation, and
					// mType stays kNone, so the height is left alone.
					Status = eStatus.kSuccess;
				}
				
                if (mType == eEntranceType.kWindow)
				{
                    // The height is saved before being zeroed so Exit can put back the exact
                    // value.
                    mCharacterControllerHeight = Controller.CharacterController.height;
			        Controller.CharacterController.height = 0;
				}
			}
		}
		//-------------------------------------------
		// Exit.
		public override void Exit()
		{
			// Only a successful entrance sets SpawnEntranceTransitioned; a failed or interrupted
			// one leaves the flag as it was.
			if(Status == eStatus.kSuccess)
				Perception.Knowledge.SpawnEntranceTransitioned = true;
                
            if (mType == eEntranceType.kWindow)
			    Controller.CharacterController.height = mCharacterControllerHeight;
                
            base.Exit();
		}
        
        
		//-------------------------------------------
		// OnAnimationEnd.
		protected override void OnAnimationEnd( string animationId )
		{
			// The crash clip chains into its idle clip; any other ending clip, the crash idle
			// included, completes the entrance.
			if ( animationId == AnimationIds.EntranceFromWindowCrash )
			{
				CrossFadeAnimation( HarpyController.AnimationIds.EntranceFromWindowCrashIdle, WrapMode.ClampForever );
			}
			else
			{
				Status = eStatus.kSuccess;
			}
		}
	}
	
	
	//============================================
	// IDLE
	
	public sealed class HarpyIdleAction : AirIdleAction
	{
		public const string mId = "HarpyIdleAction";

		//-------------------------------------------
		// Constructor.
		public HarpyIdleAction( enemyController controller ) : base( controller ) 
		{
			// Both entries are the same clip, so whichever one the base idle logic picks, IDLE
			// plays.
			SetIdleAnimations( new string[] { AnimationIds.AggroIdle, AnimationIds.AggroIdle } );
		}
		
		
		//-------------------------------------------
		// Query Methods.
		public override string GetId() 
		{
			return mId;
		}		
	}
	
	
	//============================================
	// FLY
	
	public sealed class HarpyTurnTowardsTargetAction : TurnTowardsTargetAction
	{
		public const string mId = "HarpyTurnTowardsTargetAction";
		
		
		//-------------------------------------------
		// Constructor.
		public HarpyTurnTowardsTargetAction( enemyController controller ) : base( controller ) 
		{
			// Turning in place reuses the sideways float clips for left and right.
			SetTurnAnimations( AnimationIds.StrafeLeft, AnimationIds.StrafeRight);
		}
		
		
		//-------------------------------------------
		// Query Methods.
		public override string GetId() 
		{
			return mId;
		}
	}
	
	
	//============================================
	// HOVER AWAY

	public sealed class HarpyRetreatAwayFromTargetAction : RetreatAwayFromTargetAction
	{
		public const string mId = "HarpyRetreatAwayFromTargetAction";
		
		
		//-------------------------------------------
		// Constructor.
		public HarpyRetreatAwayFromTargetAction( enemyController controller ) : base( controller ) 
		{
			// Retreating plays the backward hover clip.
			SetHoverBackwardsAnimation(AnimationIds.HoverBackward, true);
		}
		
		
		//-------------------------------------------
		// Query Methods.
		public override string GetId() 
		{
			return mId;
		}
	}
	
	
	//============================================
	// FLY TO TARGET

	public sealed class HarpyApproachTargetAction : ApproachTargetAction
	{
		public const string mId = "HarpyApproachTargetAction";
		
		//-------------------------------------------
		// Constructor.
		public HarpyApproachTargetAction( enemyController controller ) : base( controller ) {}
		
		
		//-------------------------------------------
		// Query Methods.
		public override string GetId() 
		{
			return mId;
		}
		
		
		//-------------------------------------------
		// Enter.
		public override void Enter()
		{
			base.Enter();
            
            // Flying loops until OnArrivedAtGoal or OnStuck sets the result.
            CrossFadeAnimation(AnimationIds.Fly, WrapMode.Loop);
		}
		
		
		//-------------------------------------------
		// OnMove.
		protected override void OnMove(Vector3 direction)
		{
			// The fly speed is read by casting Controller to HarpyController, so this action must
			// only run on a harpy.
			Controller.GoalSpeed = ((HarpyController)Controller).mFlySpeed;
			
			Vector3 currentDirection = mCurrentGoalPosition - Controller.GetPosition();
			// Keeps the caller's horizontal direction but takes the vertical part from the unit
			// vector to the goal. Example: goal 10 ahead and 2 up gives normalized (0, 0.196,
			// 0.981), so y becomes 0.196.
			direction.y = currentDirection.normalized.y;//Dampen vertical movement as target gets closer
			
			// Current speed clamped to 1..3 is passed to Move: a harpy at rest passes 1, one
			// moving at 5 passes 3.
			float move_speed = Mathf.Clamp(Controller.Velocity.magnitude, 1.0f, 3.0f);
			
			Controller.Move(direction, move_speed );
		}

		
		//-------------------------------------------
		// OnArrivedAtGoal.
		protected override void OnArrivedAtGoal() 
		{
			// Reaching the goal ends the action as success; getting stuck ends it as failure.
			Status = eStatus.kSuccess;
		}

		
		//-------------------------------------------
		// OnStuck.
		protected override void OnStuck()
		{
			Status = eStatus.kFailure;
		}
	}
	
	
	//============================================
	// GET INTO ENGAGE POSITION
	
	public sealed class HarpyGetIntoEngageFormationAction : GetIntoEngageFormationAction
	{
		//-------------------------------------------
		public const string mId = "HarpyGetIntoEngageFormationAction";
        
        /// <summary>
        /// The clip that the next OnAnimationEnd will start; OnMove only records it, so a change of
        /// movement shows once the current clip ends.
        /// </summary>
        string mCurrentAnimationId;
        /// <summary>
        /// Holds the outcome until the current clip finishes; Status is set from it only in
        /// OnAnimationEnd.
        /// </summary>
        eStatus mStatus;
		
		//-------------------------------------------
		// Constructor.
		public HarpyGetIntoEngageFormationAction(enemyController controller) : base(controller) {}
		
		
		//-------------------------------------------
		// Query Methods.
		public override string GetId() 
		{
			return mId;
		}
        
        //-------------------------------------------
		// Enter.
		public override void Enter()
		{
			base.Enter();
            
            mStatus = eStatus.kRunning;
            mCurrentAnimationId = AnimationIds.Hover;
            
            // Formation movement starts with the forward hover clip.
            CrossFadeAnimation(mCurrentAnimationId, WrapMode.ClampForever);
		}
        
		
		//-------------------------------------------
		// OnMove.
		protected override void OnMove(Vector3 moveDirection)
		{
			// Hover speed by default; the sideways case below switches to the side-step speed.
			Controller.GoalSpeed = Controller.mHoverSpeed;
			
			// A dot product, not an angle; for unit vectors, above 0.5 means moving within 60
			// degrees of the target direction and below -0.5 within 60 degrees of directly away.
			float angle = Vector3.Dot( moveDirection, mPerception.Knowledge.TargetDirection );
            if (angle > 0.5f)
            {
               mCurrentAnimationId = AnimationIds.Hover; 
            }
            else if (angle < -0.5f)
            {
                mCurrentAnimationId = AnimationIds.HoverBackward; 
            }
            else
            {
                // The sign of the cross product's y picks the side. Example: moving (1, 0, 0) with
                // the target along (0, 0, 1) gives dot 0 and cross y = -1, so StrafeRight plays.
                bool left = Vector3.Cross(moveDirection,mPerception.Knowledge.TargetDirection).y > 0;
                if (left)
                    mCurrentAnimationId = AnimationIds.StrafeLeft; 
                else
                    mCurrentAnimationId = AnimationIds.StrafeRight;
                
                Controller.GoalSpeed = Controller.mSideStepSpeed;
            }
            
			// The harpy always faces the target whatever way it moves, which is why backward and
			// strafe clips are needed.
			Controller.TurnTowardsDirection( mPerception.Knowledge.TargetDirection );
			
			// Same vertical handling as HarpyApproachTargetAction.OnMove, here toward
			// mGoalPosition.
			Vector3 currentDirection = mGoalPosition - Controller.GetPosition();//Dampen vertical movement as target gets closer
			moveDirection.y = currentDirection.normalized.y;
			
			// Same 1..3 clamp of current speed as in the approach action.
			float move_speed = Mathf.Clamp(Controller.Velocity.magnitude, 1.0f, 3.0f);
			Controller.Move(moveDirection, move_speed );
		}

		
		//-------------------------------------------
		// OnArrivedAtGoal.
		protected override void OnArrivedAtGoal()
		{
			// Arrival and stuck are only recorded here; the action reports them when the playing
			// clip ends.
			mStatus = eStatus.kSuccess;
		}
		
		//-------------------------------------------
		// OnStuck.
		protected override void OnStuck()
		{
			mStatus = eStatus.kFailure;
		}
        
        //-------------------------------------------
		// OnAnimationEnd.
		protected override void OnAnimationEnd( string animationIds )
		{
			// While running, each ending clip is replaced by the clip chosen in the latest OnMove;
			// after arrival or stuck, the stored result is reported instead.
			if(mStatus == eStatus.kRunning)
            {
                CrossFadeAnimation(mCurrentAnimationId, WrapMode.ClampForever);
            }
            else
            { 
                Status = mStatus;
            }
		}
	}
	
	
	//============================================
	// HOVER
	
	public sealed class HarpySearchForTargetAction : SearchForTargetAction
	{
		public const string mId = "HarpySearchForTargetAction";
		
		//-------------------------------------------
		// Constructor.
		public HarpySearchForTargetAction( enemyController controller ) : base( controller ) 
		{
			// Searching plays the forward hover clip.
			SetHoverAnimation(AnimationIds.Hover);
		}
		
		
		//-------------------------------------------
		// Query Methods.
		public override string GetId() 
		{
			return mId;
		}
	}
	
	
	//============================================
	// ATTACK SHORT RANGE
	
	public sealed class AttackShortAction : AttackAction
	{
		public const string mId = "AttackShortAction";

		/// <summary>
		/// True only when this action set Squad.WeakAttacking itself, so Exit clears only a claim
		/// it made. Update does not consult it; the attack goes ahead either way.
		/// </summary>
		private bool mAttackGrantedBySquad;
        private bool mAttackStarted;
        private string mAnimationId;
		
		//--------------------------------------------
		// Constructor.
		public AttackShortAction(enemyController controller) : base(controller) {}
		

		//-------------------------------------------		
		// Query Methods.
		public override string GetId() 
		{
			return mId;
		}
		
		
		//--------------------------------------------
		// Enter.
		public override void Enter()
		{
			base.Enter();
			
			// If the base Enter already ended the action, no squad claim is made, so Exit has
			// nothing to release.
			if ( Status != eStatus.kRunning )
			{
				return;
			}
			
            mAttackGrantedBySquad = false;
            mAttackStarted = false;
			
            // A missing squad or a refused slot leaves the flag untouched.
            if (Controller.Squad != null && Controller.Squad.CanWeakAttack)
            {
                mAttackGrantedBySquad = true;
                Controller.Squad.WeakAttacking = true;
            }
		}
        
		
		//--------------------------------------------
		// Update.
		public override void Update()
		{
			base.Update();

			// In range: pick one clip the first time, keep facing the target, and back off once
			// the hit has landed.
			if (mPerception.IsTargetWithinAttackDistance())
			{
				Controller.GoalSpeed = Controller.mHoverSpeed;
				
				// The mAttackStarted guard stops a new random clip being picked on every frame of
				// the attack.
				if ( mAttackStarted == false )
				{
		            mAnimationId = Controller.SelectRandomFromBag(AnimationBags.AttackShort);

		            CrossFadeAnimation( mAnimationId, WrapMode.ClampForever );

		            mAttackStarted = true;
		        }
		        
				Controller.TurnTowardsDirection( mPerception.Knowledge.TargetDirection );
                
				// After a connected hit with damage active, the harpy moves away along the reverse
				// of the target direction, passing 5 to Move.
				if (mDamageActivated && mPerception.Knowledge.TargetHit)
                {
					Controller.Move(-mPerception.Knowledge.TargetDirection, 5.0f );
                }
			}
			else if ( mAttackStarted == false )
			{
                // Out of range before the attack began: hover and drift toward the target.
                mAnimationId = AnimationIds.Hover;
		        Controller.GoalSpeed = Controller.mHoverSpeed;
		        
	            CrossFadeAnimation(mAnimationId, WrapMode.Loop );

				Controller.TurnTowardsDirection( mPerception.Knowledge.TargetDirection );

				// The target direction is rotated about the world x axis by a random angle from
				// -90 to 0 degrees, so whether it climbs or dips depends on which way the target
				// lies.
				Controller.Move(Quaternion.AngleAxis(Controller.RandomGenerator.Range(-90.0f,.0f), Vector3.right) * mPerception.Knowledge.TargetDirection, 1.0f );
			}
			else
			{
				// The target left attack range after the swing began, so the action fails instead
				// of re-picking a clip.
				Status = eStatus.kFailure;
			}
		}
		
		
		//--------------------------------------------
		// Quit.
		public override void Exit()
		{
            // Releases the squad slot only if this action took it; AttackProjectileAction's Exit
            // does the same.
            if (mAttackGrantedBySquad)
            {
		    	Controller.Squad.WeakAttacking = false;
                mAttackGrantedBySquad = false;
            }
		    
			base.Exit();
		}
	}
    
    //============================================
	// ATTACK Projectile RANGE
	
	public sealed class AttackProjectileAction : AttackAction
	{
		public const string mId = "AttackProjectileAction";

		private bool mAttackGrantedBySquad;
        private bool mAttackStarted;
        private string mAnimationId;
        /// <summary>
        /// Firing position chosen once in Enter and used as the navigator goal each Update.
        /// </summary>
        private Vector3 mGoalPosition;
        
        /// <summary>
        /// Bits for the Wall and Breakable layers added together, used to stop the firing position
        /// at a surface.
        /// </summary>
        int mLayerMask = (1 << LayerMask.NameToLayer("Wall")) + (1 << LayerMask.NameToLayer("Breakable"));
		
		//--------------------------------------------
		// Constructor.
		public AttackProjectileAction(enemyController controller) : base(controller) {}
		
		//-------------------------------------------		
		// Query Methods.
		public override string GetId() 
		{
			return mId;
		}
		
		//--------------------------------------------
		// Enter.
		public override void Enter()
		{
			base.Enter();
			
			if ( Status != eStatus.kRunning )
			{
				return;
			}
			
            mAttackGrantedBySquad = false;
            mAttackStarted = false;
			
            if (Controller.Squad != null && Controller.Squad.CanWeakAttack)
            {
                mAttackGrantedBySquad = true;
                Controller.Squad.WeakAttacking = true;
            }
            
            // The harpy hovers to the firing position, then the projectile clip replaces this
            // loop.
            CrossFadeAnimation(HarpyController.AnimationIds.Hover, WrapMode.Loop );

			mGoalPosition = GetProjectilePosition();

			// A static path is requested once; Update then follows it through UpdateNavigator.
			Controller.RequestNavigatorStaticPath( mGoalPosition, Controller.mHoverSpeed );
		}
        
        //--------------------------------------------
        public override void Update()
        {
        	// The harpy faces the target on every frame, during travel and during the attack.
        	Controller.TurnTowardsDirection( mPerception.Knowledge.TargetDirection );

        	if ( mAttackStarted == false )
        	{
                Vector3 goalDirection;
				// Moves only on frames where the navigator yields a direction toward the goal.
				if ( Controller.UpdateNavigator( mGoalPosition, out goalDirection ) == true )
				{
			        Controller.GoalSpeed = Controller.mHoverSpeed;

					// Squared speed is clamped to 2..5 before Move: speed 1.5 gives 2.25, speed 3
					// gives 9 and so 5.
					Controller.Move( Controller.GetDirectionToTarget( mGoalPosition ), Mathf.Clamp( Controller.Velocity.sqrMagnitude, 2.0f, 5.0f ) );

				}

				// Arrival starts the projectile clip; setting mAttackStarted stops all further
				// navigation in this action.
				if ( Controller.Navigator.ArrivedAtGoal == true )
				{
					CrossFadeAnimation( AnimationIds.AttackProjectile, WrapMode.ClampForever );

					mAttackStarted = true;
				}

				// A stuck navigator fails the action even if arrival was also reported on the same
				// frame.
				if ( Controller.Navigator.IsStuck == true )
				{
					Status = eStatus.kFailure;
				}

			}
        }
		
		//--------------------------------------------
		// Quit.
		public override void Exit()
		{
            if (mAttackGrantedBySquad)
            {
		    	Controller.Squad.WeakAttacking = false;
                mAttackGrantedBySquad = false;
            }
		    
			base.Exit();
		}

		/// <summary>
		/// Picks a point past the target along the camera's horizontal view, so the harpy moves to
		/// the far side of the target as seen from the camera, stopping short of walls.
		/// </summary>
		Vector3 GetProjectilePosition()
		{
			Vector3 position = Vector3.zero;

			// Reflect across the up normal only flips y; with y zeroed below, the result is the
			// camera's horizontal forward direction.
			Vector3 cameraReflect = Vector3.Reflect( Camera.main.transform.forward, Vector3.up );

			// Random distance between 75% and 100% of the engage distance: with an engage distance
			// of 8 that is 6 to 8.
			float distance = Controller.RandomGenerator.Range( mPerception.mEngageDistance * 0.75f, mPerception.mEngageDistance );

	        cameraReflect.y = 0.0f;
	        
	        cameraReflect.Normalize();
	        
	        // The direction is varied by GetRandomDirection with limits -30 and 30.
	        cameraReflect = Controller.GetRandomDirection( cameraReflect, -30, 30 );

			RaycastHit hitInfo;

			// The ray starts at the target and reaches only as far as the chosen distance.
			if ( Physics.Raycast( mPerception.Knowledge.TargetPosition, cameraReflect, out hitInfo, distance, mLayerMask ) == true )
			{
				// A blocked ray gives the hit point pushed out along the surface normal by the
				// capsule radius, so the goal lies that far off the surface.
				position = hitInfo.point + hitInfo.normal * Controller.CharacterController.radius;
			}
			else
			{
				// A clear ray gives the point at the full random distance.
				position = mPerception.Knowledge.TargetPosition + cameraReflect * distance;
			}

			// With DebugEnemy set, a green line from target to firing position shows for 3
			// seconds.
			if (Controller.DebugEnemy)
			{
				Debug.DrawLine( mPerception.Knowledge.TargetPosition, position, Color.green, 3.0f );
			}

			return position;
		}
	}
	
	
	//============================================
	// ATTACK LONG RANGE
	
	public sealed class AttackSwoopInAction : AttackAction
	{
		/// <summary>
		/// Flies to a clear point 12 units from where the target is heading, then plays the swoop
		/// clip; this action fails when no clear point is found.
		/// </summary>
		public const string mId = "AttackSwoopInAction";

		private bool mAttackGrantedBySquad;
        private bool mAttackStarted;
        private string mAnimationId;
        private Vector3 mGoalPosition;
        
        int mLayerMask = (1 << LayerMask.NameToLayer("Wall")) + (1 << LayerMask.NameToLayer("Breakable"));
		
		//--------------------------------------------
		// Constructor.
		public AttackSwoopInAction(enemyController controller) : base(controller) {}
		
		//-------------------------------------------		
		// Query Methods.
		public override string GetId() 
		{
			return mId;
		}
		
		//--------------------------------------------
		// Enter.
		public override void Enter()
		{
			base.Enter();
			
			if ( Status != eStatus.kRunning )
			{
				return;
			}
			
			// Vector3.zero is the signal for no clear direction, and ends the action as failure
			// before any animation or path request.
			mGoalPosition = GetSwoopInStartPosition();

			if ( mGoalPosition == Vector3.zero )
			{
				Status = eStatus.kFailure;

				return;
			}
			
            mAttackStarted = false;
            
            CrossFadeAnimation(HarpyController.AnimationIds.Fly, WrapMode.Loop );

			// Travel to the start point uses the fly speed rather than the hover speed.
			Controller.RequestNavigatorStaticPath( mGoalPosition, Controller.mFlySpeed );
		}
        
        //--------------------------------------------
        public override void Update()
        {
        	base.Update();

        	if ( mAttackStarted == false )
        	{
                Vector3 goalDirection;
				// Movement passes a fixed 2 to Move, and the harpy turns toward the target only on
				// frames where the navigator yields a direction.
				if ( Controller.UpdateNavigator( mGoalPosition, out goalDirection ) == true )
				{
			        Controller.GoalSpeed = Controller.mFlySpeed;

					Controller.Move( Controller.GetDirectionToTarget( mGoalPosition ), 2.0f );

					Controller.TurnTowardsDirection( mPerception.Knowledge.TargetDirection );
				}

				// Arrival starts the swoop clip once; afterwards Update does no more navigation.
				if ( Controller.Navigator.ArrivedAtGoal == true )
				{
					CrossFadeAnimation( AnimationIds.AttackSwoopIn, WrapMode.ClampForever );

					mAttackStarted = true;
				}

				if ( Controller.Navigator.IsStuck == true )
				{
					Status = eStatus.kFailure;
				}

			}
        }
		
		//--------------------------------------------
		// Quit.
		public override void Exit()
		{
            if (mAttackGrantedBySquad)
            {
		    	Controller.Squad.WeakAttacking = false;
                mAttackGrantedBySquad = false;
            }
		    
			base.Exit();
		}

		/// <summary>
		/// Tries up to 6 directions around the line from the target back toward the harpy,
		/// returning the first point 12 units out with no wall or breakable in between, or
		/// Vector3.zero if all are blocked.
		/// </summary>
		Vector3 GetSwoopInStartPosition()
		{
			Vector3 position = Vector3.zero;

	        float radius = 12.0f;

			RaycastHit hitInfo;

			bool positionFound = false;
					
			// The loop stops at the first clear direction.
			for ( int i = 0; positionFound == false && i < 6; ++i )
			{
				// Try i spreads the random direction by plus or minus 50*i degrees: try 0 uses the
				// exact direction away from the target, try 1 up to 50 degrees off, try 2 up to
				// 100.
				Vector3 swoopInDirection = Controller.GetRandomDirection( -mPerception.Knowledge.TargetDirection, -50 * i, 50 * i );

				// Predicts the target's position from its facing and speed. Example: speed 4,
				// facing +x, deltaTime 0.02 gives a point 3.92 units along +x.
				Vector3 targetPosition = mPerception.Knowledge.TargetPosition + (mPerception.Knowledge.TargetFacingDirection * mPerception.Knowledge.TargetSpeed * (1.0f - Time.deltaTime));

				// Every try casts from the predicted position, not from the target's current
				// position.
				if ( Physics.Raycast( targetPosition, swoopInDirection, out hitInfo, radius, mLayerMask ) == false )
				{
					position = targetPosition + swoopInDirection * radius;

					positionFound = true;
				}
			}

			// The red debug line is drawn from the target's current position, not the predicted
			// one.
			if (Controller.DebugEnemy)
			{
				Debug.DrawLine( mPerception.Knowledge.TargetPosition, position, Color.red, 3.0f );
			}

			return position;
		}
	}
	
	
	//============================================
	// HIT
	
	public sealed class HarpyHitAction : HitAction
	{
		/// <summary>
		/// Builds the mask of Wall and Floor layer bits that FallOverCliff treats as solid ground.
		/// </summary>
		public HarpyHitAction( enemyController controller ) : base( controller ) 
        {          
            mWallLayerMask = (1 << LayerMask.NameToLayer("Wall")) + (1 << LayerMask.NameToLayer("Floor"));
        }
        
		public const string mId = "HarpyHitAction";
        
        int mWallLayerMask;
    	
		//-------------------------------------------
		// Query Methods.
		public override string GetId() 
		{
			return mId;
		}
        
        
        bool FallOverCliff(Vector3 hitDirection)
        {
            Vector3 position = Controller.GetPosition() + hitDirection;
            
            Vector3 end = position + Vector3.down * 10;
            
            return !Physics.Linecast(position, end, mWallLayerMask);
        }
        
        
        /// <summary>
        /// Applies a standard hit: records it as LastDamage, faces the target, takes health, plays
        /// blood and one impact sound, then chooses a reaction clip from the damage flags and
        /// remaining health, and finally adds fire or electricity effects.
        /// </summary>
        protected override void ProcessStandardAttack()
        {
            // Only logs; processing continues even when health is already gone.
            if (Controller.Health <= 0)
            {
                Debug.LogError("Should not come here with zero health!");
            }

			damageParams damageParams = mPerception.Knowledge.DamageParams;
			Controller.LastDamage = damageParams;

			// Faces the target in the horizontal plane with 0 as the second argument before the
			// damage is taken.
			Controller.TurnTowardsTargetXZ( mPerception.Knowledge.TargetPosition, 0.0f );

			// Health is reduced before any clip is chosen, so every check below sees the health
			// after this hit.
			Controller.ReduceHealth( damageParams.mDamageAmount, damageParams.mDamageFlags );

			Controller.EffectManager.Emit( HarpyController.EffectIds.Hit );

			// The else-if order plays one sound at most: critical wins over normal, normal over
			// strong.
			if ( (damageParams.mDamageFlags & (uint)damageParams.kDamageFlagCriticalAttack) != 0 )
			{
				Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(HarpyController.SoundEffectBags.CriticalHit);
			}
			else if ( (damageParams.mDamageFlags & (uint)damageParams.kDamageFlagNormalAttack) != 0 )
			{
				Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(HarpyController.SoundEffectBags.HitNorm);
			}
			else if ( (damageParams.mDamageFlags & (uint)damageParams.kDamageFlagStrongAttack) != 0 )
			{
				Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(HarpyController.SoundEffectBags.HitStrong);
			}
			
            //Check for falling off cliff first
            if (FallOverCliff(damageParams.mDamageDirection))
            {
                // Cliff toss: a hit that pushes toward a drop plays the cliff clip whatever the
                // attack flags are.
                if (Controller.Health <= 0)
                {
                    CrossFadeAnimation( AnimationIds.KnockdownTossedDeathOverCliff, WrapMode.ClampForever);
                }
                else
                {
                    CrossFadeAnimation( AnimationIds.KnockdownTossedOverCliff, WrapMode.ClampForever);
                }
            }
            else
            {
                // Normal attacks are sorted by ground, aerial, or neither.
                if ( (damageParams.mDamageFlags & (uint)damageParams.kDamageFlagNormalAttack) != 0 )
                {
                    // Ground normal hits: left or right plays the side hit while alive or the
                    // ground knockdown when dead; with neither flag, airflop plays and its end
                    // decides death or recovery. Example: normal+ground+left leaving 30 health
                    // gives HitLeft.
                    if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagGroundAttack) != 0)
                    {
                        if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagLeftAttack) != 0)
                        {
                            if (Controller.Health <= 0)
                            {
                                CrossFadeAnimation( Controller.SelectRandomFromBag(AnimationBags.KnockdownGroundOnNoHealth), WrapMode.ClampForever);
                            } 
                            else
                            {
                                CrossFadeAnimation(AnimationIds.HitLeft, WrapMode.ClampForever);
                            }
                        }
                        else if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagRightAttack) != 0)
                        {
                            if (Controller.Health <= 0)
                            {
                                CrossFadeAnimation( Controller.SelectRandomFromBag(AnimationBags.KnockdownGroundOnNoHealth), WrapMode.ClampForever);
                            } 
                            else
                            {
                                CrossFadeAnimation(AnimationIds.HitRight, WrapMode.ClampForever);
                            }
                        }
                        else
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownAirflop, WrapMode.ClampForever);
                        }
                    }
                    else if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagAerialAttack) != 0)
                    {
                        // Strong aerial hits with zero damage give the tossed head-attached
                        // knockdown; those dealing damage give airflop.
                        if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagStrongAttack) != 0)
                        {
                            if (damageParams.mDamageAmount < Mathf.Epsilon)
                            {
                                CrossFadeAnimation( AnimationIds.KnockdownTossedAttached, WrapMode.ClampForever);
                            }
                            else
                            {
                                CrossFadeAnimation( AnimationIds.KnockdownAirflop, WrapMode.ClampForever);
                            }
                        }
                        else if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagSpecialAttack) != 0)
                        {
                            CrossFadeAnimation( AnimationIds.KnockdownAirflop, WrapMode.ClampForever);
                        }
                        else if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagLeftAttack) != 0 || (damageParams.mDamageFlags & (uint)damageParams.kDamageFlagRightAttack) != 0)
                        {
                            // CurrentAnimationId is still the clip from before this hit, so a side
                            // hit that lands during an airflop becomes a toss, and otherwise a
                            // ground knockdown.
                            if (CurrentAnimationId() != null && CurrentAnimationId() == AnimationIds.KnockdownAirflop)
                            {
                                if (Controller.Health <= 0)
                                {
                                    CrossFadeAnimation( Controller.SelectRandomFromBag(AnimationBags.KnockdownTossedOnNoHealth), WrapMode.ClampForever);
                                }
                                else
                                {
                                    CrossFadeAnimation( AnimationIds.KnockdownTossedAttached, WrapMode.ClampForever);
                                }
                            }
                            else
                            {
                                if (Controller.Health <= 0)
                                {
                                    CrossFadeAnimation( Controller.SelectRandomFromBag(AnimationBags.KnockdownGroundOnNoHealth), WrapMode.ClampForever);
                                }
                                else
                                {
                                    CrossFadeAnimation( AnimationIds.KnockdownGroundAttached, WrapMode.ClampForever);
                                }
                            }
                        }
                        else
                        {
                            // Aerial normal hits without strong, special, left or right flags are
                            // tossed.
                            if (Controller.Health <= 0)
                            {
                                CrossFadeAnimation( Controller.SelectRandomFromBag(AnimationBags.KnockdownTossedOnNoHealth), WrapMode.ClampForever);
                            }
                            else
                            {
                                CrossFadeAnimation( AnimationIds.KnockdownTossedAttached, WrapMode.ClampForever);
                            }
                        }
                    }
                    else
                    {
                        // Normal hits with neither ground nor aerial flag give a ground knockdown.
                        if (Controller.Health <= 0)
                        {
                            CrossFadeAnimation( Controller.SelectRandomFromBag(AnimationBags.KnockdownGroundOnNoHealth), WrapMode.ClampForever);
                        }
                        else
                        {
                            CrossFadeAnimation( AnimationIds.KnockdownGroundAttached, WrapMode.ClampForever);
                        }
                    }
                }
                else if ( (damageParams.mDamageFlags & (uint)damageParams.kDamageFlagStrongAttack) != 0 )
                {
                    // Strong ground hits are tossed.
                    if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagGroundAttack) != 0)
                    {
                        if (Controller.Health <= 0)
                        {
                            CrossFadeAnimation( Controller.SelectRandomFromBag(AnimationBags.KnockdownTossedOnNoHealth), WrapMode.ClampForever);
                        }
                        else
                        {
                            CrossFadeAnimation( AnimationIds.KnockdownTossedAttached, WrapMode.ClampForever);
                        }
                    }
                    else if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagAerialAttack) != 0)
                    {
                        // Strong aerial hits follow the same zero-damage rule as the aerial normal
                        // case.
                        if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagStrongAttack) != 0)
                        {
                            if (damageParams.mDamageAmount < Mathf.Epsilon)
                            {
                                CrossFadeAnimation( AnimationIds.KnockdownTossedAttached, WrapMode.ClampForever);
                            }
                            else
                            {
                                CrossFadeAnimation( AnimationIds.KnockdownAirflop, WrapMode.ClampForever);
                            }
                        }
                        else if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagSpecialAttack) != 0)
                        {
                            CrossFadeAnimation( AnimationIds.KnockdownAirflop, WrapMode.ClampForever);
                        }
                        else
                        {
                            if (Controller.Health <= 0)
                            {
                                CrossFadeAnimation( Controller.SelectRandomFromBag(AnimationBags.KnockdownGroundOnNoHealth), WrapMode.ClampForever);
                            }
                            else
                            {
                                CrossFadeAnimation( AnimationIds.KnockdownGroundAttached, WrapMode.ClampForever);
                            }
                        }
                    }
                    else
                    {
                        // Strong hits with neither ground nor aerial flag: the tossed knockdown
                        // when dead, the ground head-attached knockdown when alive.
                        if (Controller.Health <= 0)
                        {
                            CrossFadeAnimation( Controller.SelectRandomFromBag(AnimationBags.KnockdownTossedOnNoHealth), WrapMode.ClampForever);
                        }
                        else
                        {
                            CrossFadeAnimation( AnimationIds.KnockdownGroundAttached, WrapMode.ClampForever);
                        }
                    }
                }
                else
                {
                    // A hit with neither normal nor strong flag only logs; no reaction clip is
                    // started.
                    Debug.LogError("Damage params not supported!");
                }
            }
            
            
            // Fire and electricity effects are added independently of the chosen clip, and both
            // can fire for one hit.
            if ( (damageParams.mDamageFlags & (uint)damageParams.kDamageFlagFireAttack) != 0 )
            {
                Controller.EffectManager.Emit( HarpyController.EffectIds.FireHit );
            }
            
            if ( (damageParams.mDamageFlags & (uint)damageParams.kDamageFlagElectricityAttack) != 0 )
            {
                Controller.EffectManager.Emit( HarpyController.EffectIds.ElectricityHit );
            }
        }
        
        /// <summary>
        /// Storm, fire and echo-wake specials all take full damage, play the critical sound and
        /// toss the harpy: the death bag when health is gone, the head-attached toss otherwise.
        /// </summary>
        protected override void ProcessStormSpecial()
        {        
			damageParams damageParams = mPerception.Knowledge.DamageParams;
			Controller.LastDamage = damageParams;

			Controller.TurnTowardsTargetXZ( mPerception.Knowledge.TargetPosition, 0.0f );

			Controller.ReduceHealth( damageParams.mDamageAmount, damageParams.mDamageFlags );

			Controller.EffectManager.Emit( HarpyController.EffectIds.Hit );

			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(HarpyController.SoundEffectBags.CriticalHit);
			
            if (Controller.Health <= 0)
            {
                CrossFadeAnimation( Controller.SelectRandomFromBag(AnimationBags.KnockdownTossedOnNoHealth), WrapMode.ClampForever);
            }
            else
            {
                CrossFadeAnimation( AnimationIds.KnockdownTossedAttached, WrapMode.ClampForever);
            }
        }
        
        protected override void ProcessFireSpecial()
        {
			damageParams damageParams = mPerception.Knowledge.DamageParams;
			Controller.LastDamage = damageParams;
			
			Controller.TurnTowardsTargetXZ( mPerception.Knowledge.TargetPosition, 0.0f );

			Controller.ReduceHealth( damageParams.mDamageAmount, damageParams.mDamageFlags );

			Controller.EffectManager.Emit( HarpyController.EffectIds.Hit );

			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(HarpyController.SoundEffectBags.CriticalHit);
			
            if (Controller.Health <= 0)
            {
                CrossFadeAnimation( Controller.SelectRandomFromBag(AnimationBags.KnockdownTossedOnNoHealth), WrapMode.ClampForever);
            }
            else
            {
                CrossFadeAnimation( AnimationIds.KnockdownTossedAttached, WrapMode.ClampForever);
            }
            
            // The fire special adds the fire effect after the knockdown clip starts.
            Controller.EffectManager.Emit( HarpyController.EffectIds.FireHit );
        }
		
		protected override bool OnElectricitySpecialStart()
        {
			damageParams damageParams = mPerception.Knowledge.DamageParams;
			Controller.LastDamage = damageParams;

			Controller.TurnTowardsTargetXZ( mPerception.Knowledge.TargetPosition, 0.0f );

			Controller.ReduceHealth( damageParams.mDamageAmount, damageParams.mDamageFlags );

			Controller.EffectManager.Emit( HarpyController.EffectIds.Hit );

			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(HarpyController.SoundEffectBags.CriticalHit);
			
            if (Controller.Health <= 0)
            {
                CrossFadeAnimation( Controller.SelectRandomFromBag(AnimationBags.KnockdownTossedOnNoHealth), WrapMode.ClampForever);
            }
            else
            {
                CrossFadeAnimation( AnimationIds.KnockdownTossedAttached, WrapMode.ClampForever);
            }

			// The electricity effect is emitted with a true flag and stays until
			// OnElectricitySpecialEnd stops it.
			Controller.EffectManager.Emit(HarpyController.EffectIds.ElectricityHit, true);

			return true;
		}	
         
        protected override void OnElectricitySpecialEnd()
        {
			Controller.EffectManager.Stop( HarpyController.EffectIds.ElectricityHit, false );
        }
			
        protected override void ProcessEchoWakeSpecial()
        {
			damageParams damageParams = mPerception.Knowledge.DamageParams;
			Controller.LastDamage = damageParams;

			Controller.TurnTowardsTargetXZ( mPerception.Knowledge.TargetPosition, 0.0f );

			Controller.ReduceHealth( damageParams.mDamageAmount, damageParams.mDamageFlags );

			Controller.EffectManager.Emit( HarpyController.EffectIds.Hit );

			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(HarpyController.SoundEffectBags.CriticalHit);
			
            if (Controller.Health <= 0)
            {
                CrossFadeAnimation( Controller.SelectRandomFromBag(AnimationBags.KnockdownTossedOnNoHealth), WrapMode.ClampForever);
            }
            else
            {
                CrossFadeAnimation( AnimationIds.KnockdownTossedAttached, WrapMode.ClampForever);
            }
        }		
		
		/// <summary>
		/// Petrification deals no damage here; it only faces the target, starts the freeze effect
		/// and plays the freeze sound.
		/// </summary>
		protected override bool OnPetriFreezeSpecialStart()
		{
			Controller.TurnTowardsTargetXZ( mPerception.Knowledge.TargetPosition, 0.0f );
			
			Controller.EffectManager.Emit(HarpyController.EffectIds.PetriFreeze, true);
			Controller.AudioManager.PlayRandomSoundEffect(HarpyController.SoundEffectBags.PetriFreeze);
			return true;
		}	
		
		/// <summary>
		/// Ending petrification removes the freeze effect, then emits the shatter effect and plays
		/// its sound.
		/// </summary>
		protected override void OnPetriFreezeSpecialEnd()
		{
			Controller.EffectManager.Stop( HarpyController.EffectIds.PetriFreeze , true);
			Controller.EffectManager.Emit( HarpyController.EffectIds.PetriShatter );
			Controller.AudioManager.PlayRandomSoundEffect(HarpyController.SoundEffectBags.PetriShatter);
		}			
        
        //-------------------------------------------
		// OnAnimationEnd.
		protected override void OnAnimationEnd(string animationId)
		{
            // One random multiplier from 0.8 to 1.2 is passed as the third CrossFadeAnimation
            // argument to whichever follow-up clip starts.
            float multiplier = Controller.RandomGenerator.Range(0.8f, 1.2f);
            // Airflop ending picks death or getup from the health at this moment, so a hit landed
            // during the airflop still counts.
            if (animationId == HarpyController.AnimationIds.KnockdownAirflop)
			{
                if (Controller.Health <= 0)
                {
                    CrossFadeAnimation( HarpyController.AnimationIds.KnockdownAirflopDeath, WrapMode.ClampForever, multiplier );
                }
                else
                {
                    CrossFadeAnimation( HarpyController.AnimationIds.KnockdownAirflopRecover, WrapMode.ClampForever, multiplier );
                }
            }
            else if (animationId == HarpyController.AnimationIds.KnockdownTossed)
			{
                    // The plain tossed and ground knockdowns are only chosen with no health left;
                    // the log marks any other arrival.
                    if (Controller.Health > 0)
                    {
                        Debug.LogError("Not supposed to trigger unless dead! Head cut off!");
                    }
                    
                    // The decapitator check runs before the death clip starts, once for each of
                    // these two knockdowns.
                    Onslaught.Instance.CheckDecapitatorAchieved();
                    
                    CrossFadeAnimation( HarpyController.AnimationIds.KnockdownTossedDeath, WrapMode.ClampForever, multiplier );
            }
			else if (animationId == HarpyController.AnimationIds.KnockdownTossedAttached)
			{
                // A head-attached toss ending with no health only logs: no clip starts and Status
                // is left unchanged.
                if (Controller.Health <= 0)
                {
                    Debug.LogError("Death Animation does not exist knockdown tossed attached");
                }
                else
                {
                    CrossFadeAnimation( HarpyController.AnimationIds.KnockdownTossedAttachedRecover, WrapMode.ClampForever, multiplier );
                }
            }
			else if (animationId == HarpyController.AnimationIds.KnockdownGround)
			{
                if (Controller.Health > 0)
                {
                    Debug.LogError("Not suppoed to trigger unless dead! Head cut off!");
                }
                
                Onslaught.Instance.CheckDecapitatorAchieved();
                
                CrossFadeAnimation( HarpyController.AnimationIds.KnockdownGroundDeath, WrapMode.ClampForever, multiplier );
			}
			else if (animationId == HarpyController.AnimationIds.KnockdownGroundAttached)
			{
                // Same as the tossed case: with no health only a log, otherwise the ground getup.
                if (Controller.Health <= 0)
                {
                    Debug.LogError("Death Animation does not exist knockdown ground attached");
                }
                else
                {
                    CrossFadeAnimation( HarpyController.AnimationIds.KnockdownGroundAttachedRecover, WrapMode.ClampForever, multiplier );
                }
            }
            else
            {
                    // Every other clip, such as hit reactions, getups, death and cliff clips, ends
                    // the action; no health first marks the harpy dead. Example: AirflopDeath
                    // ending sets Dead and succeeds, HitLeft ending while alive just succeeds.
                    if (Controller.Health <= 0)
					{
						mPerception.Knowledge.Dead = true;
					}
					
                    Status = eStatus.kSuccess;
            }
		}
	}
	
	
	
	//============================================
	// DEATH

	public sealed class HarpyDeathAction : DeathAction
	{
		public const string mId = "HarpyDeathAction";

		//-------------------------------------------
		// Constructor.
		public HarpyDeathAction( enemyController controller ) : base( controller ){}
		
		
		//-------------------------------------------
		// Query Methods.
		public override string GetId() 
		{
			return mId;
		}
		
		
		//--------------------------------------------
		// Enter.
		public override void Enter()
		{
			base.Enter();
			
			// Dying runs after the base Enter, with true for both arguments of Die.
			Controller.Die( true, true );
	
		}
	}
}
