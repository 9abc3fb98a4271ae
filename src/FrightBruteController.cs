/*
 * Defines the behavior-tree actions for a heavy ground enemy, along with the name tables those
 * actions use. Most nested actions only pass clip and sound names to their base action and return
 * a fixed id string from GetId. The hit action sets up each reaction the same way: it records the
 * damage, turns toward the target, calls ReduceHealth and starts a clip chosen from the damage
 * flag bits and the clip already playing. When a knockdown clip ends, OnAnimationEnd moves on to
 * its death or recover clip. The outer controller sets health and type on awake and reset, sends
 * damage when its weapon touches another collider, and plays the buff sound and effect.
 */
using UnityEngine;
using Talvavan.BehaviorTree;

[AddComponentMenu("Enemy/Behavior/Fright Brute Controller")]
public class FrightBruteController : enemyGroundController
{
    /// <summary>
    /// Idle action that passes both idle clip names to the base action.
    /// </summary>
    public sealed class BruteIdleAction : IdleAction
    {
        /// <summary>
        /// GetId returns this string, and every nested action has its own constant of this kind.
        /// </summary>
        public const string mId = "BruteIdleAction";

        public BruteIdleAction(enemyController controller)
            : base(controller)
        {
            // These literals equal AnimationIds.Idle and AnimationIds.AggroIdle, so a renamed clip
            // has to be changed in both places.
            SetIdleAnimations(new[] { "IDLE", "AGRO_IDLE" });
        }

        public override string GetId()
        {
            return mId;
        }
    }

    /// <summary>
    /// Taunt action set up with the single taunt clip and the whole Taunt sound bag.
    /// </summary>
    public sealed class BruteTauntAction : TauntAction
    {
        public const string mId = "BruteTauntAction";

        public BruteTauntAction(enemyController controller)
            : base(controller)
        {
            SetTauntAnimations(new[] { AnimationIds.Taunt });
            SetTauntSounds(SoundEffectBags.Taunt);
        }

        public override string GetId()
        {
            return mId;
        }
    }

    /// <summary>
    /// Turn action that receives the left and right side-step clips, in that order.
    /// </summary>
    public sealed class BruteTurnTowardsTargetAction : TurnTowardsTargetAction
    {
        public const string mId = "BruteTurnTowardsTargetAction";

        public BruteTurnTowardsTargetAction(enemyController controller)
            : base(controller)
        {
            SetTurnAnimations(AnimationIds.StrafeLeft, AnimationIds.StrafeRight);
        }

        public override string GetId()
        {
            return mId;
        }
    }

    /// <summary>
    /// Retreat action that loops the walk clip and walks away from the target at a speed limited by
    /// distance. It reports success on arrival and failure when stuck.
    /// </summary>
    public sealed class BruteRetreatAwayFromTargetAction : RetreatAwayFromTargetAction
    {
        public const string mId = "BruteRetreatAwayFromTargetAction";

        public BruteRetreatAwayFromTargetAction(enemyController controller)
            : base(controller)
        { }

        public override string GetId()
        {
            return mId;
        }

        public override void Enter()
        {
            base.Enter();

            // Called after base.Enter so the walk clip replaces whatever clip the base action
            // started.
            CrossFadeAnimation(AnimationIds.Walk, WrapMode.Loop, -1.0f, 0.0f);
        }

        protected override void OnMove(Vector3 direction)
        {
            // Set on every move tick, so the walk speed stays in place for the whole retreat.
            Controller.GoalSpeed = Controller.mWalkSpeed;

            var toGoal = mGoalPosition - Controller.GetPosition();
            // The distance left to the goal is clamped to the range 1 to 3 and used as the speed
            // for Move. For example, 0.4 units left gives 1.0, 2.5 gives 2.5 and 10 gives 3.0.
            var speed = Mathf.Clamp(toGoal.magnitude, 1.0f, 3.0f);
            Controller.Move(direction, speed);
        }

        protected override void OnArrivedAtGoal()
        {
            // Reaching the goal ends the action successfully.
            Status = eStatus.kSuccess;
        }

        protected override void OnStuck()
        {
            // Getting stuck ends the action as a failure, so the tree can pick something else.
            Status = eStatus.kFailure;
        }
    }

