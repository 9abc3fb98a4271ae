/*
 * Runs a boss enemy on top of the ground-enemy base controller. It keeps a clamped stamina value,
 * and every change to it recolours a buff effect and scales the emission of a "Charged" particle
 * effect. Nested action classes plug animations and movement into behaviour-tree states. Attack
 * actions cost 10 stamina when they exit after reaching readiness, and the recharge action walks
 * to a tagged object and refills stamina at 20 per second. Hit and stunned actions lower health
 * and raise QTE, dead or stunned events through the perception controller's EventsDictionary. The
 * QTE action hands off to a QuickTimeEventManager, whose failure callback restores some health and
 * all stamina.
 */
using System;

using UnityEngine;

[RequireComponent(typeof(WarlordFroreAIController))]
[RequireComponent(typeof(CharacterController))]
public class WarlordFroreController : enemyGroundController
{
    /// <summary>
    /// Upper bound for the Stamina clamp and the divisor of the stamina ratio in ApplyStaminaBuff,
    /// so it must be positive; at zero the float division yields NaN or infinity.
    /// </summary>
    public float MaxStamina = 100.0f;
    /// <summary>
    /// Backing store for Stamina; write through the property so the clamp and the buff refresh both
    /// run.
    /// </summary>
    private float mStamina;
    /// <summary>
    /// Filled the first time ApplyStaminaBuff finds the "Charged" effect. While that effect is
    /// missing it stays null and the lookup is retried on every stamina change.
    /// </summary>
    private ParticleSystem[] mChargedParticleSystems = null;
    /// <summary>
    /// Emission rates captured at lookup time, parallel to mChargedParticleSystems by index, and
    /// used as the full-stamina baseline for scaling.
    /// </summary>
    private float[] mChargedParticleSystemsStartEmissionRate = null;

    public float Stamina
    {
        get
        {
            return mStamina;
        }
        set
        {
            // Clamping keeps the value in [0, MaxStamina]. With MaxStamina 100, subtracting 10
            // from 5 stores 0, and adding 20 to 95 stores 100, which makes the exact equality
            // checks against MaxStamina elsewhere reachable.
            mStamina = Mathf.Clamp(value, 0.0f, MaxStamina);

            // Runs on every assignment, even when the stored value does not change, so each set
            // restarts the buff effect.
            ApplyStaminaBuff();
        }
    }

    protected override void OnAwake()
    {
        Health = MaxHealth;
        // Assigning through the property runs ApplyStaminaBuff, so the buff effect controller and
        // effect manager it uses must already be usable when OnAwake runs.
        Stamina = MaxStamina;

        this.mType = enemyController.EnemyType.Boss;
    }

    protected override void OnStart()
    {
        base.OnStart();

        // Hands the AI component the target only after base start-up has run.
        mAIController.SetTarget(this.mTargetGo);
    }

