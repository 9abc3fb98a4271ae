/*
 * Drives a strong enemy type. OnAwake sets movement and attack tuning, registers one instance of
 * each strong-specific state, and binds the weapon and animation transforms by hierarchy path.
 * OnHit reads bit flags on incoming damageParams and picks a hit, knockback, knockdown or critical
 * state through SetState by class name. Most nested states add animations and sounds on entry
 * around their base OnEnter. StrongAttackState runs its own timed approach and attack cycle each
 * update, and WeaponDamageMessage only forwards damage while that state is active.
 * StrongDeathState picks its death animation from the previous state id.
 */
using UnityEngine;
using System.Collections.Generic;
using Talvavan.AI;

public class enemyStrongAController : enemyController
{
    /// <summary>
    /// Clip names grouped so the audio manager's random-play calls can take a whole bag; Buff is
    /// only read at index 0 here.
    /// </summary>
    public static class SoundEffectBags
    {
        public static string[] Death = new string[] { "sfx_strongsoldier_death1", "sfx_strongsoldier_death2" };
        public static string[] Hurt = new string[] { "sfx_strongsoldier_hurt1", "sfx_strongsoldier_hurt2", "sfx_strongsoldier_hurt3" };
        public static string[] Taunt = new string[] { "sfx_strongsoldier_taunt", "sfx_strongsoldier_taunt_2", "sfx_strongsoldier_taunt_3", "sfx_strongsoldier_taunt_4" };
        public static string[] Attack = new string[] {
		"sfx_strongsoldier_attack1",
		"sfx_strongsoldier_attack2",
		"sfx_strongsoldier_attack3",
		"sfx_strongsoldier_strongattack1",
		"sfx_strongsoldier_strongattack2",
		"sfx_strongsoldier_strongattack3"
	};
        public static string[] HitNorm = new string[] { "sfx_blade_bodyhit1", "sfx_blade_bodyhit2", "sfx_blade_bodyhit3", "sfx_blade_bodyhit4" };
        public static string[] HitStrong = new string[] { "sfx_heavyblade_bodyhit1", "sfx_heavyblade_bodyhit1" };
        public static string[] Buff = new string[] { "sfx_powerup" };
    }

    /// <summary>
    /// StartAttack draws the attack clip from Attack through ChooseRandomItem, so every entry there
    /// needs a playable animation.
    /// </summary>
    public static class AnimationBags
    {
        public static string[] Death = new string[] { "DEATH_GROUND", "DEATH_TOSSED" };
        public static string[] Strafe = new string[] { "STEP_SIDE_L", "STEP_SIDE_R", "STEP_180" };
        public static string[] Attack = new string[] { "ATTACK_A", "ATTACK_B" };
    }

    /// <summary>
    /// These strings repeat entries in AnimationBags, so renaming a clip means changing it in both
    /// places.
    /// </summary>
    public static class AnimationIds
    {
        public const string Idle = "IDLE";
        public const string AggroIdle = "AGRO_IDLE";
        public const string AttackA = "ATTACK_A";
        public const string AttackB = "ATTACK_B";
        public const string KnockdownGround = "KNOCKDOWN_GROUND";
        public const string DeathGround = "DEATH_GROUND";
        public const string RecoverGround = "KNOCKDOWN_GROUND_RECOVER";
        public const string KnockdownGroundStrong = "KNOCKDOWN_GROUND_STRONG";
        public const string DeathGroundStrong = "DEATH_KNOCKDOWN_GROUND_STRONG";
        public const string RecoverGroundStrong = "KNOCKDOWN_GROUND_STRONG_RECOVER";
        public const string KnockdownTossed = "KNOCKDOWN_TOSSED";
        public const string DeathTossed = "DEATH_TOSSED";
        public const string RecoverTossed = "KNOCKDOWN_TOSSED_RECOVER";
        public const string HitLeft = "TAKEDMG_L";
        public const string HitRight = "TAKEDMG_R";
        public const string Run = "RUN";
        public const string StrafeLeft = "STEP_SIDE_L";
        public const string StrafeRight = "STEP_SIDE_R";
        public const string Strafe180 = "STEP_180";
        public const string Taunt = "TAUNT";
        public const string Walk = "WALK";
    }

