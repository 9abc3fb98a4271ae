/*
 * Defines a ground enemy's movement speeds and a family of abstract behavior-tree actions that
 * retreat from, search for, approach, circle around and attack a perceived target. Each moving
 * action picks a goal in Enter by sampling a handful of candidate directions and distances,
 * raycasting each against a layer mask, then hands the goal to the navigator. Update then steers
 * toward it every frame: UpdateNavigator yields a move direction, the enemy turns and sets
 * GoalSpeed, and navigator stuck/arrived flags end the action. Hazard and blocking probes run only
 * one frame in 30, offset by the controller's Id. Derived classes supply animations, either by
 * overriding OnMove/OnArrivedAtGoal/OnStuck or by calling the Set*Animation setters in their
 * constructors.
 */
using UnityEngine;
using Talvavan.BehaviorTree;

/// <summary>
/// Base controller class for ground enemy with capabilities to:
/// - Move around (provided behaviors)
/// - Interact with target (provided behaviors)
/// - Attack (not handled)
/// </summary>
public class enemyGroundController : enemyController
{
    /// <summary>
    /// Used as GoalSpeed only while the engage-formation action side-steps; it has no initializer,
    /// so it stays 0 unless assigned.
    /// </summary>
    public float mSideStepSpeed;
    /// <summary>
    /// Base speed for every moving action here: retreat, approach steering and engage formation use
    /// it directly, search multiplies it by 1.5 once the target is detected, and engage passes it
    /// to RequestNavigatorStaticPath.
    /// </summary>
    public float mWalkSpeed = 2f;
    public float mRunSpeed = 5f;

    /// <summary>
    /// GroundBaseAction, subclass of lower-level BaseAction class
    /// Specifically added for ground enemy since it can turn towards, and move relative to
    /// perceived target
    /// </summary>
    public abstract class GroundBaseAction : BaseAction
    {
        protected GroundBaseAction(enemyController controller) : base(controller)
        {
        }

        /// <summary>
        /// Cast Controller to specific enemyGroundController
        /// </summary>
        protected enemyGroundController Controller
        {
            // Uses 'as', so this yields null when eq is not an enemyGroundController; the nested
            // actions assume it is one.
            get { return eq as enemyGroundController; }
        }
    }

    /// <summary>
    /// RetreatAwayFromTargetAction, action specialized for retreat only,
    /// should not handle other action clean up (e.g. deactivate being hit effect, stop animation)
    /// </summary>
    public abstract class RetreatAwayFromTargetAction : GroundBaseAction
    {
        /// <summary>
        /// Chosen once in Enter and used as the navigator goal on every Update.
        /// </summary>
        protected Vector3 mGoalPosition;

        // additional move animations are not handled in base class
        protected abstract void OnMove(Vector3 direction);
        /// <summary>
        /// Derived classes decide the outcome here; this class never sets Status after a successful
        /// Enter.
        /// </summary>
        protected abstract void OnArrivedAtGoal();
        /// <summary>
        /// Can run twice in one Update, once from the staggered hazard probe and once from the
        /// navigator's stuck flag.
        /// </summary>
        protected abstract void OnStuck();

        /// <summary>
        /// True makes the enemy back away while still facing the target; false makes it face where
        /// it walks.
        /// </summary>
        protected bool mLookAtTarget = true;

        /// <summary>
        /// Walls, enemies, the player and breakables all block a candidate retreat ray; the mask is
        /// built once when the action is constructed.
        /// </summary>
        private int mLayerMask = (1 << LayerMask.NameToLayer("Wall")) +
                                 (1 << LayerMask.NameToLayer("Invisible Wall")) +
                                 (1 << LayerMask.NameToLayer("Enemy")) +
                                 (1 << LayerMask.NameToLayer("Player")) +
                                 (1 << LayerMask.NameToLayer("Enemy Wall")) +
                                 (1 << LayerMask.NameToLayer("Breakable"));

        public RetreatAwayFromTargetAction(enemyController controller)
            : base(controller)
        {
        }

