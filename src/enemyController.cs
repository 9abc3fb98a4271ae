/*
 * Drives one AI-controlled enemy. This Unity MonoBehaviour base gathers its own and its children's
 * components in Awake and finds the player in Start. Each Update moves the CharacterController
 * from accumulated velocity and animation translation, ticks buffs, then hands control to the
 * derived class's OnUpdate while the AI is enabled. Damage flows through ReduceHealth (armor,
 * buff, floating text, pickup drops), and Die handles squad removal, the dead event and kill
 * rewards, while Reset restores a live state for checkpoint restores. Nested abstract
 * behavior-tree actions keep a reference to this controller and drive its animation, turning and
 * damage reactions through its public methods and Perception knowledge.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Talvavan.BehaviorTree;

/// <summary>
/// Derived classes extend this through the protected virtual hooks (OnAwake, OnStart, OnUpdate,
/// OnFixedUpdate, OnReset, the AI and buff callbacks), because Awake, Start, Update and FixedUpdate
/// here are not virtual. An AIController must sit on the same object, since Update, EnableAI,
/// PauseAI and OnResetAI dereference it without a null check.
/// </summary>
public abstract class enemyController : MonoBehaviour, IAnimationTransformable, IMustReset, ICheckPointSupport
{
	// Enumeration
	public enum EngageStatus
	{
		AwaitingOrders,
		Attacking,
		JoiningFormation,
		PerformingAction
	}
	
	public enum EnemyType
	{
		/// <summary>
		/// Awake sets every enemy to Unknown; RegisterKillAndExperience looks up experience by
		/// whatever value mType holds, and only Boss gets special handling there.
		/// </summary>
		Unknown = -1,
		Strong = 0,
		Weak,
		Commander,
		Boss,
		
		/// <summary>
		/// Strong is 0, Weak 1, Commander 2 and Boss 3, so this equals 4, one past the last real
		/// type.
		/// </summary>
		NumEnemyTypes
	}
	
	// Event
	public class DeadEvent : BaseEvent
	{
		/// <summary>
		/// Payload filled by Die just before Notify: the dying controller, whether the kill was
		/// credited (Die's bSpawnPickup) and whether the spawn manager may collect the object.
		/// </summary>
		public class DeadEventArgs : EventArgs
		{
			public enemyController mEnemyController;
			public bool mKilledByPlayer;
			public bool mCollect;	// the Manager is allow to collect this game object
		}
		
		public DeadEvent() : base()
		{
			// Only one args instance is created per event object, and each enemy owns a single
			// DeadEvent, so every Die call overwrites the same args rather than allocating new
			// ones.
			mEventArgs = new DeadEventArgs();
		}
		
		public DeadEventArgs EventArgs
		{
			// Because of the as cast, this yields null if mEventArgs ever holds a different
			// EventArgs type.
			get { return mEventArgs as DeadEventArgs; }
		}
	}
	
	// Debug options
	public static class DebugOptions
	{
		// Debug Message Options
		public static bool ShowErrors = true;
		/// <summary>
		/// These flags are static, so switching one affects every enemy at once. LogDebugWarning
		/// and LogDebugError read ShowWarnings and ShowErrors, Update reads Show1SecondStats, and
		/// Show1SecondStats reads Log1SecondStats.
		/// </summary>
		public static bool ShowWarnings = false;
	 
		// Debug Logging Options
		public static bool Show1SecondStats = false;
	 
		// Debug File Logging options
		public static bool Log1SecondStats = true;
		
		// Debug Action Option
		public static bool ShowAction = true;
	}
	
	/// <summary>
	/// Unity calls Awake before Start, so this collects every component reference and builds the
	/// damage collider first. OnAwake runs last, so a derived class sees all of them already set.
	/// Health is taken from MaxHealth here, so mMaxHealth has to be set in the inspector for the
	/// enemy to start with nonzero health.
	/// </summary>
	protected void Awake()
	{
		// setup the health
		Health = MaxHealth;
		
		// Default enemy type is unknown
		mType = EnemyType.Unknown;
		
		// Get the families AudioManager component
		mAudioManager = GetComponent<AudioManager>();
		
		// Get the controllers EffectManager component
		mEffectManager = GetComponent<EffectManager>();
		
		// Get the characters stats
		mCharacterStats = GetComponent<characterStats>();
		
		// Get the character controller
		mCharacterController = GetComponent<CharacterController>();
		
		// Get the chapter script
		mChapterScript = GetChapterScript();

		// Get the buff effect controller
		mBuffEffectController = GetComponent<EnemyBuffEffectController>();

		// Reset buffs
		mArmorBuff = null;
		// Both buff slots start empty, so AttackDamage and ReduceHealth apply no multiplier until
		// ApplyAttackBuff or ApplyArmorBuff fills them.
		mAttackBuff = null;
		
		// Setup the navigator before the perception update earlier
		mPathNavigator = new PathNavigator(this, 1.0f);
		
		// Enable frame movement flag
		mFrameMovement = false;
		
		// Reset TransformedExternally Flag
		mTransformedExternally = false;
		
		// Enable movement
		mEnableMovement = true;
		
		// Get the perception controller
		mPerceptionController = GetComponent<PerceptionController>();
		
		// Grab reference to AI Controller, must be added inside the inherited controller as well
		mAIController = GetComponent<AIController>();

		// save the transform
		mTransform = transform;
		
		// Locate the model transform
		mModelTransform = FindModelTransform();

		// By default we use animation transform
		mUseAnimationTransform = true;
		// Each enemy owns its own AnimationTransformer instance, exposed through the
		// AnimationTransformer property.
		mAnimationTransformer = new AnimationTransformer();
		
		// Find the weapon effect attach point
		mWeaponEffectAttachPoint = FindWeaponEffectAttachPoint();
		
		// Grab all the weapon controllers
		mWeaponControllers = FindWeaponControllers();
		
		// Find the weapon trail manager
		mWeaponTrailManager = FindWeaponTrailManager();
		
		// The weapon effect is attached only when both the attach point named by
		// mWeaponEffectAttachPointName and the inspector weaponEffect exist. Otherwise
		// mRibbonTrailScript stays null and ToggleAttackEffects skips the ribbon trail.
		if (mWeaponEffectAttachPoint != null)
		{			
			if (weaponEffect != null)
			{
				// Reparenting and zeroing the local rotation and position pins the effect exactly
				// onto the attach point, so it follows that point as it animates.
				weaponEffect.parent = mWeaponEffectAttachPoint;
				weaponEffect.localRotation = Quaternion.identity;
				weaponEffect.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				// GetComponent<MonoBehaviour> takes the first script found on the effect object.
				// ToggleAttackEffects toggles this script and the MeshRenderer together, so the
				// effect object is expected to carry both.
				mRibbonTrailScript = weaponEffect.GetComponent<MonoBehaviour>();
				mRibbonTrailRenderer = weaponEffect.GetComponent<MeshRenderer>();
				mRibbonTrailScript.enabled = true;
			}
			else
			{
				LogDebugWarning("No transform assigend to Weapon Effect in object " + gameObject.name);
			}
		}
		else
		{
			LogDebugWarning ("Weapon Effect attach point '" + mWeaponEffectAttachPointName + "' doesn't exist in hierarchy for object '" + gameObject.name + "', effect disabled.");
		}
		
		PoolManager pool_manager = null;
		// When ActiveChapter is null, all three pools stay null, and DisplayText and DisplayPickup
		// then draw nothing.
		if (Onslaught.Instance.ActiveChapter != null)
		{
			pool_manager = Onslaught.Instance.ActiveChapter.GetPoolManager();
		}
		if (pool_manager != null)
		{
			// Pools are looked up once by name and cached; DisplayPickup and DisplayText check
			// these fields for null before drawing items.
			mHealthPool = pool_manager.GetPool("HealthPickup");
			mManaPool = pool_manager.GetPool("ManaPickup");
			mTextPool = pool_manager.GetPool("OnScreenText");
		}
		
		// mLifetime counts seconds since Awake and drives the once-per-second stats in
		// Show1SecondStats.
		mLifetime = 0;
		
		mAnimationController = GetComponentInChildren<AnimationController>();

		// Find the DefendPoint Manager
		GameObject defendPointManager = GameObject.FindGameObjectWithTag("Defend Point Manager");
		// Scene objects are found by tag, so a level without an object tagged "Defend Point
		// Manager" leaves DefendPointManager null.
		if (defendPointManager != null)
		{
			mDefendPointManager = defendPointManager.GetComponent<DefendPointManager>();
		}

		// Head and pelvis are found by the names typed in the inspector. The head anchors floating
		// text, and the pelvis carries the damage collider built next, so without a pelvis
		// SetupDamageColliderOnAwake creates no collider.
		mHeadTransform = FindTransform(mHeadLocation, transform);
		if (!mHeadTransform)
		{
			Debug.LogError("Head Transform " + mHeadLocation + " not found!");
		}

		mPelvisTransform = FindTransform(mPelvisAttachPointName, transform);
		if (!mPelvisTransform)
		{
			Debug.LogError("Pelvis transform " + mPelvisAttachPointName + " not found! Please fill the pelvis transform attach point in the prefab!");
		}

		// Must run after mPelvisTransform and mCharacterController are set, because the capsule
		// copies the controller's height, radius and layer.
		SetupDamageColliderOnAwake(mPelvisTransform, mCharacterController, out mDamageCollider);
		// Registered here so that whenever the EffectManager instantiates effects, their collision
		// components get this enemy's damage collider as owner (see
		// OnEffectsInstantiatedListener).
		mEffectManager.mOnEffectsInstantiatedCallback = OnEffectsInstantiatedListener;
		
		OnAwake();
	}
	
	/// <summary>
	/// A target assigned before Start (mTargetGo non-null) is kept; otherwise the object tagged
	/// "Player" is looked up once.
	/// </summary>
	protected void Start()
	{
		// Get reference to player
		if(mTargetGo == null)
		{
			mTargetGo = GameObject.FindGameObjectWithTag("Player");
			if(mTargetGo == null)
			{
				LogDebugWarning("Cannot find 'Player' game object");
			}
			else
			{
				// Iterate all attached components of the player, find the observable target component(s)
				// set it as mTarget
				// By convention, if player has more than one observable target, we will grab the first one.
				// We can also extend this function to accept list of targets.
				foreach ( Component c in mTargetGo.GetComponents<Component>() )
				{
					// Only the first component that implements IObservableTarget is used;
					// IsTargetInHitStun later reads its IsHit.
					if ( c is IObservableTarget )
					{
						mTarget = c as IObservableTarget;
						break;
					}
				}
				
				if(mTarget == null)
				{
					Debug.LogError("Observable target not found!");
				}
			}
		}
		
		OnStart();
		
	}
	
	/// <summary>
	/// Order matters here. Movement applies the velocity and translation queued by the previous
	/// frame's Move and Translate calls before OnUpdate queues new ones. Buffs tick even while AI
	/// is off. mLifetime advances last because Show1SecondStats compares it with the value after
	/// adding this frame's delta.
	/// </summary>
	protected void Update()
	{
		// Apply frame movement from controller
		ApplyFrameMovement();
		
		// Update the buffs
		UpdateBuffs();
		
		// Call OnUpdate() only if AI is not disabled
		if (AI.enabled)
		{
			// While AI is disabled (for example after Die), the derived update logic stops. Buffs
			// still tick, but ApplyFrameMovement itself returns early when AI is off.
			OnUpdate();
		}

		// Show the character stats
		if (DebugOptions.Show1SecondStats == true)
		{
			Show1SecondStats();
		}
		
		mLifetime += Time.deltaTime;
	}

	protected void FixedUpdate()
	{
		OnFixedUpdate();
	}
	
	/// <summary>
	/// The navigator is torn down explicitly when the object is destroyed. Nulling the field makes
	/// a repeated call harmless and makes the Navigator property return null afterwards.
	/// </summary>
	protected void OnDestroy()
	{
		if(mPathNavigator != null)
		{
			mPathNavigator.Destroy();
			mPathNavigator = null;
		}
	}
	
	protected virtual void OnAwake()
	{
	}
	
	protected virtual void OnStart()
	{
	}
	
	protected virtual void OnUpdate()
	{
	}
	
	protected virtual void OnFixedUpdate()
	{
		
	}
	
	#region IMustReset implementation

	/// <summary>
	/// Entry point for both IMustReset and checkpoint restores. When Awake found a chapter script,
	/// the target is re-read from its Player rather than by tag; then health is restored and
	/// OnReset does the rest. A derived OnReset that skips base.OnReset leaves flags, velocity,
	/// navigator and AI unreset.
	/// </summary>
	public void Reset()
	{
		if ((bool)mChapterScript)
		{
			// mTargetGo is dereferenced right away, so this path relies on the chapter script's
			// Player being set at reset time.
			mTargetGo = mChapterScript.Player; 
			foreach (Component c in mTargetGo.GetComponents<Component>())
			{
				if (c is IObservableTarget)
				{
					mTarget = c as IObservableTarget;
					break;
				}
			}

			if (mTarget == null)
			{
				Debug.LogError ("Observable target not found!");
			}
		}

		// Reset the health
		Health = MaxHealth;

		// Health is written here and again inside OnReset; both writes go through the Health
		// setter, which pushes the value to characterStats.
		OnReset();
	}
	
	/// <summary>
	/// Returns the enemy to a live, idle state. It clears hit stun, buffs and the dead flag, and
	/// stops pathfinding. It re-enables the CharacterController and damage collider that Die or
	/// OnDisableAI turned off, stops weapon damage, and zeroes velocity and goal speed so
	/// ApplyFrameMovement starts from rest.
	/// </summary>
	protected virtual void OnReset()
	{
		// Reset the health
		Health = MaxHealth;

		// Reset HitStun
		mHitStun = false;

		// Reset stats
		mArmorBuff = null;
		// Nulling the buff references is enough to end their multipliers, because ReduceHealth and
		// AttackDamage apply a buff only when it is non-null.
		mAttackBuff = null;

		// Reset frame movement flag
		mFrameMovement = false;
		
		// Reset TransformedExternally Flag
		mTransformedExternally = false;
		
		// Reset IsDead flag
		mIsDead = false;
		
		// End the pathfinding
		mPathNavigator.EndPath();
		
		// Enable the character controller
		CharacterController.enabled = true;
		
		// Enable the damage collider on the pelvis
		DamageCollider.enabled = true;
		
		// Disable weapon controller damage if active
		DeactivateWeaponDamage();
		
		// Reset controller velocity
		mCurrentVelocity = Vector3.zero;
		
		// Reset controller goal speed
		GoalSpeed = 0.0f;

		// Reset the AI
		OnResetAI();		
	}
	
	#endregion
	
	#region ICheckpoint implementation

	/// <summary>
	/// A restore is treated as a full Reset and nothing is stored on save, so the enemy returns to
	/// its reset state rather than a saved one.
	/// </summary>
	public void OnCheckPointRestore ()
	{
		Reset ();
	}

	public void OnCheckPointSave ()
	{
	}

	#endregion

	#region IAnimationTransformable implementation
	/// <summary>
	/// Each call adds direction times force times the frame delta to velocity, so calling every
	/// frame builds speed gradually, capped later at GoalSpeed times delta in ApplyFrameMovement.
	/// Example: direction (1,0,0), force 1 and delta 0.02 add 0.02 on x per call. Setting
	/// mFrameMovement suppresses this frame's drag.
	/// </summary>
	public void Move(Vector3 direction, float force = 1.0f)
	{
		if (DebugEnemy) Debug.Log ("Direction: " + direction.ToString() + "+Force: " + force);
		mCurrentVelocity += direction * force * Time.deltaTime;
		mFrameMovement = true;
	}
	
	protected virtual void OnHit(damageParams damage)
	{
		
	}
	
	protected virtual void OnDeath(damageParams damage)
	{
		
	}

	protected virtual void OnFireHit()
	{
	}

	/// <summary>
	/// Called at the end of ApplyArmorBuff, after the buff is stored and its effect and text are
	/// shown, so an override already sees HasArmorBuff as true.
	/// </summary>
	protected virtual void OnArmorBuffApplied()
	{
	}

	protected virtual void OnAttackBuffApplied()
	{
	}
	
	/// <summary>
	/// Enabling or disabling AI also toggles the CharacterController, so a disabled enemy neither
	/// thinks nor moves through the controller; the EnableAI setter routes here.
	/// </summary>
	protected virtual void OnEnableAI()
	{
		CharacterController.enabled = true;
		AI.enabled = true;
	}
	
	protected virtual void OnDisableAI()
	{
		CharacterController.enabled = false;
		AI.enabled = false;
	}
	
	/// <summary>
	/// Pause and resume also toggle the CharacterController, but they keep the AI component enabled
	/// and call Pause or Resume on it instead; the PauseAI setter routes here.
	/// </summary>
	protected virtual void OnResumeAI()
	{
		CharacterController.enabled = true;
		AI.Resume();
	}
	
	protected virtual void OnPauseAI()
	{
		CharacterController.enabled = false;
		AI.Pause();
	}
	
	protected void OnResetAI()
	{
		// Reset the controller's AI
		AI.Reset();
	}
	
	/// <summary>
	/// Does nothing but reparent the given child under this object's root. Being private, it is
	/// reachable only from this class or by name through Unity's SendMessage.
	/// </summary>
	private void ConnectToTopParentMessage(Transform child)
	{
		child.parent = transform;
	}

	/// <summary>
	/// Reparents the child onto the pelvis damage collider object so it follows the pelvis; this
	/// requires the damage collider to exist.
	/// </summary>
	private void GetParentColliderTransformMessage(Transform child)
	{
		child.parent = DamageCollider.transform;
	}
	#endregion
	
	#region Logging and squad
	
	/// <summary>
	/// Static and gated by the shared DebugOptions flags, so messages are dropped unless
	/// ShowWarnings is on.
	/// </summary>
	public static void LogDebugWarning(string message)
	{
		if (DebugOptions.ShowWarnings)
		{
			Debug.LogWarning(message);
		}
	}
	
	public static void LogDebugError(string message)
	{
		if (DebugOptions.ShowErrors)
		{
			Debug.LogWarning(message);
		}
	}
	
	/// <summary>
	/// Forwards the request to the squad's controller and does nothing when the enemy has no squad.
	/// </summary>
	public void RequestNewEngageTargetPosition()
	{
		if(Squad != null)
		{
			enemySquadController squadController = Squad.GetComponent<enemySquadController>();
			if(squadController != null)
			{
				squadController.RequestNewEngageTargetPosition(this);
			}
		}
	}
	
	/// <summary>
	/// Returns true only when the object carries an enemySquadController. On success Squad is set
	/// and the squad registers this member, which lets Die remove it later. A null object returns
	/// false without logging.
	/// </summary>
	public bool JoinSquad(GameObject squad_object)
	{
		bool joined = false;
		
		if(squad_object != null)
		{
			enemySquadController squadController = squad_object.GetComponent<enemySquadController>();
			if(squadController != null)
			{
				Squad = squadController;
				squadController.AddSquadMember(this);
				joined = true;
			}
			else
			{
				LogDebugError("Squad controller not found on game object: " + squad_object.gameObject.name);
			}
		}
		
		return joined;
	}
	
	#endregion
	
	/// <summary>
	/// Passes a zero smooth time for an immediate facing change, whereas TurnTowardsTarget uses 1 /
	/// mTurnSpeed.
	/// </summary>
	public void LookAtTarget()
	{
		if(mTargetGo != null)
		{
			float smoothTime = 0.0f;
			TurnTowardsTargetXZ(mTargetGo.transform.position, smoothTime);
		}

	}
	
	#region Movement and turning
	
	/// <summary>
	/// Animation and mover translations accumulate until ApplyFrameMovement applies and clears
	/// them. While TransformedExternally is set, the input is dropped so another system can own the
	/// transform.
	/// </summary>
	public void Translate(Vector3 translation)
	{
		if(!mTransformedExternally)
		{
			mMoverTranslation += translation;
		}
	}
	
	/// <summary>
	/// Applied straight to the transform through Transform.Rotate with the Euler angles, not
	/// accumulated like translation, and ignored while TransformedExternally is set.
	/// </summary>
	public void Rotate(Quaternion rotation)
	{
		if(!mTransformedExternally)
		{
			mTransform.Rotate(rotation.eulerAngles);
		}
	}
	
	/// <summary>
	/// Works in the XZ plane only, easing the current forward toward the flattened direction with
	/// SmoothDamp and the shared mCurrentTurnVelocity.
	/// </summary>
	public void TurnTowardsTargetXZ(Vector3 target_position, float smoothTime)
	{
		Vector3 to_position = target_position;
		to_position.y = 0.0f;
		
		Vector3 from_position = transform.position;
		from_position.y = 0.0f;
		
		Vector3 vector_delta = to_position - from_position;
		
		// A squared-distance threshold of 0.5 means targets within about 0.71 units horizontally
		// cause no turn, which avoids turning toward a direction that is almost zero.
		if(vector_delta.sqrMagnitude > 0.5f)
		{
			Vector3 new_forward = Vector3.SmoothDamp(mTransform.forward, vector_delta, ref mCurrentTurnVelocity, smoothTime);
			Quaternion new_rotation = Quaternion.LookRotation(new_forward);
			transform.rotation = new_rotation;
		}
	}
	
	public void TurnTowardsTarget(Vector3 targetPosition)
	{
		if(mTargetGo != null)
		{
			// An mTurnSpeed of 5 gives a smooth time of 0.2 seconds. The turn happens only when a
			// player target exists, even though the position turned toward is the argument.
			float smoothTime = 1.0f / mTurnSpeed;
			TurnTowardsTargetXZ(targetPosition, smoothTime);
		}
	}
	
	public void TurnTowardsDirectionXZ(Vector3 direction, float smoothTime)
	{
		// After dropping y and normalizing, the length is 1, or 0 when the input was zero or
		// straight vertical, so the 0.5 check below filters only that degenerate case.
		Vector3 direction_xz = new Vector3(direction.x, 0.0f, direction.z).normalized;
		
		if(direction_xz.sqrMagnitude > 0.5f)
		{
			Vector3 new_forward = Vector3.SmoothDamp(mTransform.forward, direction_xz, ref mCurrentTurnVelocity, smoothTime);
			Quaternion new_rotation = Quaternion.LookRotation(new_forward);
			transform.rotation = new_rotation;
		}
	}
	
	public void TurnTowardsDirection(Vector3 direction)
	{
		float smoothTime = 1.0f / mTurnSpeed;
		TurnTowardsDirectionXZ(direction, smoothTime);
	}
	
	#endregion
	
	#region Gameplay functions expose to the world
	
	public void ApplyAnimationTranslation(Vector3 translation)
	{
		Translate ( translation );
	}
	
	public void ApplyAnimationRotation(Quaternion rotation)
	{
		Rotate ( rotation );
	}
	
	// Add an armor buff for duration (seconds) with x% reduction of damage taken
	public void ApplyArmorBuff(Buff buff)
	{
		// A single slot: a new armor buff replaces any current one along with its remaining time,
		// so buffs never stack.
		mArmorBuff = buff;
		
		if (mBuffEffectController != null)
		{
			// Starts a visual pulse lasting the buff's duration, tinted with the same colour as
			// the "Armor Up!" text.
			mBuffEffectController.StartEffect(buff.Duration, new Color(1.0f, 0.6f, 0.0f), 0.5f, 1.0f);
		}
		
		DisplayText("Armor Up!",new Color(1.0f, 0.6f, 0.0f, 1.0f), 1.0f);
		
		OnArmorBuffApplied();
	}
	
	// Add a attack buff for duration (seconds) with x% increase of damage dealt
	public void ApplyAttackBuff(Buff buff)
	{
		// Same single-slot rule as the armor buff; the multiplier is applied whenever AttackDamage
		// is read.
		mAttackBuff = buff;
		
		if (mBuffEffectController != null)
		{
			mBuffEffectController.StartEffect(buff.Duration, new Color(1.0f, 0.0f, 0.0f), 0.5f, 1.0f);
		}
		
		DisplayText("Damage Up!",new Color(1.0f, 0.0f, 0.0f, 1.0f), 1.0f);
		
		OnAttackBuffApplied();
	}
	
	//
	// Increase enemies health
	//
	public void IncreaseHealth(float healthAmount)
	{
		// Healing is capped at MaxHealth. When the cap applies, the setter runs twice, so
		// characterStats briefly holds the uncapped value within this call.
		Health = Health + healthAmount;
		if (DebugEnemy) Debug.Log ("Health: " + Health.ToString()); 
		if(Health > (MaxHealth))
		{
			Health = (MaxHealth);
		}
	}

	//
	// Reduce enemies health
	//
	public void ReduceHealth(float damageAmount, uint damageFlags)
	{
		// Get the pre reduced health
		float preHealth = Health;
		
		// Calculate armor
		damageAmount = UseArmor(damageAmount);
		
		// Apply damage taken reduction from armor buff
		float tempDamageAmount = damageAmount;
		// Armor is applied first, then the buff multiplies the result. Example: 40 damage with
		// armor 0.25 gives 30, and an armor buff multiplier of 0.5 then gives 15 taken.
		if (mArmorBuff != null)
		{
			tempDamageAmount = damageAmount*mArmorBuff.Multiplier;
		}
		
		// Floating text appears only while the enemy is alive and some damage remains, showing the
		// truncated whole number. Its size grows with damage from 0.05 at 0 to 0.15 at 100 or more
		// (50 damage gives 0.10). The size uses the armor-reduced amount before the buff
		// multiplier, while the number shown is after it.
		if(Health > 0 && tempDamageAmount > 0)
		{
			
			// Change the 3d Text
			float txtSize = Mathf.Lerp(0.05f, 0.15f, damageAmount * 0.01f);
			
			// Red text for brute attack
			if((damageFlags & 4) != 0)
			{
				// Bit 4 in damageFlags selects red, outlined text; every other hit uses white text
				// with no outline.
				DisplayText(((int)tempDamageAmount).ToString(), new Color(0.75f,0.0f,0.0f), 1.0f, txtSize);
			}
			else
			{
				DisplayText(((int)tempDamageAmount).ToString(), Color.white, 0.0f, txtSize);
			}
		}
		
		
		
		// Reduce the health
		Health = (Health - tempDamageAmount);
		if (DebugEnemy) Debug.Log ("Health: " + Health.ToString());
		
		// Pickup check
		bool pickup_check = false;
		
		// Enemy died
		if(preHealth > 0 && Health <= 0)
		{
			// Force the health to be zero
			Health = (0);
			
			// Only the crossing from positive to zero or below counts as the kill, so further hits
			// on a dead enemy never drop pickups again; Die is not called from here.
			pickup_check = true;
		}
		else if(mPickupSpawnTimes > 1)
		{
			// Calculate the segment size
			float percentage_segment_size = MaxHealth / mPickupSpawnTimes;

			// Calculate the segments before
			int segments_before = Mathf.CeilToInt(preHealth / percentage_segment_size);
			
			// Calculate the segments after
			int segments_after = Mathf.CeilToInt(Health / percentage_segment_size);
			
			// If the player crossed the threshold drop items
			if(segments_after < segments_before && segments_after < mPickupSpawnTimes)
			{
				// Pickups also drop each time health falls into a lower segment of size MaxHealth
				// / mPickupSpawnTimes. Example: MaxHealth 100 with 4 spawn times gives 25-point
				// segments; going from 60 (ceil 2.4 = 3) to 45 (ceil 1.8 = 2) drops, while 100 to
				// 90 stays in segment 4 and does not. With one or zero spawn times, only death
				// drops.
				pickup_check = true;
			}
		}
		

		// Spawning Pick up for Energy/Mana
		if(pickup_check == true)
		{
			// Drop pickup			
			DisplayPickup();
		}
	}

	//
	// Enemy died
	//
	public void Die(bool bSpawnPickup = true, bool spawnManagerCollect = true)
	{
		// A second call only logs. Otherwise this stops the buff effect and every coroutine on
		// this behaviour. That includes the electricity and petri-freeze timers that HitAction
		// starts through StartCoroutine on this controller.
		if(mIsDead)
		{
			Debug.Log("Double Death: " + name);
			return;
		}

		// Stop effect
		if ( mBuffEffectController != null )
		{
			mBuffEffectController.StopEffect();
		}
		
		// Reset all delayed calls
		StopAllCoroutines();

		//Disable character controller on death. When camera attached, if controller is enabled,
		//it will cause the camera to spasm. Especially on boss death and game over
		if (spawnManagerCollect)
			CharacterController.enabled = false;

		// Disable AI on death
		EnableAI = false;

		// Remove the squad member
		if ( Squad )
		{
			Squad.RemoveSquadMember(this);
		}

		if (DebugEnemy) Debug.Log ("Dying Enemy Dead: " + name ); 
		
		// Dispatch dead event 
		mDeadEvent.EventArgs.mEnemyController = this;
		// bSpawnPickup doubles as the "killed by player" flag, so listeners treat a death without
		// pickups as not credited to the player.
		mDeadEvent.EventArgs.mKilledByPlayer = bSpawnPickup;
		mDeadEvent.EventArgs.mCollect = spawnManagerCollect;
		// Listeners run before mIsDead is set at the end, so IsDead still reads false inside their
		// handlers.
		mDeadEvent.Notify();					
		
		// Rewards and achievement checks run only for credited deaths; mIsDead is still false here
		// because of the guard at the top.
		if(bSpawnPickup && !mIsDead)
		{
			RegisterKillAndExperience();
			
			// Check for onslaught achievement
			Onslaught.Instance.CheckOnslaughtAchieved(mLastDamage);
			
			Onslaught.Instance.CheckSpecialAchieved(mLastDamage);
			
			if(name.Contains("StoneSoldier"))
			{
				Onslaught.Instance.CheckRockCrusherAchieved();	
			}
		}
		
		mIsDead = true;
	}
	
	/// <summary>
	/// The chapter kill count rises on every call. Experience requires a target carrying
	/// amiraController and an EnemyInfo for mType, and a boss kill completes the chapter only
	/// inside that experience branch.
	/// </summary>
	public void RegisterKillAndExperience()
	{
		Onslaught.Instance.IncrementChapterKillCount();
		
		if(mTargetGo != null)
		{
			amiraController playerController = mTargetGo.GetComponent<amiraController>();
			if(playerController != null)
			{
				// Award experience points to the player
				EnemyInfo enemyInfo = Onslaught.Instance.GameSettings.GetEnemyInfo(mType);
				
				if(enemyInfo != null)
				{
					float experience = enemyInfo.mExperience;
					
					// If boss, reduce experience to 20% if chapter beaten before
					if ((mType == EnemyType.Boss) && (Onslaught.Instance.GetChapterCompleteCount() > 0))
					{
						// A boss in a chapter already completed at least once gives 20 percent:
						// 500 experience becomes 100.
						experience *= 0.20f;
					}
					
					playerController.ModifyExperience(experience);

					// On boss die, call ChapterComplete()
					if ( mType == EnemyType.Boss )
					{
						Onslaught.Instance.ActiveChapter.ChapterComplete();
					}
				}
				else
				{
					Debug.LogWarning("RegisterKillAndExperience: enemyInfo not found for type " + mType.ToString());
				}
			}
		}
	}
	
	/// <summary>
	/// Returns 0 when there is no target, the same value as when facing the target directly.
	/// </summary>
	public float GetAngleToTarget()
	{
		float angle_to_target = 0.0f;
		
		if(mTargetGo != null)
		{
			angle_to_target = GetAngleToTarget(mTargetGo.transform.position, true);
		}
		
		return angle_to_target;
	}
	
	/// <summary>
	/// Returns an unsigned angle in degrees, 0 to 180, between the enemy's forward and the
	/// direction to the position. It tells how far off the facing is but not which side; with
	/// xzAxis the height difference is ignored. Example: a target directly to the right yields 90.
	/// </summary>
	public float GetAngleToTarget(Vector3 target_position, bool xzAxis = true)
	{
		Vector3 from_position = target_position;
		Vector3 to_position = transform.position;
			
		if(xzAxis)
		{
			from_position.y = 0.0f;
			to_position.y = 0.0f;
		}
		
		Vector3 vector_delta = from_position - to_position;
		
		Vector3 forward = transform.forward;
		
		float angle = Mathf.Abs (Vector3.Angle(vector_delta, forward));
		
		return angle;
	}
	
	/// <summary>
	/// Prefers the CharacterController bounds, then a renderer on the root; with neither, it
	/// returns a 1-unit cube centred on the position.
	/// </summary>
	public Bounds GetBounds()
	{
		Bounds bounds = new Bounds(transform.position, Vector3.one);
		if(CharacterController != null)
		{
			bounds = CharacterController.bounds;
		}
		else if(gameObject.renderer != null)
		{
			bounds = gameObject.renderer.bounds;
		}
		return bounds;
	}
	
	public EnemyType GetEnemyType()
	{
		return mType;
	}
	
	/// <summary>
	/// Horizontal distance only; the heights of both points are dropped.
	/// </summary>
	public float GetDistanceToTarget(Vector3 target_position)
	{
		Vector3 from_position = transform.position;
		from_position.y = 0.0f;
		
		Vector3 to_position = target_position;
		to_position.y = 0.0f;
		
		float distance = Vector3.Distance(from_position, to_position);
		
		return distance;
	}
	
	public float GetDistanceToTarget()
	{
		// The large sentinel makes range checks fail when no target exists, rather than treating
		// the enemy as standing next to it.
		float distance = 999999.9f;
		
		if(mTargetGo != null)
		{
			distance = GetDistanceToTarget(mTargetGo.transform.position);
		}
		return distance;
	}
	
	/// <summary>
	/// Full 3D direction including height, unlike the distance methods. Equal positions give a zero
	/// vector, since Normalize sets very small vectors to zero.
	/// </summary>
	public Vector3 GetDirectionToTarget(Vector3 target_position)
	{		
		Vector3 from_position = transform.position;
		Vector3 to_position = target_position;

		Vector3 vector_delta = to_position - from_position;
		vector_delta.Normalize();
		return vector_delta;
	}
	
	public Vector3 GetDirectionToTarget()
	{		
		Vector3 direction_to_target = new Vector3(0.0f,0.0f,0.0f);
		
		if(mTargetGo != null)
		{
			direction_to_target = GetDirectionToTarget(mTargetGo.transform.position);
		}
		
		return direction_to_target;
	}
	
	public Vector3 GetTargetPosition()
	{
		Vector3 target_position = new Vector3(0.0f,0.0f,0.0f);
		
		if(mTargetGo != null)
		{
			target_position = mTargetGo.transform.position;
		}
		
		return target_position;
	}
	
	public Vector3 GetDirection()
	{
		return mTransform.forward;
	}
	
	public Vector3 GetPosition()
	{
		return transform.position;
	}
	
	public Vector3 GetPositionXZ()
	{
		Vector3 position_xz = transform.position;
		position_xz.y = 0.0f;
		return position_xz;
	}

	/// <summary>
	/// Derived classes that support camera attachment override this; the base logs an error and
	/// returns null.
	/// </summary>
	public virtual Transform GetCameraAttachableTransform()
	{
		Debug.LogError("Not implemented for this enemy controller!");
		return null;
	}
	
	// Camera
	public bool IsOnScreen()
	{
		// Visible means in front of the camera (viewport z > 0) with the pivot inside the 0 to 1
		// viewport square. Only the transform position is tested, so a partly visible body whose
		// pivot is off-screen counts as off-screen.
		bool result = false;
		
		Camera current_camera = Camera.main;
		
		if(current_camera != null)
		{
			Vector3 position = transform.position;
			
			Vector3 relative_coordinates = current_camera.WorldToViewportPoint(position);

			if(relative_coordinates.z > 0 && relative_coordinates.x >=0 && relative_coordinates.x <= 1.0f && relative_coordinates.y >= 0 && relative_coordinates.y <=1.0f)
			{
				result = true;
			}
		}
		
		return result;
	}
	
	public bool IsTargetInHitStun()
	{
		bool result = false;
		
		// Ask the player
		if(mTarget != null)
		{
			// Delegates to the observable target found in Start or Reset; returns false when none
			// was found.
			result = mTarget.IsHit;
		}
		
		return result;
	}
	
	/// <summary>
	/// The ribbon trail follows state, while the weapon trail manager's active trail is deactivated
	/// in both cases.
	/// </summary>
	public void ToggleAttackEffects(bool state)
	{
		if(mRibbonTrailScript != null)
		{
			mRibbonTrailScript.enabled = state;
			mRibbonTrailRenderer.enabled = state;
		}
		
		if(mWeaponTrailManager != null)
		{
			mWeaponTrailManager.DeactivateActiveTrail();
		}
	}
	
	/// <summary>
	/// Shows one pooled floating text at the head position, drifting up at 1.5 for 1 second.
	/// Nothing is shown without a head transform or text pool.
	/// </summary>
	public void DisplayText(string text, Color color, float outline, float size = 0.125f)
	{
		if(mHeadTransform != null && mTextPool != null)
		{
			GameObject textGo = mTextPool.GetPoolItem(null);
			textGo.transform.position = mHeadTransform.position;
			textGo.GetComponent<OnScreenFont>().mDriftUpSpeed = 1.5f;
			textGo.GetComponent<OnScreenFont>().mOnTime = 1.0f;
			textGo.GetComponent<OnScreenFont>().SetColor(color, outline);
			textGo.GetComponent<OnScreenFont>().SetText(text);
			textGo.GetComponent<OnScreenFont>().SetSize(size);
			textGo.SetActive(true);
		}
	}
	
	public void DeactivateWeaponDamage()
	{
		// GetComponentsInChildren returns an empty array when there are no weapon controllers, so
		// the loop is simply skipped.
		for (int i = 0; i < mWeaponControllers.Length; ++i)
		{
			mWeaponControllers[i].DamageActive = false;
		}
	}
	
	public Transform FindTransform(string mTransformName)
	{
		return FindTransform(mTransformName, mTransform);
	}
	
	// Reduce the damage by the armor percentage
	public float UseArmor(float damage)
	{
		// mArmor.Update() yields a fraction for each hit, so 0.25 removes a quarter and 40 damage
		// becomes 30. A fraction above 1 would make damage negative, which is clamped to 0.
		float armor = mArmor.Update();
		damage -= damage * armor;
		if(damage < 0.0f)
		{
			damage = 0.0f;
		}
		return damage;
	}
	
	// Spawn the pickups
	public void DisplayPickup()
	{
		// The count and each pickup's type are drawn independently on every call, so one drop can
		// mix health and mana. A type other than these two, or a null pool, yields nothing for
		// that draw.
		int spawnCount = mPickupSpawnCount.Pick().value;
		for (int i = 0; i < spawnCount; ++i)
		{
			Pickup pickup = null;
			GameObject pickupGo = null;
			Pickup.ePickupType pickupType = mPickupType.Pick().value;
			
			if(pickupType == Pickup.ePickupType.kHealth && mHealthPool != null)
			{
				pickupGo = mHealthPool.GetPoolItemDontRecycle(null);
				pickup = pickupGo.GetComponent<Pickup>();
				pickup.Enable(transform.position, true, mHealthPool);
			}
			else if(pickupType == Pickup.ePickupType.kMana && mManaPool != null)
			{
				pickupGo = mManaPool.GetPoolItemDontRecycle(null);
				pickup = pickupGo.GetComponent<Pickup>();
				pickup.Enable(transform.position, true, mManaPool);
			}
		}
	}
	
	public void RequestNavigatorStaticPath(Vector3 goal_position, float waypointThreshold)
	{
		// A static path is computed toward a fixed goal. A tracking path sets AutoUpdatePath so
		// the navigator can follow a goal that UpdateNavigator keeps feeding.
		Navigator.WaypointThreshold = waypointThreshold;
		SetNavigatorAutoUpdatePath(false);
		RequestNavigatorPath(goal_position);
	}
	
	public void RequestNavigatorTrackingPath(Vector3 goal_position, float waypointThreshold)
	{
		Navigator.WaypointThreshold = waypointThreshold;
		SetNavigatorAutoUpdatePath(true);
		RequestNavigatorPath(goal_position);
	}
	
	public void RequestNavigatorPath(Vector3 goalPosition)
	{
		// Any running path is ended before a new one starts, and both positions are flattened to y
		// = 0 before StartPath.
		Navigator.EndPath();
		
		if(Navigator != null)
		{
			Navigator.CurrentPosition = GetPositionXZ();
			Navigator.GoalPosition = new Vector3(goalPosition.x, 0.0f, goalPosition.z);
			Navigator.StartPath();
		}
	}
	
	/// <summary>
	/// Feeds the current and goal positions on every call, then returns true with the navigator's
	/// next direction only while a path exists. A false result leaves moveDirection at zero.
	/// </summary>
	public bool UpdateNavigator(Vector3 goalPosition, out Vector3 moveDirection)
	{
		moveDirection = Vector3.zero;
		
		if(Navigator != null)
		{
			Navigator.CurrentPosition = GetPositionXZ();
			Navigator.GoalPosition = new Vector3(goalPosition.x, 0.0f, goalPosition.z);
			
			if(Navigator.HasPath)
			{
				moveDirection = Navigator.Update();
				return true;
			}
		}
		
		return false;
	}
	
	public void ResetNavigator()
	{
		if(Navigator != null)
		{
			Navigator.EndPath();
			// Ends the path and leaves AutoUpdatePath true, whatever it was before.
			Navigator.AutoUpdatePath = true;
		}
	}
	
	public void SetNavigatorAutoUpdatePath(bool auto_update_path)
	{
		if(Navigator != null)
		{
			Navigator.AutoUpdatePath = auto_update_path;
		}
	}
	
	public string SelectRandomFromBag(string[] bag)
	{
		// The index comes from this enemy's RandomGenerator, with the bag length as the upper
		// bound.
		int index = this.RandomGenerator.Range(0, bag.Length);
		return bag[index];
	}
	
	public Vector3 GetRandomDirection(Vector3 direction, float min, float max)
	{
		// Rotates the direction around world up by a random angle in degrees between min and max.
		// Example: min -30 and max 30 turn a forward vector by up to 30 degrees either way.
		return Quaternion.AngleAxis(mRandomGenerator.Range(min, max), Vector3.up) * direction;
	}
	
	#endregion
	
	#region Properties
	
	public float GoalSpeed
	{
		get
		{
			return mGoalSpeed;
		}
		
		set
		{
			mGoalSpeed = value;
		}
	}
	
	public Vector3 Velocity
	{
		get
		{
			return mCurrentVelocity;
		}
	}
	
	public bool IsWeaponDamageActive
	{
		// Only the first weapon controller is consulted; false when there are none.
		get{ return (mWeaponControllers != null && mWeaponControllers.Length > 0 && mWeaponControllers[0].DamageActive) ? true : false;}
	}
	
	public AnimationTransformer AnimationTransformer
	{
		get{ return mAnimationTransformer; }	
	}
	
	public Transform AnimationTransform
	{
		get{ return mAnimationTransform; }
		protected set{ mAnimationTransform = value; }
	}
	
	public bool UseAnimationTransform
	{
		get{ return mUseAnimationTransform; }
		set{ mUseAnimationTransform = value; }
	}
	
	public AnimationController AnimationController
	{
		get{ return mAnimationController; }
	}
	
	public AIController AI
	{
		get{ return mAIController; }
	}
	
	public PerceptionController Perception
	{
		get{ return mPerceptionController; }
	}

	public DefendPointManager DefendPointManager
	{
		get { return mDefendPointManager; }
	}
	
	public DeadEvent OnDeadEvent
	{
		get { return mDeadEvent; }
	}
	
	public bool EnableGravity
	{
		get{ return mGravityEnabled; }
		// Turning gravity off also zeroes the vertical velocity, so the enemy stops falling at
		// once instead of coasting on speed already gained.
		set{ mGravityEnabled = value; mCurrentVelocity.y = (!value) ? 0.0f : mCurrentVelocity.y; }
	}
	
	public bool EnableAI
	{
		// Both read and write go through the AIController; the setter calls the virtual OnEnableAI
		// or OnDisableAI, which also toggle the CharacterController.
		get{ return AI.enabled; }
		set{ if(value) OnEnableAI(); else OnDisableAI(); }
	}
	
	public bool PauseAI
	{
		get{ return AI.IsPaused; }
		set{ if(value) OnPauseAI(); else OnResumeAI(); }
	}
	
	public enemySpawn SpawnArea
	{
		get{ return mSpawnArea; }
		set { mSpawnArea = value; }
	}
	
	public bool TransformedExternally
	{
		get{ return mTransformedExternally; }
		set { mTransformedExternally = value; }
	}
	
	public bool EnableMovement
	{
		get{ return mEnableMovement; }
		// Any change, on or off, zeroes the current velocity so movement restarts from rest.
		set { mEnableMovement = value; mCurrentVelocity = Vector3.zero; }
	}

	public AudioManager AudioManager
	{
		get { return mAudioManager; }
	}
	
	public EffectManager EffectManager
	{
		get { return mEffectManager; }
	}
	
	public Transform ModelTransform
	{
		get { return mModelTransform; }	
	}
	
	public RandomGenerator RandomGenerator
	{
		get { return mRandomGenerator; }	
	}
	
	public PathNavigator Navigator
	{
		get{ return mPathNavigator;}	
	}
	
	public IObservableTarget Target
	{
		get{ return mTarget;}	
	}
	
	public Transform PelvisTransform
	{
		get{ return mPelvisTransform;}	
	}
	
	public Transform HeadTransform
	{
		get{ return mHeadTransform; }
	}
	
	public bool IsDead
	{
		get{ return mIsDead;}	
	}
	
	public float Health
	{
		get { return mHealth; }
		// Every write is mirrored to characterStats through UpdateCharacterStats. There is no
		// clamping here; IncreaseHealth and ReduceHealth clamp for themselves.
		set { mHealth = value; UpdateCharacterStats ();}
	}
	
	public bool IsInHitStun
	{
		get { return mHitStun; }
		set { mHitStun = value; }
	}
	
	public bool HasArmorBuff
	{
		get{ return mArmorBuff != null; }
	}
	
	public bool HasAttackBuff
	{
		get{ return mAttackBuff != null; }
	}

	public characterStats TargetStats
	{
		get
		{
			characterStats stats = null;
			if (mTargetGo != null)
			{
				stats = mTargetGo.GetComponent<characterStats>();
			}
			return stats;
		}
	}

	public chapterBaseLoader ChapterLoader
	{
		get 
		{ 
			chapterBaseLoader loader = null;
			if (mChapterScript != null)
			{
				GameObject go = mChapterScript.gameObject;
				if (go != null)
					loader = go.GetComponent<chapterBaseLoader>();
			}
			return loader;
		} 
	}
	
	public bool CharacterControllerActive
	{
		get { return CharacterController.enabled; }
		set { CharacterController.enabled = value; }
	}
	
	public CharacterController CharacterController
	{
		get { return mCharacterController;}	
	}
	
	public CapsuleCollider DamageCollider
	{
		get { return mDamageCollider; }
	}

	public float MaxHealth
	{
		get { return mMaxHealth; }
		// Also mirrored to characterStats; only this class and derived classes can set it.
		protected set { mMaxHealth = value; UpdateCharacterStats(); }
	}
	
	public uint Id
	{
		get { return mId; }
		set { mId = value; }
	}
	
	public damageParams LastDamage
	{
		get{ return mLastDamage; }
		set{ mLastDamage = value; }	
	}
	
	public float AttackDamage
	{
		get 
		{	
			// Samples mAttackDamage on each read, so two reads can differ if that amount varies,
			// then applies the attack buff multiplier. Example: 20 with a 1.5 buff gives 30.
			float damage = mAttackDamage.Update();
			
			if (mAttackBuff != null)
			{
				damage = damage * mAttackBuff.Multiplier;
			}
			
			return damage;
		}
	}
	#endregion
	
	#region Double dispatch objects
	
	// Inner classes for all the different reactions
	public abstract class BaseAction : Talvavan.BehaviorTree.Action
	{
		/// <summary>
		/// Every action stores the owning controller in eq and caches its PerceptionController at
		/// construction. Its Name comes from the derived GetId, which runs before the derived
		/// constructor body, so GetId must not depend on state that constructor sets.
		/// </summary>
		protected BaseAction(enemyController controller)
		{
			Name = GetId();
			eq = controller;
			mPerception = controller.Perception;
		}
		
		protected enemyController Controller
		{
			get
			{
				return eq;
			}
		}
		
		protected PerceptionController Perception
		{
			get
			{
				return mPerception;
			}
		}
		
		/// <summary>
		/// Enter restarts mTimeLapsed and Update adds each frame's delta, so derived actions
		/// measure time since they began.
		/// </summary>
		public override void Enter ()
		{
			base.Enter ();
			mTimeLapsed = 0;
		}
		
		public override void Update()
		{
			base.Update();	
			mTimeLapsed += Time.deltaTime;
		}
		
		/// <summary>
		/// Every exit stops the current animation and turns weapon damage off, so an action
		/// interrupted mid-attack leaves no weapon dealing damage.
		/// </summary>
		public override void Exit ()
		{
			StopCurrentAnimation();
		
			// Turn off weapon controller just to be safe
			Controller.DeactivateWeaponDamage();
			
			base.Exit ();
		}
		
		protected string CurrentAnimationId()
		{
			// Throws if the controller has no AnimationController, unlike the play and stop
			// helpers below, which log an error instead.
			return eq.AnimationController.PlayingAnimationId;
		}
		
		protected void PlayAnimation(string animationId, WrapMode mode=WrapMode.ClampForever, float speed=1.0f, float time = 0.0f)
		{
			if(eq == null)
			{
				Debug.LogError( "enemyController does not exist!" );	
			}
			else if (eq.AnimationController == null)
			{
				Debug.LogError( "Animation Controller does not exist!" );	
			}
			else
			{
				// The end callback is assigned, not added, so the action that played last owns the
				// single callback slot and receives OnAnimationEnd.
				eq.AnimationController.Play(animationId, mode, speed, time);
				eq.AnimationController.mOnAnimationEndCallback = OnAnimationEnd;
			}
		}
		
		protected void CrossFadeAnimation(string animationId, WrapMode mode=WrapMode.ClampForever, 
		                                  float speed=1.0f, float time = 0.0f)
		{
			if(eq == null)
			{
				Debug.LogError( "enemyController does not exist!" );	
			}
			else if (eq.AnimationController == null)
			{
				Debug.LogError( "Animation Controller does not exist!" );	
			}
			else
			{
				eq.AnimationController.CrossFade(animationId, mode, speed, time);
				eq.AnimationController.mOnAnimationEndCallback = OnAnimationEnd;
			}
		}
		
		protected void StopAnimation(string animationId)
		{
			if(eq == null)
			{
				Debug.LogError( "enemyController does not exist!" );	
			}
			else if (eq.AnimationController == null)
			{
				Debug.LogError( "Animation Controller does not exist!" );	
			}
			else
			{
				if (animationId != null)
				{
					eq.AnimationController.Stop(animationId);
				}
			}
		}
		
		protected void StopCurrentAnimation()
		{
			if(eq == null)
			{
				Debug.LogError( "enemyController does not exist!" );	
			}
			else if (eq.AnimationController == null)
			{
				Debug.LogError( "Animation Controller does not exist!" );	
			}
			else
			{
				eq.AnimationController.Stop();
			}
		}
		
		
		/// <summary>
		/// By default an action succeeds when its animation ends; TurnTowardsTargetAction overrides
		/// this to loop.
		/// </summary>
		protected virtual void OnAnimationEnd(string animationId)
		{
			Status = eStatus.kSuccess;	
		}
		
		/// <summary>
		/// Casts one ray from 0.2 above the enemy's position along direction, ignoring hits on the
		/// enemy's own CharacterController and damage collider. Returns true, with hitInfo filled,
		/// when something else lies within distance.
		/// </summary>
		protected bool WalkableHit(Vector3 direction, 
			out RaycastHit hitInfo, 
			float distance, 
			int layerMask)
		{
			RaycastHit temp_raycast_hit = new RaycastHit();
			hitInfo = temp_raycast_hit;
			// 10000 stands for "no hit", so any real hit is nearer and replaces it; the later
			// 9999.9 test turns that into the boolean.
			hitInfo.distance = 10000.0f;
			
			Vector3 position = Controller.GetPosition();
			position.y += 0.2f;
			
			// Hits height of 0.2 meters at the origin
			if(Physics.Raycast(position, direction, out temp_raycast_hit, distance, layerMask ) && 
				temp_raycast_hit.collider != Controller.CharacterController &&
				temp_raycast_hit.collider != Controller.DamageCollider)
			{
				// Detect collision with obstacles, i.e. non walkable regions
				hitInfo = temp_raycast_hit.distance < hitInfo.distance ? temp_raycast_hit : hitInfo;
				if (Controller.DebugEnemy) Debug.LogError("Raycast hit: " + temp_raycast_hit.collider.name);
			}
			
			if(Controller.DebugEnemy) Debug.DrawLine(position, position + direction * distance, new Color(0.0f, 0.5f, 1.0f), 3.0f);
			
			if(hitInfo.distance < 9999.9f)
			{
				return true;
			}
			
			return false;
		}
		
		protected bool HazardHit(Vector3 direction, 
			out RaycastHit hitInfo)
		{
			RaycastHit temp_raycast_hit = new RaycastHit();
			hitInfo = temp_raycast_hit;
			hitInfo.distance = 9999.9f;
		
			// Only colliders on the "Hazard" layer are considered.
			int layerMask = 1 << LayerMask.NameToLayer("Hazard");
			
			Vector3 position = Controller.GetPosition();
			position.y += 0.2f;
			
			float r = Controller.CharacterController.radius;
			
			// Rays reach five radii ahead: a radius of 0.5 checks 2.5 units.
			float distance = r * 5.0f;
			float h = Controller.CharacterController.height;
			
			// Sweeping from center, top, left and right to check for obstacles
			if(Physics.Raycast(position, direction, out temp_raycast_hit, distance, layerMask ))
			{
				// Detect collision with obstacles, i.e. non walkable regions
				hitInfo = temp_raycast_hit.distance < hitInfo.distance ? temp_raycast_hit : hitInfo;
			}

			// The four rays start at the centre, one controller height above it, and one radius to
			// each side, so hazards at head height or beside the body are caught. The nearest hit
			// across all four is kept.
			if(Physics.Raycast(position + Controller.transform.up * h, direction, out temp_raycast_hit, distance, layerMask ))
			{
				// Detect collision with obstacles, i.e. non walkable regions
				hitInfo = temp_raycast_hit.distance < hitInfo.distance ? temp_raycast_hit : hitInfo;
			}

			if(Physics.Raycast(position + Controller.transform.right * r, direction, out temp_raycast_hit, distance, layerMask ))
			{
				// Detect collision with obstacles, i.e. non walkable regions
				hitInfo = temp_raycast_hit.distance < hitInfo.distance ? temp_raycast_hit : hitInfo;
			}
			
			if(Physics.Raycast(position - Controller.transform.right * r, direction, out temp_raycast_hit, distance, layerMask ))
			{
				// Detect collision with obstacles, i.e. non walkable regions
				hitInfo = temp_raycast_hit.distance < hitInfo.distance ? temp_raycast_hit : hitInfo;
			}
			
			if(Controller.DebugEnemy) Debug.DrawLine(position, position + direction * distance, new Color(1.0f, 0.5f, 0.0f), 3.0f);
			
			// Determine whether hit as parameters that represent hit information
			if(hitInfo.distance < 9999.0f)
			{
				return true;
			}
			
			return false;
		}
		
		protected enemyController eq;
		protected PerceptionController mPerception;
		protected float mTimeLapsed;
		public abstract string GetId();
	}
	

	// No-Op, just to make sure can transition from Start
	public abstract class IdleAction : BaseAction
	{
		/// <summary>
		/// Plays one idle animation picked at random from the bag set by the derived constructor,
		/// at a random speed between 0.8 and 1.2. Enter fails if no bag was set.
		/// </summary>
		public IdleAction(enemyController controller) : base(controller)
		{
		}
		
		public override void Enter ()
		{
			base.Enter ();

			if(mIdleAnimationsBag == null)
			{
				Debug.LogError("Did you forget to call SetTurnAnimations method in the derived constructor!");
				Status = eStatus.kFailure;
				return;	
			}

			mPlayingAnimationId = mIdleAnimationsBag[eq.RandomGenerator.Range(0, mIdleAnimationsBag.Length)];
			float mSpeed = eq.RandomGenerator.Range(0.8f, 1.2f);

			CrossFadeAnimation(mPlayingAnimationId, WrapMode.ClampForever, mSpeed, 0.0f);
		}
		
		protected void SetIdleAnimations (params string[] mAnimationIds)
		{
			mIdleAnimationsBag = mAnimationIds;
		}
		
		string[] mIdleAnimationsBag;
		string mPlayingAnimationId;
	}
	
	// Inner classes for all the different reactions
	public abstract class TauntAction : BaseAction
	{
		/// <summary>
		/// Plays a random taunt animation and a random taunt sound on entry, then keeps turning
		/// toward Perception's target direction on every update. The derived constructor must call
		/// SetTauntAnimations, or Enter fails.
		/// </summary>
		public TauntAction(enemyController controller) : base(controller)
		{
			
		}
		
		public override void Enter ()
		{
			base.Enter ();
			
			if(mTauntAnimationsBag == null)
			{
				Debug.LogError("Did you forget to call SetTauntAnimations method in the derived constructor!");
				Status = eStatus.kFailure;
				return;	
			}

			CrossFadeAnimation(mTauntAnimationsBag[eq.RandomGenerator.Range(0, mTauntAnimationsBag.Length)], WrapMode.ClampForever, 1.0f, 0.0f);
			// Sounds come from a separate bag set through SetTauntSounds and are passed to the
			// audio manager as they stand.
			eq.AudioManager.PlayRandomSoundEffectWithRandomPitchAndVol(mTauntSoundsBag);
		}
		
		public override void Update()
		{
			base.Update();
			
			Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
		}
		
		public override void Exit ()
		{
			StopCurrentAnimation();
		
			base.Exit();
		}
		
		protected void SetTauntAnimations (params string[] mAnimationIds)
		{
			mTauntAnimationsBag = mAnimationIds;	
		}
		
		protected void SetTauntSounds(params string[] mSoundIds)
		{
			mTauntSoundsBag = mSoundIds;	
		}
		
		string[] mTauntAnimationsBag;
		string[] mTauntSoundsBag;
		string mPlayingAnimationId;
	}
	
	// Were gonna need basic turn animations for all characters to be different
	public abstract class TurnTowardsTargetAction : BaseAction 
	{
		public TurnTowardsTargetAction(enemyController controller) : base(controller)
		{
		}
		
		public override void Enter ()
		{
			base.Enter ();
			
			mArrivedAtGoal = false;
			
			if(mTurnLeftAnimationId == null || mTurnRightAnimationId == null)
			{
				Debug.LogError("Did you forget to call SetTurnAnimations method in the derived constructor!");
				Status = eStatus.kFailure;
				return;	
			}
			
			// Within 15 degrees the action succeeds at once without playing anything.
			float angle_to_want_to_face = eq.GetAngleToTarget(mPerception.Knowledge.TargetPosition);
			
			// If within a certain angle then success and finish the action
			if(angle_to_want_to_face < 15.0f)
			{
				Status = eStatus.kSuccess;
				return;
			}
			
			// Estimate the target position at the time we got a complete turn
			mEstimatedTargetPosition = mPerception.Knowledge.TargetPosition;
			
			// Determine which way to turn left or right
			mIsTurningLeft = Vector3.Cross(mPerception.Knowledge.TargetDirection, eq.transform.forward).y > 0 ? true : false;
			
			// Assign animation accordingly
			if(mIsTurningLeft)
			{
				// The y of Cross(targetDirection, forward) tells the side. Facing +z with the
				// target along +x gives y = 0·0 − 1·1 = −1, which is not left, so the right turn
				// animation plays.
				mPlayingAnimationId = mTurnLeftAnimationId;
			}
			else
			{
				mPlayingAnimationId = mTurnRightAnimationId;
			}
			
			// Play the animation
			CrossFadeAnimation(mPlayingAnimationId);
		}
		
		public override void Update()
		{
			base.Update();
			
			// Rotation is driven by code on every frame, with the turn animation playing alongside
			// it.
			Controller.TurnTowardsDirection(mPerception.Knowledge.TargetDirection);
	
			float angle_to_want_to_face = eq.GetAngleToTarget(mPerception.Knowledge.TargetPosition);
			
			// If within a certain angle then success and finish the action
			if(angle_to_want_to_face < 15.0f || mTimeLapsed > 3.0f)
			{
				// Arrival comes within 15 degrees or after 3 seconds, whichever is first, so a
				// circling target cannot hold the action forever. Success is still reported only
				// when the current animation ends.
				mArrivedAtGoal = true;
			}
		}
		
		public override void Exit ()
		{
			base.Exit();
		}

		/// <summary>
		/// Replays the same turn animation at each end until arrival, so the action finishes on an
		/// animation boundary.
		/// </summary>
		protected override void OnAnimationEnd(string animationId)
		{
			// Keep playing until we reach the target
			if(!mArrivedAtGoal)
			{
				CrossFadeAnimation(animationId);
			}
			else	// Otherwise return success
			{
				Status = eStatus.kSuccess;
			}
		}
		
		protected void SetTurnAnimations (string turnLeftAnimationId, string turnRightAnimationId)
		{
			mTurnLeftAnimationId = turnLeftAnimationId;
			mTurnRightAnimationId = turnRightAnimationId;
		}
		
		string mTurnLeftAnimationId;
		string mTurnRightAnimationId;
		string mPlayingAnimationId;
		
		Vector3 mEstimatedTargetPosition;
		bool mIsTurningLeft;
		bool mArrivedAtGoal;
	}

	public abstract class BuffAction : BaseAction
	{
		protected EnemyBuffEffectController mEnemyBuffEffectController;

		protected BuffAction(enemyController controller)
			: base(controller)
		{
			// Caches the buff effect component at construction; null if the controller has none.
			mEnemyBuffEffectController = controller.transform.GetComponent<EnemyBuffEffectController>();
		}
	}
	
	// The idea is to make one hit function that returns all the little details to give player more curses
	public abstract class HitAction : BaseAction
	{
		/// <summary>
		/// The listeners are stored once, so the delegate instances added in Enter and
		/// ProcessSpecialAttack are the same ones removed in Exit and OnDeadListener.
		/// </summary>
		public HitAction(enemyController controller) : base(controller)
		{
			mCachedOnDeadListener = OnDeadListener;
			mCachedDamageEventListener = OnDamageEvent;
		}
		
		public override void Enter ()
		{
			base.Enter ();
			
			// Hook up the damage event
			mPerception.EventsDictionary["DamageEvent"].Add(mCachedDamageEventListener);
			
			// An enemy already dead succeeds immediately. Otherwise a hit flagged before entry is
			// processed now, because the DamageEvent that carried it came before this listener was
			// added.
			if (mPerception.Knowledge.Dead)
			{
				Status = eStatus.kSuccess;
			}
			else
			{
				// Check if the enemy is hit again
				if(mPerception.Knowledge.Hit)
				{
					OnDamageEvent();
				}
			}
		}
		
		public override void Exit ()
		{
			// Unsubscribes and clears the Hit flag so the next hit is seen afresh; a dead enemy
			// also has its specials ended through Reset.
			mPerception.EventsDictionary["DamageEvent"].Remove(mCachedDamageEventListener);
			mPerception.Knowledge.Hit = false;

			if(eq.Health <= 0.0f)
			{
				Reset ();
			}

			// Finish
			base.Exit ();
		}
		
		/// <summary>
		/// Ends whichever specials are active, calling each derived end hook once, because its flag
		/// is cleared right after.
		/// </summary>
		private void Reset()
		{
			// Special reset
			if(mElectricitySpecialInEffect)
			{
				OnElectricitySpecialEnd();
				mElectricitySpecialInEffect = false;
			}
			
			if(mPetriFreezeSpecialInEffect)
			{
				OnPetriFreezeSpecialEnd();
				mPetriFreezeSpecialInEffect = false;
			}
		}
		
		protected void OnDamageEvent()
		{
			// Don't trigger damage events on dead enemies and when not running
			if (Controller.Health <= 0.0f || Status != eStatus.kRunning)
			{
				// Damage arriving after death, or while the action is not running, is ignored.
				return;
			}	
			
			ProcessDamage();
		}	
		
		/// <summary>
		/// Adjusts the damage in Knowledge for any active special, then dispatches to the special
		/// or standard handler by bit 2048. Afterwards it ends a running freeze if the hit killed
		/// the enemy.
		/// </summary>
		protected virtual void ProcessDamage()
		{
			// Apply damage mod affected by special damages here
			damageParams dmodParams = mPerception.Knowledge.DamageParams;
			
			// Extreme cold got 2x of reaction from any type of hit
			if(mElectricitySpecialInEffect)
			{
				// While the electricity special runs, every hit is forced to carry bits 4 and
				// 16384 and does double damage (30 becomes 60). The modified params are written
				// back so the handlers and later readers see them.
				dmodParams.mDamageFlags |= 4u;
				dmodParams.mDamageFlags |= 16384u;
				
				
				dmodParams.mDamageAmount *= 2.0f;
				
				mPerception.Knowledge.DamageParams = dmodParams;
			}
			
			// Petri Freeze just start the counter and if it completes then shatter and die
			if(mPetriFreezeSpecialInEffect)
			{
				// Forces reaction
				dmodParams.mDamageFlags |= 4u;
				
				dmodParams.mDamageFlags |= 65536u;
				
				// Kill the freeze status with the last hit
				dmodParams.mDamageAmount = (dmodParams.mDamageAmount > float.Epsilon) ? 10000.0f : dmodParams.mDamageAmount;
				// A frozen enemy is killed by any positive hit, whose amount becomes 10000. A
				// zero-damage hit stays zero and returns below without reaching either handler.
				mPerception.Knowledge.DamageParams = dmodParams;
				
				if(dmodParams.mDamageAmount <= float.Epsilon)
				{
					return;
				}
			}
			
			// Check which type of special attack if any
			if((dmodParams.mDamageFlags & 2048u) != 0)
			{
				// Bit 2048 routes the hit to ProcessSpecialAttack; every other hit goes to the
				// derived ProcessStandardAttack.
				ProcessSpecialAttack();
			}
			else
			{
				ProcessStandardAttack();
			}
			
			// Check for death disable elemental effects
			if(eq.Health <= 0.0f)
			{
				// If this hit killed a frozen enemy, the freeze ends and Knowledge.Dead is set, so
				// the next HitAction.Enter succeeds immediately.
				if(mPetriFreezeSpecialInEffect)
				{
					OnPetriFreezeSpecialEnd();
					mPetriFreezeSpecialInEffect = false;
					mPerception.Knowledge.Dead = true;
				}
				return;
			}
		}

		/// <summary>
		/// Runs when this controller dies after a special hit: it ends active specials and
		/// unsubscribes itself from that controller's dead event.
		/// </summary>
		private void OnDeadListener(EventArgs args)
		{
			// Logic to stop elemental effects if thsi enemy dies first
			enemyController.DeadEvent.DeadEventArgs eventArgs = args as enemyController.DeadEvent.DeadEventArgs;
			Reset ();
			eventArgs.mEnemyController.OnDeadEvent.Remove(mCachedOnDeadListener);
		}
		
		protected abstract void ProcessStandardAttack();
		
		// Base Special Damage Handler
		protected virtual void ProcessSpecialAttack()
		{
			// Subscribes the death listener on each special hit, then picks one handler. The
			// checks form an else-if chain, so a hit carrying several special bits triggers only
			// the first match in the order 8192, 4096, 16384, 32768, 65536. Electricity and petri
			// freeze run as coroutines on the controller, which Die stops.
			Controller.OnDeadEvent.Add(mCachedOnDeadListener);

			damageParams dmodParams = mPerception.Knowledge.DamageParams;
			
			// Wind Threshold
			if((dmodParams.mDamageFlags & 8192u) != 0)
			{
				ProcessStormSpecial();
			}
			// Fire Threshold
			else if((dmodParams.mDamageFlags & 4096u) != 0)
			{
				ProcessFireSpecial();
			}
			// Electricity Sneak Attack
			else if((dmodParams.mDamageFlags & 16384u) != 0)
			{
				eq.StartCoroutine(ProcessElectricitySpecial());
			}
			// Echo Reverse Damages received in key chunks over time
			else if((dmodParams.mDamageFlags & 32768u) != 0)
			{
				ProcessEchoWakeSpecial();
			}
			// Petri Freeze - Encases enemies in a freeze not allowing them to do anything for 5/10/15 seconds
			// Can't have multiple freezings prior or else add some delay to the petri freeze anim		
			else if((dmodParams.mDamageFlags & 65536u) != 0 && !mPetriFreezeSpecialInEffect)
			{
				// A freeze already in effect blocks a new one, so freezes do not stack.
				eq.StartCoroutine(ProcessPetriFreezeSpecial());
			}
		}
		
		/// <summary>
		/// The hit's damage amount doubles as the freeze length in seconds, so 5 freezes for 5
		/// seconds, but only when OnPetriFreezeSpecialStart returns true; otherwise the wait is
		/// skipped.
		/// </summary>
		private IEnumerator ProcessPetriFreezeSpecial()
		{
			damageParams damage = mPerception.Knowledge.DamageParams;

			// Won't stun if Boss/Chief/Mine 
			mPetriFreezeSpecialInEffect = true;
			if(OnPetriFreezeSpecialStart())
			{
				StopCurrentAnimation();
				yield return new WaitForSeconds(damage.mDamageAmount);
			}
			if(eq.Health > 0.0f)
			{
				OnPetriFreezeSpecialEnd();
				mPetriFreezeSpecialInEffect = false;
				// An enemy that survives the freeze gets a fresh hit of 50 damage with flags 10,
				// written to Knowledge, and DamageEvent fires so the normal damage path reacts.
				// The freeze flag is cleared first, so ProcessDamage does not turn this hit into a
				// 10000-point kill.
				damage.mDamageFlags = 10;
				damage.mDamageAmount = 50.0f;
				mPerception.Knowledge.DamageParams = damage;
				mPerception.TriggerEvent("DamageEvent", false);
			}

			yield break;
		}
		
		protected abstract void ProcessStormSpecial();
		
		protected abstract void ProcessFireSpecial();	// One single fire damage
		
		/// <summary>
		/// Lasts 10 seconds when OnElectricitySpecialStart returns true. Either way the end hook
		/// runs and the flag clears, unless Die's StopAllCoroutines ends the coroutine first.
		/// </summary>
		private IEnumerator ProcessElectricitySpecial()
		{
			mElectricitySpecialInEffect = true;
			if(OnElectricitySpecialStart())
			{
				// Don't turn them off because they will just attack you again
				yield return new WaitForSeconds(10.0f);
			}
			OnElectricitySpecialEnd();
			mElectricitySpecialInEffect = false;

			yield break;
		}
		
		protected abstract void ProcessEchoWakeSpecial();
		
		protected abstract bool OnElectricitySpecialStart();
		
		protected abstract void OnElectricitySpecialEnd();
		
		// Freeze the enemy for x seconds		
		protected abstract bool OnPetriFreezeSpecialStart();
		
		protected abstract void OnPetriFreezeSpecialEnd();
		
		protected bool mElectricitySpecialInEffect = false;
		protected bool mPetriFreezeSpecialInEffect = false;
		
		private BaseEvent.EventHandler mCachedOnDeadListener;
		private PerceptionController.PerceptionEventHandler mCachedDamageEventListener;
	}
	
	// Inner classes for all the different reactions
	public abstract class StunnedAction : BaseAction
	{
		/// <summary>
		/// Succeeds through OnStunnedEnd once DurationInSec (10 by default) has elapsed, and a new
		/// special hit (bit 2048) restarts the count. A negative duration fails on entry.
		/// </summary>
		public StunnedAction(enemyController controller) : base(controller)
		{
			mCachedDamageEventListener = OnDamageEvent;
		}
		
		protected float DurationInSec
		{
			get{ return mDurationInSec; }
			set{ mDurationInSec = value; }
		}
		
		public override void Enter ()
		{
			base.Enter ();
			
			// Hook up the damage event listener
			mPerception.EventsDictionary["DamageEvent"].Add(mCachedDamageEventListener);
			
			if(mDurationInSec < 0.0f)
			{
				Debug.LogError("Duration cannot be less than 0");
				Status = eStatus.kFailure;
				return;
			}
			mOnStunnedEndTriggered = false;
		}
		
		public override void Update()
		{
			base.Update();	
			
			// The trigger flag keeps OnStunnedEnd from firing on every frame after the duration;
			// ProcessDamage clears it together with the timer.
			if(mTimeLapsed >= mDurationInSec && !mOnStunnedEndTriggered)
			{
				OnStunnedEnd();
				mOnStunnedEndTriggered = true;
			}
		}
		
		public override void Exit ()
		{
			// Remove Listeners
			mPerception.EventsDictionary["DamageEvent"].Remove(mCachedDamageEventListener);
			
			// Reset Knowledge
			mPerception.Knowledge.Hit = false;
			// Clearing Hit and Stun on exit keeps them from carrying over into the next action.
			mPerception.Knowledge.Stun = false;
			
			// Finish
			base.Exit ();
		}
		
		protected void OnDamageEvent()
		{
			ProcessDamage();
		}
		
		protected virtual void ProcessDamage()
		{
			// If stun again, reset the timer
			if((mPerception.Knowledge.DamageParams.mDamageFlags & 2048u) != 0)
			{
				mTimeLapsed = 0.0f;
				mOnStunnedEndTriggered = false;
			}
		}
		
		// Virtual on action completed
		protected virtual void OnStunnedEnd()
		{
			Status = eStatus.kSuccess;
		}
		
		private float mDurationInSec = 10.0f;
		private bool mOnStunnedEndTriggered = false;
		private PerceptionController.PerceptionEventHandler mCachedDamageEventListener;
	}
	
	// Inner classes for all the different reactions
	public abstract class DeathAction : BaseAction
	{
		/// <summary>
		/// Adds nothing beyond BaseAction; derived classes supply GetId and the behaviour.
		/// </summary>
		public DeathAction(enemyController controller) : base(controller)
		{
			
		}
	}
	#endregion
	
	private uint DamageColliderUniqueId
	{
		// A post-increment on a static counter: each read returns the current value and advances
		// it, so names run EnemyCollider0, EnemyCollider1 and so on across all enemies.
		get { return mDamageColliderUniqueId++; }
	}

	#region Utility functions
	/// <summary>
	/// Returns the first direct child whose name occurs inside this object's name, such as a child
	/// named Grunt under an object named Grunt(Clone); null when none matches.
	/// </summary>
	private Transform FindModelTransform()
	{
		Transform modelTransform = null;
		//Assumes our model game object name is a substring inside our game object's name
		string goName = gameObject.name;
		
		int childCount = transform.childCount;
		for (int i = 0; i < childCount; ++i) {
			Transform childTransform = transform.GetChild(i);
			GameObject childGo = childTransform.gameObject;
			string childName = childGo.name;
			if (goName.Contains(childName))
			{
				modelTransform = childTransform;
				break;
			}
		}
		
		return modelTransform;
	}
	private Transform FindWeaponEffectAttachPoint()
	{
		// The search covers this object itself and its active descendants, and returns the first
		// exact name match in hierarchy order.
		Transform[] childrenTransforms = GetComponentsInChildren<Transform>();
		foreach(Transform transform in childrenTransforms)
		{
			if(string.Compare(transform.name, mWeaponEffectAttachPointName) == 0)
			{
				return transform;	
			}
		}
		
		return null;
	}
	
	private WeaponController[] FindWeaponControllers()
	{
		return GetComponentsInChildren<WeaponController>();
	}
	
	private WeaponTrailManager FindWeaponTrailManager()
	{
		return GetComponentInChildren<WeaponTrailManager>();
	}
	
	// Find the chapter script in the game
	private chapterBase GetChapterScript()
	{
		// Uses the first object tagged "Chapter"; null if there is none or it lacks chapterBase.
		chapterBase result = null;
		GameObject chapter = GameObject.FindWithTag("Chapter");
		if(chapter != null)
		{
			result = chapter.GetComponent<chapterBase>(); 
		}
		
		return result;
	}
	
	/// <summary>
	/// Builds a trigger capsule under the pelvis, sized like the CharacterController and on its
	/// layer, so the body receives hits where it animates. Without a pelvis it returns false and
	/// leaves damageCollider null.
	/// </summary>
	private bool SetupDamageColliderOnAwake(Transform pelvisTransform, CharacterController controller, out CapsuleCollider damageCollider)
	{
		damageCollider = null;
		
		if (pelvisTransform)
		{
			GameObject pelvisColliderGo = new GameObject("EnemyCollider" + DamageColliderUniqueId);
			pelvisColliderGo.transform.parent = pelvisTransform;
			pelvisColliderGo.transform.localPosition = Vector3.zero;
			pelvisColliderGo.transform.localRotation = Quaternion.identity;
			damageCollider = pelvisColliderGo.AddComponent<CapsuleCollider>();
			damageCollider.height = controller.height;
			damageCollider.radius = controller.radius;
			damageCollider.isTrigger = true;
			damageCollider.enabled = true;
			damageCollider.gameObject.layer = controller.gameObject.layer;

			// The capsule axis is the pelvis axis most aligned with world up: dotDir uses right
			// (axis 0), dotUp uses up (1) and dotFwd uses forward (2). A pelvis whose right axis
			// points up gives dotDir 1 and therefore X; exact ties between the larger values fall
			// to 2.
			float dotDir = Mathf.Abs (Vector3.Dot(-pelvisTransform.right, Vector3.up));
			float dotUp = Mathf.Abs (Vector3.Dot(pelvisTransform.up, Vector3.up));
			float dotFwd = Mathf.Abs (Vector3.Dot(pelvisTransform.forward, Vector3.up));

			damageCollider.direction = (dotDir > dotUp) && (dotDir > dotFwd) ? 0 
				:	(dotUp > dotDir) && (dotUp > dotFwd) ? 1
				: 2;

			// A kinematic rigidbody without gravity lets the trigger report contacts while the
			// capsule moves with the pelvis, instead of being moved by physics.
			Rigidbody damageRigidbody = pelvisColliderGo.AddComponent<Rigidbody>();
			damageRigidbody.isKinematic = true;
			damageRigidbody.useGravity = false;
			
			return true;
		}
		else
		{
			Debug.LogError("Pelvis transform " + mPelvisAttachPointName + 
				" not found! Enemies will not be receiving any damage!");
		}
		
		return false;
	}
	
	//Recursively finds transform with certain name in a parent's hierarchy
	private Transform FindTransform(string mTransformName, Transform root)
	{
		// The search covers root and all its active descendants and returns the first exact name
		// match, or null if there is none.
		Transform[] childrenTransforms = root.GetComponentsInChildren<Transform>();
		foreach(Transform transform in childrenTransforms)
		{
			if(transform.name.CompareTo(mTransformName) == 0)
			{
				return transform.transform;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Logs once each time the lifetime crosses a whole second, checked before Update adds the
	/// delta. At 2.98 with a 0.03 delta the floors are 2 and 3, so the line for second 3 goes to
	/// the CharacterStats file or to the console.
	/// </summary>
	private void Show1SecondStats()
	{
		int previousLifetime = Mathf.FloorToInt (mLifetime);
		int nextLifetime = Mathf.FloorToInt (mLifetime + Time.deltaTime);
		if (nextLifetime == previousLifetime + 1)
		{
			string time = nextLifetime.ToString();
			string pos = transform.position.ToString();
			string health = Health.ToString();
			
			string message = name + " - Life: " + time + " - Position: " + pos + " - Health: " + health;
			if (DebugOptions.Log1SecondStats)
			{
				DebugFile.AddLine("CharacterStats", message);
			}
			else
			{
				Debug.Log (message);
			}
		}
	}
	#endregion
	
	#region Helper methods
	
	/// <summary>
	/// Passing true includes inactive children, so effects instantiated in a disabled state also
	/// get the owner collider.
	/// </summary>
	private void OnEffectsInstantiatedListener ()
	{
		// DamageOnCollisionController
		DamageOnCollisionController[] damageCollision = GetComponentsInChildren<DamageOnCollisionController>(true);
		for (int i = 0; i < damageCollision.Length; ++i)
		{
			damageCollision[i].OwnerCollider = DamageCollider;
		}
		
		ActivateParticleOnCollisionController[] particleCollision = GetComponentsInChildren<ActivateParticleOnCollisionController>(true);
		for (int i = 0; i < particleCollision.Length; ++i)
		{
			particleCollision[i].OwnerCollider = DamageCollider;
		}
	}
	
	/// <summary>
	/// Applies one frame of movement through CharacterController.Move. Velocity is clamped to
	/// GoalSpeed × delta, vertical speed is zeroed when grounded, gravity is added, and then the
	/// accumulated translation is added and cleared. Example: GoalSpeed 6 at 0.02 s caps the step
	/// at 0.12 units.
	/// </summary>
	private void ApplyFrameMovement()
	{
		// While the game is paused or AI is off, accumulated translation is kept for later rather
		// than applied or discarded.
		if(Time.timeScale <= float.Epsilon || !EnableAI)
		{
			return;	
		}
		
		// External control or disabled movement discards this frame's translation, so the enemy
		// does not jump when control returns.
		if(TransformedExternally || !EnableMovement)
		{
			mFrameMovement = false;
			mMoverTranslation = Vector3.zero;
			return;
		}
		else if ((mCharacterController != null) && mCharacterController.enabled)
		{
			// Truncated velocity vector
			mCurrentVelocity = Vector3.ClampMagnitude(mCurrentVelocity, mGoalSpeed*Time.deltaTime);
			
			if(mCharacterController.isGrounded)
			{
				mCurrentVelocity.y = 0;
			}
			
			// Gravity needs to be applied after the max speed is clamped
			if(EnableGravity)
			{
				// With mMass 0.1 and a gravity of -9.81 at 0.02 s, about -0.02 is added to
				// vertical velocity each frame. Any vertical animation translation is folded into
				// the velocity too and then removed from the translation, so it is not applied
				// twice.
				float gravityMagnitude = mMass * Physics.gravity.y * Time.deltaTime;
				mCurrentVelocity.y += mMoverTranslation.y + gravityMagnitude;

				mMoverTranslation.y = 0;
			}
			
			if(DebugEnemy) Debug.Log ("Current velocity: " + mCurrentVelocity.ToString());
			mCharacterController.Move(mCurrentVelocity + mMoverTranslation);
			
			mMoverTranslation = Vector3.zero;

			// Drag only eases velocity in frames with no Move call; mDrag 3 at 0.02 s removes 6
			// percent per frame.
			if(!mFrameMovement)
			{
				// Drag applyied when the AI is not overriding the current velocity
				mCurrentVelocity = Vector3.Lerp(mCurrentVelocity, Vector3.zero, mDrag * Time.deltaTime);
			}
			
			// Reset the frame movement flag at the end of each frame
			mFrameMovement = false;
		}
	}
	
	//
	// Buff updates
	//
	private void UpdateBuffs()
	{
		// Update armor buff
		if (mArmorBuff != null)
		{
			// Each buff advances by the frame delta and is dropped in the frame its active time
			// exceeds its duration; dropping it is all that ends its multiplier.
			mArmorBuff.Update();
			
			// If finishsed, remove buff, call remove buff func
			if (mArmorBuff.IsFinished)
			{
				mArmorBuff = null;
			}
		}
		
		// Update attack buff
		if (mAttackBuff != null)
		{
			mAttackBuff.Update();
			
			// If finishsed, remove buff, call remove buff func
			if (mAttackBuff.IsFinished)
			{
				mAttackBuff = null;
			}
		}	
	}
	
	private void UpdateCharacterStats()
	{
		if (mCharacterStats != null)
		{
			// Does nothing when the object has no characterStats; both the MaxHealth and Health
			// setters land here.
			mCharacterStats.MaxHealth = MaxHealth;
			mCharacterStats.Health = Health;
		}
	}
	
	/// <summary>
	/// Holds a multiplier and a lifetime in seconds, counted by Update. IsFinished uses strictly
	/// greater, so Buff(0.5, 3) stays active until more than 3 seconds have accumulated.
	/// </summary>
	public class Buff
	{
		public Buff(float multiplier, float duration)
		{
			mMultiplier = multiplier;
			mDuration = duration;
			mActiveTime = 0.0f;
		}
		
		public float Multiplier
		{
			get{ return mMultiplier; } 
			set{ mMultiplier = value; }
		}
		
		public float Duration
		{
			get{ return mDuration; }
			set{ mDuration = value; }
		}
		
		public float ActiveTime
		{
			get{ return mActiveTime; }	
			set{ mActiveTime = value; }
		}
		
		public bool IsFinished
		{
			get{ return (mActiveTime > mDuration); }
		}
		
		public void Update()
		{
			mActiveTime += Time.deltaTime;
		}
		
		float mActiveTime = 0;
		float mMultiplier = 1.0f;
		float mDuration = 1.0f;
	}
	#endregion
	#region Utility Globals
	/// <summary>
	/// Static, so every enemy shares it when naming its collider.
	/// </summary>
	private static uint mDamageColliderUniqueId = 0;
	#endregion
	
	#region Entry from the editor
	public Transform weaponEffect;
	/// <summary>
	/// Inverse of the turn smooth time: 5 gives 0.2 seconds.
	/// </summary>
	public float mTurnSpeed = 5.0f;
	public bool DebugEnemy = false;
	
	public string mHeadLocation;
	public string mPelvisAttachPointName;
	public string mWeaponEffectAttachPointName;

	public float mGravity = -9.8f;
	/// <summary>
	/// mDrag is the per-second fraction of velocity removed when idle, and mMass scales
	/// Physics.gravity in ApplyFrameMovement.
	/// </summary>
	public float mDrag = 3.0f;
	public float mMass = 0.1f;

	public float mMaxHealth;
	public int mPickupSpawnTimes; //Every MaxHealth / mPickupSpawnTimes pickups will spawn
	public RandomPickupTypeVariable mPickupType;
	public RandomIntegerVariable mPickupSpawnCount;

	public DamageAmount mAttackDamage;
	/// <summary>
	/// Both are sampled on each use: mAttackDamage on every AttackDamage read, and mArmor on every
	/// hit as the fraction of damage removed.
	/// </summary>
	public DamageAmount mArmor;
	public enemySquadController Squad;
	#endregion
	
	#region Utility variables

	protected Transform mWeaponEffectAttachPoint;
	protected WeaponController[] mWeaponControllers;
	
	protected AnimationController mAnimationController;
	
	protected PerceptionController mPerceptionController;
	protected AIController mAIController;
	
	/// <summary>
	/// Set in Start or Reset. While it is null, the target queries return neutral defaults (angle
	/// 0, zero vectors, a very large distance).
	/// </summary>
	protected GameObject mTargetGo;
	protected IObservableTarget mTarget;
	
	protected Transform mTransform;
	protected EnemyType mType;
	
	protected EffectManager mEffectManager;
	protected AudioManager mAudioManager;
	protected characterStats mCharacterStats;
	protected CharacterController mCharacterController;
	
	protected chapterBase mChapterScript;

	protected EnemyBuffEffectController mBuffEffectController;
	#endregion
	
	#region Gameplay variables
	
	/// <summary>
	/// True only between a Move call and the end of the next ApplyFrameMovement, which skips drag
	/// while it is set.
	/// </summary>
	protected bool mFrameMovement;
	protected float mGoalSpeed;
	protected Transform mHeadTransform;
	
	float mHealth;
	bool mHitStun;

	Buff mArmorBuff;
	Buff mAttackBuff;
	Transform mModelTransform;
	
	AnimationTransformer mAnimationTransformer;
	Transform mAnimationTransform;
	
	PathNavigator mPathNavigator;
	bool mTransformedExternally;

	DefendPointManager mDefendPointManager;
	
	// Position of our very own Pelvis
	Transform mPelvisTransform;
	
	bool mUseAnimationTransform = true;
	bool mIsDead;
	bool mEnableMovement = true;
	bool mGravityEnabled = true;
	
	CapsuleCollider mDamageCollider;
	
	MonoBehaviour mRibbonTrailScript;
	MeshRenderer mRibbonTrailRenderer;
	WeaponTrailManager mWeaponTrailManager;

	// Time tracking
	float mLifetime;
	bool mCharacterControllerEnabled;
	
	/// <summary>
	/// Created once per enemy and reused by every Die call.
	/// </summary>
	DeadEvent mDeadEvent = new DeadEvent();
	
	ObjectPool mHealthPool;
	ObjectPool mManaPool;
	ObjectPool mTextPool;
	
	enemySpawn mSpawnArea;
	
	uint mId;
	
	float mCurrentSpeed;
	Vector3 mCurrentVelocity = Vector3.zero;
	/// <summary>
	/// SmoothDamp state shared by TurnTowardsTargetXZ and TurnTowardsDirectionXZ, so switching
	/// between them keeps the turning momentum.
	/// </summary>
	Vector3 mCurrentTurnVelocity = Vector3.zero;
	/// <summary>
	/// The sum of Translate calls since movement was last applied.
	/// </summary>
	Vector3 mMoverTranslation = Vector3.zero;
	
	RandomGenerator mRandomGenerator = new RandomGenerator();

	damageParams mLastDamage;
	#endregion
}
