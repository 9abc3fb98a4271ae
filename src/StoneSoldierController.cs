/*
 * Drives a shielded stone soldier enemy. The controller sets its health and enemy type on awake
 * and sends its weapon hits to other colliders, while the nested action classes supply the
 * behavior-tree steps it runs: walk-in entrance, idle, taunt, turning, retreat, approach, search,
 * three squad-gated attacks, hit handling and death. Each concrete action reports its id through
 * GetId and works through the controller and mPerception.Knowledge, which supply target direction,
 * position, distance and the latest damage parameters. In the standard hit path, frontal hits land
 * on the shield, and only hits from behind or flagged as not dodgeable reduce health.
 */
using UnityEngine;
using Talvavan.BehaviorTree;

public class StoneSoldierController: enemyGroundController
{
	/// <summary>
	/// Clip ids passed to the play and cross-fade calls below, and compared against
	/// CurrentAnimationId so a clip that is already playing is not restarted.
	/// </summary>
	public static class AnimationIds
	{
		public const string Idle = "IDLE";
		public const string Walk = "WALK";
		public const string WakeUp = "WAKEUP";
		public const string AttackForwardA = "ATTACK_FORWARD_A";
		public const string AttackForwardB = "ATTACK_FORWARD_B";
		public const string AttackForwardC = "ATTACK_FORWARD_C";
		public const string HitBehindStrong = "BEHIND_HIT_REACT";
		public const string HitBehindWeak = "BEHIND_HIT_REACT_LOW_DAMAGE";
		public const string Hit = "TAKEDAMAGE";
		public const string Death = "DEATH";
		public const string SideStepLeft = "SIDESTEP_LEFT";
		public const string SideStepRight = "SIDESTEP_RIGHT";
		public const string TurnLeft90 = "90_DEG_TURN_LEFT";
		public const string TurnRight90 = "90_DEG_TURN_RIGHT";
		public const string TurnLeft180 = "180_DEG_TURN_LEFT";
		public const string TurnRight180 = "180_DEG_TURN_RIGHT";
		public const string ShieldDefendStart = "SHIELD_DEFEND_START";
		public const string ShieldDefendEnd = "SHIELD_DEFEND_END";
		public const string ShieldDefendHitReaction = "SHIELD_DEFEND_HIT_REACTION";
		public const string TauntShieldTap = "TAUNT_SHIELD_TAP";
	}

	public static class BoneNames
	{
		public const string RigRoot = "StoneSoldier/ssm:Compensator/ssm:Root";
	}

	/// <summary>
	/// Effect names given to the controller's EffectManager; the petrify pair is started and
	/// stopped around the freeze special in the hit action.
	/// </summary>
	public static class EffectIds
	{
		public const string Hit = "StatueHit";

		public const string ElectricityHit = "EnemyShocked";

		public const string PetriFreeze = "EnemyFrozen";

		public const string PetriShatter = "EnemyFrozenShatter";
	}

	/// <summary>
	/// Sound name arrays handed whole to the audio manager's random-play methods, so each kind of
	/// hit reaction draws from one bag.
	/// </summary>
	public static class SoundEffectBags
	{
		public static string[] Shield = { "sfx_StoneSoldier_Hit_1","sfx_StoneSoldier_Hit_2"};
		public static string[] HitNorm = { "sfx_blade_bodyhit1" , "sfx_blade_bodyhit2" , "sfx_blade_bodyhit3" , "sfx_blade_bodyhit4"};
		public static string[] HitStrong = { "sfx_heavyblade_bodyhit1" , "sfx_heavyblade_bodyhit2"};
		public static string[] CriticalHit = {"sfx_criticalhit"};
		public static string[] PetriFreeze = {"sfx_petri_freeze"};
		public static string[] PetriShatter = {"sfx_petri_freeze_break_out"};
	}

	/// <summary>
	/// Starts at full health, and the enemy type is fixed as Strong for this soldier.
	/// </summary>
	protected override void OnAwake()
	{
		Health = MaxHealth;
		mType = EnemyType.Strong;
	}

	protected override void OnReset()
	{
		base.OnReset();
	}

