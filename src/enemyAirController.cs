/*
 * Supplies abstract behaviour-tree actions for a flying enemy, which concrete actions derive from
 * and configure in their constructors. Every action here turns gravity off on the controller when
 * it enters and back on when it exits, through AirBaseAction or AirIdleAction. The movement
 * actions pick a random goal around the perceived target in Enter and ask the controller's
 * navigator for a path. Each Update then steers along the navigator's direction and ends in
 * success, failure or a subclass hook once the navigator reports arrival or being stuck. Candidate
 * goals are tested with HazardHit and WalkableHit raycasts, and in the search, approach and engage
 * actions a Vector3.zero goal makes Enter fail. AttackAction allows an attack only against a
 * standing target in clear view, and rechecks the view periodically.
 */
using UnityEngine;

using Talvavan.BehaviorTree;

public class enemyAirController : enemyController 
{
	/// <summary>
	/// Goal speed while retreating, also passed to the navigator when the retreat path is
	/// requested.
	/// </summary>
	public float mHoverSpeed = 2.0f;
	/// <summary>
	/// Goal speed for the search action, likewise passed when its path is requested.
	/// </summary>
	public float mFlySpeed = 5.0f;
	public float mSideStepSpeed;

	/// <summary>
	/// Gravity is switched off after the base Enter runs and back on before the base Exit, so it
	/// stays disabled for the whole time the action runs.
	/// </summary>
	public abstract class AirBaseAction : BaseAction
	{
		protected AirBaseAction(enemyController controller) : base(controller)
		{
		}

		/// <summary>
		/// Casts the shared controller to the air controller; the as cast yields null if the action
		/// was built with another controller type.
		/// </summary>
		protected enemyAirController Controller
		{
			get
			{
				return eq as enemyAirController;
			}
		}

		public override void Enter()
		{
			base.Enter();

			Controller.EnableGravity = false;
		}

		public override void Exit()
		{
			Controller.EnableGravity = true;

			base.Exit();
		}
	}

	/// <summary>
	/// Idle counterpart of AirBaseAction for actions derived from IdleAction, with the same gravity
	/// toggling.
	/// </summary>
	public abstract class AirIdleAction : IdleAction
	{
		public AirIdleAction(enemyController controller) : base(controller)
		{
		}

		public override void Enter()
		{
			base.Enter();

			Controller.EnableGravity = false;
		}

		public override void Exit()
		{
			Controller.EnableGravity = true;

			base.Exit();
		}
	}

	public abstract class RetreatAwayFromTargetAction : enemyAirController.AirBaseAction
	{
		/// <summary>
		/// Bits for the Wall and Breakable layers; only these count as obstacles when the retreat
		/// ray is cast.
		/// </summary>
		int mLayerMask = (1 << LayerMask.NameToLayer("Wall")) +
		(1 << LayerMask.NameToLayer("Breakable"));

		Vector3 mRetreatPosition;

		string mHoverBackwardsAnimationId;
		/// <summary>
		/// When true, the hover clip is played at speed -1.
		/// </summary>
		bool mReverseAnimation;

		bool mLookAtTarget;


		public RetreatAwayFromTargetAction(enemyController controller) : base(controller)
		{ }

		protected bool LookAtTarget
		{
			set
			{
				mLookAtTarget = value;
			}

			get
			{
				return mLookAtTarget;
			}
		}

		public override void Enter()
		{
			base.Enter();

			// Derived constructors must call SetHoverBackwardsAnimation; without it the action
			// fails at once instead of playing a null clip.
			if (mHoverBackwardsAnimationId == null)
			{
				Debug.LogError("Did you forget to call SetHoverAnimation method in the derived constructor!");
				Status = eStatus.kFailure;
				return;
			}

			CrossFadeAnimation(mHoverBackwardsAnimationId, WrapMode.Loop, (mReverseAnimation) ? -1 : 1, 0.0f);

			mRetreatPosition = GetRandomRetreatPosition();

			// A goal within about 1.41 units (squared distance 2) is not worth a path, so the
			// action fails instead.
			if ((mRetreatPosition - Controller.GetPosition()).sqrMagnitude > 2f)
			{
				Controller.RequestNavigatorTrackingPath(mRetreatPosition, Controller.mHoverSpeed);
			}
			else
			{
				Status = eStatus.kFailure;
			}
		}