        public override void Enter()
        {
            base.Enter();
            // determine retreat position
            mGoalPosition = GetRandomRetreatPosition();
            // check if we can get to goal position, else fail the behavior
            if ((mGoalPosition - Controller.GetPosition()).sqrMagnitude > 2f && mGoalPosition != Vector3.zero)
            {
                // A path is requested only when the goal is farther than about 1.41 m (squared
                // distance over 2) and is not Vector3.zero. A goal 1 m away gives squared distance
                // 1 and fails the action instead.
                Controller.RequestNavigatorTrackingPath(mGoalPosition, Controller.CharacterController.radius);
            }
            else
            {
                Status = eStatus.kFailure;
            }
        }

        public override void Update()
        {
            Vector3 moveInDirection;
            // Steering only happens on frames where UpdateNavigator returns true; the stuck and
            // arrival checks below run either way.
            if (Controller.UpdateNavigator(mGoalPosition, out moveInDirection))
            {
                // Uses the perceived target direction when mLookAtTarget is set, so the move
                // direction is not the facing.
                Controller.TurnTowardsDirection(mLookAtTarget ? mPerception.Knowledge.TargetDirection : moveInDirection);
                Controller.GoalSpeed = Controller.mWalkSpeed;
                // OnMove is where a derived class plays its retreat animation and moves the body.
                OnMove(moveInDirection);

                RaycastHit hit;
                // Each enemy runs this probe once every 30 frames, and Id spreads enemies over
                // different frames. With Id 7 it fires on frames 23, 53, 83 and so on.
                if ((Time.frameCount + Controller.Id) % 30 == 0 && HazardHit(moveInDirection, out hit))
                {
                    OnStuck();
                }
            }

            // when retreat is stuck, just switch back to shooting
            if (Controller.Navigator.IsStuck)
            {
                // Stuck is tested before arrival, so OnArrivedAtGoal is skipped on a frame where
                // the navigator reports stuck.
                OnStuck();
            }
            else if (Controller.Navigator.ArrivedAtGoal)
            {
                OnArrivedAtGoal();
            }
        }

        /// <summary>
        /// Samples up to six directions fanned around the reversed target direction. The first
        /// clear ray wins; otherwise the last blocked hit point is returned.
        /// </summary>
        private Vector3 GetRandomRetreatPosition()
        {
            bool foundRetreatPosition = false;
            int maxSearch = 6;
            int currentSearch = 0;
            Vector3 retreatPosition = Vector3.zero;
            while (!foundRetreatPosition && currentSearch < maxSearch)
            {
                // The angle alternates sides and widens. For currentSearch 0 through 5 it is 0,
                // -25, 50, -75, 100 and -125 degrees.
                Quaternion randomTilt = Quaternion.AngleAxis((currentSearch % 2 == 0 ? 25 : -25) * currentSearch,
                    Vector3.up);
                Vector3 randomizedRetreatDirection = randomTilt * -mPerception.Knowledge.TargetDirection;
                // Picks a distance between 1.2 and 1.5 times the safe distance. With
                // mSafeFromTargetDistance 10, that is 12 to 15 m.
                float randomRetreatDistance = Controller.RandomGenerator.Range(
                    mPerception.mSafeFromTargetDistance*1.2f,
                    mPerception.mSafeFromTargetDistance*1.5f);

                RaycastHit hit;
                // The || short-circuits. When HazardHit reports a hit, Physics.Raycast does not
                // run, and hit holds HazardHit's result.
                if (!HazardHit(randomizedRetreatDirection, out hit) &&
                    !Physics.Raycast(Controller.GetPosition(),
                        randomizedRetreatDirection, out hit, randomRetreatDistance, mLayerMask))
                {
                    retreatPosition = Controller.GetPosition() + randomizedRetreatDirection*randomRetreatDistance;
                    foundRetreatPosition = true;
                }
                else
                {
                    // The fallback sits one controller radius off the blocking surface along its
                    // normal. A later clear sample replaces it.
                    retreatPosition = hit.point + hit.normal*Controller.CharacterController.radius;
                }

                if (Controller.DebugEnemy)
                {
                    Debug.DrawLine(Controller.GetPosition(), retreatPosition, Color.red, 2f);
                }
                currentSearch++;
            }
            // After six blocked samples this is the last fallback point, which Enter still accepts
            // if it is far enough away.
            return retreatPosition;
        }
    }