    /// <summary>
    /// Approach action with the same structure as the retreat. It uses the run speed and the run
    /// clip, and steers toward mCurrentGoalPosition.
    /// </summary>
    public sealed class BruteApproachTargetAction : ApproachTargetAction
    {
        public const string mId = "BruteApproachTargetAction";

        public BruteApproachTargetAction(enemyController controller)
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

            // Loops the run clip so it keeps playing for however long the approach lasts.
            CrossFadeAnimation(AnimationIds.Run, WrapMode.Loop, 1.0f, 0.0f);
        }

        protected override void OnMove(Vector3 direction)
        {
            // Set on every tick, like the retreat's walk speed.
            Controller.GoalSpeed = Controller.mRunSpeed;

            var toGoal = mCurrentGoalPosition - Controller.GetPosition();
            // Uses the same 1-to-3 clamp as the retreat. A goal 0.5 units away is still approached
            // at speed 1.
            var speed = Mathf.Clamp(toGoal.magnitude, 1.0f, 3.0f);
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
    /// Search action that only names the walk clip for the base action.
    /// </summary>
    public sealed class BruteSearchForTargetAction : SearchForTargetAction
    {
        public const string mId = "BruteSearchForTargetAction";

        public BruteSearchForTargetAction(enemyController controller)
            : base(controller)
        {
            SetWalkAnimation(AnimationIds.Walk);
        }

        public override string GetId()
        {
            return mId;
        }
    }

    /// <summary>
    /// Formation action given the walk clip and the left and right side-step clips.
    /// </summary>
    public sealed class BruteGetIntoEngageFormationAction : GetIntoEngageFormationAction
    {
        public const string mId = "BruteGetIntoEngageFormationAction";

        public BruteGetIntoEngageFormationAction(enemyController controller)
            : base(controller)
        {
            SetAnimations(AnimationIds.Walk, AnimationIds.StrafeLeft, AnimationIds.StrafeRight);
        }

        public override string GetId()
        {
            return mId;
        }
    }

    /// <summary>
    /// Runs straight at the target until it is within attack distance, then plays one random attack
    /// clip and holds it. If the squad allows a strong attack, the action claims that slot on Enter
    /// and gives it back on Exit.
    /// </summary>
    public sealed class ApproachAndAttackAction : AttackAction
    {
        public const string mId = "ApproachAndAttackAction";

        /// <summary>
        /// True only when this action set Squad.StrongAttacking itself. Exit uses it so the action
        /// never clears a slot it did not claim.
        /// </summary>
        private bool mAttackGrantedBySquad;
        /// <summary>
        /// Latches once an attack clip starts. After that, Update neither picks another attack nor
        /// moves the enemy.
        /// </summary>
        private bool mAttackStarted;

        /// <summary>
        /// Name of the last clip this action asked to play.
        /// </summary>
        private string mAnimationId;

        public ApproachAndAttackAction(enemyController controller)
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

            // If base.Enter left the action in any state other than running, the action returns
            // before resetting its flags or claiming a squad slot.
            if (Status != eStatus.kRunning)
            {
                return;
            }

            // Reset on each entry so state from an earlier run does not carry into this one.
            mAttackGrantedBySquad = false;
            mAttackStarted = false;

            // Without a squad, or when CanStrongAttack is false, the attack still runs but claims
            // nothing.
            if (eq.Squad != null && eq.Squad.CanStrongAttack)
            {
                mAttackGrantedBySquad = true;
                eq.Squad.StrongAttacking = true;
            }
        }

        public override void Update()
        {
            base.Update();

            // Checked on every tick. Which branch runs depends on this range check and on whether
            // an attack has already started.
            if (mPerception.IsTargetWithinAttackDistance())
            {
                if ( !mAttackStarted )
                {
                    // Picks one of the three Attack bag clips, using an index from
                    // eq.RandomGenerator.Range with 0 and the bag length.
                    mAnimationId = AnimationBags.Attack[eq.RandomGenerator.Range(0, AnimationBags.Attack.Length)];
                    // WrapMode.ClampForever holds the clip's last frame instead of looping it.
                    CrossFadeAnimation(mAnimationId, WrapMode.ClampForever, 1.0f, 0.0f);
                    mAttackStarted = true;
                }
            }
            else if ( !mAttackStarted )
            {
                // Out of range with no attack started: request the run clip again on every tick,
                // then turn and move along the known target direction by the known distance. Once
                // an attack has started, a target that leaves range changes nothing here.
                mAnimationId = AnimationIds.Run;
                Controller.GoalSpeed = Controller.mRunSpeed;
                CrossFadeAnimation(mAnimationId, WrapMode.Loop, 1.0f, 0.0f);

                eq.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
                eq.Move(mPerception.Knowledge.TargetDirection, mPerception.Knowledge.TargetDistance);
            }
        }

        public override void Exit()
        {
            base.Exit();

            // Gives back the strong-attack slot only if Enter claimed it, then clears the flag so
            // a second Exit does nothing.
            if (mAttackGrantedBySquad)
            {
                eq.Squad.StrongAttacking = false;
                mAttackGrantedBySquad = false;
            }
        }
    }

