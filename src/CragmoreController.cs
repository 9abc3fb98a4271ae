/*
 * Drives a flying boss enemy: it sets boss health and type, hands the target to the AI component,
 * turns weapon collider contacts into DamageMessage calls, and supplies the camera attach bone.
 * The nested action classes are behavior-tree steps that idle, taunt, turn, retreat, approach,
 * reposition, attack, react to hits, get stunned, run a quick time event and die. Attack actions
 * fly to a chosen spot in Update, then set ReadyToAttack, which invokes the Attack callback each
 * subclass registered in its constructor to play its attack clip. Damage handling talks to other
 * actions only through the perception Knowledge flags (Stun, Qte, Dead), EventsDictionary
 * notifications and each action's Status.
 */
using UnityEngine;
using System;
using Talvavan.BehaviorTree;

/// <summary>
/// Unity adds these components to the GameObject if they are missing when this script is added, so
/// the AI controller and CharacterController used below are present.
/// </summary>
[RequireComponent(typeof(CragmoreAIController))]
[RequireComponent(typeof(CharacterController))]
public class CragmoreController : enemyAirController
{
	/// <summary>
	/// These strings are what CrossFadeAnimation receives and what CurrentAnimationId and
	/// OnAnimationEnd results are compared against.
	/// </summary>
	public static class AnimationIds 
	{
		public const string AttackSwordSwipe = "ATTACK_SWORD_SWIPE";
		public const string AttackSwordChop = "ATTACK_SWORD_CHOP";
		public const string AttackFireBreatheLeft = "ATTACK_FIRE_BREATHE_LEFT";
		public const string AttackFireBreatheRight = "ATTACK_FIRE_BREATHE_RIGHT";
		public const string AttackWingSpawn = "ATTACK_WING_SPAWN";
		public const string AttackWingSpawn3x = "ATTACK_WING_SPAWN_3X";
		public const string AttackFootStomp= "ATTACK_FOOT_STOMP";
		public const string Stunned = "TAKEDAMAGE_AIR_TO_GROUND";
		public const string Dazed = "DAZED";
		public const string Hit = "HIT_REACTION";
		public const string Idle = "IDLE";
		public const string Taunt = "TAUNT";
		public const string Fly = "FLY_FORWARD_ALT";
		public const string FlyBack = "FLY_BACK";
		public const string FlyBig = "FLY_FORWARD_BIG";
		public const string FlyBackBig = "FLY_BACK_BIG";
		public const string FlyLeft = "FLY_LEFT";
		public const string FlyRight = "FLY_RIGHT";
		public const string StrafeLeft = "SIDESTEP_LEFT";
		public const string StrafeRight = "SIDESTEP_RIGHT";
		/// <summary>
		/// TakeOff holds the same string as FlyBackBig, so a comparison against either one matches
		/// both.
		/// </summary>
		public const string TakeOff = "FLY_BACK_BIG";
	}

	/// <summary>
	/// Names are passed to PlayRandomSoundEffectWithRandomPitchAndVol, which takes one entry from a
	/// bag; in this class only Hurt is used, and Walk, Death and Attack hold no entries.
	/// </summary>
	public static class SoundEffectBags
	{
		public static string[] Walk = {};
		public static string[] Death = {};
		public static string[] Hurt = {	"sfx_boss_fleshhit1",
			"sfx_boss_fleshhit2",
			"sfx_boss_fleshhit3"};
		public static string[] Taunt = { 	"sfx_boss_scream" };
		public static string[] Attack = {};
	}

	public static class EffectIds 
	{
		/// <summary>
		/// Hit is emitted through EffectManager on every damage path in the hit and stunned
		/// actions.
		/// </summary>
		public const string Hit = "BloodSplatter";
		public const string Stunned = "stunned";
	}

	public static class BoneNames
	{
		/// <summary>
		/// Slash-separated child path, searched relative to the boss root by
		/// GetCameraAttachableTransform.
		/// </summary>
		public const string CameraAttach = "Cragmore/CM:PelvisCamAttach";
	}
	
	protected override void OnAwake()
	{
		// Health is filled from MaxHealth on Awake, before any damage action can read it.
		Health = MaxHealth;
		mType = EnemyType.Boss;
	}

	protected override void OnStart()
	{
		// The base start runs first, and only then does the AI controller get mTargetGo.
		base.OnStart();
		mAIController.SetTarget(mTargetGo);
	}

	protected override void OnEnableAI()
	{
		if (mAIController)
			mAIController.enabled = true;
	}
	
	protected override void OnDisableAI()
	{
		if (mAIController)
			mAIController.enabled = false;
	}

	protected override void OnReset()
	{
		base.OnReset();

		// Reset sends the target again so the AI follows it after a restart; the check skips this
		// when no AI controller is assigned.
		if (mAIController)
			mAIController.SetTarget(mTargetGo);
	}

