/*
 * Defines a weak ground enemy and the behavior-tree actions that drive it. Its own code sends
 * melee damage to whatever its weapon touches and reacts to armor and attack buffs. The nested
 * actions reuse generic base actions and plug in this enemy's animation IDs, sound bags and
 * speeds. The hit reaction is the core: it reads the last damageParams from perception, lowers
 * health, then picks a reaction animation from the damage flag bits. OnAnimationEnd then chains
 * each reaction into a recovery or a death animation, and finally marks the action successful.
 * ApproachAndAttackAction shares one squad-wide flag, WeakAttacking, which it sets in Enter and
 * clears in Exit.
 */
using UnityEngine;

/// <summary>
/// The nested action classes receive this controller through their constructors, and several read
/// or write shared state on it such as Health, GoalSpeed and LastDamage.
/// </summary>
public class enemyWeakAController : enemyGroundController
{
    protected override void OnAwake()
    {
        // Starts at full health. The hit reaction and OnAnimationEnd later compare Health against
        // zero to choose between recovery and death animations.
        Health = MaxHealth;
        mType = enemyController.EnemyType.Weak;
    }

    protected override void OnReset()
    {
        // Adds nothing of its own; all reset work is left to the ground controller.
        base.OnReset();
    }
    
    /// <summary>
    /// Skips the enemy's own DamageCollider so a swing cannot hit the enemy that made it. Other
    /// colliders are hit only if tagged Player, or if perception allows targeting the same species.
    /// SendMessageUpwards lets a DamageMessage handler on a parent object receive the hit.
    /// DontRequireReceiver keeps objects without a handler from raising an error.
    /// </summary>
    public void WeaponDamageMessage(Collider collider)
    {
        if (collider != DamageCollider)
        {
            if(collider.CompareTag("Player") || mPerceptionController.Knowledge.TargetSameSpecies)
            {            
                damageParams damageParams;
                damageParams = new damageParams();
                damageParams.mDamageAmount = AttackDamage;
                // When another WeakA handles this hit, Normal|Ground with no left, right or up bit
                // falls through the hit reaction to its last ground branch, so the victim plays
                // KnockdownTossed.
                damageParams.mDamageFlags = (uint) (damageParams.kDamageFlagNormalAttack | damageParams.kDamageFlagGroundAttack);
                damageParams.mDamageDirection = ModelTransform.forward;           
                collider.gameObject.SendMessageUpwards("DamageMessage", damageParams, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
               
    protected override void OnArmorBuffApplied()
    {
        // The Buff bag holds a single name, so index 0 is always that one sound. The two buff
        // handlers differ only in the effect they emit.
        mAudioManager.PlayOneShot(SoundEffectBags.Buff[0]);
        mEffectManager.Emit(enemyWeakAController.EffectIds.ArmorBuffUp);
    }

    protected override void OnAttackBuffApplied()
    {
        mAudioManager.PlayOneShot(SoundEffectBags.Buff[0]);
        mEffectManager.Emit(enemyWeakAController.EffectIds.AttackBuffUp);
    }

    /// <summary>
    /// Each bag is a list of clip names for one situation. The audio manager picks randomly within
    /// a bag, so adding a name to a bag adds variety without code changes.
    /// </summary>
    public static class SoundEffectBags 
    {
        public static string[] Death            = { "sfx_weaksoldier_death1", "sfx_weaksoldier_death2" };
        public static string[] Hurt             = { "sfx_weaksoldier_hurt1", "sfx_weaksoldier_hurt2", "sfx_weaksoldier_hurt3" };
        public static string[] HitNorm          = { "sfx_blade_bodyhit1", "sfx_blade_bodyhit2", "sfx_blade_bodyhit3", "sfx_blade_bodyhit4" };
        public static string[] HitStrong        = { "sfx_heavyblade_bodyhit1", "sfx_heavyblade_bodyhit2" };
        public static string[] Taunt            = { "sfx_weaksoldier_taunt", "sfx_weaksoldier_taunt_2", "sfx_weaksoldier_taunt_3", "sfx_weaksoldier_taunt_4" };
        public static string[] Attack           = { "sfx_weaksoldier_attack1", "sfx_weaksoldier_attack2", "sfx_weaksoldier_attack3", "sfx_weaksoldier_strongattack1", "sfx_weaksoldier_strongattack2" };
        public static string[] CriticalHit      = { "sfx_criticalhit" };
        public static string[] Buff             = { "sfx_powerup" };
        public static string[] PetriFreeze      = { "sfx_petri_freeze" };
        public static string[] PetriShatter     = { "sfx_petri_freeze_break_out" };
    }       

    /// <summary>
    /// Bags built from AnimationIds constants. The Attack bag is indexed randomly by
    /// ApproachAndAttackAction, and KnockdownTossed is passed to SelectRandomFromBag by the
    /// special-attack handlers.
    /// </summary>
    public static class AnimationBags
    {
        public static string[] Death            = { AnimationIds.DeathKnockdownGround, AnimationIds.DeathKnockdownTossed };
        public static string[] KnockdownTossed  = { AnimationIds.KnockdownTossed };
        public static string[] Strafe           = { AnimationIds.StrafeLeft, AnimationIds.StrafeRight, AnimationIds.Strafe180 };
        public static string[] Attack           = { AnimationIds.AttackA, AnimationIds.AttackB };
        public static string[] Taunt            = { AnimationIds.Taunt };
    }
    
    // nested class for our agroIdle action
    public sealed class WeakAIdleAction : enemyController.IdleAction
    {
        /// <summary>
        /// Each action exposes its own constant ID through GetId so that actions can be told apart
        /// by string.
        /// </summary>
        public  const string mId = "WeakAIdleAction";
        public  override string GetId() {return mId;}
        
        public WeakAIdleAction(enemyController controller) : base(controller) 
        {
            // Hands the generic idle action this enemy's plain idle and aggro idle clip IDs.
            SetIdleAnimations(AnimationIds.Idle, AnimationIds.AggroIdle);          
        }        
    }   
        
    // nested class for our taunt
    public sealed class WeakATauntAction : enemyController.TauntAction
    {
        public const string mId = "WeakATauntAction";
        public override string GetId() { return mId; }
    
        public WeakATauntAction(enemyController controller) : base(controller)
        {               
            // The base taunt action receives whole bags, so it can vary both the taunt clip and
            // the taunt sound.
            SetTauntAnimations(enemyWeakAController.AnimationBags.Taunt);
            SetTauntSounds(enemyWeakAController.SoundEffectBags.Taunt);
        }
    }
    
    // nested class for our turn towards target action
    public sealed class WeakATurnTowardsTargetAction : enemyController.TurnTowardsTargetAction       
    {
        public  const string mId = "WeakATurnTowardsTargetAction";
        public  override string GetId() {return mId;}
        
        public WeakATurnTowardsTargetAction(enemyController controller) : base(controller) 
        {
            // Turning reuses the left and right side-step clips instead of a dedicated turn clip.
            SetTurnAnimations(AnimationIds.StrafeLeft, AnimationIds.StrafeRight);           
        }           
    }
    
    public sealed class WeakARetreatAwayFromTargetAction : RetreatAwayFromTargetAction
    {
        public const string mId = "WeakARetreatAwayFromTargetAction";        
        public override string GetId() {return mId;}        
        
        // structor
        public WeakARetreatAwayFromTargetAction(enemyController controller) : base(controller) { }    
        
        public override void Enter()
        {
            base.Enter();
            // Runs after base.Enter so the looping walk replaces any animation the base action may
            // have started.
            CrossFadeAnimation(AnimationIds.Walk, WrapMode.Loop);
        }

        // move and stop when arrived at the goal        
        protected override void OnMove(Vector3 direction)
        {
            // Retreat moves at walk speed. Compare this with the approach action, which uses run
            // speed.
            Controller.GoalSpeed = Controller.mWalkSpeed;
            Vector3 diffVector = mGoalPosition - Controller.GetPosition();
            
            // The remaining distance to the goal is clamped to the range 1 to 3 before being
            // passed to Move. For example, a goal 0.4 away gives 1.0, 2.2 gives 2.2, and 10 gives
            // 3.0.
            float testDist = Mathf.Clamp(diffVector.magnitude, 1.0f, 3.0f);
            
            Controller.Move(direction, testDist);
        }          
        
        // approached the target
        protected override void OnArrivedAtGoal() 
        {
            // Reaching the goal ends the action successfully; getting stuck ends it as a failure
            // so the tree can pick another branch.
            Status = Talvavan.BehaviorTree.eStatus.kSuccess;
        }   
                
        // we got stuck
        protected override void OnStuck() 
        {
            Status = Talvavan.BehaviorTree.eStatus.kFailure;
        }                           
    }      
    
    /// <summary>
    /// Mirrors the retreat action, but steers toward mCurrentGoalPosition with a running loop and
    /// run speed.
    /// </summary>
    public sealed class WeakAApproachTargetAction : ApproachTargetAction
    {
        public const string mId = "WeakAApproachTargetAction";        
        public override string GetId() {return mId;}        
        
        // structor
        public WeakAApproachTargetAction(enemyController controller) : base(controller) { }    
        
        public override void Enter()
        {
            base.Enter();
            CrossFadeAnimation(AnimationIds.Run, WrapMode.Loop, 1.0f);
        }

        // move and stop when arrived at the goal
        protected override void OnMove(Vector3 direction)
        {
            Controller.GoalSpeed = Controller.mRunSpeed;
            Vector3 diffVector = mCurrentGoalPosition - Controller.GetPosition();
            
            // Uses the same clamp as retreat: the distance to the goal is held between 1 and 3
            // before Move is called.
            float testDist = Mathf.Clamp(diffVector.magnitude, 1.0f, 3.0f);
            
            Controller.Move(direction, testDist);
        }          
        
        // approached the target
        protected override void OnArrivedAtGoal() 
        {
            Status = Talvavan.BehaviorTree.eStatus.kSuccess;
        }   
                
        // we got stuck
        protected override void OnStuck() 
        {
            Status = Talvavan.BehaviorTree.eStatus.kFailure;
        }                           
    }      
    
    // Simple implementation of the GetIntoEngageFormationAction
    public sealed class WeakAGetIntoEngageFormationAction : GetIntoEngageFormationAction
    {
        public const string mId = "WeakAGetIntoEngageFormationAction";        
        public override string GetId() {return mId;}        
        
        // structor
        public WeakAGetIntoEngageFormationAction(enemyController controller) : base(controller) 
        {
            // The formation action receives a walk clip plus both side-step clips, so it can
            // reposition forward or sideways.
            SetAnimations(AnimationIds.Walk, AnimationIds.StrafeLeft, AnimationIds.StrafeRight);
        }            
    }      

    // Simple implementation of the SearchForTargetAction
    public sealed class WeakASearchForTargetAction : SearchForTargetAction
    {
        public const string mId = "WeakASearchForTargetAction";        
        public override string GetId() {return mId;}        

        // structor
        public WeakASearchForTargetAction(enemyController controller) : base(controller) 
        {
            // Searching uses only the walk clip.
            SetWalkAnimation(AnimationIds.Walk);
        }            
    } 

    /// <summary>
    /// Runs toward the target until perception reports it is within attack distance, then commits
    /// to one random attack clip for the rest of the action.
    /// </summary>
    public sealed class ApproachAndAttackAction : AttackAction
    {
        public const string mId = "ApproachAndAttackAction";        
        public override string GetId() {return mId;}
        
        // structor
        public ApproachAndAttackAction(enemyController controller) : base(controller) { }            

        /// <summary>
        /// Records whether this instance set Squad.WeakAttacking, so Exit clears the flag only when
        /// this action claimed it.
        /// </summary>
        bool mAttackGrantedBySquad;
        /// <summary>
        /// Latches once an attack clip is chosen. After that, neither the attack pick nor the
        /// run-toward branch runs again until Enter resets the latch.
        /// </summary>
        bool mAttackStarted;
        string mAnimationId;

        public override void Enter() 
        {
            base.Enter();

            // If base.Enter already ended the action, return before touching the squad, so the
            // WeakAttacking flag is never left set.
            if (Status != Talvavan.BehaviorTree.eStatus.kRunning)
                return;

            mAttackGrantedBySquad = false;
            mAttackStarted = false;

            // Without a squad, or when CanWeakAttack is false, the grant stays false. Update does
            // not read the grant; it only decides whether Exit clears WeakAttacking.
            if (eq.Squad != null)
            {
                if (eq.Squad.CanWeakAttack)
                {
                    mAttackGrantedBySquad = true;
                    eq.Squad.WeakAttacking = true;
                }
            }            
        }
        
        public override void Update()
        {
            // update our perception
            base.Update();
            if (mPerception.IsTargetWithinAttackDistance())
            {              
                if (!mAttackStarted)
                {
                    // Select one of our standard attacks.
                    mAnimationId = AnimationBags.Attack[eq.RandomGenerator.Range(0, AnimationBags.Attack.Length)];
                    // ClampForever holds the final frame of the chosen attack. Because
                    // mAttackStarted is now set, the same clip stays for as long as the action
                    // remains entered.
                    CrossFadeAnimation(mAnimationId, WrapMode.ClampForever, 1.0f);
                    // start in direction of target
                    Controller.GoalSpeed = Controller.mRunSpeed;
                    // Issued once at the start of the attack: a move at run speed along the target
                    // direction with a distance argument of 100.
                    Controller.Move(mPerception.Knowledge.TargetDirection, 100.0f);
                    mAttackStarted = true;
                }
                // Close in direction of target for last bit
                if (mPerception.Knowledge.TargetDistance > 1.5f)                
                {
                    // The enemy keeps facing the target only while it is farther than 1.5. At a
                    // distance of 2.0 it keeps turning; at 1.2 it holds its heading.
                    Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
                }
            }
            else
            {
                // Run ... :(.
                if (!mAttackStarted)
                {
                    // Applies only before an attack has started. Each frame the enemy runs, turns
                    // toward the target, and moves by the full target distance. Once an attack has
                    // begun, falling out of range does nothing here.
                    mAnimationId = AnimationIds.Run;
                    Controller.GoalSpeed = Controller.mRunSpeed;
                    CrossFadeAnimation(mAnimationId, WrapMode.Loop, 1.0f);
                    eq.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
                    eq.Move(mPerception.Knowledge.TargetDirection, mPerception.Knowledge.TargetDistance);            
                }
            }
        }
        public override void Exit() 
        {
            base.Exit();
            // Releases the squad flag only if this action took it in Enter, so another enemy's
            // claim is not cleared.
            if (mAttackGrantedBySquad)
            {
                eq.Squad.WeakAttacking = false;
                mAttackGrantedBySquad = false;
            }
        }
    }

    /// <summary>
    /// Maps incoming damage onto this enemy's reactions: bookkeeping, sounds and effects first,
    /// then a reaction clip whose end is handled in OnAnimationEnd.
    /// </summary>
    public sealed class WeakAHitAction : enemyController.HitAction
    {
        public const string mId = "WeakAHitAction";        
        public override string GetId() {return mId;}
        
        // structor
        public WeakAHitAction(enemyController controller) : base(controller) { }            

        protected override void ProcessStandardAttack()
        {       
            // The damage is stored as LastDamage before health is reduced, so death handling can
            // read the hit that caused it.
            damageParams damageParams = mPerception.Knowledge.DamageParams;
            // keep last hit around for death processing
            eq.LastDamage = damageParams;        
            // turn towards the attacker
            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            // Health is reduced before any animation is chosen, so the Health <= 0 checks below
            // see the value after this hit.
            eq.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);

            eq.EffectManager.Emit(enemyWeakAController.EffectIds.Hit);
            
            // Only one impact sound plays, chosen in the order critical, then normal, then strong.
            // A hit carrying none of these three bits plays no impact sound here.
            if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagCriticalAttack) != 0)
            {
                eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
            }
            else if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagNormalAttack) != 0)
            {
                eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitNorm);                    
            }
            else if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagStrongAttack) != 0)
            {
                eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitStrong);
            }    

            // Normal hits branch on ground, then side, then up. For example, Normal|Ground|Left
            // plays AirTossThrow if AirToss is already playing, KnockdownTossed if the hit was
            // lethal, and HitLeft otherwise.
            if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagNormalAttack) != 0)
            {
                if ((damageParams.mDamageFlags & (uint) damageParams.kDamageFlagGroundAttack) != 0)
                {
                    if ((damageParams.mDamageFlags & (uint) damageParams.kDamageFlagLeftAttack) != 0)
                    {
                        if (CurrentAnimationId() != null && CurrentAnimationId() == AnimationIds.AirToss)
                        {
                            CrossFadeAnimation(AnimationIds.AirTossThrow, WrapMode.ClampForever, 1.0f);
                        }
                        else if (eq.Health <= 0)
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownTossed, WrapMode.ClampForever, 1.0f);
                        }
                        else
                        {
                            CrossFadeAnimation(AnimationIds.HitLeft, WrapMode.ClampForever, 1.0f);
                        }
                    }
                    else if ((damageParams.mDamageFlags & (uint) damageParams.kDamageFlagRightAttack) != 0)
                    {
                        if (CurrentAnimationId() != null && CurrentAnimationId() == AnimationIds.AirToss)
                        {
                            CrossFadeAnimation(AnimationIds.AirTossThrow, WrapMode.ClampForever, 1.0f);
                        }
                        else if (eq.Health <= 0)
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownTossed, WrapMode.ClampForever, 1.0f);
                        }
                        else
                        {
                            CrossFadeAnimation(AnimationIds.HitRight, WrapMode.ClampForever, 1.0f);                            
                        }
                    }
                    else if ((damageParams.mDamageFlags & (uint) damageParams.kDamageFlagUpAttack) != 0 || (damageParams.mDamageFlags & (uint) damageParams.kDamageFlagUpAttack) != 0)
                    {
                        CrossFadeAnimation(AnimationIds.AirToss, WrapMode.ClampForever, 1.0f);
                    }
                    else
                    {
                        // A normal ground hit with no left, right or up bit, such as
                        // WeaponDamageMessage's Normal|Ground, ends here.
                        CrossFadeAnimation(AnimationIds.KnockdownTossed, WrapMode.ClampForever, 1.0f);
                    }
                }
                else if ((damageParams.mDamageFlags & (uint) damageParams.kDamageFlagUpAttack) != 0)
                {
                    if ((damageParams.mDamageFlags & (uint) damageParams.kDamageFlagLeftAttack) != 0 ||
                            (damageParams.mDamageFlags & (uint) damageParams.kDamageFlagRightAttack) != 0)
                    {
                        if (CurrentAnimationId() != null && CurrentAnimationId() == AnimationIds.AirToss)
                        {
                            CrossFadeAnimation(AnimationIds.AirTossThrow, WrapMode.ClampForever, 1.0f);
                        }
                        else
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownTossed, WrapMode.ClampForever, 1.0f);
                        }
                    }
                    else 
                    {
                        CrossFadeAnimation(AnimationIds.KnockdownTossed, WrapMode.ClampForever, 1.0f);                        
                    }        
                }
                else
                {
                    CrossFadeAnimation(AnimationIds.KnockdownTossed, WrapMode.ClampForever, 1.0f);
                }                
            }
            else if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagStrongAttack) != 0)
            {
                if ((damageParams.mDamageFlags & (uint) damageParams.kDamageFlagGroundAttack) != 0)
                {
                    CrossFadeAnimation(AnimationIds.KnockdownTossed, WrapMode.ClampForever, 1.0f);
                }
                else if ((damageParams.mDamageFlags & (uint) damageParams.kDamageFlagUpAttack) != 0)
                {
                    if ((damageParams.mDamageFlags & (uint) damageParams.kDamageFlagUpAttack) != 0)
                    {
                        // A strong up hit with zero damage (below Single.Epsilon) knocks the enemy
                        // down instead of launching it. An amount of 5 launches it into AirToss.
                        if (damageParams.mDamageAmount < System.Single.Epsilon)
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownTossed, WrapMode.ClampForever, 1.0f);
                        }
                        else
                        {
                            CrossFadeAnimation(AnimationIds.AirToss, WrapMode.ClampForever, 1.0f);
                        }
                    }
                    else if ((damageParams.mDamageFlags & (uint) damageParams.kDamageFlagUpAttack) != 0)
                    {
                        CrossFadeAnimation(AnimationIds.AirToss, WrapMode.ClampForever, 1.0f);
                    }
                    else if ((damageParams.mDamageFlags & (uint) damageParams.kDamageFlagLeftAttack) != 0 ||
                                (damageParams.mDamageFlags & (uint) damageParams.kDamageFlagRightAttack) != 0)
                    {
                        if (CurrentAnimationId() != null && CurrentAnimationId() == AnimationIds.AirToss)
                        {
                            CrossFadeAnimation(AnimationIds.AirTossThrow, WrapMode.ClampForever, 1.0f);
                        }
                        else
                        {
                            CrossFadeAnimation(AnimationIds.KnockdownTossed, WrapMode.ClampForever, 1.0f);
                        }
                    }
                    else
                    {
                        CrossFadeAnimation(AnimationIds.KnockdownTossed, WrapMode.ClampForever, 1.0f);
                    }
                }
                else
                {
                    CrossFadeAnimation(AnimationIds.AirTossThrow, WrapMode.ClampForever, 1.0f);
                }
            }
            else
            {
                // Reached when a hit has neither the normal nor the strong bit. For example, the
                // fire ring's Fire-only damage plays the hurt sound and KnockdownTossed here, then
                // gets FireHit below.
                eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Hurt);
                CrossFadeAnimation(AnimationIds.KnockdownTossed, WrapMode.ClampForever, 1.0f);
            }


            // Element effects are added after, and independently of, whichever reaction clip was
            // chosen.
            if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagFireAttack) != 0)
            {
                eq.EffectManager.Emit(enemyWeakAController.EffectIds.FireHit);
            }

            if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagElectricityAttack) != 0)
            {
                eq.EffectManager.Emit(enemyWeakAController.EffectIds.ElectricityHit);
            }
        }

        /// <summary>
        /// Does the same bookkeeping as a standard hit but ignores the flags: it always plays the
        /// critical sound and a knockdown.
        /// </summary>
        protected override void ProcessStormSpecial()
        {
            damageParams damageParams = mPerception.Knowledge.DamageParams;
            // keep last hit around for death processing
            eq.LastDamage = damageParams;
            // turn towards the attacker
            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);
            eq.EffectManager.Emit(enemyWeakAController.EffectIds.Hit);
            eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

            // The KnockdownTossed bag holds one ID, so this always plays KnockdownTossed.
            CrossFadeAnimation(eq.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.ClampForever, 1.0f);
        }

        /// <summary>
        /// Identical to the storm handler, plus the fire effect emitted after the knockdown starts.
        /// </summary>
        protected override void ProcessFireSpecial()
        {
            damageParams damageParams = mPerception.Knowledge.DamageParams;
            // keep last hit around for death processing
            eq.LastDamage = damageParams;
            // turn towards the attacker
            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);
            eq.EffectManager.Emit(enemyWeakAController.EffectIds.Hit);
            eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

            CrossFadeAnimation(eq.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.ClampForever, 1.0f);

            eq.EffectManager.Emit(enemyWeakAController.EffectIds.FireHit);

        }

        protected override bool OnElectricitySpecialStart()
        {
            damageParams damageParams = mPerception.Knowledge.DamageParams;
            // keep last hit around for death processing
            eq.LastDamage = damageParams;
            // turn towards the attacker
            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);
            eq.EffectManager.Emit(enemyWeakAController.EffectIds.Hit);
            eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

            CrossFadeAnimation(eq.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.ClampForever, 1.0f);
            // Emitted with true and stopped in OnElectricitySpecialEnd, so the shock effect lasts
            // for the whole special rather than one burst.
            eq.EffectManager.Emit(enemyWeakAController.EffectIds.ElectricityHit, true);

            return true;
        }

        /// <summary>
        /// Same bookkeeping, sound and knockdown as the storm handler, with no element effect.
        /// </summary>
        protected override void ProcessEchoWakeSpecial()
        {
            damageParams damageParams = mPerception.Knowledge.DamageParams;
            // keep last hit around for death processing
            eq.LastDamage = damageParams;
            // turn towards the attacker
            eq.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            eq.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);
            eq.EffectManager.Emit(enemyWeakAController.EffectIds.Hit);
            eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
            CrossFadeAnimation(eq.SelectRandomFromBag(AnimationBags.KnockdownTossed), WrapMode.ClampForever, 1.0f);
        }

        /// <summary>
        /// The freeze only turns the enemy and starts the frozen effect and sound. It neither
        /// records damage nor reduces health.
        /// </summary>
        protected override bool OnPetriFreezeSpecialStart()
        {
            Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
            Controller.EffectManager.Emit(enemyWeakAController.EffectIds.PetriFreeze, true);
            Controller.AudioManager.PlayRandomSoundEffect(SoundEffectBags.PetriFreeze);
            // Frozen for max time duration
            return true;
        }

        protected override void OnPetriFreezeSpecialEnd()
        {
            // Stops the frozen effect started with the same ID and flag in
            // OnPetriFreezeSpecialStart, then plays the shatter effect and sound.
            Controller.EffectManager.Stop(enemyWeakAController.EffectIds.PetriFreeze, true);
            Controller.EffectManager.Emit(enemyWeakAController.EffectIds.PetriShatter);
            Controller.AudioManager.PlayRandomSoundEffect(SoundEffectBags.PetriShatter);
        }

        protected override void OnElectricitySpecialEnd()
        {
            // Pairs with the emit in OnElectricitySpecialStart.
            eq.EffectManager.Stop(enemyWeakAController.EffectIds.ElectricityHit);
        }

        /// <summary>
        /// Chains reaction clips. AirToss and AirTossThrow lead to a matching death or to
        /// AirTossRecover, while the knockdowns lead to a death or to RecoverStand. Any other clip
        /// falls to the final branch. For example, a lethal KnockdownTossed plays the death sound
        /// and DeathKnockdownTossed; when that ends, the final branch sets Dead and succeeds.
        /// </summary>
        protected override void OnAnimationEnd(string animationId)
        {
            // Once health is at or below zero, every animation end disables the
            // CharacterController.
            if (Controller.Health <= 0) Controller.CharacterController.enabled = false;

            if (animationId == AnimationIds.AirToss)
            {
                if (eq.Health <= 0)
                {
                    eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
                    CrossFadeAnimation(AnimationIds.DeathAirToss, WrapMode.ClampForever, 1.0f);
                }
                else
                {
                    CrossFadeAnimation(AnimationIds.AirTossRecover, WrapMode.ClampForever, 1.0f);
                }
            }
            else if (animationId == AnimationIds.AirTossThrow)
            {
                if (eq.Health <= 0)
                {
                    eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
                    CrossFadeAnimation(AnimationIds.DeathAirTossThrow, WrapMode.ClampForever, 1.0f);
                }
                else
                {
                    CrossFadeAnimation(AnimationIds.AirTossRecover, WrapMode.ClampForever, 1.0f);
                }
            }
            else if (animationId == AnimationIds.KnockdownGround)
            {
                if (eq.Health <= 0)
                {
                    eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
                    CrossFadeAnimation(AnimationIds.DeathKnockdownGround, WrapMode.ClampForever, 1.0f);
                }
                else
                {
                    CrossFadeAnimation(AnimationIds.RecoverStand, WrapMode.ClampForever, 1.0f);
                }
            }
            else if (animationId == AnimationIds.KnockdownTossed)
            {
                if (eq.Health <= 0)
                {
                    eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
                    CrossFadeAnimation(AnimationIds.DeathKnockdownTossed, WrapMode.ClampForever, 1.0f);
                }
                else
                {
                    CrossFadeAnimation(AnimationIds.RecoverStand, WrapMode.ClampForever, 1.0f);
                }
            }
            else if(animationId == AnimationIds.HitLeft  || animationId == AnimationIds.HitRight)
            {
                // A side hit that leaves the enemy alive succeeds at once without a recovery clip.
                // A lethal one uses the air-toss-throw death.
                if (eq.Health <= 0)
                {
                    eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
                    CrossFadeAnimation(AnimationIds.DeathAirTossThrow, WrapMode.ClampForever, 1.0f);
                }
                else
                {
                    Status = Talvavan.BehaviorTree.eStatus.kSuccess;
                }
            }
            else
            {
                if (eq.Health <= 0)
                {
                    mPerception.Knowledge.Dead = true;
                }
                // Recovery clips, death clips and any unlisted clip end the hit action here. Dead
                // is set only when health is gone.
                Status = Talvavan.BehaviorTree.eStatus.kSuccess;
            }
        }
    }

    public sealed class WeakADeathAction : enemyController.DeathAction
    {
        public const string mId = "WeakADeathAction";        
        public override string GetId() {return mId;}
        
        // structor
        public WeakADeathAction(enemyController controller) : base(controller) { }            

        // Play death reaction.
        public override void Enter()
        {
            base.Enter();         
            // Runs the base entry first, then triggers the enemy's death through Die.
            eq.Die();
        }
    }

    /// <summary>
    /// Clip names passed to CrossFadeAnimation and collected in AnimationBags. DeathThrow and
    /// DeathAirTossThrow hold the same string, so either name plays the same clip.
    /// </summary>
    public static class AnimationIds
    {
        public const string AggroIdle               = "AGRO_IDLE";
        public const string AttackA                 = "ATTACK_A";
        public const string AttackB                 = "ATTACK_B";
        public const string KnockdownGround         = "KNOCKDOWN_GROUND";
        public const string KnockdownTossed         = "KNOCKDOWN_TOSSED";    
        public const string DeathKnockdownGround    = "DEATH_KNOCKDOWN_GROUND";
        public const string DeathKnockdownTossed    = "DEATH_KNOCKDOWN_TOSSED";        
        public const string Hit                     = "TAKEDAMAGE";
        public const string HitLeft                 = "TAKEDAMAGE_L";
        public const string HitRight                = "TAKEDAMAGE_R";
        public const string Idle                    = "IDLE";
        public const string Run                     = "RUN";
        public const string RecoverStand            = "RECOVER_STAND";
        public const string StrafeLeft              = "STEP_SIDE_L";
        public const string StrafeRight             = "STEP_SIDE_R";
        public const string Strafe180               = "STEP_180";
        public const string Taunt                   = "TAUNT";                          
        public const string Walk                    = "WALK";
        public const string AirToss                 = "AIRTOSS";
        public const string DeathAirToss            = "DEATH_AIRTOSS";
        public const string AirTossRecover          = "RECOVER_AIRTOSS";
        public const string AirTossThrow            = "AIRTOSS_THROW";
        public const string DeathAirTossThrow       = "DEATH_AIRTOSS_THROW";
        public const string Throw                   = "THROW";
        public const string DeathThrow              = "DEATH_AIRTOSS_THROW";
    }

    public static class BoneNames
    {
        public const string RigRoot = "EnemyWeakA/CATRigHub001";
    }

    /// <summary>
    /// Keys passed to the effect manager. PetriFreeze and ElectricityHit are started in one handler
    /// and stopped in another; the rest are emitted as one-off effects.
    /// </summary>
    public static class EffectIds
    {
        public const string ArmorBuffUp         = "ArmorBuffPowerUp";
        public const string AttackBuffUp        = "AttackBuffPowerUp";
        public const string FireHit             = "EnemyTorched";
        public const string ElectricityHit      = "EnemyShocked";
        public const string Hit                 = "BloodSplatter";
        public const string PetriFreeze         = "EnemyFrozen";
        public const string PetriShatter        = "EnemyFrozenShatter";
    }
}