    /// <summary>
    /// SearchForTargetAction, one of the moving actions, navigator path finding is used.
    /// This action should identify unperceived actions
    /// </summary>
    public abstract class SearchForTargetAction : GroundBaseAction
    {
        /// <summary>
        /// The goal chosen by GetRandomSearchPosition in Enter; arrival there ends the action with
        /// kSuccess.
        /// </summary>
        private Vector3 mEstimatedTargetPosition;
        /// <summary>
        /// Set only through SetWalkAnimation; Enter fails the action while it is null.
        /// </summary>
        private string mWalkAnimationId;

        /// <summary>
        /// Only walls and breakables block search rays, so the player and other enemies do not
        /// shorten a search goal.
        /// </summary>
        private int mLayerMask = (1 << LayerMask.NameToLayer("Wall")) +
                                 (1 << LayerMask.NameToLayer("Breakable"));

        /// <summary>
        /// Passed to WalkableHit to detect another enemy just ahead of this one.
        /// </summary>
        protected int mEnemyLayerMask = (1 << LayerMask.NameToLayer("Enemy"));

        public SearchForTargetAction(enemyController controller)
            : base(controller)
        {
        }

        public override void Enter()
        {
            base.Enter();
            // check animations
            if (mWalkAnimationId == null)
            {
                // The action fails immediately, before any path is requested.
                Debug.LogError("Did you forget to call SetRunAnimation method in the derived constructor!");
                Status = eStatus.kFailure;
                return;
            }
            // navigate as run
            if (mPerception.Knowledge.TargetDetected)
            {
                // A third argument of 1.5 here versus 1 below keeps the walk animation in step
                // with the 1.5× GoalSpeed used in Update while the target is detected.
                CrossFadeAnimation(mWalkAnimationId, WrapMode.Loop, 1.5f, 0f);
            }
            else
            {
                CrossFadeAnimation(mWalkAnimationId, WrapMode.Loop, 1f, 0f);
            }

            mEstimatedTargetPosition = GetRandomSearchPosition();
            // check if we can get to goal position, else fail the behavior
            if ((mEstimatedTargetPosition - Controller.GetPosition()).sqrMagnitude > 2f)
            {
                // Uses the same squared-distance threshold of 2 as retreat. There is no
                // Vector3.zero test here, because GetRandomSearchPosition always writes a point.
                Controller.RequestNavigatorTrackingPath(mEstimatedTargetPosition,Controller.CharacterController.radius);
            }
            else
            {
                Status = eStatus.kFailure;
            }
        }

        public override void Update()
        {
            base.Update();
            Vector3 moveDirection;
            if (Controller.UpdateNavigator(mEstimatedTargetPosition, out moveDirection))
            {
                Controller.TurnTowardsDirection(moveDirection);
                // With mWalkSpeed 2, a detected target gives GoalSpeed 3, otherwise 2.
                Controller.GoalSpeed = mPerception.Knowledge.TargetDetected
                    ? Controller.mWalkSpeed*1.5f
                    : Controller.mWalkSpeed;

                // Staggered the same way as the other actions: once per 30 frames, offset by Id.
                if ((Time.frameCount + Controller.Id)%30 == 0)
                {
                    RaycastHit hit;
                    if (HazardHit(moveDirection, out hit))
                    {
                        // A hazard ahead ends the search with failure right away, skipping the
                        // stuck and arrival checks.
                        Status = eStatus.kFailure;
                        return;
                    }
                    if (WalkableHit(moveDirection, out hit, Controller.CharacterController.radius*1.2f, mEnemyLayerMask))
                    {
                        moveDirection = Quaternion.AngleAxis(Controller.RandomGenerator.Range(-45f, 45f),
                            Vector3.up)*moveDirection;
                    }
                }

                // default checking movement towards target
                // convert based on the distance left to destination. max 3f meter range
                Vector3 diff = mEstimatedTargetPosition - Controller.GetPosition();
                // The remaining distance is clamped to 1–3 m. A goal 0.4 m away gives 1, and a
                // goal 7 m away gives 3.
                float distance = Mathf.Clamp(diff.magnitude, 1f, 3f);
                // Moves along the controller's current facing, which TurnTowardsDirection has just
                // rotated toward the navigator direction.
                Controller.Move(Controller.GetDirection(), distance);
            }

            // Checked every frame, even when UpdateNavigator returned false; stuck wins over
            // arrival.
            if (Controller.Navigator.IsStuck)
            {
                Status = eStatus.kFailure;
                return;
            }

            if (Controller.Navigator.ArrivedAtGoal)
            {
                Status = eStatus.kSuccess;
                return;
            }
        }

