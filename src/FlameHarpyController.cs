/*
 * Drives one enemy type through behaviour-tree actions. Each action is a nested class that sets
 * animations, movement and a success or failure status on its controller. Clip, effect and sound
 * names sit in static lookup classes, so actions compare ids with the same constants they play.
 * Most actions advance by chaining clips in OnAnimationEnd, where the id of the clip that just
 * ended picks the next clip or the final status. The roll attack can kill the harpy itself, and
 * the hit action turns damage flags and remaining health into knockdown chains that end in death
 * or recovery.
 */
using UnityEngine;
using Talvavan.BehaviorTree;

public class FlameHarpyController : enemyGroundController
{	
	public static class BoneNames
	{
		public const string RigRoot	= "FlameHarpy/fhm:Compensator/fhm:Root";
	}
	
	/// <summary>
	/// Clip ids passed to the play and crossfade helpers and compared in OnAnimationEnd.
	/// KnockdownGroundAttachedRecover and KnockdownAirflopRecover hold the same id, so both name
	/// one clip and compare equal.
	/// </summary>
	public static class AnimationIds
	{
		public const string Idle 					= "IDLE";
		public const string WalkStart				= "IDLE_TO_CRAWL";
		public const string Walk					= "WALK_CRAWL";
		public const string WalkStop				= "CRAWL_TO_IDLE";
		public const string WalkBackward 			= "WALK_BACKWARD";
		public const string FloatLeft	 			= "MOVE_LEFT";
		public const string FloatRight	 			= "MOVE_RIGHT";
		public const string AttackA 				= "ATTACK_FORWARD_A";
		public const string AttackB 				= "ATTACK_FORWARD_B";
		public const string Hit						= "HIT_REACTION";
		public const string HitRight 				= "HIT_REACTION_RIGHT";
		public const string HitLeft 				= "HIT_REACTION_LEFT";
		public const string AttackRollBegin			= "IDLE_ATTACK_TRANSITION";
		public const string AttackRoll				= "ATTACK_ROLL";
		public const string AttackRollHit			= "ATTACK_ROLL_HIT";
		public const string AttackRollExplode		= "ATTACK_ROLL_EXPLODE";
		public const string AttackRollExplodeDeath	= "ATTACK_ROLL_EXPLODE_DEATH";
		public const string KnockdownGround			= "KNOCKDOWN";
		public const string KnockdownGroundAttached	= "KNOCKDOWN_HEADATTACHED";
		public const string KnockdownGroundDeath	= "KNOCKDOWN_DEATH";
		public const string KnockdownGroundAttachedRecover	= "KNOCKDOWN_AIRFLOP_GETUP";
		public const string KnockdownGroundAttachedDeath	= "KNOCKDOWN_HEADATTACHED_DEATH";
		public const string KnockdownTossed					= "KNOCKDOWN_TOSSED";
		public const string KnockdownTossedAttached			= "KNOCKDOWN_TOSSED_HEADATTACHED";
		public const string KnockdownTossedAttachedDeath	= "KNOCKDOWN_TOSSED_HEADATTACHED_DEATH";
		public const string KnockdownTossedAttachedRecover	= "KNOCKDOWN_TOSSED_GETUP";
		public const string KnockdownTossedDeath			= "KNOCKDOWN_TOSSED_DEATH";
		public const string KnockdownAirflop				= "KNOCKDOWN_AIRFLOP";
		public const string KnockdownAirflopDeath			= "KNOCKDOWN_AIRFLOP_DEATH";
		public const string KnockdownAirflopRecover			= "KNOCKDOWN_AIRFLOP_GETUP";
		public const string WallEntrance					= "ENTRANCE_WALL_CLIMB";
	}
	
	/// <summary>
	/// Groups of clip ids from which SelectRandomFromBag draws one entry. The two OnNoHealth bags
	/// are used when a hit leaves health at or below zero.
	/// </summary>
	public static class AnimationBags
	{
		public static string[] Attack = 
		{
			AnimationIds.AttackA,
			AnimationIds.AttackB
		};
		
		public static string[] AttackRoll =
		{
			AnimationIds.AttackRollExplode,
			AnimationIds.AttackRollHit
		};
		
		public static string[] KnockdownGroundOnNoHealth =
		{
			AnimationIds.KnockdownGround,
			AnimationIds.KnockdownGroundAttached
		};
		
		public static string[] KnockdownTossedOnNoHealth =
		{
			AnimationIds.KnockdownTossed,
			AnimationIds.KnockdownTossedAttached
		};
	}
	
	/// <summary>
	/// Effect names passed to EffectManager.Emit and Stop.
	/// </summary>
	public static class EffectIds
	{
		public const string ArmorBuffUp 	= "ArmorBuffPowerUp";
		public const string AttackBuffUp 	= "AttackBuffPowerUp";
		public const string FireHit  		= "EnemyTorched";
		public const string ElectricityHit  = "EnemyShocked";
		public const string Blood			= "BloodSplatter";
		public const string PetriFreeze		= "EnemyFrozen";
		public const string PetriShatter	= "EnemyFrozenShatter";
	}
	
