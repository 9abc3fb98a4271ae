/*
 * Defines the commander enemy. Its melee weapon sends damage to players, or to same-species
 * targets when perception allows it. The nested behavior-tree actions each wrap a base action from
 * the ground-enemy framework, supply the commander's clips, speeds and sounds, and report kSuccess
 * or kFailure through Status so the tree can move on. The hit action turns incoming damage flags
 * into a hit or knockdown clip. Each time a knockdown clip ends, it picks a death or recover
 * follow-up, until the chain finishes. The buff action times a magic cast, a trail effect flying
 * to a squad ally, and a timed armor or attack buff on that ally.
 */
using UnityEngine;
using Talvavan.BehaviorTree;

/// <summary>
/// Commander specialization of enemyGroundController. The nested action classes take a plain
/// enemyController in their constructors, so they reach commander-specific data only through the
/// static tables at the end of the class.
/// </summary>
public class enemyCommanderController : enemyGroundController
{
	//-------------------------------------------------------------------------
	public enemyCommanderController()
	{
	}

	//-------------------------------------------------------------------------
	override protected void OnAwake()
	{
		// Setup our default values
		Health = MaxHealth;
		// The type tag is set after Health is filled from MaxHealth. OnReset below sets it again
		// after the base reset, so both start paths end with the commander type.
		mType = EnemyType.Commander;
	}

