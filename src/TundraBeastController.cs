/*
 * Enemy controller for a ground beast: static tables name its sounds, animations and effects, and
 * nested behavior-tree actions supply its idle, attack, hit-reaction and death behavior on top of
 * the base action classes. Incoming damage is handled by TundraBeastHitAction, which reads the
 * latest damage from perception knowledge, applies it, picks sounds and effects from the damage
 * flag bits and alternates hit animations; once health is gone its animation-end handler chains
 * the death animations. Outgoing damage leaves through WeaponDamageMessage. Attacks, damage dealt
 * and most damage taken call FailAnimalLoverAchievement, which increments a beast count on the
 * Onslaught singleton.
 */
using UnityEngine;
using Talvavan.BehaviorTree;

public class TundraBeastController : enemyGroundController {

	/// <summary>
	/// Arrays of sound names passed whole to the audio calls below; Taunt is empty.
	/// </summary>
	public static class SoundEffectBags {
		public static string[] Death = {
			"sfx_tundrabeast_death_1",
			"sfx_tundrabeast_death_2"
		};

		public static string[] Hurt = {
			"sfx_tundrabeast_injury_1",
			"sfx_tundrabeast_injury_2"
		};

		public static string[] HitNorm = {
			"sfx_blade_bodyhit1",
			"sfx_blade_bodyhit2",
			"sfx_blade_bodyhit3",
			"sfx_blade_bodyhit4"
		};

		public static string[] HitStrong = {
			"sfx_heavyblade_bodyhit1",
			"sfx_heavyblade_bodyhit2"
		};

		public static string[] Taunt = {};

		public static string[] Attack = {
			"sfx_tundrabeast_attack_1",
			"sfx_tundrabeast_attack_2",
			"sfx_tundrabeast_attack_3"
		};

		public static string[] CriticalHit = {
			"sfx_criticalhit"
		};

		public static string[] Buff = {
			"sfx_powerup"
		};

        public static string[] PetriFreeze = {
            "sfx_petri_freeze"
        };

        public static string[] PetriShatter = {
            "sfx_petri_freeze_break_out"
        };
	};

	public static class AnimationBags {
		public static string[] Idle = {
			"IDLE_FOOT_GROUND_DIG",
			"IDLE_GRAZING_DRINKING",
			"IDLE_SPECIAL"
		};

		public static string[] Attack = {
			"ATTACK_FOOT_TRAMP",
			"ATTACK_HEAD_BUTT"
		};

	}

	/// <summary>
	/// Starts at full health and registers the beast as EnemyType.Commander.
	/// </summary>
	protected override void OnAwake() {
		Health = MaxHealth;
		mType = EnemyType.Commander;
	}

	protected override void OnReset() {
		base.OnReset();
	}

	/// <summary>
	/// Idle action limited to IDLE, the foot-dig and the grazing animations; how one is chosen is
	/// left to IdleAction.
	/// </summary>
	public sealed class TundraBeastIdleAction : IdleAction {
		public const string mId = "TundraBeastIdleAction";
		public TundraBeastIdleAction(enemyController controller) : base(controller) {
			SetIdleAnimations(new string[]{"IDLE", "IDLE_FOOT_GROUND_DIG", "IDLE_GRAZING_DRINKING"});
		}
		public override string GetId() {
			return mId;
		}
	}

	/// <summary>
	/// Separate idle action holding only IDLE_SPECIAL, addressed by its own id.
	/// </summary>
	public sealed class TundraBeastSpecialIdleAction : IdleAction {
		public const string mId = "TundraBeastSpecialIdleAction";
		public TundraBeastSpecialIdleAction(enemyController controller) : base(controller) {
			SetIdleAnimations(new string[]{"IDLE_SPECIAL"});
		}
		public override string GetId() {
			return mId;
		}
	}

    /// <summary>
    /// Sends AttackDamage to whatever the collider belongs to, skipping this beast's own damage
    /// collider. The target must be tagged Player unless perception knowledge has TargetSameSpecies
    /// set, in which case any other collider is hit. Flags are 9, bits 1 and 8; in
    /// TundraBeastHitAction bit 1 selects the normal hit sound. SendMessageUpwards with
    /// DontRequireReceiver walks up from the collider's object and raises no error when no
    /// DamageMessage handler exists.
    /// </summary>
    public void WeaponDamageMessage(Collider collider) {
		if(collider != DamageCollider) {
			if(collider.CompareTag("Player") || mPerceptionController.Knowledge.TargetSameSpecies) {
				damageParams damageStruct = new damageParams();
				damageStruct.mDamageAmount = AttackDamage;
				damageStruct.mDamageFlags = 9;
				damageStruct.mDamageDirection = ModelTransform.forward;
				collider.gameObject.SendMessageUpwards("DamageMessage", damageStruct, SendMessageOptions.DontRequireReceiver);
				FailAnimalLoverAchievement();
			}
		}
	}
	