	/// <summary>
	/// Sound name arrays. The PlayRandom helpers pick one entry, while the buff handlers read index
	/// 0 directly, so Buff must keep at least one entry.
	/// </summary>
	public static class SoundEffectBags
	{
		public static string[] HitNorm =
		{
			"sfx_blade_bodyhit1",
			"sfx_blade_bodyhit2",
			"sfx_blade_bodyhit3",
			"sfx_blade_bodyhit4"
		};
		
		public static string[] HitStrong = 
		{
			"sfx_heavyblade_bodyhit1",
			"sfx_heavyblade_bodyhit2"
		};
		
		public static string[] Taunt = 
		{
			"sfx_flameharpy_taunt_1",
			"sfx_flameharpy_taunt_2"
		};
		
		public static string[] Attack = 
		{
			"sfx_flameharpy_attackgruntB_2"
		};
		
		public static string[] Buff =
		{
			"sfx_powerup"
		};
		
		public static string[] CriticalHit = 
		{
			"sfx_criticalhit"
		};
		
		public static string[] PetriFreeze =
		{
			"sfx_petri_freeze"
		};
		
		public static string[] PetriShatter =
		{
			"sfx_petri_freeze_break_out"
		};
	}
	
	/// <summary>
	/// Entrance step that either climbs in from a wall or walks in from the floor, chosen once in
	/// Enter by a probe ahead of the harpy. Gravity is off for the whole step and back on in Exit.
	/// Only a successful finish marks the spawn entrance as done in the perception knowledge.
	/// </summary>
	public sealed class FlameHarpyEntranceAction : GroundBaseAction
	{
		public const string mId = "FlameHarpyEntranceAction";
		
		private enum eEntranceType
		{
			kWall,
			kFloor
		}
		
		private eEntranceType mType;
		private Vector3 mStartPosition;
		/// <summary>
		/// Bitmask with only the Wall layer bit set, used to limit the entrance probe.
		/// </summary>
		private int mWallsMask = 1 << LayerMask.NameToLayer("Wall");
		
		public FlameHarpyEntranceAction(enemyController controller) : base(controller)
		{}
		
		public override string GetId()
		{
			return mId;
		}
		
		public override void Enter()
		{
			base.Enter();
			
			// Gravity stays off for the whole entrance, and Exit turns it back on whether the step
			// succeeded or not.
			Controller.EnableGravity = false;
			
			Vector3 rayStart = Controller.GetPosition();
			rayStart.y += 0.1f;
			
			// The probe runs 4 units along the facing, 0.1 above the position. For example, a wall
			// 3 units ahead lies on the segment and is found, while a wall 5 units ahead is not.
			Vector3 rayEnd	= rayStart + (Controller.transform.forward * 4f);
			
			// Linecast runs from the far end back toward the harpy, and any Wall-layer collider on
			// the segment selects the wall climb.
			if (Physics.Linecast(rayEnd, rayStart, mWallsMask))
			{
				PlayAnimation(AnimationIds.WallEntrance, WrapMode.ClampForever);
				mType = eEntranceType.kWall;
			}
			else
			{
				// Walk is clamped rather than looped here, so the end of the clip reaches
				// OnAnimationEnd and finishes the entrance.
				PlayAnimation(AnimationIds.Walk, WrapMode.ClampForever);
				mType = eEntranceType.kFloor;
			}

			if (Controller.DebugEnemy)
			{
				Debug.DrawLine(rayStart, rayEnd, Color.white, 3f);
			}
		}
		
		public override void Update()
		{
			base.Update();
		}
		
		public override void Exit()
		{
			Controller.EnableGravity = true;
			
			// Only success sets the flag, so an interrupted entrance leaves
			// SpawnEntranceTransitioned unchanged.
			if (Status == eStatus.kSuccess)
			{
				Perception.Knowledge.SpawnEntranceTransitioned = true;
			}
			
			base.Exit();
		}
		
		/// <summary>
		/// The wall climb chains into the crawl-to-idle clip. The end of that clip, or of the floor
		/// walk, reports success.
		/// </summary>
		protected override void OnAnimationEnd(string animationId)
		{
			if (animationId == AnimationIds.WallEntrance)
			{
				CrossFadeAnimation(AnimationIds.WalkStop, WrapMode.ClampForever);
			}
			else
			{
				Status = eStatus.kSuccess;
			}
		}
	}

	public sealed class FlameHarpyIdleAction : IdleAction
	{
		public const string mId = "FlameHarpyIdleAction";
		
		public FlameHarpyIdleAction(enemyController controller) : base(controller)
		{
			SetIdleAnimations(new string[]
			{ 
				AnimationIds.Idle
			});
		}
		
		public override string GetId()
		{
			return mId;
		}
	}
	
	/// <summary>
	/// Turns toward the target using the sideways float clips as the left and right turn
	/// animations.
	/// </summary>
	public sealed class FlameHarpyTurnTowardsTargetAction : TurnTowardsTargetAction
	{
		public const string mId = "FlameHarpyTurnTowardsTargetAction";
		
		public FlameHarpyTurnTowardsTargetAction(enemyController controller) : base(controller)
		{
			SetTurnAnimations(AnimationIds.FloatLeft, AnimationIds.FloatRight);
		}
		
		public override string GetId()
		{
			return mId;
		}
	}
	