	/// <summary>
	/// Callback that builds a damage packet from AttackDamage and the model's facing, then sends it
	/// up the hierarchy of whatever collider the weapon touched; the soldier's own DamageCollider
	/// is skipped so it never damages itself.
	/// </summary>
	public void WeaponDamageMessage(Collider collider)
	{
		if(collider != DamageCollider)
		{
			damageParams dp = new damageParams();
			dp.mDamageAmount = AttackDamage;
			// Fixed flag set sent with every weapon hit from this soldier.
			dp.mDamageFlags = 10u;
			dp.mDamageDirection = ModelTransform.forward;
			// DontRequireReceiver lets the weapon touch colliders that have no DamageMessage
			// handler without an error.
			collider.gameObject.SendMessageUpwards("DamageMessage", dp, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// Action that the enemy will execute when it is spawned and during that time
	/// it will act as an entrance
	public sealed class StoneSoldierEntranceAction : GroundBaseAction
	{
		public const string mId = "StoneSoldierEntranceAction";

		/// <summary>
		/// Spawn point recorded in Enter; Update tests whether a wall lies between it and the
		/// soldier's back.
		/// </summary>
		private Vector3 mStartPosition;

		/// <summary>
		/// Mask holding only the Wall layer, used by both linecasts.
		/// </summary>
		private int mWallsMask = 1 << LayerMask.NameToLayer("Wall");

		public StoneSoldierEntranceAction( enemyController controller ) : base(controller)
		{

		}

		public override string GetId()
		{
			return mId;
		}

		public override void Enter()
		{
			base.Enter();

			// Gravity stays off for the walk-in and is restored in Exit.
			Controller.EnableGravity = false;

			// The probe runs 8 units straight ahead at a fixed height of 0.5. With no wall on that
			// line the action is marked done at once, though the rest of Enter still runs.
			Vector3 position = new Vector3(Controller.GetPosition().x, 0.5f, Controller.GetPosition().z);
			Vector3 position2 = position + Controller.transform.forward * 8f;
			if (!Physics.Linecast(position2, position, mWallsMask))
			{
				Status = eStatus.kSuccess;
			}
            if (Controller.DebugEnemy)
            {
                Debug.DrawLine(position, position2, Color.white, 3f);
            }

			// Recorded so Update can tell when the soldier has crossed the wall.
			mStartPosition = Controller.transform.position;

			PlayAnimation(AnimationIds.Walk, WrapMode.Loop, 1.0f, 0.0f);
		}

		public override void Update()
		{
            // Walks straight forward every frame, with no navigation or turning.
            Controller.GoalSpeed = Controller.mWalkSpeed;
            Controller.Move(Controller.transform.forward, 1);

            // Uses the point one capsule radius behind the centre, so success waits until the back
            // of the body is past the wall; with radius 0.5, the point is half a unit behind the
            // position.
            Vector3 pos = Controller.transform.position - Controller.transform.forward * Controller.CharacterController.radius;

			if (Physics.Linecast(pos, mStartPosition, mWallsMask))
			{
				Status = eStatus.kSuccess;
			}
		}

		public override void Exit()
		{
			// Sets SpawnEntranceTransitioned in the shared knowledge, alongside restoring gravity.
			Controller.EnableGravity = true;
			mPerception.Knowledge.SpawnEntranceTransitioned = true;
			base.Exit();
		}
	}

	public sealed class StoneSoldierIdleAction : IdleAction
	{
		public const string mId = "StoneSoldierIdleAction";

		public StoneSoldierIdleAction( enemyController controller ) : base(controller)
		{
			SetIdleAnimations(new string[]{ AnimationIds.Idle });
		}

		public override string GetId()
		{
			return mId;
		}
	}

	public sealed class StoneSoldierTauntAction : TauntAction
	{
		public const string mId = "StoneSoldierTauntAction";
		
		public StoneSoldierTauntAction( enemyController controller ) : base(controller)
		{
			SetTauntAnimations(new string[]{ AnimationIds.TauntShieldTap});
		}
		
		public override string GetId()
		{
			return mId;
		}
	}

	public sealed class StoneSoldierTurnTowardsTargetAction : BaseAction
	{
		public const string mId = "StoneSoldierTurnTowardsTargetAction";

		/// <summary>
		/// True only in the side-step case, where Update rotates the controller itself; in the
		/// other cases Update only watches the angle.
		/// </summary>
		private bool mTurnManually;

		public StoneSoldierTurnTowardsTargetAction( enemyController controller) : base(controller)
		{

		}

		public override string GetId()
		{
			return mId;
		}

		/// <summary>
		/// Picks a clip from the dot of forward and target direction. From -0.5 to 0.5 (target
		/// roughly 60 to 120 degrees off) it plays a 90-degree turn, below -0.5 a 180-degree turn,
		/// and above 0.5 a side step. A negative cross-product y puts the target on the left:
		/// forward (0,0,1) and target (-1,0,0) give y = -1.
		/// </summary>
		public override void Enter()
		{
			base.Enter();

			mTurnManually = false;

			float dot = Vector3.Dot(Controller.transform.forward, mPerception.Knowledge.TargetDirection);
			if(dot <= 0.5f && dot >= -0.5f)
			{
				if(Vector3.Cross(Controller.transform.forward, mPerception.Knowledge.TargetDirection).y < 0.0)
				{
					CrossFadeAnimation(AnimationIds.TurnLeft90, WrapMode.Loop, 0.5f, 0f);
				}
				else
				{
					CrossFadeAnimation(AnimationIds.TurnRight90, WrapMode.Loop, 0.5f, 0f);
				}
			}
			else if(dot < -0.5f)
			{
				if(Vector3.Cross(Controller.transform.forward, mPerception.Knowledge.TargetDirection).y < 0.0)
				{
					CrossFadeAnimation(AnimationIds.TurnLeft180, WrapMode.Loop, 0.5f, 0f);
				}
				else
				{
					CrossFadeAnimation(AnimationIds.TurnRight180, WrapMode.Loop, 0.5f, 0f);
				}
			}
			else
			{
				mTurnManually = true;

				if(Vector3.Cross(Controller.transform.forward, mPerception.Knowledge.TargetDirection).y < 0.0)
				{
					CrossFadeAnimation(AnimationIds.SideStepLeft, WrapMode.Loop, 1.0f, 0f);
				}
				else
				{
					CrossFadeAnimation(AnimationIds.SideStepRight, WrapMode.Loop, 1.0f, 0f);
				}
			}
		}

		public override void Update()
		{
			base.Update();

			// Succeeds once the dot reaches 0.95, about 18 degrees off. In the manual case it
			// fails if the angle grows past 60 degrees (dot below 0.5).
			float dot = Vector3.Dot(Controller.transform.forward, mPerception.Knowledge.TargetDirection);

			if(mTurnManually)
			{
				Controller.TurnTowardsTarget(mPerception.Knowledge.TargetPosition);
			
				if(dot < 0.5f)
				{
					Status = eStatus.kFailure;
				}
			}

			if(dot >= 0.95f)
			{
				Status = eStatus.kSuccess;
			}
		}
	}

	public sealed class StoneSoldierRetreatAwayFromTargetAction : RetreatAwayFromTargetAction
	{
		public const string mId = "StoneSoldierRetreatAwayFromTargetAction";

		public StoneSoldierRetreatAwayFromTargetAction( enemyController enemyController ) : base(enemyController)
		{

		}

		public override string GetId()
		{
			return mId;
		}

		public override void Enter()
		{
			base.Enter();

			CrossFadeAnimation(AnimationIds.Walk, WrapMode.Loop, -1f, 0f);
		}

		public override void Update()
		{
			base.Update();

			// Ends with success as soon as the facing drifts more than about 26 degrees from the
			// target (dot below 0.9), besides the arrival and stuck outcomes below.
			float dot = Vector3.Dot(Controller.transform.forward, mPerception.Knowledge.TargetDirection);
			if(dot < 0.9f)
			{
				Status = eStatus.kSuccess;
			}
		}

		protected override void OnMove(Vector3 direction)
		{
			Controller.GoalSpeed = Controller.mWalkSpeed;

			Vector3 diff = mGoalPosition - Controller.GetPosition();

			// Slows near the goal by clamping the distance to 1..3: 0.4 units away gives 1, 2.5
			// gives 2.5 and 10 gives 3.
			float speed = Mathf.Clamp(diff.magnitude, 1.0f, 3.0f);
			Controller.Move(direction, speed);
		}
		
		/// <summary>
		/// Reaching the goal counts as success, and getting stuck as failure.
		/// </summary>
		protected override void OnArrivedAtGoal()
		{
			Status = eStatus.kSuccess;
		}
		
		protected override void OnStuck()
		{
			Status = eStatus.kFailure;
		}
	}

	public sealed class StoneSoldierApproachTargetAction : GroundBaseAction
	{
		public const string mId = "StoneSoldierApproachTargetAction";

		/// <summary>
		/// Last direction returned by the navigator. It starts at zero and is only refreshed in
		/// Update's walking branch.
		/// </summary>
		private Vector3 mMoveDirection = Vector3.zero;

		public StoneSoldierApproachTargetAction( enemyController controller ) : base(controller)
		{

		}

		public override string GetId()
		{
			return mId;
		}

		public override void Enter()
		{
			base.Enter();

			// Starts a tracked path that Update follows and Exit ends.
			Controller.RequestNavigatorTrackingPath(mPerception.Knowledge.TargetPosition, Controller.mWalkSpeed);
		}

		public override void Update()
		{
			base.Update();

			// A zero direction counts as dead ahead (dot 1), so the first Update goes straight to
			// the navigator branch and fetches a real direction.
			float dot = mMoveDirection == Vector3.zero ? 1.0f: Vector3.Dot(Controller.transform.forward, mMoveDirection);
			// Turn clips for 60 to 120 degrees off and for beyond 120; each one is started only
			// when it is not already current. Neither branch rotates the transform or refreshes
			// mMoveDirection, so they only choose the clip until the facing changes.
			if(dot <= 0.5f && dot >= -0.5f)
			{
				if(Vector3.Cross(Controller.transform.forward, mMoveDirection).y < 0.0)
				{
					if(CurrentAnimationId() != AnimationIds.TurnLeft90)
					{
						CrossFadeAnimation(AnimationIds.TurnLeft90, WrapMode.ClampForever, 0.5f, 0f);
					}
				}
				else
				{
					if(CurrentAnimationId() != AnimationIds.TurnRight90)
					{
						CrossFadeAnimation(AnimationIds.TurnRight90, WrapMode.ClampForever, 0.5f, 0f);
					}
				}
			}
			else if(dot < -0.5f)
			{
				if(Vector3.Cross(Controller.transform.forward, mMoveDirection).y < 0.0)
				{
					if(CurrentAnimationId() != AnimationIds.TurnLeft180)
					{
						CrossFadeAnimation(AnimationIds.TurnLeft180, WrapMode.ClampForever, 0.5f, 0f);
					}
				}
				else
				{
					if(CurrentAnimationId() != AnimationIds.TurnRight180)
					{
						CrossFadeAnimation(AnimationIds.TurnRight180, WrapMode.ClampForever, 0.5f, 0f);
					}
				}
			}
			else if(dot > 0.5f && dot < 0.9f)
			{
				if(Vector3.Cross(Controller.transform.forward, mMoveDirection).y < 0.0)
				{
					if(CurrentAnimationId() != AnimationIds.SideStepLeft)
					{
						CrossFadeAnimation(AnimationIds.SideStepLeft, WrapMode.Loop, 1.0f, 0f);
					}
				}
				else
				{
					if(CurrentAnimationId() != AnimationIds.SideStepRight)
					{
						CrossFadeAnimation(AnimationIds.SideStepRight, WrapMode.Loop, 1.0f, 0f);
					}
				}
				Controller.TurnTowardsDirection(mMoveDirection);
			}
			else
			{
				// At a dot of 0.9 or better, the navigator supplies a new direction. On success
				// the soldier walks and steers along it, with the Move argument clamped between 1
				// and the walk speed by target distance; a distance of 0.3 gives 1.
				if(Controller.UpdateNavigator(mPerception.Knowledge.TargetPosition, out mMoveDirection))
				{
					CrossFadeAnimation(AnimationIds.Walk, WrapMode.Loop, 1.0f, 0f);

					Controller.TurnTowardsDirection(mMoveDirection);
					Controller.GoalSpeed = Controller.mWalkSpeed;
					Controller.Move(mMoveDirection, Mathf.Clamp(mPerception.Knowledge.TargetDistance, 1.0f, Controller.mWalkSpeed));
				}


				// Stuck and arrival are checked only in this branch, so a soldier that is still
				// turning cannot finish the action.
				if(Controller.Navigator.IsStuck)
				{
					Status = eStatus.kFailure;
				}
				else if(Controller.Navigator.ArrivedAtGoal)
				{
					Status = eStatus.kSuccess;
				}
			}
		}

		public override void Exit()
		{
			base.Exit();
			
			// Ends the path requested in Enter.
			Controller.Navigator.EndPath();
		}

		private enum eMoveType
		{
			kWalk,
			kTurn
		};
	}

	public sealed class StoneSoldierSearchForTargetAction : SearchForTargetAction
	{
		public const string mId = "StoneSoldierSearchForTargetAction";

		public StoneSoldierSearchForTargetAction( enemyController controller ) : base(controller)
		{
			SetWalkAnimation(AnimationIds.Walk);
		}

		public override string GetId()
		{
			return mId;
		}
	}

	public abstract class StoneSoldierAttackAction : AttackAction
	{
		/// <summary>
		/// Records whether this soldier claimed the squad's strong-attack slot, so Exit releases
		/// only a slot it holds.
		/// </summary>
		private bool mRequestToAttackGranded;

		public StoneSoldierAttackAction( enemyController controller ) : base(controller)
		{

		}

		public override void Enter()
		{
			base.Enter();

			// Claims the slot when the squad allows it, and otherwise fails straight away.
			mRequestToAttackGranded = Controller.Squad.CanStrongAttack;
			
			if(mRequestToAttackGranded)
			{
				Controller.Squad.StrongAttacking = true;
			}
			else
			{
				Status = eStatus.kFailure;
			}
		}
		
		public override void Exit()
		{
			base.Exit();
			
			// Without this check, a denied soldier would clear the flag set by another soldier's
			// attack.
			if(mRequestToAttackGranded)
			{
				Controller.Squad.StrongAttacking = false;
			}
		}
	}

	public sealed class AttackAAction : StoneSoldierAttackAction
	{
		public const string mId = "AttackAAction";
		
		public AttackAAction( enemyController controller ) : base(controller)
		{
			
		}
		
		public override string GetId()
		{
			return mId;
		}
		
		public override void Enter()
		{
			base.Enter();
			
			// The attack subclasses differ only in the clip they cross-fade after base.Enter.
			CrossFadeAnimation(AnimationIds.AttackForwardA, WrapMode.ClampForever, 1.0f, 0f);
		}
	}

	public sealed class AttackBAction : StoneSoldierAttackAction
	{
		public const string mId = "AttackBAction";
		
		public AttackBAction( enemyController controller ) : base(controller)
		{
			
		}
		
		public override string GetId()
		{
			return mId;
		}
		
		public override void Enter()
		{
			base.Enter();
			
			CrossFadeAnimation(AnimationIds.AttackForwardB, WrapMode.ClampForever, 1.0f, 0f);
		}
	}

	public sealed class AttackCAction : StoneSoldierAttackAction
	{
		public const string mId = "AttackCAction";
		
		public AttackCAction( enemyController controller ) : base(controller)
		{
			
		}
		
		public override string GetId()
		{
			return mId;
		}
		
		public override void Enter()
		{
			base.Enter();
			
			CrossFadeAnimation(AnimationIds.AttackForwardC, WrapMode.ClampForever, 1.0f, 0f);
		}
	}

	public sealed class StoneSoldierHitAction : HitAction
	{
		public const string mId = "StoneSoldierHitAction";

		private damageParams mPrevParams;

		/// <summary>
		/// Hits landed since Enter; from the third one on, a repeated hit switches to the strong
		/// behind reaction.
		/// </summary>
		private int mHitsCount;

		public StoneSoldierHitAction( enemyController controller ) : base(controller)
		{

		}

		public override string GetId()
		{
			return mId;
		}

		public override void Enter()
		{
			// Cleared before base.Enter so that each entry into the action counts hits from zero.
			mHitsCount = 0;
			base.Enter();
		}

		protected override void ProcessStandardAttack()
		{
			damageParams p = mPerception.Knowledge.DamageParams;

			bool forceDirectionalHit = (p.mDamageFlags & (uint)damageParams.kDamageFlagNotDodgeableAttack) != 0;

			// Damage lands only when the target is at least about 107 degrees off the facing (dot
			// -0.3 or less) or the attack is flagged as not dodgeable. Anything else hits the
			// shield.
			if(Vector3.Dot(mPerception.Knowledge.TargetDirection, Controller.transform.forward) <= -0.3f || forceDirectionalHit)
			{
				// Play random hit effect
				Controller.EffectManager.Emit(EffectIds.Hit, false);

				Controller.ReduceHealth(mPerception.Knowledge.DamageParams.mDamageAmount, mPerception.Knowledge.DamageParams.mDamageFlags);

				mHitsCount++;

				// Only the first matching flag plays a sound, checked in the order critical,
				// normal, strong.
				if((p.mDamageFlags & (uint)damageParams.kDamageFlagCriticalAttack) != 0)
				{
					Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
				}
				else if((p.mDamageFlags & (uint)damageParams.kDamageFlagNormalAttack) != 0)
				{
					Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitNorm);
				}
				else if((p.mDamageFlags & (uint)damageParams.kDamageFlagStrongAttack) != 0)
				{
					Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitStrong);
				}

				// Death when health is gone; otherwise start the weak behind reaction. If that
				// clip is already playing, switch to the strong one from the third hit on, or else
				// restart the weak one with a 0.2 argument. Hit 1 starts weak, hit 2 during it
				// re-fades weak, and hit 3 during it goes strong.
				if(Controller.Health <= 0.0f)
				{
					CrossFadeAnimation(AnimationIds.Death, WrapMode.ClampForever, 1.0f, 0.0f);
				}
				else if(CurrentAnimationId() != AnimationIds.HitBehindWeak)
				{
					CrossFadeAnimation(AnimationIds.HitBehindWeak, WrapMode.ClampForever, 1.0f, 0.0f);
				}
				else if(mHitsCount >= 3)
				{
					if(CurrentAnimationId() != AnimationIds.HitBehindStrong)
					{
						CrossFadeAnimation(AnimationIds.HitBehindStrong, WrapMode.ClampForever, 1.0f, 0.0f);
					}
				}
				else
				{
					CrossFadeAnimation(AnimationIds.HitBehindWeak, WrapMode.ClampForever, 0.2f, 0.0f);
				}
			}
			else
			{
				// Blocked: the soldier turns to face the attacker and takes no damage.
				Controller.TurnTowardsDirectionXZ(mPerception.Knowledge.TargetDirection, 1.0f);

				// Play sound pitched for the shield clang
                if ((p.mDamageFlags & ((uint)damageParams.kDamageFlagNormalAttack)) != 0 && (p.mDamageFlags & 16u) != 0)
                {
                    Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.HitStrong);

                    if (CurrentAnimationId() != AnimationIds.Hit)
                    {
                        CrossFadeAnimation(AnimationIds.Hit, WrapMode.ClampForever, 1.0f, 0.0f);
                    }
                }
                else
                {
                    Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.Shield);

                    CrossFadeAnimation(AnimationIds.ShieldDefendHitReaction, WrapMode.ClampForever, 0.5f, 0.0f);
                }
			}

			// The shock effect plays whether the hit landed or was blocked.
			if((p.mDamageFlags & (uint)damageParams.kDamageFlagElectricityAttack) != 0)
			{
				Controller.EffectManager.Emit(EffectIds.ElectricityHit, false);
			}
		}

