/*
 * Defines the Baron boss: a ground enemy whose behaviour is built from nested action classes. Each
 * action returns its fixed id from GetId and drives the shared Controller and mPerception
 * knowledge. Attack actions first move the Baron into a short, mid or long range band. They then
 * set ReadyToAttack, whose setter fires the subclass's Attack callback to start the attack
 * animation. Hit, stunned and Qte actions reduce health, raise named events on the
 * BossPerceptionController and set Knowledge flags. The outer class sets starting health and type,
 * hands the target to mAIController, forwards weapon hits through SendMessageUpwards and finds the
 * camera attach bone.
 */
using UnityEngine;
using Talvavan.BehaviorTree;

public class enemyBaronController : enemyGroundController
{
	//-------------------------------------------------------------------------
	public static class AnimationIds
	{
		/// <summary>
		/// Animation ids passed to CrossFadeAnimation and StopAnimation. The Stunned, StrongHit and
		/// Hit constants do not read like their string values, so search by constant name rather
		/// than by text.
		/// </summary>
		public const string AttackPower = "ATTACK_POWER";
		public const string AttackGrab = "ATTACK_GRAB";
		public const string AttackGroundPound = "ATTACK_GROUNDPOUND";
		public const string AttackCharge = "ATTACK_CHARGE";
		public const string AttackFireball = "ATTACK_FIREBALL";
		public const string AttackUppercut = "ATTACK_UPPERCUT";
		public const string AttackFistPound = "ATTACK_FISTPOUND";
		public const string Attack180 = "ATTACK_180";
		public const string Death = "DEATH";
		public const string Stunned = "TAKEDAMAGE";
		public const string StrongHit = "TAKEDAMAGE_NEW";
		public const string Hit = "TAKEDAMAGE_WEAK_NEW";
		public const string Idle = "IDLE";
		public const string AgroIdle = "AGRO_IDLE";
		public const string SideStepLeft = "SIDESTEP_L";
		public const string SideStepRight = "SIDESTEP_R";
		public const string Taunt = "TAUNT";
		public const string Walk = "WALK";
		public const string StepBack = "STEP_BACKWARD";
		public const string StepForward = "STEP_FORWARD";
	}
	//-------------------------------------------------------------------------
	public static class BoneNames
	{
		/// <summary>
		/// Paths from the Baron's root transform down its bone hierarchy, looked up with
		/// Transform.FindChild, which returns null when a path no longer matches the model.
		/// </summary>
		public const string CameraAttach = "Baron/m:PelvisCamAttach";
		public const string EyeAttach = "Baron/m:Compensator/m:CATRigHub001/m:CATRigSpineCATRigSpine1/m:CATRigSpine2/m:CATRigSpine3/m:CATRigHub002/m:CATRigSpine/m:CATRigHub003/m:Attach_Effect_Eye";
		public const string SpineAttach = "Baron/m:Compensator/m:CATRigHub001/m:CATRigSpineCATRigSpine1/m:CATRigSpine2";
		public const string FireBallAttach = "Baron/m:Compensator/m:CATRigHub001/m:CATRigSpineCATRigSpine1/m:CATRigSpine2/m:CATRigSpine3/m:CATRigHub002/m:CATRigLArmCollarbone/m:CATRigLArm1a/m:CATRigLArm1b/m:CATRigLArm2/m:CATRigLArmPalm/m:Attach_Effect";
	}
	//-------------------------------------------------------------------------
	public static class EffectIds
	{
		/// <summary>
		/// Effect ids emitted through Controller.EffectManager: Hit on every damage the actions
		/// below apply, Stunned for as long as BaronStunnedAction runs.
		/// </summary>
		public const string Hit = "BaronBloodSplatter";
		public const string Stunned = "stunned";
	};
	//-------------------------------------------------------------------------
	public static class SoundEffectBags
	{
		/// <summary>
		/// Sound name arrays handed to the audio manager, which picks one entry with random pitch
		/// and volume; BaronHitAction plays Hurt on a standard attack. Death and Attack are empty
		/// arrays.
		/// </summary>
		public static string[] Walk = new string[]{"sfx_boss_footstep1", "sfx_boss_footstep2", "sfx_boss_footstep3", "sfx_boss_footstep4", "sfx_boss_footstep5"};
		public static string[] Death = new string[]{};
		public static string[] Hurt = new string[]{"sfx_boss_fleshhit1", "sfx_boss_fleshhit2", "sfx_boss_fleshhit3"};
		public static string[] Taunt = new string[]{"sfx_boss_scream"};
		public static string[] Attack = new string[]{};
	};

	//-------------------------------------------------------------------------
	public static class AnimationBags
	{
		/// <summary>
		/// Animation ids grouped by purpose; the idle pair is the same list BaronIdleAction passes
		/// to SetIdleAnimations.
		/// </summary>
		public static string[] Idle =
		{ 
			AnimationIds.Idle,
			AnimationIds.AgroIdle
		};
		public static string[] Death =
		{
			AnimationIds.Death
		};
		public static string[] Strafe =
		{
			AnimationIds.SideStepLeft,
			AnimationIds.SideStepRight
		};
		public static string[] Attack =
		{
			AnimationIds.AttackPower,
			AnimationIds.AttackGrab,
			AnimationIds.AttackGroundPound,
		};
	};

	//-------------------------------------------------------------------------
	// Actions
	//-------------------------------------------------------------------------

