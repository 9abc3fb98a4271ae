/*
 * Defines a weak ground enemy's data tables and its behaviour-tree actions: entrance, idle,
 * turning, retreat, teleport-style respawn, approach-and-attack, hit reactions and death. Each
 * action is built around the shared controller, reads target data from the perception's Knowledge
 * object, and moves from state to state through OnAnimationEnd callbacks, setting Status when it
 * is done. Squad flags such as WeakRespawning and WeakAttacking are set on entry and cleared on
 * exit or on a timer, so other squad members can see them. The outer controller sets up health and
 * type on awake, turns weapon collider hits into DamageMessage calls, and plays buff feedback.
 */
using UnityEngine;
using System;
using Talvavan.BehaviorTree;

public class ShadowMonkController : enemyGroundController {
    /// <summary>
    /// Clip keys passed to the animation calls below; each constant is the clip name the animation
    /// controller looks up, so renaming a value here changes which clip plays.
    /// </summary>
    public static class AnimationIds {
        public const string Idle = "IDLE";
        public const string EntranceMiddle = "ENTRANCE_A";
        public const string EntranceSlow = "ENTRANCE_B";
        public const string EntranceFast = "ENTRANCE_C";
        public const string WallEntrance = "WALL_ENTRANCE";
        public const string WallEntranceWakeUp = "WALL_ENTRANCE_WAKE_UP";
        public const string Chant = "CHANT";
        public const string ChantWakeUp = "CHANT_WAKE_UP";
        public const string WalkStart = "WALK_START";
        /// <summary>
        /// Walk and Run name the same clip, so where ApproachAndAttackAction switches between them
        /// only GoalSpeed changes, not the visible animation.
        /// </summary>
        public const string Walk = "WALK_FAST";
        public const string Run = "WALK_FAST";
        public const string WalkStop = "WALK_STOP";
        public const string WalkBackwardStart = "WALK_START_BACKWARD";
        public const string WalkBackward = "WALK_BACKWARD";
        public const string WalkBackwardStop = "WALK_STOP_BACKWARD";
        public const string FloatLeft = "FLOAT_LEFT";
        public const string FloatRight = "FLOAT_RIGHT";
        public const string RespawnStart = "RESPAWN_START";
        public const string RespawnEnd = "RESPAWN_END";
        public const string AttackA = "ATTACK_FORWARD_A";
        public const string AttackB = "ATTACK_FORWARD_B";
        public const string AttackC = "ATTACK_FORWARD_C";
        public const string AttackD = "ATTACK_FORWARD_D";
        public const string Hit = "TAKEDAMAGE";
        public const string HitRight = "TAKEDAMAGE_RIGHT";
        public const string HitLeft = "TAKEDAMAGE_LEFT";
        public const string KnockdownTossed = "KNOCKDOWN_TOSSED";
        public const string KnockdownTossedWeapon = "KNOCKDOWN_TOSSED_WEAPON";
        public const string KnockdownAirflop = "KNOCKDOWN_AIRFLOP";
        public const string KnockdownAirflopTossed = "KNOCKDOWN_AIRFLOP_TOSSED";
        public const string KnockdownAirflopTossedWeapon = "KNOCKDOWN_AIRFLOP_TOSSED_WEAPON";
        public const string KnockdownGround = "KNOCKDOWN_GROUND";
        public const string KnockdownGroundWeapon = "KNOCKDOWN_GROUND_WEAPON";
        public const string RecoverKnockdownTossed = "RECOVER_KNOCKDOWN_TOSSED";
        public const string RecoverKnockdownTossedWeapon = "RECOVER_KNOCKDOWN_TOSSED_WEAPON";
        public const string RecoverKnockdownAirflop = "RECOVER_KNOCKDOWN_AIRFLOP";
        public const string RecoverKnockdownGround = "RECOVER_KNOCKDOWN_GROUND";
        public const string RecoverKnockdownGroundWeapon = "RECOVER_KNOCKDOWN_GROUND_WEAPON";
        public const string DeathKnockdownTossed = "DEATH_KNOCKDOWN_TOSSED";
        public const string DeathKnockdownTossedWeapon = "DEATH_KNOCKDOWN_TOSSED_WEAPON";
        public const string DeathKnockdownAirflop = "DEATH_KNOCKDOWN_AIRFLOP";
        public const string DeathKnockdownGround = "DEATH_KNOCKDOWN_GROUND";
        public const string DeathKnockdownGroundWeapon = "DEATH_KNOCKDOWN_GROUND_WEAPON";
    }
    /// <summary>
    /// Effect names passed to the controller's EffectManager Emit and Stop calls; the Emit and Stop
    /// calls for one effect must use the same key.
    /// </summary>
    public static class EffectIds {
        public const string ArmorBuffUp = "ArmorBuffPowerUp";
        public const string AttackBuffUp = "AttackBuffPowerUp";
        public const string FireHit = "EnemyTorched";
        public const string ElectricityHit = "EnemyShocked";
        public const string Blood = "MonkBlood";
        public const string PetriFreeze = "EnemyFrozen";
        public const string PetriShatter = "EnemyFrozenShatter";        
    }
    /// <summary>
    /// Rig path for the model's root bone, kept as a string constant next to the clip and effect
    /// keys.
    /// </summary>
    public static class BoneNames {
        public const string RigRoot = "ShadowMonk/ssm:Compensator/ssm:Root";
    }
    /// <summary>
    /// Pools of interchangeable clips; callers pick one entry by a random index in range zero to
    /// Length, so adding an entry adds it to the random choice with no other change.
    /// </summary>
    public static class AnimationBags {
        public static string[] FloorEntrance = new string[] {
            AnimationIds.EntranceMiddle, AnimationIds.EntranceFast
        };
        public static string[] Attack = new string[] {
            AnimationIds.AttackA, AnimationIds.AttackB, AnimationIds.AttackC, AnimationIds.AttackD
        };
        public static string[] KnockdownGround = new string[] {
            AnimationIds.KnockdownGround,
            AnimationIds.KnockdownGroundWeapon
        };
        public static string[] KnockdownTossed = new string[] {
            AnimationIds.KnockdownTossed,
            AnimationIds.KnockdownTossedWeapon
        };        
        public static string[] KnockdownAirflopTossed = new string[] {
            AnimationIds.KnockdownAirflopTossed,
            AnimationIds.KnockdownAirflopTossedWeapon            
        };
    }        
    /// <summary>
    /// Pools of sound clip names handed to the AudioManager; the random-play helpers pick one
    /// entry, and the buff handlers at the end of the class read index 0 directly, so Buff must
    /// keep at least one entry.
    /// </summary>
    public static class SoundEffectBags {
        public static string[] HitNorm = new string[] {
            "sfx_blade_bodyhit1", "sfx_blade_bodyhit2", "sfx_blade_bodyhit3", "sfx_blade_bodyhit4"
        };
        public static string[] HitStrong = new string[] {
            "sfx_heavyblade_bodyhit1", "sfx_heavyblade_bodyhit2"
        };
        public static string[] Taunt = new string[] {}; // note: not currently used
        public static string[] Attack = new string[] {}; // note: not currently used
        public static string[] Buff = new string[] {
            "sfx_powerup"
        };
        public static string[] CriticalHit = new string[] {
            "sfx_criticalhit"
        };
        public static string[] PetriFreeze = new string[] {
            "sfx_petri_freeze"
        };
        public static string[] PetriShatter = new string[] {
            "sfx_petri_freeze_break_out"
        };
    }
    