        /// <summary>
        /// Has two modes. With a detected target, it fans directions at 0, -25, 50 … degrees around
        /// the self-to-target direction and casts from the target's position for the target's
        /// distance, so candidates lie beyond the target. Without one, it rotates the enemy's
        /// forward by a random 0–360 degrees and casts from its own position.
        /// </summary>
        private Vector3 GetRandomSearchPosition()
        {
            bool foundTargetPosition = false;
            int maxSearch = 6;
            int currentSearch = 0;
            Vector3 randomTargetPosition = Vector3.zero;
            while (!foundTargetPosition && currentSearch < maxSearch)
            {
                Quaternion randomTilt = mPerception.Knowledge.TargetDetected
                    ? Quaternion.AngleAxis((currentSearch%2 == 0 ? 25 : -25)*currentSearch, Vector3.up)
                    : Quaternion.AngleAxis(Controller.RandomGenerator.Range(0, 360f), Vector3.up);
                Vector3 randomizedSearchDirection = randomTilt*
                                                    (mPerception.Knowledge.TargetDetected
                                                        ? (mPerception.Knowledge.TargetPosition -
                                                           Controller.GetPosition()).normalized
                                                        : Controller.transform.forward);
                // Without a target, the distance falls between attack and engage distance. With
                // attack 3 and engage 8, that is 3 to 8 m from the enemy.
                float randomSearchDistance = mPerception.Knowledge.TargetDetected
                    ? mPerception.Knowledge.TargetDistance
                    : Controller.RandomGenerator.Range(mPerception.mAttackDistance, mPerception.mEngageDistance);
                Vector3 searchOriginPosition = mPerception.Knowledge.TargetDetected
                    ? mPerception.Knowledge.TargetPosition
                    : Controller.GetPosition();
                RaycastHit hit;
                if (!HazardHit(randomizedSearchDirection, out hit) &&
                    !Physics.Raycast(searchOriginPosition, randomizedSearchDirection, out hit, randomSearchDistance,
                        mLayerMask))
                {
                    randomTargetPosition = searchOriginPosition + randomizedSearchDirection*randomSearchDistance;
                    foundTargetPosition = true;
                }
                else
                {
                    // Pushes the fallback point two radii off the surface, twice the offset
                    // retreat uses.
                    randomTargetPosition = hit.point + hit.normal*Controller.CharacterController.radius*2f;
                }

                if (Controller.DebugEnemy)
                {
                    Debug.DrawLine(searchOriginPosition, randomTargetPosition, Color.blue, 2f);
                }
                currentSearch++;
            }
            // Always returns either a clear candidate or the last fallback point; up to six
            // samples are tried.
            return randomTargetPosition;
        }

        /// <summary>
        /// Must be called from the derived constructor; otherwise Enter logs an error and fails.
        /// </summary>
        protected void SetWalkAnimation(string animationId)
        {
            mWalkAnimationId = animationId;
        }
    }

    /// <summary>
    /// This class handles the action of approaching the target from available paths
    /// It does not handle potential attack action against target that started at the same time
    /// It does not handle any animation specified by subclass
    /// </summary>
    public abstract class ApproachTargetAction : GroundBaseAction
    {
        protected Vector3 mCurrentGoalPosition;
        /// <summary>
        /// Has no initializer, so approach faces its move direction unless a derived class sets
        /// this.
        /// </summary>
        protected bool mLookAtTarget;

        protected abstract void OnMove(Vector3 direction);
        protected abstract void OnArrivedAtGoal();
        protected abstract void OnStuck();

        /// <summary>
        /// Walls, invisible and enemy walls, enemies and breakables block a candidate; the player
        /// does not.
        /// </summary>
        protected int mLayerMask = (1 << LayerMask.NameToLayer("Invisible Wall")) +
                                   (1 << LayerMask.NameToLayer("Enemy")) +
                                   (1 << LayerMask.NameToLayer("Enemy Wall")) +
                                   (1 << LayerMask.NameToLayer("Wall")) +
                                   (1 << LayerMask.NameToLayer("Breakable"));