		/// <summary>
		/// Storm, fire and echo-wake specials share one pattern: face the attacker, take the full
		/// damage with no shield check, play the hit effect and critical sound, pick the clip from
		/// the facing, then emit the hit effect again.
		/// </summary>
		protected override void ProcessStormSpecial()
		{
			damageParams p = mPerception.Knowledge.DamageParams;
			
			Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
			Controller.ReduceHealth(p.mDamageAmount, p.mDamageFlags);
			
			// Play random hit effect
			Controller.EffectManager.Emit(EffectIds.Hit, false);
			
			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
			
			// When the facing points away from the target (dot 0 or less), the plain hit clip
			// plays; otherwise the strong behind reaction plays.
			if(Vector3.Dot(Controller.transform.forward, mPerception.Knowledge.TargetDirection) <= 0.0f)
			{
				CrossFadeAnimation(AnimationIds.Hit, WrapMode.ClampForever, 1.0f, 0.0f);
			}
			else
			{
				CrossFadeAnimation(AnimationIds.HitBehindStrong, WrapMode.ClampForever, 1.0f, 0.0f);
			}
			
			Controller.EffectManager.Emit(EffectIds.Hit, false);
		}

		protected override void ProcessFireSpecial()
		{
			damageParams p = mPerception.Knowledge.DamageParams;
			
			Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
			Controller.ReduceHealth(p.mDamageAmount, p.mDamageFlags);
			
			// Play random hit effect
			Controller.EffectManager.Emit(EffectIds.Hit, false);
			
			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
			
			if(Vector3.Dot(Controller.transform.forward, mPerception.Knowledge.TargetDirection) <= 0.0f)
			{
				CrossFadeAnimation(AnimationIds.Hit, WrapMode.ClampForever, 1.0f, 0.0f);
			}
			else
			{
				CrossFadeAnimation(AnimationIds.HitBehindStrong, WrapMode.ClampForever, 1.0f, 0.0f);
			}

			Controller.EffectManager.Emit(EffectIds.Hit, false);
		}
		