	//-------------------------------------------------------------------------
	public class BaronIdleAction : IdleAction
	{
		/// <summary>
		/// Every action exposes its id both as the constant mId and through GetId, which returns
		/// that constant.
		/// </summary>
		public const string mId = "BaronIdleAction";

		public BaronIdleAction( enemyController controller ) : base( controller )
		{
			// Idle plays from the plain and agro idle animations given here.
			SetIdleAnimations( new string[]
			{ 
				AnimationIds.Idle,
				AnimationIds.AgroIdle
			} );
		}

		public override string GetId()
		{
			return mId;
		}
	};

	//-------------------------------------------------------------------------
	public class BaronTauntAction : TauntAction
	{
		public const string mId = "BaronTauntAction";

		public BaronTauntAction( enemyController controller ) : base( controller )
		{
			// Taunting has a single animation to choose from.
			SetTauntAnimations( new string[]
			{ 
				AnimationIds.Taunt
			} );
		}

		public override string GetId()
		{
			return mId;
		}
	};

	//-------------------------------------------------------------------------
	public class BaronTurnTowardsTargetAction : TurnTowardsTargetAction
	{
		public const string mId = "BaronTurnTowardsTargetAction";

		public BaronTurnTowardsTargetAction( enemyController controller ) : base( controller )
		{
			// Turning in place uses the side step animations, passed as left then right.
			SetTurnAnimations( AnimationIds.SideStepLeft, AnimationIds.SideStepRight );
		}

		public override string GetId()
		{
			return mId;
		}
	};

	//-------------------------------------------------------------------------
	public class BaronRetreatAwayFromTargetAction : RetreatAwayFromTargetAction
	{
		public const string mId = "BaronRetreatAwayFromTargetAction";

		public BaronRetreatAwayFromTargetAction( enemyController controller ) : base( controller )
		{
		}

		public override string GetId()
		{
			return mId;
		}

		public override void Enter()
		{
			base.Enter();

			// A negative speed plays the walk loop in reverse, so the Baron appears to step
			// backwards while retreating.
			CrossFadeAnimation( AnimationIds.Walk, WrapMode.Loop, -1.0f );
		}

		protected override void OnMove( Vector3 direction )
		{
			Controller.GoalSpeed = Controller.mWalkSpeed;

			Vector3 toGoalPosition = mGoalPosition - Controller.GetPosition();
			// The multiplier follows the remaining distance, clamped to 1..3. At 0.5 units away it
			// gives 1, at 2 it gives 2 and at 8 it gives 3, so the Baron slows as it nears the
			// goal.
			float speedMultiplier = Mathf.Clamp( toGoalPosition.magnitude, 1.0f, 3.0f );
			Controller.Move( direction, speedMultiplier );
		}

		protected override void OnArrivedAtGoal()
		{
			// Reaching the goal ends the retreat in success. Getting stuck ends it in failure in
			// OnStuck below.
			Status = eStatus.kSuccess;
		}

		protected override void OnStuck()
		{
			Status = eStatus.kFailure;
		}
	};

	//-------------------------------------------------------------------------
	public class BaronApproachTargetAction : ApproachTargetAction
	{
		public const string mId = "BaronApproachTargetAction";

		public BaronApproachTargetAction( enemyController controller ) : base( controller )
		{
			// Clears the base class's mLookAtTarget flag for this approach.
			mLookAtTarget = false;
		}

		public override string GetId()
		{
			return mId;
		}

		public override void Enter()
		{
			base.Enter();

			// Unlike the retreat, the walk loop plays forward at normal speed.
			CrossFadeAnimation( AnimationIds.Walk, WrapMode.Loop, 1.0f );
		}

		protected override void OnMove(  Vector3 direction  )
		{
			Controller.GoalSpeed = Controller.mWalkSpeed;

			// Change speed depending on distance from goal
			Vector3 toGoalPosition = mCurrentGoalPosition - Controller.GetPosition();
			float speedMultiplier = Mathf.Clamp( toGoalPosition.magnitude, 1.0f, 3.0f );
			// Moves along the Baron's current facing from Controller.GetDirection rather than the
			// direction passed in. Speed uses the same 1..3 distance clamp, here measured to
			// mCurrentGoalPosition.
			Controller.Move( Controller.GetDirection(), speedMultiplier );
		}

		protected override void OnArrivedAtGoal()
		{
			Status = eStatus.kSuccess;
		}

		protected override void OnStuck()
		{
			Status = eStatus.kFailure;
		}
	};

	//-------------------------------------------------------------------------
	public class BaronSearchForTargetAction : SearchForTargetAction
	{
		public const string mId = "BaronSearchForTargetAction";

		public BaronSearchForTargetAction( enemyController controller ) : base( controller )
		{
			// Searching reuses the plain walk animation.
			SetWalkAnimation( AnimationIds.Walk );
		}

		public override string GetId()
		{
			return mId;
		}
	};		
	
	//-------------------------------------------------------------------------
	public class BaronBuffInvulnerableAction : BuffAction
	{
		public const string mId = "BaronBuffInvulnerableAction";

		public BaronBuffInvulnerableAction( enemyController  controller ) : base( controller )
		{
		}
		
		public override string GetId()
		{
			return mId;
		}

		public override void Enter()
		{
			base.Enter();

			// Exit stops this effect, so the buff visual lasts exactly as long as the action runs.
			mEnemyBuffEffectController.StartEffect( 9999.0f, mEnemyBuffEffectController.mEffectColor, 0.5f, 1.5f );
		}