        /// <summary>
        /// Any other enemy found within 1.2 radii ahead fails the approach, unlike search, which
        /// only jitters its direction.
        /// </summary>
        protected int mEnemyLayerMask = (1 << LayerMask.NameToLayer("Enemy"));

        public ApproachTargetAction(enemyController controller)
            : base(controller)
        {
        }

        public override void Enter()
        {
            base.Enter();
            // Vector3.zero means no clear candidate was found, and the action fails without
            // requesting a path.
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
            Vector3 moveInDirection;
            // When the navigator yields no direction, neither facing nor OnMove runs this frame.
            if (Controller.UpdateNavigator(mCurrentGoalPosition, out moveInDirection))
            {
                if (mLookAtTarget)
                {
                    Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
                }
                else
                {
                    Controller.TurnTowardsDirection(moveInDirection);
                }

                if ((Time.frameCount + Controller.Id)%30 == 0)
                {
                    RaycastHit hit;
                    if (HazardHit(moveInDirection, out hit))
                    {
                        // Returning here skips OnMove and the stuck and arrival callbacks for this
                        // frame.
                        Status = eStatus.kFailure;
                        return;
                    }
                    if (WalkableHit(moveInDirection, out hit, Controller.CharacterController.radius*1.2f, mEnemyLayerMask))
                    {
                        Status = eStatus.kFailure;
                        return;
                    }
                }
                // Reached only when neither staggered probe failed the action.
                OnMove(moveInDirection);
            }

            if (Controller.DebugEnemy)
            {
                Debug.DrawLine(Controller.transform.position, mCurrentGoalPosition, Color.blue, 1f);
            }

            // The two tests are independent, so OnStuck and OnArrivedAtGoal can both run on the
            // same frame.
            if (Controller.Navigator.IsStuck)
            {
                OnStuck();
            }

            if (Controller.Navigator.ArrivedAtGoal)
            {
                // arrived at goal, go back to shooting
                OnArrivedAtGoal();
            }
        }

        /// <summary>
        /// The condition uses &lt;=, so it tries up to seven samples (currentSearch 0–6, widest
        /// tilt 150 degrees). Rays start at the target's position along the reversed target
        /// direction. With mEngageDistance 8, a candidate lies 4 to 8 m from the target.
        /// </summary>
        private Vector3 GetRandomApproachPosition()
        {
            bool foundTargetPosition = false;
            int maxSearch = 6;
            int currentSearch = 0;
            Vector3 randomTargetPosition = Vector3.zero;
            while (!foundTargetPosition && currentSearch <= maxSearch)
            {
                Quaternion randomTilt = Quaternion.AngleAxis((currentSearch%2 == 0 ? 25 : -25)*currentSearch, Vector3.up);
                Vector3 randomizedSearchDirection = randomTilt*-mPerception.Knowledge.TargetDirection;
                float randomSearchDistance = Controller.RandomGenerator.Range(mPerception.mEngageDistance*0.5f,
                    mPerception.mEngageDistance);
                Vector3 searchOriginPosition = mPerception.Knowledge.TargetPosition;
                RaycastHit hit;
                // HazardHit is probed along TargetDirection, which stays the same across
                // iterations, so a hazard result repeats on every sample.
                if (!HazardHit(mPerception.Knowledge.TargetDirection, out hit) &&
                    !Physics.Raycast(searchOriginPosition, randomizedSearchDirection, out hit, randomSearchDistance,
                        mLayerMask))
                {
                    // A failed sample writes nothing, so the method returns Vector3.zero unless
                    // some sample is clear.
                    randomTargetPosition = searchOriginPosition + randomizedSearchDirection*randomSearchDistance;
                    foundTargetPosition = true;
                }

                if (Controller.DebugEnemy)
                {
                    Debug.DrawLine(Controller.GetPosition(), randomTargetPosition, Color.red, 2f);
                }
                currentSearch++;
            }
            return randomTargetPosition;
        }
    }

    /// <summary>
    /// GetIntoEngageFormationAction, lets enemy to move around in tight range of perceived target
    /// </summary>
    public abstract class GetIntoEngageFormationAction : GroundBaseAction
    {
        // defines goal engage position range around target
        // handle animation, move around

        private string mSideStepLeftAnimationId;
        private string mSideStepRightAnimationId;
        private string mWalkAnimationId;
        private string mWalkBackAnimationId;
        /// <summary>
        /// Records which clip Move last chose; Move writes the walk id here even when the walk-back
        /// clip is played.
        /// </summary>
        private string mPlayingAnimationId;