	public void WeaponDamageMessage(Collider collider)
	{
		// shouldn't cause damage to yourself!
		if (collider.transform != DamageCollider.transform)
		{
			// Damage uses the boss's AttackDamage and its model's forward as the hit direction.
			// SendMessageUpwards calls DamageMessage on the hit object and its ancestors, and
			// DontRequireReceiver stops Unity from logging an error when none of them has that
			// method.
			damageParams damage = new damageParams();
			damage.mDamageAmount = AttackDamage;
			damage.mDamageFlags = (uint)damageParams.kDamageFlagNormalAttack;
			damage.mDamageDirection = ModelTransform.forward;
			collider.gameObject.SendMessageUpwards("DamageMessage", damage, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Receives weapon contact messages and does nothing with them; damage is done in
	/// WeaponDamageMessage.
	/// </summary>
	public void WeaponCollisionMessage(Collider collider)
	{
	}

	private void ConnectToTopParentMessage(Transform child)
	{
		// Reparents the child under the boss root rather than under any intermediate bone; setting
		// Transform.parent keeps the child's world position.
		Transform parent = this.transform;
		child.parent = parent;
	}

	public override Transform GetCameraAttachableTransform()
	{
		// FindChild walks the slash path under the root; when it finds nothing, an error is logged
		// and null is still returned, so callers must accept null.
		Transform cameraAttachableTransform = this.transform.FindChild(BoneNames.CameraAttach);
		if (cameraAttachableTransform == null)
		{
			Debug.LogError(BoneNames.CameraAttach + " not found!");
		}
		return cameraAttachableTransform;
	}

	#region Actions
	// Idle action
	public class CragmoreIdleAction : IdleAction
	{
		/// <summary>
		/// The id string returned by GetId; every action here exposes its own id this way.
		/// </summary>
		public const string mId = "CragmoreIdleAction";


		public CragmoreIdleAction(enemyController controller) : base(controller) 
		{
			// Idle uses a single clip, so the base action has only one idle clip to use.
			SetIdleAnimations(new string[]{AnimationIds.Idle});
		}

		public override string GetId()
		{
			return mId;		
		}
	}

	// Taunt action
	public class CragmoreTauntAction : TauntAction
	{		
		public const string mId = "CragmoreTauntAction";
		
		public CragmoreTauntAction(enemyController controller) : base(controller) 
		{
			SetTauntAnimations(new string[]{AnimationIds.Taunt});
		}
		
		public override string GetId() 
		{
			return mId;
		}
	}

	// Turn towards target action
	public class CragmoreTurnTowardsTargetAction : TurnTowardsTargetAction
	{
		public const string mId = "CragmoreTurnTowardsTargetAction";
		
		public CragmoreTurnTowardsTargetAction(enemyController controller) : base(controller) 
		{	
			// Sidestep clips are used for turning in place toward the target.
			SetTurnAnimations(AnimationIds.StrafeLeft, AnimationIds.StrafeRight);
		}
		
		public override string GetId() 
		{
			return mId;
		}
	}

	// Retreat from target
	public class CragmoreRetreatAwayFromTargetAction : RetreatAwayFromTargetAction
	{
		public const string mId = "CragmoreRetreatAwayFromTargetAction";
		
		public CragmoreRetreatAwayFromTargetAction(enemyController controller) : base(controller)
		{
			// The boss keeps facing the target while it hovers backwards.
			LookAtTarget = true;
			SetHoverBackwardsAnimation(AnimationIds.FlyBack, false);
		}
		
		public override string GetId() 
		{
			return mId;
		}
	}

	// Approach target
	public class CragmoreApproachTargetAction : ApproachTargetAction
	{
		public const string mId = "CragmoreApproachTargetAction";
		
		public CragmoreApproachTargetAction(enemyController controller) : base(controller)
		{
		}
		
		public override string GetId() 
		{
			return mId;
		}

		public override void Enter()
		{
			base.Enter();
			// The looping forward fly clip is started after base Enter has run.
			CrossFadeAnimation(AnimationIds.Fly, WrapMode.Loop, 1.0f, 0.0f);
		}

		protected override void OnMove(Vector3 direction)
		{
			Vector3 positionDelta = mCurrentGoalPosition - Controller.GetPosition();
			
			
			// Moves along the direction the base action supplies, with a move weight of 1.
			Controller.Move(direction, 1.0f);
		}
		
		protected override void OnArrivedAtGoal()
		{
			// Reaching the goal completes the action successfully, and getting stuck fails it, so
			// the tree can choose another branch.
			Status = eStatus.kSuccess;
		}
		
		protected override void OnStuck()
		{
			Status = eStatus.kFailure;
		}
	}

	// Invulnerability buff
	public class CragmoreBuffInvulnerableAction : BuffAction
	{
		public const string mId = "CragmoreBuffInvulnerableAction";
		
		public CragmoreBuffInvulnerableAction(enemyController controller) : base(controller) 
		{
		}
		
		public override string GetId() 
		{
			return mId;
		}
		
		public override void Enter()
		{
			base.Enter();
			
			// The buff effect is started on Enter and stopped in Exit before base Exit runs, so it
			// lasts while the action is active; 9999 is passed as the first argument of
			// StartEffect.
			mEnemyBuffEffectController.StartEffect(9999.0f, mEnemyBuffEffectController.mEffectColor, 0.5f, 1.5f);
		}

		public override void Exit()
		{
			mEnemyBuffEffectController.StopEffect();
			base.Exit();
		}
	}

	/// <summary>
	/// Moves the boss into a random evasive flight on Enter, then keeps it facing the target each
	/// frame while any sideways drift continues.
	/// </summary>
	public sealed class CragmoreGetIntoEngageFormationAction : AirBaseAction
	{
		public const string mId = "CragmoreGetIntoEngageFormationAction";
		
		public CragmoreGetIntoEngageFormationAction(enemyController controller) : base(controller) 
		{
		}
		
		public override string GetId() 
		{
			return mId;
		}
		
		public override void Enter()
		{
			base.Enter();

			Controller.GoalSpeed = Controller.mFlySpeed;
			// The roll from -1 to 1 is split into four bands. For example, -0.7 flies left, -0.2
			// flies back big only when y is below 5 and otherwise falls to FlyBig, 0.3 flies
			// right, and 0.8 flies big.
			float direction = Controller.RandomGenerator.Range(-1.0f, 1.0f);
			if (direction <= -.5f)
			{
				CrossFadeAnimation(AnimationIds.FlyLeft, WrapMode.ClampForever, 1.0f, 0.0f);
				Controller.Move(-Controller.transform.right, 10.0f);
			}
			else if ((direction > -.5f) && (direction <= 0.0f) && (Controller.transform.position.y < 5.0f))
			{
				CrossFadeAnimation(AnimationIds.FlyBackBig, WrapMode.ClampForever, 1.0f, 0.0f);
			}
			else if ((direction > 0.0f) && (direction <= 0.5f))
			{
				CrossFadeAnimation(AnimationIds.FlyRight, WrapMode.ClampForever, 1.0f, 0.0f);
				// The first move to the right on Enter uses weight 100, while the first move left
				// and every move in Update use 10.
				Controller.Move(Controller.transform.right, 100.0f);
			}
			else
			{
				CrossFadeAnimation(AnimationIds.FlyBig, WrapMode.ClampForever, 1.0f, 0.0f);
			}
		}

		public override void Update()
		{
			base.Update();
			
			// Facing and GoalSpeed are set again every frame. Sideways moves continue only while
			// the current clip is FlyLeft or FlyRight, so this method makes no Move call for the
			// two other choices.
			Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
			
			Controller.GoalSpeed = Controller.mFlySpeed;

			if (CurrentAnimationId() == AnimationIds.FlyLeft)
			{
				Controller.Move(-Controller.transform.right, 10.0f);				
			}
			else if (CurrentAnimationId() == AnimationIds.FlyRight)
			{
				Controller.Move(Controller.transform.right, 10.0f);
			}
		}
	}

	// Attack abstract action
	public abstract class CragmoreAttackAction : AttackAction
	{
		/// <summary>
		/// Shared base for attacks: subclasses register their Attack method on OnReadyToAttack and
		/// set AttackHeight in their constructors, and their Update loops stop moving once
		/// ReadyToAttack is true.
		/// </summary>
		public delegate void ReadyToAttackCallback();

		public CragmoreAttackAction(enemyController controller) 
			: base(controller)
		{
		}

		protected bool ReadyToAttack
		{
			get
			{
				return mReadyToAttack;
			}
			// The callback runs only when true is assigned, and it runs on each such assignment;
			// assigning false never invokes it.
			set
			{
				mReadyToAttack = value;
				if (value && (OnReadyToAttack != null))
				{
					OnReadyToAttack.Invoke();
				}
			}
		}
		
		public override void Enter()
		{
			base.Enter();
			// The backing field is cleared directly so that no callback fires, and each run of the
			// action begins with the approach phase again.
			mReadyToAttack = false;
		}

		/// <summary>
		/// Picks a point around the target. The reverse of the flattened TargetDirection is rotated
		/// by a random yaw between the angle bounds, then a random distance and height are applied.
		/// For example, with the flattened direction (0,0,1), a yaw of 0, distance 10, height 3 and
		/// the target at the origin, the point is (0,3,-10).
		/// </summary>
		protected Vector3 GetRandomAttackPosition(float minHorizAngle, float maxHorizAngle,
		                                          float minHeight, float maxHeight,
		                                          float minDistance, float maxDistance)
		{
			Quaternion rotation = Quaternion.AngleAxis(Controller.RandomGenerator.Range(minHorizAngle, maxHorizAngle), Vector3.up);
			Vector3 targetVector = mPerception.Knowledge.TargetDirection;
			targetVector.y = 0;
			// Flattening before normalizing keeps the distance horizontal; if TargetDirection is
			// purely vertical, Normalize yields a zero vector and the point lies straight above
			// the target.
			targetVector.Normalize();
			Vector3 direction = rotation * -targetVector;
			float distance = Controller.RandomGenerator.Range(minDistance, maxDistance);
			float height = Controller.RandomGenerator.Range(minHeight, maxHeight);
			
			Vector3 candidatePosition = mPerception.Knowledge.TargetPosition + (Vector3.up * height) + (direction * distance);
			
			RaycastHit hit;
			// If the path to the point hits a wall, breakable, enemy or "Enemy Wall", the point is pulled back
			// to the hit and pushed out along the surface normal by two capsule radii. For
			// example, with radius 1 it ends 2 units off the wall.
			if (Physics.Linecast(Controller.GetPosition(), candidatePosition, out hit, ep + mEnemyWallLayerMask))
			{
				candidatePosition = hit.point + (hit.normal * Controller.CharacterController.radius * 2.0f);
				// After the pullback, y is floored at the raw height value as a world coordinate,
				// not as a height above the target.
				candidatePosition.y = (candidatePosition.y < height) ? height : candidatePosition.y;
			}
			
			if (Controller.DebugEnemy)
				Debug.DrawLine(mPerception.Knowledge.TargetPosition, candidatePosition, Color.green, 2.0f);
			
			return candidatePosition;
		}
		
		protected ReadyToAttackCallback OnReadyToAttack;
		
		private bool mReadyToAttack = false;
		/// <summary>
		/// Layer bit for the layer named "Enemy Wall", added into the mask of the linecast above.
		/// </summary>
		private int mEnemyWallLayerMask = 1 << LayerMask.NameToLayer("Enemy Wall");
	}

	// Abstract attack short range action
	public abstract class AttackShortAction : CragmoreAttackAction
	{
		public AttackShortAction(enemyController controller) : 
		base(controller) 
		{
		}

		/// <summary>
		/// Write-only setter, assigned by subclass constructors before any Enter runs.
		/// </summary>
		protected float AttackHeight
		{
			set
			{
				mAttackHeight = value;
			}
		}

		public override void Enter()
		{
			base.Enter();
			// Status is set to running here instead of relying on base Enter.
			Status = eStatus.kRunning;
			CrossFadeAnimation(AnimationIds.Fly, WrapMode.Loop, 1.0f, 0.0f);
		}

		public override void Update()
		{
			base.Update();

			if (!ReadyToAttack)
			{
				if (((BossPerceptionController)mPerception).IsTargetWithinShortAttackDistance())
				{
					// Height test with a 0.5 margin: FootStomp (height 0.5) is ready at y ≤ 1.0,
					// and Swipe and Chop (height 0) at y ≤ 0.5. The return skips movement for this
					// frame, and later frames skip the whole block because ReadyToAttack is now
					// true.
					if (Controller.GetPosition().y <= (mAttackHeight + .5f))
					{
						ReadyToAttack = true;
						return;
					}
				}

				Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);

				Controller.GoalSpeed = Controller.mFlySpeed;
				Vector3 direction = new Vector3(mPerception.Knowledge.TargetDirection.x, 0, mPerception.Knowledge.TargetDirection.z).normalized;

				// The goal lies on the boss's side of the target at short attack distance. For
				// example, with the target at the origin, the flattened direction (0,0,1),
				// distance 4 and height 0, the goal is (0,0,-4).
				Vector3 attackPosition = mPerception.Knowledge.TargetPosition + (Vector3.up * mAttackHeight) - (direction * ((BossPerceptionController)mPerception).mShortAttackDistance);

				Vector3 targetRelativePosition = (attackPosition - Controller.GetPosition()).normalized;
				float targetDistance = (attackPosition - Controller.GetPosition()).magnitude;
				// The action fails if a wall, breakable or enemy blocks the straight path, or if the boss is already
				// within one capsule radius of the target horizontally, where it could not back
				// off to the goal.
				if (Physics.Raycast (Controller.GetPosition(), targetRelativePosition, targetDistance
				                    , ep) || (Controller.GetPositionXZ() - mPerception.Knowledge.TargetPosition).sqrMagnitude < Controller.CharacterController.radius * Controller.CharacterController.radius)
				{
					Status = eStatus.kFailure;
				}
				else
				{		
					// Moves toward the goal with weight 2; the goal is recomputed every frame, so
					// it follows a moving target.
					Controller.Move(targetRelativePosition, 2.0f);
				}
			}
		}

		private float mAttackHeight;
	}

	// Abstract attack mid action
	public abstract class AttackMidAction : CragmoreAttackAction 
	{
		public AttackMidAction(enemyController controller) : 
		base(controller) 
		{
		}

		protected float AttackHeight
		{
			set
			{
				mAttackHeight = value;
			}
		}

		public override void Enter()
		{
			base.Enter();

			// Unlike short and long attacks, this class relies on base Enter to have set kRunning;
			// otherwise no goal is chosen and the fly clip is not started.
			if (Status != eStatus.kRunning)
			{
				return;
			}
			
			BossPerceptionController perception = mPerception as BossPerceptionController;
			// Yaw is within ±90° and the distance is 75–100% of mMidAttackDistance; for example, a
			// mid distance of 8 gives a goal 6 to 8 units from the target.
			mAttackPosition = GetRandomAttackPosition(-90.0f, 90.0f, mAttackHeight, mAttackHeight, perception.mMidAttackDistance * .75f, perception.mMidAttackDistance);

			if (Physics.Linecast (Controller.GetPosition(), mAttackPosition, ep))
			{
				Status = eStatus.kFailure;
			}

			// The fly clip still starts when the line check above has just set failure.
			CrossFadeAnimation(AnimationIds.Fly, WrapMode.Loop, 1.0f, 0.0f);
		}

		public override void Update()
		{
			base.Update();

			if (!ReadyToAttack)
			{
				Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);

				Controller.GoalSpeed = Controller.mFlySpeed;

				Vector3 targetRelativePosition = (mAttackPosition - Controller.GetPosition()).normalized;
				Controller.Move(targetRelativePosition, 3.0f);
				// An angle above 90° between the move direction and TargetDirection means the boss
				// is moving away from the target, so the backward clip plays; otherwise the
				// forward clip plays.
				if (Vector3.Angle(targetRelativePosition, mPerception.Knowledge.TargetDirection) > 90.0f)
				{
					CrossFadeAnimation(AnimationIds.FlyBack, WrapMode.Loop, 1.0f, 0.0f);
				}
				else
				{
					CrossFadeAnimation(AnimationIds.Fly, WrapMode.Loop, 1.0f, 0.0f);
				}
			
				// Arrival happens when the squared distance is below 1.1 times the squared radius,
				// which is about 1.05 radii; with radius 1 the boss must be within about 1.049
				// units.
				if ((Controller.GetPosition() - mAttackPosition).sqrMagnitude < Controller.CharacterController.radius * Controller.CharacterController.radius * 1.1f)
				{
					ReadyToAttack = true;
				}
				// The line check runs after the arrival test, so in one frame the attack callback
				// can fire and then a blocked line can still set failure.
				if (Physics.Linecast (Controller.GetPosition(), mAttackPosition, ep))
				{
					Status = eStatus.kFailure;
				}
			}
		}

		private float mAttackHeight;
		private Vector3 mAttackPosition = Vector3.zero;
	}

	// Abstract attack long range action
	public abstract class AttackLongAction : CragmoreAttackAction 
	{
		public AttackLongAction(enemyController controller) : 
		base(controller) 
		{
		}
		
		protected float AttackHeight
		{
			set
			{
				mAttackHeight = value;
			}
		}
		
		public override void Enter()
		{
			base.Enter();
			Status = eStatus.kRunning;
			BossPerceptionController perception = mPerception as BossPerceptionController;
			mAttackPosition = GetRandomAttackPosition(-90.0f, 90.0f, mAttackHeight, mAttackHeight, perception.mAttackDistance * .75f, perception.mAttackDistance);

			if (Physics.Linecast (Controller.GetPosition(), mAttackPosition, ep))
			{
				Status = eStatus.kFailure;
			}
			
			CrossFadeAnimation(AnimationIds.Fly, WrapMode.Loop, 1.0f, 0.0f);
		}

		public override void Update()
		{
			base.Update();
			
			if (!ReadyToAttack)
			{
				Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
				
				Controller.GoalSpeed = Controller.mFlySpeed;
				
				Vector3 targetRelativePosition = (mAttackPosition - Controller.GetPosition()).normalized;
				Controller.Move(targetRelativePosition, 3.0f);
				if (Vector3.Angle(targetRelativePosition, mPerception.Knowledge.TargetDirection) > 90.0f)
				{
					CrossFadeAnimation(AnimationIds.FlyBack, WrapMode.Loop, 1.0f, 0.0f);
				}
				else
				{
					CrossFadeAnimation(AnimationIds.Fly, WrapMode.Loop, 1.0f, 0.0f);
				}
				
				if ((Controller.GetPosition() - mAttackPosition).sqrMagnitude < Controller.CharacterController.radius * Controller.CharacterController.radius * 1.1f)
				{
					ReadyToAttack = true;
				}

				if (Physics.Linecast (Controller.GetPosition(), mAttackPosition, ep))
				{
					Status = eStatus.kFailure;
				}
			}
		}

		private float mAttackHeight;
		private Vector3 mAttackPosition = Vector3.zero;
	}

	public sealed class AttackSwordSwipeAction : AttackShortAction
	{
		public const string mId = "AttackSwordSwipeAction";

		public AttackSwordSwipeAction(enemyController controller) : 
			base(controller) 
		{
			// Sword swipe attacks from ground height 0; enabling gravity in Attack lets the boss
			// drop while the clip plays.
			OnReadyToAttack += Attack;
			AttackHeight = 0.0f;
		}

		public override string GetId() 
		{
			return mId;		
		}

		void Attack()
		{
			CrossFadeAnimation(AnimationIds.AttackSwordSwipe, WrapMode.ClampForever, 1.0f, 0.0f);
			Controller.EnableGravity = true;
		}
	}

	public sealed class AttackSwordChopAction : AttackShortAction
	{
		public const string mId = "AttackSwordChopAction";
		
		public AttackSwordChopAction(enemyController controller) : 
		base(controller) 
		{
			// Sword chop uses the same ground-level approach and gravity drop as the swipe, with
			// its own clip.
			OnReadyToAttack += Attack;
			AttackHeight = 0.0f;
		}
		
		public override string GetId() 
		{
			return mId;		
		}
		
		void Attack()
		{
			CrossFadeAnimation(AnimationIds.AttackSwordChop, WrapMode.ClampForever, 1.0f, 0.0f);
			Controller.EnableGravity = true;
		}
	}

	public sealed class AttackFootStompAction : AttackShortAction
	{
		public const string mId = "AttackFootStompAction";
		
		public AttackFootStompAction(enemyController controller) : 
		base(controller) 
		{
			OnReadyToAttack += Attack;
			// The stomp is ready at up to y 1.0 and leaves gravity unchanged.
			AttackHeight = 0.5f;
		}
		
		public override string GetId() 
		{
			return mId;		
		}
		
		void Attack()
		{
			CrossFadeAnimation(AnimationIds.AttackFootStomp, WrapMode.ClampForever, 1.0f, 0.0f);
		}
	}

	public sealed class AttackWingSpawnAction : AttackLongAction
	{
		public const string mId = "AttackWingSpawnAction";
	
		public AttackWingSpawnAction(enemyController controller) : 
			base(controller)
		{
			OnReadyToAttack += Attack;
			// The single grenade throw is made from height 3 at long range.
			AttackHeight = 3.0f;
		}

		public override string GetId() 
		{
			return mId;		
		}		

		void Attack()
		{
			CrossFadeAnimation(AnimationIds.AttackWingSpawn, WrapMode.ClampForever, 1.0f, 0.0f);
		}

		public override void Enter()
		{
			base.Enter();
			// The Grenade1 effect is fetched and its listeners are assigned again on every Enter;
			// Exit stops the effect.
			mGrenadeEffectManager = Controller.EffectManager.GetEffectGo("Grenade1").GetComponent<effectInstanceManager>();
			mGrenadeEffectManager.OnDetachListener = OnBombEffectDetached;
			mGrenadeEffectManager.OnActivateListener = OnBombEffectActivated;
		}

		public override void Exit()
		{
			Controller.EffectManager.Stop("Grenade1", false);
			base.Exit();
		}

		void OnBombEffectDetached(effectInstanceManager effectManager)
		{
			// Add force
			if (effectManager.rigidbody == null)
			{
				Debug.LogError("effect gameobject: " + effectManager.name + " requires a rigid body component!");
			}
			
			// On detach, the grenade becomes a dynamic body, gets one AddForce of 150 toward the
			// target's current position, and has its collision particle controller enabled.
			effectManager.rigidbody.isKinematic = false;
			
			Vector3 targetPosition = Vector3.zero;
				
			targetPosition = mPerception.Knowledge.TargetPosition;
				
			Vector3 direction = (targetPosition - effectManager.transform.position).normalized;
			effectManager.rigidbody.AddForce(direction * 150.0f);
			
			effectManager.GetComponent<ActivateParticleOnCollisionController>().enabled = true;
		}
		
		void OnBombEffectActivated(effectInstanceManager effectManager)
		{
			if (effectManager.rigidbody == null)
			{
				Debug.LogError("effect gameobject: " + effectManager.name + " requires a rigid body component!");
			}
			
			// Activation undoes the detach setup: the body is kinematic again and collision
			// particles are off, ready for the next throw.
			effectManager.rigidbody.isKinematic = true;
			effectManager.GetComponent<ActivateParticleOnCollisionController>().enabled = false;
		}

		private effectInstanceManager mGrenadeEffectManager;
	}

	public sealed class AttackWingSpawn3xAction : AttackLongAction
	{
		public const string mId = "AttackWingSpawn3xAction";
		
		effectInstanceManager mGrenadeEffectManager1;
		effectInstanceManager mGrenadeEffectManager2;
		effectInstanceManager mGrenadeEffectManager3;
		
		public AttackWingSpawn3xAction(enemyController controller) : 
			base(controller)
		{
			OnReadyToAttack += Attack;
			// The triple throw is made from height 6, with one listener pair per grenade effect.
			AttackHeight = 6.0f;
		}

		public override string GetId() 
		{
			return mId;		
		}		

		void Attack()
		{
			CrossFadeAnimation(AnimationIds.AttackWingSpawn3x, WrapMode.ClampForever, 1.0f, 0.0f);
		}

		public override void Enter()
		{
			base.Enter();
			mGrenadeEffectManager1 = Controller.EffectManager.GetEffectGo("Grenade1").GetComponent<effectInstanceManager>();
			mGrenadeEffectManager1.OnDetachListener = OnBombEffectDetached;
			mGrenadeEffectManager1.OnActivateListener = OnBombEffectActivated;
			
			mGrenadeEffectManager2 = Controller.EffectManager.GetEffectGo("Grenade2").GetComponent<effectInstanceManager>();
			mGrenadeEffectManager2.OnDetachListener = OnBombEffectDetached;
			mGrenadeEffectManager2.OnActivateListener = OnBombEffectActivated;
			
			mGrenadeEffectManager3 = Controller.EffectManager.GetEffectGo("Grenade3").GetComponent<effectInstanceManager>();
			mGrenadeEffectManager3.OnDetachListener = OnBombEffectDetached;
			mGrenadeEffectManager3.OnActivateListener = OnBombEffectActivated;
		}
		
		public override void Exit()
		{	
			Controller.EffectManager.Stop("Grenade1", false);
			Controller.EffectManager.Stop("Grenade2", false);
			Controller.EffectManager.Stop("Grenade3", false);
			
			base.Exit();
		}
		
		void OnBombEffectDetached(effectInstanceManager effectManager)
		{
			// Add force
			if (effectManager.rigidbody == null)
			{
				Debug.LogError("effect gameobject: " + effectManager.name + " requires a rigid body component!");
			}
			
			effectManager.rigidbody.isKinematic = false;
			
			Vector3 targetPosition = Vector3.zero;
			
			targetPosition = mPerception.Knowledge.TargetPosition;

			// Each grenade gets its own yaw: Grenade2 gives -1, Grenade1 gives 0, and any other
			// (Grenade3) gives +1. Multiplied by 10°, this spreads the three throws -10°, 0° and
			// +10° around the line to the target.
			int angleMultiplier = effectManager == mGrenadeEffectManager2 ? -1 : effectManager == mGrenadeEffectManager1 ? 0 : 1;
			Vector3 direction = (targetPosition - effectManager.transform.position).normalized;
			direction = Quaternion.AngleAxis(10.0f * angleMultiplier, Vector3.up) * direction;
			effectManager.rigidbody.AddForce(direction * 150.0f);
			
			effectManager.GetComponent<ActivateParticleOnCollisionController>().enabled = true;

			// Clearing the listener makes each grenade's detach handling run at most once per
			// Enter; Enter assigns it again.
			effectManager.OnDetachListener = null;
		}

		void OnBombEffectActivated(effectInstanceManager effectManager)
		{
			if (effectManager.rigidbody == null)
			{
				Debug.LogError("effect gameobject: " + effectManager.name + " requires a rigid body component!");
			}
			
			effectManager.rigidbody.isKinematic = true;
			effectManager.GetComponent<ActivateParticleOnCollisionController>().enabled = false;
			
			// The activate listener is likewise cleared after one use until the next Enter.
			effectManager.OnActivateListener = null;
		}
	}
	
	public sealed class AttackFireBreatheAction : AttackMidAction
	{
		public const string mId = "AttackFireBreathAction";

		public AttackFireBreatheAction(enemyController controller) : 
			base(controller) 
		{
			// Fire breath approaches like any mid-range attack, at height 0.5.
			OnReadyToAttack += Attack;
			AttackHeight = 0.5f;
		}

		public override string GetId() 
		{
			return mId;		
		}

		public override void Enter()
		{
			base.Enter();

			// The Breath effect is looked up only on the first Enter and then reused; Exit
			// deactivates it when it exists.
			if (mFireBreathEffectManager == null)
			{
				mFireBreathEffectManager = Controller.EffectManager.GetEffectGo("Breath").GetComponent<effectInstanceManager>();
			}
		}
		
		public override void Exit()
		{
			if (mFireBreathEffectManager != null)
			{
				mFireBreathEffectManager.Deactivate(false);
			}
			base.Exit();
		}

		void Attack()
		{
			// With Unity's left-handed axes, a positive cross y means the target is to the boss's
			// right. For example, facing (0,0,1) with the target at (1,0,0) gives y = 1, so the
			// right-side clip plays.
			if (Vector3.Cross(Controller.GetDirection(),mPerception.Knowledge.TargetDirection).y > 0)
			{
				CrossFadeAnimation(AnimationIds.AttackFireBreatheRight, WrapMode.ClampForever, 1.0f, 0.0f);
			}
			else
			{
				CrossFadeAnimation(AnimationIds.AttackFireBreatheLeft, WrapMode.ClampForever, 1.0f, 0.0f);
			}
		}
		
		private effectInstanceManager mFireBreathEffectManager;
	}
		
	// Hit action
	public class CragmoreHitAction : HitAction
	{
		public const string mId = "CragmoreHitAction";
		/// <summary>
		/// Number of standard hits after which the boss is stunned.
		/// </summary>
		private const int kStunnedOnHitCount = 20;
		
		public CragmoreHitAction(enemyController controller) : base(controller) 
		{
		}
		
		public override string GetId() 
		{
			return mId;
		}

		/// <summary>
		/// Each standard hit records the damage, lowers health, plays the hit effect and sound, and
		/// counts the hit. Then stun, QTE and death are checked in that order, and the first match
		/// resets the counter and fails the action. On the 20th hit the boss stuns even when health
		/// is already at the QTE threshold, so the QTE waits for a later hit.
		/// </summary>
		protected override void ProcessStandardAttack()
		{
			damageParams dmg = mPerception.Knowledge.DamageParams;
			BossPerceptionController perception = mPerception as BossPerceptionController;
			
			Controller.LastDamage = dmg;
			Controller.ReduceHealth(dmg.mDamageAmount, dmg.mDamageFlags);
			Controller.EffectManager.Emit(EffectIds.Hit, false);
			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Hurt);
			
			mCurrentHitCount++;
			
			if (mCurrentHitCount == kStunnedOnHitCount)
			{
				perception.Knowledge.Stun = true;
				mCurrentHitCount = 0;
				Status = eStatus.kFailure;
				return;
			}

			// A QTE starts once health is at or below mTriggerQteOnHealth while no QTE is active,
			// or on every hit when mTriggerQteOnDamage is set.
			if ((Controller.Health <= perception.mTriggerQteOnHealth && perception.Knowledge.Qte == false) ||
				perception.mTriggerQteOnDamage)
			{
				perception.EventsDictionary["QteEvent"].Notify();
				perception.Knowledge.Qte = true;
				mCurrentHitCount = 0;
				Status = eStatus.kFailure;
				return;
			}
			
			if (perception.mTriggerDeathOnDamage)
			{
				perception.EventsDictionary["DeadEvent"].Notify();
				
				perception.Knowledge.Dead = true;
				mCurrentHitCount = 0;
				Status = eStatus.kFailure;
				return;
			}
		}
		
		/// <summary>
		/// Every special attack type routes to ProcessStunnedDamage, so any special hit stuns the
		/// boss at once unless QTE or death takes priority.
		/// </summary>
		protected override void ProcessStormSpecial()
		{
			ProcessStunnedDamage();
		}

		protected override void ProcessFireSpecial()
		{
			ProcessStunnedDamage();
		}

		protected override bool OnElectricitySpecialStart()
		{
			ProcessStunnedDamage();

			return false;
		}

		protected override void OnElectricitySpecialEnd()
		{
		}

		protected override void ProcessEchoWakeSpecial()
		{
			ProcessStunnedDamage();
		}

		protected override bool OnPetriFreezeSpecialStart()
		{
			ProcessStunnedDamage();
			
			return false;
		}
		
		protected override void OnPetriFreezeSpecialEnd()
		{
		}

		/// <summary>
		/// Same damage steps as a standard hit, but with no hurt sound and no hit counting. Unless
		/// QTE or death applies, it notifies StunnedEvent and sets Stun; the 20-hit path in
		/// ProcessStandardAttack sets Stun without notifying.
		/// </summary>
		void ProcessStunnedDamage()
		{
			damageParams dmg = mPerception.Knowledge.DamageParams;
			BossPerceptionController perception = mPerception as BossPerceptionController;

			Controller.LastDamage = dmg;
			Controller.ReduceHealth(dmg.mDamageAmount, dmg.mDamageFlags);
			Controller.EffectManager.Emit(EffectIds.Hit, false);
			
			if ((Controller.Health <= perception.mTriggerQteOnHealth && perception.Knowledge.Qte == false) ||
				perception.mTriggerQteOnDamage)
			{
				perception.EventsDictionary["QteEvent"].Notify();
				perception.Knowledge.Qte = true;
				mCurrentHitCount = 0;
				Status = eStatus.kFailure;
				return;
			}
			
			if (perception.mTriggerDeathOnDamage)
			{
				perception.EventsDictionary["DeadEvent"].Notify();
				
				perception.Knowledge.Dead = true;
				mCurrentHitCount = 0;
				Status = eStatus.kFailure;
				return;
			}

			perception.EventsDictionary["StunnedEvent"].Notify();
			mCurrentHitCount = 0;
			perception.Knowledge.Stun = true;
			Status = eStatus.kFailure;
		}
		
		private int mCurrentHitCount = 0;
		private damageParams mPrevParams;
	}