		public override void Update()
		{
			Vector3 direction;


			// While moving, the enemy faces the target if LookAtTarget is set, and otherwise faces
			// opposite its travel direction.
			if (Controller.UpdateNavigator(mRetreatPosition, out direction))
			{
				// face my target
				Controller.TurnTowardsDirection((mLookAtTarget) ? mPerception.Knowledge.TargetDirection : -direction);

				Controller.GoalSpeed = Controller.mHoverSpeed;
				Vector3 toRetreat = mRetreatPosition - Controller.GetPosition();
				direction.y = toRetreat.normalized.y; //need to lock the y for rb.velocity.y

				// Acceleration follows current speed but stays within 1 to 3; a speed of 0.4 gives
				// 1, 2.5 gives 2.5 and 7 gives 3.
				float acceleration =
					Mathf.Clamp(Controller.Velocity.magnitude, 1.0f, 3.0f);

				Controller.Move(direction, acceleration);

				RaycastHit hit;
				// The hazard ray is cast only when the frame count is a multiple of 30; a hit ends
				// the retreat as a failure.
				if ((Time.frameCount % 30) == 0 && HazardHit(direction, out hit))
				{
					// too close for comfort

					Status = eStatus.kFailure;
					return;
				}
			}
			// Checked even when the navigator gave no direction this frame.
			if (Controller.Navigator.IsStuck)
			{
				// IsStuck
				Status = eStatus.kFailure;
				return;
			}

			if (Controller.Navigator.ArrivedAtGoal)
			{
				// you made it
				Status = eStatus.kSuccess;
				return;
			}
		}

		/// <summary>
		/// Turns the away-from-target direction by a random pitch of -90 to 10 degrees about the
		/// world right axis and then a random yaw of -90 to 90 degrees, since rot *= applies the
		/// pitch first. It then picks a distance of 0.75 to 1.25 times mSafeFromTargetDistance, so
		/// a safe distance of 8 gives a goal 6 to 10 units away.
		/// </summary>
		Vector3 GetRandomRetreatPosition()
		{
			Quaternion rot =
				Quaternion.AngleAxis(
				Controller.RandomGenerator.Range(-90, 90.0f),
				Vector3.up);

			rot *= Quaternion.AngleAxis(
				Controller.RandomGenerator.Range(-90.0f, 10.0f),
				Vector3.right);

			Vector3 awayFromTarget = rot * -mPerception.Knowledge.TargetDirection;


			float disFromMyTarget = Controller.RandomGenerator.Range(
				mPerception.mSafeFromTargetDistance * 0.75f,
				mPerception.mSafeFromTargetDistance * 1.25f);

			Vector3 retreatPosition = Vector3.zero;
			RaycastHit hit;

			// A hazard along the way pulls the goal back to the hit point, offset two collider
			// radii along the surface normal.
			if (HazardHit(awayFromTarget,out hit))
			{
				// there is something hazardous toward the direction of the retreat
				retreatPosition = hit.point + (hit.normal * Controller.CharacterController.radius * 2.0f);
			}
			else if (WalkableHit(awayFromTarget, out hit, disFromMyTarget, mLayerMask))
			{
				// bad retreat block position, too close to a wall or the obstruction distance is not
				// far enough...

				retreatPosition = hit.point + (hit.normal * Controller.CharacterController.radius);
			}
			else
			{
				// With no obstruction the goal lies the full random distance out. A Wall or
				// Breakable hit within that distance instead uses the hit point plus one radius
				// along its normal.
				retreatPosition = Controller.GetPosition() + (awayFromTarget * disFromMyTarget);
			}


			if (Controller.DebugEnemy)
			{
				Debug.DrawLine(Controller.HeadTransform.position, retreatPosition, Color.red, 2);
			}

			return retreatPosition;
		}

		/// <summary>
		/// Must be called from a derived constructor before Enter; reverseAnimation makes the clip
		/// play at speed -1.
		/// </summary>
		protected void SetHoverBackwardsAnimation(string HoverBackwardsAnimationId, bool reverseAnimation)
		{
			mHoverBackwardsAnimationId = HoverBackwardsAnimationId;
			mReverseAnimation = reverseAnimation;
		}
	}