    /// <summary>
    /// Paths are relative to this enemy's transform and go to Transform.Find, which returns null
    /// when a path does not match the model hierarchy.
    /// </summary>
    public static class BoneNames
    {
        public const string RigRoot = "EnemyStrongA/CATRigHub002";
        public const string WeaponAttach = "EnemyStrongA/CATRigHub002/CATRigSpineCATRigSpine1/CATRigSpine2/CATRigSpine3/CATRigHub003/CATRigRArmCollarbone/CATRigRArm1/ CATRigRArm2/CATRigRArmPalm/CATRigPalmBone001";
        public const string Head = "EnemyStrongA/CATRigHub002/CATRigSpineCATRigSpine1/CATRigSpine2/CATRigSpine3/CATRigHub003/CATRigSpine/CATRigHub004/CATRigHub004Bone001";
    }

    /// <summary>
    /// Effect names passed to the effect manager's Emit.
    /// </summary>
    public static class EffectIds
    {
        public const string ArmorBuffUp = "ArmorBuffPowerUp";
        public const string AttackBuffUp = "AttackBuffPowerUp";
        public const string FireHit = "FlamingEnemySmall";
    }

    /// <summary>
    /// Health starts at MaxHealth, then walk 1.5, run 3.0 and attack range 2.5 are set before the
    /// navigator reads the range.
    /// </summary>
    protected override void OnAwake()
    {
        Health = MaxHealth;
        m_walk_speed = 1.5f;
        m_run_speed = 3.0f;
        m_attack_distance = 2.5f;
        m_type = EnemyType.Strong;
        // The navigator counts a waypoint as reached within attack range, so it depends on
        // m_attack_distance being set first; with 2.5, path following stops about 2.5 units short.
        Navigator.WaypointThreshold = m_attack_distance;

        // A new list replaces any inherited one; SetState calls in this class refer to these
        // entries by class name, so a state missing here cannot be entered that way.
        m_states = new List<EnemyState>();
        m_states.Add(new StrongAttackState());
        m_states.Add(new StrongDeathState());
        m_states.Add(new StrongEngageJoinFormationState());
        m_states.Add(new StrongEngageReturnToFormationState());
        m_states.Add(new StrongEngageWaitState());
        m_states.Add(new StrongEngageWalkState());
        m_states.Add(new StrongFireHitState());
        m_states.Add(new StrongHitLeftState());
        m_states.Add(new StrongHitRightState());
        m_states.Add(new StrongKnockdownGroundStrongState());
        m_states.Add(new StrongKnockdownGroundState());
        m_states.Add(new StrongKnockdownTossedState());
        m_states.Add(new StrongCriticalState());
        m_states.Add(new StrongKnockbackState());
        m_states.Add(new StrongIdleState());
        m_states.Add(new StrongPursueTargetState());
        m_states.Add(new StrongTauntState());

        Transform t = transform;
        // This needs a WeaponController somewhere below this object, because the next line
        // dereferences it directly.
        WeaponController weapon = GetComponentInChildren<WeaponController>();
        weapon.WeaponTransform = t.Find(BoneNames.WeaponAttach);

        // A missing weapon bone only logs; WeaponTransform stays null and setup continues.
        if (weapon.WeaponTransform == null) {
            Debug.Log("Weapon Transform not found for " + gameObject.name);
        }

        // AnimationTransform is null when no "EnemyStrongA/Mover" child exists.
        AnimationTransform = transform.Find("EnemyStrongA/Mover");
    }

    protected override void OnStart()
    {
        base.OnStart();
        // The head lookup runs after base.OnStart, so the base start logic finishes before
        // mHeadTransform is assigned.
        mHeadTransform = transform.Find(BoneNames.Head);
    }