	// Stunned action
	public class CragmoreStunnedAction : StunnedAction
	{
		public const string mId = "CragmoreStunnedAction";
		
		public CragmoreStunnedAction(enemyController controller) : 
			base(controller) 
		{
			// The stun lasts 4 seconds before OnStunnedEnd runs.
			DurationInSec = 4.0f;
		}

		public override string GetId() 
		{
			return mId;
		}


		public override void Enter()
		{
			base.Enter();
			
			CrossFadeAnimation(AnimationIds.Stunned, WrapMode.Once, 1.0f, 0.0f);
			// With gravity on, the boss falls while the stunned clip plays once.
			Controller.EnableGravity = true;
		}

		public override void Update()
		{
			base.Update();

			// While gravity is on and y is above 0.1, the boss keeps moving at speed 5 along
			// GetDirectionToTarget(Vector3.zero).
			if (Controller.EnableGravity)
			{
				if (Controller.transform.position.y > 0.1f)
				{
					Controller.GoalSpeed = 5.0f;
					Controller.Move(Controller.GetDirectionToTarget(Vector3.zero), 1.0f);
				}
			}
		}

		public override void Exit()
		{
			// Exit always turns gravity off, even when the action ends early through failure.
			Controller.EnableGravity = false;
			base.Exit();
		}