	/// <summary>
	/// Both attack actions animate only when base.Enter leaves the action running, so a refused
	/// attack neither plays nor increments the beast count. ClampForever holds the last frame until
	/// another crossfade.
	/// </summary>
	public sealed class TundraBeastHeadButtAttackAction : AttackAction {
		public const string mId = "TundraBeastHeadButtAttackAction";
		private bool mAttackStarted;
		private string mAnimationId;
		public TundraBeastHeadButtAttackAction(enemyController controller) : base(controller) {
		}
		public override string GetId() {
			return mId;
		}
		public override void Enter() {
			base.Enter();
			if(Status != eStatus.kRunning) {
				return;
			}
			CrossFadeAnimation(AnimationIds.AttackHeadButt, WrapMode.ClampForever, 1f, 0f);
			((TundraBeastController)Controller).FailAnimalLoverAchievement();
		}
	}

	public sealed class TundraBeastFootTrampAttackAction : AttackAction {
		public const string mId = "TundraBeastFootTrampAttackAction";
		private bool mAttackStarted;
		private string mAnimationId;
		public TundraBeastFootTrampAttackAction(enemyController controller) : base(controller) {
		}
		public override string GetId() {
			return mId;
		}
		public override void Enter() {
			base.Enter();
			if(Status != eStatus.kRunning) {
				return;
			}
            CrossFadeAnimation(AnimationIds.AttackFootTramp, WrapMode.ClampForever, 1f, 0f);
			((TundraBeastController)Controller).FailAnimalLoverAchievement();
		}
	}

	public sealed class TundraBeastHitAction : HitAction {
		public const string mId = "TundraBeastHitAction";

		public TundraBeastHitAction(enemyController controller) : base(controller) {
		}

		public override string GetId() {
			return mId;
		}

        protected override void ProcessStandardAttack()
        {
            damageParams hitData = mPerception.Knowledge.DamageParams;
            eq.LastDamage = hitData;
            eq.ReduceHealth(hitData.mDamageAmount, hitData.mDamageFlags);

            eq.EffectManager.Emit(EffectIds.Hit, false);

            // Bits are tested in the order 4, 1, 2: flags 5 play the critical sound, flags 9 from
            // WeaponDamageMessage play the normal one, and flags with none of these bits play no
            // hit sound.
            if ((hitData.mDamageFlags & 4) != 0)
            {
                eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
            }
            else if ((hitData.mDamageFlags & 1) != 0)
            {
                eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitNorm);
            }
            else if ((hitData.mDamageFlags & 2) != 0)
            {
                eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitStrong);
            }

            // Alternates sides: a hit during HitLeft plays HitRight, and anything else, including
            // no current animation, plays HitLeft.
            if (CurrentAnimationId() != null && CurrentAnimationId() == AnimationIds.HitLeft)
            {
                CrossFadeAnimation(AnimationIds.HitRight, WrapMode.ClampForever, 1f, 0f);
            }
            else
            {
                CrossFadeAnimation(AnimationIds.HitLeft, WrapMode.ClampForever, 1f, 0f);
            }

            // Element effects are independent of the sound choice, so one hit can emit both fire
            // and electricity effects.
            if ((hitData.mDamageFlags & 4096) != 0)
            {
                eq.EffectManager.Emit(EffectIds.FireHit, false);
            }
            if ((hitData.mDamageFlags & 16384) != 0)
            {
                eq.EffectManager.Emit(EffectIds.ElectricityHit, false);
            }