	//-------------------------------------------------------------------------
	public void WeaponDamageMessage(Collider collider)
	{
		// Make sure we don't hit ourselves
		if (collider != DamageCollider)
		{
			// Only damage other players or stupid enemies
			if (collider.CompareTag("Player") || mPerceptionController.Knowledge.TargetSameSpecies)
			{
				// Reached only when the collider is not our own DamageCollider and is either
				// tagged Player or allowed by TargetSameSpecies; with that flag set, two
				// commanders can hit each other. A fresh damageParams is built for each hit, with
				// its amount from AttackDamage and its direction from the model's forward vector.
				damageParams damageParams = new damageParams();
				damageParams.mDamageAmount = AttackDamage;
				// The Strong and Ground bits are combined with bitwise OR. If a CommanderHitAction
				// processes this set, which has no Normal, Up or Down bit, it picks
				// KnockdownGroundToss.
				damageParams.mDamageFlags = (uint)damageParams.kDamageFlagStrongAttack | (uint)damageParams.kDamageFlagGroundAttack;
				damageParams.mDamageDirection = ModelTransform.forward;
				// SendMessageUpwards calls DamageMessage on the collider's GameObject and on each
				// of its parents. DontRequireReceiver stops a collider with no receiver from
				// raising an error.
				collider.gameObject.SendMessageUpwards("DamageMessage", damageParams, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	//-------------------------------------------------------------------------
	override protected void OnReset()
	{
		// Setup our default values
		base.OnReset();
		// base.OnReset runs first and the type is reassigned afterwards, so anything the base
		// reset writes to mType is replaced.
		mType = EnemyType.Commander;
	}

	//-------------------------------------------------------------------------
	static public class SoundEffectBags
	{
		/// <summary>
		/// Sound name lists that the taunt, hit, special-damage, death and freeze handlers below
		/// pass to the audio manager.
		/// </summary>
		static public string[] Death = new string[] { "sfx_commander_death" };
		static public string[] Hurt = new string[] { "sfx_commander_hurt1", "sfx_commander_hurt2" };
		static public string[] HitNorm = new string[] { "sfx_blade_bodyhit1", "sfx_blade_bodyhit2", "sfx_blade_bodyhit3", "sfx_blade_bodyhit4" };
		static public string[] HitStrong = new string[] { "sfx_heavyblade_bodyhit1", "sfx_heavyblade_bodyhit2" };
		static public string[] CriticalHit = new string[] { "sfx_criticalhit" };
		static public string[] Taunt = new string[] { "sfx_weaksoldier_taunt" };
		static public string[] Attack = new string[] { "sfx_commander_attack_1", "sfx_commander_attack_2" };
		static public string[] PetriFreeze = new string[] { "sfx_petri_freeze" };
		static public string[] PetriShatter = new string[] { "sfx_petri_freeze_break_out" };
	}

	//-------------------------------------------------------------------------
	static public class AnimationBags
	{
		/// <summary>
		/// Animation id lists built from AnimationIds. The approach-and-attack action indexes
		/// Attack directly. The special-damage handlers pass KnockdownGroundToss, which holds a
		/// single entry, to SelectRandomFromBag.
		/// </summary>
		static public string[] Death = new string[] { AnimationIds.KnockdownGroundDeath, AnimationIds.KnockdownGroundTossDeath };
		static public string[] KnockdownGroundToss = new string[] { AnimationIds.KnockdownGroundToss };
		static public string[] Attack = new string[] { AnimationIds.AttackA, AnimationIds.AttackB };
	}
	
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	#region CommanderIdleAction

	//-------------------------------------------------------------------------
	public class CommanderIdleAction : IdleAction
	{
		//---------------------------------------------------------------------
		// Access
		public const string mId = "CommanderIdleAction";

		//---------------------------------------------------------------------
		public CommanderIdleAction(enemyController controller)
			: base(controller)
		{
			// Idle uses the plain and aggro idle clips; how one is chosen between them is left to
			// IdleAction.
			SetIdleAnimations(new string[] { AnimationIds.Idle, AnimationIds.AggroIdle });
		}

		//---------------------------------------------------------------------
		public override string GetId()
		{
			return mId;
		}
	}

	#endregion

	//-------------------------------------------------------------------------
	#region CommanderTauntAction

	//-------------------------------------------------------------------------
	public class CommanderTauntAction : TauntAction
	{
		//---------------------------------------------------------------------
		// Access
		public const string mId = "CommanderTauntAction";

		//---------------------------------------------------------------------
		public CommanderTauntAction(enemyController controller)
			: base(controller)
		{
			// Only the clip and sound sets are supplied here; everything else about the taunt
			// comes from TauntAction.
			SetTauntAnimations(new string[] { AnimationIds.Taunt });
			SetTauntSounds(SoundEffectBags.Taunt);
		}

		//---------------------------------------------------------------------
		public override string GetId()
		{
			return mId;
		}
	}

	#endregion

	//-------------------------------------------------------------------------
	#region CommanderTurnTowardsTargetAction

	//-------------------------------------------------------------------------
	public class CommanderTurnTowardsTargetAction : TurnTowardsTargetAction
	{
		//---------------------------------------------------------------------
		// Access
		public const string mId = "CommanderTurnTowardsTargetAction";

		//---------------------------------------------------------------------
		public CommanderTurnTowardsTargetAction(enemyController controller)
			: base(controller)
		{
			// Turning in place uses the left and right side-step clips for the two turn
			// directions.
			SetTurnAnimations(AnimationIds.StrafeLeft, AnimationIds.StrafeRight);
		}

		//---------------------------------------------------------------------
		public override string GetId()
		{
			return mId;
		}
	}

	#endregion

	//-------------------------------------------------------------------------
	#region CommanderRetreatAwayFromTargetAction

	//-------------------------------------------------------------------------
	public class CommanderRetreatAwayFromTargetAction : RetreatAwayFromTargetAction
	{
		//---------------------------------------------------------------------
		// Access
		public const string mId = "CommanderRetreatAwayFromTargetAction";

		//---------------------------------------------------------------------
		public CommanderRetreatAwayFromTargetAction(enemyController controller)
			: base(controller)
		{
		}

		//---------------------------------------------------------------------
		public override string GetId()
		{
			return mId;
		}

		//---------------------------------------------------------------------
		override public void Enter()
		{
			base.Enter();
			// The walk loop starts with -1 where the approach action passes 1, the same value the
			// support-position action uses when moving against the target direction.
			CrossFadeAnimation(AnimationIds.Walk, WrapMode.Loop, -1, 0);
		}

		//---------------------------------------------------------------------
		override protected void OnMove(Vector3 direction)
		{
			// GoalSpeed is set on every move call, so a speed left behind by another action is
			// overwritten while retreating.
			Controller.GoalSpeed = Controller.mWalkSpeed;

			// Figure out how fast we need to move
			Vector3 distanceToGoal = mGoalPosition - Controller.GetPosition();
			// The speed factor is the remaining distance clamped to 1..3. A goal 0.4 units away
			// gives 1, 2.2 units gives 2.2, and 7 units gives 3. The factor shrinks near the goal
			// but never drops below 1.
			float moveSpeed = Mathf.Clamp(distanceToGoal.magnitude, 1.0f, 3.0f);
			Controller.Move(direction, moveSpeed);
		}

		//---------------------------------------------------------------------
		override protected void OnArrivedAtGoal()
		{
			// Reaching the goal ends the retreat with success, and OnStuck below ends it with
			// failure, so the tree can choose another branch.
			Status = eStatus.kSuccess;
		}

		//---------------------------------------------------------------------
		override protected void OnStuck()
		{
			Status = eStatus.kFailure;
		}
	}

	#endregion

	//-------------------------------------------------------------------------
	#region CommanderApproachTargetAction

	//-------------------------------------------------------------------------
	public sealed class CommanderApproachTargetAction : ApproachTargetAction
	{
		//---------------------------------------------------------------------
		// Access
		public const string mId = "CommanderApproachTargetAction";

		//---------------------------------------------------------------------
		public CommanderApproachTargetAction(enemyController controller)
			: base(controller)
		{
		}

		//---------------------------------------------------------------------
		public override string GetId()
		{
			return mId;
		}

		//---------------------------------------------------------------------
		override public void Enter()
		{
			base.Enter();
			// Run loop for the approach; OnMove below sets GoalSpeed to mRunSpeed to match it.
			CrossFadeAnimation(AnimationIds.Run, WrapMode.Loop, 1, 0);
		}

		//---------------------------------------------------------------------
		override protected void OnMove(Vector3 direction)
		{
			Controller.GoalSpeed = Controller.mRunSpeed;

			// Figure out how fast we need to move
			Vector3 distanceToGoal = mCurrentGoalPosition - Controller.GetPosition();
			// Same 1..3 clamp as the retreat, but measured to mCurrentGoalPosition from the base
			// approach action. For example, 1.5 units away gives a factor of 1.5.
			float moveSpeed = Mathf.Clamp(distanceToGoal.magnitude, 1.0f, 3.0f);
			Controller.Move(direction, moveSpeed);
		}

		//---------------------------------------------------------------------
		override protected void OnArrivedAtGoal()
		{
			Status = eStatus.kSuccess;
		}

		//---------------------------------------------------------------------
		override protected void OnStuck()
		{
			Status = eStatus.kFailure;
		}
	}

	#endregion

	//-------------------------------------------------------------------------
	#region CommanderSearchForTargetAction

	//-------------------------------------------------------------------------
	public class CommanderSearchForTargetAction : SearchForTargetAction
	{
		//---------------------------------------------------------------------
		// Access
		public const string mId = "CommanderSearchForTargetAction";

		//---------------------------------------------------------------------
		public CommanderSearchForTargetAction(enemyController controller)
			: base(controller)
		{
			// Searching uses the plain walk clip; how the search moves comes from
			// SearchForTargetAction.
			SetWalkAnimation(AnimationIds.Walk);
		}

		//---------------------------------------------------------------------
		public override string GetId()
		{
			return mId;
		}
	}

	#endregion

	//-------------------------------------------------------------------------
	#region CommanderApproachAndAttackAction

	//-------------------------------------------------------------------------
	public sealed class ApproachAndAttackAction : AttackAction
	{
		//---------------------------------------------------------------------
		// Access
		public const string mId = "ApproachAndAttackAction";
	
		//---------------------------------------------------------------------
		// Members
		private bool mAttackStarted = false;
		/// <summary>
		/// Drawn once in Enter. While it is false, the commander walks toward the target for the
		/// whole approach, whatever the target's facing.
		/// </summary>
		private bool mRun = false;
		/// <summary>
		/// The last clip this action crossfaded, whether walk, run or an attack. Exit stops it, so
		/// it has to be updated each time a new clip is started.
		/// </summary>
		private string mAnimationId;
		
		//---------------------------------------------------------------------
		public ApproachAndAttackAction(enemyController controller)
			: base (controller)
		{
		}

		//---------------------------------------------------------------------
		public override string GetId()
		{
			return mId;
		}

		//---------------------------------------------------------------------
		override public void Enter()
		{
			base.Enter();
			// Each approach starts with no attack chosen, so the first in-range Update picks one.
			mAttackStarted = false;
			// Whether to run when the target faces away is drawn once per approach.
			mRun = (Controller.RandomGenerator.Range(0, 2) == 1);
		}

		//---------------------------------------------------------------------
		public override void Update()
		{
			// Are we in range to attack?
			if (mPerception.IsTargetWithinAttackDistance())
			{
				// Use our walk speed.
				Controller.GoalSpeed = Controller.mWalkSpeed;

				// Pick a random attack
				if (!mAttackStarted)
				{
					// mAttackStarted makes this pick happen once per stay in range. The first
					// in-range Update chooses AttackA or AttackB by an index drawn with Range(0,
					// Length). Later in-range Updates leave that clip playing and only keep
					// turning.
					mAnimationId = AnimationBags.Attack[Controller.RandomGenerator.Range(0, AnimationBags.Attack.Length)];
					CrossFadeAnimation(mAnimationId, WrapMode.Once, 1, 0);
					mAttackStarted = true;
				}
			}

			// Move towards the target.
			else
			{
				// Walk faster towards the target if we are facing away from them.
				if ( (Vector3.Dot(Controller.transform.forward, mPerception.Knowledge.TargetFacingDirection) < 0.0f) &&
					mRun )
				{
					// Run!
					mAnimationId = AnimationIds.Run;
					// Running needs both a negative dot product and mRun from Enter. A negative
					// dot means our forward and the target's facing direction are more than 90
					// degrees apart. Facing each other head-on gives a dot of -1, so that case
					// runs when mRun is true.
					Controller.GoalSpeed = Controller.mRunSpeed;
				}
				else
				{
					// Slow and steady wins the race.
					mAnimationId = AnimationIds.Walk;
					Controller.GoalSpeed = Controller.mWalkSpeed;
				}

				// Crossfade between the walking animations
				CrossFadeAnimation(mAnimationId, WrapMode.Loop, 1, 0);
				// Leaving attack range clears the flag, so coming back into range picks a fresh
				// attack clip. The move below uses a fixed factor of 1.
				mAttackStarted = false;

				// Move towards the target.
				Controller.Move(mPerception.Knowledge.TargetDirection, 1.0f);
			}

			// Always turn to face the target.
			Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
		}

		//---------------------------------------------------------------------
		override public void Exit()
		{
			base.Exit();
			// base.Exit runs first. Only the clip recorded in mAnimationId is then stopped.
			StopAnimation(mAnimationId);
		}
    }
    #endregion

	//-------------------------------------------------------------------------
	#region CommanderHitAction

	//-------------------------------------------------------------------------
	public class CommanderHitAction : HitAction
	{
		//---------------------------------------------------------------------
		// Access
		public const string mId = "CommanderHitAction";

		//---------------------------------------------------------------------
		public CommanderHitAction(enemyController controller)
			: base(controller)
		{
		}

		//---------------------------------------------------------------------
		public override string GetId()
		{
			return mId;
		}

		//---------------------------------------------------------------------
		override protected void ProcessStandardAttack()
		{
			// Damage is applied before any reaction is chosen, so the Health <= 0 checks below see
			// the result of this hit. The damage is also stored as LastDamage, and the commander
			// turns toward the target first.
			damageParams damageParams = mPerception.Knowledge.DamageParams;
			Controller.LastDamage = damageParams;
			Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
			Controller.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);

			// Blood splat and some sound!
			Controller.EffectManager.Emit(EffectIds.Hit, false);
			// At most one hit sound plays, by priority: Critical beats Normal, and Normal beats
			// Strong. Flags with none of the three play no hit sound.
			if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagCriticalAttack) != 0)
			{
				Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
			}
			else if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagNormalAttack) != 0)
			{
				Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitNorm);
			}
			else if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagStrongAttack) != 0)
			{
				Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitStrong);
			}

			// Basic Weapon Hits
			if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagNormalAttack) != 0)
			{
				// Is this a combo that yields a stronger hit reaction?
				if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagGroundAttack) != 0)
				{
					// Normal is tested before Strong, so a set holding both takes this path for
					// its animation. With Normal plus Ground, Left wins over Right, and both sides
					// follow the same order. A current air flop turns the hit into an air toss;
					// otherwise a lethal hit becomes a ground toss; otherwise the matching side
					// hit plays.
					if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagLeftAttack) != 0)
					{
						if (CurrentAnimationId() != null && CurrentAnimationId() == AnimationIds.KnockdownAirFlop)
						{
							CrossFadeAnimation(AnimationIds.KnockdownAirToss, WrapMode.Once, 1, 0);
						}
						else if (Controller.Health <= 0.0f)
						{
							CrossFadeAnimation(AnimationIds.KnockdownGroundToss, WrapMode.Once, 1, 0);
						}
						else
						{
							CrossFadeAnimation(AnimationIds.HitLeft, WrapMode.Once, 1, 0);
						}
					}
					else if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagRightAttack) != 0)
					{
						// If you are "falling", this combo gives you a "toss" whether you are dead or not.
						if (CurrentAnimationId() != null && CurrentAnimationId() == AnimationIds.KnockdownAirFlop)
						{
							CrossFadeAnimation(AnimationIds.KnockdownAirToss, WrapMode.Once, 1, 0);
						}
						else if (Controller.Health <= 0.0f)
						{
							CrossFadeAnimation(AnimationIds.KnockdownGroundToss, WrapMode.Once, 1, 0);
						}
						else
						{
							CrossFadeAnimation(AnimationIds.HitRight, WrapMode.Once, 1, 0);
						}
					}
					else
					{
						// Straight medium toss. Or death.
						if (Controller.Health <= 0.0f)
						{
							// Normal plus Ground with neither side bit: a lethal hit tosses.
							// Otherwise the hits alternate, so a hit landing while HitLeft plays
							// shows HitRight, and any other current clip gets HitLeft.
							CrossFadeAnimation(AnimationIds.KnockdownGroundToss, WrapMode.Once, 1, 0);
						}
						// Alternate the hit reaction if you get hit again.
						else if (CurrentAnimationId() != null && CurrentAnimationId() == AnimationIds.HitLeft)
						{
							CrossFadeAnimation(AnimationIds.HitRight, WrapMode.Once, 1, 0);
						}
						else
						{
							CrossFadeAnimation(AnimationIds.HitLeft, WrapMode.Once, 1, 0);
						}
					}
				}
				// A "normal hit", there are many combos that bring us here too so we need to check further here.
				else if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagNormalAttack) != 0)
				{
					// Handle left/right hits that still do normal damage.
					if ((damageParams.mDamageFlags & ((uint)damageParams.kDamageFlagLeftAttack | (uint)damageParams.kDamageFlagRightAttack)) != 0)
					{
						// Flop around crazy!
						if (CurrentAnimationId() != null && CurrentAnimationId() == AnimationIds.KnockdownAirFlop)
						{
							// Normal without Ground: any side bit turns a current air flop into an
							// air toss. Every other case in this branch ends in
							// KnockdownGroundToss, whether or not the hit is lethal.
							CrossFadeAnimation(AnimationIds.KnockdownAirToss, WrapMode.Once, 1, 0);
						}
						else
						{
							// Standard down. Using toss always for now.
							CrossFadeAnimation(AnimationIds.KnockdownGroundToss, WrapMode.Once, 1, 0);
						}
					}
					// Standard normal hits.
					else
					{
						// Badass animation here too.
						CrossFadeAnimation(AnimationIds.KnockdownGroundToss, WrapMode.Once, 1, 0);
					}
				}
			}
			// Basic Weapon Yield Hits
			else if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagStrongAttack) != 0)
			{
				// Combo gives you a fast base weapon attack, and fast recovery.
				if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagGroundAttack) != 0)
				{
					// We hit you hard just move on the next target. Dismissive.
					if ((damageParams.mDamageFlags & ((uint)damageParams.kDamageFlagUpAttack | (uint)damageParams.kDamageFlagDownAttack)) != 0)
					{
						// If you were "tossed" you get a flop around, and then come back up.
						CrossFadeAnimation(AnimationIds.KnockdownAirFlop, WrapMode.Once, 1, 0);
					}
					// Down and out! Knocked to the ground! RARR!
					else
					{
						// Strong plus Ground with neither Up nor Down gives a ground toss. With Up
						// or Down, the air flop plays instead, and its end handler later picks
						// recover or death.
						CrossFadeAnimation(AnimationIds.KnockdownGroundToss, WrapMode.Once, 1, 0);
					}
				}
				// A "normal hit", there are many combos that bring us here too so we need to check further here.
				else if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagStrongAttack) != 0)
				{
					// We got hit in the air.
					if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagUpAttack) != 0)
					{
						// We got hit while already "up", and you flop around and return to attention
						CrossFadeAnimation(AnimationIds.KnockdownAirFlop, WrapMode.Once, 1, 0);
					}
					// We got hit from the ground.
					else if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagDownAttack) != 0)
					{
						// We got hit while already in the air
						if (damageParams.mDamageAmount < Mathf.Epsilon)	// This is a check for Reflect to work correctly
						{
							// Strong plus Down without Ground: a damage amount below
							// Mathf.Epsilon, such as 0, picks the ground toss, and any positive
							// amount flops. A set that also holds Ground is caught by the branch
							// above and never gets here.
							CrossFadeAnimation(AnimationIds.KnockdownGroundToss, WrapMode.Once, 1, 0);
						}
						else
						{
							CrossFadeAnimation(AnimationIds.KnockdownAirFlop, WrapMode.Once, 1, 0);
						}
					}
					else
					{
						// Standard "yield".
						CrossFadeAnimation(AnimationIds.KnockdownGroundToss, WrapMode.Once, 1, 0);
					}
				}
				else
				{
					CrossFadeAnimation(AnimationIds.KnockdownGroundToss, WrapMode.Once, 1, 0);
				}
			}
			else
			{
				// Flags with neither Normal nor Strong, for example Fire alone, still knock the
				// commander down with a ground toss.
				CrossFadeAnimation(AnimationIds.KnockdownGroundToss, WrapMode.Once, 1, 0);
			}

			// chubby you a badge for being on fires.
			if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagFireAttack) != 0)
			{
				// Element effects are added independently of the reaction chosen above, so a hit
				// carrying both Fire and Electricity emits both effects.
				Controller.EffectManager.Emit(EffectIds.FireHit, false);
			}
			// chubby you a badge for being shockery
			if ((damageParams.mDamageFlags & (uint)damageParams.kDamageFlagElectricityAttack) != 0)
			{
				Controller.EffectManager.Emit(EffectIds.ElectricityHit, false);
			}
		}

		//---------------------------------------------------------------------
		override protected void ProcessStormSpecial()
		{
			// The storm, fire, electricity and echo-wake handlers share this opening: record
			// LastDamage, face the target, and reduce health. Each then plays the critical-hit
			// sound and crossfades the clip drawn from the single-entry ground-toss bag.
			damageParams damageParams = mPerception.Knowledge.DamageParams;
			Controller.LastDamage = damageParams;
			Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
			Controller.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);

			// Blood splat and flaming death sound.
			Controller.EffectManager.Emit(EffectIds.Hit, false);
			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

			// Cool death animation.
			CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownGroundToss), WrapMode.Once, 1, 0);
		}

		//---------------------------------------------------------------------
		override protected void ProcessFireSpecial()
		{
			// Same sequence as the storm special, with the FireHit effect in place of the blood
			// splatter.
			damageParams damageParams = mPerception.Knowledge.DamageParams;
			Controller.LastDamage = damageParams;
			Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
			Controller.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);

			// Blood splat and flaming death sound.
			Controller.EffectManager.Emit(EffectIds.FireHit, false);
			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

			// Cool death animation.
			CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownGroundToss), WrapMode.Once, 1, 0);

			// Loop the burning effect.
			Controller.EffectManager.Emit(EffectIds.FireHit, false);
		}

		//---------------------------------------------------------------------
		override protected bool OnElectricitySpecialStart()
		{
			// After the shared damage sequence, the shocked effect is emitted with true as the
			// second argument, where the one-shot hit effects pass false. OnElectricitySpecialEnd
			// stops it with a matching Stop call.
			damageParams damageParams = mPerception.Knowledge.DamageParams;
			Controller.LastDamage = damageParams;
			Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
			Controller.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);

			// Blood splat and flaming death sound.
			Controller.EffectManager.Emit(EffectIds.Hit, false);
			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

			// Cool death animation.
			CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownGroundToss), WrapMode.Once, 1, 0);
			// Sparkley death.
			Controller.EffectManager.Emit(EffectIds.ElectricityHit, true);
			return true;
		}

		//---------------------------------------------------------------------
		override protected void OnElectricitySpecialEnd()
		{
			Controller.EffectManager.Stop(EffectIds.ElectricityHit, false);
		}

		//---------------------------------------------------------------------
		override protected void ProcessEchoWakeSpecial()
		{
			// Echo wake runs the shared damage sequence but emits no visual effect, only the
			// critical-hit sound and the toss clip.
			damageParams damageParams = mPerception.Knowledge.DamageParams;
			Controller.LastDamage = damageParams;
			Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
			Controller.ReduceHealth(damageParams.mDamageAmount, damageParams.mDamageFlags);
			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

			// Cool death animation.
			CrossFadeAnimation(Controller.SelectRandomFromBag(AnimationBags.KnockdownGroundToss), WrapMode.Once, 1, 0);
		}

		//---------------------------------------------------------------------
		override protected bool OnPetriFreezeSpecialStart()
		{
			// Freeze start turns toward the target and starts the frozen effect and sound, without
			// reading the damage parameters or changing health.
			Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
			Controller.EffectManager.Emit(EffectIds.PetriFreeze, true);
			Controller.AudioManager.PlayRandomSoundEffect(SoundEffectBags.PetriFreeze);

			return true;
		}

		//---------------------------------------------------------------------
		override protected void OnPetriFreezeSpecialEnd()
		{
			// Ending the freeze stops the frozen effect, then emits the shatter effect and plays
			// its sound.
			Controller.EffectManager.Stop(EffectIds.PetriFreeze, true);
			Controller.EffectManager.Emit(EffectIds.PetriShatter);
			Controller.AudioManager.PlayRandomSoundEffect(SoundEffectBags.PetriShatter);
		}

    //---------------------------------------------------------------------
    override protected void OnAnimationEnd(string animationId)
    {
		// Turn off the collider when it's dead.
		if (Controller.Health <= 0.0f)
		{
			// Any clip ending at zero or lower health disables the CharacterController, so a dying
			// commander stops colliding even while follow-up death clips still play.
			Controller.CharacterController.enabled = false;
		}

		// Each knockdown clip chains one follow-up: a death clip with the death sound at zero
		// health, otherwise the matching recover clip. The follow-ups are not tested in this
		// chain, so their end falls to the last branch. For example, a lethal air flop ends,
		// AirFlopDeath plays, and when that ends the action sets Knowledge.Dead and succeeds.
		if (animationId == AnimationIds.KnockdownAirFlop)
		{
			if (Controller.Health <= 0.0f)
			{
				Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
				CrossFadeAnimation(AnimationIds.KnockdownAirFlopDeath, WrapMode.Once, 1, 0);
			}
			else
			{
				CrossFadeAnimation(AnimationIds.KnockdownAirFlopRecover, WrapMode.Once, 1, 0);
			}
		}
		else if (animationId == AnimationIds.KnockdownAirToss)
		{
			if (Controller.Health <= 0.0f)
			{
				Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
				CrossFadeAnimation(AnimationIds.KnockdownAirTossDeath, WrapMode.Once, 1, 0);
			}
			else
			{
				CrossFadeAnimation(AnimationIds.KnockdownAirTossRecover, WrapMode.Once, 1, 0);
			}
		}
		// Standard Ground Knockdown
		else if (animationId == AnimationIds.KnockdownGround)
		{
			if (Controller.Health <= 0.0f)
			{
				Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
				CrossFadeAnimation(AnimationIds.KnockdownGroundDeath, WrapMode.Once, 1, 0);
			}
			else
			{
				CrossFadeAnimation(AnimationIds.KnockdownGroundRecover, WrapMode.Once, 1, 0);
			}
		}
		// "Tossed" knockdown animations.
		else if (animationId == AnimationIds.KnockdownGroundToss)
		{
			if (Controller.Health <= 0.0f)
			{
				Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Death);
				CrossFadeAnimation(AnimationIds.KnockdownGroundTossDeath, WrapMode.Once, 1, 0);
			}
			else
			{
				CrossFadeAnimation(AnimationIds.KnockdownGroundTossRecover, WrapMode.Once, 1, 0);
			}
		}
		// Animation Clean Up
		else
		{
			// If you reached this animation by being dead, then you are DEAD!
			if (Controller.Health <= 0.0f)
			{
				// You are dead. You are gone. You are no longer an enemy.
				mPerception.Knowledge.Dead = true;
			}

			// Any other clip end finishes the hit action with success. That includes HitLeft,
			// HitRight and every death or recover clip.
			Status = eStatus.kSuccess;
		}
	}
    }

    #endregion

	//-------------------------------------------------------------------------
	#region CommanderGetInBehindAction

	//-------------------------------------------------------------------------
	public class GetIntoSupportPosition : GroundBaseAction
	{
		//---------------------------------------------------------------------
		// Access
		public const string mId = "GetIntoSupportPosition";

		//---------------------------------------------------------------------
		// Members
		private Vector3 mGoalPosition;
		/// <summary>
		/// Layer mask holding only the Wall layer bit, so the linecast in Enter ignores every other
		/// layer.
		/// </summary>
		private int mWallMask = 1 << LayerMask.NameToLayer("Wall");

		//---------------------------------------------------------------------
		public GetIntoSupportPosition(enemyController controller)
			: base(controller)
		{
		}

		//---------------------------------------------------------------------
		public override string GetId()
		{
			return mId;
		}

		//---------------------------------------------------------------------
		override public void Enter()
		{
			base.Enter();

			// Goal position is a point directly behind our target unless we hit a wall.
			Vector3 randomTargetDirection = Controller.GetRandomDirection(-mPerception.Knowledge.TargetDirection, -45, 45);
			// The goal sits three quarters of the engage distance from the target. Its direction
			// is picked by GetRandomDirection within -45..45 of the negated target direction. With
			// mEngageDistance 8, the goal is 6 units from the target.
			mGoalPosition = mPerception.Knowledge.TargetPosition + (randomTargetDirection * mPerception.mEngageDistance * 0.75f);
			RaycastHit hit;
			// The linecast runs from the target toward the goal against walls only. If a wall lies
			// between them, the goal moves to the hit point and is pushed out along the wall
			// normal by the CharacterController radius, so the capsule fits beside the wall.
			if (Physics.Linecast(mPerception.Knowledge.TargetPosition, mGoalPosition, out hit, mWallMask))
			{
				mGoalPosition = hit.point + hit.normal * Controller.CharacterController.radius;
			}

			// The navigator path is requested once here; Update then follows it toward the stored
			// goal.
			Controller.RequestNavigatorTrackingPath(mGoalPosition, Controller.mWalkSpeed);

			if(Controller.DebugEnemy)
				Debug.DrawLine(mPerception.Knowledge.TargetPosition, mGoalPosition, Color.green, 1.0f);
		}

		//---------------------------------------------------------------------
		public override void Update()
		{
			base.Update();

			// Generate our move direction
			Vector3 moveDirection;
			// The commander moves only when UpdateNavigator yields a direction this frame. Stuck
			// and arrival are still checked on frames without movement.
			if (Controller.UpdateNavigator(mGoalPosition, out moveDirection))
			{
				// Move!
				Move(moveDirection, mPerception.Knowledge.TargetDirection);
			}

			// Check for stuck
			if (Controller.Navigator.IsStuck)
			{
				// Stuck is tested before arrival, so if both are reported in the same frame the
				// action fails.
				Status = eStatus.kFailure;
				return;
			}

			// Check for arrived
			if (Controller.Navigator.ArrivedAtGoal)
			{
				Status = eStatus.kSuccess;
				return;
			}
		}

		//---------------------------------------------------------------------
		override public void Exit()
		{
			base.Exit();
		}

		//---------------------------------------------------------------------
		private void Move(Vector3 moveDirection, Vector3 targetDirection)
		{
			// Play the correct sidestep animation, or walking if we are heading directly towards our target
			float directionAlignment = Vector3.Dot(moveDirection, targetDirection);
			// Heading towards or away from target.
			if (directionAlignment > 0.5f)
			{
				// For unit vectors, a dot above 0.5 means under 60 degrees between the move and
				// target directions, so the walk plays forward. Below -0.5, the same walk plays
				// with -1.
				CrossFadeAnimation(AnimationIds.Walk, WrapMode.Loop, 1, 0);
				Controller.GoalSpeed = Controller.mWalkSpeed;
			}
			else if (directionAlignment < -0.5f)
			{
				CrossFadeAnimation(AnimationIds.Walk, WrapMode.Loop, -1, 0);
				Controller.GoalSpeed = Controller.mWalkSpeed;
			}
			// Sidestep towards or away target.
			else
			{
				// Between those bounds the move is mostly sideways. The sign of the cross
				// product's y picks the clip. For example, moving along +z with the target along
				// +x gives y = 1, which plays StrafeLeft.
				Controller.GoalSpeed = Controller.mSideStepSpeed;
				bool playLeft = Vector3.Cross(moveDirection, targetDirection).y > 0;
				if (playLeft)
				{
					CrossFadeAnimation(AnimationIds.StrafeLeft, WrapMode.Loop, 1, 0);
				}
				else
				{
					CrossFadeAnimation(AnimationIds.StrafeRight, WrapMode.Loop, 1, 0);
				}
			}

			// The commander faces the target whatever the move direction, which is why sideways
			// and backward movement use the strafe and reversed-walk clips.
			Controller.TurnTowardsDirection(targetDirection);
			Controller.Move(moveDirection, 1.0f);
		}
	}

	#endregion

	//-------------------------------------------------------------------------
	#region CommanderBuffAllyAction

	//-------------------------------------------------------------------------
	public class CommanderBuffAllyAction : BaseAction
	{
		//---------------------------------------------------------------------
		// Buff type an enemy is performing.
		protected enum BuffType
		{
			/// <summary>
			/// Unknown is the value before CastBuff chooses a type; SpawnTrailEffect spawns nothing
			/// for it, and ApplyBuff applies nothing.
			/// </summary>
			Unknown = 0,
			ArmorBuff,
			AttackBuff,
		}

		//---------------------------------------------------------------------
		// Access
		public const string mId = "BuffAllyAction";

		//---------------------------------------------------------------------
		// Members
		protected bool mApplyingBuff;
		/// <summary>
		/// Stage flags for one buff run. mApplyingBuff is set once a target is found and the cast
		/// starts. mCastedEffect is set once the trail is launched. mAppliedBuff is set once the
		/// buff is handed to the ally.
		/// </summary>
		protected bool mCastedEffect;
		protected bool mAppliedBuff;

		/// <summary>
		/// Times in seconds, compared with mTimeLapsed. The cast comes at mCastEffectTime, the buff
		/// lands at cast time plus fly time, and success comes no earlier than mBuffAnimDuration.
		/// </summary>
		protected float mCastEffectTime;
		protected float mEffectFlyTime;
		protected float mBuffAnimDuration;

		protected BuffType mBuffType;
		/// <summary>
		/// The ally that receives the buff; it is null when there is no squad or the squad returns
		/// no candidate.
		/// </summary>
		protected enemyController mBuffTargetController;
		private Transform mBuffEffectTransform;

		//---------------------------------------------------------------------
		public CommanderBuffAllyAction(enemyController controller)
			: base(controller)
		{
			// Resolved once at construction from the BoneNames.BuffEffect path under the
			// controller's transform. CastBuff reads its position when spawning the trail.
			mBuffEffectTransform = Controller.transform.FindChild(BoneNames.BuffEffect);
		}

		//---------------------------------------------------------------------
		public override string GetId()
		{
			return mId;
		}

		//---------------------------------------------------------------------
		override public void Enter()
		{
			base.Enter();
			mApplyingBuff = false;
			mCastedEffect = false;
			mAppliedBuff = false;

			// All stage values are reset on every Enter, so an earlier run of this instance leaves
			// no flags or recomputed fly time behind.
			mCastEffectTime = 1.25f;
			mEffectFlyTime = 0.50f;
			mBuffAnimDuration = 2.0f;

			mBuffType = BuffType.Unknown;
    	    mBuffTargetController = null;
			if (Controller.Squad != null)
			{
				// Only an ally returned by FindEnemyWithoutStatusBuffs starts the cast. With no
				// squad or no candidate, mApplyingBuff stays false and the first Update fails.
				mBuffTargetController = Controller.Squad.FindEnemyWithoutStatusBuffs();
				if (mBuffTargetController != null)
				{
					StartApplyingBuff();
				}
			}
		}

		//---------------------------------------------------------------------
		public override void Update()
		{
			base.Update();
			// The || short-circuits, so mBuffTargetController is only dereferenced when
			// mApplyingBuff is true, which is set only once a target was found. A target at zero
			// health fails the action at any stage.
			if (!mApplyingBuff || mBuffTargetController.Health <= 0.0f)
			{
				Status = eStatus.kFailure;
			}
			else
			{
				Vector3 position = mBuffTargetController.GetPosition();
				Controller.TurnTowardsTarget(position);

				if (!mCastedEffect && mTimeLapsed >= mCastEffectTime)
				{
					CastBuff();
				}

	    	    // applyTime uses the fly time that CastBuff computes, and CastBuff runs earlier in
	    	    // the same Update, so the buff never lands before the cast. An ally 10 units away
	    	    // is cast at 1.25 s with a 0.75 s flight, gets the buff at 2.0 s and succeeds in
	    	    // that same Update. At 4 units, apply comes at 1.55 s and success waits until 2.0
	    	    // s.
	    	    float applyTime = mCastEffectTime + mEffectFlyTime;
				if (!mAppliedBuff && mTimeLapsed >= applyTime)
				{
					ApplyBuff();
				}

				if (mAppliedBuff && mTimeLapsed >= mBuffAnimDuration)
				{
					Status = eStatus.kSuccess;
				}
			}
		}

		//---------------------------------------------------------------------
		protected void StartApplyingBuff()
		{
			if(Controller.DebugEnemy)
				Debug.Log("Applying a Buff to:" + mBuffTargetController.name);
			mApplyingBuff = true;

			// The cast clip plays once. The timers in Update, not the clip's end, decide when the
			// buff lands and when the action ends.
			CrossFadeAnimation(AnimationIds.MagicCast, WrapMode.Once, 1, 0);
		}

		//---------------------------------------------------------------------
		protected void CastBuff()
		{
			mCastedEffect = true;
			// The buff type is chosen at cast time, before the trail is spawned, because
			// SpawnTrailEffect selects the trail by type.
			ChooseBuff();
			if (mBuffTargetController != null)
			{
				Vector3 target = mBuffTargetController.GetPosition();
				float distance = Controller.GetDistanceToTarget(target);

				// Fly time scales with distance at 0.075 s per unit, so 10 units gives 0.75 s. The
				// trail controller receives this same duration, and Update uses it to time
				// ApplyBuff.
				mEffectFlyTime = distance * 0.075f;
				GameObject trailEffectGo = SpawnTrailEffect(mBuffEffectTransform.position);
				if (trailEffectGo != null)
				{
					BuffTrailController buffTrailController = trailEffectGo.GetComponent<BuffTrailController>();
					if (buffTrailController != null)
					{
						buffTrailController.FlyDuration = mEffectFlyTime;
						buffTrailController.TargetController = mBuffTargetController;
						buffTrailController.FlyToTarget();
					}
				}
			}
		}

		//---------------------------------------------------------------------
		protected void ChooseBuff()
		{
			// Rolls below 75 give the attack buff and all others the armor buff; a roll of 40
			// gives AttackBuff and a roll of 80 gives ArmorBuff.
			int randomRange = Controller.RandomGenerator.Range(1, 100);
			if (randomRange < 75)
			{
				mBuffType = BuffType.AttackBuff;
			}
			else
			{
				mBuffType = BuffType.ArmorBuff;
			}
		}

		//---------------------------------------------------------------------
		protected GameObject SpawnTrailEffect(Vector3 position)
		{
			// Maps the buff type to its trail effect id. Unknown leaves the id empty and the
			// method returns null, which CastBuff checks before configuring the trail.
			GameObject trailEffect = null;
			string effectId = string.Empty;
			switch (mBuffType)
			{
			case BuffType.ArmorBuff:
				effectId = EffectIds.ArmorBuffTrail;
				break;
			case BuffType.AttackBuff:
				effectId = EffectIds.AttackBuffTrail;
				break;
			}
			if (effectId != string.Empty)
			{
				// The effect is emitted first and its GameObject fetched afterwards, so CastBuff
				// can set up that object's BuffTrailController.
				Controller.EffectManager.Emit(effectId);
				trailEffect = Controller.EffectManager.GetEffectGo(effectId);
			}
			return trailEffect;
		}

		//---------------------------------------------------------------------
		protected void ApplyBuff()
		{
			mAppliedBuff = true;
			if (mBuffTargetController != null)
			{
				// Each case builds a Buff from its value and a 30-second duration and hands it to
				// the ally's matching Apply call. With Unknown, no case matches and nothing is
				// applied.
				switch (mBuffType)
				{
				case BuffType.ArmorBuff:
					{
						float armorBuffValue = 0.5f;	// In addition to the amount unmodified.
						float buffDuration = 30.0f;	// Seconds (30 should be good)
						enemyController.Buff armorBuff = new enemyController.Buff(armorBuffValue, buffDuration);
						mBuffTargetController.ApplyArmorBuff(armorBuff);

					}
					break;
				case BuffType.AttackBuff:
					{
						float attackBuffValue = 1.5f;	// In addition to the Damage unmodified.
						float buffDuration = 30.0f;	// Seconds (30 should be good)
						enemyController.Buff attackBuff = new enemyController.Buff(attackBuffValue, buffDuration);
						mBuffTargetController.ApplyAttackBuff(attackBuff);
					}
					break;
				}
			}
		}
	}

	#endregion

	//-------------------------------------------------------------------------
	#region CommanderDeathAction

	//-------------------------------------------------------------------------
	public sealed class CommanderDeathAction : DeathAction
	{
		//---------------------------------------------------------------------
		// Access
		public const string mId = "CommanderDeathAction";

		//---------------------------------------------------------------------
		public CommanderDeathAction(enemyController controller)
			:
			base(controller)
		{
		}

		//---------------------------------------------------------------------
		public override string GetId()
		{
			return mId;
		}

		//---------------------------------------------------------------------
		override public void Enter()
		{
			base.Enter();
			// Die is called with both flags true once the base DeathAction setup has run.
			Controller.Die(true, true);
		}
	}

	#endregion

	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	static public class AnimationIds
	{
		// Basic Animations
		public const string AggroIdle = "AGRO_IDLE";
		/// <summary>
		/// Clip names that the actions pass to CrossFadeAnimation and StopAnimation, and that
		/// OnAnimationEnd compares clip ends against. Each string has to match the clip name the
		/// animation calls look up.
		/// </summary>
		public const string AttackA = "ATTACK_A";
		public const string AttackB = "ATTACK_B";
		public const string KnockdownGround = "KNOCKDOWN_GROUND";
		public const string KnockdownGroundDeath = "KNOCKDOWN_GROUND_DEATH";
		public const string KnockdownGroundRecover = "KNOCKDOWN_GROUND_RECOVER";
		public const string KnockdownGroundToss = "KNOCKDOWN_GROUNDTOSS";
		public const string KnockdownGroundTossDeath = "KNOCKDOWN_GROUNDTOSS_DEATH";
		public const string KnockdownGroundTossRecover = "KNOCKDOWN_GROUNDTOSS_RECOVER";
		public const string KnockdownAirToss = "KNOCKDOWN_AIRTOSS";
		public const string KnockdownAirTossDeath = "KNOCKDOWN_AIRTOSS_DEATH";
		public const string KnockdownAirTossRecover = "KNOCKDOWN_AIRTOSS_RECOVER";
		public const string KnockdownAirFlop = "KNOCKDOWN_AIRFLOP";
		public const string KnockdownAirFlopDeath = "KNOCKDOWN_AIRFLOP_DEATH";
		public const string KnockdownAirFlopRecover = "KNOCKDOWN_AIRFLOP_RECOVER";
		public const string HitLeft = "TAKEDMG_L";
		public const string HitRight = "TAKEDMG_R";
		public const string Idle = "IDLE";
		public const string Run = "RUN";
		public const string StrafeLeft = "STEP_SIDE_L";
		public const string StrafeRight = "STEP_SIDE_R";
		public const string Taunt = "TAUNT";
		public const string Walk = "WALK";

		public const string MagicCast = "MAGIC_CAST";
	}

	//-------------------------------------------------------------------------
	static public class BoneNames
	{
		/// <summary>
		/// Transform paths below the commander's root. BuffEffect locates the bone from which buff
		/// trails start.
		/// </summary>
		public const string RigRoot = "Commander/COm:Compensator/COm:Root";
		public const string BuffEffect = "Commander/COm:Compensator/COm:Root/COm:Spine1/COm:Spine2/COm:R_Collar/COm:R_Shoulder/COm:R_Elbow/COm:R_Hand/COm:R_WeaponAttach/COm:R_WeaponEffect";
	}

	//-------------------------------------------------------------------------
	static public class EffectIds
	{
		/// <summary>
		/// Effect names passed to the EffectManager by the hit, special-damage, freeze and buff
		/// code.
		/// </summary>
		public const string FireHit = "EnemyTorched";
		public const string ElectricityHit = "EnemyShocked";

		public const string Hit = "BloodSplatter";

		public const string AttackBuffTrail = "AttackBuffTrail";
		public const string ArmorBuffTrail = "ArmorBuffTrail";

		public const string PetriFreeze = "EnemyFrozen";
		public const string PetriShatter = "EnemyFrozenShatter";
	}
}