		/// <summary>
		/// An electricity hit replays the stunned clip and turns gravity back on. Any other hit
		/// plays the hit reaction, except during FlyBackBig, so the recovery flight that ends the
		/// action is not interrupted. QTE and death use the same tests as the hit action, with no
		/// counter.
		/// </summary>
		protected override void ProcessDamage()
		{
			base.ProcessDamage();

			damageParams dmg = mPerception.Knowledge.DamageParams;
			BossPerceptionController perception = mPerception as BossPerceptionController;
			
			Controller.LastDamage = dmg;
			Controller.ReduceHealth(dmg.mDamageAmount, dmg.mDamageFlags);
			Controller.EffectManager.Emit(EffectIds.Hit, false);
			
			if ((dmg.mDamageFlags & (uint)damageParams.kDamageFlagElectricityAttack) != 0)
			{
				CrossFadeAnimation(AnimationIds.Stunned, WrapMode.ClampForever, 1.0f, 0.0f);
				Controller.EnableGravity = true;
			}
			else if (CurrentAnimationId() != AnimationIds.FlyBackBig)
			{
				CrossFadeAnimation(AnimationIds.Hit, WrapMode.ClampForever, 1.0f, 0.0f);
			}

			if ((Controller.Health <= perception.mTriggerQteOnHealth && perception.Knowledge.Qte == false) ||
				perception.mTriggerQteOnDamage)
			{
				perception.EventsDictionary["QteEvent"].Notify();
				perception.Knowledge.Qte = true;
				Status = eStatus.kFailure;
				return;
			}
			
			if (perception.mTriggerDeathOnDamage)
			{
				perception.EventsDictionary["DeadEvent"].Notify();
				
				perception.Knowledge.Dead = true;
				Status = eStatus.kFailure;
				return;
			}
		}