        /// <summary>
        /// Recomputed in Enter and on every staggered frame from a line-of-sight ray toward the
        /// target.
        /// </summary>
        private bool mLookAtTarget = true;

        private Vector3 mGoalPosition = Vector3.zero;

        /// <summary>
        /// The Player bit is in the mask for goal sampling; the visibility rays strip it so the
        /// target itself never counts as blocking.
        /// </summary>
        private int mLayerMask = (1 << LayerMask.NameToLayer("Player")) +
                                 (1 << LayerMask.NameToLayer("Enemy")) +
                                 (1 << LayerMask.NameToLayer("Wall")) +
                                 (1 << LayerMask.NameToLayer("Enemy Wall")) +
                                 (1 << LayerMask.NameToLayer("Invisible Wall")) +
                                 (1 << LayerMask.NameToLayer("Breakable"));

        public GetIntoEngageFormationAction(enemyController controller)
            : base(controller)
        {
        }

        public override void Enter()
        {
            base.Enter();

            // check animations
            if (mSideStepLeftAnimationId == null || mSideStepRightAnimationId == null)
            {
                // Only the two side-step ids are checked here.
                Debug.LogError("Did you forget to call SetSideStepAnimation method in the derived constructor?");
                Status = eStatus.kFailure;
                return;
            }

            // determine engage position
            mGoalPosition = GetRandomEngagePosition();
            // GetRandomEngagePosition returns Vector3.zero when all six samples were blocked.
            if (mGoalPosition == Vector3.zero)
            {
                Status = eStatus.kFailure;
                return;
            }

            // Unlike the other actions, this one requests a static path, passing walk speed rather
            // than the controller radius.
            Controller.RequestNavigatorStaticPath(mGoalPosition, Controller.mWalkSpeed);

            // Check if target are not visible
            if (Physics.Raycast(Controller.GetPosition(), mPerception.Knowledge.TargetDirection,
                mPerception.Knowledge.TargetDistance,
                mLayerMask & ~(1 << LayerMask.NameToLayer("Player"))))
            {
                // run towards
                mLookAtTarget = false;
            }
            else
            {
                // Nothing but possibly the player lies between the enemy and the target, so it
                // strafes while facing the target.
                mLookAtTarget = true;
            }
        }

        public override void Update()
        {
            base.Update();
            Vector3 moveDirection;
            if (Controller.UpdateNavigator(mGoalPosition, out moveDirection))
            {
                // Hazard and visibility are refreshed once per 30 frames, offset by Id.
                if ((Time.frameCount + Controller.Id)%30 == 0)
                {
                    RaycastHit hit;
                    if (HazardHit(moveDirection, out hit))
                    {
                        Status = eStatus.kFailure;
                        return;
                    }
                    // Check if target are not visible
                    if (Physics.Raycast(Controller.GetPosition(), mPerception.Knowledge.TargetDirection,
                        mPerception.Knowledge.TargetDistance,
                        mLayerMask & ~(1 << LayerMask.NameToLayer("Player"))))
                    {
                        // run towards
                        mLookAtTarget = false;
                    }
                    else
                    {
                        mLookAtTarget = true;
                    }
                }

                if (mLookAtTarget)
                {
                    // The second argument becomes the facing, so strafing animations are chosen
                    // relative to the target.
                    Move(moveDirection, mPerception.Knowledge.TargetDirection);
                }
                else
                {
                    // move and turn based on movement
                    Move(moveDirection, moveDirection);
                }
            }

            // when engage is stuck, fail the action and will retry later
            if (Controller.Navigator.IsStuck)
            {
                Status = eStatus.kFailure;
                return;
            }

            if (Controller.Navigator.ArrivedAtGoal)
            {
                Status = eStatus.kSuccess;
                return;
            }

            // Any frame that neither failed nor arrived reports running explicitly.
            Status = eStatus.kRunning;
        }