    /// <summary>
    /// Damage is sent only when the current state object's exact type is StrongAttackState,
    /// including the wind-up and idle gaps of that state. It carries AttackDamage, flag bit 2 (the
    /// bit OnHit checks in its second branch) and the model's forward direction.
    /// DontRequireReceiver makes colliders without a DamageMessage handler get ignored instead of
    /// producing an error.
    /// </summary>
    public void WeaponDamageMessage(Collider collider)
    {
        if (m_state.GetType() == typeof(StrongAttackState))
        {
            damageParams dam = new damageParams();
            dam.mDamageAmount = AttackDamage;
            dam.mDamageFlags = 2u;
            dam.mDamageDirection = ModelTransform.forward;
            collider.gameObject.SendMessage("DamageMessage", dam, SendMessageOptions.DontRequireReceiver);
        }
    }

	/// <summary>
	/// Restores the same tuning values as OnAwake after base.OnReset; Health and the navigator
	/// threshold are not set here, so keep these numbers in step with OnAwake.
	/// </summary>
	protected override void OnReset() {
        base.OnReset();
        m_walk_speed = 1.5f;
        m_run_speed = 3.0f;
        m_attack_distance = 2.5f;
        m_type = EnemyType.Strong;
    }

    /// <summary>
    /// Bits are tested in a fixed priority order. Examples: flags 1|256 with Health 10 go to
    /// StrongHitRightState, but with Health 0 to StrongKnockdownGroundState. Flags 2|16|64 with
    /// amount 0 go to StrongKnockbackState, and with amount 5 to StrongKnockdownGroundStrongState.
    /// Flags 2 alone go to StrongKnockdownTossedState.
    /// </summary>
    protected override void OnHit(damageParams damage)
    {
        // Bit 4 is checked first, so a critical hit overrides every other bit.
        if ((damage.mDamageFlags & 4u) != 0)
        {
            SetState(typeof(StrongCriticalState).Name);
        }
        else
        {
            // Bit 1 is tested before bit 2, so damage carrying both takes this branch.
            if ((damage.mDamageFlags & 1u) != 0)
            {
                // Bit 128 is tested before 256, so when both are set the left reaction wins.
                if ((damage.mDamageFlags & 128u) != 0)
                {
                    if (Health <= 0.0f)
                    {
                        SetState(typeof(StrongKnockdownGroundState).Name);
                    }
                    else
                    {
                        SetState(typeof(StrongHitLeftState).Name);
                    }
                }
                else if ((damage.mDamageFlags & 256u) != 0)
                {
                    if (Health <= 0.0f)
                    {
                        SetState(typeof(StrongKnockdownGroundState).Name);
                    }
                    else
                    {
                        SetState(typeof(StrongHitRightState).Name);
                    }
                }
                else if ((damage.mDamageFlags & 32u) != 0)
                {
                    SetState(typeof(StrongKnockdownTossedState).Name);
                }
                else
                {
                    // Bit 1 without 128, 256 or 32 reacts the same as the 128 case.
                    if (Health <= 0.0f)
                    {
                        SetState(typeof(StrongKnockdownGroundState).Name);
                    }
                    else
                    {
                        SetState(typeof(StrongHitLeftState).Name);
                    }
                }
            }
            else if ((damage.mDamageFlags & 2u) != 0)
            {
                if ((damage.mDamageFlags & 16u) != 0)
                {
                    if ((damage.mDamageFlags & 64u) != 0)
                    {
                        // Any amount above float.Epsilon counts as real damage; zero or negative
                        // amounts only push the enemy back.
                        if (damage.mDamageAmount > float.Epsilon)
                        {
                            SetState(typeof(StrongKnockdownGroundStrongState).Name);
                        }
                        else
                        {
                            SetState(typeof(StrongKnockbackState).Name);
                        }
                    }
                    else
                    {
                        // Bit 16 without 64: a lethal hit tosses, and a non-lethal one plays the
                        // left hit.
                        if (Health <= 0.0f)
                        {
                            SetState(typeof(StrongKnockdownTossedState).Name);
                        }
                        else
                        {
                            SetState(typeof(StrongHitLeftState).Name);
                        }
                    }
                }
                else
                {
                    // Bit 2 without 16 always tosses.
                    SetState(typeof(StrongKnockdownTossedState).Name);
                }
            }
            else
            {
                // Reached when neither bit 1 nor bit 2 is set, for example flags 0.
                SetState(typeof(StrongKnockdownGroundState).Name);
            }
        }
    }