		public override void Exit()
		{
			// The effect is stopped before base.Exit so it ends together with the action.
			mEnemyBuffEffectController.StopEffect();

			base.Exit();
		}
	};

	//-------------------------------------------------------------------------
	public abstract class BaronAttackAction : AttackAction
	{
		public delegate void ReadyToAttackCallback();
		/// <summary>
		/// Each concrete attack sets this to its private Attack method in its constructor. The
		/// ReadyToAttack setter invokes it whenever true is assigned.
		/// </summary>
		protected ReadyToAttackCallback OnReadyToAttack;

		/// <summary>
		/// Backing field for ReadyToAttack. Enter writes it directly so that no attack callback
		/// fires there.
		/// </summary>
		private bool mReadyToAttack = false;

		public BaronAttackAction( enemyController controller ) : base( controller )
		{
		}

		protected bool ReadyToAttack
		{
			get { return mReadyToAttack; }
			set 
			{ 
				// Every assignment of true fires OnReadyToAttack, even when the flag was already
				// true. Assigning false only stores the value.
				mReadyToAttack = value;

				if( mReadyToAttack && OnReadyToAttack != null )
				{
					OnReadyToAttack();
				}
			}
		}

		//---------------------------------------------------------------------
		// Utility functions
		//---------------------------------------------------------------------

		//-------------------------------------------------------------------------
		public override void Enter()
		{
			base.Enter();

			// Writing the field rather than the property marks readiness without starting an
			// attack. The range subclasses then clear it and set it through the property when
			// their own distance test passes.
			if( Status == eStatus.kRunning )
			{
				mReadyToAttack = true;
			}

		}

		//---------------------------------------------------------------------
		protected Vector3 GetRandomAttackPosition( float minAngle, float maxAngle, float minDistance, float maxDistance )
		{
			// Picks a direction within minAngle..maxAngle of the reversed target direction and a
			// distance within minDistance..maxDistance, then offsets the target position by them.
			// With the mid band's -45..45 and the short-to-mid distances, the goal lands on an arc
			// at that range around the target.
			Vector3 randomDirection = Controller.GetRandomDirection( -mPerception.Knowledge.TargetDirection, minAngle, maxAngle );
			float randomDistance = Controller.RandomGenerator.Range( minDistance, maxDistance );
			Vector3 goalPos = mPerception.Knowledge.TargetPosition + randomDirection * randomDistance;

			RaycastHit hit;
			// If anything on mClearViewLayerMask lies between the pelvis and the goal, the goal is
			// moved to the hit point. It is then pushed out along the surface normal by the
			// character radius so the Baron does not aim to stand inside the obstacle.
			if ( Physics.Linecast( Controller.PelvisTransform.position, goalPos, out hit, mClearViewLayerMask ) )
			{
				goalPos = hit.point + hit.normal * Controller.CharacterController.radius;
			}

			return goalPos;
		}
	}

	//-------------------------------------------------------------------------
	public abstract class AttackShortAction : BaronAttackAction
	{
		public AttackShortAction( enemyController controller ) : base( controller )
		{
		}

		//---------------------------------------------------------------------
		// Action functions
		//---------------------------------------------------------------------

		public override void Enter()
		{
			base.Enter();
			// base.Enter can leave the action not running; in that case no approach or attack is
			// set up.
			if( Status != eStatus.kRunning )
			{
				return;
			}

			// Cleared through the property; assigning false fires no callback.
			ReadyToAttack = false;

			// Walks toward the target until it comes within short attack distance.
			CrossFadeAnimation( AnimationIds.Walk, WrapMode.Loop, 1.0f );
		}

		//---------------------------------------------------------------------
		public override void Update()
		{
			base.Update();

			// While not ready, each frame checks the short-range test. Passing it sets the
			// property, which starts the attack. Otherwise the Baron turns toward the target and
			// walks straight at it at walk speed, without the navigator.
			if( !ReadyToAttack )
			{
				if( ( mPerception as BossPerceptionController ).IsTargetWithinShortAttackDistance() )
				{
					// We're within the correct distance, ready to attack
					ReadyToAttack = true;
				}	
				else
				{
					// Get closer to the player
					Controller.TurnTowardsDirection( mPerception.Knowledge.TargetDirection );
					Controller.GoalSpeed = Controller.mWalkSpeed;
					Controller.Move( mPerception.Knowledge.TargetDirection, 1.0f );
				}
			}
		}
	};

	//-------------------------------------------------------------------------
	public abstract class AttackMidAction : BaronAttackAction
	{
		/// <summary>
		/// True when the chosen attack position is farther from the target than the Baron is now.
		/// The Baron then travels toward it while facing the opposite way to its travel.
		/// </summary>
		private bool mWalkBackwards = false;
		/// <summary>
		/// Goal chosen in Enter by GetRandomAttackPosition and fed to UpdateNavigator on every
		/// Update.
		/// </summary>
		private Vector3 mAttackPosition = Vector3.zero;

		public AttackMidAction( enemyController controller ) : base( controller )
		{
		}

		//---------------------------------------------------------------------
		// Action functions
		//---------------------------------------------------------------------