        /// <summary>
        /// Chooses the clip from the dot product of move and facing directions. For unit vectors,
        /// above 0.5 (within 60 degrees) is forward walking, below -0.5 is backing up, and anything
        /// between is a side step.
        /// </summary>
        private void Move(Vector3 moveDirection, Vector3 targetDirection)
        {
            float dot = Vector3.Dot(moveDirection, targetDirection);
            if (dot > 0.5f)
            {
                mPlayingAnimationId = mWalkAnimationId;
                CrossFadeAnimation(mPlayingAnimationId, WrapMode.Loop, 1f, 0f);
                Controller.GoalSpeed = Controller.mWalkSpeed;
            }
            else if (dot < -0.5f)
            {
                mPlayingAnimationId = mWalkAnimationId;
                if (mWalkBackAnimationId == null)
                {
                    // Without a walk-back clip, the walk clip is played with a negative third
                    // argument.
                    CrossFadeAnimation(mWalkAnimationId, WrapMode.Loop, -1f, 0f);
                }
                else
                {
                    CrossFadeAnimation(mWalkBackAnimationId, WrapMode.Loop, 1f, 0f);
                }
                Controller.GoalSpeed = Controller.mWalkSpeed;
            }
            else
            {
                // A positive cross-product y means moving to the facing's left. Facing north
                // (0,0,1) while moving west (-1,0,0) gives cross y = 1, so the left side-step is
                // chosen.
                bool left = Vector3.Cross(moveDirection, targetDirection).y > 0 ? true : false;
                if (left)
                {
                    mPlayingAnimationId = mSideStepLeftAnimationId;
                }
                else
                {
                    mPlayingAnimationId = mSideStepRightAnimationId;
                }
                Controller.GoalSpeed = Controller.mSideStepSpeed;
                CrossFadeAnimation(mPlayingAnimationId, WrapMode.Loop, 1f, 0f);
            }

            // Faces the given direction: the target while strafing, or the move direction when the
            // target is hidden.
            Controller.TurnTowardsDirection(targetDirection);

            // default checking movement towards target
            // convert based on the distance left to destination. max 3f meter range
            Vector3 diff = mGoalPosition - Controller.GetPosition();
            // Clamped to 1–3 m the same way as in search.
            float distance = Mathf.Clamp(diff.magnitude, 1f, 3f);
            if (dot > 0.5f)
            {
                // When moving forward, the facing already points along the move, so it is used.
                // Backing and side-stepping move along moveDirection because the body faces
                // elsewhere.
                Controller.Move(Controller.GetDirection(), distance);
            }
            else
            {
                Controller.Move(moveDirection, distance);
            }
        }

        /// <summary>
        /// Picks a ring position around the target: the reversed target direction is rotated by a
        /// random 0–359 degrees, at 0.75–1.25 times engage distance from the target. With engage
        /// distance 6, that is 4.5 to 7.5 m. Six tries are made; the method returns Vector3.zero if
        /// all are blocked.
        /// </summary>
        private Vector3 GetRandomEngagePosition()
        {
            bool foundRetreatPosition = false;
            int maxSearch = 6;
            int currentSearch = 0;
            Vector3 randomRetreatPosition = Vector3.zero;

            while (!foundRetreatPosition && currentSearch < maxSearch)
            {
                Quaternion randomTilt = Quaternion.AngleAxis(Controller.RandomGenerator.Range(0, 359f),
                    Vector3.up);
                Vector3 randomizedRetreatDirection = randomTilt*-mPerception.Knowledge.TargetDirection;
                float randomRetreatDistance = Controller.RandomGenerator.Range(
                    mPerception.mEngageDistance*0.75f,
                    mPerception.mEngageDistance*1.25f);

                RaycastHit hit;
                if (!HazardHit(mPerception.Knowledge.TargetDirection, out hit) &&
                    !Physics.Raycast(mPerception.Knowledge.TargetPosition,
                        randomizedRetreatDirection, out hit, randomRetreatDistance, mLayerMask))
                {
                    randomRetreatPosition = mPerception.Knowledge.TargetPosition +
                                            randomizedRetreatDirection*randomRetreatDistance;
                    foundRetreatPosition = true;
                }

                if (Controller.DebugEnemy)
                {
                    Debug.DrawLine(Controller.GetPosition(), randomRetreatPosition, Color.cyan, 2f);
                }
                currentSearch++;
            }
            return randomRetreatPosition;
        }