    // ************************************************************************
    // Monk-specific Behaviors
    // ************************************************************************       
    public sealed class MonkEntranceAction : GroundBaseAction {
        /// <summary>
        /// Spawn entrance. If a wall lies just ahead, the monk walks forward through it with
        /// gravity off until it is past the wall, then plays a wake-up clip; otherwise it plays a
        /// random floor entrance while facing the target.
        /// </summary>
        public const string mId = "MonkEntranceAction";
        /// <summary>
        /// Chosen once in Enter and read by Update, which only moves the monk for the wall variant.
        /// </summary>
        enum eEntranceType {kWall, kFloor};
        eEntranceType mType;
        Vector3 mStartPosition;
        /// <summary>
        /// Set once the wall has been crossed so Update stops pushing the monk forward and does not
        /// restart the wake-up clip every frame.
        /// </summary>
        bool mWallEntranceCompleted = false;
        /// <summary>
        /// One-bit layer mask, so the linecasts below only test colliders on the Wall layer.
        /// </summary>
        private int mWallsMask = 1 << LayerMask.NameToLayer("Wall");
        public MonkEntranceAction(enemyController controller)
        : base(controller) {
        }

        public override string GetId() {
            return mId;
        }
        /// <summary>
        /// Enter must turn gravity off before any movement, because the wall variant moves the monk
        /// through geometry; Exit is the only place that turns it back on.
        /// </summary>
        public override void Enter() {
            base.Enter();

            // Stays off for both entrance types until Exit, so a floor entrance clip is also
            // played without gravity pulling the body.
            Controller.EnableGravity = false;
            // the wall entrance should only be used when we are facing away from the wall
            Vector3 to = new Vector3(Controller.GetPosition().x, 0.5f, Controller.GetPosition().z);
            // Casts from a point 4 units ahead back to the monk's position at height 0.5; a hit
            // means a wall collider lies somewhere within those 4 units in front, which selects
            // the wall entrance.
            if(Physics.Linecast(to + Controller.transform.forward * 4.0f, to, mWallsMask)) {
                PlayAnimation(AnimationIds.WallEntrance, WrapMode.Loop, 1.0f, 0.0f);
                mType = eEntranceType.kWall;
                mWallEntranceCompleted = false;
            }
            else {
                // if there is no wall, try floor entrance
                int select = Controller.RandomGenerator.Range(0, AnimationBags.FloorEntrance.Length);
                PlayAnimation(AnimationBags.FloorEntrance[select], WrapMode.ClampForever, 1.0f, 0.0f);
                mType = eEntranceType.kFloor;
                // Only the floor entrance faces the target at once; the wall entrance keeps its
                // facing so the forward walk in Update goes through the wall.
                Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            }
            // Saved after the entrance type is chosen; Update casts back to this point to tell
            // when the monk has crossed the wall.
            mStartPosition = Controller.transform.position;
        }
        /// <summary>
        /// Runs every frame, but only does work for the wall entrance until the crossing is
        /// detected.
        /// </summary>
        public override void Update() {
            // need to move for wall entrance
            if(mType == eEntranceType.kWall && mWallEntranceCompleted == false) {
                // Uses walk speed with a move length of 1 along the monk's own forward, so the
                // path is a straight line from the start point.
                Controller.GoalSpeed = Controller.mWalkSpeed;
                Controller.Move(Controller.transform.forward, 1.0f);
                // if I hit the wall again, stop moving, play the last part of the animation
                if(Physics.Linecast(Controller.transform.position, mStartPosition, mWallsMask)) {
                    CrossFadeAnimation(AnimationIds.WallEntranceWakeUp, WrapMode.ClampForever, 1.0f, 0.0f);
                    mWallEntranceCompleted = true;
                }
            }
        }
        /// <summary>
        /// Runs however the action ends, so the entrance flag is always raised and gravity is
        /// always restored, even if the action is cut short.
        /// </summary>
        public override void Exit() {
            this.Perception.Knowledge.SpawnEntranceTransitioned = true;
            Controller.EnableGravity = true;
            base.Exit();
        }
        /// <summary>
        /// The looping wall clip hands off to the wake-up clip; the end of any other clip (the
        /// wake-up clip or a floor entrance) finishes the action.
        /// </summary>
        protected override void OnAnimationEnd(string animationId) {
            if(animationId == AnimationIds.WallEntrance) {
                // second part of the animation, nothing dependent on time lapsed here...
                CrossFadeAnimation(AnimationIds.WallEntranceWakeUp, WrapMode.ClampForever, 1.0f, 0.0f);
            }
            else {
                Status = eStatus.kSuccess;
            }
        }
    }
    /// <summary>
    /// Idle behaviour that differs from the base action only by handing it the single idle clip.
    /// </summary>
    public sealed class MonkIdleAction : IdleAction {
        public const string mId = "MonkIdleAction";
        public MonkIdleAction(enemyController controller)
        : base(controller) {
            SetIdleAnimations(AnimationIds.Idle);
        }
        public override string GetId() {
            return mId;
        }
    }
    /// <summary>
    /// Turning behaviour that uses the float-left and float-right clips as the base action's turn
    /// animations.
    /// </summary>
    public sealed class MonkTurnTowardsTargetAction : TurnTowardsTargetAction {
        public const string mId = "MonkTurnTowardsTargetAction";
        public MonkTurnTowardsTargetAction(enemyController controller)
        : base(controller) {
            SetTurnAnimations(AnimationIds.FloatLeft, AnimationIds.FloatRight);
        }
        public override string GetId() {
            return mId;
        }
    }
    /// <summary>
    /// Backs away from the target with a start, loop and stop clip sequence; the base action
    /// decides the goal and calls OnMove, OnArrivedAtGoal and OnStuck.
    /// </summary>
    public sealed class MonkRetreatAwayFromTargetAction : RetreatAwayFromTargetAction {
        public const string mId = "MonkRetreatAwayFromTargetAction";
        public MonkRetreatAwayFromTargetAction(enemyController controller)
        : base(controller) {
            
        }
        public override string GetId() {
            return mId;
        }
        public override void Enter() {
            base.Enter();
            CrossFadeAnimation(AnimationIds.WalkBackwardStart, WrapMode.ClampForever, 1.0f, 0.0f);
        }
        /// <summary>
        /// Move length is the distance to the goal clamped to 1..3, so the step slows as the goal
        /// gets near: 5 units away gives 3, 2 gives 2, 0.4 gives 1.
        /// </summary>
        protected override void OnMove(Vector3 direction) {
            Controller.GoalSpeed = Controller.mWalkSpeed;
            Vector3 to2TargetDirectionXZ = mGoalPosition - Controller.GetPosition();
            float length = Mathf.Clamp(to2TargetDirectionXZ.magnitude, 1.0f, 3.0f);
            Controller.Move(direction, length);
        }
        /// <summary>
        /// Arriving and being stuck both end the same way; the check keeps the stop clip from being
        /// restarted on every later call, which would keep its end event from ever firing.
        /// </summary>
        protected override void OnArrivedAtGoal() {
            if(CurrentAnimationId() != AnimationIds.WalkBackwardStop) {
                CrossFadeAnimation(AnimationIds.WalkBackwardStop, WrapMode.ClampForever, 1.0f, 0.0f);
            }
        }
        protected override void OnStuck() {
            if(CurrentAnimationId() != AnimationIds.WalkBackwardStop) {
                CrossFadeAnimation(AnimationIds.WalkBackwardStop, WrapMode.ClampForever, 1.0f, 0.0f);
            }
        }
        /// <summary>
        /// Start clip chains into the backward loop; only the end of the stop clip reports success,
        /// so the action finishes only after the stop animation has played out.
        /// </summary>
        protected override void OnAnimationEnd(string animationId) {
            if(animationId == AnimationIds.WalkBackwardStart) {
                CrossFadeAnimation(AnimationIds.WalkBackward, WrapMode.Loop, 1.0f, 0.0f);
            }
            else if(animationId == AnimationIds.WalkBackwardStop) {
                Status = eStatus.kSuccess;
            }
        }
    }
    /// <summary>
    /// Instead of walking, the monk sinks out, jumps to a free spot near the target and rises
    /// again, as long as the squad allows a weak spawn. The phases are RespawnStart clip, one
    /// reposition step in Update, then the RespawnEnd clip.
    /// </summary>
    public sealed class MonkApproachTargetAction : BaseAction {
        public const string mId = "MonkApproachTargetAction";
        /// <summary>
        /// Obstacles that block a candidate spot: the player, other enemies, walls, breakables and
        /// invisible walls, each as one bit in the mask.
        /// </summary>
        private int mLayerMask = (1 << LayerMask.NameToLayer("Player"))
                     + (1 << LayerMask.NameToLayer("Enemy"))
                     + (1 << LayerMask.NameToLayer("Wall"))
                     + (1 << LayerMask.NameToLayer("Breakable"))
                     + (1 << LayerMask.NameToLayer("Invisible Wall"));
        /// <summary>
        /// Used only by downward raycasts to check that a candidate spot has ground under it.
        /// </summary>
        private int mFloorLayerMask = (1 << LayerMask.NameToLayer("Floor"));
        /// <summary>
        /// Moves forward only: RespawnStart ends into eReposition, Update moves it on to
        /// eRespawnEnd in the same frame it repositions, and the end of the next clip sets Status.
        /// </summary>
        enum eState {eRespawnStart, eReposition, eRespawnEnd};
        eState mState;
        /// <summary>
        /// True while this action holds the squad's WeakRespawning flag, so exactly one of Update
        /// (after 0.5 s) or Exit clears it.
        /// </summary>
        bool mRespawnStarted;
        /// <summary>
        /// Result of the position search, read when the RespawnEnd clip ends to pick success or
        /// failure.
        /// </summary>
        bool mRespawnSuceess;
        public MonkApproachTargetAction(enemyController controller)
        : base(controller) {
        }
        public override string GetId() {
            return mId;
        }
        /// <summary>
        /// mRespawnStarted is cleared before the early return, so a failed Enter never makes Exit
        /// touch the squad flag.
        /// </summary>
        public override void Enter() {
            base.Enter();
            mRespawnStarted = false;
            // Gives up without any animation when no target is known or the squad does not allow a
            // weak spawn right now.
            if (mPerception.Knowledge.TargetDetected == false || Controller.Squad.CanWeakSpawn == false) {
                Status = eStatus.kFailure;
                return;
            }
            mState = eState.eRespawnStart;
            mRespawnStarted = true;
            mRespawnSuceess = false;
            // Claimed before the clip starts so squad checks that read this flag see it while this
            // monk sinks out.
            Controller.Squad.WeakRespawning = true;
            CrossFadeAnimation(AnimationIds.RespawnStart, WrapMode.ClampForever, 1.0f, 0.0f);
        }
        /// <summary>
        /// Called every frame; base.Update is expected to advance mTimeLapsed, which the 0.5 s hold
        /// on the squad flag depends on.
        /// </summary>
        public override void Update() {  
            base.Update();
            // Holds the squad flag for only the first half second, then releases it even though
            // the action is still running.
            if(mRespawnStarted && mTimeLapsed > 0.5f) {
                mRespawnStarted = false;
                Controller.Squad.WeakRespawning = false;
            }
            // Faces the target in every phase, so the monk rises already turned toward it after
            // the jump.
            Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
            // This branch runs once: the state changes to eRespawnEnd in the same call, so the
            // search and teleport never repeat.
            if(mState == eState.eReposition) {
                Vector3 position = Vector3.zero;
                // On failure the monk stays where it sank and still plays the rise clip; the
                // action then reports failure when that clip ends.
                if(FindRespawnPosition(out position)) {
                    mRespawnSuceess = true;
                    Controller.transform.position = position;
                }
                // The third argument is 1.2 here, against 1.0 for the other clips in this file.
                CrossFadeAnimation(AnimationIds.RespawnEnd, WrapMode.ClampForever, 1.2f, 0.0f);
                mState = eState.eRespawnEnd;
            }
        }
        /// <summary>
        /// Releases the squad flag only if the 0.5 s release in Update has not already happened.
        /// </summary>
        public override void Exit() {
            base.Exit();
            if(mRespawnStarted) {
                Controller.Squad.WeakRespawning = false;
            }
        }
        /// <summary>
        /// Any clip end other than RespawnStart, which in practice is RespawnEnd, ends the action
        /// with the search result.
        /// </summary>
        protected override void OnAnimationEnd(string animationId) {
            if(animationId == AnimationIds.RespawnStart) {
                mState = eState.eReposition;
            }
            else {
                Status = mRespawnSuceess ? eStatus.kSuccess : eStatus.kFailure;
            }
        }
        /// <summary>
        /// Tries up to 5 candidate spots around the target. Each spot must have no obstacle
        /// overlap, a clear line from the target and floor below it; if the line is blocked, a spot
        /// just in front of the blocking surface is tried instead. Returns false and leaves
        /// position at the monk's current spot if none passes.
        /// </summary>
        bool FindRespawnPosition(out Vector3 position) {
            // pick 5 random positions
            position = Controller.transform.position;
            Vector3 moveDirection = mPerception.Knowledge.TargetFacingDirection;

            bool foundPosition = false;
            // Every branch below raises currentRetry by one per pass, so the loop runs at most 5
            // times.
            int maxRetries = 5;
            int currentRetry = 1;
            while(!foundPosition && currentRetry <= maxRetries) {
                // Each retry uses a wider angle: -30, -60, -90, -120 and -150 degrees for tries 1
                // to 5, with the absolute value passed as the second angle.
                float angle = -30.0f * currentRetry;
                float originalAngle = Mathf.Abs(angle);

                // Candidates are asked for at 0.75 to 1.25 times the engage distance from the
                // target; with an engage distance of 4 that is 3 to 5 units, around the target's
                // facing direction.
                Vector3 buddyPosition = Controller.Squad.GetRandomFormationPosition(mPerception.Knowledge.TargetPosition, moveDirection,
                                                                                    mPerception.mEngageDistance * 0.75f, mPerception.mEngageDistance * 1.25f, angle, originalAngle);

                // Lifts a spot below y = 0 to 0.1 and logs it, so the floor raycast from one unit
                // above can still reach the ground.
                if(buddyPosition.y < 0f) {
                    Debug.LogError("Respawn position below zero at: " + buddyPosition);
                    buddyPosition.y = 0.1f;
                }

                // The offset of two controller radii is used both as the overlap radius and as the
                // distance the line check reaches past the spot, so the whole body's width must be
                // clear.
                Vector3 from2BuddyPositionDirection = (buddyPosition - mPerception.Knowledge.TargetPosition).normalized;
                float buddyPositionOffset = Controller.CharacterController.radius * 2f;

                // define the starting position for the overlap and final position for the possible position line cast (for view purposes)
                Vector3 targetFromPosition = mPerception.Knowledge.TargetPosition;
                // The line check goes from the target to slightly past the candidate, so an
                // obstacle right behind the spot also counts as blocking.
                Vector3 possiblePositionEndPosition = buddyPosition + from2BuddyPositionDirection * buddyPositionOffset;

                // check if there is anything at buddyPosition
                Collider[] colliders = Physics.OverlapSphere(buddyPosition + Controller.CharacterController.center, buddyPositionOffset, mLayerMask);
                // If something overlaps the spot, nothing is tried here and the loop goes straight
                // to the next retry.
                if(colliders.Length == 0) {
                    RaycastHit hit;
                    // Check if there is anything between the targetPosition and buddyPosition using a Linecast
                    if(!Physics.Linecast(targetFromPosition, possiblePositionEndPosition, out hit, mLayerMask)
                       && Physics.Raycast(buddyPosition + Vector3.up, Vector3.down, 2.0f, mFloorLayerMask)) {
                        // nothing, buddyPosition is the new buddyPosition
                        position = buddyPosition;
                        foundPosition = true;
                    }
                    else {
                        // no floor under a clear candidate, retry...
                        if(hit.collider == null) {
                            // Linecast reported no hit, so hit is the default struct and its
                            // collider is null; the only failed test was the floor check, so this
                            // spot is dropped.
                            currentRetry++;
                            continue;
                        }
                        // something hit, set position aroud it
                        buddyPosition = new Vector3(hit.point.x, 0.1f, hit.point.z);
                        buddyPosition += hit.normal * buddyPositionOffset;
                        // The normal can have a vertical part; this keeps the spot at least 0.1
                        // above zero, as the first candidate check does.
                        buddyPosition.y = buddyPosition.y <= 0f ? 0.1f : buddyPosition.y;
                        
                        // check if there is floor there, otherwise we found a wall, retry...
                        if (!Physics.Raycast(buddyPosition + Vector3.up, Vector3.down, 2.0f, mFloorLayerMask)) {
                            // No floor within 2 units below means the replacement spot is not on
                            // the ground, so it is dropped.
                            currentRetry++;
                            continue;
                        }

                        // check if there is anything at other point
                        colliders = Physics.OverlapSphere(buddyPosition, buddyPositionOffset, mLayerMask);
                        if(colliders.Length == 0) {
                            // nothing else around, new position is valid
                            position = buddyPosition;
                            foundPosition = true;
                        }
                        // Debug output only; when the second overlap still finds something the
                        // loop simply moves on to the next retry.
                        if(Controller.DebugEnemy) {
                            Debug.DrawLine(targetFromPosition, possiblePositionEndPosition, Color.yellow, 1f);
                            Debug.Log("Collided with: " + hit.collider.name);
                        }
                    }
                }
                // Reached after a found spot (which ends the loop), after an overlap at the first
                // spot, or after the replacement check ran.
                currentRetry++;
            }
            // True only if some try set position; otherwise position is still the monk's own
            // position.
            return foundPosition;
        }
    }
    /// <summary>
    /// Formation movement that hands the base action the forward, backward and two side-float
    /// clips.
    /// </summary>
    public sealed class MonkGetIntoEngageFormationAction : GetIntoEngageFormationAction {
        public const string mId = "MonkGetIntoEngageFormationAction";
        public MonkGetIntoEngageFormationAction(enemyController controller)
        : base(controller) {
            SetAnimations(AnimationIds.Walk, AnimationIds.WalkBackward, AnimationIds.FloatLeft, AnimationIds.FloatRight);
        }
        public override string GetId() {
            return mId;
        }
    }
    /// <summary>
    /// Search behaviour that uses the shared fast walk clip while looking for the target.
    /// </summary>
    public sealed class MonkSearchForTargetAction : SearchForTargetAction {
        public const string mId = "MonkSearchForTargetAction";
        public MonkSearchForTargetAction(enemyController controller)
        : base(controller) {
             SetWalkAnimation(AnimationIds.Walk);
        }
        public override string GetId() {
            return mId;
        }
    }
    /// <summary>
    /// Closes on the target and, once in range, commits to one random attack clip while following
    /// the target so the swing can still connect. Leaving range after the swing has started fails
    /// the action.
    /// </summary>
    public sealed class ApproachAndAttackAction : AttackAction {
        public const string mId = "ApproachAndAttackAction";
        /// <summary>
        /// True only when this action set the squad's WeakAttacking flag, so Exit clears only a
        /// flag this action set.
        /// </summary>
        bool mAttackGrantedBySquad = false;
        bool mAttackStarted;
        string mAnimationId;
        public ApproachAndAttackAction(enemyController controller)
        : base(controller) {
        }
        public override string GetId() {
            return mId;
        }
        /// <summary>
        /// Reset on each entry so a reused instance picks a new attack and claims the squad again.
        /// </summary>
        public override void Enter() {
            base.Enter();
            mAttackGrantedBySquad = false;
            mAttackStarted = false;
            // The grant uses the same CanWeakSpawn check as the respawn action; without a squad
            // the monk still attacks, but no flag is set.
            if(Controller.Squad != null && Controller.Squad.CanWeakSpawn) {
                mAttackGrantedBySquad = true;
                Controller.Squad.WeakAttacking = true;
            }
        }
        /// <summary>
        /// Three cases each frame: in range (start the attack once and keep tracking), out of range
        /// before the attack has started (approach), or out of range after it has started (fail).
        /// </summary>
        public override void Update() {
            base.Update();
            // Range is checked every frame, so the attack clip starts on the first frame the
            // target is in range.
            if(mPerception.IsTargetWithinAttackDistance()) {
                // attack
                if(!mAttackStarted) {
                    // Picks once per action run; the mAttackStarted check keeps the clip from
                    // being restarted while the target stays in range.
                    int select = Controller.RandomGenerator.Range(0, AnimationBags.Attack.Length);
                    mAnimationId = AnimationBags.Attack[select];
                    CrossFadeAnimation(mAnimationId, WrapMode.ClampForever, 1, 0.0f);
                    mAttackStarted = true;
                }
                // always turn towards target during attack
                Controller.GoalSpeed = Controller.mWalkSpeed;
                Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
                
                // During an attack, the monk still needs to stay close to the target to hit it with the animation
                if(mPerception.Knowledge.TargetMoving == true) {
                    // Follows the target's own motion, facing direction times speed, instead of
                    // heading at the target, so a moving target does not pull out of the swing.
                    Vector3 targetVelocity = (mPerception.Knowledge.TargetFacingDirection * mPerception.Knowledge.TargetSpeed);
                    // Move length is the target speed clamped to 1..3, so a slow target still
                    // gives a step of at least 1 and a fast one at most 3.
                    Controller.Move(targetVelocity, Mathf.Clamp(targetVelocity.magnitude, 1f, 3f));
                }
                else {
                  // For a still target, moves toward it with the distance clamped to 1..3.
                  Controller.Move(mPerception.Knowledge.TargetDirection, Mathf.Clamp(mPerception.Knowledge.TargetDistance, 1f, 3f));
                }
            }
            else if(!mAttackStarted) {
                // approach
                if(this.mPerception.Knowledge.TargetMoving == true) {
                    // The approach goes along the target's own heading rather than straight at it.
                    Vector3 targetVelocity = (mPerception.Knowledge.TargetFacingDirection * mPerception.Knowledge.TargetSpeed);
                    Vector3 targetVelocityDirection = targetVelocity.normalized;
                    // A non-negative dot means the target is moving away from the monk or across
                    // its path; for example a target fleeing straight away gives 1 and gets run
                    // speed, while one closing in head-on gives -1 and gets walk speed.
                    float dot = Vector3.Dot(mPerception.Knowledge.TargetDirection, targetVelocityDirection);
                    // Both branches set the same clip and differ only in GoalSpeed.
                    if(dot >= 0.0) {
                        mAnimationId = AnimationIds.Walk;
                        Controller.GoalSpeed = Controller.mRunSpeed;
                        CrossFadeAnimation(mAnimationId, WrapMode.Loop, 1.0f, 0.0f);
                    }
                    else {
                        mAnimationId = AnimationIds.Walk;
                        Controller.GoalSpeed = Controller.mWalkSpeed;
                        CrossFadeAnimation(mAnimationId, WrapMode.Loop, 1.0f, 0.0f);
                    }                    
                    Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
                    Controller.Move(targetVelocityDirection, Mathf.Clamp(targetVelocity.magnitude, 1f, 3f));
                }
                else {
                    // Uses the Run key, which names the same clip as Walk, at run speed straight
                    // toward a still target.
                    mAnimationId = AnimationIds.Run;
                    Controller.GoalSpeed = Controller.mRunSpeed;
                    CrossFadeAnimation(mAnimationId, WrapMode.Loop, 1.0f, 0.0f);
                    Controller.Move(mPerception.Knowledge.TargetDirection, Mathf.Clamp(mPerception.Knowledge.TargetDistance, 1f, 3f));
                }
            }
            else {
                // Reached only when the target has left attack range after the swing began; the
                // attack is not restarted.
                Status = eStatus.kFailure;
            }
        }
        /// <summary>
        /// Stops whichever clip this action last started, then releases the squad flag only if this
        /// action set it.
        /// </summary>
        public override void Exit() {
            base.Exit();
            StopAnimation(mAnimationId);
            if(mAttackGrantedBySquad) {
                Controller.Squad.WeakAttacking = false;
                mAttackGrantedBySquad = false;
            }
        }
    }
    /// <summary>
    /// Hit reactions: each handler applies the queued damage, plays blood and sound, and picks a
    /// knockdown or flinch clip from the hit's flags and current state. OnAnimationEnd then chains
    /// each knockdown into a recover or death clip and ends the action.
    /// </summary>
    public sealed class MonkHitAction : HitAction {
        public const string mId = "MonkHitAction";
        damageParams mPrevParams;
        public MonkHitAction(enemyController controller)
        : base(controller) {
        }
        public override string GetId() {
            return mId;
        }
        /// <summary>
        /// Health is reduced before the reaction is chosen, so the Health &lt;= 0 checks below
        /// already reflect this hit.
        /// </summary>
        protected override void ProcessStandardAttack() {
            damageParams attackParams = mPerception.Knowledge.DamageParams;
            // Stored on the controller before health is reduced, so LastDamage holds this hit when
            // ReduceHealth runs.
            Controller.LastDamage = attackParams;
            Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            Controller.ReduceHealth(attackParams.mDamageAmount, attackParams.mDamageFlags);
            Controller.EffectManager.Emit(EffectIds.Blood, false);

            // play sfx based on type of hit
            {
                // Only one sound plays per hit; when several flags are set the order is critical,
                // then normal, then strong.
                if((attackParams.mDamageFlags & (uint)damageParams.kDamageFlagCriticalAttack) > 0) {
                    Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
                }
                else if((attackParams.mDamageFlags & (uint)damageParams.kDamageFlagNormalAttack) > 0) {
                    Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitNorm);
                }
                else if((attackParams.mDamageFlags & (uint)damageParams.kDamageFlagStrongAttack) > 0) {
                    Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitStrong);
                }
            }