		protected override void OnAnimationEnd(string animationId)
		{		
			// The stunned clip and the hit reaction both settle into looping Dazed, and the stun
			// continues until OnStunnedEnd.
			if (animationId == AnimationIds.Stunned)
			{
				CrossFadeAnimation(AnimationIds.Dazed, WrapMode.Loop, 1.0f, 0.0f);
			}
			else if (animationId == AnimationIds.Hit)
			{
				CrossFadeAnimation(AnimationIds.Dazed, WrapMode.Loop, 1.0f, 0.0f);
			}
			else if (animationId == AnimationIds.FlyBackBig)
			{
				// The recovery flight started in OnStunnedEnd ends the action successfully when
				// its clip finishes.
				Status = eStatus.kSuccess;
			}
		}
		
		protected override void OnStunnedEnd()
		{
			// Recovery turns gravity off and flies the boss back from the target at its flying
			// speed, with weight 3.
			CrossFadeAnimation(AnimationIds.FlyBackBig, WrapMode.ClampForever, 1.0f, 0.0f);
			Controller.EnableGravity = false;
			Controller.GoalSpeed = ((enemyAirController)Controller).mFlySpeed;
			Controller.Move(-mPerception.Knowledge.TargetDirection, 3.0f);
		}
	}

	// Quick time event action
	public class CragmoreQteAction : BaseAction
	{
		public const string mId = "CragmoreQteAction";
		