    /// <summary>
    /// Hit reaction action. Each handler applies one kind of incoming damage and starts the clip
    /// for it, and OnAnimationEnd later resolves that clip into death, recovery or the end of the
    /// action.
    /// </summary>
    public sealed class BruteHitAction : HitAction
    {
        public const string mId = "BruteHitAction";

        public BruteHitAction(enemyController controller)
            : base(controller)
        {
        }

        public override string GetId()
        {
            return mId;
        }

        /// <summary>
        /// Handles ordinary hits. eq.ReduceHealth runs before the eq.Health &lt;= 0 tests below, so
        /// those tests see the value after this call. The flag bits then decide the hit sound, the
        /// reaction clip and any extra fire or electricity effect.
        /// </summary>
        protected override void ProcessStandardAttack()
        {
            damageParams dparams = mPerception.Knowledge.DamageParams;
            eq.LastDamage = dparams;

            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(dparams.mDamageAmount, dparams.mDamageFlags);
            eq.EffectManager.Emit(EffectIds.Hit, false);

            // Sound priority is bit 4, then bit 1, then bit 2. For example, flags 5 (4|1) play
            // only CriticalHit. Flags with none of these three bits play no hit sound.
            if ((dparams.mDamageFlags & 4) != 0)
            {
                eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
            }
            else if ((dparams.mDamageFlags & 1) != 0)
            {
                eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitNorm);
            }
            else if ((dparams.mDamageFlags & 2) != 0)
            {
                eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitStrong);
            }