        // walk, sideStepLeft, sideStepRight is required
        protected void SetAnimations(string walkAnimationId, string sideStepLeftAnimationId, string sideStepRightAnimationId)
        {
            // This overload leaves the walk-back id null, so backing up plays the walk clip with a
            // negative third argument.
            mWalkAnimationId = walkAnimationId;
            mSideStepLeftAnimationId = sideStepLeftAnimationId;
            mSideStepRightAnimationId = sideStepRightAnimationId;
        }


        // walk, walkback, sideStepLeft, sideStepRight is required
        protected void SetAnimations(string walkAnimationId, string walkBackAnimationId, string sideStepLeftAnimationId,
            string sideStepRightAnimationId)
        {
            mWalkAnimationId = walkAnimationId;
            mWalkBackAnimationId = walkBackAnimationId;
            mSideStepLeftAnimationId = sideStepLeftAnimationId;
            mSideStepRightAnimationId = sideStepRightAnimationId;
        }
    }

    /// <summary>
    /// Attack, checks if any target exists, passively turns the mControllerEnemy towards
    /// the proper weapon direction, and toggles attack effects.
    /// keeps running until weapon damage is activated
    /// </summary>
    public abstract class AttackAction : GroundBaseAction
    {
        /// <summary>
        /// Fetched once from the Onslaught singleton in the constructor, for derived attacks to
        /// use.
        /// </summary>
        protected OnslaughtResourceManager mResourceManager;
        /// <summary>
        /// Mirrors eq.IsWeaponDamageActive every Update; while true, the view check is skipped.
        /// </summary>
        protected bool mDamageActivated;

        /// <summary>
        /// The player is excluded, so only scenery and other enemies can block the line of fire.
        /// </summary>
        protected int mClearViewLayerMask =
            (1 << LayerMask.NameToLayer("Enemy")) +
            (1 << LayerMask.NameToLayer("Wall")) +
            (1 << LayerMask.NameToLayer("Enemy Wall")) +
            (1 << LayerMask.NameToLayer("Breakable")) +
            (1 << LayerMask.NameToLayer("Invisible Wall"));

        /// <summary>
        /// Derived attacks can clear this to skip both the Enter and the periodic line-of-sight
        /// checks.
        /// </summary>
        protected bool mFailOnNotClearView = true;

        protected AttackAction(enemyController controller)
            : base(controller)
        {
            mResourceManager = Onslaught.Instance.ResourceManager;
        }

        public override void Enter()
        {
            base.Enter();
            // Fails when the target is knocked down. It also fails when the target is of another
            // species, the view check is enabled, and the view is blocked. Same-species targets
            // skip the view test.
            if (mPerception.Knowledge.TargetKnockdowned ||
                (!mPerception.Knowledge.TargetSameSpecies &&
                    mFailOnNotClearView && !HasClearTargetView()))
            {
                Status = eStatus.kFailure;
                return;
            }

            // Enter sets Attacking and turns attack effects on; Exit clears both.
            Perception.Knowledge.Attacking = true;
            Controller.ToggleAttackEffects(true);
            mDamageActivated = false;
        }

        public override void Update()
        {
            base.Update();
            // Facing is frozen while weapon damage is active, so a swing or shot keeps its
            // direction.
            if (!Controller.IsWeaponDamageActive)
            {
                Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
            }
            mDamageActivated = eq.IsWeaponDamageActive;
            // The view is rechecked once per 30 frames, and only before damage activates.
            if ((Time.frameCount + Controller.Id)%30 == 0 && !mDamageActivated && mFailOnNotClearView)
            {
                if(!HasClearTargetView())
                {
                    Status = eStatus.kFailure;
                    return;
                }
            }
        }

        public override void Exit()
        {
            // Weapon damage is deactivated unconditionally, whatever state the attack ended in.
            Controller.DeactivateWeaponDamage();
            Controller.ToggleAttackEffects(false);
            Perception.Knowledge.Attacking = false;
            base.Exit();
        }

        /// <summary>
        /// The view is clear only if no hazard lies along the target direction and no clear-view
        /// layer is hit within the target's distance.
        /// </summary>
        protected bool HasClearTargetView()
        {
            RaycastHit hit;
            return !(HazardHit(mPerception.Knowledge.TargetDirection, out hit) ||
                     WalkableHit(mPerception.Knowledge.TargetDirection, out hit, mPerception.Knowledge.TargetDistance,
                         mClearViewLayerMask));
        }
    }
}