    protected override void OnEnableAI()
    {
        // Unity's bool conversion is false for a missing or destroyed component, so enabling is
        // skipped in that case.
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
    /// Restores the AI target and refills stamina, which also resets the buff colour and particle
    /// emission to their full-stamina state.
    /// </summary>
    protected override void OnReset()
    {
        base.OnReset();

        if (mAIController)
        {
            mAIController.SetTarget(mTargetGo);
        }

        Stamina = MaxStamina;
    }

    #region COLLISION MESSAGE
    /// <summary>
    /// Called with a collider the weapon touched. The boss's own DamageCollider is skipped so the
    /// weapon cannot damage its owner. SendMessageUpwards lets a DamageMessage handler on the
    /// collider's object or on any parent receive the hit, and DontRequireReceiver keeps colliders
    /// without a handler from logging an error.
    /// </summary>
    public void WeaponDamageMessage(Collider collider)
    {
        if (collider.transform != this.DamageCollider.transform)
        {
            damageParams inParams = new damageParams();
            inParams.mDamageAmount = this.AttackDamage;
            inParams.mDamageFlags = damageParams.kDamageFlagNormalAttack;
            // The hit direction is the model's facing, not the direction from the boss to the
            // victim.
            inParams.mDamageDirection = this.ModelTransform.forward;

            collider.gameObject.SendMessageUpwards("DamageMessage", inParams, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void WeaponCollisionMessage(Collider collider)
    {
    }
    #endregion

    /// <summary>
    /// Reparents the given transform directly under this controller's root transform.
    /// </summary>
    private void ConnectToTopParentMessage(Transform child)
    {
        child.parent = this.transform;
    }

    #region BONE METHODS
    /// <summary>
    /// Looks up the camera attach point by child path; the path is the same string as
    /// BoneNames.CameraAttach. When the child is missing it logs an error and returns null, so
    /// callers must handle null.
    /// </summary>
    public override Transform GetCameraAttachableTransform()
    {
        Transform result = this.transform.FindChild("WarlordFrore/WF:PelvisCamAttach");

        if (result == null)
        {
            Debug.LogError("WarlordFrore/WF:PelvisCamAttach not found!");
        }

        return result;
    }
    #endregion

    /// <summary>
    /// Derives ratio = Stamina / MaxStamina. At 40 of 100 the ratio is 0.4, so the buff colour sits
    /// 40% of the way from black to the green buffColor. A particle system whose baseline emission
    /// is 25 then emits at 10.
    /// </summary>
    private void ApplyStaminaBuff()
    {
        Color buffColor = new Color(0.35f, 1f, 0.42f);
        float ratio = this.Stamina / this.MaxStamina;

        this.mBuffEffectController.StartEffect(0f, Color.Lerp(Color.black, buffColor, ratio), 0.5f, 1f);

        // Enable charge particle effect if not done so already.
        // Scale charge effect based on remaining stamina.
        if (this.mChargedParticleSystems == null)
        {
            // Looked up only while the cache is null. Once the effect is found, later calls reuse
            // the cached systems.
            GameObject chargedEffect = this.mEffectManager.GetEffectGo("Charged");

            if (chargedEffect)
            {
                this.mChargedParticleSystems = chargedEffect.GetComponentsInChildren<ParticleSystem>();
                this.mChargedParticleSystemsStartEmissionRate = new float[this.mChargedParticleSystems.Length];

                for(int i=0; i<this.mChargedParticleSystems.Length; ++i)
                {
                    this.mChargedParticleSystemsStartEmissionRate[i] = this.mChargedParticleSystems[i].emissionRate;
                }
            }
        }

        // Scaling always starts from the stored baseline, not the current rate, so repeated calls
        // do not compound. Two calls at ratio 0.5 with a baseline of 25 both give 12.5, not 6.25.
        if (this.mChargedParticleSystems != null)
        {
            for(int i=0; i<this.mChargedParticleSystems.Length; ++i)
            {
                this.mChargedParticleSystems[i].emissionRate = this.mChargedParticleSystemsStartEmissionRate[i] * ratio;
            }
        }
    }

    #region SOUND EFFECTS
    /// <summary>
    /// Sound name lists for random playback. Walk, Death and Attack are empty; of these bags, only
    /// Hurt is played by the actions shown here.
    /// </summary>
    public static class SoundEffectBags
    {
        public static string[] Walk = new string[] { };

        public static string[] Death = new string[] { };

        public static string[] Hurt = new string[] { "sfx_boss_fleshhit1",
                                                     "sfx_boss_fleshhit2",
                                                     "sfx_boss_fleshhit3" };

        public static string[] Taunt = new string[] { "sfx_boss_scream" };

        public static string[] Attack = new string[] { };
    }
    #endregion

    #region IDLE ACTION
    /// <summary>
    /// Boss idle state that hands the base idle action its two idle animations.
    /// </summary>
    public class WarlordFroreIdleAction : enemyController.IdleAction
    {
        /// <summary>
        /// Hides the base mId; GetId returns this value, so the behaviour tree sees this subclass's
        /// own id.
        /// </summary>
        public new const string mId = "WarlordFroreIdleAction";

        public WarlordFroreIdleAction(enemyController controller) : base(controller)
        {
            this.SetIdleAnimations(new string[] { "IDLE", "IDLE_LAUGH" });
        }

        public override string GetId()
        {
            return mId;
        }
    }
    #endregion

    #region TAUNT ACTION
    /// <summary>
    /// Boss taunt state with a single taunt animation.
    /// </summary>
    public class WarlordFroreTauntAction : enemyController.TauntAction
    {
        public new const string mId = "WarlordFroreTauntAction";

        public WarlordFroreTauntAction(enemyController controller) : base(controller)
        {
            this.SetTauntAnimations(new string[] { "TAUNT" });
        }

        public override string GetId()
        {
            return mId;
        }
    }
    #endregion

    #region TURN TOWARDS TARGET ACTION
    /// <summary>
    /// Boss turning state that uses the sidestep animations for left and right turns.
    /// </summary>
    public class WarlordFroreTurnTowardsTargetAction : enemyController.TurnTowardsTargetAction
    {
        public new const string mId = "WarlordFroreTurnTowardsTargetAction";

        public WarlordFroreTurnTowardsTargetAction(enemyController controller) : base(controller)
        {
            this.SetTurnAnimations("SIDESTEP_L", "SIDESTEP_R");
        }

        public override string GetId()
        {
            return mId;
        }
    }
    #endregion

    #region RETREAT AWAY FROM TARGET ACTION
    /// <summary>
    /// Retreat state that keeps looking at the target while stepping away. It loops the walk
    /// animation, succeeds on arrival at the goal and fails when the navigator reports it is stuck.
    /// </summary>
    public class WarlordFroreRetreatAwayFrameTargetAction : enemyGroundController.RetreatAwayFromTargetAction
    {
        public new const string mId = "WarlordFroreRetreatAwayFrameTargetAction";

        public WarlordFroreRetreatAwayFrameTargetAction(enemyController controller) : base(controller)
        {
            this.mLookAtTarget = true;
        }

        public override string GetId()
        {
            return mId;
        }

        public override void Enter()
        {
            base.Enter();

            // Passes -1 as the third argument, where the approach action passes 1 for the same
            // animation.
            this.CrossFadeAnimation("WALK", WrapMode.Loop, -1f);
        }

        protected override void OnMove(Vector3 direction)
        {
            this.Controller.GoalSpeed = this.Controller.mWalkSpeed;

            Vector3 delta = this.mGoalPosition - this.Controller.GetPosition();
            // The distance to the goal sets the move scale within [1, 3]: 0.4 away gives 1, 2.5
            // gives 2.5 and 7 gives 3.
            float scale = Mathf.Clamp(delta.magnitude, 1f, 3f);
            this.Controller.Move(direction, scale);
        }

        protected override void OnArrivedAtGoal()
        {
            this.Status = Talvavan.BehaviorTree.eStatus.kSuccess;
        }

        protected override void OnStuck()
        {
            this.Status = Talvavan.BehaviorTree.eStatus.kFailure;
        }
    }
    #endregion

    #region APPROACH TARGET ACTION
    /// <summary>
    /// Approach state that loops the walk animation, succeeds on arrival and fails when stuck.
    /// </summary>
    public class WarlordFroreApproachTargetAction : enemyGroundController.ApproachTargetAction
    {
        public new const string mId = "WarlordFroreApproachTargetAction";

        public WarlordFroreApproachTargetAction(enemyController controller)
            : base(controller)
        {

        }

        public override string GetId()
        {
            return mId;
        }

        public override void Enter()
        {
            base.Enter();

            this.CrossFadeAnimation("WALK", WrapMode.Loop, 1f);
        }

        protected override void OnMove(Vector3 direction)
        {
            this.Controller.GoalSpeed = this.Controller.mWalkSpeed;

            Vector3 delta = this.mCurrentGoalPosition - this.Controller.GetPosition();
            float scale = Mathf.Clamp(delta.magnitude, 1f, 3f);
            // Moves along the controller's current facing from GetDirection, not along the
            // direction argument, so steering depends on whatever turns the controller; the scale
            // is clamped to [1, 3] as in the retreat.
            this.Controller.Move(this.Controller.GetDirection(), scale);
        }

        protected override void OnArrivedAtGoal()
        {
            this.Status = Talvavan.BehaviorTree.eStatus.kSuccess;
        }

        protected override void OnStuck()
        {
            this.Status = Talvavan.BehaviorTree.eStatus.kFailure;
        }
    }
    #endregion

    #region BUFF ACTION
    /// <summary>
    /// Shows the buff effect for as long as this action runs: it starts on Enter with a long
    /// duration and stops on Exit.
    /// </summary>
    public class WarlordFroreBuffInvulnerableAction : enemyController.BuffAction
    {
        public new const string mId = "WarlordFroreBuffInvulnerableAction";

        public WarlordFroreBuffInvulnerableAction(enemyController controller) : base(controller)
        {
        
        }

        public override string GetId()
        {
            return mId;
        }

        public override void Enter()
        {
            base.Enter();

            this.mEnemyBuffEffectController.StartEffect(9999f, this.mEnemyBuffEffectController.mEffectColor, 0.5f, 1.5f);
        }

        public override void Exit()
        {
            // The effect stops before base Exit runs.
            this.mEnemyBuffEffectController.StopEffect();

            base.Exit();
        }
    }
    #endregion

    #region ATTACK ACTIONS
    /// <summary>
    /// Shared base for every boss attack. Subclasses set OnReadyToAttack to a method that plays
    /// their attack animation; setting ReadyToAttack to true fires it. Exit charges stamina only
    /// when readiness was reached.
    /// </summary>
    public abstract class WarlordFroreAttackAction : enemyGroundController.AttackAction
    {
        protected ReadyToAttackCallback OnReadyToAttack;
        private bool mReadyToAttack = false;
        /// <summary>
        /// Bit mask for the "Enemy Wall" layer, combined with the clear-view mask when clamping
        /// attack positions.
        /// </summary>
        private int mEnemyWallLayerMask = 1 << LayerMask.NameToLayer("Enemy Wall");

        /// <summary>
        /// Setting true invokes the callback each time, even if the flag was already true, so
        /// subclasses set it once per attack. Setting false never invokes it.
        /// </summary>
        protected bool ReadyToAttack
        {
            get
            {
                return this.mReadyToAttack;
            }
            set
            {
                this.mReadyToAttack = value;

                if (value && this.OnReadyToAttack != null)
                {
                    this.OnReadyToAttack();
                }
            }
        }

        public WarlordFroreAttackAction(enemyController controller)
            : base(controller)
        {

        }

        public delegate void ReadyToAttackCallback();

        public override void Enter()
        {
            base.Enter();

            // Resets the flag through the field, not the property, so entering never fires the
            // attack callback.
            this.mReadyToAttack = false;
        }

        public override void Exit()
        {
            // An attack costs 10 stamina only when it got as far as attacking. From 100 it leaves
            // 90; from 5 the setter clamps to 0. The setter also refreshes the buff.
            if (this.mReadyToAttack)
            {
                var controller = this.eq as WarlordFroreController;
                controller.Stamina -= 10f;
                this.mReadyToAttack = false;
            }

            base.Exit();
        }

        /// <summary>
        /// Picks a random direction within [minAngle, maxAngle] around the reverse of the target
        /// direction, then a random distance in [minDistance, maxDistance], and offsets the target
        /// position by that amount.
        /// </summary>
        protected Vector3 GetRandomAttackPosition(float minAngle, float maxAngle, float minDistance, float maxDistance)
        {
            Vector3 randomAttackDirection = this.Controller.GetRandomDirection(-this.mPerception.Knowledge.TargetDirection, minAngle, maxAngle);
            float randomAttackDistance = this.Controller.RandomGenerator.Range(minDistance, maxDistance);
            Vector3 randomAttackPosition = this.mPerception.Knowledge.TargetPosition + randomAttackDirection * randomAttackDistance;

            // Check with a linecast whether any point along the line hits a wall. If so, use the hit point, else keep the random attack position.
            RaycastHit hit;
            // The line runs from the pelvis to the candidate point. On a hit with clear-view or
            // enemy-wall geometry, the point moves back to the hit, pushed out along the surface
            // normal by the capsule radius so the capsule does not end up inside the wall.
            if (Physics.Linecast(this.Controller.PelvisTransform.position, randomAttackPosition, out hit, this.mClearViewLayerMask | this.mEnemyWallLayerMask))
            {
                randomAttackPosition = hit.point + hit.normal * this.Controller.CharacterController.radius;
            }

            return randomAttackPosition;
        }
    }

    /// <summary>
    /// Short-range attack: walks straight at the target each frame until it is within short attack
    /// distance, then marks itself ready, which starts the attack animation.
    /// </summary>
    public abstract class AttackShortAction : WarlordFroreAttackAction
    {
        public AttackShortAction(enemyController controller)
            : base(controller)
        {

        }

        public override void Enter()
        {
            base.Enter();

            // When base Enter has already ended the action, the walk animation is skipped.
            if (this.Status != Talvavan.BehaviorTree.eStatus.kRunning)
            {
                return;
            }

            this.CrossFadeAnimation("WALK", WrapMode.Loop, 1f);
        }

        public override void Update()
        {
            base.Update();

            if (!this.ReadyToAttack)
            {
                // Assumes the perception is a BossPerceptionController; with any other type the
                // cast yields null and the next call throws.
                BossPerceptionController perceptionController = this.mPerception as BossPerceptionController;
                if (perceptionController.IsTargetWithinShortAttackDistance())
                {
                    this.ReadyToAttack = true;
                }
                else
                {
                    this.Controller.TurnTowardsDirection(this.mPerception.Knowledge.TargetDirection);

                    this.Controller.GoalSpeed = this.Controller.mWalkSpeed;
                    // The target distance itself is passed as the move scale.
                    this.Controller.Move(this.mPerception.Knowledge.TargetDirection, this.mPerception.Knowledge.TargetDistance);
                }
            }
        }
    }

    /// <summary>
    /// Mid-range attack: attacks at once if the target is within mid distance. Otherwise it
    /// navigates to a random point between short and mid distance from the target, then attacks.
    /// </summary>
    public abstract class AttackMidAction : WarlordFroreAttackAction
    {
        public AttackMidAction(enemyController controller)
            : base(controller)
        {

        }

        private Vector3 mAttackPosition = Vector3.zero;

        public override void Enter()
        {
            base.Enter();

            if (this.Status != Talvavan.BehaviorTree.eStatus.kRunning)
            {
                // When base Enter has already ended the action, no position is picked and no path
                // is requested.
                return;
            }

            BossPerceptionController perceptionController = this.mPerception as BossPerceptionController;
            if (perceptionController.IsTargetWithinMidAttackDistance())
            {
                this.ReadyToAttack = true;
            }
            else
            {
                this.mAttackPosition = GetRandomAttackPosition(-45f, 45f, perceptionController.mShortAttackDistance, perceptionController.mMidAttackDistance);

                this.Controller.RequestNavigatorTrackingPath(this.mAttackPosition, this.Controller.mWalkSpeed);

                // Walks only if the chosen point is nearer the target than the boss is now. With
                // the target 8 away (squared 64), a point 5 from the target (squared 25) is walked
                // to. If wall clamping left the point 9 away (81), the attack starts on the spot.
                if ((this.mAttackPosition - this.mPerception.Knowledge.TargetPosition).sqrMagnitude < this.mPerception.Knowledge.TargetDistanceSqrd)
                {
                    this.CrossFadeAnimation("WALK", WrapMode.Loop, 1f);
                }
                else
                {
                    this.ReadyToAttack = true;
                }
            }
        }

        public override void Update()
        {
            base.Update();

            if (!this.ReadyToAttack)
            {
                Vector3 direction;

                // Movement happens only on frames where the navigator supplies a steering
                // direction.
                if (this.Controller.UpdateNavigator(this.mAttackPosition, out direction))
                {
                    this.Controller.TurnTowardsDirection(direction);

                    this.Controller.GoalSpeed = this.Controller.mWalkSpeed;

                    Vector3 delta = this.mAttackPosition - this.Controller.GetPosition();
                    // The scale has a floor of 1 but no cap: 0.3 from the goal gives 1 and 6 gives
                    // 6.
                    float scale = Mathf.Max(delta.magnitude, 1f);
                    this.Controller.Move(this.Controller.GetDirection(), scale);
                }

                // Both a stuck navigator and arrival end the approach by attacking, so an attack
                // follows whichever way navigation ends.
                if (this.Controller.Navigator.IsStuck)
                {
                    this.ReadyToAttack = true;
                }

                if (this.Controller.Navigator.ArrivedAtGoal)
                {
                    this.ReadyToAttack = true;
                }
            }
        }
    }

    /// <summary>
    /// Long-range attack: like the mid-range attack, but the band runs from mid distance to
    /// mAttackDistance and the target test uses long attack distance.
    /// </summary>
    public abstract class AttackLongAction : WarlordFroreAttackAction
    {
        public AttackLongAction(enemyController controller)
            : base(controller)
        {

        }

        private Vector3 mAttackPosition = Vector3.zero;

        public override void Enter()
        {
            base.Enter();

            // Unlike the short and mid attacks, this forces the status to running instead of
            // returning early when base Enter ended the action.
            this.Status = Talvavan.BehaviorTree.eStatus.kRunning;

            BossPerceptionController perceptionController = this.mPerception as BossPerceptionController;

            if (perceptionController.IsTargetWithinLongAttackDistance())
            {
                this.ReadyToAttack = true;
            }
            else
            {
                this.mAttackPosition = GetRandomAttackPosition(-45f, 45f, perceptionController.mMidAttackDistance, perceptionController.mAttackDistance);

                this.Controller.RequestNavigatorTrackingPath(this.mAttackPosition, this.Controller.mWalkSpeed);

                if ((this.mAttackPosition - this.mPerception.Knowledge.TargetPosition).sqrMagnitude < this.mPerception.Knowledge.TargetDistanceSqrd)
                {
                    this.CrossFadeAnimation("WALK", WrapMode.Loop, 1f);
                }
                else
                {
                    this.ReadyToAttack = true;
                }
            }
        }

        public override void Update()
        {
            base.Update();

            if (!this.ReadyToAttack)
            {
                Vector3 direction;

                if (this.Controller.UpdateNavigator(this.mAttackPosition, out direction))
                {
                    this.Controller.TurnTowardsDirection(direction);

                    this.Controller.GoalSpeed = this.Controller.mWalkSpeed;

                    Vector3 delta = this.mAttackPosition - this.Controller.GetPosition();
                    float scale = Mathf.Max(delta.magnitude, 1f);
                    this.Controller.Move(this.Controller.GetDirection(), scale);
                }

                if (this.Controller.Navigator.IsStuck)
                {
                    this.ReadyToAttack = true;
                }

                if (this.Controller.Navigator.ArrivedAtGoal)
                {
                    this.ReadyToAttack = true;
                }
            }
        }
    }

    /// <summary>
    /// Floor stab: approaches like the short attack, then plays its animation once ready.
    /// </summary>
    public sealed class AttackFloorStabAction : AttackShortAction
    {
        public new const string mId = "AttackFloorStabAction";

        public AttackFloorStabAction(enemyController controller) : base(controller)
        {
            // Binding the callback in the constructor makes the animation start whenever
            // ReadyToAttack becomes true.
            this.OnReadyToAttack = Attack;
        }

        public override string GetId()
        {
            return mId;
        }

        private void Attack()
        {
            this.CrossFadeAnimation("ATTACK_FLOOR_STAB", WrapMode.ClampForever, 1f);
        }
    }

    /// <summary>
    /// Jump combo: approaches like the mid attack, and on every frame also lunges at the target
    /// with scale 10 until damage activates.
    /// </summary>
    public sealed class AttackJumpComboAction : AttackMidAction
    {
        public new const string mId = "AttackJumpComboAction";

        public AttackJumpComboAction(enemyController controller) : base(controller)
        {
            this.OnReadyToAttack = Attack;
        }

        public override string GetId()
        {
            return mId;
        }

        public override void Update()
        {
            // Base Update still navigates while not ready, so before the attack starts the lunge
            // below adds to that movement.
            base.Update();

            this.Controller.GoalSpeed = this.Controller.mWalkSpeed;

            const float scale = 10f;

            if (!this.mDamageActivated)
            {
                // Pushes back once the target is inside the capsule radius. With a radius of 0.5,
                // a target 0.3 away makes the boss move away from it, not through it.
                if (this.mPerception.Knowledge.TargetDistance > this.Controller.CharacterController.radius)
                {
                    this.Controller.Move(this.mPerception.Knowledge.TargetDirection, scale);
                }
                else
                {
                    this.Controller.Move(-this.mPerception.Knowledge.TargetDirection, scale);
                }
            }
        }

        private void Attack()
        {
            this.CrossFadeAnimation("ATTACK_JUMP_COMBO", WrapMode.ClampForever, 1f);
        }
    }

    /// <summary>
    /// Swipe combo: approaches like the mid attack, then plays its swipe animation once ready.
    /// </summary>
    public sealed class AttackSwipeComboAction : AttackMidAction
    {
        public new const string mId = "AttackSwipeComboAction";

        public AttackSwipeComboAction(enemyController controller) : base(controller)
        {
            this.OnReadyToAttack = Attack;
        }

        public override string GetId()
        {
            return mId;
        }

        private void Attack()
        {
            this.CrossFadeAnimation("ATTACK_SWIPE_COMBO", WrapMode.ClampForever, 1f);
        }
    }

    /// <summary>
    /// Jump beam combo: approaches like the mid attack, then picks the left or right variant from
    /// where the target is.
    /// </summary>
    public sealed class AttackJumpBeamComboAction : AttackMidAction
    {
        public new const string mId = "AttackJumpBeamComboAction";

        public AttackJumpBeamComboAction(enemyController controller) : base(controller)
        {
            this.OnReadyToAttack = Attack;
        }

        public override string GetId()
        {
            return mId;
        }

        private void Attack()
        {
            // In Unity's left-handed coordinates, a positive y in the cross product of facing and
            // target direction means the target is on the right. A y of 0, with the target
            // straight ahead or behind, falls to the left variant.
            var cross = Vector3.Cross(this.Controller.GetDirection(), this.mPerception.Knowledge.TargetDirection);

            if (cross.y > 0f)
            {
                this.CrossFadeAnimation("ATTACK_JUMP_BEAM_COMBO_RIGHT", WrapMode.ClampForever, 1f);
            }
            else
            {
                this.CrossFadeAnimation("ATTACK_JUMP_BEAM_COMBO_LEFT", WrapMode.ClampForever, 1f);
            }
        }
    }

    /// <summary>
    /// Beam attack: approaches like the long attack, then picks the left or right beam by the same
    /// cross-product side test.
    /// </summary>
    public sealed class AttackBeamAction : AttackLongAction
    {
        public new const string mId = "AttackBeamAction";

        public AttackBeamAction(enemyController controller)
            : base(controller)
        {
            this.OnReadyToAttack = Attack;
        }

        public override string GetId()
        {
            return mId;
        }

        private void Attack()
        {
            var cross = Vector3.Cross(this.Controller.GetDirection(), this.mPerception.Knowledge.TargetDirection);

            if (cross.y > 0f)
            {
                this.CrossFadeAnimation("ATTACK_BEAM_RIGHT", WrapMode.ClampForever, 1f);
            }
            else
            {
                this.CrossFadeAnimation("ATTACK_BEAM_LEFT", WrapMode.ClampForever, 1f);
            }
        }
    }

    /// <summary>
    /// Short dash: no approach phase. Enter marks it ready at once, so the dash animation starts on
    /// entry and Exit charges the stamina cost.
    /// </summary>
    public sealed class AttackDashShortAction : WarlordFroreAttackAction
    {
        public new const string mId = "AttackDashShortAction";

        public AttackDashShortAction(enemyController controller)
            : base(controller)
        {
            this.OnReadyToAttack = Attack;
        }

        public override string GetId()
        {
            return mId;
        }

        public override void Enter()
        {
            base.Enter();

            if (this.Status != Talvavan.BehaviorTree.eStatus.kRunning)
            {
                return;
            }

            this.ReadyToAttack = true;
        }

        private void Attack()
        {
            this.CrossFadeAnimation("ATTACK_DASH_SHORT", WrapMode.ClampForever, 1f);
        }
    }

    /// <summary>
    /// Medium dash: ready on entry like the short dash, with the medium dash animation.
    /// </summary>
    public sealed class AttackDashMidAction : WarlordFroreAttackAction
    {
        public new const string mId = "AttackDashMidAction";

        public AttackDashMidAction(enemyController controller)
            : base(controller)
        {
            this.OnReadyToAttack = Attack;
        }

        public override string GetId()
        {
            return mId;
        }

        public override void Enter()
        {
            base.Enter();

            if (this.Status != Talvavan.BehaviorTree.eStatus.kRunning)
            {
                return;
            }

            this.ReadyToAttack = true;
        }

        private void Attack()
        {
            this.CrossFadeAnimation("ATTACK_DASH_MEDIUM", WrapMode.ClampForever, 1f);
        }
    }

    /// <summary>
    /// Long dash: ready on entry like the short dash, with the long dash animation.
    /// </summary>
    public sealed class AttackDashLongAction : WarlordFroreAttackAction
    {
        public new const string mId = "AttackDashLongAction";

        public AttackDashLongAction(enemyController controller)
            : base(controller)
        {
            this.OnReadyToAttack = Attack;
        }

        public override string GetId()
        {
            return mId;
        }

        public override void Enter()
        {
            base.Enter();

            if (this.Status != Talvavan.BehaviorTree.eStatus.kRunning)
            {
                return;
            }

            this.ReadyToAttack = true;
        }

        private void Attack()
        {
            this.CrossFadeAnimation("ATTACK_DASH_LONG", WrapMode.ClampForever, 1f);
        }
    }

    /// <summary>
    /// Air ground stab: ready on entry, then the same per-frame lunge toward the target at scale 10
    /// until damage activates.
    /// </summary>
    public sealed class AttackAirGroundStabAction : WarlordFroreAttackAction
    {
        public new const string mId = "AttackAirGroundStabAction";

        public AttackAirGroundStabAction(enemyController controller)
            : base(controller)
        {
            this.OnReadyToAttack = Attack;
        }

        public override string GetId()
        {
            return mId;
        }

        public override void Enter()
        {
            base.Enter();

            if (this.Status != Talvavan.BehaviorTree.eStatus.kRunning)
            {
                return;
            }

            this.ReadyToAttack = true;
        }

        public override void Update()
        {
            base.Update();
            
            this.Controller.GoalSpeed = this.Controller.mWalkSpeed;

            const float scale = 10f;

            if (!this.mDamageActivated)
            {
                // The same radius rule as the jump combo pushes the boss back when the target is
                // closer than the capsule radius.
                if (this.mPerception.Knowledge.TargetDistance > this.Controller.CharacterController.radius)
                {
                    this.Controller.Move(this.mPerception.Knowledge.TargetDirection, scale);
                }
                else
                {
                    this.Controller.Move(-this.mPerception.Knowledge.TargetDirection, scale);
                }
            }
        }

        public override void Exit()
        {
            base.Exit();
        }

        private void Attack()
        {
            this.CrossFadeAnimation("ATTACK_AIR_GROUND_STAB", WrapMode.ClampForever, 1f);
        }
    }
    #endregion

    #region RECHARGE ACTION
    /// <summary>
    /// Recharge state with phases keyed by the current animation. It walks tired to the object
    /// tagged "Boss Recharger", plays the charge start, loops the charge idle while adding stamina,
    /// then plays an end animation and succeeds when that finishes.
    /// </summary>
    public class WarlordFroreRechargeAction : enemyGroundController.GroundBaseAction
    {
        public new const string mId = "WarlordFroreRechargeAction";

        private GameObject mCauldronGo;
        private WarlordFroreController mController;
        /// <summary>
        /// At 20 per second, a full refill from 0 to 100 takes 5 seconds.
        /// </summary>
        private float mRechargeRateInSec = 20f;
        private Vector3 mGoalPosition = Vector3.zero;

        /// <summary>
        /// Bit mask for the "Wall" layer, used to stop the goal short of walls.
        /// </summary>
        private int mWallMask = 1 << LayerMask.NameToLayer("Wall");

        public WarlordFroreRechargeAction(enemyController controller) : base(controller)
        {
        
        }

        public override string GetId()
        {
            return mId;
        }

        public override void Enter()
        {
            base.Enter();

            // The tagged object is looked up once and cached. Enter later reads its position, so
            // the object must exist in the scene.
            if (this.mCauldronGo == null)
            {
                this.mCauldronGo = GameObject.FindGameObjectWithTag("Boss Recharger");

                if (this.mCauldronGo == null)
                {
                    Debug.LogError("Boss depends on cauldron recharge area! Verify that the cauldron gameobject has the Boss Recharger tag assigned to it.");
                }
            }

            this.mController = this.Controller as WarlordFroreController;

            // Already at full stamina, the action fails at once and no walk starts. The clamp in
            // the setter makes exact equality reachable.
            if (this.mController.Stamina == this.mController.MaxStamina)
            {
                this.Status = Talvavan.BehaviorTree.eStatus.kFailure;
                return;
            }

            // The goal is the object's position, or the first wall hit on the straight line toward
            // it.
            this.mGoalPosition = GetGoalPosition(this.Controller.GetPosition(), this.mCauldronGo.transform.position);
            this.Controller.RequestNavigatorStaticPath(this.mGoalPosition, this.Controller.CharacterController.radius * 1.5f);
            this.CrossFadeAnimation("TIRED_WALK", WrapMode.Loop, 1f);
        }

        public override void Update()
        {
            base.Update();

            // The current animation id serves as the phase: walking while TIRED_WALK plays,
            // refilling while CAULDRON_CHARGE_IDLE plays, and only waiting for OnAnimationEnd in
            // the start and end phases.
            if (this.CurrentAnimationId() == "TIRED_WALK")
            {
                Vector3 direction;

                if (this.Controller.UpdateNavigator(this.mGoalPosition, out direction))
                {
                    this.Controller.GoalSpeed = this.Controller.mWalkSpeed;
                    this.Controller.TurnTowardsDirection(direction);
                    this.Controller.Move(direction, 1f);
                }

                // Arrival switches to the charge start animation, which also ends the walking
                // phase because the animation id changes.
                if (this.Controller.Navigator.ArrivedAtGoal)
                {
                    this.CrossFadeAnimation("CAULDRON_CHARGE_START", WrapMode.ClampForever, 1f);
                }

                if (this.Controller.Navigator.IsStuck)
                {
                    this.Status = Talvavan.BehaviorTree.eStatus.kFailure;
                }
            }
            else if (this.CurrentAnimationId() == "CAULDRON_CHARGE_IDLE")
            {
                this.Controller.TurnTowardsTarget(this.mCauldronGo.transform.position);
                // Adds rate times frame time: at 60 frames per second about 0.33 stamina per
                // frame. The clamp lands exactly on MaxStamina, which the next check needs.
                this.mController.Stamina += this.mRechargeRateInSec * Time.deltaTime;

                if (this.mController.Stamina == this.mController.MaxStamina)
                {
                    // Full health or not, the refill ends here; the perception's high-health test
                    // only chooses which end animation plays.
                    if (this.mPerception.IsHighHealth())
                    {
                        this.CrossFadeAnimation("CAULDRON_CHARGE_UP_END", WrapMode.ClampForever, 1f);
                    }
                    else
                    {
                        this.CrossFadeAnimation("CAULDRON_CHARGE_END_DAMAGE", WrapMode.ClampForever, 1f);
                    }
                }
            }
        }

        /// <summary>
        /// The end of CAULDRON_CHARGE_START moves to the looping idle. Any other animation ending,
        /// such as either charge end animation, completes the action with success.
        /// </summary>
        protected override void OnAnimationEnd(string animationId)
        {
            if (animationId == "CAULDRON_CHARGE_START")
            {
                this.CrossFadeAnimation("CAULDRON_CHARGE_IDLE", WrapMode.Loop, 1f);
            }
            else
            {
                this.Status = Talvavan.BehaviorTree.eStatus.kSuccess;
            }
        }

        /// <summary>
        /// Raycasts from the current position toward the desired one, limited to that distance and
        /// the Wall mask. With the object 10 away and a wall 6 along the line, the goal becomes the
        /// wall hit point; with no hit, it stays at the object's position.
        /// </summary>
        private Vector3 GetGoalPosition(Vector3 currentPosition, Vector3 desiredPosition)
        {
            float distance = (desiredPosition - currentPosition).magnitude;
            Vector3 direction = (desiredPosition - currentPosition).normalized;
            Vector3 goalPosition = desiredPosition;

            RaycastHit hit;
            if (Physics.Raycast(currentPosition, direction, out hit, distance, this.mWallMask))
            {
                goalPosition = hit.point;
            }

            return goalPosition;
        }
    }
    #endregion

    #region HIT ACTION
    /// <summary>
    /// Boss hit state. Standard hits cost health and may raise the QTE or dead event. Each spell
    /// type routes to a shared stun path that can also raise the stunned event.
    /// </summary>
    public class WarlordFroreHitAction : enemyController.HitAction
    {
        public new const string mId = "WarlordFroreHitAction";

        public WarlordFroreHitAction(enemyController controller) : base(controller)
        {

        }

        private damageParams mPrevParams;

        public override string GetId()
        {
            return mId;
        }

        /// <summary>
        /// Stores the damage, lowers health, emits blood and plays a random hurt sound. The QTE
        /// check comes first: with a threshold of 30, health 40 and a hit of 15, health drops to 25
        /// and the QTE event fires. Knowledge.Qte then keeps later hits from firing it again until
        /// the QTE action exits.
        /// </summary>
        protected override void ProcessStandardAttack()
        {
            damageParams dmgParams = this.mPerception.Knowledge.DamageParams;
            BossPerceptionController perceptionController = this.mPerception as BossPerceptionController;

            this.Controller.LastDamage = dmgParams;
            this.Controller.ReduceHealth(dmgParams.mDamageAmount, dmgParams.mDamageFlags);
            this.Controller.EffectManager.Emit("BloodSplatter", false);
            this.Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Hurt);

            // mTriggerQteOnDamage forces the QTE regardless of health, and the QTE branch wins
            // over the death flag when both apply.
            if ((this.Controller.Health <= perceptionController.mTriggerQteOnHealth && !perceptionController.Knowledge.Qte) || perceptionController.mTriggerQteOnDamage)
            {
                perceptionController.EventsDictionary["QteEvent"].Notify();
                perceptionController.Knowledge.Qte = true;
                this.Status = Talvavan.BehaviorTree.eStatus.kFailure;
            }
            else if (perceptionController.mTriggerDeathOnDamage)
            {
                perceptionController.EventsDictionary["DeadEvent"].Notify();
                perceptionController.Knowledge.Dead = true;
                this.Status = Talvavan.BehaviorTree.eStatus.kFailure;
            }
        }

        /// <summary>
        /// Storm spell causes boss to stunned.
        /// </summary>
        protected override void ProcessStormSpecial()
        {
            ProcessStunnedDamage();
        }

        /// <summary>
        /// Fire spell causes boss to stunned.
        /// </summary>
        protected override void ProcessFireSpecial()
        {
            ProcessStunnedDamage();
        }

        /// <summary>
        /// Electric spell causes boss to stunned.
        /// <returns>False, meaning the boss will not play a brief daze.</returns>
        /// </summary>
        protected override bool OnElectricitySpecialStart()
        {
            ProcessStunnedDamage();

            return false;
        }
        protected override void OnElectricitySpecialEnd() { }

        /// <summary>
        /// Echo Wake spell causes boss to stunned.
        /// </summary>
        protected override void ProcessEchoWakeSpecial()
        {
            ProcessStunnedDamage();
        }

        /// <summary>
        /// Petri freeze spell causes boss to stunned.
        /// <returns>False, meaning the boss will not pause/freeze.</returns>
        /// </summary>
        protected override bool OnPetriFreezeSpecialStart()
        {
            ProcessStunnedDamage();

            return false;
        }
        protected override void OnPetriFreezeSpecialEnd() { }
        

        /// <summary>
        /// Same bookkeeping as a standard hit but without the hurt sound. A third branch raises the
        /// stunned event when neither QTE nor death applies, so every call ends the hit action with
        /// failure.
        /// </summary>
        private void ProcessStunnedDamage()
        {
            damageParams dmgParams = this.mPerception.Knowledge.DamageParams;
            BossPerceptionController perceptionController = this.mPerception as BossPerceptionController;

            this.Controller.LastDamage = dmgParams;
            this.Controller.ReduceHealth(dmgParams.mDamageAmount, dmgParams.mDamageFlags);
            this.Controller.EffectManager.Emit("BloodSplatter", false);

            if ((this.Controller.Health <= perceptionController.mTriggerQteOnHealth && !perceptionController.Knowledge.Qte) || perceptionController.mTriggerQteOnDamage)
            {
                perceptionController.EventsDictionary["QteEvent"].Notify();
                perceptionController.Knowledge.Qte = true;
                this.Status = Talvavan.BehaviorTree.eStatus.kFailure;
            }
            else if (perceptionController.mTriggerDeathOnDamage)
            {
                perceptionController.EventsDictionary["DeadEvent"].Notify();
                perceptionController.Knowledge.Dead = true;
                this.Status = Talvavan.BehaviorTree.eStatus.kFailure;
            }
            else
            {
                perceptionController.EventsDictionary["StunnedEvent"].Notify();
                perceptionController.Knowledge.Stun = true;
                this.Status = Talvavan.BehaviorTree.eStatus.kFailure;
            }
        }
    }
    #endregion

    #region STUNNED ACTION
    /// <summary>
    /// Boss stunned state lasting 5 seconds. It loops the tired idle and shows the "stunned" effect
    /// from Enter until Exit.
    /// </summary>
    public class WarlordFroreStunnedAction : enemyController.StunnedAction
    {
        public new const string mId = "WarlordFroreStunnedAction";

        public WarlordFroreStunnedAction(enemyController controller) : base(controller)
        {
            this.DurationInSec = 5.0f;
        }

        public override string GetId()
        {
            return mId;
        }

        public override void Enter()
        {
            base.Enter();

            this.CrossFadeAnimation("TIRED_IDLE", WrapMode.Loop, 1f);

            this.Controller.EffectManager.Emit("stunned", true);
        }

        public override void Exit()
        {
            this.Controller.EffectManager.Stop("stunned", false);

            base.Exit();
        }

        /// <summary>
        /// Damage taken while stunned. Electric hits keep the tired idle loop, while other hits
        /// play TAKEDAMAGE once and OnAnimationEnd returns to the idle. The QTE and death checks
        /// match the hit action, with no stun branch.
        /// </summary>
        protected override void ProcessDamage()
        {
            base.ProcessDamage();

            damageParams dmgParams = this.mPerception.Knowledge.DamageParams;
            BossPerceptionController perceptionController = this.mPerception as BossPerceptionController;

            this.Controller.LastDamage = dmgParams;
            this.Controller.ReduceHealth(dmgParams.mDamageAmount, dmgParams.mDamageFlags);
            this.Controller.EffectManager.Emit("BloodSplatter", false);

            // Bit test on the damage flags; any set electricity bit selects the idle loop.
            if ((dmgParams.mDamageFlags & damageParams.kDamageFlagElectricityAttack) != 0)
            {
                this.CrossFadeAnimation("TIRED_IDLE", WrapMode.Loop, 1f);
            }
            else
            {
                this.CrossFadeAnimation("TAKEDAMAGE", WrapMode.ClampForever, 1f);
            }

            if ((this.Controller.Health <= perceptionController.mTriggerQteOnHealth && !perceptionController.Knowledge.Qte) || perceptionController.mTriggerQteOnDamage)
            {
                perceptionController.EventsDictionary["QteEvent"].Notify();
                perceptionController.Knowledge.Qte = true;
                this.Status = Talvavan.BehaviorTree.eStatus.kFailure;
            }
            else if (perceptionController.mTriggerDeathOnDamage)
            {
                perceptionController.EventsDictionary["DeadEvent"].Notify();
                perceptionController.Knowledge.Dead = true;
                this.Status = Talvavan.BehaviorTree.eStatus.kFailure;
            }
        }

        /// <summary>
        /// Brings the stunned pose back after a one-shot reaction such as TAKEDAMAGE.
        /// </summary>
        protected override void OnAnimationEnd(string animationId)
        {
            // Any other animation ending while stunned falls back to the tired idle.
            if (animationId != "TIRED_IDLE")
            {
                this.CrossFadeAnimation("TIRED_IDLE", WrapMode.Loop, 1f);
            }
        }
    }
    #endregion

    #region QTE ACTION
    /// <summary>
    /// Boss QTE state. It stops animation and movement, registers callbacks on the scene's
    /// QuickTimeEventManager and starts it; the callbacks decide the action's outcome.
    /// </summary>
    public class WarlordFroreQteAction : enemyController.BaseAction
    {
        public new const string mId = "WarlordFroreQteAction";
        
        public WarlordFroreQteAction(enemyController controller) : base(controller)
        {

        }

        private QuickTimeEventManager qteMgr;

        public override string GetId()
        {
            return mId;
        }

        public override void Enter()
        {
            base.Enter();

            // The manager is found once by tag and cached. A missing object or component logs an
            // error and fails the action before anything is stopped.
            if (this.qteMgr == null)
            {
                GameObject go = GameObject.FindGameObjectWithTag("QTE Manager");

                if (go == null)
                {
                    Debug.LogError("GameObject with tag 'QTE Manager' not found in the scene!");
                    this.Status = Talvavan.BehaviorTree.eStatus.kFailure;
                    return;
                }

                this.qteMgr = go.GetComponent<QuickTimeEventManager>();

                if (this.qteMgr == null)
                {
                    Debug.LogError("QuickTimeEventManager script not found!");
                    this.Status = Talvavan.BehaviorTree.eStatus.kFailure;
                    return;
                }
            }

            this.Controller.AnimationController.Stop();

            this.Controller.GoalSpeed = 0f;


            // Assigning these on every Enter replaces any earlier callbacks, so the manager
            // reports to this action.
            this.qteMgr.mSuccessCallback = Success;
            this.qteMgr.mFailureCallback = Failure;

            this.qteMgr.Play();
        }

        /// <summary>
        /// A successful QTE marks the boss dead and ends the action with success.
        /// </summary>
        private void Success()
        {
            this.mPerception.Knowledge.Dead = true;
            this.Status = Talvavan.BehaviorTree.eStatus.kSuccess;
        }

        /// <summary>
        /// A failed QTE gives back mReplenishHealthOnQteFail health, re-enables the character
        /// controller and damage collider, refills stamina and ends the action with failure.
        /// </summary>
        private void Failure()
        {
            BossPerceptionController perceptionController = this.mPerception as BossPerceptionController;
            this.Controller.IncreaseHealth(perceptionController.mReplenishHealthOnQteFail);

            this.mPerception.Knowledge.Dead = false;
            this.Controller.CharacterController.enabled = true;
            this.Controller.DamageCollider.enabled = true;

            var controller = this.Controller as WarlordFroreController;
            controller.Stamina = controller.MaxStamina;
            
            this.Status = Talvavan.BehaviorTree.eStatus.kFailure;
        }
        /// <summary>
        /// Clearing Qte lets the health threshold trigger another QTE; if health after a failed QTE
        /// is still at or below the threshold, the next hit raises the QTE event again.
        /// </summary>
        public override void Exit()
        {
            (this.mPerception as BossPerceptionController).Knowledge.Qte = false;

            base.Exit();
        }
    }
    #endregion

    #region DEATH ACTION
    /// <summary>
    /// Boss death state that calls Die on the controller as soon as it is entered.
    /// </summary>
    public class WarlordFroreDeathAction : enemyController.DeathAction
    {
        public new const string mId = "WarlordFroreDeathAction";

        public WarlordFroreDeathAction(enemyController controller) : base(controller)
        {
            
        }

        public override string GetId()
        {
            return mId;
        }

        public override void Enter()
        {
            base.Enter();

            this.Controller.Die(true, false);
        }
    }
    #endregion

    #region ANIMATION IDS
    /// <summary>
    /// Named animation ids; Stunned and IdleTired share the same value. The actions above pass
    /// literal strings, so editing a constant here does not change what they play.
    /// </summary>
    public static class AnimationIds
    {
        public const string AttackTiredShoulderThrow = "ATTACK_TIRED_SHOULDER_THROW";

        // While charging
        public const string CauldronChargeStart = "CAULDRON_CHARGE_START";
        public const string CauldronChargeIdle = "CAULDRON_CHARGE_IDLE";
        public const string CauldronChargeEndDamage = "CAULDRON_CHARGE_END_DAMAGE";
        public const string CauldronChargeUpEnd = "CAULDRON_CHARGE_UP_END";

        public const string AttackSwipeCombo = "ATTACK_SWIPE_COMBO";

        public const string AttackJumpCombo = "ATTACK_JUMP_COMBO";

        public const string AttackBeamLeft = "ATTACK_BEAM_LEFT";
        public const string AttackBeamRight = "ATTACK_BEAM_RIGHT";
        public const string AttackJumpBeamComboLeft = "ATTACK_JUMP_BEAM_COMBO_LEFT";
        public const string AttackJumpBeamComboRight = "ATTACK_JUMP_BEAM_COMBO_RIGHT";
        public const string AttackFloorStab = "ATTACK_FLOOR_STAB";
        public const string AttackDashShort = "ATTACK_DASH_SHORT";
        public const string AttackDashMid = "ATTACK_DASH_MEDIUM";
        public const string AttackDashLong = "ATTACK_DASH_LONG";
        public const string AttackAirGroundStab = "ATTACK_AIR_GROUND_STAB";
        public const string Stunned = "TIRED_IDLE";
        public const string Hit = "TAKEDAMAGE";
        public const string Taunt = "TAUNT";
        public const string Idle = "IDLE";
        public const string IdleLaugh = "IDLE_LAUGH";
        public const string IdleTired = "TIRED_IDLE";
        public const string WalkTired = "TIRED_WALK";
        public const string Walk = "WALK";
        public const string TurnLeft = "SIDESTEP_L";
        public const string TurnRight = "SIDESTEP_R";
    }
    #endregion
    #region BONE NAMES
    /// <summary>
    /// Matches the literal path used by GetCameraAttachableTransform.
    /// </summary>
    public static class BoneNames
    {
        public const string CameraAttach = "WarlordFrore/WF:PelvisCamAttach";
    }
    #endregion

    #region EFFECT IDS
    /// <summary>
    /// Matches the literal effect names the hit and stunned actions emit.
    /// </summary>
    public static class EffectIds
    {
        public const string Hit = "BloodSplatter";
        public const string Stunned = "stunned";
    }
    #endregion
}