		public CragmoreQteAction(enemyController controller) : 
			base(controller) 
		{
		}
		
		public override string GetId()
		{
			return mId;		
		}

		public override void Enter()
		{
			base.Enter();

			// The QTE manager is found by tag only once per action instance and then cached; a
			// missing object or component fails the action before any state changes.
			if (qteMgr == null)
			{
				GameObject qteManager = GameObject.FindGameObjectWithTag("QTE Manager");
				if (qteManager == null)
				{
					Debug.LogError("GameObject with tag 'QTE Manager' not found in the scene!");
					Status = eStatus.kFailure;
					return;
				}

				qteMgr = qteManager.GetComponent<QuickTimeEventManager>();
				if (qteMgr == null)
				{
					Debug.LogError("QuickTimeEventManager script not found!");
					Status = eStatus.kFailure;
					return;
				}
			}
			
			Controller.AnimationController.Stop();
			Controller.GoalSpeed = 0.0f;
			
			qteMgr.mSuccessCallback = Success;
			qteMgr.mFailureCallback = Failure;
			// Callbacks are assigned just before Play, so the manager reports its result back to
			// this instance.
			qteMgr.Play();
		}

		private void Success()
		{
			// Winning the QTE marks the boss dead and completes the action.
			mPerception.Knowledge.Dead = true;
			Status = eStatus.kSuccess;
			return;
		}

		private void Failure()
		{
			BossPerceptionController perception = mPerception as BossPerceptionController;
			// Losing restores mReplenishHealthOnQteFail health and turns the character and damage
			// colliders back on before the action fails.
			Controller.IncreaseHealth(perception.mReplenishHealthOnQteFail);
			mPerception.Knowledge.Dead = false;
			Controller.CharacterController.enabled = true;
			Controller.DamageCollider.enabled = true;
			Status = eStatus.kFailure;
			return;
		}
		
		public override void Exit()
		{	
			((BossPerceptionController)mPerception).Knowledge.Qte = false;

			base.Exit();
		}

		private QuickTimeEventManager qteMgr;
	}
	// Death action
	public class CragmoreDeathAction : DeathAction
	{
		public const string mId = "CragmoreDeathAction";
		
		public CragmoreDeathAction(enemyController controller) : base(controller) 
		{
		}

		public override string GetId()
		{
			return mId;		
		}

		public override void Enter()
		{
			base.Enter();
			
			// Death is handed to the controller's Die once base Enter has run.
			Controller.Die(true, false);
		}
	}

	#endregion
}