	public abstract class SearchForTargetAction : enemyAirController.AirBaseAction
	{
		/// <summary>
		/// Wall, Breakable and Floor layer bits; a search ray that meets any of them within its
		/// distance rejects the candidate.
		/// </summary>
		int mLayerMask = (1 << LayerMask.NameToLayer("Wall")) +
			(1 << LayerMask.NameToLayer("Breakable")) + 
			(1 << LayerMask.NameToLayer("Floor"));

		string mHoverAnimationId;

		Vector3 mEstimatedTargetPosition;


		public SearchForTargetAction(enemyController controller) : base(controller)
		{  }

		public override void Enter()
		{
			base.Enter();

			// If SetHoverAnimation was never called, the action fails immediately.
			if (mHoverAnimationId == null)
			{
				Debug.LogError("Did you forget to call SetDashAnimation method in the derived constructor!");
				Status = eStatus.kFailure;
				return;
			}

			CrossFadeAnimation(mHoverAnimationId, WrapMode.Loop, 1, 0.0f);

			mEstimatedTargetPosition = GetRandomSearchPosition();

			// GetRandomSearchPosition returns Vector3.zero when every attempt fails, so both that
			// result and a goal within about 1.41 units fail the action.
			if ((mEstimatedTargetPosition - Controller.GetPosition()).sqrMagnitude > 2f && mEstimatedTargetPosition != Vector3.zero)
			{
				Controller.RequestNavigatorTrackingPath(mEstimatedTargetPosition, Controller.mFlySpeed);
			}
			else
			{
				Status = eStatus.kFailure;
			}
		}

		public override void Update()
		{
			base.Update();
			Vector3 direction;


			// With a navigator direction the enemy follows it, taking its y from the straight line
			// to the goal. Acceleration is clamped to 1 to 2, below the retreat's cap of 3.
			if (Controller.UpdateNavigator(mEstimatedTargetPosition, out direction))
			{
				// face my target
				Controller.TurnTowardsDirection(direction);

				Controller.GoalSpeed = Controller.mFlySpeed;
				Vector3 toRetreat = mEstimatedTargetPosition - Controller.GetPosition();
				direction.y = toRetreat.normalized.y; //need to lock the y for rb.velocity.y

				float acceleration =
					Mathf.Clamp(Controller.Velocity.magnitude, 1.0f, 2.0f);

				Controller.Move(direction, acceleration);
			}
			else
			{
				// Without a direction it heads straight at the goal, moving halfway between its
				// current facing and the goal direction.
				direction = (mEstimatedTargetPosition - Controller.GetPosition()).normalized;

				Controller.TurnTowardsDirection(direction);

				Controller.GoalSpeed = Controller.mFlySpeed;

				float acceleration =
					Mathf.Clamp(Controller.Velocity.magnitude, 1.0f, 2.0f);

				Controller.Move((Controller.transform.forward + direction).normalized, acceleration);
			}



			if (Controller.Navigator.IsStuck)
			{
				// IsStuck
				Status = eStatus.kFailure;
				return;
			}

			if (Controller.Navigator.ArrivedAtGoal)
			{
				// you made it
				Status = eStatus.kSuccess;
				return;
			}
		}

		/// <summary>
		/// Tries up to seven candidates, count 0 through 6, because the loop tests &lt;=. Each is
		/// turned about the world right axis by -90 plus an alternating ±15 degree step scaled by
		/// count + 1, giving -105, -60, -135, -30, -165, 0 and -195 degrees. The base direction
		/// points toward the detected target, or along the enemy's forward when no target is
		/// detected.
		/// </summary>
		Vector3 GetRandomSearchPosition()
		{
			bool found = false;
			int iterations = 6;//number of  iterations to try for a valid search/use different one every time
			int count = 0;
			float safeSearchDistance = 10.0f;
			Vector3 searchPosition = Vector3.zero;

			while (!found && (count <= iterations))
			{
				Vector3 searchDirection = (mPerception.Knowledge.TargetDetected)
					? (mPerception.Knowledge.TargetPosition - Controller.GetPosition()).normalized
					: Controller.transform.forward;
				Quaternion rot = Quaternion.AngleAxis(-90 + (((count % 2) == 0) ? -15 : 15) * (count + 1), Vector3.right);
				searchDirection = rot * searchDirection;

				// With a target known, the distance grows with each attempt, and it is never below
				// 10. For a target 4 units away, attempt 0 gives 10 and attempt 2 gives 12.
				float disSearchIteration = (mPerception.Knowledge.TargetDetected) ? mPerception.Knowledge.TargetDistance * (count + 1) : 10.0f;
                disSearchIteration = Mathf.Max(disSearchIteration,safeSearchDistance);
				searchPosition = Controller.GetPosition() + searchDirection * disSearchIteration ;

				RaycastHit hit;
				// A candidate counts only if its ray meets neither a hazard nor a Wall, Breakable
				// or Floor hit. A rejected one resets to zero, so zero is returned when all
				// attempts fail.
				if (!HazardHit(searchDirection, out hit)
					&&
					!WalkableHit(searchDirection, out hit, disSearchIteration, mLayerMask))
				{
					// we have a valid retreat position!
					found = true;
				}
				else
				{
					// stop no valid search...
					searchPosition = Vector3.zero;
				}


				if (Controller.DebugEnemy)
				{
					Debug.DrawLine(Controller.GetPosition(), searchPosition, Color.magenta, 2);
				}

				count++;
			}
			return searchPosition;
		}