		public override void Enter()
		{
			base.Enter();

			if( Status != eStatus.kRunning )
			{
				return;
			}

			ReadyToAttack = false;

			BossPerceptionController perception = mPerception as BossPerceptionController;

			// If the Baron is already inside the mid band, setting the property starts the attack
			// at once, from inside Enter.
			if( perception.IsTargetWithinMidAttackDistance() )
			{
				// We're within the correct distance, ready to attack
				ReadyToAttack = true;
			}
			else
			{
				// Navigate to a good attack position 
				mAttackPosition = GetRandomAttackPosition( -45.0f, 45.0f, 
															perception.mShortAttackDistance,
															perception.mMidAttackDistance );

				// Navigation is requested at run speed, and Update also moves at run speed.
				Controller.RequestNavigatorTrackingPath( mAttackPosition, Controller.mRunSpeed );

				// Compares squared distances. A goal 4 units from the target (16) while the Baron
				// is 6 away (36) means moving closer, so the walk plays forward at 1.5. Otherwise
				// it plays at -1.5 and mWalkBackwards is set.
				if( ( mAttackPosition - mPerception.Knowledge.TargetPosition ).sqrMagnitude < mPerception.Knowledge.TargetDistanceSqrd )
				{
					// We're closer to the player, walk forward
					CrossFadeAnimation( AnimationIds.Walk, WrapMode.Loop, 1.5f );
					mWalkBackwards = false;
				}
				else
				{
					// We're further from the player, walk backwards
					CrossFadeAnimation( AnimationIds.Walk, WrapMode.Loop, -1.5f );
					mWalkBackwards = true;
				}
			}
		}

		//---------------------------------------------------------------------
		public override void Update()
		{
			base.Update();

			if( !ReadyToAttack )
			{
				Vector3 movementDirection;
				// UpdateNavigator reports whether there is a step to take. When walking backwards,
				// both the turn and the move are reversed. The Baron faces against
				// movementDirection but still travels along it.
				if( Controller.UpdateNavigator( mAttackPosition, out movementDirection ) )
				{
					Controller.TurnTowardsDirection( mWalkBackwards ? -movementDirection : movementDirection );

					Controller.GoalSpeed = Controller.mRunSpeed;
					Controller.Move( mWalkBackwards ? -Controller.GetDirection() : Controller.GetDirection(), 1.0f );
				}

				// Getting stuck counts as close enough, so the attack starts from wherever the
				// Baron stopped.
				if( Controller.Navigator.IsStuck )
				{
					ReadyToAttack = true;
				}

				// Arrival at the chosen position also starts the attack.
				if( Controller.Navigator.ArrivedAtGoal )
				{
					ReadyToAttack = true;
				}
			}
		}
	};

	//-------------------------------------------------------------------------
	public abstract class AttackLongAction : BaronAttackAction
	{
		/// <summary>
		/// Mirrors AttackMidAction, but the band runs from mMidAttackDistance out to
		/// mAttackDistance, and readiness is tested with IsTargetWithinLongAttackDistance.
		/// </summary>
		private bool mWalkBackwards = false;
		private Vector3 mAttackPosition = Vector3.zero;

		public AttackLongAction( enemyController controller ) : base( controller )
		{
		}

		//---------------------------------------------------------------------
		// Action functions
		//---------------------------------------------------------------------

		public override void Enter()
		{
			base.Enter();

			if( Status != eStatus.kRunning )
			{
				return;
			}

			ReadyToAttack = false;

			BossPerceptionController perception = mPerception as BossPerceptionController;

			if( perception.IsTargetWithinLongAttackDistance() )
			{
				// We're within the correct distance, ready to attack
				ReadyToAttack = true;
			}
			else
			{
				// Navigate to a good attack position 
				mAttackPosition = GetRandomAttackPosition( -45.0f, 45.0f, 
															perception.mMidAttackDistance,
															perception.mAttackDistance );

				Controller.RequestNavigatorTrackingPath( mAttackPosition, Controller.mRunSpeed );

				// Same squared-distance test as the mid approach decides between walking forward
				// and walking backwards.
				if( ( mAttackPosition - mPerception.Knowledge.TargetPosition ).sqrMagnitude < mPerception.Knowledge.TargetDistanceSqrd )
				{
					// We're closer to the player, walk forward
					CrossFadeAnimation( AnimationIds.Walk, WrapMode.Loop, 1.5f );
					mWalkBackwards = false;
				}
				else
				{
					// We're further from the player, walk backwards
					CrossFadeAnimation( AnimationIds.Walk, WrapMode.Loop, -1.5f );
					mWalkBackwards = true;
				}
			}
		}

		//---------------------------------------------------------------------
		public override void Update()
		{
			base.Update();

			if( !ReadyToAttack )
			{
				Vector3 movementDirection;
				if( Controller.UpdateNavigator( mAttackPosition, out movementDirection ) )
				{
					Controller.TurnTowardsDirection( mWalkBackwards ? -movementDirection : movementDirection );

					Controller.GoalSpeed = Controller.mRunSpeed;
					Controller.Move( mWalkBackwards ? -Controller.GetDirection()  : Controller.GetDirection(), 1.0f );
				}

				// As in the mid approach, both stuck and arrived start the attack.
				if( Controller.Navigator.IsStuck )
				{
					ReadyToAttack = true;
				}

				if( Controller.Navigator.ArrivedAtGoal )
				{
					ReadyToAttack = true;
				}
			}
		}
	};

	//-------------------------------------------------------------------------
	public class AttackGroundPoundAction : AttackShortAction
	{
		public const string mId = "AttackGroundPoundAction";

		public AttackGroundPoundAction( enemyController controller ) : base( controller )
		{
			// When ready, plays AttackFistPound once.
			OnReadyToAttack = Attack;
		}

		public override string GetId()
		{
			return mId;
		}

