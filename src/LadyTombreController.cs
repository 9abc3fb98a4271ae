/*
 * Runs a boss enemy as a set of nested action classes, each with a string id, that override the
 * base controller's Enter, Update, Exit, movement and animation-end hooks. Walk and attack clips
 * play clamped, so each clip end acts as a checkpoint: the action either picks the next clip or
 * reports a result it stored earlier. Attacks share a base that first moves into a distance band
 * and then fires an OnReadyToAttack callback, which starts the attack clip; the end of that clip
 * makes the action succeed. The hit and stunned actions cut health and then raise the Qte, Dead or
 * Stunned event through BossPerceptionController. The QTE action gives control to a
 * QuickTimeEventManager, whose callbacks decide between death and a health refill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(LadyTombreAIController))]
[RequireComponent(typeof(CharacterController))]
public class LadyTombreController : enemyGroundController
{
	/// <summary>
	/// Clip lists for random picks: the echo-wake and head-stab attacks take the entry at an index
	/// drawn from RandomGenerator.Range(0, Length).
	/// </summary>
	public static class AnimationBags
	{
		public static string[] Idle = { "TWIRL", "TWIRL" };
		public static string[] AttackEchoWake = { "ATTACK_LEFT_ECHO_WAKE", "ATTACK_RIGHT_ECHO_WAKE", "ATTACK_FLOATING_ECHO_WAKE" };
		public static string[] AttackHeadStab = { "ATTACK_HEAD_STAB", "ATTACK_FORWARD_HEAD_STAB" };
	}

	// Bounds of the move force, as the bishop's 1..3.
	private const float MIN_GROUND_SPEED = 1.0f;
	/// <summary>
	/// Upper cap passed to Controller.Move; approach and attack moves clamp a distance into this
	/// range, e.g. 5 units gives 3 and 0.4 gives 1, while retreat always passes 3.
	/// </summary>
	private const float MAX_GROUND_SPEED = 3.0f;

	/// <summary>
	/// Idle only swaps in its clip list; the timing and looping come from the base IdleAction.
	/// </summary>
	public class LadyTombreIdleAction : enemyController.IdleAction
	{
		public const string mId = "LadyTombreIdleAction";

		public LadyTombreIdleAction(enemyController controller) : base(controller)
		{
			SetIdleAnimations(new string[] { "TWIRL" });
		}

		public override string GetId() { return mId; }
	}

	public class LadyTombreTauntAction : enemyController.TauntAction
	{
		public const string mId = "LadyTombreTauntAction";

		public LadyTombreTauntAction(enemyController controller) : base(controller)
		{
			SetTauntAnimations(new string[] { "TAUNT" });
		}

		public override string GetId() { return mId; }
	}

	/// <summary>
	/// Turning reuses the fast sideways walk clips as its left and right turn animations.
	/// </summary>
	public class LadyTombreTurnTowardsTargetAction : enemyController.TurnTowardsTargetAction
	{
		public const string mId = "LadyTombreTurnTowardsTargetAction";

		public LadyTombreTurnTowardsTargetAction(enemyController controller) : base(controller)
		{
			SetTurnAnimations("WALK_FAST_LEFT", "WALK_FAST_RIGHT");
		}

		public override string GetId() { return mId; }
	}


	/// <summary>
	/// Backs away with a randomly chosen backwards clip; arrival or getting stuck only records a
	/// result, which is reported at the next clip end so a step is never cut off.
	/// </summary>
	public class LadyTombreRetreatAwayFromTargetAction : enemyGroundController.RetreatAwayFromTargetAction
	{
		public const string mId = "LadyTombreRetreatAwayFromTargetAction";
		/// <summary>
		/// Pending outcome; kRunning means keep cycling clips, and any other value is copied to
		/// Status at the next clip end.
		/// </summary>
		private Talvavan.BehaviorTree.eStatus mStatus = Talvavan.BehaviorTree.eStatus.kRunning;

		public LadyTombreRetreatAwayFromTargetAction(enemyController controller) : base(controller) 
		{
			mLookAtTarget = true;
		}

		public override string GetId() { return mId; }

		public override void Enter()
		{
			base.Enter();
			// Reset on every entry because the same instance is reused; a kSuccess left from the
			// last run would otherwise end this run at the first clip end.
			mStatus = Talvavan.BehaviorTree.eStatus.kRunning;
			// Coin flip: a draw of 0.5 or less picks the left clip, anything above it picks the
			// right.
			CrossFadeAnimation(Controller.RandomGenerator.Range(0.0f, 1.0f) <= 0.5f ? "WALK_BACKWARDS_LEFT" : "WALK_BACKWARDS_RIGHT", WrapMode.ClampForever, 1.0f, 0.0f);
		}

		protected override void OnMove(Vector3 direction)
		{
			// Unlike approach, the speed cap does not scale with distance, so the retreat stays at
			// the full 3 up to the goal.
			Controller.GoalSpeed = Controller.mRunSpeed;

			Vector3 gotoGoalPos = mGoalPosition - Controller.GetPosition();
			Controller.Move(direction, MAX_GROUND_SPEED);
		}

		/// <summary>
		/// Arrival alone is not success: perception must also report SafeFromTarget, otherwise the
		/// retreat counts as failed.
		/// </summary>
		protected override void OnArrivedAtGoal()
		{
			if (mPerception.Knowledge.SafeFromTarget)
			{
				mStatus = Talvavan.BehaviorTree.eStatus.kSuccess;
			}
			else
			{
				mStatus = Talvavan.BehaviorTree.eStatus.kFailure;
			}
		}

		protected override void OnStuck()
		{
			mStatus = Talvavan.BehaviorTree.eStatus.kFailure;
		}

		/// <summary>
		/// Because the clips clamp, this runs once per step; it reports the stored outcome or draws
		/// a fresh random backwards clip.
		/// </summary>
		protected override void OnAnimationEnd(string animationId)
		{
			if (mStatus != Talvavan.BehaviorTree.eStatus.kRunning)
			{
				Status = mStatus;
			}
			else
			{
				CrossFadeAnimation(Controller.RandomGenerator.Range(0.0f, 1.0f) <= 0.5f ? "WALK_BACKWARDS_LEFT" : "WALK_BACKWARDS_RIGHT", WrapMode.ClampForever, 1.0f, 0.0f);
			}
		}
	}


	/// <summary>
	/// Walks to the base action's goal with forward clips that strictly alternate left and right,
	/// and reports its result only at a clip end.
	/// </summary>
	public class LadyTombreApproachTargetAction : enemyGroundController.ApproachTargetAction
	{
		public const string mId = "LadyTombreApproachTargetAction";
		private Talvavan.BehaviorTree.eStatus mStatus = Talvavan.BehaviorTree.eStatus.kRunning;

		public LadyTombreApproachTargetAction(enemyController controller) : base(controller)
		{
		}

		public override string GetId() { return mId; }

		public override void Enter()
		{
			base.Enter();
			mStatus = Talvavan.BehaviorTree.eStatus.kRunning;
			CrossFadeAnimation("WALK_FORWARD_LEFT", WrapMode.ClampForever, 1.0f, 0.0f);
		}

		protected override void OnMove(Vector3 direction)
		{
			Controller.GoalSpeed = Controller.mRunSpeed;

			Vector3 gotoGoalPos = mCurrentGoalPosition - Controller.GetPosition();
			// Cap scales with the distance left: 2.5 units from the goal gives 2.5, 10 gives 3 and
			// 0.2 gives 1.
			float maxGroundSpeed = Mathf.Clamp(gotoGoalPos.magnitude, MIN_GROUND_SPEED, MAX_GROUND_SPEED);

			Controller.Move(direction, maxGroundSpeed);
		}

		protected override void OnArrivedAtGoal()
		{
			// Unlike retreat, reaching the goal is always success, with no safety check.
			mStatus = Talvavan.BehaviorTree.eStatus.kSuccess;
		}

		protected override void OnStuck()
		{
			mStatus = Talvavan.BehaviorTree.eStatus.kFailure;
		}

		protected override void OnAnimationEnd(string animationId)
		{
			if (mStatus != Talvavan.BehaviorTree.eStatus.kRunning)
			{
				Status = mStatus;
			}
			else
			{
				// Alternation: a finished left clip is followed by the right one, and any other
				// id, in practice the right clip, by the left one.
				if (animationId == "WALK_FORWARD_LEFT")
				{
					CrossFadeAnimation("WALK_FORWARD_RIGHT", WrapMode.ClampForever, 1.0f, 0.0f);
				}
				else
				{
					CrossFadeAnimation("WALK_FORWARD_LEFT", WrapMode.ClampForever, 1.0f, 0.0f);
				}
			}
		}
	}


	public class LadyTombreSearchForTargetAction : enemyGroundController.SearchForTargetAction
	{
		public const string mId = "LadyTombreSearchForTargetAction";

		public LadyTombreSearchForTargetAction(enemyController controller) : base(controller) 
		{
			// Search reuses the right forward walk clip as its walking animation.
			SetWalkAnimation("WALK_FORWARD_RIGHT");
		}

		public override string GetId() { return mId; }
	}

	/// <summary>
	/// Shows the buff effect for as long as the action is active; Exit stops it before the base
	/// exit runs.
	/// </summary>
	public class LadyTombreBuffInvulnerableAction : enemyController.BuffAction
	{
		public const string mId = "LadyTombreBuffInvulnerableAction";

		public LadyTombreBuffInvulnerableAction(enemyController controller) : base(controller)
		{
		}

		public override string GetId() { return mId; }

		public override void Enter()
		{
			base.Enter();

			mEnemyBuffEffectController.StartEffect(9999, mEnemyBuffEffectController.mEffectColor, 0.5f, 1.5f);
		}
		public override void Exit()
		{
			mEnemyBuffEffectController.StopEffect();

			base.Exit();
		}
	}

	/// <summary>
	/// Plays TWIRL clamped; there is no animation-end override here, so when the action ends is
	/// left to the base class.
	/// </summary>
	public class LadyTombreDanceAction : enemyGroundController.GroundBaseAction
	{
		public const string mId = "LadyTombreDanceAction";

		public LadyTombreDanceAction(enemyController controller) : base(controller)
		{
		}

		public override string GetId() { return mId; }

		public override void Enter()
		{
			base.Enter();

			CrossFadeAnimation("TWIRL", WrapMode.ClampForever, 1.0f, 0.0f);
		}
	}

	/// <summary>
	/// Shared gate for all attacks: ReadyToAttack marks the point where approach movement stops and
	/// the attack clip starts.
	/// </summary>
	public abstract class LadyTombreAttackAction : enemyGroundController.AttackAction
	{
		public delegate void ReadyToAttackCallback();
		/// <summary>
		/// Each concrete attack sets this in its constructor to its own Attack method, which
		/// crossfades the attack clip.
		/// </summary>
		protected ReadyToAttackCallback OnReadyToAttack = null;
		/// <summary>
		/// Backing field; Enter writes it directly so that setting it does not fire the callback.
		/// </summary>
		private bool mReadyToAttack = false;

		/// <summary>
		/// ORed with mClearViewLayerMask in GetRandomAttackPosition, which already holds the
		/// Enemy Wall bit.
		/// </summary>
		private int mEnemyWallLayerMask = (1 << LayerMask.NameToLayer("Enemy Wall"));

		public LadyTombreAttackAction(enemyController controller) : base(controller)
		{
		}

		/// <summary>
		/// Every assignment of true calls OnReadyToAttack, even if the flag was already true, so
		/// each such assignment restarts the attack clip.
		/// </summary>
		protected bool ReadyToAttack
		{
			get
			{
				return mReadyToAttack;
			}
			set
			{
				mReadyToAttack = value;
				if (value && OnReadyToAttack != null)
				{
					OnReadyToAttack();
				}
			}
		}

		public override void Enter()
		{
			base.Enter();
			// Subclasses set ReadyToAttack to false right after this and then to true through the
			// property, so the callback fires exactly when they decide to attack.
			mReadyToAttack = true;
		}

		/// <summary>
		/// Picks a point near the target: the negated target direction is turned by a random angle
		/// in [minAngle, maxAngle], scaled by a random distance in [minDistance, maxDistance] and
		/// added to the target position. With distances 2..5 and a draw of 3.5, the point lies 3.5
		/// units from the target.
		/// </summary>
		protected Vector3 GetRandomAttackPosition(float minAngle, float maxAngle, float minDistance, float maxDistance)
		{
			Vector3 dirTrgFromGoal = Controller.GetRandomDirection(-(mPerception.Knowledge.TargetDirection), minAngle, maxAngle);
			float dirDistance = Controller.RandomGenerator.Range(minDistance, maxDistance);

			Vector3 position = mPerception.Knowledge.TargetPosition + (dirTrgFromGoal * dirDistance);
			RaycastHit hit;
			// A line cast from the pelvis to the point uses both masks; if it hits, the point
			// moves to the hit and is pushed out along the surface normal by the capsule radius so
			// the character is not placed inside the obstacle.
			if (Physics.Linecast(Controller.PelvisTransform.position, position, out hit, mClearViewLayerMask|mEnemyWallLayerMask))
			{
				position = hit.point + (hit.normal * Controller.CharacterController.radius);
			}

			return position;
		}
	}

	/// <summary>
	/// Short-range attack: attacks at once if the target is within short attack distance, otherwise
	/// walks straight at it with alternating clips and checks the range again at each clip end.
	/// </summary>
	public abstract class AttackShortAction : LadyTombreAttackAction
	{
		public AttackShortAction(enemyController controller) : base(controller)
		{
		}

		public override void Enter()
		{
			base.Enter();

			// Sets the flag to false so that the true assignment below goes through the setter and
			// fires the attack callback.
			ReadyToAttack = false;

			if (((BossPerceptionController)mPerception).IsTargetWithinShortAttackDistance())
			{
				ReadyToAttack = true;
			}
			else
			{
				string animationId = (Controller.RandomGenerator.Range(0.0f, 1.0f) <= 0.5f) ? "WALK_FORWARD_LEFT" : "WALK_FORWARD_RIGHT";
				CrossFadeAnimation(animationId, WrapMode.ClampForever, 1.0f, 0.0f);
			}
		}

		public override void Update()
		{
			base.Update();

			if (!ReadyToAttack)
			{
				Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);

				Controller.GoalSpeed = Controller.mRunSpeed;
				// Cap follows the target distance: 2 units away gives 2, 8 away gives 3.
				float maxGroundSpeed = Mathf.Clamp(mPerception.Knowledge.TargetDistance, MIN_GROUND_SPEED, MAX_GROUND_SPEED);
				Controller.Move(mPerception.Knowledge.TargetDirection, maxGroundSpeed);
			}
		}

		/// <summary>
		/// Once ready, the clip that ends is the attack clip started by the callback, so the action
		/// succeeds; before that, each walk clip end re-tests the range.
		/// </summary>
		protected override void OnAnimationEnd(string animationId)
		{
			if (ReadyToAttack)
			{
				Status = Talvavan.BehaviorTree.eStatus.kSuccess;
			}
			else
			{
				if (((BossPerceptionController)mPerception).IsTargetWithinShortAttackDistance())
				{
					ReadyToAttack = true;
				}
				else
				{
					CrossFadeAnimation((animationId == "WALK_FORWARD_RIGHT") ? "WALK_FORWARD_LEFT" : "WALK_FORWARD_RIGHT", WrapMode.ClampForever, 1.0f, 0.0f);
				}
			}
		}
	}

	/// <summary>
	/// Mid-range attack: if the target is not already in mid range, it navigates to a point between
	/// the short and mid distances on the line from the target, keeps facing the target, and
	/// attacks on arrival, when stuck or once in range.
	/// </summary>
	public abstract class AttackMidAction : LadyTombreAttackAction
	{
		private bool mWalkBackwards = false;
		private Vector3 mAttackPosition = Vector3.zero;

		public AttackMidAction(enemyController controller) : base(controller)
		{
		}

		public override void Enter()
		{
			base.Enter();

			ReadyToAttack = false;

			BossPerceptionController bossPerceptionController = mPerception as BossPerceptionController;
			if (bossPerceptionController.IsTargetWithinMidAttackDistance())
			{
				ReadyToAttack = true;
			}
			else
			{
				// Angles of 0 and 0 keep the point on the line back toward this character; only
				// the distance is random.
				mAttackPosition = GetRandomAttackPosition(0.0f, 0.0f, bossPerceptionController.mShortAttackDistance, bossPerceptionController.mMidAttackDistance);
				Controller.RequestNavigatorTrackingPath(mAttackPosition, Controller.mWalkSpeed);

				// Chooses forward or backwards clips by comparing squared distances: with the
				// target 8 away (64) and the point 4 from it (16), the point is nearer the target,
				// so the character walks forward.
				if ((mAttackPosition - mPerception.Knowledge.TargetPosition).sqrMagnitude < mPerception.Knowledge.TargetDistanceSqrd)
				{
					string animationId = (Controller.RandomGenerator.Range(0.0f, 1.0f) <= 0.5f) ? "WALK_FORWARD_LEFT" : "WALK_FORWARD_RIGHT";
					CrossFadeAnimation(animationId, WrapMode.ClampForever, 1.0f, 0.0f);
					mWalkBackwards = false;
				}
				else
				{
					string animationId = (Controller.RandomGenerator.Range(0.0f, 1.0f) <= 0.5f) ? "WALK_BACKWARDS_LEFT" : "WALK_BACKWARDS_RIGHT";
					CrossFadeAnimation(animationId, WrapMode.ClampForever, 1.0f, 0.0f);
					mWalkBackwards = true;
				}
			}
		}

		public override void Update()
		{
			base.Update();

			if (!ReadyToAttack)
			{
				Vector3 gotoPosition;
				// The navigator decides each frame whether to move and gives the value passed to
				// Move; facing stays on the target, which lets the backwards clips match the
				// motion.
				if (Controller.UpdateNavigator(mAttackPosition, out gotoPosition))
				{
					Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);

					Controller.GoalSpeed = Controller.mRunSpeed;
					float maxGroundSpeed = Mathf.Clamp(mPerception.Knowledge.TargetDistance, MIN_GROUND_SPEED, MAX_GROUND_SPEED);
					Controller.Move(gotoPosition, maxGroundSpeed);
				}
			}
		}

		protected override void OnAnimationEnd(string animationId)
		{
			if (ReadyToAttack)
			{
				Status = Talvavan.BehaviorTree.eStatus.kSuccess;
			}
			else
			{
				if (((BossPerceptionController)mPerception).IsTargetWithinMidAttackDistance())
				{
					ReadyToAttack = true;
				}
				else
				{
					// Being stuck or having arrived also triggers the attack, so the action
					// attacks from where it stands instead of failing.
					if (Controller.Navigator.IsStuck)
					{
						ReadyToAttack = true;
					}
					else if (Controller.Navigator.ArrivedAtGoal)
					{
						ReadyToAttack = true;
					}
					else
					{
						// Keeps the direction chosen in Enter and only alternates the left and
						// right foot.
						if (mWalkBackwards)
						{
							CrossFadeAnimation((animationId == "WALK_BACKWARDS_RIGHT") ? "WALK_BACKWARDS_LEFT" : "WALK_BACKWARDS_RIGHT", WrapMode.ClampForever, 1.0f, 0.0f);
						}
						else
						{
							CrossFadeAnimation((animationId == "WALK_FORWARD_RIGHT") ? "WALK_FORWARD_LEFT" : "WALK_FORWARD_RIGHT", WrapMode.ClampForever, 1.0f, 0.0f);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Long-range twin of the mid attack: the same flow, with the band running from mid attack
	/// distance out to mAttackDistance and the range test for long attacks.
	/// </summary>
	public abstract class AttackLongAction : LadyTombreAttackAction
	{
		private bool mWalkBackwards = false;
		private Vector3 mAttackPosition = Vector3.zero;

		public AttackLongAction(enemyController controller) : base(controller)
		{
		}

		public override void Enter()
		{
			base.Enter();

			ReadyToAttack = false;

			BossPerceptionController bossPerceptionController = mPerception as BossPerceptionController;
			if (bossPerceptionController.IsTargetWithinLongAttackDistance())
			{
				ReadyToAttack = true;
			}
			else
			{
				mAttackPosition = GetRandomAttackPosition(0.0f, 0.0f, bossPerceptionController.mMidAttackDistance, bossPerceptionController.mAttackDistance);
				Controller.RequestNavigatorTrackingPath(mAttackPosition, Controller.mWalkSpeed);

				if ((mAttackPosition - mPerception.Knowledge.TargetPosition).sqrMagnitude < mPerception.Knowledge.TargetDistanceSqrd)
				{
					string animationId = (Controller.RandomGenerator.Range(0.0f, 1.0f) <= 0.5f) ? "WALK_FORWARD_LEFT" : "WALK_FORWARD_RIGHT";
					CrossFadeAnimation(animationId, WrapMode.ClampForever, 1.0f, 0.0f);
					mWalkBackwards = false;
				}
				else
				{
					string animationId = (Controller.RandomGenerator.Range(0.0f, 1.0f) <= 0.5f) ? "WALK_BACKWARDS_LEFT" : "WALK_BACKWARDS_RIGHT";
					CrossFadeAnimation(animationId, WrapMode.ClampForever, 1.0f, 0.0f);
					mWalkBackwards = true;
				}
			}
		}

		public override void Update()
		{
			base.Update();

			if (!ReadyToAttack)
			{
				Vector3 gotoPosition;
				if (Controller.UpdateNavigator(mAttackPosition, out gotoPosition))
				{
					Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);

					Controller.GoalSpeed = Controller.mRunSpeed;
					float maxGroundSpeed = Mathf.Clamp(mPerception.Knowledge.TargetDistance, MIN_GROUND_SPEED, MAX_GROUND_SPEED);
					Controller.Move(gotoPosition, maxGroundSpeed);
				}
			}
		}

		protected override void OnAnimationEnd(string animationId)
		{
			if (ReadyToAttack)
			{
				Status = Talvavan.BehaviorTree.eStatus.kSuccess;
			}
			else
			{
				if (((BossPerceptionController)mPerception).IsTargetWithinLongAttackDistance())
				{
					ReadyToAttack = true;
				}
				else
				{
					if (Controller.Navigator.IsStuck)
					{
						ReadyToAttack = true;
					}
					else if (Controller.Navigator.ArrivedAtGoal)
					{
						ReadyToAttack = true;
					}
					else
					{
						if (mWalkBackwards)
						{
							CrossFadeAnimation((animationId == "WALK_BACKWARDS_RIGHT") ? "WALK_BACKWARDS_LEFT" : "WALK_BACKWARDS_RIGHT", WrapMode.ClampForever, 1.0f, 0.0f);
						}
						else
						{
							CrossFadeAnimation((animationId == "WALK_FORWARD_RIGHT") ? "WALK_FORWARD_LEFT" : "WALK_FORWARD_RIGHT", WrapMode.ClampForever, 1.0f, 0.0f);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Single swing: its side follows the approach step that was playing, and if no step was
	/// playing it follows the side the target is on.
	/// </summary>
	public class LadyTombreAttackSwingAction : AttackShortAction
	{
		public const string mId = "LadyTombreAttackSwingAction";

		public LadyTombreAttackSwingAction(enemyController controller) : base(controller)
		{
			OnReadyToAttack = Attack;
		}

		public override string GetId() { return mId; }
		
		private void Attack()
		{
			if (CurrentAnimationId() != null && CurrentAnimationId() == "WALK_FORWARD_LEFT")
			{
				CrossFadeAnimation("ATTACK_SWING_LEFT", WrapMode.ClampForever, 1.0f, 0.0f);
			}
			else if (CurrentAnimationId() != null && CurrentAnimationId() == "WALK_FORWARD_RIGHT")
			{
				CrossFadeAnimation("ATTACK_SWING_RIGHT", WrapMode.ClampForever, 1.0f, 0.0f);
			}
			else if (Vector3.Cross(Controller.GetDirection(), mPerception.Knowledge.TargetDirection).y < 0.0f)
			{
				CrossFadeAnimation("ATTACK_SWING_LEFT", WrapMode.ClampForever, 1.0f, 0.0f);
			}
			else
			{
				CrossFadeAnimation("ATTACK_SWING_RIGHT", WrapMode.ClampForever, 1.0f, 0.0f);
			}
		}
	}

	/// <summary>
	/// Triple swing at mid range; it keeps closing in on the target while the attack clip plays.
	/// </summary>
	public class LadyTombreAttackSwing3xAction : AttackMidAction
	{
		public const string mId = "LadyTombreAttackSwing3xAction";

		public LadyTombreAttackSwing3xAction(enemyController controller) : base(controller)
		{
			OnReadyToAttack = Attack;
		}

		public override string GetId() { return mId; }

		public override void Update()
		{
			// While not ready, the base handles navigation; once ready, this branch walks straight
			// at the target at walk goal speed.
			base.Update();

			if (ReadyToAttack)
			{
				Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);

				Controller.GoalSpeed = Controller.mWalkSpeed;
				float maxGroundSpeed = Mathf.Clamp(mPerception.Knowledge.TargetDistance, MIN_GROUND_SPEED, MAX_GROUND_SPEED);
				Controller.Move(mPerception.Knowledge.TargetDirection, maxGroundSpeed);
			}
		}

		private void Attack()
		{
			CrossFadeAnimation("ATTACK_SWING_X3", WrapMode.ClampForever, 1.0f, 0.0f);
		}
	}

	public class LadyTombreAttackJabAction : AttackShortAction
	{	
		public const string mId = "LadyTombreAttackJabAction";

		private string mAnimationId;

		public LadyTombreAttackJabAction(enemyController controller) : base(controller)
		{
			OnReadyToAttack = Attack;
		}

		public override string GetId() { return mId; }
				
		private void Attack()
		{
			CrossFadeAnimation("ATTACK_JAB", WrapMode.ClampForever, 1.0f, 0.0f);
		}

	}

	/// <summary>
	/// Mid-range echo-wake: one of the three echo-wake clips is picked at random each time the
	/// attack fires.
	/// </summary>
	public class LadyTombreAttackEchoWakeAction : AttackMidAction
	{
		public const string mId = "LadyTombreAttackEchoWakeAction";

		private string mAnimationId;

		public LadyTombreAttackEchoWakeAction(enemyController controller) : base(controller)
		{
			OnReadyToAttack = Attack;
		}

		public override string GetId() { return mId; }
		
		private void Attack()
		{
			int idx = Controller.RandomGenerator.Range(0, AnimationBags.AttackEchoWake.Length);
			mAnimationId = AnimationBags.AttackEchoWake[idx];
			CrossFadeAnimation(mAnimationId, WrapMode.ClampForever, 1.0f, 0.0f);
		}
	}

	public class LadyTombreAttackEchoWake3xAction : AttackMidAction
	{	
		public const string mId = "LadyTombreAttackEchoWake3xAction";
		
		private string mAnimationId;

		public LadyTombreAttackEchoWake3xAction(enemyController controller) : base(controller)
		{
			OnReadyToAttack = Attack;
		}

		public override string GetId() { return mId; }

		private void Attack()
		{
			CrossFadeAnimation("ATTACK_ECHO_WAKE_X3", WrapMode.ClampForever, 1.0f, 0.0f);
		}
	}

	/// <summary>
	/// Long-range head stab: while the weapon damage window is open during the attack, spears are
	/// spawned one by one around the target's predicted path from a pool built once per action.
	/// </summary>
	public class LadyTombreAttackHeadStabAction : AttackLongAction
	{
		public const string mId = "LadyTombreAttackHeadStabAction";
		/// <summary>
		/// Pool size, which is also the most spears one strike can place, since the coroutine stops
		/// when the free queue is empty.
		/// </summary>
		private const int mSpearEffectsMax = 10;
		private string mAnimationId;

		/// <summary>
		/// Spears that are active; OnEffectDeactivateListener moves each one back to the free queue
		/// when it deactivates.
		/// </summary>
		private Queue<effectInstanceManager> mSpearEffectsUsed = new Queue<effectInstanceManager>();
		private Queue<effectInstanceManager> mSpearEffectsFree = new Queue<effectInstanceManager>();
		/// <summary>
		/// Ensures one coroutine start per entry; reset in Enter.
		/// </summary>
		private bool mSpearStikeStarted = false;
		/// <summary>
		/// Seconds between spears: with 10 free, the first appears at once and the tenth about 2.7
		/// seconds later.
		/// </summary>
		private float mSpearTriggerInterval = 0.3f;

		public LadyTombreAttackHeadStabAction(enemyController controller) : base(controller)
		{
			OnReadyToAttack = Attack;

			GameObject spearPrefab = Controller.EffectManager.GetEffectPrefab("Spear");
			for (int i = 0; i < mSpearEffectsMax; ++i)
			{
				// Instances are parked far above the origin and parented under the object tagged
				// Region rather than under this character.
				GameObject effectGo = (GameObject)GameObject.Instantiate(spearPrefab, Vector3.up * 999.9f, Quaternion.identity);
				effectGo.name = spearPrefab.name;
				effectGo.transform.parent = GameObject.FindWithTag("Region").transform;
				// Activated briefly because GetComponentInChildren skips inactive objects by
				// default, so the damage component could not be found otherwise.
				effectGo.SetActive(true);

				DamageOnCollisionController damageDealer = effectGo.GetComponentInChildren<DamageOnCollisionController>();
				if (damageDealer)
				{
					// Gives the spear this boss's damage collider as its owner.
					damageDealer.OwnerCollider = Controller.DamageCollider;
				}
				else
				{
					Debug.LogError("DamageOnCollisionController not found on " + effectGo.name);
				}

				effectGo.SetActive(false);

				mSpearEffectsFree.Enqueue(effectGo.GetComponent<effectInstanceManager>());
			}
		}

		public override string GetId() { return mId; }

		public override void Enter()
		{
			base.Enter();

			mSpearStikeStarted = false;
		}

		public override void Update()
		{
			base.Update();

			// Starts only after the attack clip has begun and the controller reports weapon damage
			// active, and then only once; movement is frozen while the spears fall.
			if (ReadyToAttack && Controller.IsWeaponDamageActive && !mSpearStikeStarted)
			{
				Controller.EnableMovement = false;

				Controller.StartCoroutine(SpearStrike());
				mSpearStikeStarted = true;
			}
		}

		public override void Exit()
		{	
			// Movement is restored here, so every way out of the action unfreezes the boss.
			Controller.EnableMovement = true;

			Controller.StopCoroutine("SpearStrike");
			
			base.Exit();
		}

		private void Attack()
		{
			int idx = Controller.RandomGenerator.Range(0, AnimationBags.AttackHeadStab.Length);
			mAnimationId = AnimationBags.AttackHeadStab[idx];
			CrossFadeAnimation(mAnimationId, WrapMode.ClampForever, 1.0f, 0.0f);
		}

		/// <summary>
		/// Places one spear per interval; each step first checks that the action is still running
		/// and the damage window is still open, and otherwise ends early.
		/// </summary>
		private IEnumerator SpearStrike()
		{
			while (mSpearEffectsFree.Count > 0)
			{
				if (Status != Talvavan.BehaviorTree.eStatus.kRunning || Controller.IsWeaponDamageActive == false)
				{
					yield break;
				}

				effectInstanceManager effect = mSpearEffectsFree.Dequeue();
				effect.transform.position = GetRandomStrikePosition(mPerception.Knowledge.TargetPosition, mSpearEffectsUsed);
				// Each spear gets a random yaw about the up axis.
				effect.transform.rotation = Quaternion.AngleAxis(Random.Range(-180.0f, 180.0f), Vector3.up);
				effect.OnDeactivateListener = OnEffectDeactivateListener;
				effect.Activate();
				mSpearEffectsUsed.Enqueue(effect);

				AudioSource audio = effect.gameObject.GetComponent<AudioSource>();
				if (audio != null)
				{
					audio.Play();
				}

				yield return new WaitForSeconds(mSpearTriggerInterval);
			}
		}

		/// <summary>
		/// Turns the used queue through one full cycle looking for the effect: a match moves to the
		/// free queue, and the rest are re-enqueued so none is lost.
		/// </summary>
		private void OnEffectDeactivateListener(effectInstanceManager effect)
		{
			bool found = false;
		
			for (int i = 0; i < mSpearEffectsUsed.Count; ++i)
			{
				effectInstanceManager usedEffect = mSpearEffectsUsed.Dequeue();
				if (usedEffect == effect)
				{					
					mSpearEffectsFree.Enqueue(usedEffect);
					found = true;
					break;
				}
				else
				{
					mSpearEffectsUsed.Enqueue(usedEffect);
				}
			}

			if (!found)
			{
				Debug.LogError("Effect" + effect.name + " not found in effects used list!");
			}
		}

		/// <summary>
		/// Predicts where to strike: it heads along the normalised sum of the target's moving and
		/// facing directions and steps out from the target position until the point is at least 1
		/// unit from every active spear.
		/// </summary>
		private Vector3 GetRandomStrikePosition(Vector3 targetPosition, Queue<effectInstanceManager> spearEffectsUsed)
		{
			Quaternion deltaRot = Quaternion.identity;
			
			Vector3 directionAccumulator = (mPerception.Knowledge.TargetMovingDirection + mPerception.Knowledge.TargetFacingDirection).normalized;
			// The sum is zero when the target moves exactly opposite to where it faces, so the
			// facing direction alone is used instead.
			if (directionAccumulator == Vector3.zero)
			{
				directionAccumulator = mPerception.Knowledge.TargetFacingDirection.normalized;
			}
			Vector3 position = targetPosition;
			bool goodMove = false;
			while (!goodMove)
			{
				//REVIEW: won't be perfect for fast turning and reversing walking
				Vector3 direction = mPerception.Knowledge.TargetDirection * mPerception.Knowledge.TargetSpeed * (1.0f - Time.deltaTime);
				
				// Step length is a random 0..2 plus three times the target speed: a speed of 2 and
				// a draw of 0.5 give 6.5.
				float magnitude = Controller.RandomGenerator.Range(0.0f, 2.0f) + (mPerception.Knowledge.TargetSpeed * 3.0f);
				deltaRot = Quaternion.AngleAxis(Controller.RandomGenerator.Range(-45.0f, 45.0f), Vector3.up);
				// Position accumulates, so every rejected try pushes the next candidate further
				// out from the target.
				position += deltaRot * directionAccumulator * magnitude;
				goodMove = true;

				for (int j=0; j<spearEffectsUsed.Count; ++j)
				{
					effectInstanceManager usedEffect = spearEffectsUsed.Dequeue();
					// A squared distance below 1.0 means within 1 unit of an active spear; the
					// queue is rotated as it is checked, which changes its order but not its
					// contents.
					if ((usedEffect.transform.position - position).sqrMagnitude < 1.0f)
					{
						goodMove = false;
					}
					spearEffectsUsed.Enqueue(usedEffect);

					if (goodMove == false)
					{
						break;
					}
				}
			}

			return position;
		}
	}

	/// <summary>
	/// Handles hits outside the stunned state: damage, blood, a hurt sound, then the QTE or death
	/// check; special attacks all go to stunned damage.
	/// </summary>
	public class LadyTombreHitAction : enemyController.HitAction
	{
		public const string mId = "LadyTombreHitAction";
		private damageParams mPrevParams;

		public LadyTombreHitAction (enemyController controller) : base(controller) 
		{ 
		}

		public override string GetId() { return mId; }

		protected override void ProcessStandardAttack()
		{
			damageParams damage = mPerception.Knowledge.DamageParams;
			BossPerceptionController bossPerceptionController = mPerception as BossPerceptionController;
			
			Controller.LastDamage = damage;
			Controller.ReduceHealth(damage.mDamageAmount, damage.mDamageFlags);
			Controller.EffectManager.Emit("BloodSplatter");
			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol( SoundEffectBags.Hurt );

			// The QTE check comes before death. Knowledge.Qte blocks the health threshold from
			// firing again until the QTE action's Exit clears it, while mTriggerQteOnDamage fires
			// on every hit.
			if ((Controller.Health <= bossPerceptionController.mTriggerQteOnHealth && bossPerceptionController.Knowledge.Qte == false) || bossPerceptionController.mTriggerQteOnDamage)
			{
				bossPerceptionController.EventsDictionary["QteEvent"].Notify();
				bossPerceptionController.Knowledge.Qte = true;
				Status = Talvavan.BehaviorTree.eStatus.kFailure;
				return;
			}
			else if (bossPerceptionController.mTriggerDeathOnDamage)
			{
				bossPerceptionController.EventsDictionary["DeadEvent"].Notify();
				bossPerceptionController.Knowledge.Dead = true;
				Status = Talvavan.BehaviorTree.eStatus.kFailure;
				return;
			}
		}

		protected override void ProcessStormSpecial()
		{
			ProcessStunnedDamage();
		}

		protected override void ProcessFireSpecial()
		{
			ProcessStunnedDamage();
		}

		/// <summary>
		/// Both special-start hooks apply stunned damage and return false, and their matching end
		/// hooks do nothing.
		/// </summary>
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
		/// Same as a standard hit without the hurt sound, but when neither QTE nor death triggers
		/// it raises the Stunned event; every branch fails the action.
		/// </summary>
		private void ProcessStunnedDamage()
		{
			damageParams damage = mPerception.Knowledge.DamageParams;
			BossPerceptionController bossPerceptionController = mPerception as BossPerceptionController;

			Controller.LastDamage = damage;
			Controller.ReduceHealth(damage.mDamageAmount, damage.mDamageFlags);
			Controller.EffectManager.Emit("BloodSplatter");
							
			if ((Controller.Health <= bossPerceptionController.mTriggerQteOnHealth && bossPerceptionController.Knowledge.Qte == false) || bossPerceptionController.mTriggerQteOnDamage)
			{
				bossPerceptionController.EventsDictionary["QteEvent"].Notify();
				bossPerceptionController.Knowledge.Qte = true;
				Status = Talvavan.BehaviorTree.eStatus.kFailure;
				return;
			}
			else if (bossPerceptionController.mTriggerDeathOnDamage)
			{
				bossPerceptionController.EventsDictionary["DeadEvent"].Notify();
				bossPerceptionController.Knowledge.Dead = true;
				Status = Talvavan.BehaviorTree.eStatus.kFailure;
				return;
			}
			else
			{
				bossPerceptionController.EventsDictionary["StunnedEvent"].Notify();
				bossPerceptionController.Knowledge.Stun = true;
				Status = Talvavan.BehaviorTree.eStatus.kFailure;
				return;
			}
		}
	}

	/// <summary>
	/// Stays dazed for 5 seconds, with the looping DAZED clip and the stunned effect, both removed
	/// in Exit.
	/// </summary>
	public class LadyTombreStunnedAction : enemyController.StunnedAction
	{
		public const string mId = "LadyTombreStunnedAction";

		public LadyTombreStunnedAction(enemyController controller) : base(controller)
		{
			DurationInSec = 5.0f;
		}

		public override string GetId() { return mId; }

		public override void Enter()
		{
			base.Enter();
			CrossFadeAnimation("DAZED", WrapMode.Loop, 1.0f, 0.0f);
			Controller.EffectManager.Emit("stunned", true);
		}
		
		public override void Exit()
		{
			StopAnimation("DAZED");
			Controller.EffectManager.Stop("stunned");
			base.Exit();
		}

		protected override void ProcessDamage()
		{
			base.ProcessDamage();

			// Applies its own damage after base.ProcessDamage, then plays a clip chosen by the
			// strong-attack flag before the QTE and death checks.
			damageParams damage = mPerception.Knowledge.DamageParams;
			BossPerceptionController bossPerceptionController = mPerception as BossPerceptionController;

			Controller.LastDamage = damage;
			Controller.ReduceHealth(damage.mDamageAmount, damage.mDamageFlags);
			Controller.EffectManager.Emit("BloodSplatter");

			//NOTE: Larger hits stun for awhile
			if ((damage.mDamageFlags & (uint)damageParams.kDamageFlagStrongAttack) != 0)
			{
				CrossFadeAnimation("DAZED", WrapMode.Loop, 1.0f, 0.0f);
			}
			else
			{
				CrossFadeAnimation("TAKEDAMAGE", WrapMode.ClampForever, 1.0f, 0.0f);
			}

			if ((Controller.Health <= bossPerceptionController.mTriggerQteOnHealth && bossPerceptionController.Knowledge.Qte == false) || bossPerceptionController.mTriggerQteOnDamage)
			{
				bossPerceptionController.EventsDictionary["QteEvent"].Notify();
				bossPerceptionController.Knowledge.Qte = true;
				Status = Talvavan.BehaviorTree.eStatus.kFailure;
				return;
			}
			else if (bossPerceptionController.mTriggerDeathOnDamage)
			{
				bossPerceptionController.EventsDictionary["DeadEvent"].Notify();
				bossPerceptionController.Knowledge.Dead = true;
				Status = Talvavan.BehaviorTree.eStatus.kFailure;
				return;
			}
		}

		/// <summary>
		/// TAKEDAMAGE is clamped, so when it ends the boss goes back to the looping DAZED clip;
		/// DAZED itself never triggers this.
		/// </summary>
		protected override void OnAnimationEnd(string animationId)
		{
			if (animationId != "DAZED")
			{
				CrossFadeAnimation("DAZED", WrapMode.Loop, 1.0f, 0.0f);
			}
		}
	}

	/// <summary>
	/// Hands the fight to the scene's quick time event: it stops animation and movement, registers
	/// this action's Success and Failure as callbacks and plays the event.
	/// </summary>
	public class LadyTombreQteAction : enemyController.BaseAction
	{
		public const string mId = "LadyTombreQteAction";

		private QuickTimeEventManager qteMgr = null;

		public LadyTombreQteAction(enemyController controller) : base(controller)
		{
		}

		public override string GetId() { return mId; }

		public override void Enter()
		{
			base.Enter();
					
			// The manager is found by tag and cached across entries; if the tag or the component
			// is missing, an error is logged and the action fails.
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
			
			qteMgr.mSuccessCallback = this.Success;
			qteMgr.mFailureCallback = this.Failure;
			qteMgr.Play();
		}
	
		/// <summary>
		/// Winning the event marks the boss dead and succeeds.
		/// </summary>
		private void Success()
		{
			mPerception.Knowledge.Dead = true;
			Status = Talvavan.BehaviorTree.eStatus.kSuccess;
		}
	
		/// <summary>
		/// Losing restores mReplenishHealthOnQteFail health, clears Dead, re-enables the character
		/// and damage colliders, and fails the action.
		/// </summary>
		private void Failure()
		{
			BossPerceptionController bossPerceptionController = mPerception as BossPerceptionController;
			Controller.IncreaseHealth(bossPerceptionController.mReplenishHealthOnQteFail);
			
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

	public class LadyTombreDeathAction : enemyController.DeathAction
	{
		public const string mId = "LadyTombreDeathAction";

		public LadyTombreDeathAction(enemyController controller) : base(controller)
		{
		}

		public override string GetId() { return mId; }

		public override void Enter()
		{
			base.Enter();

			// Die is called after the base death setup, with true as its argument.
			Controller.Die(true);
		}
	}

	protected override void OnAwake()
	{
		// Starts at full health and marks this enemy as a Boss.
		Health = MaxHealth;
		mType = enemyController.EnemyType.Boss;
	}

	protected override void OnStart()
	{
		base.OnStart();
		// Gives the AI controller its target after the base start has run.
		mAIController.SetTarget(mTargetGo);
	}

	protected override void OnEnableAI()
	{
		if (mAIController)
		{
			mAIController.enabled = true;
		}
	}

	protected override void OnDisableAI()
	{
		if (mAIController)
		{
			mAIController.enabled = false;
		}
	}
	
	/// <summary>
	/// On reset the target is handed to the AI again, if an AI controller is present.
	/// </summary>
	protected override void OnReset()
	{
		base.OnReset();
		if (mAIController)
		{
			mAIController.SetTarget(mTargetGo);
		}
	}
		
	/// <summary>
	/// Damages whatever the weapon touches, except this boss's own damage collider, by sending
	/// DamageMessage up the collider's hierarchy; a receiver is not required.
	/// </summary>
	public void WeaponDamageMessage(Collider collider)
	{	
		if (collider.transform != DamageCollider.transform)
		{
			//NOTE: collission detection optmizations are off when restfullness is off, so send this to anyone who listens
			damageParams param = new damageParams();
			param.mDamageAmount = AttackDamage;
			// Hits use AttackDamage, are flagged as not dodgeable, and point along the model's
			// forward axis.
			param.mDamageFlags = (uint)damageParams.kDamageFlagNotDodgeableAttack;
			param.mDamageDirection = ModelTransform.forward;
			collider.gameObject.SendMessageUpwards("DamageMessage", param, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void WeaponCollisionMessage(Collider collider)
	{
	}
	
	public static class SoundEffectBags
	{
		public static string[] Walk = {};
		public static string[] Death = {};
		/// <summary>
		/// Hurt clips; the hit action plays one of them with random pitch and volume.
		/// </summary>
		public static string[] Hurt = { "sfx_boss_fleshhit1", "sfx_boss_fleshhit2", "sfx_boss_fleshhit3" };
		public static string[] Taunt = { "sfx_boss_scream" };
		public static string[] Attack = {};
	}

	public static class AnimationIds
	{
		public const string AttackEchoWakeLeft = "ATTACK_LEFT_ECHO_WAKE";
		public const string AttackEchoWakeRight = "ATTACK_RIGHT_ECHO_WAKE";
		public const string AttackEchoWakeFloat = "ATTACK_FLOATING_ECHO_WAKE";
		public const string AttackEchoWake3x = "ATTACK_ECHO_WAKE_X3";
		public const string AttackHeadStab = "ATTACK_HEAD_STAB";
		public const string AttackForardHeadStab = "ATTACK_FORWARD_HEAD_STAB";
		public const string AttackSwingLeft = "ATTACK_SWING_LEFT";
		public const string AttackSwingRight = "ATTACK_SWING_RIGHT";
		public const string AttackSwing3x = "ATTACK_SWING_X3";
		public const string AttackJab = "ATTACK_JAB";
		public const string Stunned = "DAZED";
		public const string Hit = "TAKEDAMAGE";
		/// <summary>
		/// Idle and Twirl both name the TWIRL clip.
		/// </summary>
		public const string Idle = "TWIRL";
		public const string Twirl = "TWIRL";
		public const string Taunt = "TAUNT";
		public const string WalkLeft = "WALK_LEFT";
		public const string WalkRight = "WALK_RIGHT";
		public const string WalkForwardLeft = "WALK_FORWARD_LEFT";
		public const string WalkBackLeft = "WALK_BACKWARDS_LEFT";
		public const string WalkForwardRight = "WALK_FORWARD_RIGHT";
		public const string WalkBackRight = "WALK_BACKWARDS_RIGHT";
		public const string WalkLeftFast = "WALK_FAST_LEFT";
		public const string WalkRightFast = "WALK_FAST_RIGHT";
		public const string WalkForwardLeftFast = "WALK_FAST_FORWARD_LEFT";
		public const string WalkBackLeftFast = "WALK_FAST_BACKWARDS_LEFT";
		public const string WalkForwardRightFast = "WALK_FAST_FORWARD_RIGHT";
		public const string WalkBackRightFast = "WALK_FAST_BACKWARDS_RIGHT";
	}
	
	public static class BoneNames
	{
		/// <summary>
		/// The same path that GetCameraAttachableTransform searches for.
		/// </summary>
		public const string CameraAttach = "LadyTombre/LT:PelvisCamAttach";
	}

	public static class EffectIds
	{	
		public const string Hit = "BloodSplatter";
		public const string Stunned = "stunned";
	}

	private void ConnectToTopParentMessage(Transform child)
	{
		// Reparents the given transform under this controller's transform.
		child.parent = transform;
	}

	public override Transform GetCameraAttachableTransform()
	{
		// Searches by hierarchy path; if the bone is missing, an error is logged and null is
		// returned.
		Transform attachableTransform = transform.FindChild("LadyTombre/LT:PelvisCamAttach");
		if (attachableTransform == null)
		{
			Debug.LogError("LadyTombre/LT:PelvisCamAttach not found!");
		}
		return attachableTransform;
	}
}
