/*
 * Defines a weak ground enemy as a set of behavior-tree actions, each built on a base controller
 * action and filled in with this soldier's animation, effect and sound names. Each action reports
 * a fixed string id through GetId. The hit action takes the damage parameters stored in perception
 * knowledge, reduces health, and picks a sound and knockdown or flinch animation from the damage
 * flags. OnAnimationEnd then chains each knockdown into its recover or death clip.
 * ApproachAndAttackAction claims and releases a squad-wide weak-attack flag around its run.
 * WeaponDamageMessage sends a normal-attack damage message to whatever the weapon collider
 * touches.
 */
using UnityEngine;
using Talvavan.BehaviorTree;

/// <summary>
/// Ground enemy whose nested action classes reach back into it through Controller and eq to move,
/// animate, play sounds and change health.
/// </summary>
public class NomadSoldierController : enemyGroundController
{
    #region Action/State classes
    /// <summary>
    /// Clip names passed to CrossFadeAnimation and to the base action setup calls, so each value
    /// must match a clip name the animation calls look up.
    /// </summary>
    public static class AnimationIds
    {
        public const string SwipeAttack             = "ATTACK_A";
        public const string PokeAttack              = "ATTACK_B";
        public const string DoupleSwipeAttack       = "ATTACK_C";

        /// <summary>
        /// Knockdowns come in three families, ground, air flop and air toss, and each has a recover
        /// and a death follow-up that OnAnimationEnd selects by health.
        /// </summary>
        public const string KnockdownGround         = "KNOCKDOWN_GROUND";

        public const string KnockdownGroundRecover  = "KNOCKDOWN_GROUND_RECOVER";
        public const string KnockdownGroundDeath    = "KNOCKDOWN_GROUND_DEATH";

        public const string KnockdownAirFlop        = "KNOCKDOWN_AIRFLOP";
        public const string KnockdownAirFlopRecover = "KNOCKDOWN_AIRFLOP_RECOVER";
        public const string KnockdownAirFlopDeath   = "KNOCKDOWN_AIRFLOP_DEATH";

        public const string KnockdownAirToss        = "KNOCKDOWN_AIRTOSS";
        public const string KnockdownAirTossRecover = "KNOCKDOWN_AIRTOSS_RECOVER";
        public const string KnockdownAirTossDeath   = "KNOCKDOWN_AIRTOSS_DEATH";

        /// <summary>
        /// Side flinches used only when a normal hit carries a left or right flag and the soldier
        /// is still alive.
        /// </summary>
        public const string HitLeft                 = "TAKEDAMAGE_L";
        public const string HitRight                = "TAKEDAMAGE_R";

        // Neutral Stance
        public const string Idle                    = "IDLE";
        public const string Taunt                   = "TAUNT";

        // Movement
        public const string Run                     = "RUN";
        public const string RunBack                 = "RUN_BACKWARDS";
        public const string StrafeLeft              = "STEP_SIDE_L";
        public const string StrafeRight             = "STEP_SIDE_R";
    }

    /// <summary>
    /// Effect names handed to EffectManager.Emit and Stop; buffs, hit reactions and petri freeze
    /// each use a separate entry.
    /// </summary>
    public static class EffectIds
    {
        // Buffs
        public const string ArmorBuffUp             = "ArmorBuffPowerUp";
        public const string AttackBuffUp            = "AttackBuffPowerUp";

        // Battle Interactions
        public const string FireHit                 = "EnemyTorched";
        public const string ElectricityHit          = "EnemyShocked";
        public const string Hit                     = "BloodSplatter";
        public const string PetriFreeze             = "EnemyFrozen";
        public const string PetriShatter            = "EnemyFrozenShatter";
    }

    /// <summary>
    /// Sound bags are arrays so the audio manager can pick one entry at random; the arrays are
    /// static and shared by every soldier instance.
    /// </summary>
    public static class SoundEffectBags
    {
        // Battle Noises
        public static string[] Death                = { "sfx_nomadwarrior_death_1", 
                                                        "sfx_nomadwarrior_death_2", 
                                                        "sfx_nomadwarrior_death_3" };