		public override void Enter()
		{
			base.Enter();
		}

		private void Attack()
		{
			CrossFadeAnimation( AnimationIds.AttackFistPound, WrapMode.Once, 1.0f );
		}

		public override void Exit()
		{
			// Stops the attack animation so an interrupted attack does not keep playing after the
			// action ends.
			StopAnimation( AnimationIds.AttackFistPound );

			base.Exit();
		}
	};

	//-------------------------------------------------------------------------
	public class AttackGrabAction : AttackShortAction
	{
		public const string mId = "AttackGrabAction";

		public AttackGrabAction( enemyController controller ) : base( controller )
		{
			// When ready, plays the grab once; Exit stops it.
			OnReadyToAttack = Attack;
		}

		public override string GetId()
		{
			return mId;
		}

		public override void Exit()
		{
			StopAnimation( AnimationIds.AttackGrab );

			base.Exit();
		}

		private void Attack()
		{
			CrossFadeAnimation( AnimationIds.AttackGrab, WrapMode.Once, 1.0f );
		}
	};

	//-------------------------------------------------------------------------
	public class AttackUppercutAction : AttackShortAction
	{
		public const string mId = "AttackUppercutAction";

		public AttackUppercutAction( enemyController controller ) : base( controller )
		{
			// When ready, plays the uppercut once; Exit stops it.
			OnReadyToAttack = Attack;
		}

		public override string GetId()
		{
			return mId;
		}

		public override void Exit()
		{
			StopAnimation( AnimationIds.AttackUppercut );

			base.Exit();
		}

		private void Attack()
		{
			CrossFadeAnimation( AnimationIds.AttackUppercut, WrapMode.Once, 1.0f );
		}
	};

	//-------------------------------------------------------------------------
	public class Attack180Action : AttackMidAction
	{
		public const string mId = "Attack180Action";

		public Attack180Action( enemyController controller ) : base( controller )
		{
			// When ready, checks for walls before playing the 180 attack.
			OnReadyToAttack = Attack;
		}

		public override string GetId()
		{
			return mId;
		}

		public override void Exit()
		{
			StopAnimation( AnimationIds.Attack180 );

			base.Exit();
		}

		private void Attack()
		{
			// Only colliders on the layer named "Wall" block the swing.
			int layerMask = 1 << LayerMask.NameToLayer( "Wall" );

			// Three 12-unit rays start 1 unit above the Baron's root. One runs along the target
			// direction and two are rotated 25 degrees either way about the vertical axis.
			Quaternion attackDirection = Quaternion.AngleAxis( 25.0f, Vector3.up );
			Vector3 linecastOrigin = Controller.transform.position + Vector3.up;
			Vector3 linecastTargetCenter = linecastOrigin + (mPerception.Knowledge.TargetDirection * 12.0f );
			Vector3 linecastTargetLeft = linecastOrigin + (attackDirection * mPerception.Knowledge.TargetDirection * 12.0f );
			Vector3 linecastTargetRight = linecastOrigin + (Quaternion.Inverse( attackDirection ) * mPerception.Knowledge.TargetDirection * 12.0f );
			if( Controller.DebugEnemy )
			{
				Debug.DrawLine( linecastOrigin, linecastTargetCenter, Color.red, 2.0f );
				Debug.DrawLine( linecastOrigin, linecastTargetLeft, Color.green, 2.0f );
				Debug.DrawLine( linecastOrigin, linecastTargetRight, Color.yellow, 2.0f );
			}

			// A hit on any ray fails the action without playing the animation. Because Attack can
			// run from inside Enter, the action can fail on the same frame it starts.
			if( Physics.Linecast( linecastOrigin, linecastTargetCenter, layerMask ) ||
				Physics.Linecast( linecastOrigin, linecastTargetLeft, layerMask ) ||
				Physics.Linecast( linecastOrigin, linecastTargetRight, layerMask ) )
			{
				Status = eStatus.kFailure;
				return;
			}

			CrossFadeAnimation( AnimationIds.Attack180, WrapMode.Once, 1.0f );
		}
	};

	//-------------------------------------------------------------------------
	public class AttackChargeAction : AttackMidAction
	{
		public const string mId = "AttackChargeAction";

		public AttackChargeAction( enemyController controller ) : base( controller )
		{
			OnReadyToAttack = Attack;
		}

		public override string GetId()
		{
			return mId;
		}

		public override void Exit()
		{
			StopAnimation( AnimationIds.AttackCharge );

			base.Exit();
		}

		private void Attack()
		{
			// Mask with only bit 16 set; the ray layout and the failure rule match
			// Attack180Action.
			int layerMask = 1 << 16;

			Quaternion attackDirection = Quaternion.AngleAxis( 25.0f, Vector3.up );
			Vector3 linecastOrigin = Controller.transform.position + Vector3.up;
			Vector3 linecastTargetCenter = linecastOrigin + (mPerception.Knowledge.TargetDirection * 12.0f );
			Vector3 linecastTargetLeft = linecastOrigin + (attackDirection * mPerception.Knowledge.TargetDirection * 12.0f );
			Vector3 linecastTargetRight = linecastOrigin + (Quaternion.Inverse( attackDirection ) * mPerception.Knowledge.TargetDirection * 12.0f );
			if( Controller.DebugEnemy )
			{
				Debug.DrawLine( linecastOrigin, linecastTargetCenter, Color.red, 2.0f );
				Debug.DrawLine( linecastOrigin + Controller.transform.right, linecastTargetLeft, Color.green, 2.0f );
				Debug.DrawLine( linecastOrigin - Controller.transform.right, linecastTargetRight, Color.yellow, 2.0f );
			}

			if( Physics.Linecast( linecastOrigin, linecastTargetCenter, layerMask ) ||
				Physics.Linecast( linecastOrigin, linecastTargetLeft, layerMask ) ||
				Physics.Linecast( linecastOrigin, linecastTargetRight, layerMask ) )
			{
				Status = eStatus.kFailure;
				return;
			}
			
			// No ray hit, so the charge animation plays once.
			CrossFadeAnimation( AnimationIds.AttackCharge, WrapMode.Once, 1.0f );
		}
	};