	/// <summary>
	/// Backs away from the target with the backward walk clip. It succeeds on arrival and fails
	/// when the base reports it is stuck.
	/// </summary>
	public sealed class FlameHarpyRetreatAwayFromTargetAction : RetreatAwayFromTargetAction
	{
		public const string mId = "FlameHarpyRetreatAwayFromTargetAction";
	
		public FlameHarpyRetreatAwayFromTargetAction(enemyController controller) : base(controller)
		{}
	
		public override string GetId()
		{
			return mId;
		}
		
		public override void Enter()
		{
			base.Enter();
			CrossFadeAnimation(AnimationIds.WalkBackward, WrapMode.Loop, 1f, 0f);
		}
		
		/// <summary>
		/// GoalSpeed is the walk speed, and the move factor is the remaining distance clamped to
		/// 1..3. For example, a distance of 0.4 gives 1, 2 gives 2 and 5 gives 3, so the harpy
		/// slows near the goal but never below 1.
		/// </summary>
		protected override void OnMove(Vector3 direction)
		{
			Controller.GoalSpeed = Controller.mWalkSpeed;
			
			Vector3 distanceToGoal = mGoalPosition - Controller.GetPosition();
			float speed = Mathf.Clamp(distanceToGoal.magnitude, 1f, 3f);
			
			Controller.Move(direction, speed);
		}
		
		protected override void OnArrivedAtGoal()
		{
			Status = eStatus.kSuccess;
		}
		
		protected override void OnStuck()
		{
			Status = eStatus.kFailure;
		}
	}
	
	/// <summary>
	/// Closes on the target in a roll. A transition clip plays first, then a looping roll, and on
	/// arrival or when stuck a roll-hit clip. The outcome waits in mStatus and becomes Status only
	/// when the roll-hit clip ends, so the action keeps running until then.
	/// </summary>
	public sealed class FlameHarpyApproachTargetAction : ApproachTargetAction
	{
		public const string mId = "FlameHarpyApproachTargetAction";
		
		private eStatus mStatus;
		
		public FlameHarpyApproachTargetAction(enemyController controller) : base(controller)
		{
			mStatus = eStatus.kRunning;
		}
	
		public override string GetId()
		{
			return mId;
		}
		
		public override void Enter()
		{
			base.Enter();
			// Reset on each entry, because the same instance may run again after an earlier
			// success or failure.
			mStatus = eStatus.kRunning;
			CrossFadeAnimation(AnimationIds.AttackRollBegin, WrapMode.ClampForever);
		}
		
		/// <summary>
		/// The direction argument is not used. Movement and facing both follow the target direction
		/// from perception, at roll speed, with the same 1..3 distance clamp as the retreat.
		/// </summary>
		protected override void OnMove (Vector3 direction)
		{
			Controller.GoalSpeed = ((FlameHarpyController)Controller).mRollSpeed;
			
			Vector3 distanceToGoal = mCurrentGoalPosition - Controller.GetPosition();
			float speed = Mathf.Clamp(distanceToGoal.magnitude, 1f, 3f);
			Controller.Move(mPerception.Knowledge.TargetDirection, speed);
			Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
		}
		
		protected override void OnArrivedAtGoal()
		{
			// The guard keeps a repeated arrival call from restarting a roll-hit clip that is
			// already playing.
			if (CurrentAnimationId() != AnimationIds.AttackRollHit)
			{
				CrossFadeAnimation(AnimationIds.AttackRollHit, WrapMode.ClampForever);
			}
			
			mStatus = eStatus.kSuccess;
		}
		
		protected override void OnStuck()
		{
			if (CurrentAnimationId() != AnimationIds.AttackRollHit)
			{
				CrossFadeAnimation(AnimationIds.AttackRollHit, WrapMode.ClampForever);
			}
			
			mStatus = eStatus.kFailure;
		}
		
		/// <summary>
		/// The roll transition hands over to the looping roll. Only the end of the roll-hit clip
		/// publishes mStatus, so success or failure waits for that clip.
		/// </summary>
		protected override void OnAnimationEnd(string animationId)
		{
			if (animationId == AnimationIds.AttackRollBegin)
			{
				CrossFadeAnimation(AnimationIds.AttackRoll, WrapMode.Loop);
			}
			else if (animationId == AnimationIds.AttackRollHit)
			{
				Status = mStatus;
			}
		}
	}
	
	/// <summary>
	/// Formation movement, using walk, backward walk and the two float clips for forward, back,
	/// left and right.
	/// </summary>
	public sealed class FlameHarpyGetIntoEngageFormationAction : GetIntoEngageFormationAction
	{
		public const string mId = "FlameHarpyGetIntoEngageFormationAction";
		
		public FlameHarpyGetIntoEngageFormationAction(enemyController controller) : base(controller)
		{
			SetAnimations(AnimationIds.Walk, AnimationIds.WalkBackward, AnimationIds.FloatLeft, AnimationIds.FloatRight);
		}
		
		public override string GetId()
		{
			return mId;
		}
	}
	
	public sealed class FlameHarpySearchForTargetAction : SearchForTargetAction
	{
		public const string mId = "FlameHarpySearchForTargetAction";
		
		public FlameHarpySearchForTargetAction(enemyController controller) : base(controller)
		{
			// Search movement uses the crawl walk clip.
			SetWalkAnimation(AnimationIds.Walk);
		}
		