        public static string[] Hurt                 = { "sfx_nomadwarrior_injured_1", 
                                                        "sfx_nomadwarrior_injured_2", 
                                                        "sfx_nomadwarrior_injured_3" };

        public static string[] HitNorm              = { "sfx_blade_bodyhit1", 
                                                        "sfx_blade_bodyhit2", 
                                                        "sfx_blade_bodyhit3", 
                                                        "sfx_blade_bodyhit4" };

        public static string[] HitStrong            = { "sfx_heavyblade_bodyhit1", 
                                                        "sfx_heavyblade_bodyhit2" };

        /// <summary>
        /// Taunt bag has no entries and is passed as is to SetTauntSounds in the taunt action.
        /// </summary>
        public static string[] Taunt                = { };

        // Attacks
        public static string[] Attack               = { "sfx_nomadwarrior_attack_1", 
                                                        "sfx_nomadwarrior_attack_2", 
                                                        "sfx_nomadwarrior_attack_3" };

        /// <summary>
        /// Critical hit bag is also the sound for every special attack path in the hit action.
        /// </summary>
        public static string[] CriticalHit          = { "sfx_criticalhit" };

        /// <summary>
        /// Buff bag is read only at index zero by both buff handlers, so it needs at least one
        /// entry.
        /// </summary>
        public static string[] Buff                 = { "sfx_powerup" };

        // Elements
        public static string[] PetriFreeze          = { "sfx_petri_freeze" };
        public static string[] PetriShatter         = { "sfx_petri_freeze_break_out" };
    }

    /// <summary>
    /// Animation bags group clip ids for random selection; a bag with one entry always yields that
    /// clip.
    /// </summary>
    public static class AnimationBags
    {
        /// <summary>
        /// Despite its name this bag holds only the ground knockdown, so every special attack
        /// reaction plays KnockdownGround.
        /// </summary>
        public static string[] KnockdownTossed      = { AnimationIds.KnockdownGround };

        public static string[] Strafe               = { AnimationIds.StrafeLeft, 
                                                        AnimationIds.StrafeRight };

        /// <summary>
        /// Close-range attacks; ApproachAndAttackAction picks from this bag when the target is
        /// nearer than three quarters of the attack distance.
        /// </summary>
        public static string[] ShortAttack          = { AnimationIds.SwipeAttack, 
                                                        AnimationIds.DoupleSwipeAttack };

        /// <summary>
        /// Far-range attack bag, chosen when the target sits in the outer quarter of the attack
        /// distance.
        /// </summary>
        public static string[] LongAttack           = { AnimationIds.PokeAttack };

        public static string[] Taunt                = { AnimationIds.Taunt };
    }

    /// <summary>
    /// Sets full health and the weak enemy type; the ApproachAndAttack squad check is the
    /// weak-attack permission.
    /// </summary>
    protected override void OnAwake()
    {
        // Override base class. Just do initialization.
        Health = MaxHealth;
        mType = EnemyType.Weak;
    }

    protected override void OnReset()
    {
        base.OnReset();
    }

    /// <summary>
    /// Spawn entrance that runs the soldier straight forward through a wall in front of it, with
    /// gravity off, until it is fully past that wall.
    /// </summary>
    public sealed class NomadSoldierEntranceAction : enemyGroundController.GroundBaseAction
    {
        public const string mId = "NomadSoldierEntranceAction";

        private Vector3 mStartPosition;
        /// <summary>
        /// Bitmask selecting only the layer named Wall, used by both linecasts.
        /// </summary>
        private int mWallsMask = 1 << LayerMask.NameToLayer("Wall");

        public NomadSoldierEntranceAction(enemyController controller)
            : base(controller)
        { }

        public override string GetId() { return mId; }

