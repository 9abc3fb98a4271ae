/*
 * Builds a boss enemy on the ground controller and defines the behavior-tree actions that drive
 * it: idle, taunt, turn, retreat, approach, search, buff, three ranges of attack, hit, stun,
 * quick-time event and death. Every action reads the shared perception knowledge for target
 * position, damage parameters and the Qte, Dead and Stun flags, then drives the owning
 * controller's movement and animation and reports back through Status. Attack actions first move
 * into range and then set ReadyToAttack, whose setter runs the attack callback chosen by the
 * concrete subclass. Hit and stun actions reduce health and may raise QteEvent, DeadEvent or
 * StunnedEvent on the perception's event dictionary. The controller itself hands its target to the
 * AI component and sends weapon damage to colliders it touches.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(ShadowBishopAIController))]
public class ShadowBishopController : enemyGroundController
{
	/// <summary>
	/// Sound names for random playback; only Hurt is played in this file, by BishopHitAction on a
	/// standard attack, and Walk, Death and Attack hold no names.
	/// </summary>
	public static class SoundEffectBags
	{
		public static string[] Walk = new string[] {};
		
		public static string[] Death = new string[] {};
		
		public static string[] Hurt = new string[]
		{
			"sfx_boss_fleshhit1",
			"sfx_boss_fleshhit2",
			"sfx_boss_fleshhit3"
		};
		
		public static string[] Taunt = new string[]
		{
			"sfx_boss_scream"
		};
		
		public static string[] Attack = new string[] {};
	}
	
	/// <summary>
	/// Attack clip names per range; the short and mid attacks pick one name at random by index,
	/// while the long attack plays LIGHTNING_CALL by name.
	/// </summary>
	public static class AnimationBags
	{
		public static string[] AttackShort = new string[]
		{
			"ATTACK_A",
			"ATTACK_D"
		};
		
		public static string[] AttackMid = new string[]
		{
			"ATTACK_C",
			"ATTACK_B"
		};
		
		public static string[] AttackLong = new string[]
		{
			"LIGHTNING_CALL"
		};
	}
	
	#region Action Definitions
	public class BishopIdleAction : IdleAction
	{
		/// <summary>
		/// Identifier returned by GetId; each action class here exposes its own string the same
		/// way.
		/// </summary>
		public const string mId = "BishopIdleAction";
		
		public BishopIdleAction(enemyController controller) : base(controller)
		{
			SetIdleAnimations(new string[1] { "IDLE" });
		}

		public override string GetId()
		{
			return mId;
		}
	}
	
	public class BishopTauntAction : TauntAction
	{
		public const string mId = "BishopTauntAction";
		
		public BishopTauntAction(enemyController controller) : base(controller)
		{
			SetTauntAnimations(new string[1] { "TAUNT" });
		}

		public override string GetId()
		{
			return mId;
		}
	}
	
	public class BishopTurnTowardsTargetAction : TurnTowardsTargetAction
	{
		public const string mId = "BishopTurnTowardsTargetAction";
		
		public BishopTurnTowardsTargetAction(enemyController controller) : base(controller)
		{
			SetTurnAnimations("WALK", "WALK");
		}

		public override string GetId()
		{
			return mId;
		}
	}
	
	public class BishopRetreatAwayFromTargetAction : RetreatAwayFromTargetAction
	{
		public const string mId = "BishopRetreatAwayFromTargetAction";
		
		public BishopRetreatAwayFromTargetAction(enemyController controller) : base(controller)
		{
			// Turns on the base class's look-at-target option, which matches the backwards walk
			// played in Enter.
			mLookAtTarget = true;
		}

		public override string GetId()
		{
			return mId;
		}
		
		public override void Enter()
		{
			base.Enter();
			
			// Runs after base.Enter, so this looping backwards walk is the animation in effect
			// when the retreat starts.
			CrossFadeAnimation("WALK_BACKWARDS", WrapMode.Loop, 1.0f, 0.0f);
		}
		
		protected override void OnMove(Vector3 direction)
		{
			Controller.GoalSpeed = Controller.mWalkSpeed;
			Vector3 displacement = mGoalPosition - Controller.GetPosition();
			// The distance left to the goal, clamped to 1..3, scales the move: 0.4 m gives 1, 2.2
			// m gives 2.2, and 10 m gives 3.
			float speedScale = Mathf.Clamp(displacement.magnitude, 1.0f, 3.0f);
						
			Controller.Move(direction, speedScale);
		}
		
		protected override void OnArrivedAtGoal()
		{
			// Reaching the retreat goal counts as success; getting stuck counts as failure.
			Status = Talvavan.BehaviorTree.eStatus.kSuccess;
		}
		
		protected override void OnStuck()
		{
			Status = Talvavan.BehaviorTree.eStatus.kFailure;
		}
	}
	
	public class BishopApproachTargetAction : ApproachTargetAction
	{
		public const string mId = "BishopApproachTargetAction";
		
		public BishopApproachTargetAction(enemyController controller) : base(controller)
		{
			mLookAtTarget = true;
		}

		public override string GetId()
		{
			return mId;
		}
		
		public override void Enter()
		{
			base.Enter();
			
			CrossFadeAnimation("WALK", WrapMode.Loop, 1.0f, 0.0f);
		}
		
		protected override void OnMove(Vector3 direction)
		{
			// Uses run speed, while the retreat uses walk speed; the speed scale is clamped to
			// 1..3 in the same way.
			Controller.GoalSpeed = Controller.mRunSpeed;
			Vector3 displacement = mCurrentGoalPosition - Controller.GetPosition();
			float speedScale = Mathf.Clamp(displacement.magnitude, 1.0f, 3.0f);
						
			Controller.Move(direction, speedScale);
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
	
	public class BishopSearchForTargetAction : SearchForTargetAction
	{
		public const string mId = "BishopSearchForTargetAction";
		
		public BishopSearchForTargetAction(enemyController controller) : base(controller)
		{
			SetWalkAnimation("WALK");
		}

		public override string GetId()
		{
			return mId;
		}
	}
	
	public class BishopBuffInvulnerableAction : BuffAction
	{
		public const string mId = "BishopBuffInvulnerableAction";
		
		public BishopBuffInvulnerableAction(enemyController controller) : base(controller)
		{
		}
		
		public override string GetId()
		{
			return mId;
		}
		
		public override void Enter()
		{
			base.Enter();
			
			// The effect is stopped explicitly in Exit before base.Exit runs.
			mEnemyBuffEffectController.StartEffect(9999.0f, mEnemyBuffEffectController.mEffectColor, 0.5f, 1.5f);
		}
		
		public override void Exit()
		{
			mEnemyBuffEffectController.StopEffect();
			
			base.Exit();
		}
	}
	
	/// <summary>
	/// Shared base for the three attack ranges. Subclasses clear ReadyToAttack in Enter, move until
	/// they are in range, then set it to true, which runs the OnReadyToAttack callback assigned by
	/// the concrete attack's constructor.
	/// </summary>
	public abstract class BishopAttackAction : AttackAction
	{
		public delegate void ReadyToAttackCallback();
		
		protected ReadyToAttackCallback OnReadyToAttack;
		
		private bool mReadyToAttack;
		protected bool ReadyToAttack
		{
		    get
		    {
		        return mReadyToAttack;
		    }
			set
			{
				mReadyToAttack = value;
				// The callback runs on every assignment of true, even when the value is already
				// true; the subclasses' Update only sets it while it is false, so each Enter
				// starts at most one attack.
				if (value && OnReadyToAttack != null)
					OnReadyToAttack();
			}
		}
		
		public BishopAttackAction(enemyController controller) : base(controller)
		{
		}

		public override void Enter()
		{
			base.Enter ();
			
			// Writes the backing field, so no callback fires here; subclasses then go through the
			// property, and that assignment is what can start the attack.
			mReadyToAttack = true;
		}

		public override void Update()
		{
			base.Update();
		}

		/// <summary>
		/// Layer bit used together with mClearViewLayerMask, so attack positions are never placed
		/// behind enemy walls.
		/// </summary>
		private int mEnemyWallLayerMask = (1 << LayerMask.NameToLayer("Enemy Wall"));

		/// <summary>
		/// TargetDirection is used elsewhere to move toward the target, so its negation points from
		/// the target back toward the boss. The code turns that direction by an angle in
		/// minAngle..maxAngle and places a point minDistance..maxDistance from the target along it.
		/// If a line from the pelvis to that point hits a clear-view or enemy-wall layer, the point
		/// moves to the hit and is pushed off the surface by one character radius. For example, a
		/// wall hit 3 m out with a radius of 0.5 gives a point 0.5 m off the wall.
		/// </summary>
		protected Vector3 GetRandomAttackPosition(float minAngle, float maxAngle, float minDistance, float maxDistance)
		{
			Vector3 direction = Controller.GetRandomDirection(-mPerception.Knowledge.TargetDirection, minAngle, maxAngle);
			float distance = Controller.RandomGenerator.Range(minDistance, maxDistance);
			Vector3 position = mPerception.Knowledge.TargetPosition + (direction*distance);
			
			RaycastHit hitInfo;
			if (Physics.Linecast(Controller.PelvisTransform.position, position, out hitInfo, mClearViewLayerMask | mEnemyWallLayerMask))
			{
				position = (hitInfo.point + hitInfo.normal * Controller.CharacterController.radius);
			}
					
			return position;
		}
	}
	
	/// <summary>
	/// Closes in on the target directly, with no navigator path, and attacks once
	/// IsTargetWithinShortAttackDistance reports the target in range. If the target is already in
	/// range, the attack starts on the first Update.
	/// </summary>
	public abstract class AttackShortAction : BishopAttackAction
	{
		public AttackShortAction(enemyController controller) : base(controller)
		{
		}
		
		public override void Enter() 
		{  
			base.Enter();
			
			ReadyToAttack = false; // cause we want to move closer first
			
			CrossFadeAnimation("WALK", WrapMode.Loop, 1.0f, 0.0f);
		}
		
		public override void Update() 
		{  		
			base.Update();
			
			if (!ReadyToAttack)
			{				
				if (((BossPerceptionController)mPerception).IsTargetWithinShortAttackDistance())
				{
					ReadyToAttack = true;
				}
				else
				{
					Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
					Controller.GoalSpeed = Controller.mRunSpeed;
					// Passes the raw target distance as the move scale, unlike the clamped scale
					// used by the approach and retreat actions.
					Controller.Move(mPerception.Knowledge.TargetDirection, mPerception.Knowledge.TargetDistance);
				}
			}
		}

		public override void Exit()
		{
			// Stops the walk loop in case the action exits before the attack clip has replaced it.
			StopAnimation("WALK");
			
			base.Exit();
		}
	}
	
	/// <summary>
	/// If the target is already within mid range, the attack starts in Enter. Otherwise the action
	/// picks a point between the short and mid distances within 45 degrees either side of the
	/// boss's side of the target, walks there by navigator, and attacks on arrival or when stuck.
	/// </summary>
	public abstract class AttackMidAction : BishopAttackAction
	{
		private Vector3 mAttackPosition = Vector3.zero;

		public AttackMidAction(enemyController controller) : base(controller)
		{
		}
		
		public override void Enter() 
		{  
			base.Enter();
			
			ReadyToAttack = false; // cause we want to move to position first
			
			BossPerceptionController perception = mPerception as BossPerceptionController; 
			if (perception.IsTargetWithinMidAttackDistance())
			{
				ReadyToAttack = true;
			}
			else
			{
				mAttackPosition = GetRandomAttackPosition(-45.0f, 45.0f, perception.mShortAttackDistance, perception.mMidAttackDistance);
				Controller.RequestNavigatorTrackingPath(mAttackPosition, Controller.mWalkSpeed);
				
				// moving to an attack position extra far from target needs to back away to avoid a lag behind the running animation
				// did it this way cause the navigation sometimes returns a position closer to the target than the position itself
				if ((mAttackPosition-mPerception.Knowledge.TargetPosition).sqrMagnitude < mPerception.Knowledge.TargetDistanceSqrd)
				{
					CrossFadeAnimation("WALK", WrapMode.Loop, 1.0f, 0.0f);
				}
				else
				{
					CrossFadeAnimation("WALK_BACKWARDS", WrapMode.Loop, 1.0f, 0.0f);
				}
			}
		}
		
		public override void Update() 
		{  		
			base.Update();
			
			if (!ReadyToAttack)
			{	
				Vector3 direction;
				// Movement happens only on frames where UpdateNavigator returns true; the body
				// keeps facing the target while stepping along the navigator's direction.
				if (Controller.UpdateNavigator(mAttackPosition, out direction))
				{
					Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
					Controller.GoalSpeed = Controller.mRunSpeed;
					Vector3 displacement = mAttackPosition - Controller.GetPosition();
					// The lower bound of 1 stops the scale from shrinking near the goal, but there
					// is no upper bound: 8 m left gives a scale of 8.
					float speedScale = Mathf.Max(displacement.magnitude, 1.0f);
					Controller.Move(direction, speedScale);
				}
				
				// A stuck navigator still starts the attack from wherever the boss stands.
				if (Controller.Navigator.IsStuck)
				{
					ReadyToAttack = true;
				}
				
				if (Controller.Navigator.ArrivedAtGoal)
				{
					ReadyToAttack = true;
				}
			}
		}
	}
	
	public abstract class AttackLongAction : BishopAttackAction
	{
		private Vector3 mAttackPosition = Vector3.zero;

		public AttackLongAction(enemyController controller) : base(controller)
		{
			// Unlike the short and mid attacks, which keep the base setting, this action turns off
			// mFailOnNotClearView.
			mFailOnNotClearView = false;
		}
		
		public override void Enter() 
		{  
			base.Enter();
			
			ReadyToAttack = false; // cause we want to move to position first
			
			BossPerceptionController perception = mPerception as BossPerceptionController; 
			if (perception.IsTargetWithinLongAttackDistance())
			{
				ReadyToAttack = true;
			}
			else
			{
				// The point is picked between the mid and full attack distances, with the same 45
				// degree spread as the mid attack.
				mAttackPosition = GetRandomAttackPosition(-45.0f, 45.0f, perception.mMidAttackDistance, perception.mAttackDistance);
				Controller.RequestNavigatorTrackingPath(mAttackPosition, Controller.mWalkSpeed);
				
				// moving to an attack position extra far from target needs to back away to avoid a lag behind the running animation
				// did it this way cause the navigation sometimes returns a position closer to the target than the position itself
				if ((mAttackPosition-mPerception.Knowledge.TargetPosition).sqrMagnitude < mPerception.Knowledge.TargetDistanceSqrd)
				{
					CrossFadeAnimation("WALK", WrapMode.Loop, 1.0f, 0.0f);
				}
				else
				{
					CrossFadeAnimation("WALK_BACKWARDS", WrapMode.Loop, 1.0f, 0.0f);
				}
			}
		}
		
		public override void Update() 
		{  		
			base.Update();
			
			if (!ReadyToAttack)
			{	
				Vector3 direction;
				if (Controller.UpdateNavigator(mAttackPosition, out direction))
				{
					Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
					Controller.GoalSpeed = Controller.mRunSpeed;
					Vector3 displacement = mAttackPosition - Controller.GetPosition();
					float speedScale = Mathf.Max(displacement.magnitude, 1.0f);
					Controller.Move(direction, speedScale);
				}
				
				if (Controller.Navigator.IsStuck)
				{
					ReadyToAttack = true;
				}
				
				if (Controller.Navigator.ArrivedAtGoal)
				{
					ReadyToAttack = true;
				}
			}
		}

	}

	public class BishopAttackShortAction : AttackShortAction
	{
		public const string mId = "BishopAttackShortAction";
		
		private string mAnimationId;
		
		public BishopAttackShortAction(enemyController controller) : base(controller)
		{
			// Sets the callback that ReadyToAttack runs when it becomes true.
			OnReadyToAttack = Attack;
		}
		
		public override string GetId()
		{
			return mId;
		}
		
		private void Attack()
		{
			int index = Controller.RandomGenerator.Range(0, AnimationBags.AttackShort.Length);
			mAnimationId = AnimationBags.AttackShort[index];
			// ClampForever holds the clip's last frame once it ends, rather than looping the
			// swing.
			CrossFadeAnimation(mAnimationId, WrapMode.ClampForever, 1.0f, 0.0f);
		}
	}
	
	public class BishopAttackMidAction : AttackMidAction
	{
		public const string mId = "BishopAttackMidAction";
		
		private string mAnimationId;
		
		public BishopAttackMidAction(enemyController controller) : base(controller)
		{
			OnReadyToAttack = Attack;
		}
		
		public override string GetId()
		{
			return mId;
		}
		
		private void Attack()
		{
			int index = Controller.RandomGenerator.Range(0, AnimationBags.AttackMid.Length);
			mAnimationId = AnimationBags.AttackMid[index];
			CrossFadeAnimation(mAnimationId, WrapMode.ClampForever, 1.0f, 0.0f);
		}
	}
	
	public class BishopAttackLongAction : AttackLongAction
	{
		public const string mId = "BishopAttackLongAction";
		
		/// <summary>
		/// The strike fires once per Enter; the timer then runs until mLightningStrikeEndInSec has
		/// passed and the action succeeds.
		/// </summary>
		private bool mLightningStrikeStarted = false;
		private LightningController mLightningController;
		private float mLightningStrikeTimeLapsed;
		private float mLightningStrikeEndInSec = 3.0f;
		
		public BishopAttackLongAction(enemyController controller) : base(controller)
		{
			// Needs an object tagged Region that carries a LightningController to exist when this
			// action is constructed.
			mLightningController = GameObject.FindWithTag("Region").GetComponent<LightningController>();
			OnReadyToAttack = Attack;
		}
		
		public override string GetId()
		{
			return mId;
		}
		
		public override void Enter()
		{
			base.Enter();
			
			mLightningStrikeStarted = false;
		}

		private void Attack()
		{
			CrossFadeAnimation("LIGHTNING_CALL", WrapMode.ClampForever, 1.0f, 0.0f);
		}
		
		public override void Update()
		{
			base.Update();
			
			// The strike is triggered on the first frame the controller reports weapon damage
			// active during the lightning call, and the timer starts from zero there.
			if (Controller.IsWeaponDamageActive && !mLightningStrikeStarted)
			{
				LightningStrike();
				mLightningStrikeStarted = true;
				mLightningStrikeTimeLapsed = 0.0f;
			}
			
			if (mLightningStrikeStarted)
			{
				// Time accumulates by Time.deltaTime, so success comes on the first frame after
				// about 3 seconds, around 181 frames at a steady 60 fps.
				if(mLightningStrikeTimeLapsed > mLightningStrikeEndInSec)
				{
					Status = Talvavan.BehaviorTree.eStatus.kSuccess;
				}
				else
				{
					mLightningStrikeTimeLapsed += Time.deltaTime;
				}
			}
		}
		
		private void LightningStrike()
		{
			mLightningController.TriggerLightning(LightningController.ThunderType.kThunderB);
			// The strike effect is emitted at the target's position at that frame, with no
			// rotation, detached from the boss.
			Controller.EffectManager.EmitDetached("LightningStrike", mPerception.Knowledge.TargetPosition, Quaternion.identity, false);
		}
		
		/// <summary>
		/// Returns a point 1 to 3 m from the target along its facing direction, turned by up to 45
		/// degrees about the up axis. With facing +Z, an angle of 30 degrees and a distance of 2,
		/// the offset is about (1, 0, 1.73).
		/// </summary>
		private Vector3 GetRandomStrikePosition()
		{   
			Quaternion rotation = Quaternion.identity;
			
			Vector3 direction = mPerception.Knowledge.TargetFacingDirection;
			float distance = Controller.RandomGenerator.Range(1.0f, 3.0f);
			Vector3 position = mPerception.Knowledge.TargetPosition;

			rotation = Quaternion.AngleAxis(Controller.RandomGenerator.Range(-45.0f, 45.0f), Vector3.up);
			return position + (rotation*direction * distance);
		}
	}
	
	public class BishopHitAction : HitAction
	{
		public const string mId = "BishopHitAction";
		
		private damageParams mPrevParams;
		
		public BishopHitAction(enemyController controller) : base(controller)
		{
		}

		public override string GetId()
		{
			return mId;
		}
		
		/// <summary>
		/// Applies the damage, hit effect and hurt sound. The QTE check runs before the death
		/// check, so if both would pass, the QTE wins. If neither passes, Status is left unchanged
		/// here.
		/// </summary>
		protected override void ProcessStandardAttack ()
		{
			damageParams currentParams = mPerception.Knowledge.DamageParams;
			BossPerceptionController perceptionController = mPerception as BossPerceptionController; 
			
			Controller.LastDamage = currentParams;
			Controller.ReduceHealth(currentParams.mDamageAmount, currentParams.mDamageFlags);
			
			Controller.EffectManager.Emit(EffectIds.Hit, false);
			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Hurt);
			
			// Health at or below mTriggerQteOnHealth starts a QTE only once while Knowledge.Qte is
			// false; mTriggerQteOnDamage forces one regardless. For example, with a threshold of
			// 30, a hit from 40 to 25 with no QTE pending triggers it.
			if ((Controller.Health <= perceptionController.mTriggerQteOnHealth && !perceptionController.Knowledge.Qte) || perceptionController.mTriggerQteOnDamage)
			{
				perceptionController.EventsDictionary["QteEvent"].Notify();
				perceptionController.Knowledge.Qte = true;
				Status = Talvavan.BehaviorTree.eStatus.kFailure;
				return;
			}
			
			if (perceptionController.mTriggerDeathOnDamage)
			{
				perceptionController.EventsDictionary["DeadEvent"].Notify();
				perceptionController.Knowledge.Dead = true;
				Status = Talvavan.BehaviorTree.eStatus.kFailure;
				return;
			}
		}

		protected override void ProcessStormSpecial ()
		{
			ProcessStunnedDamage();
		}

		protected override void ProcessFireSpecial ()
		{
			ProcessStunnedDamage();
		}

		/// <summary>
		/// Applies the stunned damage and then returns false to the base class; the matching End
		/// hook does nothing.
		/// </summary>
		protected override bool OnElectricitySpecialStart ()
		{
			ProcessStunnedDamage();
			return false;
		}

		protected override void OnElectricitySpecialEnd ()
		{
		}

		protected override void ProcessEchoWakeSpecial ()
		{
			ProcessStunnedDamage();
		}

		protected override bool OnPetriFreezeSpecialStart ()
		{
			ProcessStunnedDamage();
			return false;
		}

		protected override void OnPetriFreezeSpecialEnd ()
		{
		}

		/// <summary>
		/// Follows the same order as a standard hit but plays no hurt sound, and falls through to a
		/// stun. All three branches end with Status set to failure.
		/// </summary>
		private void ProcessStunnedDamage()
		{
			damageParams currentParams = mPerception.Knowledge.DamageParams;
			BossPerceptionController perceptionController = mPerception as BossPerceptionController; 
			
			Controller.LastDamage = currentParams;
			Controller.ReduceHealth(currentParams.mDamageAmount, currentParams.mDamageFlags);
			
			Controller.EffectManager.Emit(EffectIds.Hit, false);
			
			if ((Controller.Health <= perceptionController.mTriggerQteOnHealth && !perceptionController.Knowledge.Qte) || perceptionController.mTriggerQteOnDamage)
			{
				perceptionController.EventsDictionary["QteEvent"].Notify();
				perceptionController.Knowledge.Qte = true;
				Status = Talvavan.BehaviorTree.eStatus.kFailure;
				return;
			}
			
			if (perceptionController.mTriggerDeathOnDamage)
			{
				perceptionController.EventsDictionary["DeadEvent"].Notify();
				perceptionController.Knowledge.Dead = true;
				Status = Talvavan.BehaviorTree.eStatus.kFailure;
				return;
			}
			
			perceptionController.EventsDictionary["StunnedEvent"].Notify();
			perceptionController.Knowledge.Stun = true;
			Status = Talvavan.BehaviorTree.eStatus.kFailure;
		}
	}
	
	public class BishopStunnedAction : StunnedAction
	{
		public const string mId = "BishopStunnedAction";
		
		public BishopStunnedAction(enemyController controller) : base(controller)
		{
			// The stun lasts 7.5 seconds by way of the base StunnedAction.
			DurationInSec = 7.5f;
		}
		
		public override string GetId()
		{
			return mId;
		}

		public override void Enter()
		{
			base.Enter();
			
			CrossFadeAnimation("DAZED", WrapMode.Loop, 1.0f, 0.0f);
			Controller.EffectManager.Emit(EffectIds.Stunned, true);
		}
		
		public override void Exit()
		{
			StopAnimation("DAZED");
			// Stops the stunned effect emitted in Enter.
			Controller.EffectManager.Stop(EffectIds.Stunned, false);
			
			base.Exit();
		}

		protected override void ProcessDamage()
		{
			// Runs the base damage handling first, then applies this boss's health loss, effects
			// and QTE or death checks.
			base.ProcessDamage();
			
			damageParams currentParams = mPerception.Knowledge.DamageParams;
			BossPerceptionController perceptionController = mPerception as BossPerceptionController; 
			
			Controller.LastDamage = currentParams;
			Controller.ReduceHealth(currentParams.mDamageAmount, currentParams.mDamageFlags);

			Controller.EffectManager.Emit(EffectIds.Hit, false);
			
			// Damage carrying flag bit 2048 keeps the dazed loop going; any other hit plays
			// TAKEDAMAGE once, and OnAnimationEnd crossfades back to DAZED.
			if ((currentParams.mDamageFlags & 2048u) != 0)
			{
				CrossFadeAnimation("DAZED", WrapMode.Loop, 1.0f, 0.0f);
			}
			else
			{
				CrossFadeAnimation("TAKEDAMAGE", WrapMode.ClampForever, 1.0f, 0.0f);
			}
			
			if ((Controller.Health <= perceptionController.mTriggerQteOnHealth && !perceptionController.Knowledge.Qte) || perceptionController.mTriggerQteOnDamage)
			{
				perceptionController.EventsDictionary["QteEvent"].Notify();
				perceptionController.Knowledge.Qte = true;
				Status = Talvavan.BehaviorTree.eStatus.kFailure;
				return;
			}
			
			if (perceptionController.mTriggerDeathOnDamage)
			{
				perceptionController.EventsDictionary["DeadEvent"].Notify();
				perceptionController.Knowledge.Dead = true;
				Status = Talvavan.BehaviorTree.eStatus.kFailure;
				return;
			}
		}
		
		protected override void OnAnimationEnd(string animationId)
		{
			if (animationId != "DAZED")
				CrossFadeAnimation("DAZED", WrapMode.Loop, 1.0f, 0.0f);
		}
	}
	
	/// <summary>
	/// Freezes the boss and runs the scene's quick-time event. Success marks the boss dead; failure
	/// restores health by mReplenishHealthOnQteFail and turns its colliders back on.
	/// </summary>
	public class BishopQteAction : BaseAction
	{
		public const string mId = "BishopQteAction";
		
		QuickTimeEventManager qteMgr;
		
		public BishopQteAction(enemyController controller) : base(controller)
		{
		}
		
		public override string GetId()
		{
			return mId;
		}
		
		public override void Enter()
		{
			base.Enter();
			
			// Finds the manager by tag and caches it on the first Enter; if the tag or the
			// component is missing, the action fails without touching the animation.
			if (qteMgr == null) 
			{
				GameObject qteManager = GameObject.FindGameObjectWithTag("QTE Manager");
		        if (qteManager == null) 
				{
		            Debug.LogError("GameObject with tag 'QTE Manager' not found in the scene!");
		            Status = Talvavan.BehaviorTree.eStatus.kFailure;
		            return;
		        }

		        qteMgr = qteManager.GetComponent<QuickTimeEventManager>();
		        if (qteMgr == null) 
				{
		            Debug.LogError("QuickTimeEventManager script not found!");
		            Status = Talvavan.BehaviorTree.eStatus.kFailure;
		            return;
		        }
			}
			
    		Controller.AnimationController.Stop();
			Controller.GoalSpeed = 0.0f;
			
	        // The callbacks are reassigned on each Enter, so the manager reports to whichever QTE
	        // action entered last.
	        qteMgr.mSuccessCallback = Success;
	        qteMgr.mFailureCallback = Failure;
	        qteMgr.Play();
		}

		private void Success()
		{
			mPerception.Knowledge.Dead = true;
			Status = Talvavan.BehaviorTree.eStatus.kSuccess;
		}
		
		private void Failure()
		{
			BossPerceptionController perceptionController = mPerception as BossPerceptionController; 
			// For example, with a threshold of 30 and a replenish amount of 20, a failed QTE at 25
			// health brings it to 45, so a later drop back to 30 can trigger another QTE.
			Controller.IncreaseHealth(perceptionController.mReplenishHealthOnQteFail);
			mPerception.Knowledge.Dead = false;
			Controller.CharacterController.enabled = true;
			Controller.DamageCollider.enabled = true;
			
			Status = Talvavan.BehaviorTree.eStatus.kFailure;
		}
		
		public override void Exit()
		{
			((BossPerceptionController)mPerception).Knowledge.Qte = false;
			base.Exit();
		}
	}
	
	public class BishopDeathAction : DeathAction
	{
		public const string mId = "BishopDeathAction";
		
		public BishopDeathAction(enemyController controller) : base(controller)
		{
		}
		
		public override string GetId()
		{
			return mId;
		}
		
		public override void Enter()
		{
			base.Enter();
			// Calls Die after the base DeathAction has entered.
			Controller.Die(true, false);
		}
	}
	#endregion
	
	/// <summary>
	/// The animation identifiers for the enemy.
	/// This is used to parameterize animation states within the
	/// behavior tree.
	/// </summary>
	public static class AnimationIds
	{
		/// <summary>
		/// The same strings appear as literals in the actions and bags above, so renaming a clip
		/// means changing both places.
		/// </summary>
		public const string AttackShortGround	= "ATTACK_A";
		public const string AttackShortGroundStuck = "ATTACK_D";
		public const string AttackMidSwingDouble	= "ATTACK_B";
		public const string AttackMidSwingSingle	= "ATTACK_C";
		public const string AttackLongLightingCall = "LIGHTNING_CALL";
		public const string Stunned = "DAZED";
		public const string Hit = "TAKEDAMAGE";
		public const string Idle 		= "IDLE";
		public const string Taunt		= "TAUNT";
		public const string Walk 		= "WALK";
		public const string WalkBack = "WALK_BACKWARDS";
	}
	
	/// <summary>
	/// The effect identifiers for the enemy.
	/// This is used to refer to enemy's effects without
	/// having to know the full path that it came from
	/// </summary>
	public static class EffectIds
	{
		/// <summary>
		/// Effect names passed to EffectManager by the hit and stun actions.
		/// </summary>
		public const string Hit = "BloodSplatter";
		public const string Stunned = "stunned";
	}
	
	/// <summary>
	/// Bone Names to use for different game functionalities
	/// </summary>
	public static class BoneNames
	{
		/// <summary>
		/// Point where camera attaches to the bone.
		/// </summary>
		public const string CameraAttach = "ShadowBishop/SBm:PelvisCamAttach";
		public const string BulbEffectAttach = "ShadowBishop/SBm:Compensator/SBm:Root/SBm:Spine1/SBm:Spine2/SBm:L_Collar/SBm:L_Shoulder/SBm:L_Elbow/SBm:L_Hand/SBm:Chain1/SBm:Chain2/SBm:Chain3/SBm:Chain4/SBm:Chain5/SBm:Chain6/SBm:Chain7/SBm:Bulb";
		public const string SpineAttach = "ShadowBishop/SBm:Compensator/SBm:Root/SBm:Spine1/SBm:Spine2";
	}
	
	/// <summary>
	/// Reparents the given transform under this boss's transform.
	/// </summary>
	private void ConnectToTopParentMessage(Transform child)
	{
		child.parent = this.transform;
	}
	
	protected override void OnAwake()
	{
		// Starts at full health and marks this enemy as a boss.
		Health = MaxHealth;
		mType = EnemyType.Boss;
	}
	
	protected override void OnStart()
	{
		base.OnStart();
		// Passes the target object to the AI controller once base start-up has run.
		mAIController.SetTarget (mTargetGo);
	}
	
	protected override void OnEnableAI()
	{
		// Unity's bool conversion makes these calls skip a missing or destroyed AI component.
		if(mAIController)  mAIController.enabled = true;
	}
	
	protected override void OnDisableAI()
	{
		if(mAIController)  mAIController.enabled = false;
	}
	
	protected override void OnReset()
	{
		base.OnReset();
		if(mAIController)
		{
			// Gives the AI controller the target again after a reset.
			mAIController.SetTarget(mTargetGo);
		}
	}
	
	public void WeaponDamageMessage(Collider collider)
	{
		// Ignores hits on the boss's own damage collider.
		if (collider.transform != DamageCollider.transform)
		{
			damageParams dmg = new damageParams();
			dmg.mDamageAmount = this.AttackDamage;
			// Damage sent from this weapon always carries flag value 2 and points along the
			// model's forward direction.
			dmg.mDamageFlags = 2u;
			dmg.mDamageDirection = ModelTransform.forward; ;
			
			// SendMessageUpwards delivers the message to a DamageMessage method on the hit object
			// or any of its parents, and a missing receiver is not an error.
			collider.gameObject.SendMessageUpwards("DamageMessage", dmg, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void WeaponCollisionMessage(Collider collider)
	{
	}
	
	public override Transform GetCameraAttachableTransform()
	{
		// Looks the bone up by its slash-separated path from this transform; if it is missing, it
		// logs an error and returns null.
		Transform cameraTarget = this.transform.FindChild(ShadowBishopController.BoneNames.CameraAttach);
		
		if (cameraTarget == null)
			Debug.LogError(ShadowBishopController.BoneNames.CameraAttach + " not found!");

		return cameraTarget;			
	}
	
}
