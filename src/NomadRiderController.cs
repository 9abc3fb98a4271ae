/*
 * Defines a strong ground enemy whose behaviour is split into nested action classes, driven
 * through Enter, Exit, movement and animation-end hooks that return eStatus results. Each action
 * sets its animations and fills in hooks of its base action, reaching the enemy through
 * Controller, mPerception and eq. Damage flows both ways. WeaponDamageMessage sends damageParams
 * out to whatever the weapon touches, while NomadRiderHitAction reads the damageParams stored in
 * perception knowledge, lowers health, and picks sounds and effects from flag bits. The nested
 * static classes hold the string ids for sounds, animations and effects that these actions pass to
 * the audio, animation and effect managers.
 */
using System;
using Talvavan.BehaviorTree;
using UnityEngine;

/// <summary>
/// enemy controller class, to handle nomad rider enemies
/// </summary>
public class NomadRiderController : enemyGroundController
{
	/// <summary>
	/// Runs on wake: health starts at MaxHealth and the enemy is marked as the Strong type.
	/// </summary>
	protected override void OnAwake()
	{
		// init health
		this.Health = this.MaxHealth;
		
		// strong enemy
		this.mType = EnemyType.Strong;
	}
	
	/// <summary>
	/// Overriden
	/// </summary>
	protected override void OnReset()
	{
		base.OnReset();
	}