            ((TundraBeastController)Controller).FailAnimalLoverAchievement();
        }

        /// <summary>
        /// The storm, fire, electricity and echo-wake specials apply damage the same way but always
        /// play the critical sound and a fixed hit side instead of reading the flag bits.
        /// </summary>
        protected override void ProcessStormSpecial()
        {
            damageParams hitData = mPerception.Knowledge.DamageParams;
            eq.LastDamage = hitData;
            eq.ReduceHealth(hitData.mDamageAmount, hitData.mDamageFlags);

            eq.EffectManager.Emit(EffectIds.Hit, false);
            eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

            CrossFadeAnimation(AnimationIds.HitLeft, WrapMode.ClampForever, 1f, 0f);

            ((TundraBeastController)Controller).FailAnimalLoverAchievement();
        }

        protected override void ProcessFireSpecial()
        {
            damageParams hitData = mPerception.Knowledge.DamageParams;
            eq.LastDamage = hitData;
            eq.ReduceHealth(hitData.mDamageAmount, hitData.mDamageFlags);

            eq.EffectManager.Emit(EffectIds.Hit, false);
            eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

            CrossFadeAnimation(AnimationIds.HitRight, WrapMode.ClampForever, 1f, 0f);
            eq.EffectManager.Emit(EffectIds.FireHit, false);

            ((TundraBeastController)Controller).FailAnimalLoverAchievement();
        }

        /// <summary>
        /// OnElectricitySpecialEnd stops the shocked effect emitted here.
        /// </summary>
        protected override bool OnElectricitySpecialStart()
        {
            damageParams hitData = mPerception.Knowledge.DamageParams;
            eq.LastDamage = hitData;
            eq.ReduceHealth(hitData.mDamageAmount, hitData.mDamageFlags);

            eq.EffectManager.Emit(EffectIds.Hit, false);
            eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

            CrossFadeAnimation(AnimationIds.HitLeft, WrapMode.ClampForever, 1f, 0f);

            eq.EffectManager.Emit(EffectIds.ElectricityHit, true);

            ((TundraBeastController)Controller).FailAnimalLoverAchievement();
    
            return true;
        }

        protected override void ProcessEchoWakeSpecial()
        {
            damageParams hitData = mPerception.Knowledge.DamageParams;
            eq.LastDamage = hitData;
            eq.ReduceHealth(hitData.mDamageAmount, hitData.mDamageFlags);

            eq.EffectManager.Emit(EffectIds.Hit, false);
            eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

            CrossFadeAnimation(AnimationIds.HitRight, WrapMode.ClampForever, 1f, 0f);

            ((TundraBeastController)Controller).FailAnimalLoverAchievement();
        }

        /// <summary>
        /// Applies no damage and leaves the beast count alone; it faces the target on the XZ plane
        /// and starts the frozen effect and sound, which OnPetriFreezeSpecialEnd replaces with the
        /// shatter effect and sound.
        /// </summary>
        protected override bool OnPetriFreezeSpecialStart() {

            Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0);

            Controller.EffectManager.Emit(EffectIds.PetriFreeze, true);
            Controller.AudioManager.PlayRandomSoundEffect(SoundEffectBags.PetriFreeze);

            return true;
        }

        protected override void OnPetriFreezeSpecialEnd() {
            Controller.EffectManager.Stop(EffectIds.PetriFreeze, true);
            Controller.EffectManager.Emit(EffectIds.PetriShatter, false);
            Controller.AudioManager.PlayRandomSoundEffect(SoundEffectBags.PetriShatter);
        }

        protected override void OnElectricitySpecialEnd()
        {
            eq.EffectManager.Stop(EffectIds.ElectricityHit, false);
        }

		/// <summary>
		/// With health at 0 or below the character controller is disabled, a finished hit reaction
		/// leads to the death sound and DEATH, a finished DEATH marks knowledge as dead and plays
		/// DEATH_SINK, and any other finished animation ends the action with success. With health
		/// left, any finished animation ends it with success.
		/// </summary>
		protected override void OnAnimationEnd (string animationId)
        {
			
			if (eq.Health <= 0.0f) {
				Controller.CharacterController.enabled = false;
				if (animationId == AnimationIds.HitLeft || animationId == AnimationIds.HitRight) {
                    eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);

                    CrossFadeAnimation(AnimationIds.Death, WrapMode.ClampForever, 1, 0);
                } else if (animationId == AnimationIds.Death) {
                    mPerception.Knowledge.Dead = true;
                    CrossFadeAnimation(AnimationIds.DeathSink, WrapMode.ClampForever, 1, 0);
				} else {
                    Status = eStatus.kSuccess;
				}
			} else {
                Status = eStatus.kSuccess;
			}
		}
	}
	
	public sealed class TundraBeastDeathAction : DeathAction {
		public const string mId = "TundraBeastDeathAction";
		public TundraBeastDeathAction(enemyController controller) : base(controller) {
		}
		public override string GetId() {
			return mId;
		}
		public override void Enter() {
			base.Enter();
			eq.Die(true, true);
		}
	}

    /// <summary>
    /// new hides the inherited AnimationIds, so unqualified AnimationIds in this class and its
    /// nested actions resolve to these names.
    /// </summary>
    new public static class AnimationIds
    {
        public const string AttackHeadButt = "ATTACK_HEAD_BUTT";
        public const string AttackFootTramp = "ATTACK_FOOT_TRAMP";
        public const string Idle = "IDLE";
        public const string IdleGrazingDrinking = "IDLE_GRAZING_DRINKING";
        public const string IdleFootGroundDig = "IDLE_FOOT_GROUND_DIG";
        public const string IdleSpecial = "IDLE_SPECIAL";
        public const string HitLeft = "HIT_REACT_LEFT";
        public const string HitRight = "HIT_REACT_RIGHT";
        public const string Death = "DEATH";
        public const string DeathSink = "DEATH_SINK";
    }

	/// <summary>
	/// Effect names passed to the effect manager by the hit actions and buff handlers.
	/// </summary>
	public static class EffectIds {
		public const string ArmorBuffUp = "ArmorBuffPowerUp";
		public const string AttackBuffUp = "AttackBuffPowerUp";
		public const string FireHit = "EnemyTorched";
		public const string ElectricityHit = "EnemyShocked";
		public const string Hit = "BloodSplatter";
        public const string PetriFreeze = "EnemyFrozen";
        public const string PetriShatter = "EnemyFrozenShatter";
    }

	/// <summary>
	/// Only increments the beast count on the Onslaught singleton; called on attacks, damage dealt
	/// and damage received.
	/// </summary>
	public void FailAnimalLoverAchievement() {
		Onslaught.Instance.IncrementBeastCount();
	}

    /// <summary>
    /// Both buff handlers play the first Buff sound as a one-shot and emit the matching power-up
    /// effect, so Buff must stay non-empty.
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