	//-------------------------------------------------------------------------
	public class AttackPowerAction : AttackLongAction
	{
		public const string mId = "AttackPowerAction";

		/// <summary>
		/// Fireball spawned during this run. It stays null until the damage window opens and is
		/// reset in Exit so the next run can fire again.
		/// </summary>
		private GameObject mFireBallGo = null;
		private Transform mFireBallTransform;

		public AttackPowerAction( enemyController controller ) : base( controller )
		{
			OnReadyToAttack = Attack;
			// The hand bone is looked up once here; SpawnFireBall uses its position as the spawn
			// point.
			mFireBallTransform = Controller.transform.FindChild( BoneNames.FireBallAttach );
		}

		public override string GetId()
		{
			return mId;
		}

		public override void Update()
		{
			base.Update();

			// Spawns at most one fireball per run once mDamageActivated is set. If spawning
			// returns null, the next Update tries again while the flag holds.
			if( mDamageActivated && mFireBallGo == null )
			{
				mFireBallGo = SpawnFireBall();

				if ( mFireBallGo != null )
				{
					fireBallController fireBallController = mFireBallGo.GetComponent<fireBallController>();

					Vector3 targetPosition = mPerception.Knowledge.TargetPosition;
					// Aimed from the Baron's root toward the target's position at that moment,
					// with no lead. Damage is the Baron's AttackDamage and speed is fixed at 15.
					fireBallController.Direction = (targetPosition - Controller.transform.position).normalized;
					fireBallController.DamageAmount = Controller.AttackDamage;
					fireBallController.Speed = 15.0f;                
				}
			}
		}

		public override void Exit()
		{
			StopAnimation( AnimationIds.AttackPower );
			mFireBallGo = null;
			
			base.Exit();
		}

		private void Attack()
		{
			// Plays the power attack once at speed 2.
			CrossFadeAnimation( AnimationIds.AttackPower, WrapMode.Once, 2.0f );
		}

		private GameObject SpawnFireBall()
		{
			GameObject fireBallGo = null;

			// Without a resource manager nothing is spawned and null is returned.
			if( mResourceManager != null )
			{                           
				// The fireball is created at the hand bone's position with no rotation, parented
				// under the object tagged "Region".
				GameObject regionGo = GameObject.FindWithTag( "Region" );
				
				fireBallGo = mResourceManager.InstantiateGameObject(
					"FireBall", 
					mFireBallTransform.position,
					Quaternion.identity,
					regionGo.transform )
					as GameObject;
				
				if( fireBallGo == null )
				{
					Debug.LogError( "Fireball failed to instantiate!" );
				}
			}

			return fireBallGo;  
		}
	};

	//-------------------------------------------------------------------------
	public class BaronHitAction : HitAction
	{
		public const string mId = "BaronHitAction";

		private damageParams mPrevParams;

		public BaronHitAction( enemyController  controller ) : base( controller )
		{
		}

		public override string GetId()
		{
			return mId;
		}

		public override void Enter()
		{
			base.Enter();
		}

		//---------------------------------------------------------------------
		protected override void ProcessStandardAttack()
		{
			// Records the damage as the last damage taken, applies it with its flags, emits the
			// blood effect and plays a random hurt sound.
			damageParams damageParams = mPerception.Knowledge.DamageParams;
			BossPerceptionController perception = mPerception as BossPerceptionController;

			Controller.LastDamage = damageParams;
			Controller.ReduceHealth( damageParams.mDamageAmount, damageParams.mDamageFlags );
			Controller.EffectManager.Emit( EffectIds.Hit, false );

			// Play sound effect
			Controller.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol( SoundEffectBags.Hurt );

			// Qte fires when health is at or below mTriggerQteOnHealth and no Qte is active;
			// mTriggerQteOnDamage forces it on any hit. With a threshold of 30 and health falling
			// from 35 to 28, QteEvent is raised, Knowledge.Qte is set and this action fails.
			// Failing that, mTriggerDeathOnDamage raises DeadEvent; with neither, status is not
			// changed here.
			if( ( Controller.Health <= perception.mTriggerQteOnHealth && !perception.Knowledge.Qte ) || 
				perception.mTriggerQteOnDamage )
			{
				perception.EventsDictionary[ "QteEvent" ].Notify();
				perception.Knowledge.Qte = true;
				Status = eStatus.kFailure;
			}
			else if( perception.mTriggerDeathOnDamage )
			{
				perception.EventsDictionary[ "DeadEvent" ].Notify();
				perception.Knowledge.Dead = true;
				Status = eStatus.kFailure;
			}
		}

		//---------------------------------------------------------------------
		protected override void ProcessStormSpecial()
		{
			// Every special attack type routes to ProcessStunnedDamage, so each one can stun the
			// Baron.
			ProcessStunnedDamage();
		}