		protected void SetHoverAnimation(string animationId)
		{
			mHoverAnimationId = animationId;
		}
	}

	public abstract class ApproachTargetAction : enemyAirController.AirBaseAction
	{
		/// <summary>
		/// Player, Wall, Breakable and Floor bits used by the approach ray.
		/// </summary>
		int mLayerMask = (1 << LayerMask.NameToLayer("Player")) +
			(1 << LayerMask.NameToLayer("Wall")) +
			(1 << LayerMask.NameToLayer("Breakable")) +
			(1 << LayerMask.NameToLayer("Floor"));

		/// <summary>
		/// Set only by derived actions; when true the enemy keeps facing the target instead of its
		/// travel direction.
		/// </summary>
		private bool mLookAtTarget;

		protected Vector3 mCurrentGoalPosition;

		protected bool LookAtTarget
		{
			set
			{
				mLookAtTarget = value;
			}
		}

		/// <summary>
		/// Derived actions decide movement and the outcome through these hooks, since Update never
		/// sets Status itself.
		/// </summary>
		protected abstract void OnMove(Vector3 direction);
		protected abstract void OnArrivedAtGoal();
		protected abstract void OnStuck();

		public ApproachTargetAction(enemyController controller) : base(controller)
		{}
		public override void Enter()
		{
			base.Enter();

			mCurrentGoalPosition = GetRandomApproachPosition();
			if (mCurrentGoalPosition == Vector3.zero)
			{
				Status = eStatus.kFailure;
				return;
			}
			Controller.RequestNavigatorTrackingPath(mCurrentGoalPosition, Controller.CharacterController.radius);
		}

		public override void Update()
		{
			base.Update();

			Vector3 direction;

			if (Controller.UpdateNavigator(mCurrentGoalPosition, out direction))
			{
				// face my target
				if (mLookAtTarget)
				{
                    Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
				}
				else
				{
					Controller.TurnTowardsDirection(direction);
				}

				OnMove(direction);

				RaycastHit hit;
				// Adding Controller.Id puts enemies with different ids on different frames of the
				// 30-frame hazard check. A hit moves the goal to two radii off the hazard surface;
				// only mCurrentGoalPosition changes, and no new path is requested.
				if (((Time.frameCount + Controller.Id)
					 % 30) == 0 && HazardHit(direction, out hit))
				{
					mCurrentGoalPosition = hit.point + (hit.normal * Controller.CharacterController.radius * 2.0f);
				}
			}

			if (Controller.DebugEnemy)
			{
				Debug.DrawLine(Controller.transform.position, mCurrentGoalPosition, Color.blue, 1.0f);
			}

			// Neither check depends on the navigator having given a direction, and both hooks may
			// fire in the same frame.
			if (Controller.Navigator.IsStuck)
			{
				OnStuck();
			}

			if (Controller.Navigator.ArrivedAtGoal)
			{
				OnArrivedAtGoal();
			}
		}