            // knock-back only presently supported for sword hits
            if((attackParams.mDamageFlags & (uint)damageParams.kDamageFlagNormalAttack) > 0) {
                if((attackParams.mDamageFlags & (uint)damageParams.kDamageFlagNormalAttack) > 0) {
                    // Sword Swing (side attack)

                    if((attackParams.mDamageFlags & (uint)damageParams.kDamageFlagRightAttack) > 0) {
                        // A side hit landing while the airflop clip is playing is turned into a
                        // tossed knockdown instead of a new flinch.
                        if(Controller.AnimationController.PlayingAnimationId != null
                           && Controller.AnimationController.PlayingAnimationId == AnimationIds.KnockdownAirflop) {
                            // already in the air

                            CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                        else if(Controller.Health <= 0) {
                            // die next (so as to play the full knockdown)

                            CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownGround), WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                        else {
                            // don't interrupt combat completely (shorter hit)

                            CrossFadeAnimation(AnimationIds.HitLeft, WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                    }
                    else if((attackParams.mDamageFlags & (uint)damageParams.kDamageFlagLeftAttack) > 0) {
                        // Same choice as the right-side branch, but it reads the current clip
                        // through CurrentAnimationId rather than the animation controller's
                        // PlayingAnimationId.
                        if(CurrentAnimationId() != null && CurrentAnimationId() == AnimationIds.KnockdownAirflop) {
                            // already in the air
                            
                            CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                        else if(Controller.Health <= 0) {
                            // die next (so as to play the full knockdown)
                            
                            CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownGround), WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                        else {
                            // don't interrupt combat completely (shorter hit)

                            CrossFadeAnimation(AnimationIds.HitRight, WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                    }
                    else {
                        // blindly launch (temporary fallback for when turning is not achieved...)
                        
                        CrossFadeAnimation(AnimationIds.KnockdownAirflop, WrapMode.ClampForever, 1.0f, 0.0f);
                    }

                } else if((attackParams.mDamageFlags & (uint)damageParams.kDamageFlagStrongAttack) > 0) {
                    // Sword Thrust (up attack)

                    if((attackParams.mDamageFlags & (uint)damageParams.kDamageFlagAerialAttack) > 0) {
                        if(attackParams.mDamageAmount < float.Epsilon) {
                            // still has health (don't die)
                            CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                        else {
                            CrossFadeAnimation(AnimationIds.KnockdownAirflop, WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                    }
                    else if((attackParams.mDamageFlags & (uint)damageParams.kDamageFlagUpAttack) > 0) {
                        // Hit with laucher

                        CrossFadeAnimation(AnimationIds.KnockdownAirflop, WrapMode.ClampForever, 1.0f, 0.0f);
                    }
                    else if((attackParams.mDamageFlags & (uint)damageParams.kDamageFlagRightAttack) > 0
                            || (attackParams.mDamageFlags & (uint)damageParams.kDamageFlagLeftAttack) > 0) {
                        // Wrap up in air

                        if((CurrentAnimationId() != null && CurrentAnimationId() == AnimationIds.KnockdownAirflop)) {
                            // already in the air
                            
                            CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownAirflopTossed), WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                        else {
                            CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownGround), WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                    }
                    else {
                        CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownGround), WrapMode.ClampForever, 1.0f, 0.0f);
                    }

                    // Temporary fallback if everything else should fail
                } else {
                    CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownGround), WrapMode.ClampForever, 1.0f, 0.0f);
                }
            } else if((attackParams.mDamageFlags & (uint)damageParams.kDamageFlagStrongAttack) > 0) {
                if((attackParams.mDamageFlags & (uint)damageParams.kDamageFlagNormalAttack) > 0) {
                    // Sword Swing (heavy side attack)

                    CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.ClampForever, 1.0f, 0.0f);
                } else if((attackParams.mDamageFlags & (uint)damageParams.kDamageFlagStrongAttack) > 0) {
                    // Sword Thrust (heavy up attack)

                    if((attackParams.mDamageFlags & (uint)damageParams.kDamageFlagAerialAttack) > 0) {
                        // Compares the damage amount itself, not health: an aerial thrust with 0
                        // damage gives a tossed knockdown, while any positive damage gives an
                        // airflop.
                        if(attackParams.mDamageAmount < float.Epsilon) {
                            // still has health (don't die)
                            CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                        else {                            
                            CrossFadeAnimation(AnimationIds.KnockdownAirflop, WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                    }
                    else if((attackParams.mDamageFlags & (uint)damageParams.kDamageFlagUpAttack) > 0) {
                        // Hit with laucher
                        
                        CrossFadeAnimation(AnimationIds.KnockdownAirflop, WrapMode.ClampForever, 1.0f, 0.0f);
                    }
                    else if(CurrentAnimationId() == AnimationIds.KnockdownAirflop) {
                        CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownAirflopTossed), WrapMode.ClampForever, 1.0f, 0.0f);
                    }
                    else {
                        CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownGround), WrapMode.ClampForever, 1.0f, 0.0f);
                    }
                } else {
                    CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.ClampForever, 1.0f, 0.0f);
                }
            }

            // Fire code overrides
            if((attackParams.mDamageFlags & (uint)damageParams.kDamageFlagFireAttack) > 0) {
                // Fire and electricity effects are added on top of whatever reaction was picked
                // above, and both can play on one hit.
                Controller.EffectManager.Emit(EffectIds.FireHit, false);
            }

            // Electricity code overrides
            if((attackParams.mDamageFlags & (uint)damageParams.kDamageFlagElectricityAttack) > 0) {
                Controller.EffectManager.Emit(EffectIds.ElectricityHit, false);
            }
        }
        /// <summary>
        /// Every special hit gives a tossed knockdown, with the critical-hit sound used for all of
        /// them.
        /// </summary>
        protected override void ProcessStormSpecial() {
            damageParams attackParams = mPerception.Knowledge.DamageParams;
            Controller.LastDamage = attackParams;
            Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            Controller.ReduceHealth(attackParams.mDamageAmount, attackParams.mDamageFlags);
            Controller.EffectManager.Emit(EffectIds.Blood, false);
            Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

            // Plays no matter how much health is left; OnAnimationEnd decides death or recovery
            // when the knockdown ends.
            CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.ClampForever, 1.0f, 0.0f);
        }
        /// <summary>
        /// Same handling as the storm special, plus the fire effect at the end.
        /// </summary>
        protected override void ProcessFireSpecial() {
            damageParams attackParams = mPerception.Knowledge.DamageParams;
            Controller.LastDamage = attackParams;
            Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            Controller.ReduceHealth(attackParams.mDamageAmount, attackParams.mDamageFlags);
            Controller.EffectManager.Emit(EffectIds.Blood, false);
            Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
            
            CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.ClampForever, 1.0f, 0.0f);
            