		/// <summary>
		/// Same damage handling as the other specials, but the shock effect is emitted with true
		/// here, stopped in OnElectricitySpecialEnd, and the method returns true.
		/// </summary>
		protected override bool OnElectricitySpecialStart()
		{
			damageParams p = mPerception.Knowledge.DamageParams;
			
			Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
			Controller.ReduceHealth(p.mDamageAmount, p.mDamageFlags);
			
			// Play random hit effect
			Controller.EffectManager.Emit(EffectIds.Hit, false);
			
			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);
			
			Controller.EffectManager.Emit(EffectIds.ElectricityHit, true);
			
			if(Vector3.Dot(Controller.transform.forward, mPerception.Knowledge.TargetDirection) <= 0.0f)
			{
				CrossFadeAnimation(AnimationIds.Hit, WrapMode.ClampForever, 1.0f, 0.0f);
			}
			else
			{
				CrossFadeAnimation(AnimationIds.HitBehindStrong, WrapMode.ClampForever, 1.0f, 0.0f);
			}


			return true;
		}
		
		protected override void OnElectricitySpecialEnd()
		{
			Controller.EffectManager.Stop(EffectIds.ElectricityHit, false);
		}

		protected override void ProcessEchoWakeSpecial()
		{
			damageParams p = mPerception.Knowledge.DamageParams;
			
			Controller.TurnTowardsTargetXZ(mPerception.Knowledge.TargetPosition, 0.0f);
			Controller.ReduceHealth(p.mDamageAmount, p.mDamageFlags);
			
			// Play random hit effect
			Controller.EffectManager.Emit(EffectIds.Hit, false);

			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.CriticalHit);

			if(Vector3.Dot(Controller.transform.forward, mPerception.Knowledge.TargetDirection) <= 0.0f)
			{
				CrossFadeAnimation(AnimationIds.Hit, WrapMode.ClampForever, 1.0f, 0.0f);
			}
			else
			{
				CrossFadeAnimation(AnimationIds.HitBehindStrong, WrapMode.ClampForever, 1.0f, 0.0f);
			}

			Controller.EffectManager.Emit(EffectIds.Hit, false);
		}

		/// <summary>
		/// Freezing deals no damage here: it starts the freeze effect and sound, and the end hook
		/// swaps the freeze effect for the shatter effect and sound.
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
			Controller.EffectManager.Stop(EffectIds.PetriFreeze, true);
			Controller.EffectManager.Emit(EffectIds.PetriShatter, false);
			Controller.AudioManager.PlayRandomSoundEffect(SoundEffectBags.PetriShatter);
		}

		/// <summary>
		/// While health is zero or less, any other clip that ends rolls into the death clip. The
		/// action succeeds when a clip ends with health left, or when the death clip itself ends,
		/// which also marks the knowledge as dead.
		/// </summary>
		protected override void OnAnimationEnd(string animationId)
		{
			// Death animation
			if(animationId != AnimationIds.Death && Controller.Health <= 0.0f)
			{
				CrossFadeAnimation(AnimationIds.Death, WrapMode.ClampForever, 1.0f, 0.0f);
			}
			else
			{
				if(Controller.Health <= 0.0f)
				{
					mPerception.Knowledge.Dead = true;
				}
				Status = eStatus.kSuccess;
			}
		}
	}
	
	public sealed class StoneSoldierDeathAction : DeathAction
	{
		public const string mId = "StoneSoldierDeathAction";

		public StoneSoldierDeathAction( enemyController controller ) : base(controller)
		{

		}
		
		public override string GetId()
		{
			return mId;
		}
		
		public override void Enter()
		{
			base.Enter();
			
			// Die is called on entry with both flags set.
			Controller.Die(true, true);
		}
	}

}