		public override string GetId()
		{
			return mId;
		}
	}
	
	/// <summary>
	/// Melee attack that crawls toward the target and, once within attack distance, plays one
	/// random attack clip. If the target is out of range after the attack has started,
	/// crawl-to-idle plays and its end reports failure. The end of an attack clip reports success.
	/// A squad strong-attack slot is claimed on entry when free and released in Exit.
	/// </summary>
	public sealed class CrawlAndAttackAction : AttackAction
	{
		public const string mId = "CrawlAndAttackAction";
		
		private bool mAttackGrantedBySquad;
		private bool mAttackStarted;
		
		public CrawlAndAttackAction(enemyController controller) : base(controller)
		{}
		
		public override string GetId()
		{
			return mId;
		}

		public override void Enter()
		{
			base.Enter();
			
			mAttackGrantedBySquad = false;
			mAttackStarted = false;
			
			// The slot is claimed only when the squad allows it. mAttackGrantedBySquad records the
			// claim, so Exit releases only a slot this action took.
			if (Controller.Squad.CanStrongAttack)
			{
				mAttackGrantedBySquad = true;
				Controller.Squad.StrongAttacking = true;
			}
			
			CrossFadeAnimation(AnimationIds.WalkStart, WrapMode.ClampForever);
		}
		
		public override void Update()
		{
			Controller.GoalSpeed = Controller.mWalkSpeed;
			if (mPerception.IsTargetWithinAttackDistance())
			{
				// mAttackStarted limits the random attack pick to once per entry.
				if (!mAttackStarted)
				{
					CrossFadeAnimation(Controller.SelectRandomFromBag(FlameHarpyController.AnimationBags.Attack), WrapMode.ClampForever);
					mAttackStarted = true;
				}
				
				// While attacking, the harpy keeps closing along its facing until it is within 1
				// unit of the target (squared distance 1.0).
				if ((Controller.GetPosition() - mPerception.Knowledge.TargetPosition).sqrMagnitude > 1.0f)
				{
					Controller.Move(Controller.transform.forward, 1f);
				}
			}
			else if (!mAttackStarted)
			{
				// Still out of range and the attack has not begun, so the harpy crawls along the
				// target direction.
				Controller.GoalSpeed = Controller.mWalkSpeed;
				Controller.Move(mPerception.Knowledge.TargetDirection, 1f);
			}
			else
			{
				// The attack has begun but the target is out of range, so crawl-to-idle plays
				// once. Its end fails the action in OnAnimationEnd.
				if (CurrentAnimationId() !=  AnimationIds.WalkStop)
				{
					CrossFadeAnimation(AnimationIds.WalkStop, WrapMode.ClampForever);
				}
			}
			
			// Facing follows the target every frame in every branch above.
			Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);			
		}
		
		public override void Exit()
		{
			if (mAttackGrantedBySquad)
			{
				// Releases the slot only if this entry claimed it, leaving another attacker's
				// claim untouched.
				Controller.Squad.StrongAttacking = false;
				mAttackGrantedBySquad = false;
			}
			
			base.Exit();
		}
		