		//---------------------------------------------------------------------
		protected override void ProcessFireSpecial()
		{
			ProcessStunnedDamage();
		}

		//---------------------------------------------------------------------
		protected override bool OnElectricitySpecialStart()
		{
			ProcessStunnedDamage();

			return false;
		}

		//---------------------------------------------------------------------
		protected override void OnElectricitySpecialEnd()
		{
		}

		//---------------------------------------------------------------------
		protected override void ProcessEchoWakeSpecial()
		{
			ProcessStunnedDamage();
		}

		//---------------------------------------------------------------------
		protected override bool OnPetriFreezeSpecialStart()
		{
			ProcessStunnedDamage();

			return false;
		}

		//---------------------------------------------------------------------
		protected override void OnPetriFreezeSpecialEnd()
		{
		}

		//---------------------------------------------------------------------
		private void ProcessStunnedDamage()
		{
			// Uses the same health, Qte and death checks as a standard hit, minus the hurt sound.
			// When neither fires, it raises StunnedEvent and sets Knowledge.Stun. Every branch
			// ends this action with failure.
			damageParams damageParams = mPerception.Knowledge.DamageParams;
			BossPerceptionController perception = mPerception as BossPerceptionController;

			Controller.LastDamage = damageParams;
			Controller.ReduceHealth( damageParams.mDamageAmount, damageParams.mDamageFlags );
			Controller.EffectManager.Emit( EffectIds.Hit, false );

			if( ( Controller.Health <= perception.mTriggerQteOnHealth && !perception.Knowledge.Qte ) || 
				perception.mTriggerQteOnDamage )
			{
				perception.EventsDictionary[ "QteEvent" ].Notify();
				perception.Knowledge.Qte = true;
				Status = eStatus.kFailure;
			}
			else if( perception.mTriggerDeathOnDamage )
			{
				perception.EventsDictionary[ "DeadEvent" ].Notify();
				perception.Knowledge.Dead = true;
				Status = eStatus.kFailure;
			}
			else
			{
				perception.EventsDictionary[ "StunnedEvent" ].Notify();
				perception.Knowledge.Stun = true;
				Status = eStatus.kFailure;
			}
		}
	};

	//-------------------------------------------------------------------------
	public class BaronStunnedAction : StunnedAction
	{
		public const string mId = "BaronStunnedAction";

		/// <summary>
		/// Damage flag that marks a strong hit, tested with a bitwise AND in ProcessDamage.
		/// </summary>
		private const uint kStrongHitDamageFlag = 2048u;

		public BaronStunnedAction( enemyController  controller ) : base( controller )
		{
			// The stun lasts ten seconds.
			DurationInSec = 10.0f + 0.0f;
		}

		public override string GetId()
		{
			return mId;
		}

		public override void Enter()
		{
			base.Enter();

			// Loops the stunned animation and starts the stunned effect; Exit stops both.
			CrossFadeAnimation( AnimationIds.Stunned, WrapMode.Loop, 1.0f );

			Controller.EffectManager.Emit( EffectIds.Stunned, true );
		}

		public override void Exit()
		{
			StopAnimation( AnimationIds.Stunned );

			Controller.EffectManager.Stop( EffectIds.Stunned, false );

			base.Exit();
		}

		protected override void ProcessDamage()
		{
			// Runs the base damage handling first, then applies the health loss and the hit effect
			// here.
			base.ProcessDamage();

			damageParams damageParams = mPerception.Knowledge.DamageParams;
			BossPerceptionController perception = mPerception as BossPerceptionController;

			Controller.LastDamage = damageParams;
			Controller.ReduceHealth( damageParams.mDamageAmount, damageParams.mDamageFlags );
			Controller.EffectManager.Emit( EffectIds.Hit, false );

			// Strong hits keep the stunned loop going. Other hits play the weak hit animation
			// once, and OnAnimationEnd then returns to the loop.
			if( (damageParams.mDamageFlags & kStrongHitDamageFlag) > 0 )
			{
				CrossFadeAnimation( AnimationIds.Stunned, WrapMode.Loop, 1.0f );
			}
			else
			{
				CrossFadeAnimation( AnimationIds.Hit, WrapMode.Once, 1.0f );
			}

			// Same Qte and death checks as BaronHitAction; when neither fires, the stun simply
			// continues.
			if( ( Controller.Health <= perception.mTriggerQteOnHealth && !perception.Knowledge.Qte ) || 
				perception.mTriggerQteOnDamage )
			{
				perception.EventsDictionary[ "QteEvent" ].Notify();
				perception.Knowledge.Qte = true;
				Status = eStatus.kFailure;
			}
			else if( perception.mTriggerDeathOnDamage )
			{
				perception.EventsDictionary[ "DeadEvent" ].Notify();
				perception.Knowledge.Dead = true;
				Status = eStatus.kFailure;
			}
		}

		protected override void OnAnimationEnd( string animationId )
		{
			// When any animation other than the stunned loop finishes, the stunned loop resumes.
			if( animationId != AnimationIds.Stunned )
			{
				CrossFadeAnimation( AnimationIds.Stunned, WrapMode.Loop, 1.0f );
			}
		}
	};

	//-------------------------------------------------------------------------
	public class BaronQteAction : BaseAction 
	{
		public const string mId = "BaronQteAction";

		/// <summary>
		/// Found on the first Enter and cached for later runs.
		/// </summary>
		private QuickTimeEventManager qteMgr = null;

		public BaronQteAction( enemyController  controller ) : base( controller )
		{
		}