	/// <summary>
	/// Called with a collider the weapon touched, it turns the contact into a DamageMessage for
	/// that collider's object, carrying AttackDamage, a fixed flag value and the model's facing as
	/// the hit direction.
	/// </summary>
	public void WeaponDamageMessage(Collider collider)
	{
		// Skips this enemy's own damage collider, so the weapon cannot hurt its bearer.
		if(collider != this.DamageCollider)
		{
			// Only Player-tagged colliders are damaged, unless perception reports the target as
			// the same species, in which case any other collider is.
			if( collider.CompareTag("Player") || this.mPerceptionController.Knowledge.TargetSameSpecies )
			{
				// damage colllider's object
				damageParams dps = new damageParams();
				dps.mDamageAmount = this.AttackDamage;
				// 9 has bits 1 and 8 set. A NomadRiderHitAction receiving it tests bit 4 first,
				// which is clear, then bit 1, which is set, so it plays a HitNorm sound; neither
				// 4096 nor 16384 is set, so no fire or electricity effect follows.
				dps.mDamageFlags = 9u;
				dps.mDamageDirection = this.ModelTransform.forward;
				// SendMessageUpwards calls DamageMessage on the collider's object and each of its
				// parents, and DontRequireReceiver keeps Unity from logging an error when none of
				// them has that method.
				collider.gameObject.SendMessageUpwards("DamageMessage", dps, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

    #region SoundEffectBags
    /// <summary>
    /// Sound id arrays. The hit action plays a random entry from a bag, while the buff handlers
    /// always play the first entry of Buff, so Buff must keep at least one entry.
    /// </summary>
    public static class SoundEffectBags
    {
        public static string[] Death = new string[] { 
            "sfx_nomadwarrior_death_1", "sfx_nomadwarrior_death_2","sfx_nomadwarrior_death_3", "sfx_tundrabeast_death_1","sfx_tundrabeast_death_2"};
        
        public static string[] Hurt = new string[] { 
            "sfx_nomadwarrior_injured_1", "sfx_nomadwarrior_injured_2", "sfx_nomadwarrior_injured_3", "sfx_tundrabeast_injury_1","sfx_tundrabeast_injury_2"};
        
        public static string[] HitNorm = new string[] { 
            "sfx_blade_bodyhit1", "sfx_blade_bodyhit2", "sfx_blade_bodyhit3", "sfx_blade_bodyhit4" }; 

        public static string[] HitStrong = new string[] { 
            "sfx_heavyblade_bodyhit1", "sfx_heavyblade_bodyhit2" };

        public static string[] Taunt = new string[] {
            
        };

        public static string[] Attack = new string[] { 
            "sfx_nomadwarrior_attack_1", "sfx_nomadwarrior_attack_2", "sfx_nomadwarrior_attack_3", 
            "sfx_tundrabeast_attack_1","sfx_tundrabeast_attack_2","sfx_tundrabeast_attack_3"};
        
        public static string[] CriticalHit = new string[] { 
            "sfx_criticalhit" };

        public static string[] Buff = new string[] { 
            "sfx_powerup" };

		/// <summary>
		/// Single-entry bags, played when the petrify freeze starts and when it ends.
		/// </summary>
		public static string[] PetriFreeze = new string[] {
			"sfx_petri_freeze"
		};

		public static string[] PetriShatter = new string[] {
			"sfx_petri_freeze_break_out"
		};

    }
    #endregion SoundEffectBags

    #region AnimationBags
    /// <summary>
    /// Death is the bag OnAnimationEnd draws from when a hit reaction ends with no health left.
    /// Each of its three entries has a matching branch there that chains to a sink animation, so a
    /// new entry needs a new branch as well.
    /// </summary>
    public static class AnimationBags
    {
        public static string[] Death = new string[] { "DEATH_RIDER_ATTACHED", "DEATH_RIDER_DETACH", "DEATH_RIDER_DETACH_TUMBLE" }; 
        public static string[] Attack = new string[] { "ATTACK_SPEAR" };
    }
    #endregion AnimationBags

    #region Enemy actions
    /// <summary>
    /// The idle and taunt actions only supply their animation and sound lists, and their base
    /// actions do the rest.
    /// </summary>
    public sealed class NomadRiderIdleAction : enemyController.IdleAction
    {
        public const string mId = "NomadRiderIdleAction";
        
        public NomadRiderIdleAction(enemyController controller) : base(controller)
        {
            SetIdleAnimations(new string[] { "IDLE" });
        }

        public override string GetId()
        {
            return NomadRiderIdleAction.mId;
        }
    }

    public sealed class NomadRiderTauntAction : enemyController.TauntAction
    {
        public const string mId = "NomadRiderTauntAction";

        public NomadRiderTauntAction(enemyController controller) : base(controller)
        {
            SetTauntAnimations(new string[] { "TAUNT" });
            SetTauntSounds(NomadRiderController.SoundEffectBags.Taunt);
        }

        public override string GetId()
        {
            return NomadRiderTauntAction.mId;
        }
    }    

    /// <summary>
    /// Runs toward the target at run speed with RUN looping, and eases into RUN_TO_IDLE when the
    /// base reports arrival or being stuck.
    /// </summary>
    public sealed class NomadRiderApproachTargetAction : enemyGroundController.ApproachTargetAction
    {
        public const string mId = "NomadRiderApproachTargetAction";

        public NomadRiderApproachTargetAction(enemyController controller) : base(controller) { }

        public override string GetId()
        {
            return NomadRiderApproachTargetAction.mId;
        }

        public override void Enter()
        {
            base.Enter();
            
            this.CrossFadeAnimation("RUN", WrapMode.Loop, 1.0f, 0.0f);
        }

        protected override void OnMove(Vector3 direction)
        {
            // GoalSpeed is set on every move step, so run speed is reasserted each time even if
            // something else changed it.
            this.Controller.GoalSpeed = this.Controller.mRunSpeed;
            this.Controller.Move(direction, 1.0f);
        }

        protected override void OnArrivedAtGoal()
        {
			// Arrival can be reported again on later updates, and the id check keeps the
			// transition from being restarted each time.
			if (this.CurrentAnimationId() != "RUN_TO_IDLE")
				this.CrossFadeAnimation("RUN_TO_IDLE", WrapMode.ClampForever, 1.0f, 0.0f);
        }
        
        protected override void OnStuck()
        {
			// Uses the same guard as OnArrivedAtGoal, so being stuck ends in the same transition.
			if (this.CurrentAnimationId() != "RUN_TO_IDLE")
				this.CrossFadeAnimation("RUN_TO_IDLE", WrapMode.ClampForever, 1.0f, 0.0f);
        }
    }

    public sealed class NomadRiderGetIntoEngageFormationAction : enemyGroundController.GetIntoEngageFormationAction
    {
        public const string mId = "NomadRiderGetIntoEngageFormationAction";

        public NomadRiderGetIntoEngageFormationAction(enemyController controller) : base(controller)
        {
            this.SetAnimations("RUN", "TURN_LEFT", "TURN_RIGHT");
        }

        public override string GetId()
        {
            return NomadRiderGetIntoEngageFormationAction.mId;
        }

    }

    public sealed class NomadRiderSearchForTargetAction : enemyGroundController.SearchForTargetAction
    {
        public const string mId = "NomadRiderSearchForTargetAction";

        public NomadRiderSearchForTargetAction(enemyController controller) : base(controller)
        {
            this.SetWalkAnimation("RUN");
        }

        public override string GetId()
        {
            return NomadRiderSearchForTargetAction.mId;
        }
    }
    
    public sealed class NomadRiderTurnTowardsTargetAction : enemyController.TurnTowardsTargetAction
    {
        public const string mId = "NomadRiderTurnTowardsTargetAction";

        public NomadRiderTurnTowardsTargetAction(enemyController controller) : base(controller)
        {
            this.SetTurnAnimations("TURN_LEFT", "TURN_RIGHT");
        }

        public override string GetId()
        {
            return NomadRiderTurnTowardsTargetAction.mId;
        }
    }

    /// <summary>
    /// Backs away from the target: RUN is crossfaded with -0.5 where the approach passes 1.0,
    /// movement uses walk speed, and arriving or getting stuck ends the action.
    /// </summary>
    public sealed class NomadRiderRetreatAwayFromTargetAction : enemyGroundController.RetreatAwayFromTargetAction
    {
        public const string mId = "NomadRiderRetreatAwayFromTargetAction";

        public NomadRiderRetreatAwayFromTargetAction(enemyController controller) : base(controller){        }

        public override string GetId()
        {
            return NomadRiderRetreatAwayFromTargetAction.mId;
        }

        public override void Enter()
        {
            base.Enter();
            
            this.CrossFadeAnimation("RUN", WrapMode.Loop, -0.5f, 0.0f);
        }

        protected override void OnMove(Vector3 direction)
        {

            this.Controller.GoalSpeed = this.Controller.mWalkSpeed;
            this.Controller.Move(direction, 1.0f);
        }

        protected override void OnArrivedAtGoal()
        {
            // Success on reaching the retreat goal and failure when stuck let the parent tree node
            // choose what comes next.
            this.Status = eStatus.kSuccess;
        }

        protected override void OnStuck()
        {
            this.Status = eStatus.kFailure;
        }
    }
    
    /// <summary>
    /// Head-butt attack that plays ATTACK_HEAD_BUTT once the base Enter has left the action
    /// running.
    /// </summary>
    public sealed class AttackHeadButtAction : enemyGroundController.AttackAction
    {
        public const string mId = "AttackHeadButtAction";
		private bool mAttackStarted = false;

        public AttackHeadButtAction(enemyController controller) : base(controller) {  }

        public override string GetId()
        {
            return AttackHeadButtAction.mId;
        }

        public override void Enter()
        {
            base.Enter();
            // The base Enter may already have ended the action, and in that case no attack
            // animation is started.
            if(this.Status != eStatus.kRunning) return;
            this.CrossFadeAnimation("ATTACK_HEAD_BUTT", WrapMode.ClampForever, 1.0f, 0.0f);
        }
    }

    /// <summary>
    /// Spear attack from range. Enter refuses targets that are close or off-screen, claims the
    /// squad's strong-attack flag when allowed, and wires callbacks to the LaserSpear effect that
    /// hold the effect fixed while it is active and launch it at the target on detach.
    /// </summary>
    public sealed class AttackSpearAction : enemyGroundController.AttackAction
    {
        public const string mId = "AttackSpearAction";

        /// <summary>
        /// True only while this action holds the squad's StrongAttacking flag, so Exit clears the
        /// flag only if this action set it.
        /// </summary>
        private bool mAttackGrantedBySquad;
		private string mAnimationId;
		private effectInstanceManager mLaserSpearEffectManager;

         public AttackSpearAction(enemyController controller) : base(controller)
        {
             // Sets the base's mFailOnNotClearView to false, so that base check does not end this
             // attack.
             mFailOnNotClearView = false;
        }

        public override string GetId()
        {
            return AttackSpearAction.mId;
        }
        
        public override void Enter()
        {
			base.Enter();
            
			if(this.Status != eStatus.kRunning) return;

            // Too close or off-screen fails at once. For example, a target at 3.5 units is
            // rejected, while one at 4.0 passes this test.
            if ( (this.mPerception.Knowledge.TargetDistance < 4.0f) || (!this.Controller.IsOnScreen()))
            {
                this.Status = eStatus.kFailure;
                return;
            }

            // assume aggro'd but only after checking range
            mAttackGrantedBySquad = false;
            // Without a squad, or when CanStrongAttack is false, the attack still goes on but does
            // not set StrongAttacking.
            if (this.eq.Squad != null && this.eq.Squad.CanStrongAttack)
            {
                this.mAttackGrantedBySquad = true;
                this.eq.Squad.StrongAttacking = true;
            }

			// hook up the laser spear effect
			if(mLaserSpearEffectManager == null)
			{
				// The effect manager is cached, so this lookup and the callback wiring happen only
				// on the first Enter and later Enters reuse them.
				mLaserSpearEffectManager = Controller.EffectManager.GetEffectGo("LaserSpear").GetComponent<effectInstanceManager>();
                mLaserSpearEffectManager.OnActivateListener = new effectInstanceManager.OnActivateCallback(OnSpearEffectActivated);
                mLaserSpearEffectManager.OnDetachListener = new effectInstanceManager.OnDetachCallback(OnSpearEffectDetached);
			}
			
			// play idle animation
			this.CrossFadeAnimation("ATTACK_SPEAR_IDLE", WrapMode.ClampForever, 1.0f, 0.0f);
        }

        /// <summary>
        /// Releases the squad flag before the base exit and clears the marker, so a second Exit
        /// changes nothing further.
        /// </summary>
        public override void Exit()
        {
            // release attact permission
            if (this.mAttackGrantedBySquad)
            {
                this.eq.Squad.StrongAttacking = false;
                this.mAttackGrantedBySquad = false;
            }

            base.Exit();
        }
		
		//------------------------------------
		private void OnSpearEffectDetached(effectInstanceManager effectManager)
		{
			if(effectManager.rigidbody == null)
			{
				Debug.LogError("effect gameobject: " + effectManager.name + " requires a rigid body component!");
			}
			
			// get target direction
			Vector3 direction = (mPerception.Knowledge.TargetPosition + Vector3.up - effectManager.transform.position).normalized;
			
			// Aims one unit above the target position. For example, a target at (0,0,10) and an
			// effect at (0,1,0) give (0,1,10)-(0,1,0) = (0,0,10), normalized to (0,0,1), so the
			// effect faces +z and is pushed with (0,0,100).
			effectManager.transform.rotation = Quaternion.LookRotation(direction);
			// Turning kinematic off hands the effect to physics, since AddForce does not move a
			// kinematic rigidbody.
			effectManager.rigidbody.isKinematic = false;
			effectManager.rigidbody.AddForce(direction * 100f);
		}

		//------------------------------------
		private void OnSpearEffectActivated(effectInstanceManager effectManager)
		{
			// this needs rigid body component
			if(effectManager.rigidbody == null)
			{
				Debug.LogError("effect gameobject: " + effectManager.name + " requires a rigid body component!");
			}
			
			// Kinematic while active, so physics does not move the effect until the detach
			// callback releases it.
			effectManager.rigidbody.isKinematic = true;
		}
    }

    /// <summary>
    /// Reacts to damage and to special attacks, with each route running ProcessStandardAttack.
    /// OnAnimationEnd then chooses between success, a death animation chain, or marking the enemy
    /// dead.
    /// </summary>
    public sealed class NomadRiderHitAction : enemyController.HitAction
    {
        public const string mId = "NomadRiderHitAction";
        
        public NomadRiderHitAction(enemyController controller) : base(controller){ }

        public override string GetId()
        {
            return NomadRiderHitAction.mId;
        }

        protected override void ProcessStandardAttack()
        {
            // Damage is read from perception knowledge and recorded as LastDamage before health is
            // lowered.
            damageParams dps = this.mPerception.Knowledge.DamageParams;
            this.eq.LastDamage = dps;
            this.eq.ReduceHealth(dps.mDamageAmount, dps.mDamageFlags);
            this.eq.EffectManager.Emit(NomadRiderController.EffectIds.Hit, false);
            
            // Only one hit sound plays, chosen by the first set bit in the order 4, 1, 2. For
            // example, flags 5 play CriticalHit, flags 3 play HitNorm, and flags 8 play none.
            if ((dps.mDamageFlags & 4u) != 0u)
            {
                this.eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(NomadRiderController.SoundEffectBags.CriticalHit);
            }
            else if ((dps.mDamageFlags & 1u) != 0u)
            {
                this.eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(NomadRiderController.SoundEffectBags.HitNorm);
            }
            else if ((dps.mDamageFlags & 2u) != 0u)
            {
                this.eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(NomadRiderController.SoundEffectBags.HitStrong);
            }

            // ClampForever holds the last frame, and OnAnimationEnd for HIT_REACTION decides what
            // follows.
            this.CrossFadeAnimation(NomadRiderController.AnimationIds.Hit, WrapMode.ClampForever, 1.0f, 0.0f);
            
            // fire
            if((dps.mDamageFlags & 4096u) != 0u)
            {
                // Bits 4096 and 16384 are tested apart from the sound choice, so one hit can show
                // both effects together with the blood splatter.
                this.eq.EffectManager.Emit(NomadRiderController.EffectIds.FireHit, false);
            }
            
            // electricity
            if ((dps.mDamageFlags & 16384u) != 0u)
            {
                this.eq.EffectManager.Emit(NomadRiderController.EffectIds.ElectricityHit, false);
            }
        }

        #region Specials

        /// <summary>
        /// Storm, fire and echo-wake specials are handled exactly like a standard hit.
        /// </summary>
        protected override void ProcessStormSpecial() 
        {
            this.ProcessStandardAttack(); 
        }

        protected override void ProcessFireSpecial() 
        { 
            this.ProcessStandardAttack(); 
        }

        /// <summary>
        /// Adds the shock effect on top of a standard hit and returns true, and
        /// OnElectricitySpecialEnd stops that effect.
        /// </summary>
        protected override bool OnElectricitySpecialStart() 
        {
            this.ProcessStandardAttack();
            this.eq.EffectManager.Emit(NomadRiderController.EffectIds.ElectricityHit, true);
            return true;
        }
        
        protected override void OnElectricitySpecialEnd() 
        {
            this.eq.EffectManager.Stop(NomadRiderController.EffectIds.ElectricityHit, false);
        }

        protected override void ProcessEchoWakeSpecial() 
        { 
            this.ProcessStandardAttack();
        }

        /// <summary>
        /// Freeze start plays a standard hit, then the frozen effect and sound. The end stops the
        /// frozen effect and replaces it with the shatter effect and sound.
        /// </summary>
        protected override bool OnPetriFreezeSpecialStart() 
        {            
            this.ProcessStandardAttack();

            this.eq.EffectManager.Emit(NomadRiderController.EffectIds.PetriFreeze, true);
            this.eq.AudioManager.PlayRandomSoundEffect(NomadRiderController.SoundEffectBags.PetriFreeze);
            
            return true;
        }
        
        protected override void OnPetriFreezeSpecialEnd() 
        {
            this.eq.EffectManager.Stop(NomadRiderController.EffectIds.PetriFreeze, true);
            this.eq.EffectManager.Emit(NomadRiderController.EffectIds.PetriShatter, false);
            this.Controller.AudioManager.PlayRandomSoundEffect(NomadRiderController.SoundEffectBags.PetriShatter);
        }

        #endregion Specials

        #region ANIMATION Events
        /// <summary>
        /// Chains animations to finish a hit or a death. Traced with no health left: HIT_REACTION
        /// ends and a random death animation such as DEATH_RIDER_DETACH starts. When that ends,
        /// DEATH_RIDER_DETACH_SINK starts, and when the sink ends, the last branch sets Dead and
        /// succeeds.
        /// </summary>
        protected override void OnAnimationEnd(string animationId)
        {
			// turn off collider
			if(this.Controller.Health <= 0.0f)
			{
				// Runs on every animation end once health is zero or less, so the
				// CharacterController is off from the first finished animation after death.
				this.Controller.CharacterController.enabled = false;
			}

            // Drawn on every call but used only by the sink branches, in the slot where other
            // calls pass 1.0, so each sink gets a value between 0.8 and 1.2.
            float smasherSpeedup =  this.Controller.RandomGenerator.Range(0.8f, 1.2f);
            
            if (animationId == NomadRiderController.AnimationIds.Hit)
            {
                if (this.Controller.Health <= 0.0f)
                {
                     CrossFadeAnimation(Controller.SelectRandomFromBag(NomadRiderController.AnimationBags.Death), WrapMode.ClampForever, 1.0f, 0.0f);
                }
                else
                {
                    // A surviving enemy ends the hit action here, so the tree can move on.
                    this.Status = eStatus.kSuccess;
                }
            }
			else if(animationId == NomadRiderController.AnimationIds.DeathRiderAttached)
			{
				CrossFadeAnimation(NomadRiderController.AnimationIds.DeathRiderAttachedSink, WrapMode.ClampForever, smasherSpeedup, 0.0f);
			}
			else if(animationId == NomadRiderController.AnimationIds.DeathRiderDetach)
			{
				CrossFadeAnimation(NomadRiderController.AnimationIds.DeathRiderDetachSink, WrapMode.ClampForever, smasherSpeedup, 0.0f);
			}
			else if(animationId == NomadRiderController.AnimationIds.DeathRiderDetachTumble)
			{
				CrossFadeAnimation(NomadRiderController.AnimationIds.DeathRiderDetachTumbleSink, WrapMode.ClampForever, smasherSpeedup, 0.0f);
			}
            else
            {
                // Sink animations and any other animation land here, so after a death Dead is set
                // only once the whole chain has played.
                if (this.eq.Health <= 0.0f)
                {
                    this.mPerception.Knowledge.Dead = true;
                }
                
                this.Status = eStatus.kSuccess;
            }
        }
        #endregion ANIMATION Events
    }

    public sealed class NomadRiderDeathAction : enemyController.DeathAction
    {
        public const string mId = "NomadRiderDeathAction";
         public NomadRiderDeathAction(enemyController controller) : base(controller){ }

        public override string GetId()
        {
            return NomadRiderDeathAction.mId;
        }
        /// <summary>
        /// Calls Die right after the base entry.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            eq.Die(true, true);
        }
    }

    #endregion Enemy actions

    #region AnimationIds
    /// <summary>
    /// Animation ids. Several actions above use the same strings as literals, so renaming one means
    /// changing both places.
    /// </summary>
    public static class AnimationIds
    {
		// attack
        public const string AttackHeadButt = "ATTACK_HEAD_BUTT";
        public const string AttackSpearIdle = "ATTACK_SPEAR_IDLE";
		public const string AttackSpear = "ATTACK_SPEAR";

		// death
		public const string DeathRiderAttached 			= "DEATH_RIDER_ATTACHED";
		public const string DeathRiderDetach 			= "DEATH_RIDER_DETACH";
		public const string DeathRiderDetachTumble 		= "DEATH_RIDER_DETACH_TUMBLE";
		public const string DeathRiderAttachedSink 		= "DEATH_RIDER_ATTACHED_SINK";
		public const string DeathRiderDetachSink 		= "DEATH_RIDER_DETACH_SINK";
		public const string DeathRiderDetachTumbleSink 	= "DEATH_RIDER_DETACH_TUMBLE_SINK";
		
		// movement
        public const string Idle = "IDLE";
        public const string Run = "RUN";
        public const string RunToIdle = "RUN_TO_IDLE";
        public const string TurnLeft = "TURN_LEFT";
        public const string TurnRight = "TURN_RIGHT";
        public const string Taunt = "TAUNT";

        /// <summary>
        /// The hit action starts this id and OnAnimationEnd matches it to route the end of a hit.
        /// </summary>
        public const string Hit = "HIT_REACTION";

       
    }
    #endregion AnimationIds

    #region EffectIds
    /// <summary>
    /// Effect names passed to EffectManager Emit and Stop. FireHit and ElectricityHit follow damage
    /// flag bits, and the rest follow hits, specials and buffs.
    /// </summary>
    public static class EffectIds
    {
        public const string ArmorBuffUp = "ArmorBuffPowerUp";
        public const string AttackBuffUp = "AttackBuffPowerUp";
        public const string FireHit = "EnemyTorched";
        public const string ElectricityHit = "EnemyShocked";
        public const string Hit = "BloodSplatter";
        public const string PetriFreeze = "EnemyFrozen";
        public const string PetriShatter =  "EnemyFrozenShatter";
    }
    #endregion EffectIds

    /// <summary>
    /// Both buff handlers play the first Buff sound once and emit their matching effect.
    /// </summary>
    protected override void OnArmorBuffApplied()
    {
        this.mAudioManager.PlayOneShot(NomadRiderController.SoundEffectBags.Buff[0]);
        this.mEffectManager.Emit(NomadRiderController.EffectIds.ArmorBuffUp, false);
    }
    
    protected override void OnAttackBuffApplied()
    {
        this.mAudioManager.PlayOneShot(NomadRiderController.SoundEffectBags.Buff[0]);
        this.mEffectManager.Emit(NomadRiderController.EffectIds.AttackBuffUp, false);
    }
}