		/// <summary>
		/// Walk-start hands over to the looping walk, and walk-stop means the attack missed. Any
		/// other clip end, such as an attack clip, reports success.
		/// </summary>
		protected override void OnAnimationEnd(string animationId)
		{
			if (animationId == AnimationIds.WalkStart)
			{
				CrossFadeAnimation(AnimationIds.Walk, WrapMode.Loop);
			}
			else if (animationId == AnimationIds.WalkStop)
			{
				Status = eStatus.kFailure;
			}
			else
			{
				Status = eStatus.kSuccess;
			}
		}
	}
	
	/// <summary>
	/// Roll attack with a transition clip, then a looping roll that moves forward each frame while
	/// FixedUpdate probes ahead. The first probe hit that is not one of the harpy's own colliders
	/// picks the explode or roll-hit clip. Explode drops health below zero and marks death, which
	/// Exit turns into the death event.
	/// </summary>
	public sealed class RollAndAttackAction : AttackAction
	{
		public const string mId = "RollAndAttackAction";
		
		private bool 	mIsAttackGrantedBySquad;
		private bool	mAttackStarted;
		/// <summary>
		/// Chance of choosing explode over roll-hit on a probe hit. At 1.0, any draw up to 1
		/// selects explode.
		/// </summary>
		private float	mRollExplosionProbability = 1.0f;
		
		/// <summary>
		/// Probe mask covering the Player, Wall and Enemy layers. A hit on any of them can end the
		/// roll.
		/// </summary>
		private int mLayerMask = 1 << LayerMask.NameToLayer("Player") 	 | 
				 	 			 1 << LayerMask.NameToLayer("Wall") 	 | 
				 	 			 1 << LayerMask.NameToLayer("Enemy");
				
		public RollAndAttackAction(enemyController controller) : base(controller) 
		{
			mFailOnNotClearView = false;
		}
		
		public override string GetId()
		{
			return mId;
		}
		
		public override void Enter()
		{
			base.Enter();

			// mIsAttackGrantedBySquad is not reset here. Exit clears it when it releases the slot.
			mAttackStarted = false;
			CrossFadeAnimation(AnimationIds.AttackRollBegin, WrapMode.ClampForever);
			if (Controller.Squad.CanStrongAttack)
			{
				Controller.Squad.StrongAttacking = true;
				mIsAttackGrantedBySquad = true;
			}
		}
		
		public override void Update()
		{
			// Once the explosion has marked death, the base update is skipped. mAttackStarted is
			// already set by then, so the roll movement below stops as well.
			if (!mPerception.Knowledge.Dead) 
			{
				base.Update();
			}
			
			if (!mAttackStarted)
			{
				// Movement happens only during the looping roll, not the transition, and only
				// until a hit is picked. It follows the harpy's own direction, not the target's.
				if (CurrentAnimationId() == AnimationIds.AttackRoll)
				{
					Controller.GoalSpeed = ((FlameHarpyController)Controller).mRollSpeed;
					Controller.Move(Controller.GetDirection(), 3f);
				}
			}
		}
		
		public override void FixedUpdate()
		{
			base.FixedUpdate();
			
			// The probe runs in the physics step, and stops once mAttackStarted is set.
			if (!mAttackStarted)
			{
				if (CurrentAnimationId() == AnimationIds.AttackRoll)
				{
					Vector3 direction = Controller.GetDirection();
					
					RaycastHit rayCastHit 				= new RaycastHit();

					// The ray starts at the body centre and reaches one unit plus the capsule
					// radius ahead; the harpy's own colliders are skipped by the checks below.
					// Example: radius 0.5 probes up to 1.5 units ahead.
					Vector3 origin 	 = Controller.GetPosition() + Controller.CharacterController.center;
					
					if (Physics.Raycast(origin, direction, out rayCastHit, Controller.CharacterController.radius + 1f, mLayerMask))
					{
						// A hit on the harpy's own damage collider or character controller is
						// skipped for this step, so the roll goes on.
						if (rayCastHit.collider != Controller.DamageCollider && rayCastHit.collider != Controller.CharacterController)
						{
							// The draw in 0..1 is compared with mRollExplosionProbability. For
							// example, with a probability of 0.3, a draw of 0.25 explodes and a
							// draw of 0.6 takes roll-hit.
							if (Controller.RandomGenerator.Range(0, 1.0f) <= mRollExplosionProbability)
							{
								CrossFadeAnimation(AnimationIds.AttackRollExplode, WrapMode.ClampForever);
							}
							else
							{
								CrossFadeAnimation(AnimationIds.AttackRollHit, WrapMode.ClampForever);
							}
							
							// Set before the death check, so Update and FixedUpdate stop moving
							// and probing from here on.
							mAttackStarted = true;
							
							// Death is keyed to the current clip id after the crossfade, not to
							// the random draw itself.
							if (CurrentAnimationId() == AnimationIds.AttackRollExplode)
							{
								// Health of -1 satisfies every Health <= 0 check. Dead also makes
								// Update skip base.Update.
								Controller.Health 		 = -1;
								mPerception.Knowledge.Dead = true; 
							}
							
							if (Controller.DebugEnemy) Debug.DrawLine(origin, rayCastHit.point, Color.green, 2.0f);
						}
					}
					else if (Controller.DebugEnemy)
					{
						Debug.DrawLine(origin, origin + (direction * (Controller.CharacterController.radius + 1f)), Color.yellow, 2.0f);
					}
				}
			}
		}
	
		public override void Exit()
		{
			if (mIsAttackGrantedBySquad)
			{
				Controller.Squad.StrongAttacking = false;
				mIsAttackGrantedBySquad = false;
			}
			
			// When Knowledge.Dead is set on leaving, for any reason, DeadEvent is raised with true
			// before base.Exit runs.
			if (mPerception.Knowledge.Dead) mPerception.TriggerEvent(PerceptionController.EventIds.DeadEvent, true);
			
			base.Exit ();
		}
		
		/// <summary>
		/// Explode chains into its death clip. Every other end after the transition, including that
		/// death clip and roll-hit, reports success.
		/// </summary>
		protected override void OnAnimationEnd(string animationId)
		{
			if (animationId == AnimationIds.AttackRollBegin)
			{
				CrossFadeAnimation(AnimationIds.AttackRoll, WrapMode.Loop);
			}
			else if (animationId == AnimationIds.AttackRollExplode)
			{
				CrossFadeAnimation(AnimationIds.AttackRollExplodeDeath, WrapMode.ClampForever);
			}
			else
			{
				Status = eStatus.kSuccess;
			}
		}
	}
	
	/// <summary>
	/// Hit reaction. Each damage hook reads the stored damage params, records them as LastDamage,
	/// faces the attacker, lowers health and picks a hit or knockdown clip. OnAnimationEnd then
	/// chains each knockdown into a death or recovery clip by remaining health, and the end of a
	/// final clip reports success.
	/// </summary>
	public sealed class FlameHarpyHitAction : HitAction
	{
		public const string mId = "FlameHarpyHitAction";
		
		private damageParams mPrevParams;
		
		public FlameHarpyHitAction(enemyController controller) : base(controller)
		{}
		
		public override string GetId()
		{
			return mId;
		}
		
		protected override void ProcessStandardAttack()
		{
			damageParams	damageParams	= mPerception.Knowledge.DamageParams;
			
			((FlameHarpyController)Controller).LastDamage	= damageParams;

			Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0);
			// Health is reduced before any clip is chosen, so the Health <= 0 checks below see the
			// value after this hit.
			Controller.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);
			Controller.EffectManager.Emit(EffectIds.Blood);
			
			// Sound priority is critical, then normal, then strong. A hit with none of these flags
			// plays no hit sound.
			if ((damageParams.mDamageFlags & damageParams.kDamageFlagCriticalAttack) != 0)
			{
				Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
			}
			else if ((damageParams.mDamageFlags & damageParams.kDamageFlagNormalAttack) != 0)
			{
				Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitNorm);
			}
			else if ((damageParams.mDamageFlags & damageParams.kDamageFlagStrongAttack) != 0)
			{
				Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitStrong);
			}
			
			// Flag order matters: normal is tested before strong, and ground
			// before aerial, so a mix of flags takes the first branch that matches.
			if ((damageParams.mDamageFlags & damageParams.kDamageFlagNormalAttack) != 0)
			{
				if ((damageParams.mDamageFlags & damageParams.kDamageFlagGroundAttack) != 0)
				{
					// For example, flags Normal, Ground and Left that bring health to 0 pick
					// KnockdownGround or KnockdownGroundAttached, while the same hit leaving
					// health at 5 plays HitLeft.
					if ((damageParams.mDamageFlags & damageParams.kDamageFlagLeftAttack) != 0)
					{
						if (Controller.Health <= 0)
						{
							CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownGroundOnNoHealth), WrapMode.ClampForever);
						}
						else
						{
							CrossFadeAnimation(AnimationIds.HitLeft, WrapMode.ClampForever);
						}
					}
					else if ((damageParams.mDamageFlags & damageParams.kDamageFlagRightAttack) != 0)
					{
						if (Controller.Health <= 0)
						{
							CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownTossedOnNoHealth), WrapMode.ClampForever);
						}
						else
						{
							CrossFadeAnimation(AnimationIds.HitRight, WrapMode.ClampForever);
						}
					}
					else
					{
						// A normal ground hit with no side flag, which is what WeaponDamageMessage
						// sends, flops the harpy even when health remains.
						CrossFadeAnimation(AnimationIds.KnockdownAirflop, WrapMode.ClampForever);
					}
				}
				else if ((damageParams.mDamageFlags & damageParams.kDamageFlagAerialAttack) != 0)
				{
					if ((damageParams.mDamageFlags & damageParams.kDamageFlagStrongAttack) != 0)
					{
						// A strong aerial hit with no damage (below float.Epsilon) tosses the
						// harpy, while any real damage flops it.
						if (damageParams.mDamageAmount < float.Epsilon)
						{
							CrossFadeAnimation(AnimationIds.KnockdownTossedAttached, WrapMode.ClampForever);
						}
						else
						{
							CrossFadeAnimation(AnimationIds.KnockdownAirflop, WrapMode.ClampForever);
						}
					}
					else if ((damageParams.mDamageFlags & damageParams.kDamageFlagSpecialAttack) != 0)
					{
						CrossFadeAnimation(AnimationIds.KnockdownAirflop, WrapMode.ClampForever);
					}
					else if (((damageParams.mDamageFlags & damageParams.kDamageFlagLeftAttack) != 0) ||
							 ((damageParams.mDamageFlags & damageParams.kDamageFlagRightAttack) != 0))
					{
						// A side aerial hit that lands while the harpy is already flopping
						// continues into the tossed chain. Otherwise the ground-attached knockdown
						// plays.
						if (CurrentAnimationId() != null && CurrentAnimationId() == AnimationIds.KnockdownAirflop)
						{
							if (Controller.Health <= 0)
							{
								CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownTossedOnNoHealth), WrapMode.ClampForever);
							}
							else
							{
								CrossFadeAnimation(AnimationIds.KnockdownTossedAttached, WrapMode.ClampForever);
							}
						}
						else
						{
							CrossFadeAnimation(AnimationIds.KnockdownGroundAttached, WrapMode.ClampForever);
						}
					}
					else
					{
						CrossFadeAnimation(AnimationIds.KnockdownGroundAttached, WrapMode.ClampForever);
					}
				}
				else
				{
					CrossFadeAnimation(AnimationIds.KnockdownGroundAttached, WrapMode.ClampForever);
				}
			}
			else if ((damageParams.mDamageFlags & damageParams.kDamageFlagStrongAttack) != 0)
			{
				if ((damageParams.mDamageFlags & damageParams.kDamageFlagGroundAttack) != 0)
				{
					// A strong ground hit always tosses with the head attached, whatever health
					// remains.
					CrossFadeAnimation(AnimationIds.KnockdownTossedAttached, WrapMode.ClampForever);
				}
				else if ((damageParams.mDamageFlags & damageParams.kDamageFlagAerialAttack) != 0)
				{
					if ((damageParams.mDamageFlags & damageParams.kDamageFlagStrongAttack) != 0)
					{
						if (damageParams.mDamageAmount < float.Epsilon)
						{
							CrossFadeAnimation(AnimationIds.KnockdownTossedAttached, WrapMode.ClampForever);
						}
						else
						{
							CrossFadeAnimation(AnimationIds.KnockdownAirflop, WrapMode.ClampForever);
						}
					}
					else if ((damageParams.mDamageFlags & damageParams.kDamageFlagSpecialAttack) != 0)
					{
						CrossFadeAnimation(AnimationIds.KnockdownAirflop, WrapMode.ClampForever);
					}
					else
					{
						if (Controller.Health <= 0)
						{
							CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownGroundOnNoHealth), WrapMode.ClampForever);
						}
						else
						{
							CrossFadeAnimation(AnimationIds.KnockdownGroundAttached, WrapMode.ClampForever);
						}
					}
				}
				else
				{
					// A strong hit that is neither ground nor aerial chooses between the tossed
					// death bag and the ground-attached knockdown by health.
					if (Controller.Health <= 0)
					{
						CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownTossedOnNoHealth), WrapMode.ClampForever);
					}
					else
					{
						CrossFadeAnimation(AnimationIds.KnockdownGroundAttached, WrapMode.ClampForever);
					}
				}
			}
			else
			{
				// With neither the normal nor the strong flag, no clip is chosen. Health was still
				// reduced, and the element effects below still emit.
				Debug.LogError("Damage params not supported!");
			}
			
			// The fire and electricity effects do not depend on the branch above, and both can
			// emit for one hit.
			if ((damageParams.mDamageFlags & damageParams.kDamageFlagFireAttack) != 0)
			{
				Controller.EffectManager.Emit(EffectIds.FireHit);
			}
			
			if ((damageParams.mDamageFlags & damageParams.kDamageFlagElectricityAttack) != 0)
			{
				Controller.EffectManager.Emit(EffectIds.ElectricityHit);
			}
		}
		
		/// <summary>
		/// The storm, fire, echo-wake and electricity specials all deal damage, play the critical
		/// sound and toss. KnockdownTossed always chains into its death clip in OnAnimationEnd,
		/// whatever health remains.
		/// </summary>
		protected override void ProcessStormSpecial()
		{
			damageParams	damageParams	= mPerception.Knowledge.DamageParams;
			
			Controller.LastDamage			= damageParams;
			
			Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0);
			Controller.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);
			Controller.EffectManager.Emit(EffectIds.Blood);
			
			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
			
			CrossFadeAnimation(AnimationIds.KnockdownTossed, WrapMode.ClampForever);
		}
		
		protected override void ProcessFireSpecial()
		{
			damageParams	damageParams	= mPerception.Knowledge.DamageParams;
			
			Controller.LastDamage			= damageParams;
			
			Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0);
			Controller.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);
			Controller.EffectManager.Emit(EffectIds.Blood);
			
			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
			
			CrossFadeAnimation(AnimationIds.KnockdownTossed, WrapMode.ClampForever);
			Controller.EffectManager.Emit(EffectIds.FireHit);
		}
		
		/// <summary>
		/// Returns true after starting the electricity effect with the extra true argument.
		/// OnElectricitySpecialEnd stops that effect.
		/// </summary>
		protected override bool OnElectricitySpecialStart()
		{
			damageParams	damageParams	= mPerception.Knowledge.DamageParams;
			
			Controller.LastDamage			= damageParams;
			
			Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0);
			Controller.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);
			Controller.EffectManager.Emit(EffectIds.Blood);
			
			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
			
			CrossFadeAnimation(AnimationIds.KnockdownTossed, WrapMode.ClampForever);
			
			Controller.EffectManager.Emit(EffectIds.ElectricityHit, true);
			
			return true;
		}
		
		protected override void OnElectricitySpecialEnd()
		{
			Controller.EffectManager.Stop(EffectIds.ElectricityHit, false);
		}
		
		protected override void ProcessEchoWakeSpecial ()
		{
			damageParams	damageParams	= mPerception.Knowledge.DamageParams;
			
			((FlameHarpyController)Controller).LastDamage	= damageParams;
			
			Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0);
			Controller.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);
			Controller.EffectManager.Emit(EffectIds.Blood);
			
			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
			
			CrossFadeAnimation(AnimationIds.KnockdownTossed, WrapMode.ClampForever);
		}
		
		/// <summary>
		/// Freeze start deals no damage and sets no clip. It only faces the attacker and starts the
		/// freeze effect and sound.
		/// </summary>
		protected override bool OnPetriFreezeSpecialStart ()
		{
			Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0);
			Controller.EffectManager.Emit(EffectIds.PetriFreeze, true);
			Controller.AudioManager.PlayRandomSoundEffect(SoundEffectBags.PetriFreeze);
			return true;
		}
		
		/// <summary>
		/// Freeze end stops the freeze effect, then plays the shatter effect and sound.
		/// </summary>
		protected override void OnPetriFreezeSpecialEnd ()
		{
			Controller.EffectManager.Stop(EffectIds.PetriFreeze, true);
			Controller.EffectManager.Emit(EffectIds.PetriShatter);
			Controller.AudioManager.PlayRandomSoundEffect(SoundEffectBags.PetriShatter);
		}
		
		/// <summary>
		/// Runs on each clip end during the hit. With health at or below zero, the character
		/// controller is switched off first.
		/// </summary>
		protected override void OnAnimationEnd(string animationId)
		{
			if (Controller.Health <= 0)
			{
				Controller.CharacterController.enabled = false;
			}
			
			// Follow-up clips get a random speed in 0.8..1.2 as the crossfade speed argument. For
			// example, 1.1 is 10% above the normal rate.
			float mRandomAnimSpeed = Controller.RandomGenerator.Range(0.8f, 1.2f);
			
			if (animationId == AnimationIds.KnockdownAirflop)
			{
				if (Controller.Health <= 0)
				{
					CrossFadeAnimation(AnimationIds.KnockdownAirflopDeath, WrapMode.ClampForever, mRandomAnimSpeed);
				}
				else
				{
					CrossFadeAnimation(AnimationIds.KnockdownAirflopRecover, WrapMode.ClampForever, mRandomAnimSpeed);
				}
			}
			else if (animationId == AnimationIds.KnockdownTossed)
			{
				// Both plain knockdowns, tossed and ground, go straight to their death clip and
				// run the achievement check before it.
				Onslaught.Instance.CheckDecapitatorAchieved();
				
				CrossFadeAnimation(AnimationIds.KnockdownTossedDeath, WrapMode.ClampForever, mRandomAnimSpeed);
			}
			else if (animationId == AnimationIds.KnockdownTossedAttached)
			{
				// Tossed-attached and ground-attached knockdowns choose death or a getup clip by
				// remaining health.
				if (Controller.Health <= 0)
				{
					CrossFadeAnimation(AnimationIds.KnockdownTossedAttachedDeath, WrapMode.ClampForever, mRandomAnimSpeed); 
				}
				else
				{
					CrossFadeAnimation(AnimationIds.KnockdownTossedAttachedRecover, WrapMode.ClampForever, mRandomAnimSpeed);
				}
			}
			else if (animationId == AnimationIds.KnockdownGround)
			{
				Onslaught.Instance.CheckDecapitatorAchieved();
				
				CrossFadeAnimation(AnimationIds.KnockdownGroundDeath, WrapMode.ClampForever, mRandomAnimSpeed);
			}
			else if (animationId == AnimationIds.KnockdownGroundAttached)
			{
				if (Controller.Health <= 0)
				{
					CrossFadeAnimation(AnimationIds.KnockdownGroundAttachedDeath, WrapMode.ClampForever, mRandomAnimSpeed);
				}
				else
				{
					CrossFadeAnimation(AnimationIds.KnockdownAirflopRecover, WrapMode.ClampForever, mRandomAnimSpeed);
				}
			}
			else
			{
				// Any other end, such as a hit reaction, a getup or a death clip, finishes the
				// action. At zero health or below, it also marks the harpy dead.
				if (Controller.Health <= 0)
				{
					mPerception.Knowledge.Dead = true;
				}
				
				Status = eStatus.kSuccess;
			}
		}
	}
	
	public sealed class FlameHarpyDeathAction : DeathAction
	{
		public const string mId = "FlameHarpyDeathAction";
		
		public FlameHarpyDeathAction(enemyController controller) : base(controller)
		{}
		
		public override string GetId()
		{
			return mId;
		}
		
		/// <summary>
		/// Calls Die(true, true) on entry, after the base setup.
		/// </summary>
		public override void Enter()
		{
			base.Enter();
			
			Controller.Die(true, true);
		}
	}
	
	/// <summary>
	/// Roll speed that the approach and roll actions set as GoalSpeed. Unity serializes this public
	/// field.
	/// </summary>
	public float 				mRollSpeed;
	
	/// <summary>
	/// Starts at full health and classes the harpy as a strong enemy.
	/// </summary>
	protected override void OnAwake()
	{
		Health				= MaxHealth;
		mType				= EnemyType.Strong;
	}
	
	protected override void OnReset ()
	{		
		base.OnReset ();
	}
	
	/// <summary>
	/// Melee hit callback. It ignores the harpy's own damage collider and damages only colliders
	/// tagged Player, or any collider when the current target is the same species. It sends a
	/// normal ground attack of AttackDamage along the model's forward up the hierarchy, and
	/// DontRequireReceiver avoids an error when nothing handles DamageMessage.
	/// </summary>
	public void WeaponDamageMessage(Collider collider)
	{
		if (collider == DamageCollider) return;
		
		if (collider.CompareTag("Player") || mPerceptionController.Knowledge.TargetSameSpecies)
		{
			damageParams	damageParams		= new damageParams();
			damageParams.mDamageAmount			= AttackDamage;
			damageParams.mDamageFlags			= damageParams.kDamageFlagNormalAttack | damageParams.kDamageFlagGroundAttack;
			damageParams.mDamageDirection		= ModelTransform.transform.forward;
			
			collider.gameObject.SendMessageUpwards("DamageMessage", damageParams, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Plays the first buff sound and the armor buff effect.
	/// </summary>
	protected override void OnArmorBuffApplied ()
	{
		mAudioManager.PlayOneShot(SoundEffectBags.Buff[0]);
		mEffectManager.Emit(EffectIds.ArmorBuffUp);
	}
	
	/// <summary>
	/// Plays the first buff sound and the attack buff effect.
	/// </summary>
	protected override void OnAttackBuffApplied ()
	{
		mAudioManager.PlayOneShot(SoundEffectBags.Buff[0]);
		mEffectManager.Emit(EffectIds.AttackBuffUp);
	}
}