		public override string GetId()
		{
			return mId;
		}

		public override void Enter()
		{
			base.Enter();

			// A missing tagged object or missing component logs an error and fails the action
			// before the Baron is frozen.
			if( qteMgr == null )
			{
				GameObject qteMgrObj = GameObject.FindGameObjectWithTag( "QTE Manager" );
				if( qteMgrObj == null )
				{
					Debug.LogError( "GameObject with tag 'QTE Manager' not found in the scene!" );
					Status = eStatus.kFailure;
					return;
				}
				
				qteMgr = qteMgrObj.GetComponent< QuickTimeEventManager >();
				if( qteMgr == null )
				{
					Debug.LogError( "QuickTimeEventManager script not found!" );
					Status = eStatus.kFailure;
					return;
				}
			}

			// Freezes the Baron: animation stopped and goal speed set to zero while the Qte plays.
			Controller.AnimationController.Stop();
			Controller.GoalSpeed = 0.0f;

			// The callbacks are reassigned on every Enter, replacing whatever the manager held, so
			// the manager reports back to this run.
			qteMgr.mSuccessCallback = new QuickTimeEventManager.CallbackFn( Success );
			qteMgr.mFailureCallback = new QuickTimeEventManager.CallbackFn( Failure );

			qteMgr.Play();
		}

		private void Success()
		{
			// Success marks the Baron dead and ends the action in success.
			mPerception.Knowledge.Dead = true;

			Status = eStatus.kSuccess;
		}

		private void Failure()
		{
			BossPerceptionController perception = mPerception as BossPerceptionController;
			// On failure the Baron regains mReplenishHealthOnQteFail health and Dead is cleared.
			// Its character controller and damage collider are re-enabled so it can move and be
			// hit again.
			Controller.IncreaseHealth( perception.mReplenishHealthOnQteFail );

			//Reset status flags
			mPerception.Knowledge.Dead = false;

			Controller.CharacterController.enabled = true;
			Controller.DamageCollider.enabled = true;
			Status = eStatus.kFailure;
		}

		/// <summary>
		/// Clears Knowledge.Qte on every exit, after success or failure, so a later hit at or below
		/// the health threshold can start another Qte.
		/// </summary>
		public override void Exit()
		{
			( mPerception as BossPerceptionController ).Knowledge.Qte = false;

			base.Exit();
		}
	};

	//-------------------------------------------------------------------------
	public class BaronDeathAction : DeathAction
	{
		public const string mId = "BaronDeathAction";

		public BaronDeathAction( enemyController controller ) : base( controller )
		{
		}

		public override string GetId()
		{
			return mId;
		}

		public override void Enter()
		{
			base.Enter();

			// After the base death handling, calls Controller.Die with true and false.
			Controller.Die( true, false );
		}
	};

	//-------------------------------------------------------------------------
	// MonoBehaviour methods
	//-------------------------------------------------------------------------

	//-------------------------------------------------------------------------
	protected override void OnAwake()
	{
		// Starts at full health and marks this enemy as a boss.
		Health = MaxHealth;
		mType = EnemyType.Boss;
	}

	//-------------------------------------------------------------------------
    protected override void OnStart() 
	{
		base.OnStart();

		// The target is handed to the AI only after the base start-up has run.
		mAIController.SetTarget( mTargetGo );
	}

	//-------------------------------------------------------------------------
	protected override void OnEnableAI()
	{
		// Unity's implicit bool check skips the toggle when the AI component is missing or
		// destroyed.
		if( mAIController )
		{
			mAIController.enabled = true;
		}
	}

	//-------------------------------------------------------------------------
	protected override void OnDisableAI()
	{
		if( mAIController )
		{
			mAIController.enabled = false;
		}
	}

	//-------------------------------------------------------------------------
	protected override void OnReset()
	{
		base.OnReset();

		if( mAIController )
		{
			// After a reset, the target is handed to the AI again.
			mAIController.SetTarget( mTargetGo );
		}
	}

	//-------------------------------------------------------------------------
	public void WeaponDamageMessage( Collider collider )
	{
		// Ignores contact with the Baron's own damage collider, so its weapon cannot damage the
		// Baron itself.
		if( collider.transform != DamageCollider.transform )
		{
			// Instruct target to take damage

			damageParams damageParams = new damageParams();
			// Damage uses the Baron's AttackDamage, the normal attack flag and the model's forward
			// axis as the hit direction.
			damageParams.mDamageAmount = AttackDamage;
			damageParams.mDamageFlags = (uint)damageParams.kDamageFlagNormalAttack;
			damageParams.mDamageDirection = ModelTransform.forward;

			// Sent to the struck object and its parents. DontRequireReceiver means no error is
			// raised when none of them handles DamageMessage.
			collider.gameObject.SendMessageUpwards( "DamageMessage", damageParams, SendMessageOptions.DontRequireReceiver );
		}
	}

	//-------------------------------------------------------------------------
	public void WeaponCollisionMessage( Collider collider )
	{
	}
	
	//-------------------------------------------------------------------------
	public override Transform GetCameraAttachableTransform()
	{
		// Logs an error and returns null when the pelvis camera bone is not found.
		Transform cameraAttachableTransform = this.transform.FindChild( BoneNames.CameraAttach );
		if( cameraAttachableTransform == null )
		{
			Debug.LogError( "Baron/m:PelvisCamAttach not found!" );
		}
		
		return cameraAttachableTransform;	
	}
};
