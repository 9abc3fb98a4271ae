/*
 * Drives the player character: input, damage, buff and hazard messages are turned into actions
 * from an ActionManager, and the resulting movement is applied once per frame through a
 * CharacterController. Message handlers such as MoveDirectionMessage, AttackMessage and
 * DamageMessage take an action from the manager's ActionList, fill in its fields and Execute it.
 * Animation callbacks feed root motion into Move and Rotate, and Update flushes it through
 * ApplyFrameMovement. Health, mana and experience live in fields here and are mirrored into the
 * characterStats component, with the level cap taken from the game settings. Timed effects such as
 * buffs, knockdown invulnerability and petrification run as coroutines, and Reset and the
 * checkpoint save/restore pair put this state back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class amiraController : MonoBehaviour, IAnimationTransformable, IObservableTarget, IMustReset, ICheckPointSupport 
{
    /// <summary>
    /// Mana is clamped to the range 0 to kMaxMana by ModifyMana. Specials fire only when mana
    /// equals this value exactly.
    /// </summary>
    public const float kMaxMana = 100f;

	// ------------ static data -------------

	/// Amira's attacks
	public static Attack[] Attacks = new Attack[]
	{
		new Attack(AttackIds.kAttackDashForwardBranchWeakA,     AnimationIds.AttackDashForwardBranchWeakA,    eAttackType.kWeakAttack,   eSubAttackType.kGroundAttack, eAttackDirectionType.kUpAttack),
		new Attack(AttackIds.kAttackForwardBranchWeakA,         AnimationIds.AttackForwardBranchWeakA,      eAttackType.kWeakAttack,   eSubAttackType.kGroundAttack, eAttackDirectionType.kLeftAttack),
		new Attack(AttackIds.kAttackForwardBranchWeakB,         AnimationIds.AttackForwardBranchWeakB,      eAttackType.kWeakAttack,   eSubAttackType.kGroundAttack, eAttackDirectionType.kRightAttack),
		new Attack(AttackIds.kAttackForwardBranchWeakC,         AnimationIds.AttackForwardBranchWeakC,      eAttackType.kWeakAttack,   eSubAttackType.kGroundAttack, eAttackDirectionType.kRightAttack),
		new Attack(AttackIds.kAttackForwardBranchWeakD,         AnimationIds.AttackForwardBranchWeakD,      eAttackType.kStrongAttack, eSubAttackType.kGroundAttack, eAttackDirectionType.kFrontAttack),
		new Attack(AttackIds.kAttackForwardBranchWeakE,         AnimationIds.AttackForwardBranchWeakE,      eAttackType.kStrongAttack, eSubAttackType.kGroundAttack, eAttackDirectionType.kFrontAttack),
		new Attack(AttackIds.kAttackForwardBranchWeakF,         AnimationIds.AttackForwardBranchWeakF,      eAttackType.kStrongAttack, eSubAttackType.kGroundAttack, eAttackDirectionType.kFrontAttack),
		new Attack(AttackIds.kAttackDashForwardBranchStrongA,   AnimationIds.AttackDashForwardBranchStrongA,  eAttackType.kStrongAttack, eSubAttackType.kAerialAttack, eAttackDirectionType.kUpAttack),
		new Attack(AttackIds.kAttackDashForwardBranchStrongB,   AnimationIds.AttackDashForwardBranchStrongB,  eAttackType.kStrongAttack, eSubAttackType.kAerialAttack, eAttackDirectionType.kUpAttack),
		new Attack(AttackIds.kAttackForwardBranchStrongA,       AnimationIds.AttackForwardBranchStrongA,    eAttackType.kStrongAttack, eSubAttackType.kAerialAttack, eAttackDirectionType.kUpAttack),
		new Attack(AttackIds.kAttackForwardBranchStrongB,       AnimationIds.AttackForwardBranchStrongB,    eAttackType.kWeakAttack, eSubAttackType.kAerialAttack, eAttackDirectionType.kRightAttack),
		new Attack(AttackIds.kAttackForwardBranchStrongB2,      AnimationIds.AttackForwardBranchStrongB2,   eAttackType.kWeakAttack, eSubAttackType.kAerialAttack, eAttackDirectionType.kRightAttack),
		new Attack(AttackIds.kAttackForwardBranchStrongC,       AnimationIds.AttackForwardBranchStrongC,    eAttackType.kStrongAttack, eSubAttackType.kAerialAttack, eAttackDirectionType.kDownAttack),
		new Attack(AttackIds.kAttackForwardBranchStrongC2,      AnimationIds.AttackForwardBranchStrongC2,   eAttackType.kWeakAttack, eSubAttackType.kAerialAttack, eAttackDirectionType.kLeftAttack),
		new Attack(AttackIds.kAttackForwardBranchStrongC3,      AnimationIds.AttackForwardBranchStrongC3,   eAttackType.kWeakAttack, eSubAttackType.kAerialAttack, eAttackDirectionType.kRightAttack),
		new Attack(AttackIds.kAttackForwardBranchStrongD,       AnimationIds.AttackForwardBranchStrongD,    eAttackType.kStrongAttack, eSubAttackType.kAerialAttack, eAttackDirectionType.kDownAttack),
		new Attack(AttackIds.kAttackForwardBranchStrongE,       AnimationIds.AttackForwardBranchStrongE,    eAttackType.kStrongAttack, eSubAttackType.kAerialAttack, eAttackDirectionType.kDownAttack),
		new Attack(AttackIds.kAttackForwardBranchStrongFinishA, AnimationIds.AttackForwardBranchStrongFinishA, eAttackType.kStrongAttack, eSubAttackType.kGroundAttack, eAttackDirectionType.kFrontAttack),
		new Attack(AttackIds.kAttackForwardBranchStrongFinishB, AnimationIds.AttackForwardBranchStrongFinishB, eAttackType.kStrongAttack, eSubAttackType.kGroundAttack, eAttackDirectionType.kBackAttack),
		new Attack(AttackIds.kAttackForwardBranchStrongHeavyA,  AnimationIds.AttackForwardBranchStrongHeavyA,  eAttackType.kStrongAttack, eSubAttackType.kGroundAttack, eAttackDirectionType.kLeftAttack),
		new Attack(AttackIds.kAttackForwardBranchStrongHeavyB,  AnimationIds.AttackForwardBranchStrongHeavyB,  eAttackType.kStrongAttack, eSubAttackType.kGroundAttack, eAttackDirectionType.kRightAttack),
		new Attack(AttackIds.kAttackForwardBranchStrongHeavyBFinish,    AnimationIds.AttackForwardBranchStrongHeavyBFinish,   eAttackType.kStrongAttack, eSubAttackType.kGroundAttack, eAttackDirectionType.kRightAttack),
		new Attack(AttackIds.kAttackForwardBranchStrongHeavyC,  AnimationIds.AttackForwardBranchStrongHeavyC,  eAttackType.kStrongAttack, eSubAttackType.kGroundAttack, eAttackDirectionType.kLeftAttack),
		new Attack(AttackIds.kAttack360,                        AnimationIds.Attack360,                     eAttackType.kStrongAttack, eSubAttackType.kGroundAttack, eAttackDirectionType.kLeftAttack),
		new Attack(AttackIds.kAttackBladeSpin,                  AnimationIds.AttackBladeSpin,               eAttackType.kStrongAttack, eSubAttackType.kAerialAttack, eAttackDirectionType.kFrontAttack),
		new Attack(AttackIds.kAttackBladeSpinCombo,             AnimationIds.AttackBladeSpinCombo,          eAttackType.kStrongAttack, eSubAttackType.kGroundAttack, eAttackDirectionType.kFrontAttack),
	};

	/// <summary>
	/// Base figures that SetupWeaponArmorParameters scales by the equipped weapon and armor stats.
	/// Changing them has effect only the next time that method runs.
	/// </summary>
	private static float kBaseWeakAttack = 100f;
	private static float kBaseStrongAttack = 150f;
	private static float kBaseCritChance = 0.5f;
	private static float kBaseArmor = 0.4f;
	private static float kBaseDodgeChance = 0.2f;

	/// <summary>
	/// Weighted damage rolls. SetupWeaponArmorParameters fills them, UpdateAttackDamage and
	/// UseArmor roll them, and WeaponDamageMessage reads the last roll's Amount.
	/// </summary>
	private DamageAmount weakAttackDamage = new DamageAmount();
	private DamageAmount strongAttackDamage = new DamageAmount();
	private DamageAmount armor = new DamageAmount();

	/// <summary>
	/// Assigning this field directly skips the controller and action manager changes that the
	/// AIEnabled setter makes. Update and ApplyFrameMovement read it every frame.
	/// </summary>
	public bool mAIEnabled = true;

	public bool AIEnabled 
	{ 
		get { return mAIEnabled; } 
		// Turning AI on re-enables the CharacterController and resets the action manager. Turning
		// it off disables the controller and stops the manager, so Update stops advancing actions
		// and ApplyFrameMovement returns early. mActionManager is created in Start, so this setter
		// needs Start to have run.
		set 
		{ 
			mAIEnabled = value;

			if (mAIEnabled) 
			{
				CharacterController.enabled = true;
				mActionManager.Reset();
			}
			else
			{
				CharacterController.enabled = false;
				mActionManager.Stop();
			}
		} 
	}
	public ActionManager ActionManager
	{
		get { return mActionManager; }
	}

	float mAttackDamageMultiplier = 1.0f; // This is just a multiplier, the base attack damage stays

	/// <summary>
	/// These setters write through to whatever action is current, so the manager must already have
	/// a current action.
	/// </summary>
	public bool AnimationInterruptable
	{
		set { mActionManager.CurrentAction.Interruptable = value; }
	}
	public BaseAction.eInterruptType AnimationInterruptType
	{
		set { mActionManager.CurrentAction.InterruptType = value; }
	}
	public bool TransformedExternally
	{
		get { return mTransformedExternally; }
		set { mTransformedExternally = value; }
	}
	/// <summary>
	/// Start copies this into mHealth and into the stats' MaxHealth, and ModifyHealth caps health
	/// at it.
	/// </summary>
	public float kMaxHealth = 2000.0f;
	/// Character's Health.
	public float Health
	{
		get { return mHealth; }
		// The assignment is turned into a delta so that it goes through ModifyHealth's cap and
		// death check. Changes of 0.001 or less are dropped: setting 500.0005 when health is 500
		// does nothing.
		set
		{
			float deltaHealth = value - mHealth;
			if (Mathf.Abs(deltaHealth) > 0.001f)
			{
				ModifyHealth(deltaHealth);
			}
		}
	}
	/// Character's Mana - EMBER.
	public float Mana
	{
		get { return mMana; }
		// Uses the same delta approach as Health, with clamping done by ModifyMana. Setting Mana =
		// 150 stores kMaxMana, and Mana = -5 stores 0.
		set
		{
			float deltaMana = value - mMana;
			if (Mathf.Abs(deltaMana) > 0.001f)
			{
				ModifyMana(deltaMana);
			}
		}
	}
	public int Level
	{
		get { return mCurrLevel; }
	}
	public bool IsPetriFrozen
	{
	    get { return mIsPetriFrozen; }
	}
	public bool IsDead
	{
		get { return mDead; }
        set { mDead = value; }
	}
	public bool IsMoving
	{
		// Plain movement and walking against the wind both count as moving.
		get { return mActionManager.CurrentAction is MoveAction || mActionManager.CurrentAction is WalkInWindAction; }
	}
	public bool IsRunning
	{
		get 
		{
			// The id check guards the cast, so moveAction is non-null only when the current action
			// is the Move entry.
			if (mActionManager.CurrentActionId == ActionManager.ActionIds.Move)
			{
				MoveAction moveAction = mActionManager.CurrentAction as MoveAction;
				return moveAction.IsRunning;
			}

			return false;
		}
	}
	public bool IsAttacking
	{
		get { return mActionManager.CurrentAction is AttackAction; }
	}
	public bool IsKnockdowned
	{
		get 
		{
			// A knockdown and the get-up that follows it both count as knocked down. Weak and
			// medium hit reactions and petrification count under IsHit instead.
			if (mActionManager.CurrentActionId == ActionManager.ActionIds.Stun)
			{
				StunAction stunAction = mActionManager.CurrentAction as StunAction;
				return stunAction.mType == StunAction.eStunType.kKnockdown || stunAction.mType == StunAction.eStunType.kKnockdownGetUp;
			}
			
			return false;
		}
	}
	public bool IsHit
	{
		get 
		{
			if (mActionManager.CurrentActionId == ActionManager.ActionIds.Stun)
			{
				StunAction stunAction = mActionManager.CurrentAction as StunAction;
				return stunAction.mType == StunAction.eStunType.kHitWeak || stunAction.mType == StunAction.eStunType.kHitMedium || stunAction.mType == StunAction.eStunType.kPetriFreeze;
			}

			return false;
		}
	}
	public bool IsIdle
	{
		get { return mActionManager.CurrentActionId == ActionManager.ActionIds.Idle; }
	}
	public Vector3 FacingDirection
	{
		get { return mTransform.forward; }
	}
	public Vector3 WindForce
	{
		get { return mWindForce; }
        set { mWindForce = value; }
	}
	public bool DebugAction
	{
		get { return mDebugAction; }
	}

	public AnimationController AnimationController
	{
		get { return mAnimController; }
	}
	public CharacterController CharacterController
	{
		get { return mCharController; }
	}
	public EffectManager EffectManager
	{
		get { return mEffectManager; }
	}
	public MoverController Mover
	{
		get { return mMoverController; }
	}
	public Transform WeaponTransform
	{
		get { return mWeaponTransform; }
        set { mWeaponTransform = value; }
	}
	public Transform PelvisTransform
	{
		// Returns the pelvis attach point found in Start.
		get { return mPelvisTransform; }
	}


	// -----------  variables  -------------
	protected LayerMask			mAttackTargetLayer;
	protected Transform			mPelvisTransform;
    private ActionManager       mActionManager;					///<	animation manager
    protected AnimationController	mAnimController;				///<	animation controller
    protected MoverController	mMoverController;               ///< mover controller. The translation portion of root animation needs to be applied on the mover controller.
    protected EffectManager     mEffectManager;					///<	effect manager

	/// <summary>
	/// Pool for floating text. It stays unset when there is no active chapter or pool manager, and
	/// DisplayText needs it to be set.
	/// </summary>
	private ObjectPool			textPool;

	public bool mForceRun = false;
	
	/// <summary>
	/// Sum of this frame's Move offsets. ApplyFrameMovement consumes it and sets it back to zero.
	/// </summary>
	Vector3 mFrameMovement = Vector3.zero;
	public string mPelvisAttachPointName;

	protected float mHealth;
    protected float mMana;
	/// <summary>
	/// While this is true, DamageMessage ignores every hit. The invulnerable buff and the knockdown
	/// blink coroutine set it, and each clears it when it ends.
	/// </summary>
	private bool mInvulnerableEnabled = false;
	/// <summary>
	/// While this is true, Update pins mana to kMaxMana every frame, so specials are always
	/// available.
	/// </summary>
	private bool mUnlimitedSpecials = false;
    private bool mIsPetriFrozen = false;
	private bool mTransformedExternally = false;
    private bool mDead = false;
    /// <summary>
    /// Seconds since the last Reset, added to in Update. Show1SecondStats reports each time it
    /// crosses a whole second.
    /// </summary>
    private float mLifetime;

    public bool mDebugAction = false;
    public bool mDebug = false;

    private Transform			mWeaponTransform;           ///< Weapon transform (A:Attach_Weapon)
    private Transform			mTransform;					///< This object transform cache
    private Collider			mDamageCollider;			///<	this object detects all incoming attacks from enemies
    private CharacterController	mCharController;			///< Character controller cache
    private characterStats mCharStats;

    protected int mCurrLevel = 1;
    protected float mExperience;
    protected float mExperienceNextLvl;
    protected LevelMaxInfo mLevelMaxInfo;

    /// <summary>
    /// Snapshot filled by OnCheckPointSave. mSaved stays false until the first save, and until then
    /// OnCheckPointRestore falls back to a full Reset.
    /// </summary>
    private CheckPointData mCheckPointData;

	private float mUnlockItemXOffsetPos = 1.5f;
	private float mUnlockItemYOffsetPos = 2.0f;
	private float mUnlockItemScale = 8.0f;

    Vector3 mWindForce;
    /// <summary>
    /// Origin of the downward ray used by the last PushedOffFloorByWind test.
    /// </summary>
    private Vector3 mGravityPosition = Vector3.zero;

	/// <summary>
	/// Caches components and the enemy layer mask. The mover and animation controllers may sit on
	/// child objects, but the character controller, effect manager and stats must be on this
	/// object. Start relies on all of these being cached.
	/// </summary>
	void Awake()
	{
		mAttackTargetLayer = 1 << LayerMask.NameToLayer("Enemy");
		
		mMoverController = GetComponentInChildren<MoverController>();
		mAnimController = GetComponentInChildren<AnimationController>();
		mCharController = GetComponent<CharacterController>();
		mEffectManager = GetComponent<EffectManager>();
        mCharStats = GetComponent<characterStats>();
        mTransform = transform;
    }

	/// <summary>
	/// Runs after Awake. It sets up health, the action manager, the level and experience bounds,
	/// the damage trigger and the text pool, in that order.
	/// </summary>
	void Start()
	{
        //set max health from character settings
        mHealth = kMaxHealth;

		// Health starts full on every Start, whatever the stats component holds. The action
		// manager is built here rather than in Awake, so anything that touches ActionManager,
		// AIEnabled or the Is* properties must wait until Start has run.
		mActionManager = new ActionManager(this);

		mCharStats.MaxHealth = kMaxHealth;
		mCharStats.MaxMana = kMaxMana;
		
		mExperience = mCharStats.Experience;
		
		// If the level cap is missing, a cap of 1 is used, which makes characterMaxExperience the
		// level-up value for level 0.
		mLevelMaxInfo = Onslaught.Instance.GameSettings.GetLevelMaxInfo();

		if(mLevelMaxInfo == null)
		{
			Debug.LogWarning("LevelMax info not found! Creating dummy one.");
			mLevelMaxInfo = new LevelMaxInfo();
			mLevelMaxInfo.mLevelMax = 1;
		}

		// Experience at or above the value for reaching the cap clamps both level and experience
		// to the cap. Below it, the level is looked up from experience. For example, with a cap of
		// 10, experience under GetLevelUpValueForNextLevel(9) is looked up, and anything higher
		// gives level 10 with experience set to that value.
		int characterLvlMax = mLevelMaxInfo.mLevelMax;
		float characterMaxExperience = Onslaught.Instance.GetLevelUpValueForNextLevel(characterLvlMax - 1);

		if(mExperience < characterMaxExperience)
		{
		    //sets level based on character's experience
		    mCurrLevel = Onslaught.Instance.GetLevelFromExperience(mCharStats);
		}
		else
		{
			mCurrLevel = characterLvlMax;
			mExperience = characterMaxExperience;
			mCharStats.Experience = (int)characterMaxExperience;
		}

        // The min and max bracket the current level: for level 3 they are the level-up values for
        // levels 2 and 3, and level 1 starts from 0. The same numbers are stored as start values,
        // which ResetExperience later restores.
        mCharStats.MaxExperience = (int)Onslaught.Instance.GetLevelUpValueForNextLevel(mCurrLevel);

        if (mCurrLevel > 1)
        {
            mCharStats.MinExperience = (int)Onslaught.Instance.GetLevelUpValueForNextLevel(mCurrLevel - 1);
        }
        else
        {
            mCharStats.MinExperience = 0;
        }

        Onslaught.Instance.Options.StartExperience = mCharStats.Experience;
        Onslaught.Instance.Options.StartMinExperience = mCharStats.MinExperience;
        Onslaught.Instance.Options.StartMaxExperience = mCharStats.MaxExperience;

        mExperienceNextLvl = Onslaught.Instance.GetLevelUpValueForNextLevel(mCurrLevel);

		int saveSlot = Onslaught.Instance.Options.SaveSlot;
		// The unlocked item count is read from the active save slot only when character data
		// exists for it. Otherwise it stays 0 and a warning is logged.
		int numUnlockedItems = 0;
		
		if(Onslaught.Instance.PersistentData.mCharacters != null && Onslaught.Instance.PersistentData.mCharacters[saveSlot] != null)
		{
			numUnlockedItems = Onslaught.Instance.PersistentData.mCharacters[saveSlot].mUnlockedItems.Count;
		}	
		else
		{
			Debug.LogWarning("Persistent data not found!");
		}
		
		mCharStats.Initialized = true;

        // The damage trigger hangs off the pelvis, so it follows the animated body rather than the
        // controller capsule. If the pelvis is not found, no trigger is created and nothing exists
        // to detect incoming attacks.
        mPelvisTransform = FindTransform(mPelvisAttachPointName, transform);
		
		if(mPelvisTransform != null)
		{	
			GameObject damageColliderObject = new GameObject(name + "CLDR");
			damageColliderObject.transform.parent = mPelvisTransform;
			damageColliderObject.transform.localPosition = Vector3.zero;
			damageColliderObject.transform.localRotation = Quaternion.identity;	
			CapsuleCollider damageCollider = damageColliderObject.AddComponent<CapsuleCollider>();
			// The trigger is three quarters of the controller's height and radius and copies its
			// tag and layer, so hit detection treats it like the body it stands for.
			damageCollider.height = 0.75f  * mCharController.height;	// the damage collider should be just a detection trigger, requiring only a few lines of code to be traversed
			damageCollider.radius = 0.75f  * mCharController.radius;
			damageCollider.isTrigger = true;
			damageCollider.enabled = true;
			damageCollider.tag = mCharController.tag;
			damageCollider.gameObject.layer = mCharController.gameObject.layer;
			// Verifying which axis of the capsule we should use as the height of it
			
			float xAxisValue = Mathf.Abs(Vector3.Dot( - mPelvisTransform.right, Vector3.up));
			// CapsuleCollider.direction picks the local axis the height runs along (0 = X, 1 = Y,
			// 2 = Z), and the axis most parallel to world up at Start wins. If the pelvis up
			// vector matches world up, yAxisValue is 1 and direction becomes 1. Ties fall through
			// to Z.
			float yAxisValue = Mathf.Abs(Vector3.Dot(mPelvisTransform.up, Vector3.up));
			float zAxisValue = Mathf.Abs(Vector3.Dot(mPelvisTransform.forward, Vector3.up));
			damageCollider.direction = ( (xAxisValue > yAxisValue && xAxisValue > zAxisValue) ? 0 : ((yAxisValue > xAxisValue && yAxisValue > zAxisValue) ? 1 : 2));
			
			mDamageCollider = damageCollider;
			
			// And add a rigidbody to the collider
			Rigidbody mRigidbody = damageColliderObject.AddComponent<Rigidbody>();
			// A kinematic rigidbody without gravity lets trigger contacts register for this
			// collider while physics never moves it.
			mRigidbody.isKinematic = true;
			mRigidbody.useGravity = false;
		}
		else
		{
			Debug.LogError("Pelvis Transform " + mPelvisAttachPointName +" not found! Amira will not be receiving any damage!");
		}
        mWindForce = Vector3.zero;

        // The on-screen text pool is looked up only when a chapter is active and that chapter has
        // a pool manager.
        PoolManager mPoolManager = null;

        if (Onslaught.Instance.ActiveChapter != null)
        {
            mPoolManager = Onslaught.Instance.ActiveChapter.GetPoolManager();
        }

        if (mPoolManager != null)
        {
            textPool = mPoolManager.GetPool("OnScreenText");
        }
	}
	
	void OnDestroy()
	{
	}
	
	/// <summary>
	/// Each frame runs in this order: pin mana for the unlimited buff, mirror health and mana into
	/// characterStats, advance the current action (which may call Move or Rotate), optionally log
	/// stats, then apply the accumulated movement. Because mirroring happens before the action
	/// update, changes made during the update reach characterStats on the next frame.
	/// </summary>
	void Update()
	{
		mMana = mUnlimitedSpecials ? kMaxMana : mMana;

        mCharStats.Health = mHealth;
        mCharStats.Mana = mMana;

		if (mAIEnabled)
		{
			mActionManager.Update();
		}

		if (DebugOptions.Show1SecondStats)
		{
			Show1SecondStats();
		}

		ApplyFrameMovement();

        mLifetime += Time.deltaTime;
	}

	/// <summary>
	/// Coroutine that plays on its own every updateInterval seconds. A facing factor of -1 accepts
	/// any target in range except one exactly behind. Below full mana it attacks toward the target,
	/// choosing a strong attack when the roll exceeds 0.8 (about one in five). At full mana it
	/// splits evenly among three specials.
	/// </summary>
	IEnumerator StressModeAI(float updateInterval)
	{
		while (true)
		{
			AttackableInfo info;
			if (FindClosestAttackable(mTransform.forward, out info, -1.0f))
			{
				if (mMana != kMaxMana)
				{
					inputParams.Attack attack = new inputParams.Attack();
					attack.mDirection = info.mDirection;
					attack.mType = (UnityEngine.Random.Range(0.0f, 1.0f) > 0.8f) ? eAttackType.kStrongAttack : eAttackType.kWeakAttack;
					AttackMessage(attack);
				}
				else
				{
					float random = UnityEngine.Random.Range(0.0f, 1.0f);

					if (random <= 0.33f)
					{
						SpecialAbilityMessage(eSpecialAbilityType.kBladeStorm);
					}
					else if (random > 0.33f && random <= 0.66f)
					{
						SpecialAbilityMessage(eSpecialAbilityType.kFireRing);
					}
					else
					{
						SpecialAbilityMessage(eSpecialAbilityType.kLightningChain);
					}
				}
			}
			
			yield return new WaitForSeconds(updateInterval);
		}
	}

	/// <summary>
	/// Holding Alt+C saves the log and switches the stats off. Otherwise a line is emitted on any
	/// frame where mLifetime is about to cross a whole second. With mLifetime at 2.98 and deltaTime
	/// at 0.03, the floors are 2 and 3, so second 3 is reported. This runs before Update adds
	/// deltaTime, which is why the sum is tested.
	/// </summary>
	void Show1SecondStats()
	{
		// Save log to file
		if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
		{
			if (Input.GetKey(KeyCode.C))
			{
				DebugFile.Save("CharacterStats");
				DebugOptions.Show1SecondStats = false;
				return;
			}
		}

		int lifetimeInt = Mathf.FloorToInt(mLifetime);
		int lifetimePlusDeltaInt = Mathf.FloorToInt(mLifetime + Time.deltaTime);

		if (lifetimePlusDeltaInt == lifetimeInt + 1)
		{
			string life = lifetimePlusDeltaInt.ToString();
			string state = mActionManager.CurrentAction.GetType().ToString();
			string position = transform.position.ToString();
			string health = mHealth.ToString();

			string displayString = "\nPlayer - Life: " + life + " - State: " + state + " - Position: " +  position + " - Health: " + health;

			if (DebugOptions.Log1SecondStats)
			{
				DebugFile.AddLine("CharacterStats", displayString);
			}
			else
			{
				Debug.Log(displayString);
			}
		}
    }

	/// <summary>
	/// Global switches for the per-second stats. With Log1SecondStats true, lines go to the
	/// DebugFile buffer instead of the console.
	/// </summary>
	public static class DebugOptions
	{
		public static bool Show1SecondStats = false;
		public static bool Log1SecondStats = true;
	}

    // ------------- methods -------------
    public void ApplyAnimationTranslation(Vector3 translation)
	{
        // Root-motion translation is queued through Move and is dropped while
        // TransformedExternally is set.
        if (!TransformedExternally)
        {
            Move(translation);
        }
    }
    
    public void ApplyAnimationRotation(Quaternion rotation)
	{
        // Rotation is applied to the transform at once, unlike translation, which waits for
        // ApplyFrameMovement.
        Rotate(rotation);
    }
	
	/// <summary>
	/// Gains are capped at kMaxHealth, but there is no floor until health reaches zero. At zero or
	/// below, Death runs if it is executable and health is then set to exactly 0. If Death cannot
	/// run, health stays negative and the check repeats on the next change.
	/// </summary>
	public void ModifyHealth(float deltaHealth)
	{
		mHealth = mHealth + deltaHealth;
		mHealth = Mathf.Min(mHealth, kMaxHealth);
		
		if (mHealth <= 0.0f)
		{
			if (mActionManager.IsExecutable(ActionManager.ActionIds.Death))
			{
				DeathAction deathAction = mActionManager.ActionList[ActionManager.ActionIds.Death] as DeathAction;
				mActionManager.Execute(deathAction);
				mHealth = 0.0f;
			}
		}
	}

	/// <summary>
	/// The number is shown only while she is alive and below full health, though the change always
	/// goes through ModifyHealth. At 2000 of 2000, a +50 tick shows nothing; at 1900, it shows
	/// "50".
	/// </summary>
	public void ModifyHealthWithText(float deltaHealth, Color color)
	{
		if(mHealth > 0.0f && Mathf.Abs(deltaHealth) > 0.0f)
		{
			if((kMaxHealth - mHealth) > 0.0f)
			{
				DisplayText(deltaHealth.ToString(), color, 0.0f);
			}
		}
		
		ModifyHealth(deltaHealth);
	}
	
	/// <summary>
	/// At 90 mana, +25 gives 100. At 10 mana, -25 gives 0.
	/// </summary>
	public void ModifyMana(float deltaMana)
	{
		mMana = Mathf.Clamp(mMana + deltaMana, 0.0f, amiraController.kMaxMana);		
	}
	
	/// <summary>
	/// Experience is capped at the value for reaching the top level, written to characterStats,
	/// then checked against the next threshold. At most one level is gained per call, even if the
	/// delta crosses several thresholds; the next call checks again. For example, at level 2 with a
	/// threshold of 300, going from 290 to 320 plays the effect and popup, sets level 3 and loads
	/// the level-3 threshold.
	/// </summary>
	public void ModifyExperience(float deltaExp)
	{
		int characterLvlMax = mLevelMaxInfo.mLevelMax;
		float characterMaxExperience = Onslaught.Instance.GetLevelUpValueForNextLevel(characterLvlMax - 1);
		
		mExperience += deltaExp;
		mExperience = (mExperience > characterMaxExperience) ? characterMaxExperience : 
					  mExperience;
					  
		characterStats characterStatsInfo = GetComponent<characterStats>();
					 
		if(characterStatsInfo)
		{
			characterStatsInfo.Experience = (int)mExperience;		
		}
	
	    // A level-up needs a positive threshold, experience at or above it, and a level below the
	    // cap.
	    if(mExperienceNextLvl > 0 && mExperience >= mExperienceNextLvl && mCurrLevel < characterLvlMax )
	    {
	        mEffectManager.Emit(EffectIds.LevelUp, false);
	
	        Onslaught.Instance.PopUpManager.TriggerLevelUp();
	
	        mCurrLevel++;	
	        mExperienceNextLvl = Onslaught.Instance.GetLevelUpValueForNextLevel(mCurrLevel);
	        
	        if(characterStatsInfo)
	        {
	            characterStatsInfo.MinExperience = characterStatsInfo.MaxExperience;
				
	            if(mExperienceNextLvl > 0)
	            {
	                characterStatsInfo.MaxExperience = (int)mExperienceNextLvl;
	            }
	            else
	            {
	                mCurrLevel--;
	            }
	        }
	        
	        Onslaught.Instance.LevelUpAchievements(mCurrLevel);
	    }
	    
		// Item unlocks are checked on every call, whether or not a level was gained.
		Onslaught.Instance.UnlockItemFromExperienceGain (mExperience, mCurrLevel);

	}
	
	public void FacePosition(Vector3 position)
	{
		Vector3 difference = position - transform.position;
		Vector3 normalized = difference.normalized;
		// Pointing away first gives the up vector that the right vector is crossed with; setting right
		// then sets the whole rotation, which leaves her facing the target on the ground plane.
		transform.forward = -1 * normalized;
		transform.right = Vector3.Cross(transform.forward, transform.up);
	}
	
	public void FaceDirection(Vector3 direction)
	{
		// The default turn rate is 8 × deltaTime per frame. At 60 fps, each call moves about 13%
		// of the way toward the target rotation.
		FaceDirection(direction, 8.0f * Time.deltaTime);
	}
	
	public void FaceDirection(Vector3 direction, float turnAmount)
	{
        // The direction is flattened to the ground plane first, so she turns only around the
        // vertical axis.
        direction = GetDirectionXZ(direction);
		
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(direction),turnAmount);
		
		if(mDebug)
		{
			Debug.Log("Amira's Face Direction:"+direction);
		}
	}

	public Vector3 GetDirectionXZ(Vector3 direction)
	{
		direction.y = 0.0f;
		return direction.normalized;
	}

	/// <summary>
	/// Returns the unit ground-plane direction from her to the given position. A point directly
	/// above or below her gives Vector3.zero.
	/// </summary>
	public Vector3 GetDirectionFromPositionXZ(Vector3 position)
	{
		Vector3 directionXZ = position - mTransform.position;
		directionXZ.y = 0.0f;
		return directionXZ.normalized;
	}
	
	/// <summary>
	/// Searches enemies and breakables within 4 units. A collider is picked when its alignment with
	/// direction (or with her forward, if direction is zero) beats the current best and it is
	/// nearer than the current best. Both bars start at facingFactor and 4 and tighten with each
	/// pick, so a later collider replaces the pick only if it is both better aligned and closer. On
	/// failure, both fields of data are cleared and false is returned.
	/// </summary>
	public bool FindClosestAttackable(Vector3 direction, out AttackableInfo data, float facingFactor = 0.0f)
	{
		Collider colliderTarget = null;
		
		int layerMask = (1 << LayerMask.NameToLayer("Enemy")) +
		(1 << LayerMask.NameToLayer("Breakable"));

		Collider[] attackables = Physics.OverlapSphere(transform.position, 4.0f, layerMask);
		
		float minDistance = 4.0f;
		
		float bestAttackableDirection = facingFactor;
		
		data.mAttackable = null;
		data.mDirection = Vector3.zero;
		
		if (attackables != null)
		{
			for (int i = 0; i < attackables.Length; i++)
			{
				Collider attackable = attackables[i];
				
				// CharacterController colliders are skipped, so only other collider types on those
				// layers can be chosen.
				if (attackable is CharacterController)
				{
					continue;
				}
				
				Vector3 attackablePosition = attackable.transform.position;
				
				Vector3 difference = attackablePosition - transform.position;
				Vector3 normalized = difference.normalized;
				
				float attackableFactor = 0.0f;
				float distanceAttackable = difference.magnitude;
				
				if (direction == Vector3.zero)
				{
					attackableFactor = Vector3.Dot(normalized, transform.forward);	
				}
				else
				{
					attackableFactor = Vector3.Dot(normalized, direction);	
				}
				
				if (attackableFactor > bestAttackableDirection && distanceAttackable < minDistance)
				{
					bestAttackableDirection = attackableFactor;
					colliderTarget = attackable;
					minDistance = distanceAttackable;
				}
			}
			
			if (colliderTarget != null)
			{
				data.mAttackable = colliderTarget;
				data.mDirection = GetDirectionFromPositionXZ(colliderTarget.transform.position);
				return true;
			}
		}
		
		return false;
	}

	public struct AttackableInfo
    {
        public Collider mAttackable;
        public Vector3 mDirection;
    }

	/// <summary>
	/// A dot product above 0.5 (within 60° of lhs) gives forward, and one below -0.5 gives reverse.
	/// Otherwise the sign of the cross product's Y picks the side. For example, lhs (0,0,1) and rhs
	/// (1,0,0) give a dot of 0 and a cross of (0,1,0), so the result is kRight. DamageMessage
	/// passes her forward and the reversed damage direction and stores the result on the stun
	/// action.
	/// </summary>
	public eDirectionType FromToDirectionType(Vector3 lhs, Vector3 rhs)
	{
		float factor = Vector3.Dot(lhs, rhs);
		
		if (factor > 0.5f)
		{
			return eDirectionType.kForward;
		}
		else if (factor < -0.5f)
		{
			return eDirectionType.kReverse;
		}
		else 
		{
			float crossY = Vector3.Cross(lhs, rhs).y;
			if (crossY > 0.0f)
			{
				return eDirectionType.kRight;
			}
			else
			{
				return eDirectionType.kLeft;
			}
		}
	}
	
	/// <summary>
	/// Offsets add up over the frame and are applied together in ApplyFrameMovement.
	/// </summary>
	public void Move(Vector3 offset)
	{
        if (!TransformedExternally)
        {
		    mFrameMovement += offset;
        }
    }
    
    public void Rotate(Quaternion rotation)
	{
        if (!TransformedExternally)
        {
		    // The quaternion is converted to Euler angles and applied in local space, which is the
		    // default for Transform.Rotate.
		    mTransform.Rotate(rotation.eulerAngles);
        }
    }

	/// <summary>
	/// The Y of the accumulated offset is replaced, not added to, by a fixed downward step of 9.8 ×
	/// deltaTime. Vertical root motion is therefore discarded, and falling runs at a constant 9.8
	/// units per second. After the move, she is clamped to Y ≥ 0. While AI is disabled this returns
	/// before the reset, so offsets keep accumulating until AI is enabled again.
	/// </summary>
	public void ApplyFrameMovement()
	{
        if (!mAIEnabled)
        {
            return;
        }

		mFrameMovement.y = (-9.8f) * Time.deltaTime;
		
		mCharController.Move(mFrameMovement);
		
		Vector3 position = mTransform.position;
		
		if (position.y < 0.0f)
		{
			position.y = 0.0f;
			mTransform.position = position;
		}
		
		
		mFrameMovement = Vector3.zero;
	}

	#region eventhandlers
	public Transform GetCameraAttachableTransform()
	{
        // The path is relative to this transform and expects a child named like this object that
        // holds the attach point. When it is missing, an error is logged and null is returned.
        Transform cameraAttachable = transform.FindChild(name + "/A:PelvisCamAttach");

        if (cameraAttachable == null)
        {
            Debug.LogError("A:PelvisCamAttach not found!");
        }

        return cameraAttachable;
	}
	
	/// Sends an event message to the audio manager to play a specific sound, if 
	/// bIgnoreSourceEffects is false then we also play the sound in the LocalAudio object
	/// which has effects applied as specified in the Asset's context, this is expensive
	/// so use it wisely.
	public void PlaySound(string soundId, bool bIgnoreSourceEffects = false)
	{
		if (bIgnoreSourceEffects)
		{
			GetComponent<AudioManager>().PlayOneShotIgnoreSourceEffects(soundId);
		}
		else
		{
			GetComponent<AudioManager>().PlayOneShot(soundId);
		}
	}
	
	/// <summary>
	/// Rolls a new outcome for the given attack type and reports whether it landed on the
	/// "critical" tag. WeaponDamageMessage later reads that roll's Amount, so the damage sent is
	/// whatever the latest call here produced.
	/// </summary>
	public bool UpdateAttackDamage(eAttackType attackType)
    {
        string crit = string.Empty;

        if (attackType == eAttackType.kWeakAttack)
        {
            weakAttackDamage.Update();
            crit = weakAttackDamage.Tag;
        }
        else if (attackType == eAttackType.kStrongAttack)
        {
            strongAttackDamage.Update();
            crit = strongAttackDamage.Tag;
        }

        if (crit.Equals("critical"))
        {
            return true;
        }
        else
        {
            return false;
        }
	}
	
	/// <summary>
	/// Crit chance is half the weapon's crit stat, and each pair of Add weights sums to one. A
	/// weapon stat of 0.2 gives 0.1 critical and 0.9 normal. The normal outcome gets the pair
	/// 0.75/1.25 and the critical one 1.25/1.75. Armor works the same way, with dodge chance at a
	/// fifth of evasion and a "miss" outcome. A missing stat logs an error and leaves that roll as
	/// it was.
	/// </summary>
	public void SetupWeaponArmorParameters(string weaponName, string armorName)
	{
		WeaponStat weaponStat = Onslaught.Instance.GameSettings.GetWeaponStatByAssetName(weaponName);
		if (weaponStat != null)
		{	
			float critChance = kBaseCritChance * weaponStat.mCritChance;
			float critMult = 1.5f;
			
			weakAttackDamage.Clear();
			weakAttackDamage.mBaseValue = kBaseWeakAttack * weaponStat.mBaseDamage;
			weakAttackDamage.Add("normal", 1.0f - critChance, 0.75f, 1.25f);
			weakAttackDamage.Add("critical", critChance, critMult - 0.25f, critMult + 0.25f);
			
			strongAttackDamage.Clear();
			strongAttackDamage.mBaseValue = kBaseStrongAttack * weaponStat.mBaseDamage;
			strongAttackDamage.Add("normal", 1.0f - critChance, 0.75f, 1.25f);
			strongAttackDamage.Add("critical", critChance, critMult - 0.25f, critMult + 0.25f);
		}
		else
		{
			Debug.LogError("Couldn't get the WeaponStat information for weapon " + weaponName);
		}
		
		ArmorStat armorStat = Onslaught.Instance.GameSettings.GetArmorStatByAssetName(armorName);
		if (armorStat != null)
		{
			float dodgeChance = kBaseDodgeChance * armorStat.mEvasion;
			
			armor.Clear();
			armor.mBaseValue = kBaseArmor * armorStat.mDefense;
			armor.Add("normal", 1.0f - dodgeChance, 0.75f, 1.25f);
			armor.Add("miss", dodgeChance, 10000.0f, 10000.0f);
		}
		else
		{
			Debug.LogError("Couldn't get the WeaponStat information for costume " + armorName);
		}
	}

	/// <summary>
	/// Takes an object from the pool, places it at the pelvis, sets its colour, text, drift speed
	/// and on-time, then activates it. Both the pool and the pelvis from Start must exist.
	/// </summary>
	public void DisplayText(string text, Color color, float outline, float speed = 2.5f, float duration = 1.3f)
	{
		GameObject textObject = textPool.GetPoolItem();
		textObject.transform.position = mPelvisTransform.position;
        textObject.GetComponent<OnScreenFont>().SetColor(color, outline);
        textObject.GetComponent<OnScreenFont>().SetText(text);
        textObject.GetComponent<OnScreenFont>().mDriftUpSpeed = speed;
        textObject.GetComponent<OnScreenFont>().mOnTime = duration;
		textObject.SetActive(true);
	}
    
    /// <summary>
    /// Rolls the armor and subtracts the rolled value as a fraction of the incoming damage,
    /// flooring the result at zero. A 100-point hit with a roll of 0.4 leaves 60. A "miss" roll
    /// also shows "Dodge". DamageMessage then ignores any hit reduced to zero.
    /// </summary>
    public float UseArmor(damageParams damageDesc)
    {
        float damage = damageDesc.mDamageAmount;

        bool ignoreArmor = false;

        // Hits flagged kDamageFlagNotDodgeableAttack skip both the reduction and the dodge chance.
        if ((damageDesc.mDamageFlags & damageParams.kDamageFlagNotDodgeableAttack) != 0)
        {
            ignoreArmor = true;
        }
        
        if (!ignoreArmor)
        {
            float dodgeRatio = armor.Update();
            
            if (armor.Tag.Equals("miss"))
            {
                DisplayText("Dodge", new Color(1.0f, 0.51f, 0.11f), 0.15f, -0.2f, 0.5f);
            }
            
            damage -= (damageDesc.mDamageAmount * dodgeRatio);
        }
        
        if (damage < 0.0f)
        {
            damage = 0.0f;
        }
        
        return damage;
    }

    //This method is used to send weapon's damage on collision through damages messages.
	public void WeaponDamageMessage(Collider collider)
	{
		// The exact type comparison means a subclass of AttackAction as the current action sends
		// nothing. The hit carries the damage roll matching the attack type, an optional critical
		// flag, one ground or aerial flag and one direction flag, all added together. The damage
		// is then scaled by the buff multiplier and sent up the struck collider's hierarchy. The
		// damage direction is her backward vector.
		if (mActionManager.CurrentAction.GetType() == typeof(AttackAction))
		{
			AttackAction attackAction = mActionManager.CurrentAction as AttackAction;
			
			damageParams damageDesc;
			damageDesc = new damageParams();
			damageDesc.mDamageDirection = -transform.forward;

			if (attackAction.mAttackData.mAttack.Type == eAttackType.kWeakAttack)
			{
				damageDesc.mDamageAmount = weakAttackDamage.Amount;
				damageDesc.mDamageFlags = damageParams.kDamageFlagNormalAttack;
			}
			else if (attackAction.mAttackData.mAttack.Type == eAttackType.kStrongAttack)
			{
				damageDesc.mDamageAmount = strongAttackDamage.Amount;
				damageDesc.mDamageFlags = damageParams.kDamageFlagStrongAttack;
			}

			if (attackAction.IsCritical)
			{
				damageDesc.mDamageFlags += damageParams.kDamageFlagCriticalAttack;
			}

			switch (attackAction.mAttackData.mAttack.SubType)
			{
				case eSubAttackType.kGroundAttack:
					damageDesc.mDamageFlags += damageParams.kDamageFlagGroundAttack;
					break;
				case eSubAttackType.kAerialAttack:
					damageDesc.mDamageFlags += damageParams.kDamageFlagAerialAttack;
					break;
				default:
					Debug.LogWarning("Attack sub type: " + attackAction.mAttackData.mAttack.SubType + "not supported! Assigning Ground as default");
					damageDesc.mDamageFlags += damageParams.kDamageFlagGroundAttack;
					break;
			}

			switch (attackAction.mAttackData.mAttack.DirectionType)
			{
				case eAttackDirectionType.kLeftAttack:
					damageDesc.mDamageFlags += damageParams.kDamageFlagLeftAttack;
					break;
				case eAttackDirectionType.kRightAttack:
					damageDesc.mDamageFlags += damageParams.kDamageFlagRightAttack;
					break;
				case eAttackDirectionType.kUpAttack:
					damageDesc.mDamageFlags += damageParams.kDamageFlagUpAttack;
					break;
				case eAttackDirectionType.kDownAttack:
					damageDesc.mDamageFlags += damageParams.kDamageFlagDownAttack;
					break;
				case eAttackDirectionType.kFrontAttack:
					damageDesc.mDamageFlags += damageParams.kDamageFlagFrontAttack;
					break;
				case eAttackDirectionType.kBackAttack:
					damageDesc.mDamageFlags += damageParams.kDamageFlagBackAttack;
					break;
				default:
					Debug.LogWarning("Attack Direction type: " + attackAction.mAttackData.mAttack.DirectionType + " is not supported! Assigning Front as default");
					damageDesc.mDamageFlags += damageParams.kDamageFlagFrontAttack;
					break;
			}

			damageDesc.mDamageAmount *= mAttackDamageMultiplier;
			damageDesc.mAttackID = attackAction.mAttackData.mAttackID;
			collider.gameObject.SendMessageUpwards("DamageMessage", damageDesc);
		}
	}

	/// <summary>
	/// Input is tried in priority order. While she is running, input that opposes the run direction
	/// and lies more than 120° from her facing triggers a Turn. During a knockdown, any input
	/// starts Recover. Otherwise Move runs if it can. If it cannot, the input only redirects a
	/// current evade, stun or wind walk. Only branches that execute a Turn or Recover return early.
	/// </summary>
	void MoveDirectionMessage(inputParams.Move moveParams)
	{
		Vector3 input = moveParams.mInput.normalized;

		if (mActionManager.CurrentAction is MoveAction)
		{
			MoveAction moveAction = mActionManager.CurrentAction as MoveAction;

			if (moveAction.IsRunning)
			{
				if (Vector3.Dot(moveAction.Direction, input) < 0.0f)
				{
					if (Vector3.Dot(mTransform.forward, input) < -0.5f)
					{
						if (mActionManager.IsExecutable(ActionManager.ActionIds.Turn))
						{
							TurnAction turnAction = mActionManager.ActionList[ActionManager.ActionIds.Turn] as TurnAction;
							turnAction.mDirection = input;
							mActionManager.Execute(turnAction);
							return;
						}
					}
				}
			}
		}
        
        if (mActionManager.CurrentAction is StunAction)
        {
            StunAction stunAction = mActionManager.CurrentAction as StunAction;

            if (stunAction.mType == StunAction.eStunType.kKnockdown)
            {
                if (mActionManager.IsExecutable(ActionManager.ActionIds.Recover))
                {
                    RecoverAction recoverAction = mActionManager.ActionList[ActionManager.ActionIds.Recover] as RecoverAction;
                    recoverAction.mDirection = input;
                    mActionManager.Execute(recoverAction);

                    return;
                }
            }
        }
		
		if (mActionManager.IsExecutable(ActionManager.ActionIds.Move))
		{
			// In boss camera mode, input within 45° of the camera's forward is refused while her
			// facing is more than 45° off the direction to the boss. Input at 45° or more from the
			// camera forward is not limited here. This branch needs the active chapter to have a
			// boss.
			if (Camera.main.GetComponent<CameraFollow>().CameraType == CameraFollow.eCameraType.kBossBattle)
			{
				// Camera is in boss mode, only allow Amira to move in the general direction which she's facing
				float angle = Vector3.Angle(Camera.main.transform.forward, input);
				
				if (angle < 45.0f)
				{
					// Okay, she can move in this direction, but we don't want her to go backwards after moving..
					Vector3 amiraFromBoss = Onslaught.Instance.ActiveChapter.Boss.transform.position - mTransform.position;
					Vector3 amiraFromBossNormalized = amiraFromBoss.normalized;
					float amiraBossAngle = Vector3.Angle(amiraFromBossNormalized, mTransform.forward);
					
					if (amiraBossAngle > 45.0f)
					{
						return;
					}
					
				}
			}

			MoveAction moveAction = mActionManager.ActionList[ActionManager.ActionIds.Move] as MoveAction;
			// The raw input is passed rather than the normalized one, so its magnitude reaches the
			// move action.
			moveAction.mTargetOffset = moveParams.mInput;
			
			mActionManager.Execute(moveAction);
		}
		else if (mActionManager.CurrentAction is EvadeAction)
		{
			EvadeAction evadeAction = mActionManager.CurrentAction as EvadeAction;
			evadeAction.mDirection = input;
		}
        else if (mActionManager.CurrentAction is StunAction)
		{
			StunAction stunAction = mActionManager.CurrentAction as StunAction;
			stunAction.mFaceDirection = input;
		}
        else if (mActionManager.CurrentAction is WalkInWindAction)
        {
			WalkInWindAction walkInWindAction = mActionManager.CurrentAction as WalkInWindAction;
			walkInWindAction.mDirection = moveParams.mInput.normalized;
			// Wind walking is executed again with the new direction, not just updated.
			mActionManager.Execute(walkInWindAction);
		}
	}

	/// <summary>
	/// The target comes from FindClosestAttackable in the input direction. With no target, she
	/// attacks along the input, or along her facing if the input is zero or she is evading. The
	/// combo system picks the attack. If Attack cannot run yet, the choice is stored as a
	/// timestamped queued attack; otherwise it starts at once and clears any queued one. During a
	/// stun, every press increments the stun's counter.
	/// </summary>
	void AttackMessage(inputParams.Attack attackParams)
	{
		AttackableInfo info;
		
		if (!FindClosestAttackable(attackParams.mDirection, out info, 0.0f))
		{
			info.mDirection = (attackParams.mDirection == Vector3.zero || mActionManager.CurrentAction is EvadeAction) ? mTransform.forward : attackParams.mDirection;
		}

		Attack attack;
		if (ComboSystem.ProcessAttack(mActionManager.CurrentAction, attackParams, out attack))
		{
			AttackAction attackAction = mActionManager.ActionList[ActionManager.ActionIds.Attack] as AttackAction;
			if (!mActionManager.IsExecutable(ActionManager.ActionIds.Attack))
			{
				attackAction.mQueuedAttackData.mDirection = info.mDirection;
				attackAction.mQueuedAttackData.mTarget = info.mAttackable;
				attackAction.mQueuedAttackData.mAttack = attack;
				attackAction.mQueuedAttackData.mTimeAdded = Time.time;
				attackAction.mQueuedAttackAdded = true;
			}
			else
			{
				attackAction.mAttackData.mDirection = info.mDirection;
				attackAction.mAttackData.mTarget = info.mAttackable;
				attackAction.mAttackData.mAttack = attack;
				attackAction.mQueuedAttackAdded = false;
				mActionManager.Execute(attackAction);
			}
		}

        if (mActionManager.CurrentActionId == ActionManager.ActionIds.Stun)
        {
            StunAction stunAction = mActionManager.CurrentAction as StunAction;
            stunAction.AttackButtonPressed++;
        }
    }

	void EvadeMessage(inputParams.Evade evadeParams)
	{
		if (mActionManager.CurrentAction is AttackAction)
		{
			AttackAction attackAction = mActionManager.CurrentAction as AttackAction;
			
			// If she's doing an aerial attack, we don't want to allow a follow up with her evasion
			if (attackAction.mAttackData.mAttack.SubType == eSubAttackType.kAerialAttack)
			{
				attackAction.mQueuedAttackAdded = false;
			}
		}

		// The direction is stored before the executability check, so it is set even when the evade
		// is refused.
		EvadeAction evadeAction = mActionManager.ActionList[ActionManager.ActionIds.Evade] as EvadeAction;
		evadeAction.mDirection = evadeParams.mDirection;
	    
	    // NOTE: she will always check if she can evade
		if (mActionManager.IsExecutable(ActionManager.ActionIds.Evade))
		{
			mActionManager.Execute(evadeAction);
		}
	}

	void ForceRunMessage(bool forceRun)
	{
		mForceRun = forceRun;
	}

    void ConnectToTopParentMessage(Transform child)
    {
		// Reparents the given child to this object. GetParentColliderTransformMessage below
		// parents under the damage trigger instead, which exists only if the pelvis was found in
		// Start.
		child.parent = transform;
    }
	
	void GetParentColliderTransformMessage(Transform child)
	{
		child.parent = mDamageCollider.transform;
	}
	
	void PickupInventory(InventoryManager.Item item)
	{
		// Plays the pickup sound and spark, then adds the item only if an InventoryManager is on
		// this object.
		Onslaught.Instance.GUIAudio.PlayOneShot("sfx_levelup");
		mEffectManager.Emit("PickupSpark", false);
		InventoryManager playerInventory = gameObject.GetComponent<InventoryManager>();
		if(playerInventory != null)
		{
			playerInventory.Acquire(item);
		}
	}

	void ModifyManaMessage(float deltaMana)
	{
		// Only gains play the sound and effect; losses go straight to ModifyMana.
		// ModifyHealthMessage below works the same way.
		if (deltaMana > 0.0f)
		{
			PlaySound(SoundIds.ManaBoost);
			mEffectManager.Emit("ManaGet", false);
		}
		
		ModifyMana(deltaMana);
	}

	void ModifyHealthMessage(float deltaHealth)
	{
		if (deltaHealth > 0.0f)
		{
			PlaySound(SoundIds.HealthBoost);
			mEffectManager.Emit("HealthGet", false);
		}
		
		ModifyHealth(deltaHealth);
	}
	
	public void SpecialAbilityMessage(eSpecialAbilityType specialAbilityType)
	{	
		// Requires mana exactly at kMaxMana and an executable SpecialAbility action. The method
		// sets the action's animation, effect and sound, executes it and leaves mana unchanged.
		// kDragon reuses the fire animation and sound with its own effect, and an unlisted type
		// keeps whatever ids the action last had.
		if (mMana == kMaxMana)
		{	
			if (!mActionManager.IsExecutable(ActionManager.ActionIds.SpecialAbility))
			{
				return;
			}	
			SpecialAbilityAction specialAbilityAction = mActionManager.ActionList[ActionManager.ActionIds.SpecialAbility] as SpecialAbilityAction;
        	
			switch (specialAbilityType)
			{
				case eSpecialAbilityType.kBladeStorm:
				{
					specialAbilityAction.mAnimationId = AnimationIds.SpecialBladeStorm;
					specialAbilityAction.mEffectId = EffectIds.BladeStorm;
					specialAbilityAction.mSoundId = SoundIds.BladeStorm;
					break;
				}
				case eSpecialAbilityType.kFireRing:
				{
					specialAbilityAction.mAnimationId = AnimationIds.SpecialFire;
					specialAbilityAction.mEffectId = EffectIds.FireRing;
					specialAbilityAction.mSoundId = SoundIds.FireRing;
					break;
				}
				case eSpecialAbilityType.kLightningChain:
				{
					specialAbilityAction.mAnimationId = AnimationIds.SpecialLightningChain;
					specialAbilityAction.mEffectId = EffectIds.LightningChain;
					specialAbilityAction.mSoundId = SoundIds.LightningChain;
					break;
				}
				case eSpecialAbilityType.kEchoWake:
				{
					specialAbilityAction.mAnimationId = AnimationIds.SpecialEchoWake;
					specialAbilityAction.mEffectId = EffectIds.EchoWake;
					specialAbilityAction.mSoundId = SoundIds.EchoWake;
					break;
				}
				case eSpecialAbilityType.kPetriFreeze:
				{
					specialAbilityAction.mAnimationId = AnimationIds.SpecialPetriFreeze;
					specialAbilityAction.mEffectId = EffectIds.PetriFreeze;
					specialAbilityAction.mSoundId = SoundIds.PetriFreeze;
					break;
				}
				case eSpecialAbilityType.kDragon:
				{
					specialAbilityAction.mAnimationId = AnimationIds.SpecialFire;
					specialAbilityAction.mEffectId = EffectIds.SummonDragon;
					specialAbilityAction.mSoundId = SoundIds.FireRing;
					break;
				}
				default:
				{
					break;
				}
			}
			
			mActionManager.Execute(specialAbilityAction);
		}
	}

	/// <summary>
	/// Hits are dropped while Stun cannot run, while invulnerability is on, and when armor reduces
	/// them to nothing.
	/// </summary>
	void DamageMessage(damageParams damageDesc)
	{
		// Make sure it's okay for Amira to receive damage presently
		if (!mActionManager.IsExecutable (ActionManager.ActionIds.Stun) || mInvulnerableEnabled)
		{
			return;
		}
        
        float damage = UseArmor(damageDesc);

		if (damage <= 0)
		{
			return;
		}

		// The stun action is filled in step by step and runs only if none of the checks below
		// returns first.
		StunAction stunAction = mActionManager.ActionList[ActionManager.ActionIds.Stun] as StunAction;
		stunAction.mFaceDirection = mTransform.forward;

		// If we're in the dragon mini game, set Amira to stun, but in general she shouldn't flinch much
		if (Onslaught.Instance.ActiveChapter.IsDragonMiniGame)
		{
			// In the dragon mini game, every hit that reaches this point is a weak forward stun.
			// It skips the rest, including effects and knockdown invulnerability.
			stunAction.mType = StunAction.eStunType.kHitWeak;
			stunAction.mDirectionType = eDirectionType.kForward;
			stunAction.mDamageTaken = damage;
			mActionManager.Execute(stunAction);
			return;
		}

		// If she's performing an attack and the damage type is weak, we can't stun her
		if (mActionManager.CurrentAction is AttackAction)
		{
			AttackAction attackAction = mActionManager.CurrentAction as AttackAction;
			
			// Active attack frames give armor against weak hits unless the hit carries
			// kDamageFlagNotDodgeableAttack. Evading, below, behaves the same way.
			if (attackAction.DamageActive && (damageDesc.mDamageFlags & damageParams.kDamageFlagNormalAttack) != 0 && (damageDesc.mDamageFlags & damageParams.kDamageFlagNotDodgeableAttack) == 0)
			{
				return;	
			}
		}
		
		if (ActionManager.CurrentAction is EvadeAction && (damageDesc.mDamageFlags & damageParams.kDamageFlagNormalAttack) != 0 && (damageDesc.mDamageFlags & damageParams.kDamageFlagNotDodgeableAttack) == 0)
		{	
				return;	
		}

		// Hits escalate from the current stun. Normal hits go weak → medium → knockdown, a get-up
		// drops back to weak, petrification becomes a knockdown, and any other stun, such as a
		// knockdown in progress, ignores the hit. A strong hit knocks her down unless she is
		// already knocked down. Two normal hits in a row give kHitWeak, then kHitMedium.
		if ((damageDesc.mDamageFlags & damageParams.kDamageFlagNormalAttack) != 0)
		{
			if (mActionManager.CurrentAction is StunAction)
			{
				StunAction stunActionToCheck = mActionManager.CurrentAction as StunAction;
				
				if (stunActionToCheck.mType == StunAction.eStunType.kHitWeak)
				{
					stunAction.mType = StunAction.eStunType.kHitMedium;
				}
				else if (stunActionToCheck.mType == StunAction.eStunType.kHitMedium)
				{
					stunAction.mType = StunAction.eStunType.kKnockdown;
				}
				else if (stunActionToCheck.mType == StunAction.eStunType.kKnockdownGetUp)
				{
					stunAction.mType = StunAction.eStunType.kHitWeak;
				}
				else if (stunActionToCheck.mType == StunAction.eStunType.kPetriFreeze)
				{
					stunAction.mType = StunAction.eStunType.kKnockdown;
				}
				else
				{
					return;
				}
			}
			else
			{
				stunAction.mType = StunAction.eStunType.kHitWeak;
			}
		}
		else if ((damageDesc.mDamageFlags & damageParams.kDamageFlagStrongAttack) != 0)
		{
			if (mActionManager.CurrentAction is StunAction)
			{
				StunAction stunActionToCheck = mActionManager.CurrentAction as StunAction;
				
				if (stunActionToCheck.mType == StunAction.eStunType.kKnockdown)
				{
					return;
				}
			}
			
			stunAction.mType = StunAction.eStunType.kKnockdown;
		}
		
		// A hit that reaches here during an evade either lacks the normal flag or is marked not
		// dodgeable, and it always becomes a knockdown.
		if (ActionManager.CurrentAction is EvadeAction)
		{	
			stunAction.mType = StunAction.eStunType.kKnockdown;
		}

		// Petrification overrides the chosen type. Electricity and fire keep the type but add
		// their effect. Only plain hits spawn the detached hit reaction at her centre, turned back
		// along the hit.
		if ((damageDesc.mDamageFlags & damageParams.kDamageFlagPetriFreezeAttack) != 0)
		{
            stunAction.mType = StunAction.eStunType.kPetriFreeze;
		}
		else if ((damageDesc.mDamageFlags & damageParams.kDamageFlagElectricityAttack) != 0)
		{
			mEffectManager.Emit("Shocked", false);
		}
		else if ((damageDesc.mDamageFlags & damageParams.kDamageFlagFireAttack) != 0)
		{
			mEffectManager.Emit("Burning", false);
		}
		else
		{
			mEffectManager.EmitDetached(EffectIds.HitReaction, mTransform.position + CharacterController.center, Quaternion.LookRotation(-damageDesc.mDamageDirection), false);
		}
		
		// The direction is taken from her facing and the reversed damage direction.
		stunAction.mDirectionType = FromToDirectionType(transform.forward, -damageDesc.mDamageDirection);
		stunAction.mDamageTaken = damage;

		mActionManager.Execute(stunAction);

		// After a knockdown she gets 2 seconds of invulnerability, unless she is dead or the hit
		// was flagged kDamageFlagNotDodgeableAttack.
		if (stunAction.mType == StunAction.eStunType.kKnockdown && Health > float.Epsilon && (damageDesc.mDamageFlags & damageParams.kDamageFlagNotDodgeableAttack) == 0)
		{
			StartCoroutine(InvulnerableOnKnockdown());
		}
	}

	void RestartMessage()
	{
		// Finds the chapter by tag and resets it. Nothing happens if the chapter object or its
		// component is missing.
		GameObject chapterGameObject = GameObject.FindWithTag("Chapter");
	   
		if (chapterGameObject != null)
		{
			chapterBase chapter = chapterGameObject.GetComponent<chapterBase>( );
         
			if (chapter != null)
			{
              chapter.Reset();
        }
		}
    }
	/// <summary>
	/// Casts an unlimited ray straight down against the floor and wall layers, starting from her
	/// position raised by yPosition. No hit means she is over empty space: she is turned sideways
	/// to the wind, the hazard count goes up and CliffDeath runs if it can. In that case it returns
	/// true even when CliffDeath could not run.
	/// </summary>
	public bool PushedOffFloorByWind(float yPosition = 0.0f)
	{
		mGravityPosition = mTransform.position;
		mGravityPosition.y += yPosition;

        LayerMask lMask = 1 << LayerMask.NameToLayer("Floor") | 1 << LayerMask.NameToLayer("Wall");
        Ray downRay = new Ray(mGravityPosition, Vector3.down);
        
        var rHit = new RaycastHit();
        
        if( !Physics.Raycast( downRay, out rHit, Mathf.Infinity, lMask ) ){                
			transform.forward = Vector3.Cross(Vector3.up, -WindForce.normalized);
            if (mActionManager.IsExecutable(ActionManager.ActionIds.CliffDeath))
            {
                CliffDeathAction CliffDeathAction = mActionManager.ActionList[ActionManager.ActionIds.CliffDeath] as CliffDeathAction;
				Onslaught.Instance.IncrementHazardCount();
                mActionManager.Execute(CliffDeathAction);
            }
            return true;
        }
		return false;
	}
	
	/// <summary>
	/// Stopping by name cancels a running health buff, so only one runs at a time. This only
	/// matches because the coroutine is started with the string form. A null or zero-amount buff
	/// just cancels.
	/// </summary>
	public void HealthBuffMessage(BuffParams.Health healthParams) 
    {
		StopCoroutine("ApplyHealthBuff");
		if(healthParams != null && healthParams.mAmount != 0)
		{
       		StartCoroutine("ApplyHealthBuff", healthParams);
		}
    }

	/// <summary>
	/// These buffs start without stopping earlier ones, so repeats overlap and each clears its own
	/// flag when its own time runs out.
	/// </summary>
	void InvulnerableBuffMessage(BuffParams.Invulnerable invulnerableParams)
	{	
		StartCoroutine("ApplyInvulnerableBuff", invulnerableParams);
	}

	void AttackDamageMultiplierBuffMessage(BuffParams.AttackDamageMultiplier attackDamageParams)
	{	
		StartCoroutine("ApplyAttackDamageMultiplierBuff", attackDamageParams);
	}

	void UnlimitedSpecialsBuffMessage(BuffParams.UnlimitedSpecials unlimitedSpecialsParams)
	{
		StartCoroutine("ApplyUnlimitedSpecialsBuff", unlimitedSpecialsParams);
	}
	
	/// <summary>
	/// Applies the amount immediately, then once per interval. The loop ends only after the counted
	/// time exceeds the duration. With an interval of 1 and a duration of 3, the amount is applied
	/// four times, at 0, 1, 2 and 3 s. A negative duration repeats until the coroutine is stopped.
	/// </summary>
	IEnumerator ApplyHealthBuff(BuffParams.Health healthParams) 
    {
        float nElapsedSeconds = 0;
        bool bUnlimited = (healthParams.mDurationInSec < 0);
        while (true)
        {
			ModifyHealthWithText(healthParams.mAmount, healthParams.mColor);
			yield return new WaitForSeconds(healthParams.mIntervalInSec);
 
            if (!bUnlimited)
            {
				nElapsedSeconds += healthParams.mIntervalInSec;
				if (nElapsedSeconds > healthParams.mDurationInSec)
				{
					break;
				}
                
			}
        }
    }
	
	IEnumerator ApplyInvulnerableBuff(BuffParams.Invulnerable invulnerableParams)
	{
		// A non-positive duration only logs an error. The buff still runs with that wait.
		if (invulnerableParams.mDurationInSec <= 0)
		{
			Debug.LogError("Duration cannot be less or equal to zero");
		}
		
		mEffectManager.Emit(EffectIds.LevelUp, false);
		DisplayText("Invulnerable!", new Color(1.0f, 1.0f, 0.0f, 1.0f), 0.0f);
		mInvulnerableEnabled = true;

		yield return new WaitForSeconds(invulnerableParams.mDurationInSec);
		mInvulnerableEnabled = false;		
		mEffectManager.Stop(EffectIds.LevelUp, false);
	}

	IEnumerator ApplyAttackDamageMultiplierBuff(BuffParams.AttackDamageMultiplier attackDamageMultiplierParams)
	{
		if (attackDamageMultiplierParams.mDurationInSec <= 0)
		{
			Debug.LogError("Duration cannot be less or equal to zero");
		}
		
		mEffectManager.Emit(EffectIds.LevelUp, false);
		DisplayText("Attack Damage " + attackDamageMultiplierParams.mMultiplierAmount.ToString() + "x!", new Color(1.0f, 1.0f, 0.0f, 1.0f), 0.0f);

		// The previous multiplier is restored at the end, so the value restored is whatever was in
		// place when this buff began.
		float currentAttackDamageMultiplier = mAttackDamageMultiplier;
		mAttackDamageMultiplier = attackDamageMultiplierParams.mMultiplierAmount;

		yield return new WaitForSeconds(attackDamageMultiplierParams.mDurationInSec);
		mAttackDamageMultiplier = currentAttackDamageMultiplier;
		mEffectManager.Stop(EffectIds.LevelUp, false);
	}

	IEnumerator ApplyUnlimitedSpecialsBuff(BuffParams.UnlimitedSpecials unlimitedSpecialsParams)
	{		
		if (unlimitedSpecialsParams.mDurationInSec <= 0)
		{
			Debug.LogError("Duration cannot be less or equal to zero");
		}

		mEffectManager.Emit(EffectIds.LevelUp, false);
		DisplayText("Unlimited Specials!", new Color(1.0f, 0f, 0.0f, 1.0f), 0.0f);
		mUnlimitedSpecials = true;
		yield return new WaitForSeconds(unlimitedSpecialsParams.mDurationInSec);	
		mUnlimitedSpecials = false;	
		mEffectManager.Stop(EffectIds.LevelUp, false);
	}
	
	/// <summary>
	/// Forty toggles 2/40 = 0.05 s apart make up the 2-second window. Each toggle writes _AlphaVal
	/// on every child renderer's shared materials that have it, alternating 0.3 and 1.0, starting
	/// at 0.3. The fortieth toggle writes 1.0, so she ends fully opaque.
	/// </summary>
	IEnumerator InvulnerableOnKnockdown()
	{
		mInvulnerableEnabled = true;

		int alphaToggleCount = 40;
		bool invisibleOn = true;
		float alphaToggleWaitInSec = 2.0f / alphaToggleCount;
		
		Renderer[] renderers = GetComponentsInChildren<Renderer>();

		for (int i = 0; i < alphaToggleCount; ++i)
		{
			for (int j = 0; j < renderers.Length; ++j)
			{
				foreach (Material material in renderers[j].sharedMaterials)
				{
					if (material != null && material.HasProperty("_AlphaVal"))
					{
						material.SetFloat("_AlphaVal", invisibleOn ? 0.3f : 1.0f);
					}
				}
			}

			invisibleOn = !invisibleOn;
			yield return new WaitForSeconds(alphaToggleWaitInSec);
		}
    	
		mInvulnerableEnabled = false;
	}
	
	/// <summary>
	/// Restarting the coroutine resets the freeze timer to the new duration rather than adding to
	/// it.
	/// </summary>
	void PetriFreezeMessage(float duration)
	{
		StopCoroutine("PetriFreeze");
		StartCoroutine("PetriFreeze", duration);
	}
	
	/// <summary>
	/// On timeout, the shatter effect and sound play only if the freeze is still active.
	/// StopPetriFreeze ends it early with the same feedback by clearing the flag and stopping this
	/// coroutine.
	/// </summary>
	IEnumerator PetriFreeze(float seconds)
	{
		mIsPetriFrozen = true;
		EffectManager.Emit(EffectIds.Frozen, true);
		
		yield return new WaitForSeconds(seconds);
		
		if (mIsPetriFrozen)
		{
		    mIsPetriFrozen = false;
		    EffectManager.Stop(EffectIds.Frozen, true);
		    EffectManager.Emit("PetriFrozenShatter", false);
		    PlaySound(SoundIds.PetriFreezeBreakOut);
		}
	}
	
	void StopPetriFreezeMessage()
	{
		StopPetriFreeze();
	}
	
	void StopPetriFreeze()
	{
		if (mIsPetriFrozen)
		{
			mIsPetriFrozen = false;				
			StopCoroutine("PetriFreeze");
			EffectManager.Stop(EffectIds.Frozen, true);
		    EffectManager.Emit("PetriFrozenShatter", false);
		    PlaySound(SoundIds.PetriFreezeBreakOut);
		}
	}
	
	/// <summary>
	/// The floor check comes first, so a push over a gap ends in the cliff fall instead of a wind
	/// walk. The stored force is the push scaled by deltaTime. A zero result is stored and nothing
	/// starts.
	/// </summary>
	void PushMessage(Vector3 force)
    {
        if (PushedOffFloorByWind())
        {
            return;
        }

		mWindForce = Time.deltaTime * force;
        if (mWindForce == Vector3.zero)
        {
            return;
        }

        if (ActionManager.IsExecutable(ActionManager.ActionIds.WalkInWind))
		{
            WalkInWindAction walkInWindAction = mActionManager.ActionList[ActionManager.ActionIds.WalkInWind] as WalkInWindAction;
			ActionManager.Execute(walkInWindAction);
		}
    }
    
    /// <summary>
    /// Starts CliffDeath directly, without the hazard count or the turn to face the wind that
    /// PushedOffFloorByWind applies.
    /// </summary>
    void FallMessage()
    {
        if (ActionManager.IsExecutable(ActionManager.ActionIds.CliffDeath))
        {
            CliffDeathAction CliffDeathAction = mActionManager.ActionList[ActionManager.ActionIds.CliffDeath] as CliffDeathAction;
            ActionManager.Execute(CliffDeathAction);
        }
	}
	#endregion
	
	/// <summary>
	/// Returns the first transform, among this object and its descendants, whose name equals
	/// mPelvisAttachPointName, or null if none matches.
	/// </summary>
	private Transform FindTransform(string mTransformName, Transform root)
	{
		Transform [] children = GetComponentsInChildren<Transform>();
		foreach(Transform transformChild in children)
		{
			if(transformChild.name.CompareTo(mPelvisAttachPointName) == 0)
			{
					return transformChild.transform;
			}
		}
		
		return null;	
	}
	
	/// <summary>
	/// Coroutines stop first, which ends buffs, blinking and freezes without their end steps, so
	/// their flags are cleared by hand below. IsDead is read before mDead is cleared. After a
	/// death, experience returns to the start values, the chapter kill count resets and mana
	/// empties. Otherwise mana comes back from characterStats, which Update keeps in step. Health
	/// always returns to the stats' MaxHealth.
	/// </summary>
	public void Reset()
	{
		StopAllCoroutines();
		
		if (mIsPetriFrozen)
		{
			mIsPetriFrozen = false;
			EffectManager.Stop(EffectIds.Frozen, true);
		}
		
		if (mActionManager != null)
		{
			mActionManager.Reset();
		}

        mCharStats = GetComponent<characterStats>();
        if (IsDead)
        {
			ResetExperience();
            Onslaught.Instance.ResetChapterKillCount(0);
            mMana = 0.0f;
        }
        else
        {
            mMana = mCharStats.Mana;
        }

		mHealth = mCharStats.MaxHealth;
		mAIEnabled = true;
        mTransformedExternally = false;
        mDead = false;
        mLifetime = 0.0f;
        mUnlimitedSpecials = false;
        mAttackDamageMultiplier = 1.0f;
        mInvulnerableEnabled = false;
		mWindForce = Vector3.zero;
    }

    public void PlaySpecialAnimation(string animation)
    {
        mActionManager.CurrentAction.PlaySpecialAnimation(animation);
    }
    
    /// <summary>
    /// Each id is also the index of its entry in Attacks. Entry 0 is kAttackDashForwardBranchWeakA
    /// and entry 25 is kAttackBladeSpinCombo, and kNumAttacks matches the 26 entries. kNone (-1)
    /// lies outside the array.
    /// </summary>
    public static class AttackIds
	{
        public static int kNone = -1;
		public static int kAttackDashForwardBranchWeakA = 0;
		public static int kAttackForwardBranchWeakA = 1;
		public static int kAttackForwardBranchWeakB = 2;
		public static int kAttackForwardBranchWeakC = 3;
		public static int kAttackForwardBranchWeakD = 4;
		public static int kAttackForwardBranchWeakE = 5;
		public static int kAttackForwardBranchWeakF = 6;
		public static int kAttackDashForwardBranchStrongA = 7;
		public static int kAttackDashForwardBranchStrongB = 8;
		public static int kAttackForwardBranchStrongA = 9;
		public static int kAttackForwardBranchStrongB = 10;
		public static int kAttackForwardBranchStrongB2 = 11;
		public static int kAttackForwardBranchStrongC = 12;
		public static int kAttackForwardBranchStrongC2 = 13;
		public static int kAttackForwardBranchStrongC3 = 14;
		public static int kAttackForwardBranchStrongD = 15;
		public static int kAttackForwardBranchStrongE = 16;
		public static int kAttackForwardBranchStrongFinishA = 17;
		public static int kAttackForwardBranchStrongFinishB = 18;
		public static int kAttackForwardBranchStrongHeavyA = 19;
		public static int kAttackForwardBranchStrongHeavyB = 20;
		public static int kAttackForwardBranchStrongHeavyBFinish = 21;
		public static int kAttackForwardBranchStrongHeavyC = 22;
		public static int kAttack360 = 23;
		public static int kAttackBladeSpin = 24;
		public static int kAttackBladeSpinCombo = 25;
		
		public static int kNumAttacks = 26;
	};
	
	/// <summary>
	/// Animation names used by attacks, specials and the other actions. Some names are shared:
	/// HitWeakBackward and HitMediumBackward name the same animation, as do SpecialFire and
	/// SpecialDragon.
	/// </summary>
	public static class AnimationIds
	{
		public const string AttackDashForwardBranchWeakA = "ATTACK_DASH_FORWARD_BRANCH_WEAK_A";
		public const string AttackForwardBranchWeakA = "ATTACK_FORWARD_BRANCH_WEAK_A";
		public const string AttackForwardBranchWeakB = "ATTACK_FORWARD_BRANCH_WEAK_B";
		public const string AttackForwardBranchWeakC = "ATTACK_FORWARD_BRANCH_WEAK_C";
		public const string AttackForwardBranchWeakD = "ATTACK_FORWARD_BRANCH_WEAK_D";
		public const string AttackForwardBranchWeakE = "ATTACK_FORWARD_BRANCH_WEAK_E";
		public const string AttackForwardBranchWeakF = "ATTACK_FORWARD_BRANCH_WEAK_F";
		public const string AttackDashForwardBranchStrongA = "ATTACK_DASH_FORWARD_BRANCH_STRONG_A";
		public const string AttackDashForwardBranchStrongB = "ATTACK_DASH_FORWARD_BRANCH_STRONG_B";
		public const string AttackForwardBranchStrongA = "ATTACK_FORWARD_BRANCH_STRONG_A";
		public const string AttackForwardBranchStrongB = "ATTACK_FORWARD_BRANCH_STRONG_B";
		public const string AttackForwardBranchStrongB2 = "ATTACK_FORWARD_BRANCH_STRONG_B2";
		public const string AttackForwardBranchStrongC = "ATTACK_FORWARD_BRANCH_STRONG_C";
		public const string AttackForwardBranchStrongC2 = "ATTACK_FORWARD_BRANCH_STRONG_C2";
		public const string AttackForwardBranchStrongC3 = "ATTACK_FORWARD_BRANCH_STRONG_C3";
		public const string AttackForwardBranchStrongD = "ATTACK_FORWARD_BRANCH_STRONG_D";
		public const string AttackForwardBranchStrongE = "ATTACK_FORWARD_BRANCH_STRONG_E";
		public const string AttackForwardBranchStrongFinishA = "ATTACK_FORWARD_BRANCH_STRONG_FINISH_A";
		public const string AttackForwardBranchStrongFinishB = "ATTACK_FORWARD_BRANCH_STRONG_FINISH_B";
		public const string AttackForwardBranchStrongHeavyA = "ATTACK_FORWARD_BRANCH_HEAVY_A";
		public const string AttackForwardBranchStrongHeavyB = "ATTACK_FORWARD_BRANCH_HEAVY_B";
		public const string AttackForwardBranchStrongHeavyBFinish = "ATTACK_FORWARD_BRANCH_HEAVY_B_FINISH";
		public const string AttackForwardBranchStrongHeavyC = "ATTACK_FORWARD_BRANCH_HEAVY_C";
		public const string Attack360 = "ATTACK_360";
		public const string AttackBladeSpin = "ATTACK_BLADE_SPIN";
		public const string AttackBladeSpinCombo = "ATTACK_BLADE_SPIN_COMBO";

		public const string Death = "DEATH";

		public const string Stun = "TAKEDAMAGE";

		public const string HitWeak = "TAKEDAMAGE_WEAK";
		public const string HitWeakLeft = "TAKEDAMAGE_WEAK_LEFT";
		public const string HitWeakRight = "TAKEDAMAGE_WEAK_RIGHT";
		public const string HitWeakBackward = "TAKEDAMAGE_MED_BEHIND";
		
		public const string HitMedium = "TAKEDAMAGE_MED";
		public const string HitMediumLeft = "TAKEDAMAGE_MED_LEFT";
		public const string HitMediumRight = "TAKEDAMAGE_MED_RIGHT";
		public const string HitMediumBackward = "TAKEDAMAGE_MED_BEHIND";
		
		public const string KnockDown = "KNOCKDOWN";
		public const string KnockDownGetUp = "KNOCKDOWN_GETUP";
        public const string KnockdownRecover = "KNOCKDOWN_RECOVER";

		public const string Idle = "IDLE";
		public const string IdleSwordTwirl = "IDLE_SWORD_TWIRL";

		public const string Run = "RUN";
		public const string Run2 = "RUN2";
		public const string RunFast = "RUN_FAST";
		public const string StrafeLeft = "WALK_LEFT";
		public const string StrafeLeft2 = "WALK_LEFT2";
		public const string StrafeRight = "WALK_RIGHT";
		public const string StrafeRight2 = "WALK_RIGHT2";
		public const string WalkBack = "WALK_BACK";
		public const string Walk = "WALK";
		public const string SkidoutLeft = "SKIDOUT_LEFT";
		public const string SkidoutRight = "SKIDOUT_RIGHT";

		public const string SpecialBladeStorm = "BLADESTORM";
		public const string SpecialFire = "CALLDRAGON_NEW";
		public const string SpecialLightningChain = "CHAIN_LIGHTNING";
		public const string SpecialEchoWake = "ECHO_WAKE";
		public const string SpecialPetriFreeze = "PETRI_FREEZE";
		public const string SpecialDragon = "CALLDRAGON_NEW";
        
        public const string EvadeForward = "EVADE_FORWARD_2";
		public const string EvadeBackward = "EVADE_BACKWARD_2";
		public const string EvadeLeft = "EVADE_LEFT_2";
		public const string EvadeRight = "EVADE_RIGHT_2";

		//Shadow bishop specific animations
		public const string ShadowBishopHandIdle = "SHADOW_BISHOP_HAND_IDLE";
		public const string ShadowBishopHandHitReaction = "SHADOW_BISHOP_HAND_HIT_REACTION";

        public const string CliffDeath = "CLIFF_DEATH";
        public const string WalkInWind = "WALK_AGAINST_WIND";
        public const string WindPushDown = "WIND_PUSH_DOWN";
	};
	
	/// <summary>
	/// Effect names passed to EffectManager. The four buff ids and LevelUp are the same name, which
	/// is the one the buff coroutines emit and stop. ElectricityHit and Burning match the literals
	/// that DamageMessage emits.
	/// </summary>
	public static class EffectIds
	{
		public const string BladeStorm = "BladeStormParticle";
		public const string FireRing = "FireRing_Particles";
		public const string LightningChain = "LightningChain";
		public const string EchoWake = "EchoWake";
		public const string PetriFreeze = "PetriFreeze";
		public const string SummonDragon = "Dragon";
		
		public const string ElectricityHit = "Shocked";
		public const string Burning = "Burning";
		public const string Frozen = "PetriFrozen";
		
		public const string LevelUp = "LevelUp";

		public const string HealthBuff = "LevelUp";
		public const string InvulnerableBuff = "LevelUp";
		public const string AttackDamageBuff = "LevelUp";
        public const string UnlimitedSpecialsBuff = "LevelUp";
		
		public const string HitReaction = "HitReaction";
	}
	
	/// <summary>
	/// ManaBoost and HealthBoost name the same sound. LevelUp matches the literal that
	/// PickupInventory plays.
	/// </summary>
	public static class SoundIds
	{
		public const string BladeStorm = "sfx_bladestorm";
		public const string FireRing = "sfx_ringoffire";
		public const string LightningChain = "sfx_ChainSpark_Fire";
		public const string EchoWake = "sfx_amira_echowake";
		public const string PetriFreeze = "sfx_petri_freeze";
		public const string PetriFreezeBreakOut = "sfx_petri_freeze_break_out";

		public const string ManaBoost = "sfx_healthboost";
		public const string HealthBoost = "sfx_healthboost";

		public const string InventoryKey1 = "sfx_pickupkey_1";
		public const string InventoryKey2 = "sfx_pickupkey_2";
		public const string InventoryKey3 = "sfx_pickupkey_3";
		public const string InventoryKey4 = "sfx_pickupkey_4";
		public const string LevelUp = "sfx_levelup";
	}
	
	/// <summary>
	/// Hierarchy paths below the character root. CameraAttach is the name that
	/// GetCameraAttachableTransform looks for.
	/// </summary>
	public static class BoneNames
	{
		public const string CameraAttach = "A:PelvisCamAttach";
        
		public const string RigRoot = "A:Dummy_Compensator/A:CATRigHub001_A";
		
		public const string LeftAnkle = "A:Dummy_Compensator/A:CATRigHub001_A/A:CATRigLLeg1_A/A:CATRigLLeg2_A/A:CATRigLLegAnkle_A";
		public const string RightAnkle = "A:Dummy_Compensator/A:CATRigHub001_A/A:CATRigRLeg1_A/A:CATRigRLeg2_A/A:CATRigRLegAnkle_A";
		
		public const string WeaponAttach = "A:Dummy_Compensator/A:CATRigHub001_A/A:CATRigSpineCATRigSpine1_A/A:CATRigSpine2_A/A:CATRigSpine3_A/A:CATRigRArmCollarbone_A/A:CATRigRArm1_A/A:CATRigRArm2_A/A:CATRigRArmPalm_A/A:Attach_Weapon";
	}
	
	/// <summary>
	/// Produced by FromToDirectionType and stored on the stun action.
	/// </summary>
	public enum eDirectionType
	{
		kForward = 0,
		kLeft = 1,
		kRight = 2,
		kReverse = 3
	};
	
	public enum eMoveType
	{
		kWalk = 0,
		kFastWalk,
		kRun,
		kWalkInWind
	};
	
	public enum eStrafeType
	{
		kLeftStrafe = 0,
		kRightStrafe
	};
	
	/// <summary>
	/// Selects which damage roll UpdateAttackDamage and WeaponDamageMessage use.
	/// </summary>
	public enum eAttackType
	{
		kWeakAttack = 0,
		kStrongAttack
	};
	
	public enum eAttackDirectionType
	{
		kUpAttack = 0,
		kDownAttack,
		kLeftAttack,
		kRightAttack,
		kFrontAttack,
		kBackAttack
	};
	
	public enum eSubAttackType
	{
		kGroundAttack = 0,
		kAerialAttack
	};
	
	/// <summary>
	/// Fixed description of one attack, set once in the constructor and read only through its
	/// properties.
	/// </summary>
	public class Attack
	{
		// ------------   properties  ---------------
		public int Id { get { return mId; } }
		public string AnimationId { get { return mAnimationId; } }
		public eAttackType Type { get { return mType; } }
		public eSubAttackType SubType { get { return mSubType; } }
		public eAttackDirectionType DirectionType { get { return mDirectionType; } }
		
		// ------------  constructor  --------------
		public Attack(int id, string animationId, eAttackType type, eSubAttackType subType, eAttackDirectionType directionType)
		{
			mId = id;
			mAnimationId = animationId;
			mType = type;
			mSubType = subType;
			mDirectionType = directionType;
		}
		
		// ------------  variables  ---------------
		private int mId;
		private string mAnimationId;
		private eAttackType mType;
		private eSubAttackType mSubType;
		private eAttackDirectionType mDirectionType;
	};
	
	public enum eSpecialAbilityType
	{
		kBladeStorm = 0,
		kFireRing,
		kLightningChain,
		kEchoWake,
		kPetriFreeze,
		kDragon
	};

	/// <summary>
	/// A value type held in a field, so OnCheckPointSave writes into the field itself rather than
	/// into a copy.
	/// </summary>
	private struct CheckPointData
	{
		public float mHealth;
        public float mExperience;
		public int mCurrLevel;
        public float mExperienceNextLvl;
		public Vector3 mPosition;
		public Quaternion mRotation;
		public bool mSaved;
	}
	
	/// <summary>
	/// With a saved snapshot, her stats return to it, except that health is refilled after a death
	/// or at a boss checkpoint and mana always starts empty. The restored level and experience are
	/// also written into the save slot. Without a snapshot, this falls back to Reset. Either way
	/// she is then moved to the checkpoint, unless the dragon mini game is active.
	/// </summary>
	public void OnCheckPointRestore()
	{
		checkPoint activeCheckPoint = Onslaught.Instance.ActiveChapter.CheckPointManager.ActiveCheckPoint;
		
		if (mCheckPointData.mSaved)
		{
			mHealth = (mDead || activeCheckPoint.IsBossBattle) ? kMaxHealth : mCheckPointData.mHealth;
			mMana = 0.0f;
            mCurrLevel = mCheckPointData.mCurrLevel;
		    mExperience = mCheckPointData.mExperience;
		    mExperienceNextLvl = mCheckPointData.mExperienceNextLvl;

			mUnlimitedSpecials = false;
            mAttackDamageMultiplier = 1.0f;
			mInvulnerableEnabled = false;
			mDead = false;

			if (mActionManager != null)
			{
				mActionManager.Reset();
			}
			
			characterStats characterStatsInfo = GetComponent<characterStats>();
			
			if(characterStatsInfo)
			{
                characterStatsInfo.Experience = (int) mExperience;

                if (mCurrLevel > 1)
                {
                    characterStatsInfo.MinExperience = (int)Onslaught.Instance.GetLevelUpValueForNextLevel(mCurrLevel - 1);
                }
                else
                {
                    characterStatsInfo.MinExperience = 0;
                }

                characterStatsInfo.MaxExperience = (int)Onslaught.Instance.GetLevelUpValueForNextLevel(mCurrLevel);
			}
			
			LoadSavePersistentData mPersistentData = Onslaught.Instance.PersistentData;
			
			if(mPersistentData != null)
			{
				int saveSlot = Onslaught.Instance.Options.SaveSlot;
				
				if(mPersistentData.mCharacters != null && mPersistentData.mCharacters[saveSlot] != null)
				{
					mPersistentData.mCharacters[saveSlot].mExperience = (int)mExperience;
					mPersistentData.mCharacters[saveSlot].mLevel = mCurrLevel;
				}
				else
				{
					Debug.LogWarning("Character data not found!");
				}
			}
			
			// Running buffs, blinking and freezes are cut off here. The freeze flag and effect are
			// cleared by hand because the coroutine's own end step will not run.
			StopAllCoroutines();
			
			if (mIsPetriFrozen)
			{
				mIsPetriFrozen = false;
				EffectManager.Stop(EffectIds.Frozen, true);
			}
		}
		else
		{
			Reset();
		}
		
		// The controller is disabled around the teleport so that the direct transform assignment
		// is not overridden by the controller's own position.
		CharacterController.enabled = false;
		if (!Onslaught.Instance.ActiveChapter.IsDragonMiniGame)
		{
			mTransform.position = activeCheckPoint.transform.position;
			mTransform.rotation = activeCheckPoint.transform.rotation;
		}
		
		CharacterController.enabled = true;

		mWindForce = Vector3.zero;
		
		Onslaught.Instance.ResetBeastCount();
	}

	/// <summary>
	/// Saves health, level and experience only. Mana and buff state are not saved, and restore
	/// resets them.
	/// </summary>
	public void OnCheckPointSave()
	{
		mCheckPointData.mSaved = true;
		
		mCheckPointData.mHealth = mHealth;
		mCheckPointData.mCurrLevel = mCurrLevel;
	    mCheckPointData.mExperience = mExperience;
	    mCheckPointData.mExperienceNextLvl = mExperienceNextLvl;
	}

    /// <summary>
    /// Experience returns to the lower of the start value recorded in Start and the slot's saved
    /// value, or to the start value when there is no save data. Level and the min/max bounds are
    /// then rebuilt with the same cap rule as Start. The results are written back to the save slot
    /// and become the new start values.
    /// </summary>
    public void ResetExperience()
    {
        LoadSavePersistentData mPersistentData = Onslaught.Instance.PersistentData;
        int saveSlot = Onslaught.Instance.Options.SaveSlot;

        if (mPersistentData != null && mPersistentData.mCharacters != null && mPersistentData.mCharacters[saveSlot] != null)
        {
            mCharStats.Experience = (Onslaught.Instance.Options.StartExperience > mPersistentData.mCharacters[saveSlot].mExperience) ? mPersistentData.mCharacters[saveSlot].mExperience : Onslaught.Instance.Options.StartExperience;
        }
        else
        {
            mCharStats.Experience = Onslaught.Instance.Options.StartExperience;
        }

        mExperience = mCharStats.Experience;
        int characterLvlMax = mLevelMaxInfo.mLevelMax;
        float characterMaxExperience = Onslaught.Instance.GetLevelUpValueForNextLevel(characterLvlMax - 1);

        if (mExperience < characterMaxExperience)
        {
            //sets level based on character's experience
            mCurrLevel = Onslaught.Instance.GetLevelFromExperience(mCharStats);
        }
        else
        {
            mCurrLevel = characterLvlMax;
            mCharStats.Experience = (int)characterMaxExperience;
            mExperience = characterMaxExperience;
        }

        mCharStats.MaxExperience = (int)Onslaught.Instance.GetLevelUpValueForNextLevel(mCurrLevel);

        if (mCurrLevel > 1)
        {
            mCharStats.MinExperience = (int)Onslaught.Instance.GetLevelUpValueForNextLevel(mCurrLevel - 1);
        }
        else
        {
            mCharStats.MinExperience = 0;
        }
        
		if (mPersistentData != null && mPersistentData.mCharacters != null && mPersistentData.mCharacters[saveSlot] != null)
        {
			mPersistentData.mCharacters[saveSlot].mExperience = (int)mExperience;
			mPersistentData.mCharacters[saveSlot].mLevel = mCurrLevel;
        }

        Onslaught.Instance.Options.StartExperience = mCharStats.Experience;
        Onslaught.Instance.Options.StartMinExperience = mCharStats.MinExperience;
        Onslaught.Instance.Options.StartMaxExperience = mCharStats.MaxExperience;

        mExperienceNextLvl = Onslaught.Instance.GetLevelUpValueForNextLevel(mCurrLevel);
    }
}