		/// <summary>
		/// Turns the target direction by a random yaw of -25 to 25 degrees and a pitch of -10 to 45
		/// degrees, then aims TargetDistance plus TargetSpeed along it. A target 6 units away
		/// moving at 2 gives a goal 8 units out. Any hazard or mask hit on that ray returns
		/// Vector3.zero, which makes Enter fail, and there is no retry.
		/// </summary>
		Vector3 GetRandomApproachPosition()
		{
			Quaternion rot =
				Quaternion.AngleAxis(
					Controller.RandomGenerator.Range(-25, 25.0f),
					Vector3.up);

			rot *= Quaternion.AngleAxis(
				Controller.RandomGenerator.Range(-10.0f, 45.0f),
				Vector3.right);

			Vector3 towardsTarget = rot * mPerception.Knowledge.TargetDirection;


			float approachDistance = mPerception.Knowledge.TargetDistance + mPerception.Knowledge.TargetSpeed;
			Vector3 approachPosition = Vector3.zero;
			RaycastHit hit;

			if (HazardHit(towardsTarget, out hit))
			{
				approachPosition = Vector3.zero;
			}
			else if (WalkableHit(towardsTarget, out hit, approachDistance, mLayerMask))
			{
				approachPosition = Vector3.zero;
			}
			else
			{
				approachPosition = Controller.GetPosition() + (towardsTarget * approachDistance);
			}


			if (Controller.DebugEnemy)
			{
				Debug.DrawRay(approachPosition, Vector3.up,Color.red, 2);
				Debug.DrawLine(Controller.HeadTransform.position, approachPosition, Color.black, 2);
			}

			return approachPosition;
		}

	}

	public abstract class GetIntoEngageFormationAction : enemyAirController.AirBaseAction
	{
		/// <summary>
		/// Invisible Wall, Wall, Breakable, Floor and Enemy bits for the line-of-sight ray cast
		/// from the target.
		/// </summary>
		int mLayerMask = (1 << LayerMask.NameToLayer("Invisible Wall")) +
			(1 << LayerMask.NameToLayer("Wall")) +
			(1 << LayerMask.NameToLayer("Breakable")) +
			(1 << LayerMask.NameToLayer("Floor")) +
			(1 << LayerMask.NameToLayer("Enemy"));

		string mPlayingAnimationId;

		protected Vector3 mGoalPosition = Vector3.zero;


		protected abstract void OnMove(Vector3 direction);
		protected abstract void OnArrivedAtGoal();
		protected abstract void OnStuck();

		public GetIntoEngageFormationAction(enemyController controller) : base(controller)
		{		}

		public override void Enter()
		{
			base.Enter();
			mGoalPosition = GetRandomEngagePosition();
			if (mGoalPosition == Vector3.zero)
			{
				Status = eStatus.kFailure;
				return;
			}
			// Unlike the other movement actions, this one requests a static path to the chosen
			// position.
			Controller.RequestNavigatorStaticPath(mGoalPosition, Controller.CharacterController.radius);
		}

		public override void Update()
		{
			base.Update();

			Vector3 direction;

			if (Controller.UpdateNavigator(mGoalPosition, out direction))
			{
				OnMove(direction);

				RaycastHit hit;
				// When the frame count is a multiple of 30, a hazard along the travel direction is
				// reported through OnStuck, the same hook the navigator's stuck state uses.
				if ((Time.frameCount % 30) == 0 && HazardHit(direction, out hit))
				{
					OnStuck();
				}
			}

			if (Controller.Navigator.IsStuck)
			{
				OnStuck();
			}

			if (Controller.Navigator.ArrivedAtGoal)
			{
				OnArrivedAtGoal();
			}
		}