        public override void Enter()
        {
            base.Enter();

            // Gravity is off for the whole entrance and restored in Exit, whether the action
            // succeeds or fails.
            Controller.EnableGravity = false;

            var startPosition = new Vector3(Controller.GetPosition().x, 0.5f, Controller.GetPosition().z);
            // Casts from four units ahead back to the spawn point at height 0.5; if no wall lies
            // in that span the entrance fails at once, though Enter still records the start and
            // starts the run clip.
            if (!Physics.Linecast(startPosition + Controller.transform.forward * 4, startPosition, mWallsMask))
            {
                Status = eStatus.kFailure;
            }

            mStartPosition = Controller.transform.position;

            CrossFadeAnimation(AnimationIds.Run, WrapMode.Loop, 1.0f);
        }

        /// <summary>
        /// Each frame moves forward at run speed and checks whether a wall now separates the
        /// soldier from where it started.
        /// </summary>
        public override void Update()
        {
            Controller.GoalSpeed = Controller.mRunSpeed;
            Controller.Move(Controller.transform.forward, 1.0f);

            // The cast starts one capsule radius behind the current position, so success waits
            // until the back of the capsule has also cleared the wall.
            if (Physics.Linecast(Controller.transform.position -  Controller.transform.forward * Controller.CharacterController.radius, mStartPosition, mWallsMask))
            {
                Status = eStatus.kSuccess;
            }
        }

        public override void Exit()
        {
            Controller.EnableGravity = true;

            // Marks the entrance as done in shared knowledge, even when the action ended in
            // failure.
            mPerception.Knowledge.SpawnEntranceTransitioned = true;

            base.Exit();
        }
    }

    public sealed class NomadSoldierIdleAction : enemyController.IdleAction
    {
        public const string mId = "NomadSoldierIdleAction";

        public NomadSoldierIdleAction(enemyController controller)
            : base(controller)
        {
            // Idle uses a single clip, so the base idle action has only one choice.
            SetIdleAnimations(new string[] { AnimationIds.Idle });
        }

        public override string GetId() { return mId; }
    }

    public sealed class NomadSoldierTauntAction : enemyController.TauntAction
    {
        public const string mId = "NomadSoldierTauntAction";

        public NomadSoldierTauntAction(enemyController controller)
            : base(controller)
        {
            SetTauntAnimations(AnimationBags.Taunt);
            SetTauntSounds(SoundEffectBags.Taunt);
        }

        public override string GetId() { return mId; }
    }

    public sealed class NomadSoldierTurnTowardsTargetAction : enemyController.TurnTowardsTargetAction
    {
        public const string mId = "NomadSoldierTurnTowardsTargetAction";

        public NomadSoldierTurnTowardsTargetAction(enemyController controller)
            : base(controller)
        {
            // Turning in place reuses the sidestep clips as left and right turn animations.
            SetTurnAnimations(AnimationIds.StrafeLeft, AnimationIds.StrafeRight);
        }

        public override string GetId() { return mId; }
    }

    /// <summary>
    /// Backs away from the target at walk speed with the backwards run clip, succeeding on arrival
    /// and failing when the base action reports it is stuck.
    /// </summary>
    public sealed class NomadSoldierRetreatAwayFromTargetAction : enemyGroundController.RetreatAwayFromTargetAction
    {
        public const string mId = "NomadSoldierRetreatAwayFromTargetAction";

        public NomadSoldierRetreatAwayFromTargetAction(enemyController controller)
            : base(controller)
        {}

        public override string GetId() { return mId; }

        public override void Enter()
        {
            base.Enter();

            CrossFadeAnimation(AnimationIds.RunBack, WrapMode.Loop, 1.0f);
        }