    protected override void OnFireHit()
    {
        // "FireHit" is a literal rather than a class name; StrongDeathState compares against the
        // same literal, so both must change together.
        SetState("FireHit");
    }

    protected override void OnArmorBuffApplied()
    {
        // Plays the single buff clip, then emits the armor effect.
        m_audio_manager.PlayOneShot(SoundEffectBags.Buff[0]);
        mEffectManager.Emit(EffectIds.ArmorBuffUp, false);
    }

    protected override void OnAttackBuffApplied()
    {
        // Same sound as the armor buff, with the attack effect.
        m_audio_manager.PlayOneShot(SoundEffectBags.Buff[0]);
        mEffectManager.Emit(EffectIds.AttackBuffUp, false);
    }

    public class StrongIdleState : IdleState
    {
        /// <summary>
        /// The idle crossfade comes after base.OnEnter, so it is the last animation request on
        /// entry.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();
            
            CrossFadeAnimation(AnimationIds.Idle);
        }
    }

    public class StrongPursueTargetState : PursueTargetState
    {
        /// <summary>
        /// Runs toward the target and switches movement to run speed after the base setup.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();
            
            CrossFadeAnimation(AnimationIds.Run);
            m_enemy.SetMovementType(MovementType.Run);
        }
    }

    public class StrongEngageWaitState : EngageWaitState
    {
        protected override void OnEnter()
        {
            base.OnEnter();
            
            CrossFadeAnimation(AnimationIds.Idle);
        }
    }

    public class StrongEngageJoinFormationState : EngageJoinFormationState
    {
        protected override void OnEnter()
        {
            base.OnEnter();
            
            CrossFadeAnimation(AnimationIds.Run);
            m_enemy.SetMovementType(MovementType.Run);
        }
    }

    public class StrongEngageReturnToFormationState : EngageReturnToFormationState
    {
        protected override void OnEnter()
        {
            base.OnEnter();
            
            CrossFadeAnimation(AnimationIds.Run);
            m_enemy.SetMovementType(MovementType.Run);
        }
    }

    /// <summary>
    /// Walk is passed for both of the last two animation slots; movement uses walk speed.
    /// </summary>
    public class StrongEngageWalkState : EngageWalkState
    {
        protected override void OnEnter()
        {
            base.OnEnter();
            
            PlayWalkAnimation(AnimationIds.StrafeLeft, AnimationIds.StrafeRight, AnimationIds.Walk, AnimationIds.Walk);
            m_enemy.SetMovementType(MovementType.Walk);
        }
    }

    /// <summary>
    /// Cycles through ApproachTarget, Attack and FinishedAttack. The approach runs until the target
    /// is within attack range or 8 seconds pass. Each attack then waits for a wind-up, plays one
    /// attack clip and idles, and after the total duration plus the interval it approaches again. A
    /// timeout hands control back through RequestPostAttackOrders.
    /// </summary>
    public class StrongAttackState : AttackState
    {
        private enum AttackStage
        {
            ApproachTarget = 0,
            Attack = 1,
            FinishedAttack = 2,
        };

        /// <summary>
        /// Set by StartApproach and StartAttack; once it is FinishedAttack, OnUpdate does nothing
        /// more for this state.
        /// </summary>
        private AttackStage m_attack_stage;
        private float m_approach_time = 0.0f;
        private float m_approach_timeout = 8.0f;
        private bool m_doing_attack = false;
        private string m_attack_animation = string.Empty;
        private float m_attack_time = 0.0f;
        private float m_attack_interval = 2.5f;
        private float m_pre_attack_time = 0.5f;
        private float m_post_attack_time = 0.5f;
        private float m_attack_duration = 2.0f;
        /// <summary>
        /// Wind-up + clip length + post time, recomputed on each InitAttackAnimation.
        /// </summary>
        private float m_total_attack_duration = 0.0f;

        /// <summary>
        /// base.OnEnter is not called here. InitAttackAnimation gives valid random timings before
        /// the first StartAttack replaces them with those of the chosen clip.
        /// </summary>
        protected override void OnEnter()
        {
            m_approach_time = 0.0f;
            m_doing_attack = false;
            m_attack_time = 0.0f;

            InitAttackAnimation(AnimationIds.AttackA);

            m_enemy.SetEngageStatus(EngageStatus.Attacking);

            StartApproach();
        }

        /// <summary>
        /// The stage checks are separate ifs, so a StartAttack in the approach block lets the
        /// Attack block run in the same frame, with the first deltaTime already added to the attack
        /// timer.
        /// </summary>
        protected override void OnUpdate()
        {
            bool should_move = false;
            bool move_backwards = false;
            float angle_to_target = m_enemy.GetAngleToTarget();
            float attack_distance = m_enemy.GetAttackDistance();
            bool close_enough = (m_distance_to_target <= attack_distance);

            if (m_attack_stage == AttackStage.ApproachTarget)
            {
                m_approach_time += Time.deltaTime;

                if (m_approach_time < m_approach_timeout)
                {
                    if (!close_enough)
                    {
                        should_move = true;
                        // move_backwards here only triggers TurnTowardsTarget at the end of the
                        // update.
                        move_backwards = true;
                    }
                    else
                    {
                        StartAttack();
                    }
                }
                else
                {
                    // After 8 seconds without reaching range the attack is abandoned.
                    FinishAttacking();
                }
            }

            if (m_attack_stage == AttackStage.Attack)
            {
                m_attack_time += Time.deltaTime;

                // Example: wind-up 0.5, clip 1.2, post 0.5, interval 2.5 give attack_time_finished
                // 1.7, total duration 2.2 and total_time_finished 4.7. Wind-up runs from 0 to 0.5,
                // DoAttack fires at 0.5, StopAttack at 1.7, the enemy idles until 4.7, and then
                // the approach restarts.
                float attack_time_finished = m_pre_attack_time + m_attack_duration;
                float total_time_finished = m_total_attack_duration + m_attack_interval;

                if (!m_doing_attack)
                {
                    // During the wind-up the enemy keeps closing distance if out of range and
                    // turns while the angle to the target is above 1.0.
                    if (m_attack_time < m_pre_attack_time)
                    {
                        if (!close_enough)
                        {
                            should_move = true;
                        }

                        if (angle_to_target > 1.0f)
                        {
                            move_backwards = true;
                        }
                    }
                    else if (m_attack_time >= m_pre_attack_time &&
                             m_attack_time < attack_time_finished)
                    {
                        // DoAttack sets m_doing_attack, so it fires once per cycle and later
                        // frames go to the StopAttack check.
                        DoAttack();
                    }
                    else if (m_attack_time >= total_time_finished)
                    {
                        // Times between attack_time_finished and total_time_finished match no
                        // branch, so the enemy just idles.
                        StartApproach();
                    }
                }
                else
                {
                    if (m_attack_time >= attack_time_finished)
                    {
                        StopAttack();
                    }
                }
            }

            // Movement and turning are applied after the stage logic, using flags set by whichever
            // stage ran this frame.
            if (should_move)
            {
                MoveTowardsTarget();
            }

            if (move_backwards)
            {
                TurnTowardsTarget();
            }
        }

        /// <summary>
        /// Each attack gets a random interval of 2 to 3 seconds and wind-up and post times of 0.25
        /// to 0.75. Duration is the clip length when the animation exists, otherwise 2.0.
        /// </summary>
        private void InitAttackAnimation(string anim_name)
        {
            m_attack_animation = anim_name;
            m_attack_interval = mRandom.Range(2.0f, 3.0f);
            m_pre_attack_time = mRandom.Range(0.25f, 0.75f);
            m_post_attack_time = mRandom.Range(0.25f, 0.75f);
            m_attack_duration = 2.0f;

            if (AnimationExists(anim_name))
            {
                m_attack_duration = GetAnimationLength(anim_name);
            }

            m_total_attack_duration = m_pre_attack_time + m_attack_duration + m_post_attack_time;
        }

        private void StartApproach()
        {
            m_attack_stage = AttackStage.ApproachTarget;
            m_approach_time = 0.0f;
            CrossFadeAnimation(AnimationIds.Run);
            m_enemy.SetMovementType(MovementType.Run);
        }

        /// <summary>
        /// Idles and rolls a fresh clip and timing, then restarts the attack timer at zero.
        /// </summary>
        private void StartAttack()
        {
            CrossFadeAnimation(AnimationIds.Idle);

            string anim_name = ChooseRandomItem(AnimationBags.Attack);

            InitAttackAnimation(anim_name);

            m_attack_stage = AttackStage.Attack;
            m_attack_time = 0.0f;
        }

        /// <summary>
        /// LookAtTarget faces the target before the swing animation, sound and attack effects
        /// start.
        /// </summary>
        private void DoAttack()
        {
            m_doing_attack = true;
            LookAtTarget();
            CrossFadeAnimation(m_attack_animation);
            m_enemy.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Attack);
            m_enemy.ToggleAttackEffects(true);
        }

        /// <summary>
        /// Clears the flag and turns the effects off, but the stage stays Attack until the interval
        /// elapses.
        /// </summary>
        private void StopAttack()
        {
            m_doing_attack = false;
            CrossFadeAnimation(AnimationIds.Idle);
            m_enemy.ToggleAttackEffects(false);
        }

        /// <summary>
        /// Turns effects off in case the timeout came during a swing, then requests new orders.
        /// </summary>
        private void FinishAttacking()
        {
            m_attack_stage = AttackStage.FinishedAttack;
            m_enemy.ToggleAttackEffects(false);
            RequestPostAttackOrders();
        }
    }

    /// <summary>
    /// Id equals the class name. Sounds and the hit animation start before base.OnEnter runs.
    /// </summary>
    public class StrongHitLeftState : HitState
    {
        public const string Id = "StrongHitLeftState";

        public override string GetId()
        {
            return Id;
        }

        protected override void OnEnter()
        {
            m_enemy.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Hurt);
            m_enemy.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitNorm);
            PlayHitAnimation(AnimationIds.HitLeft);
            base.OnEnter();
        }
    }

    public class StrongHitRightState : HitState
    {
        public const string Id = "StrongHitRightState";

        public override string GetId()
        {
            return Id;
        }

        protected override void OnEnter()
        {
            m_enemy.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Hurt);
            m_enemy.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitNorm);
            PlayHitAnimation(AnimationIds.HitRight);
            base.OnEnter();
        }
    }

    /// <summary>
    /// Knockback plays STEP_180 as its hit animation, with no sound.
    /// </summary>
    public class StrongKnockbackState : HitState
    {
        public const string Id = "StrongKnockbackState";

        public override string GetId()
        {
            return Id;
        }

        protected override void OnEnter()
        {
            PlayHitAnimation(AnimationIds.Strafe180);
            base.OnEnter();
        }
    }

    /// <summary>
    /// Fire hits reuse the tossed-knockdown clip as a hit animation and emit the flame effect.
    /// </summary>
    public class StrongFireHitState : FireHitState
    {
        protected override void OnEnter()
        {
            m_enemy.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Hurt);
            m_enemy.EffectManager.Emit(EffectIds.FireHit, false);
            PlayHitAnimation(AnimationIds.KnockdownTossed);
            base.OnEnter();
        }
    }

    /// <summary>
    /// Knockdown states register a fall and recover clip pair before PlayKnockdownAnimation; this
    /// one uses the tossed pair.
    /// </summary>
    public class StrongKnockdownTossedState : KnockdownState
    {
        public const string Id = "StrongKnockdownTossedState";

        public override string GetId()
        {
            return Id;
        }

        protected override void OnEnter()
        {
            m_enemy.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Hurt);
            m_enemy.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitStrong);
            SetAnimationNames(AnimationIds.KnockdownTossed, AnimationIds.RecoverTossed);
            PlayKnockdownAnimation();
            base.OnEnter();
        }
    }

    /// <summary>
    /// Uses the ground fall and recover pair; StrongDeathState maps this Id to DEATH_GROUND.
    /// </summary>
    public class StrongKnockdownGroundState : KnockdownState
    {
        public const string Id = "StrongKnockdownGroundState";

        public override string GetId()
        {
            return Id;
        }

        protected override void OnEnter()
        {
            m_enemy.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Hurt);
            m_enemy.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitStrong);
            SetAnimationNames(AnimationIds.KnockdownGround, AnimationIds.RecoverGround);
            PlayKnockdownAnimation();
            base.OnEnter();
        }
    }

    /// <summary>
    /// Uses the strong ground pair; a following death plays DEATH_KNOCKDOWN_GROUND_STRONG.
    /// </summary>
    public class StrongKnockdownGroundStrongState : KnockdownState
    {
        public const string Id = "StrongKnockdownGroundStrongState";

        public override string GetId()
        {
            return Id;
        }

        protected override void OnEnter()
        {
            m_enemy.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Hurt);
            m_enemy.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitStrong);
            SetAnimationNames(AnimationIds.KnockdownGroundStrong, AnimationIds.RecoverGroundStrong);
            PlayKnockdownAnimation();
            base.OnEnter();
        }
    }

    /// <summary>
    /// Reuses the ground knockdown clips with a dedicated critical-hit sound.
    /// </summary>
    public class StrongCriticalState : KnockdownState
    {
        public const string Id = "StrongCriticalState";

        public override string GetId()
        {
            return Id;
        }

        protected override void OnEnter()
        {
            m_enemy.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Hurt);
            m_enemy.AudioManager.PlayOneShotRandPitchVol("sfx_criticalhit");
            SetAnimationNames(AnimationIds.KnockdownGround, AnimationIds.RecoverGround);
            PlayKnockdownAnimation();
            base.OnEnter();
        }
    }

    /// <summary>
    /// The taunt sound and animation start before the base taunt logic.
    /// </summary>
    public class StrongTauntState : TauntState
    {
        protected override void OnEnter()
        {
            m_enemy.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Taunt);
            PlayTauntAnimation(AnimationIds.Taunt);
            base.OnEnter();
        }
    }

    /// <summary>
    /// Picks the death clip from the previous state id: ground knockdown gives DEATH_GROUND, tossed
    /// or "FireHit" gives DEATH_TOSSED, and strong ground gives the strong death. Any other state,
    /// including critical, falls back to DEATH_GROUND.
    /// </summary>
    public class StrongDeathState : DeathState
    {
        protected override void OnEnter()
        {
            string anim_name;

            if (m_enemy.GetLastStateId() == StrongKnockdownGroundState.Id)
            {
                anim_name = AnimationIds.DeathGround;
            }
            else if (m_enemy.GetLastStateId() == StrongKnockdownTossedState.Id ||
                     m_enemy.GetLastStateId() == "FireHit")
            {
                anim_name = AnimationIds.DeathTossed;
            }
            else if (m_enemy.GetLastStateId() == StrongKnockdownGroundStrongState.Id)
            {
                anim_name = AnimationIds.DeathGroundStrong;
            }
            else
            {
                anim_name = AnimationIds.DeathGround;
            }

            // m_death_duration is set from the chosen clip's length before base.OnEnter runs.
            m_death_duration = GetAnimationLength(anim_name);
            CrossFadeAnimation(anim_name);
            m_enemy.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
            base.OnEnter();
        }
    }
}