		/// <summary>
		/// Makes at most six attempts, each with a random yaw around the target that is flattened
		/// to horizontal. Each goal sits 0.5 to 1 times mEngageDistance from the target and 0.5 to
		/// 2.5 units above it, so an mEngageDistance of 6 gives a ring 3 to 6 units out.
		/// </summary>
		Vector3 GetRandomEngagePosition()
		{
			bool found = false;
			int iterations = 6;//number of  iterations to try for a valid engage position/use different one every time
			int count = 0;
			Vector3 engagePosition = Vector3.zero;

			while (!found && (count < iterations))
			{
				Quaternion yawRot = Quaternion.AngleAxis(Controller.RandomGenerator.Range(0.0f, 359.0f), Vector3.up);
				Vector3 towardTarget = yawRot * mPerception.Knowledge.TargetDirection;

				towardTarget.y = 0.0f;
				towardTarget.Normalize();

				float engageDistance = Controller.RandomGenerator.Range(mPerception.mEngageDistance * 0.5f, mPerception.mEngageDistance);

				engagePosition = mPerception.Knowledge.TargetPosition + (Vector3.up * Controller.RandomGenerator.Range(0.5f, 2.5f)) + (towardTarget * engageDistance);
				Vector3 toEngagePosition = engagePosition - Controller.GetPosition();
				float engageMagnitude = toEngagePosition.magnitude;
				Vector3 direction = toEngagePosition.normalized;

				RaycastHit hit;
				// A spot is valid when the enemy's ray toward it has no hazard and a ray from the
				// target to it meets none of the mask layers. engagePosition is not reset after a
				// miss, so after six misses the last candidate is returned instead of zero.
				if (!HazardHit(direction, out hit)
					&&
					!Physics.Raycast(mPerception.Knowledge.TargetPosition, (engagePosition - mPerception.Knowledge.TargetPosition).normalized, out hit, (engagePosition - mPerception.Knowledge.TargetPosition).magnitude, mLayerMask))
				{
					// we have a valid retreat position!
					found = true;
				}
				else
				{
					// try again to find one...
				}

				if (Controller.DebugEnemy)
				{
					Debug.DrawLine(Controller.GetPosition(), engagePosition, Color.cyan, 2);

				}

				count++;
			}

			return engagePosition;
		}
	}

	public abstract class AttackAction : enemyAirController.AirBaseAction
	{
        /// <summary>
        /// Enemy, Wall, Breakable and Invisible Wall bits that block the view check.
        /// </summary>
        protected int ep = (1 << LayerMask.NameToLayer("Enemy")) +
            (1 << LayerMask.NameToLayer("Wall")) +
            (1 << LayerMask.NameToLayer("Breakable")) +
            (1 << LayerMask.NameToLayer("Invisible Wall"));

        /// <summary>
        /// Read from Onslaught.Instance in the constructor, so that instance must exist when attack
        /// actions are built.
        /// </summary>
        protected OnslaughtResourceManager mResourceManager;

        protected bool mDamageActivated;

        /// <summary>
        /// Derived actions can clear this to keep attacking when the periodic view check fails; the
        /// check in Enter still applies.
        /// </summary>
        protected bool mFailOnNotClearView = true;
        

		protected AttackAction(enemyController controller) : base(controller)
		{
			mResourceManager = Onslaught.Instance.ResourceManager;
		}

		public override void Enter()
		{
			base.Enter();

            // A knocked-down target always fails the attack; a target of the same species skips
            // the view check.
            if (mPerception.Knowledge.TargetKnockdowned || (!mPerception.Knowledge.TargetSameSpecies && !HasClearTargetView()))
			{
				// target too close or..., bad shot
				// note :this covers most of the cases where I should cancel or attack
				Status = eStatus.kFailure;
				return;
			}

			// The attacking flag and the effects set here are undone in Exit.
			Perception.Knowledge.Attacking = true;
			Controller.ToggleAttackEffects(true);

			mDamageActivated = false;
		}

		public override void Update()
		{
			base.Update();
			// The enemy turns toward the target only while it is airborne.
			if (!Controller.CharacterController.isGrounded)
			{
				Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
			}

			// Refreshed from the controller every frame; while damage is active, the view check
			// below is skipped.
			mDamageActivated = Controller.IsWeaponDamageActive;

			// trying to see if there is a hazard between you and the target
			if ((Time.frameCount + Controller.Id) % 30 == 0 && !mDamageActivated
					 &&
                     mFailOnNotClearView
					 &&
					 !HasClearTargetView())
			{
                Status = eStatus.kFailure;
                return;
			}

		}

		/// <summary>
		/// Damage and effects are switched off and the attacking flag cleared before base.Exit
		/// restores gravity.
		/// </summary>
		public override void Exit()
		{
			Controller.DeactivateWeaponDamage();
			Controller.ToggleAttackEffects(false);
			Perception.Knowledge.Attacking = false;

			base.Exit();
		}

		/// <summary>
		/// True when no hazard lies along the target direction and no layer in ep is hit within the
		/// target distance.
		/// </summary>
		protected bool HasClearTargetView()
		{
			RaycastHit hit;

			return !HazardHit(mPerception.Knowledge.TargetDirection, out hit) &&
     !WalkableHit(mPerception.Knowledge.TargetDirection, out hit, mPerception.Knowledge.TargetDistance, ep);

		}

	}
}