            // Clip selection tests bit 1 first, then bit 2, then bit 4 or 2048, and otherwise
            // falls back to AirToss. A hit with both 1 and 2 follows the bit-1 rules. With bit 1
            // but neither 8 nor 16, this method starts no new clip.
            if ((dparams.mDamageFlags & 1) != 0)
            {
                // Bit 8 with bit 1: a target already in KnockdownAirFlop is tossed, a dead target
                // gets the weak ground toss, and otherwise bit 128 gives HitLeft and bit 256 gives
                // HitRight.
                if ((dparams.mDamageFlags & 8) != 0)
                {
                    if ((dparams.mDamageFlags & 128) != 0)
                    {
                        // The air-flop check comes before the health check here, so a flopping
                        // target is tossed even when its health is zero.
                        if ((CurrentAnimationId() != null) && (CurrentAnimationId() == AnimationIds.KnockdownAirFlop))
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownAirToss, WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                        else if (eq.Health <= 0f)
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownGroundTossWeak, WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                        else
                        {
                            CrossFadeAnimation(AnimationIds.HitLeft, WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                    }
                    else if ((dparams.mDamageFlags & 256) != 0)
                    {
                        if ((CurrentAnimationId() != null) && (CurrentAnimationId() == AnimationIds.KnockdownAirFlop))
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownAirToss, WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                        else if (eq.Health <= 0f)
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownGroundTossWeak, WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                        else
                        {
                            CrossFadeAnimation(AnimationIds.HitRight, WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                    }
                    else
                    {
                        // Neither 128 nor 256 is set, so health is checked first and the reaction
                        // alternates sides: HitLeft playing gives HitRight, and anything else
                        // gives HitLeft. Two such hits in a row play HitLeft and then HitRight.
                        if (eq.Health <= 0f)
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownGroundTossWeak, WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                        else if ((CurrentAnimationId() != null) && (CurrentAnimationId() == AnimationIds.HitLeft))
                        {
                            CrossFadeAnimation(AnimationIds.HitRight, WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                        else
                        {
                            CrossFadeAnimation(AnimationIds.HitLeft, WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                    }
                }
                else if ((dparams.mDamageFlags & 16) != 0)
                {
                    // Bit 16 with bit 1: if the current clip is any of the three air-flop clips, a
                    // dead target is tossed and a living one gets a flop hit-react. In every other
                    // case, including no current clip, the weak ground toss plays.
                    if ((dparams.mDamageFlags & 128) != 0)
                    {
                        if(CurrentAnimationId() != null)
                        {
                            if (CurrentAnimationId() == AnimationIds.KnockdownAirFlop ||
                                CurrentAnimationId() == AnimationIds.KnockdownAirFlopHitReactLeft ||
                                CurrentAnimationId() == AnimationIds.KnockdownAirFlopHitReactRight)
                            {
                                if (eq.Health <= 0f)
                                {
                                    CrossFadeAnimation(AnimationIds.KnockdownAirToss, WrapMode.ClampForever, 1.0f, 0.0f);
                                }
                                else
                                {
                                    // With bit 128 the right-side flop react plays, while the 256
                                    // branch below plays the left one.
                                    CrossFadeAnimation(AnimationIds.KnockdownAirFlopHitReactRight, WrapMode.ClampForever, 1.0f, 0.0f);
                                }
                                    
                            }
                            else
                            {
                                CrossFadeAnimation(AnimationIds.KnockdownGroundTossWeak, WrapMode.ClampForever, 1.0f, 0.0f);
                            }
                        }
                        else
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownGroundTossWeak, WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                    }
                    else if ((dparams.mDamageFlags & 256) != 0)
                    {
                        if (CurrentAnimationId() != null)
                        {
                            if (CurrentAnimationId() == AnimationIds.KnockdownAirFlop ||
                                CurrentAnimationId() == AnimationIds.KnockdownAirFlopHitReactLeft ||
                                CurrentAnimationId() == AnimationIds.KnockdownAirFlopHitReactRight)
                            {
                                if (eq.Health <= 0f)
                                {
                                    CrossFadeAnimation(AnimationIds.KnockdownAirToss, WrapMode.ClampForever, 1.0f, 0.0f);
                                }
                                else
                                {
                                    // Mirror of the 128 branch: bit 256 picks the left-side flop
                                    // react.
                                    CrossFadeAnimation(AnimationIds.KnockdownAirFlopHitReactLeft, WrapMode.ClampForever, 1.0f, 0.0f);
                                }
                            }
                            else
                            {
                                CrossFadeAnimation(AnimationIds.KnockdownGroundTossWeak, WrapMode.ClampForever, 1.0f, 0.0f);
                            }
                        }
                        else
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownGroundTossWeak, WrapMode.ClampForever, 1.0f, 0.0f);
                        }
                    }
                    else
                    {
                        // Bit 16 without 128 or 256 always gets the weak ground toss.
                        CrossFadeAnimation(AnimationIds.KnockdownGroundTossWeak, WrapMode.ClampForever, 1.0f, 0.0f);
                    }
                }
            }
            else if ((dparams.mDamageFlags & 2) != 0)
            {
                // Bit 2 without bit 1: with bit 8, either bit 32 or bit 64 gives AirFlop, and
                // neither gives AirToss.
                if ((dparams.mDamageFlags & 8) != 0)
                {
                    if ((dparams.mDamageFlags & 32) != 0 || (dparams.mDamageFlags & 64) != 0)
                    {
                        CrossFadeAnimation(AnimationIds.KnockdownAirFlop, WrapMode.ClampForever, 1.0f, 0.0f);
                    }
                    else
                    {
                        CrossFadeAnimation(AnimationIds.KnockdownAirToss, WrapMode.ClampForever, 1.0f, 0.0f);
                    }
                }
                else if ((dparams.mDamageFlags & 16) != 0)
                {
                    // With bit 16, bit 32 gives AirFlop straight away. Bit 64 tosses a target that
                    // is already flopping; otherwise the damage amount decides.
                    if ((dparams.mDamageFlags & 32) != 0)
                    {
                        CrossFadeAnimation(AnimationIds.KnockdownAirFlop, WrapMode.ClampForever, 1.0f, 0.0f);
                    }
                    else if ((dparams.mDamageFlags & 64) != 0)
                    {
                        if (CurrentAnimationId() != null)
                        {
                            if (CurrentAnimationId() == AnimationIds.KnockdownAirFlop ||
                                CurrentAnimationId() == AnimationIds.KnockdownAirFlopHitReactLeft ||
                                CurrentAnimationId() == AnimationIds.KnockdownAirFlopHitReactRight)
                            {
                                CrossFadeAnimation(AnimationIds.KnockdownAirToss, WrapMode.ClampForever, 1.0f, 0.0f);
                            }
                            else
                            {
                                // An amount below float.Epsilon, which includes zero and negative
                                // amounts, gives AirToss, and any positive amount gives AirFlop.
                                // For example, 0 damage tosses and 5 damage flops.
                                if( dparams.mDamageAmount < float.Epsilon)
                                {
                                    CrossFadeAnimation(AnimationIds.KnockdownAirToss,WrapMode.ClampForever, 1.0f,0.0f);
                                }
                                else
                                {
                                    CrossFadeAnimation(AnimationIds.KnockdownAirFlop, WrapMode.ClampForever, 1.0f, 0.0f);
                                }
                                
                            }
                        }
                        else
                        {
                            // The same amount test as above, used when no clip is currently
                            // reported.
                            if (dparams.mDamageAmount < float.Epsilon)
                            {
                                CrossFadeAnimation(AnimationIds.KnockdownAirToss, WrapMode.ClampForever, 1.0f, 0.0f);
                            }
                            else
                            {
                                CrossFadeAnimation(AnimationIds.KnockdownAirFlop, WrapMode.ClampForever, 1.0f, 0.0f);
                            }
                        }
                    }
                    else
                    {
                        // Bit 2 with bit 16 but neither 32 nor 64 gives the weak ground toss.
                        CrossFadeAnimation(AnimationIds.KnockdownGroundTossWeak, WrapMode.ClampForever, 1.0f, 0.0f);
                    }
                }
                else
                {
                    // Bit 2 without 8 or 16 also gives the weak ground toss.
                    CrossFadeAnimation(AnimationIds.KnockdownGroundTossWeak, WrapMode.ClampForever, 1.0f, 0.0f);
                }
            }
            else if ((dparams.mDamageFlags & 4) != 0 || (dparams.mDamageFlags & 2048) != 0)
            {
                // Reached only when neither bit 1 nor bit 2 is set.
                CrossFadeAnimation(AnimationIds.KnockdownGroundToss, WrapMode.ClampForever, 1.0f, 0.0f);
            }
            else
            {
                // Flags with none of 1, 2, 4 or 2048 give AirToss.
                CrossFadeAnimation(AnimationIds.KnockdownAirToss, WrapMode.ClampForever, 1.0f, 0.0f);
            }

            // The fire and electricity effects are checked separately after the clip is chosen, so
            // one hit can emit both.
            if ((dparams.mDamageFlags & 4096) != 0)
            {
                eq.EffectManager.Emit(EffectIds.FireHit, false);
            }

            if ((dparams.mDamageFlags & 16384) != 0)
            {
                eq.EffectManager.Emit(EffectIds.ElectricityHit, false);
            }
        }

        /// <summary>
        /// Applies the damage in the same steps as a standard hit, but always plays the CriticalHit
        /// sound. The clip comes from eq.SelectRandomFromBag over KnockdownTossed, which holds only
        /// KnockdownGroundToss.
        /// </summary>
        protected override void ProcessStormSpecial()
        {
            damageParams dparams = mPerception.Knowledge.DamageParams;
            eq.LastDamage = dparams;

            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(dparams.mDamageAmount, dparams.mDamageFlags);
            eq.EffectManager.Emit(EffectIds.Hit, false);
            eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

            CrossFadeAnimation(eq.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.ClampForever, 1.0f, 0.0f);
        }

        /// <summary>
        /// Same as the storm handler, with the fire effect emitted after the clip starts.
        /// </summary>
        protected override void ProcessFireSpecial()
        {
            damageParams dparams = mPerception.Knowledge.DamageParams;
            eq.LastDamage = dparams;

            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(dparams.mDamageAmount, dparams.mDamageFlags);
            eq.EffectManager.Emit(EffectIds.Hit, false);
            eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

            CrossFadeAnimation(eq.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.ClampForever, 1.0f, 0.0f);
            eq.EffectManager.Emit(EffectIds.FireHit, false);
        }

        /// <summary>
        /// Applies the damage like the other special handlers. It emits the electricity effect with
        /// true as the second argument, unlike the one-off emits, and OnElectricitySpecialEnd stops
        /// it later. Returns true to the base action.
        /// </summary>
        protected override bool OnElectricitySpecialStart()
        {
            damageParams dparams = mPerception.Knowledge.DamageParams;
            eq.LastDamage = dparams;

            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(dparams.mDamageAmount, dparams.mDamageFlags);
            eq.EffectManager.Emit(EffectIds.Hit, false);
            eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

            CrossFadeAnimation(eq.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.ClampForever, 1.0f, 0.0f );
            eq.EffectManager.Emit(EffectIds.ElectricityHit, true);

            return true;
        }

        protected override void OnElectricitySpecialEnd()
        {
            // Stops the effect that OnElectricitySpecialStart emitted.
            eq.EffectManager.Stop(EffectIds.ElectricityHit, false);
        }

        /// <summary>
        /// Handled the same way as the storm special: damage, CriticalHit sound and a clip from the
        /// KnockdownTossed bag.
        /// </summary>
        protected override void ProcessEchoWakeSpecial()
        {
            damageParams dparams = mPerception.Knowledge.DamageParams;
            eq.LastDamage = dparams;

            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(dparams.mDamageAmount, dparams.mDamageFlags);
            eq.EffectManager.Emit(EffectIds.Hit, false);
            eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

            CrossFadeAnimation(eq.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.ClampForever, 1.0f, 0.0f);
        }

        /// <summary>
        /// Applies no damage and does not set LastDamage. It turns toward the target through
        /// Controller, starts the freeze effect with true as the second argument and plays the
        /// freeze sound.
        /// </summary>
        protected override bool OnPetriFreezeSpecialStart()
        {
            Controller.TurnTowardsTargetXZ( mPerception.Knowledge.TargetPosition, 0.0f );
            Controller.EffectManager.Emit( EffectIds.PetriFreeze, true );
            Controller.AudioManager.PlayRandomSoundEffect( SoundEffectBags.PetriFreeze );
            return true;
        }

        /// <summary>
        /// Stops the freeze effect started in OnPetriFreezeSpecialStart, then emits the shatter
        /// effect and plays its sound.
        /// </summary>
        protected override void OnPetriFreezeSpecialEnd()
        {
            Controller.EffectManager.Stop(EffectIds.PetriFreeze, true);
            Controller.EffectManager.Emit(EffectIds.PetriShatter, false);
            Controller.AudioManager.PlayRandomSoundEffect(SoundEffectBags.PetriShatter);
        }

        /// <summary>
        /// When any clip ends while Controller.Health is 0 or less, the CharacterController is
        /// disabled. Each of the four knockdown clips moves on to its death clip, with a death
        /// sound, or to its recover clip. Every other clip, including those death and recover clips
        /// and HitLeft or HitRight, reaches the final branch and ends the action. For example,
        /// AirToss ending at 0 health plays AirTossDeath, and when AirTossDeath ends, Dead is set
        /// and the action succeeds.
        /// </summary>
        protected override void OnAnimationEnd(string animationId)
        {
            if (Controller.Health <= 0)
            {
                Controller.CharacterController.enabled = false;
            }

            if (animationId == AnimationIds.KnockdownAirFlop)
            {
                if (eq.Health <= 0f)
                {
                    eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
                    CrossFadeAnimation(AnimationIds.KnockdownAirFlopDeath, WrapMode.ClampForever, 1.0f, 0.0f);
                }
                else
                {
                    CrossFadeAnimation(AnimationIds.KnockdownAirFlopRecover, WrapMode.ClampForever, 1.0f, 0.0f);
                }
            }
            else if (animationId == AnimationIds.KnockdownAirToss)
            {
                if (eq.Health <= 0f)
                {
                    eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
                    CrossFadeAnimation(AnimationIds.KnockdownAirTossDeath, WrapMode.ClampForever, 1.0f, 0.0f);
                }
                else
                {
                    CrossFadeAnimation(AnimationIds.KnockdownAirTossRecover, WrapMode.ClampForever, 1.0f, 0.0f);
                }
            }
            else if (animationId == AnimationIds.KnockdownGroundToss)
            {
                if (eq.Health <= 0f)
                {
                    eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
                    CrossFadeAnimation(AnimationIds.KnockdownGroundTossDeath, WrapMode.ClampForever, 1.0f, 0.0f);
                }
                else
                {
                    CrossFadeAnimation(AnimationIds.KnockdownGroundTossRecover, WrapMode.ClampForever, 1.0f, 0.0f);
                }
            }
            else if (animationId == AnimationIds.KnockdownGroundTossWeak)
            {
                if (eq.Health <= 0f)
                {
                    eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
                    CrossFadeAnimation(AnimationIds.KnockdownGroundTossWeakDeath, WrapMode.ClampForever, 1.0f, 0.0f);
                }
                else
                {
                    CrossFadeAnimation(AnimationIds.KnockdownGroundTossWeakRecover, WrapMode.ClampForever, 1.0f, 0.0f);
                }
            }
            else
            {
                if (eq.Health <= 0)
                {
                    // Set only when the action finishes, so Dead is recorded after any death clip
                    // has played through.
                    mPerception.Knowledge.Dead = true;
                }
                
                Status = eStatus.kSuccess;
                
            }
        }
    }

    /// <summary>
    /// Death action that calls eq.Die(true, true) after the base entry logic has run.
    /// </summary>
    public sealed class BruteDeathAction : DeathAction
    {
        public const string mId = "BruteDeathAction";

        public BruteDeathAction(enemyController controller)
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

            eq.Die(true, true);
        }
    }

    //---------------------------------------------------------------

    public static class SoundEffectBags
    {
        /// <summary>
        /// Sound bags are arrays of clip names. Random players may take any entry, while the buff
        /// handlers take only index 0.
        /// </summary>
        public static string[] Death = new string[] { "sfx_strongsoldier_death1", "sfx_strongsoldier_death2" };
        public static string[] Hurt = new string[] { "sfx_strongsoldier_hurt1", "sfx_strongsoldier_hurt2", "sfx_strongsoldier_hurt3" };
        public static string[] Taunt = new string[] { "sfx_strongsoldier_taunt", "sfx_strongsoldier_taunt_2", "sfx_strongsoldier_taunt_3", "sfx_strongsoldier_taunt_4" };
        public static string[] Attack = new string[] { "sfx_strongsoldier_attack1", "sfx_strongsoldier_attack2", "sfx_strongsoldier_attack3", "sfx_strongsoldier_strongattack1", "sfx_strongsoldier_strongattack2", "sfx_strongsoldier_strongattack3" };
        public static string[] HitNorm = new string[] { "sfx_blade_bodyhit1", "sfx_blade_bodyhit2", "sfx_blade_bodyhit3", "sfx_blade_bodyhit4" };
        public static string[] HitStrong = new string[] { "sfx_heavyblade_bodyhit1", "sfx_heavyblade_bodyhit1" };
        public static string[] Buff = new string[] { "sfx_powerup" };
        public static string[] CriticalHit = new string[] { "sfx_criticalhit" };
        public static string[] PetriFreeze = new[] { "sfx_petri_freeze" };
        public static string[] PetriShatter = new[] { "sfx_petri_freeze_break_out" };
    }

    //---------------------------------------------------------------

    public static class AnimationBags
    {
        public static string[] Strafe = new[] { AnimationIds.StrafeLeft, AnimationIds.StrafeRight, AnimationIds.Strafe180 };
        /// <summary>
        /// ApproachAndAttackAction picks from Attack by index, so adding a clip here adds it to the
        /// random choice.
        /// </summary>
        public static string[] Attack = new[] { AnimationIds.AttackA, AnimationIds.AttackB, AnimationIds.AttackC };
        /// <summary>
        /// The special-damage handlers draw from this bag, and it currently has one entry.
        /// </summary>
        public static string[] KnockdownTossed = new[] { AnimationIds.KnockdownGroundToss };
    }

    //---------------------------------------------------------------

    public static class BoneNames
    {
        public const string RigRoot = "FrightBrute/FBm:Compensator/FBm:Root";
    }

    //---------------------------------------------------------------
    
    public static class EffectIds
    {
        /// <summary>
        /// Effect names handed to EffectManager.Emit and Stop. The constant names differ from their
        /// values; for example, Hit is "BloodSplatter".
        /// </summary>
        public const string ArmorBuffUp = "ArmorBuffPowerUp";
        public const string AttackBuffUp = "AttackBuffPowerUp";
        public const string FireHit = "EnemyTorched";
        public const string ElectricityHit = "EnemyShocked";
        public const string Hit = "BloodSplatter";
        public const string PetriFreeze = "EnemyFrozen";
        public const string PetriShatter = "EnemyFrozenShatter";
    }

    //---------------------------------------------------------------

    public static class AnimationIds
    {
        /// <summary>
        /// Clip names used by every action in this file. A change here has to match the clip names
        /// the animation system actually uses.
        /// </summary>
        public const string Idle = "IDLE";
        public const string AggroIdle = "AGRO_IDLE";
        public const string AttackA = "ATTACK_A";
        public const string AttackB = "ATTACK_B";
        public const string AttackC = "ATTACK_C";
        public const string KnockdownGroundToss = "KNOCKDOWN_GROUNDTOSS";
        public const string KnockdownGroundTossDeath = "KNOCKDOWN_GROUNDTOSS_DEATH";
        public const string KnockdownGroundTossRecover = "KNOCKDOWN_GROUNDTOSS_RECOVER";
        public const string KnockdownGroundTossWeak = "KNOCKDOWN_GROUNDTOSS_WEAK";
        public const string KnockdownGroundTossWeakDeath = "KNOCKDOWN_GROUNDTOSS_WEAK_DEATH";
        public const string KnockdownGroundTossWeakRecover = "KNOCKDOWN_GROUNDTOSS_WEAK_RECOVER";
        public const string KnockdownAirToss = "KNOCKDOWN_AIRTOSS";
        public const string KnockdownAirTossDeath = "KNOCKDOWN_AIRTOSS_DEATH";
        public const string KnockdownAirTossRecover = "KNOCKDOWN_AIRTOSS_RECOVER";
        public const string KnockdownAirFlop = "KNOCKDOWN_AIRFLOP";
        public const string KnockdownAirFlopHitReactLeft = "KNOCKDOWN_AIRFLOP_HITREACT_LEFT";
        public const string KnockdownAirFlopHitReactRight = "KNOCKDOWN_AIRFLOP_HITREACT_RIGHT";
        public const string KnockdownAirFlopDeath = "KNOCKDOWN_AIRFLOP_DEATH";
        public const string KnockdownAirFlopRecover = "KNOCKDOWN_AIRFLOP_RECOVER";
        public const string HitLeft = "TAKEDAMAGE_L";
        public const string HitRight = "TAKEDAMAGE_R";
        public const string Run = "RUN";
        public const string StrafeLeft = "STEP_SIDE_L";
        public const string StrafeRight = "STEP_SIDE_R";
        public const string Strafe180 = "STEP_180";
        public const string Taunt = "TAUNT";
        public const string Walk = "WALK";
    }

    //---------------------------------------------------------------

    protected override void OnAwake()
    {
        // Starts at full health and sets the enemy type. OnReset sets the same type again.
        Health = MaxHealth;
        mType = EnemyType.Strong;
    }

    /// <summary>
    /// Builds a damage packet for any collider the weapon touches other than this enemy's own
    /// DamageCollider. It sends the packet to that object and its parents through
    /// SendMessageUpwards. DontRequireReceiver means no error is raised when nothing handles
    /// DamageMessage.
    /// </summary>
    public void WeaponDamageMessage(Collider collider)
    {
        if (collider != DamageCollider)
        {
            damageParams dparams = new damageParams();
            dparams.mDamageAmount = AttackDamage;
            // Both named flags are combined as uint, so every weapon hit from this enemy carries
            // both.
            dparams.mDamageFlags = (((uint)damageParams.kDamageFlagFrontAttack | (uint)damageParams.kDamageFlagStrongAttack));
            // The damage direction is the model's facing, not the direction toward the collider.
            dparams.mDamageDirection = ModelTransform.forward;
            collider.gameObject.SendMessageUpwards("DamageMessage", dparams, SendMessageOptions.DontRequireReceiver);
        }
    }

    protected override void OnReset()
    {
        base.OnReset();
        // Set again after base.OnReset so the type is Strong whatever the base reset leaves
        // behind.
        mType = EnemyType.Strong;
    }

    protected override void OnArmorBuffApplied()
    {
        // Buff has a single entry, so index 0 is always that clip.
        mAudioManager.PlayOneShot(SoundEffectBags.Buff[0]);
        mEffectManager.Emit(EffectIds.ArmorBuffUp, false);
    }

    protected override void OnAttackBuffApplied()
    {
        mAudioManager.PlayOneShot(SoundEffectBags.Buff[0]);
        mEffectManager.Emit(EffectIds.AttackBuffUp, false);
    }
}