        protected override void OnMove(Vector3 direction)
        {
            Controller.GoalSpeed = Controller.mWalkSpeed;

            // Move magnitude scales with the distance left to the goal but is clamped: a goal 0.4
            // units away moves at 1.0, one 10 units away at 3.0.
            var goalVector = mGoalPosition - Controller.GetPosition();
            var magnitude = Mathf.Clamp(goalVector.magnitude, 1.0f, 3.0f);

            Controller.Move(direction, magnitude);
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
    /// Closes on the target at run speed; same clamped move magnitude as the retreat, measured to
    /// the current goal position.
    /// </summary>
    public sealed class NomadSoldierApproachTargetAction : enemyGroundController.ApproachTargetAction
    {
        public const string mId = "NomadSoldierApproachTargetAction";

        public NomadSoldierApproachTargetAction(enemyController controller)
            : base(controller)
        { }

        public override string GetId() { return mId; }

        public override void Enter()
        {
            base.Enter();

            CrossFadeAnimation(AnimationIds.Run, WrapMode.Loop, 1.0f);
        }

        protected override void OnMove(Vector3 direction)
        {
            Controller.GoalSpeed = Controller.mRunSpeed;

            var goalVector = mCurrentGoalPosition - Controller.GetPosition();
            var magnitude = Mathf.Clamp(goalVector.magnitude, 1.0f, 3.0f);

            Controller.Move(direction, magnitude);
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

    public sealed class NomadSoldierGetIntoEngageFormationAction : enemyGroundController.GetIntoEngageFormationAction
    {
        public const string mId = "NomadSoldierGetIntoEngageFormationAction";

        public NomadSoldierGetIntoEngageFormationAction(enemyController controller)
            : base(controller)
        {
            // Formation movement gets four clips, one per direction: forward, backward, left and
            // right.
            SetAnimations(AnimationIds.Run,
                          AnimationIds.RunBack,
                          AnimationIds.StrafeLeft,
                          AnimationIds.StrafeRight);
        }

        public override string GetId() { return mId; }
    }

    public sealed class NomadSoldierSearchForTargetAction : enemyGroundController.SearchForTargetAction
    {
        public const string mId = "NomadSoldierSearchForTargetAction";

        public NomadSoldierSearchForTargetAction(enemyController controller)
            : base(controller)
        {
            // Search walking uses the run clip, so searching looks the same as approaching.
            SetWalkAnimation(AnimationIds.Run);
        }

        public override string GetId() { return mId; }
    }

    /// <summary>
    /// Runs at the target until it is within attack distance, then commits to one attack clip held
    /// on its last frame until the action ends.
    /// </summary>
    public sealed class ApproachAndAttackAction : enemyGroundController.AttackAction
    {
        public const string mId = "ApproachAndAttackAction";
        /// <summary>
        /// True only when this action took the squad's weak-attack slot, so Exit releases a slot
        /// only it claimed.
        /// </summary>
        bool mAttackGrantedBySquad;
        /// <summary>
        /// Once set, the attack is locked in: no new clip is chosen and the soldier stops chasing
        /// even if the target leaves range.
        /// </summary>
        bool mAttackStarted;
        string mAnimationId;
        
        public ApproachAndAttackAction(enemyController controller)
            : base(controller)
        { }

        public override string GetId() { return mId; }

        public override void Enter()
        {
            base.Enter();

            // If the base Enter already finished or failed the action, the squad slot is not
            // requested.
            if (base.Status != eStatus.kRunning)
            {
                return;
            }

            mAttackGrantedBySquad = false;
            mAttackStarted        = false;

            // Without a squad, or when the squad refuses, the soldier still attacks but holds no
            // slot to release.
            if (eq.Squad != null && eq.Squad.CanWeakAttack)
            {
                mAttackGrantedBySquad = true;
                eq.Squad.WeakAttacking = true;
            }
        }

        public override void Update()
        {
            base.Update();

            if (mPerception.IsTargetWithinAttackDistance())
            {
                if (mAttackStarted == false)
                {
                    // Chooses by distance: with an attack distance of 4, a target at 3.5 (at least
                    // 3.0) gets the poke, one at 2 gets a swipe or double swipe.
                    if (mPerception.Knowledge.TargetDistance >= mPerception.mAttackDistance * 0.75f)
                    {
                        // Index is drawn over the bag length, so adding clips to a bag needs no
                        // code change here.
                        mAnimationId = AnimationBags.LongAttack[eq.RandomGenerator.Range(0, AnimationBags.LongAttack.Length)];
                    }
                    else
                    {
                        mAnimationId = AnimationBags.ShortAttack[eq.RandomGenerator.Range(0, AnimationBags.ShortAttack.Length)];
                    }

                    CrossFadeAnimation(mAnimationId, WrapMode.ClampForever, 1.0f);
                    mAttackStarted = true;
                }
            }
            else if (!mAttackStarted)
            {
                // Out of range and not yet attacking: keep running, turning toward the target each
                // frame, with the move magnitude set to the target distance.
                mAnimationId = AnimationIds.Run;
                Controller.GoalSpeed = Controller.mRunSpeed;
                CrossFadeAnimation(mAnimationId, WrapMode.Loop, 1.0f);

                eq.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
                eq.Move(mPerception.Knowledge.TargetDirection, mPerception.Knowledge.TargetDistance);
            }
        }

        public override void Exit()
        {
            base.Exit();

            // Releases the squad flag only if this run of the action set it, then clears the
            // marker so a second Exit does nothing.
            if (mAttackGrantedBySquad)
            {
                eq.Squad.WeakAttacking = false;
                mAttackGrantedBySquad = false;
            }
        }
    }

    /// <summary>
    /// Hit reaction: applies damage, plays sound and effects chosen from the damage flags, then
    /// runs knockdown clips and ends when a flinch, recover or death clip finishes.
    /// </summary>
    public sealed class NomadSoldierHitAction : enemyController.HitAction
    {
        public const string mId = "NomadSoldierHitAction";

        public NomadSoldierHitAction(enemyController controller)
            : base(controller)
        {
        }

        public override string GetId() { return mId; }

        protected override void ProcessStandardAttack()
        {
            // Store last damageParams in case we need to lookup
            // any specific values.
            var damageParams = mPerception.Knowledge.DamageParams;
            // Health is reduced before any animation is chosen, so the health checks below see the
            // value after this hit.
            eq.LastDamage = damageParams;

            // We're being hit. Make sure we're facing our target.
            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);

            // Emit any effects we want to take place
            eq.EffectManager.Emit(EffectIds.Hit);

            // Play any appropraite sounds
            if ((damageParams.mDamageFlags & damageParams.kDamageFlagCriticalAttack) != 0)
            {
                eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
            }
            else if ((damageParams.mDamageFlags & damageParams.kDamageFlagNormalAttack) != 0)
            {
                eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitNorm);
            }
            else if ((damageParams.mDamageFlags & damageParams.kDamageFlagStrongAttack) != 0)
            {
                eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitStrong);
            }

            // Play any associated animations
            if ((damageParams.mDamageFlags & damageParams.kDamageFlagNormalAttack) != 0)
            {
                if ((damageParams.mDamageFlags & damageParams.kDamageFlagNormalAttack) != 0)
                {
                    if ((damageParams.mDamageFlags & damageParams.kDamageFlagLeftAttack) != 0)
                    {
                        // A left hit on a soldier already in the air flop turns it into the air
                        // toss even when the hit is lethal; the toss's end then picks the toss
                        // death.
                        if (this.CurrentAnimationId() != null && this.CurrentAnimationId() == AnimationIds.KnockdownAirFlop) 
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownAirToss, WrapMode.ClampForever, 1.0f);
                        }
                        else if (eq.Health <= 0)
                        {
                            // A lethal left hit on a grounded soldier drops it into the ground
                            // knockdown instead of a flinch.
                            CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.ClampForever, 1.0f);
                        }
                        else
                        {
                            CrossFadeAnimation(AnimationIds.HitLeft, WrapMode.ClampForever, 1.0f);
                        }
                    }
                    else if ((damageParams.mDamageFlags & damageParams.kDamageFlagRightAttack) != 0)
                    {
                        if (this.CurrentAnimationId() != null && this.CurrentAnimationId() == AnimationIds.KnockdownAirFlop)
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownAirToss, WrapMode.ClampForever, 1.0f);
                        }
                        else if (eq.Health <= 0)
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.ClampForever, 1.0f);
                        }
                        else
                        {
                            CrossFadeAnimation(AnimationIds.HitRight, WrapMode.ClampForever, 1.0f);
                        }
                    }
                    else if ((damageParams.mDamageFlags & damageParams.kDamageFlagStrongAttack) != 0 ||
                             (damageParams.mDamageFlags & damageParams.kDamageFlagStrongAttack) != 0)
                    {
                        CrossFadeAnimation(AnimationIds.KnockdownAirFlop, WrapMode.ClampForever, 1.0f);
                    }
                    else
                    {
                        // A normal hit with no side flag and no strong flag falls to the ground
                        // knockdown.
                        CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.ClampForever, 1.0f);
                    }
                }
                else if ((damageParams.mDamageFlags & damageParams.kDamageFlagStrongAttack) != 0)
                {
                    if ((damageParams.mDamageFlags & damageParams.kDamageFlagLeftAttack) != 0 ||
                        (damageParams.mDamageFlags & damageParams.kDamageFlagRightAttack) != 0)
                    {
                        if (this.CurrentAnimationId() != null && this.CurrentAnimationId() == AnimationIds.KnockdownAirFlop)
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownAirToss, WrapMode.ClampForever, 1.0f);
                        }
                        else
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.ClampForever, 1.0f);
                        }
                    }
                    else
                    {
                        CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.ClampForever, 1.0f);
                    }
                }
                else
                {
                    CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.ClampForever, 1.0f);
                }
            }
            else if ((damageParams.mDamageFlags & damageParams.kDamageFlagStrongAttack) != 0)
            {
                if ((damageParams.mDamageFlags & damageParams.kDamageFlagNormalAttack) != 0)
                {
                    CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.ClampForever, 1.0f);
                }
                else if ((damageParams.mDamageFlags & damageParams.kDamageFlagStrongAttack) != 0)
                {
                    if ((damageParams.mDamageFlags & damageParams.kDamageFlagStrongAttack) != 0)
                    {
                        // A strong hit without the normal flag launches the air flop only if it
                        // deals damage: an amount of 0 gives the ground knockdown, an amount of 10
                        // the air flop.
                        if (damageParams.mDamageAmount < float.Epsilon)
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.ClampForever, 1.0f);
                        }
                        else
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownAirFlop, WrapMode.ClampForever, 1.0f);
                        }
                    }
                    else if ((damageParams.mDamageFlags & damageParams.kDamageFlagStrongAttack) != 0)
                    {
                        CrossFadeAnimation(AnimationIds.KnockdownAirFlop, WrapMode.ClampForever, 1.0f);
                    }
                    else if ((damageParams.mDamageFlags & damageParams.kDamageFlagLeftAttack) != 0 ||
                        (damageParams.mDamageFlags & damageParams.kDamageFlagRightAttack) != 0)
                    {
                        if (this.CurrentAnimationId() != null && this.CurrentAnimationId() == AnimationIds.KnockdownAirFlop)
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownAirToss, WrapMode.ClampForever, 1.0f);
                        }
                        else
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.ClampForever, 1.0f);
                        }
                    }
                    else
                    {
                        CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.ClampForever, 1.0f);
                    }
                }
                else
                {
                    CrossFadeAnimation(AnimationIds.KnockdownAirToss, WrapMode.ClampForever, 1.0f);
                }
            }
            else
            {
                // Hits with neither normal nor strong flag, for example fire-flag only, play the
                // hurt sound and a ground knockdown.
                eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Hurt);
                CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.ClampForever, 1.0f);
            }
  
            // If we are getting effects outside of a damage message (because
            // of a storm, fire, petri, etc) then we play the effects after
            // getting the actual damage message, and we use this to trigger
            if ((damageParams.mDamageFlags & damageParams.kDamageFlagFireAttack) != 0)
            {
                // Element effects are emitted after the animation choice and stack on top of the
                // blood effect, so one hit can show blood, fire and sparks together.
                eq.EffectManager.Emit(EffectIds.FireHit);
            }

            if ((damageParams.mDamageFlags & damageParams.kDamageFlagElectricityAttack) != 0)
            {
                eq.EffectManager.Emit(EffectIds.ElectricityHit);
            }
        }

        /// <summary>
        /// Storm, fire, electricity and echo wake specials share one pattern: store damage, face
        /// the target, apply damage, emit blood, play the critical sound, then play the ground
        /// knockdown from the tossed bag.
        /// </summary>
        protected override void ProcessStormSpecial()
        {
            // Store last damageParams in case we need to lookup
            // any specific values.
            var damageParams = mPerception.Knowledge.DamageParams;
            eq.LastDamage = damageParams;

            // We're being hit. Make sure we're facing our target.
            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);

            // Emit any effects we want to take place
            eq.EffectManager.Emit(EffectIds.Hit);

            // Play any appropraite sounds
            eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

            CrossFadeAnimation(eq.SelectRandomFromBag(AnimationBags.KnockdownTossed), 
                               WrapMode.ClampForever, 1.0f);
        }

        protected override void ProcessFireSpecial()
        {
            // Store last damageParams in case we need to lookup
            // any specific values.
            var damageParams = mPerception.Knowledge.DamageParams;
            eq.LastDamage = damageParams;

            // We're being hit. Make sure we're facing our target.
            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);

            // Emit any effects we want to take place
            eq.EffectManager.Emit(EffectIds.Hit);

            // Play any appropraite sounds
            eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

            CrossFadeAnimation(eq.SelectRandomFromBag(AnimationBags.KnockdownTossed), 
                               WrapMode.ClampForever, 1.0f);

            // Fire special adds the burning effect after the shared knockdown steps.
            eq.EffectManager.Emit(EffectIds.FireHit);
        }

        protected override bool OnElectricitySpecialStart()
        {
            // Store last damageParams in case we need to lookup
            // any specific values.
            var damageParams = mPerception.Knowledge.DamageParams;
            eq.LastDamage = damageParams;

            // We're being hit. Make sure we're facing our target.
            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);

            // Emit any effects we want to take place
            eq.EffectManager.Emit(EffectIds.Hit);

            // Play any appropraite sounds
            eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

            CrossFadeAnimation(eq.SelectRandomFromBag(AnimationBags.KnockdownTossed), 
                               WrapMode.ClampForever, 1.0f);

            // The electricity effect is emitted with an extra true argument and is stopped
            // separately in OnElectricitySpecialEnd.
            eq.EffectManager.Emit(EffectIds.ElectricityHit, true);

            // Returning true reports the special as started to the base hit action.
            return true;
        }

        protected override void ProcessEchoWakeSpecial()
        {
            // Store last damageParams in case we need to lookup
            // any specific values.
            var damageParams = mPerception.Knowledge.DamageParams;
            eq.LastDamage = damageParams;

            // We're being hit. Make sure we're facing our target.
            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);

            // Emit any effects we want to take place
            eq.EffectManager.Emit(EffectIds.Hit);

            // Play any appropraite sounds
            eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

            CrossFadeAnimation(eq.SelectRandomFromBag(AnimationBags.KnockdownTossed),
                               WrapMode.ClampForever, 1.0f);
        }

        /// <summary>
        /// Freeze deals no damage here; it only faces the target and starts the frozen effect and
        /// sound until OnPetriFreezeSpecialEnd runs.
        /// </summary>
        protected override bool OnPetriFreezeSpecialStart()
        {
            Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            Controller.EffectManager.Emit(EffectIds.PetriFreeze, true);
            Controller.AudioManager.PlayRandomSoundEffect(SoundEffectBags.PetriFreeze);

            return true;
        }

        protected override void OnPetriFreezeSpecialEnd()
        {
            // Ending the freeze stops the frozen effect before emitting the shatter, so the two
            // effects do not overlap.
            Controller.EffectManager.Stop(EffectIds.PetriFreeze, true);
            Controller.EffectManager.Emit(EffectIds.PetriShatter);
            Controller.AudioManager.PlayRandomSoundEffect(SoundEffectBags.PetriShatter);
        }

        protected override void OnElectricitySpecialEnd()
        {
            eq.EffectManager.Stop(EffectIds.ElectricityHit);
        }

        protected override void OnAnimationEnd(string animationId)
        {
            // A dead soldier loses its character controller as soon as any hit-related clip ends,
            // before the follow-up clip is chosen.
            if (Controller.Health <= 0)
            {
                Controller.CharacterController.enabled = false;
            }

            // Each knockdown family ends in its own death clip with a death sound when health is
            // gone, or in its own recover clip otherwise.
            if (animationId == AnimationIds.KnockdownAirFlop)
            {
                if (eq.Health <= 0)
                {
                    eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
                    CrossFadeAnimation(AnimationIds.KnockdownAirFlopDeath, WrapMode.ClampForever, 1.0f);
                }
                else
                {
                    CrossFadeAnimation(AnimationIds.KnockdownAirFlopRecover, WrapMode.ClampForever, 1.0f);  
                }
            }
            else if (animationId == AnimationIds.KnockdownAirToss)
            {
                if (eq.Health <= 0)
                {
                    eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
                    CrossFadeAnimation(AnimationIds.KnockdownAirTossDeath, WrapMode.ClampForever, 1.0f);
                }
                else
                {
                    CrossFadeAnimation(AnimationIds.KnockdownAirTossRecover, WrapMode.ClampForever, 1.0f);  
                }
            }
            else if (animationId == AnimationIds.KnockdownGround)
            {
                if (eq.Health <= 0)
                {
                    eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
                    CrossFadeAnimation(AnimationIds.KnockdownGroundDeath, WrapMode.ClampForever, 1.0f);
                }
                else
                {
                    CrossFadeAnimation(AnimationIds.KnockdownGroundRecover, WrapMode.ClampForever, 1.0f);   
                }
            }
            else if (animationId == AnimationIds.HitLeft || 
                     animationId == AnimationIds.HitRight)
            {
                // A flinch that ends with no health left becomes a ground knockdown, whose end
                // then leads on to the ground death clip.
                if (eq.Health <= 0)
                {
                    eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
                    CrossFadeAnimation(AnimationIds.KnockdownGround, WrapMode.ClampForever, 1.0f); 
                }
                else
                {
                    // A flinch on a living soldier ends the hit action directly, with no recover
                    // clip.
                    Status = eStatus.kSuccess;
                }
            }
            else
            { 
                // Every other clip, such as a recover or death clip, ends the action; a dead
                // soldier is first marked dead in knowledge.
                if (eq.Health <= 0)
                {
                    mPerception.Knowledge.Dead = true;
                }

                Status = eStatus.kSuccess;
            }
        }
    }

    public sealed class NomadSoldierDeathAction : enemyController.DeathAction
    {
        public const string mId = "NomadSoldierDeathAction";

        public NomadSoldierDeathAction(enemyController controller)
            : base(controller)
        {
        }

        public override string GetId() { return mId; }

        public override void Enter()
        {
            base.Enter();

            // Base Enter runs first, then the controller's Die is called.
            eq.Die();
        }
    }
    #endregion

    /// <summary>
    /// Turns a weapon collider contact into a DamageMessage sent up the touched object's hierarchy,
    /// carrying this soldier's attack damage and facing direction.
    /// </summary>
    public void WeaponDamageMessage(Collider collider)
    {
        // Make sure it didn't hit our own collider
        if (collider == DamageCollider)
        {
            // The weapon touching the soldier's own damage collider is ignored.
            return;
        }

        // Make sure it's the player, or an enemy of our same species.
        if (!collider.CompareTag("Player") && !mPerceptionController.Knowledge.TargetSameSpecies)
        {
            // Non-player colliders are hit only while knowledge says the soldier targets its own
            // species.
            return;
        }

        damageParams damageParams = new damageParams();
        damageParams.mDamageAmount = AttackDamage;
        damageParams.mDamageFlags = damageParams.kDamageFlagNormalAttack | damageParams.kDamageFlagNormalAttack;
        damageParams.mDamageDirection = ModelTransform.forward;
        // DontRequireReceiver means objects with no DamageMessage handler are skipped without an
        // error.
        collider.gameObject.SendMessageUpwards("DamageMessage", 
                                               damageParams, 
                                               SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Both buff handlers play the single buff sound once and emit their own power-up effect.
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
}