            Controller.EffectManager.Emit(EffectIds.FireHit, false);
        }
        /// <summary>
        /// Applies damage once at the start; returning true is the value the base action receives
        /// from this start handler.
        /// </summary>
        protected override bool OnElectricitySpecialStart() {
            damageParams attackParams = mPerception.Knowledge.DamageParams;
            Controller.LastDamage = attackParams;
            Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            Controller.ReduceHealth(attackParams.mDamageAmount, attackParams.mDamageFlags);
            Controller.EffectManager.Emit(EffectIds.Blood, false);
            Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
            
            CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.ClampForever, 1.0f, 0.0f);
            
            // Started with true as the second argument and paired with the Stop call in
            // OnElectricitySpecialEnd.
            Controller.EffectManager.Emit(EffectIds.ElectricityHit, true);

            return true;
        }
        /// <summary>
        /// Stops only the electricity effect; health and animation are left alone.
        /// </summary>
        protected override void OnElectricitySpecialEnd() {
            Controller.EffectManager.Stop(EffectIds.ElectricityHit, false);
        }
        /// <summary>
        /// Same handling as the storm special, written with explicit this qualifiers.
        /// </summary>
        protected override void ProcessEchoWakeSpecial() {
            damageParams attackParams = mPerception.Knowledge.DamageParams;
            this.Controller.LastDamage = attackParams;
            this.Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            this.Controller.ReduceHealth(attackParams.mDamageAmount, attackParams.mDamageFlags);
            this.Controller.EffectManager.Emit(EffectIds.Blood, false);
            Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
            
            CrossFadeAnimation(this.Controller.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.ClampForever, 1.0f, 0.0f);
        }
        /// <summary>
        /// Unlike the other specials, applies no damage and sets no LastDamage; it only faces the
        /// target and starts the freeze effect and sound.
        /// </summary>
        protected override bool OnPetriFreezeSpecialStart() {
            
            // special (petri freeze frame)
            
            Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            // Started with true and stopped with true in OnPetriFreezeSpecialEnd.
            Controller.EffectManager.Emit(EffectIds.PetriFreeze, true);
            Controller.AudioManager.PlayRandomSoundEffect(SoundEffectBags.PetriFreeze);
            
            return true;
        }
        /// <summary>
        /// Ends the freeze by stopping its effect, then plays the shatter effect and sound once.
        /// </summary>
        protected override void OnPetriFreezeSpecialEnd() {
            Controller.EffectManager.Stop(EffectIds.PetriFreeze, true);
            // Shatter is emitted with false, like the other one-off hit effects.
            Controller.EffectManager.Emit(EffectIds.PetriShatter, false);
            Controller.AudioManager.PlayRandomSoundEffect(SoundEffectBags.PetriShatter);
        }
        /// <summary>
        /// Chains the reaction: each knockdown clip goes into its death or recover clip depending
        /// on health, and any other clip ending (flinch, recover or death) finishes the action. For
        /// example, KnockdownGround ending at 0 health plays DeathKnockdownGround, and when that
        /// clip ends the last branch marks Knowledge.Dead and reports success.
        /// </summary>
        protected override void OnAnimationEnd(string animationId) {
            // Runs on every clip end while dead, before the clip switch, so the body stops
            // colliding through the whole death chain.
            if(Controller.Health <= 0.0f) {
                // disable collider, so he doesn't slide around during death knockdown
                Controller.CharacterController.enabled = false;
            }

            // Randomized recovery time anim times
            // RecoverKnockdownTime range, 0.8...1.2 seconds
            float recoveryTime = Controller.RandomGenerator.Range(0.8f, 1.2f);

            // AIRFLOP(+ ground)
            if(animationId == AnimationIds.KnockdownAirflop) {
                // The health check happens when the knockdown ends, so a hit that brings health to
                // 0 mid-airflop still ends in the death clip.
                if(Controller.Health <= 0) {
                    CrossFadeAnimation(AnimationIds.DeathKnockdownAirflop, WrapMode.ClampForever, recoveryTime, 0.0f);
                }
                else {
                    CrossFadeAnimation(AnimationIds.RecoverKnockdownAirflop, WrapMode.ClampForever, recoveryTime, 0.0f);
                }
            } 
            // GROUND
            else if(animationId == AnimationIds.KnockdownGround) {
                if(Controller.Health <= 0) {
                    CrossFadeAnimation(AnimationIds.DeathKnockdownGround, WrapMode.ClampForever, recoveryTime, 0.0f);
                }
                else {
                    CrossFadeAnimation(AnimationIds.RecoverKnockdownGround, WrapMode.ClampForever, recoveryTime, 0.0f);
                }
            } 
            // GROUND (with weapon)
            else if(animationId == AnimationIds.KnockdownGroundWeapon) {
                if(Controller.Health <= 0) {
                    CrossFadeAnimation(AnimationIds.DeathKnockdownGroundWeapon, WrapMode.ClampForever, recoveryTime, 0.0f);
                }
                else {
                    CrossFadeAnimation(AnimationIds.RecoverKnockdownGroundWeapon, WrapMode.ClampForever, recoveryTime, 0.0f);
                }
            } 
            // TOSSED
            else if(animationId == AnimationIds.KnockdownTossed || animationId == AnimationIds.KnockdownAirflopTossed) {
                // Both the tossed and the airflop-tossed knockdowns share the tossed death and
                // recover clips.
                if(Controller.Health <= 0) {
                    CrossFadeAnimation(AnimationIds.DeathKnockdownTossed, WrapMode.ClampForever, recoveryTime, 0.0f);
                }
                else {
                    CrossFadeAnimation(AnimationIds.RecoverKnockdownTossed, WrapMode.ClampForever, recoveryTime, 0.0f);
                }
            }
            // TOSSED (with weapon)
            else if(animationId == AnimationIds.KnockdownTossedWeapon || animationId == AnimationIds.KnockdownAirflopTossedWeapon) {
                if(Controller.Health <= 0) {
                    CrossFadeAnimation(AnimationIds.DeathKnockdownTossedWeapon, WrapMode.ClampForever, recoveryTime, 0.0f);
                }
                else {
                    CrossFadeAnimation(AnimationIds.RecoverKnockdownTossedWeapon, WrapMode.ClampForever, recoveryTime, 0.0f);
                }
            }
            else {
                // Reached for the end of any clip not listed above, which includes the recover and
                // death clips.
                if(Controller.Health <= 0) {
                    // Dead is only set here, after the death clip has played out, not when health
                    // first reaches 0.
                    mPerception.Knowledge.Dead = true;
                }
                // The hit action succeeds here whether the monk recovered or died.
                Status = eStatus.kSuccess;
            }
        }
    }
    /// <summary>
    /// Death behaviour that calls the controller's Die with both flags true on entry.
    /// </summary>
    public sealed class MonkDeathAction : DeathAction {
        public const string mId = "MonkDeathAction";
        public MonkDeathAction(enemyController controller)
        : base(controller) {
        }
        public override string GetId() {
            return mId;
        }
        public override void Enter() {
            base.Enter();
            Controller.Die(true, true);
        }
    }
    /// <summary>
    /// Starts at full health and marks the controller as a weak enemy type.
    /// </summary>
    protected override void OnAwake() {
        // Health is set here and not in OnReset, which only defers to the base.
        Health = MaxHealth;
        mType = enemyController.EnemyType.Weak;
    }
    protected override void OnReset() {
        base.OnReset();
    }
    /// <summary>
    /// Called when the weapon's collider touches something; turns the contact into a DamageMessage
    /// sent up the touched object's hierarchy.
    /// </summary>
    public void WeaponDamageMessage(Collider collider) {
        // we don't want to damage our self
        if(collider == DamageCollider) {
            return;
        }
        // only hit players or enemies of different species
        if(collider.CompareTag("Player") || mPerceptionController.Knowledge.TargetSameSpecies == true) {
            // Reached for a Player-tagged collider, or for any collider at all while the perceived
            // target is of the same species.
            damageParams damageParams = new damageParams();
            damageParams.mDamageAmount = AttackDamage;
            // The damage carries only the normal-attack flag.
            damageParams.mDamageFlags = (uint)damageParams.kDamageFlagNormalAttack | (uint)damageParams.kDamageFlagNormalAttack;
            damageParams.mDamageDirection = ModelTransform.forward;
            // DontRequireReceiver means a touched object with no DamageMessage handler up its
            // hierarchy is ignored without an error.
            collider.gameObject.SendMessageUpwards("DamageMessage", damageParams, SendMessageOptions.DontRequireReceiver);
        }
    }
    /// <summary>
    /// Both buff handlers play the first Buff sound once and then their own power-up effect.
    /// </summary>
    protected override void OnArmorBuffApplied() {
        mAudioManager.PlayOneShot(SoundEffectBags.Buff[0]);
        mEffectManager.Emit(EffectIds.ArmorBuffUp, false);
    }
    protected override void OnAttackBuffApplied() {
        mAudioManager.PlayOneShot(SoundEffectBags.Buff[0]);
        mEffectManager.Emit(EffectIds.AttackBuffUp, false);
    }
}
