using UnityEngine;
using System.Collections.Generic;



/// <summary>
/// Turret that aims its head at requested targets, picks an attack clip, configures the fireball or
/// dud, and destroys splash effects after a set time.
/// </summary>
public class dragonTurretController : MonoBehaviour, IMustReset
{
    // animation ids
    private static class AnimationIds
    {
        /// <summary>
        /// All three fire ids hold the same value, so every branch of the side test in
        /// RequestAttack plays the same clip.
        /// </summary>
        public const string Idle = "IDLE";
        public const string AttackFire = "ATTACKFIRE";
        public const string AttackFireRight = "ATTACKFIRE";
        public const string AttackFireLeft = "ATTACKFIRE";
        
        public const string AttackNoAmmo = "ATTACK_NO_AMMO";
        public const string TakeDamage = "TAKEDAMAGE";
    };

    // Since dragon head is a jointed rig, we need to know the name of the nose so the fireball
    // Can be attached to it.
    public const string mNoseBoneName = "DM:Compensator/DM:Root/DM:Pelvis/DM:Back1/DM:Back2/DM:Scapula/DM:Neck1/DM:Neck2/DM:Neck3/DM:Neck4/DM:Neck5/DM:Head/DM:Fire";

    // Animation controller property
    private AnimationController mTurretAnimation;
    // Fire ball prefab
    private GameObject mFireBallGo;
    // Fire ball controller
    private DragonFireballController mFireBallController;
    // Where to spawn from
    private Transform mFireBallAttachPoint;
    // Where to target
    protected Vector3 mTargetPosition = new Vector3(0.0f, 0.0f, 0.0f);

    // Head look controller
    private HeadLookController mHeadLookController;

    // true if attack request is pending
    private bool mPendingAttack;

    // true if the fire ball has been spawned
    private bool mFireBallSpawned;

    // A little debugging
    public bool mDebug = false;
    
    // Resource manager of the associated chapter.
    protected OnslaughtResourceManager mResourceManager;

    // Region game object
    protected GameObject mRegionGo;

    // The number of degrees left from fully left that the attack
    // Should be considered a left attack
    private float mLeftCutoff = 3.0f;
    // The number of degrees right from fully right that the attack
    // Should be considered a right attack
    private float mRightCutoff = -3.0f;

    // Actual parameters
    private float mFireballSpeed = 25.0f;
    /// <summary>
    /// Start replaces these defaults with the dragon mini game settings. They remain in effect only
    /// if AI is enabled through EnableAI without Start running while enabled.
    /// </summary>
    private float mFireballDestruct = 3.0f;
    private float mFireballDamage = 100.0f;
    private float mDudSpeed = 25.0f;
    private float mDudDestruct = 3.0f;
    private float mSplashDestructTime = 0.5f;

    // lists to keep track of active splash objects in the scene
    private const int mMaxSplashObjects = 10;
    /// <summary>
    /// Parallel lists: index i in both refers to the same splash, so entries must always be added
    /// and removed together.
    /// </summary>
    private List<GameObject> mSplashObjects = new List<GameObject>(mMaxSplashObjects);
    private List<float> mSplashStartTimes = new List<float>(mMaxSplashObjects);
    
    // Animation events
    public void OnAnimationEnd(string animationId)
    {
        // Any clip ending, attack or not, returns the turret to idle.
        if (mAIEnabled)
            PlayIdle();
    }

    // A Solo Dragon doesn't use the sequencer to turn on.
    // This is basically Activate/Awake split up, but easier to read
    public void Activate()
    {
        // Enable AI;
        mAIEnabled = true;
        // Awake disabled AI, so Unity's own Start returned early. This call performs the real
        // setup. Calling Activate again reruns Reset and reloads the settings.
        Start();
    }

    // Go back to the original state.
    public void Deactivate()
    {
        // AI and the tracked splashes are left as they are. Update stops while inactive, so splash
        // timers pause as well.
        gameObject.SetActive(false);
    }

    void Awake()
    {
        DisableAI();
    }
#region IMustReset implemetation
    /// <summary>
    /// Reset this instance to its starting state.
    /// </summary>
    public void Reset()
    {
        // Clear fireball and exhaust splashes
        for (int i = 0; i < mSplashObjects.Count; ++i)
            Destroy(mSplashObjects[i]);
        mSplashObjects.Clear();
        mSplashStartTimes.Clear();

        // Grab the animation controller
        this.mTurretAnimation = gameObject.GetComponentInChildren<AnimationController>();
        // Throws if no AnimationController exists among the children.
        this.mTurretAnimation.mOnAnimationEndCallback = OnAnimationEnd;

        // Set default idle
        if (mAIEnabled)
            mTurretAnimation.Play(AnimationIds.Idle, WrapMode.ClampForever, /*PlaybackSpeed*/ 1.0f, /*blendTime*/ 0.0f);

        // Get the dragons jointed rig
        Transform rigRoot = Onslaught.Instance.ActiveChapter.DragonTurret.transform.GetChild(0);
        // The rig comes from the chapter's DragonTurret, not from this object, and must be its
        // first child.
        if (rigRoot == null)
            Debug.LogError("Couldn't find dragon's rig");
        else
        {
            // Find the Dragon's Nose
            this.mFireBallAttachPoint = rigRoot.Find(mNoseBoneName);
            if (mFireBallAttachPoint == null)
                Debug.Log("Couldn't find dragon's Nose");
        }

        this.mFireBallSpawned = false;
        this.mPendingAttack = false;

        // Grab the Head Look Controller
        this.mHeadLookController = gameObject.GetComponentInChildren<HeadLookController>();
        if (mHeadLookController == null)
            Debug.LogError("Dragon's HeadLookController not found! IK will not work!");
    }

#endregion

    // Accessor to get and set the animation controller
    public AnimationController TurretAnimation
    {
        get { return mTurretAnimation; }
        set { mTurretAnimation = value; }
    }

    public Vector3 Position
    {
        get {
            return gameObject.transform.position;
        }
        set {
            gameObject.transform.position = value;
        }
    }

    public Quaternion Rotation
    {
        get
        {
            return gameObject.transform.rotation;
        }
        set
        {
            gameObject.transform.rotation = value;
        }
    }

    // Get/Set the fireball animation
    public GameObject Fireball
    {
        get { return mFireBallGo; }
        set { mFireBallGo = value; }
    }

    // Get a pointer to the nose
    public Transform FireballAttachPoint
    {
        get { return mFireBallAttachPoint; }
    }

    // Get the targeted position
    public Vector3 TargetPosition
    {
        get { return mTargetPosition; }
    }

    public bool FireballSpawned
    {
        get { return mFireBallSpawned; }
        set { mFireBallSpawned = value; }
    }

    public bool PendingAttack
    {
        get { return mPendingAttack; }
        set { mPendingAttack = value; }
    }

    /// <summary>
    /// Returns true only when a new attack starts. mPendingAttack clears only through SpawnFireBall,
    /// Reset or the setter, so until then every request just retargets the head.
    /// </summary>
    public bool RequestAttack(Vector3 location, bool exhausted)
    {
        // If we have already requested one, just ignore for now
        // and track the latest request with the head look control.
        if (mAIEnabled == false)
            return false;

        if (mPendingAttack)
        {
            // Target new requested location with the head - look control.
            if (mHeadLookController != null)
                mHeadLookController.Target = location;
            return false;
        }

        mPendingAttack = true;

        // Basically, if we're exhausted, we want to play the
        // Attack anim that fires a dud fire ball
        if (exhausted)
        {
            // A dud leaves mTargetPosition at the last real target.
            mTurretAnimation.CrossFade(AnimationIds.AttackNoAmmo, WrapMode.ClampForever, /*PlaybackSpeed*/ 1.0f, /*blendTime*/ 0.0f);

            // Target some position with the head look controller,  it should be a bit "behind" the requested location
            if (mHeadLookController != null)
                mHeadLookController.Target = location;
        }
        else
        {
            mTargetPosition = location;

            // Otherwise, get the cross
            Vector3 targetDir = location - transform.position;
            // crossed.y equals the target's sideways offset in world units, since forward has unit
            // length. It grows with distance, so the ±3 cutoffs compare distances, not angles. For
            // example, forward (0,0,1) and targetDir (-5,0,10) give y = 5: a left attack above the
            // cutoff.
            Vector3 crossed = Vector3.Cross(targetDir, transform.forward);

            // Which direction is the player relative to us?
            bool isLeftAttack = (crossed.y > 0) ? true : false;

            if (isLeftAttack)
            {
                if (crossed.y > mLeftCutoff)
                {
                    mTurretAnimation.CrossFade(AnimationIds.AttackFireLeft, WrapMode.ClampForever, /*PlaybackSpeed*/ 1.0f, /*blendTime*/ 0.0f);
                }
                else
                {
                    mTurretAnimation.CrossFade(AnimationIds.AttackFire, WrapMode.ClampForever,1.0f,0.0f);
                }
            }
            else
            {
                if (crossed.y < mRightCutoff)
                {
                    mTurretAnimation.CrossFade(AnimationIds.AttackFireRight, WrapMode.ClampForever, /*PlaybackSpeed*/ 1.0f, /*blendTime*/ 0.0f);
                }
                else
                {
                    mTurretAnimation.CrossFade(AnimationIds.AttackFire, WrapMode.ClampForever, 1.0f, 0.0f);
                }
            }

            // Target some position with the head look controller,  it should be a bit "behind" the requested location
            if (mHeadLookController != null)
                mHeadLookController.Target = location;
        }

        return true;
    }

	// Use this for initialization
	void Start () {
        // Returns early when Unity calls this right after Awake. See Activate.
        if (mAIEnabled == false)
            return;

        Reset();

        // Get the resource manager
        mResourceManager = Onslaught.Instance.ResourceManager;
        if (mResourceManager == null)
        {
            Debug.LogError("Resource Manager not found! Dragon fireballs will not trigger!");
        }

        // Get the region
        mRegionGo = GameObject.FindWithTag("Region");
        // FindWithTag returns a single tagged object. Splashes are parented under it.
        if (mRegionGo == null)
        {
            Debug.LogError("Region Game Object not found! Dragon fireballs will not trigger!");
        }

        // Fetch dragon mini game parameters
        DragonMiniGameInfo dragonMiniGameInfo = Onslaught.Instance.GameSettings.GetDragonMiniGameInfo();
        this.mFireballSpeed = dragonMiniGameInfo.mFireballSpeed;
        this.mFireballDestruct = dragonMiniGameInfo.mFireballDestructTime;
        this.mFireballDamage = dragonMiniGameInfo.mFireballDamage;
        this.mDudSpeed = dragonMiniGameInfo.mDudSpeed;
        this.mDudDestruct = dragonMiniGameInfo.mDudDestructTime;
        this.mSplashDestructTime = dragonMiniGameInfo.mSplashDestructTime;
    }
	
	// Update is called once per frame
	void Update () {
        // Update the splash objects
        for (int i = mSplashObjects.Count - 1; i >= 0; --i)
        {
            // Iterating backward keeps indices valid across RemoveAt. Age is measured with
            // Time.time, so it pauses with the time scale.
            if (mSplashObjects[i] != null && Time.time - mSplashStartTimes[i] >= mSplashDestructTime)
            {
                Destroy(mSplashObjects[i]);
                mSplashObjects.RemoveAt(i);
                mSplashStartTimes.RemoveAt(i);
            }
        }
	}

    // FixedUpdate
    void FixedUpdate()
    {
    }

    // Spawn the fireball
    public void SpawnFireBall(string objectName, Vector3 direction)
    {
        if (mAIEnabled == false)
            return;

        // Both flags below are set even when no fireball object is assigned or the name is
        // unknown, so the pending attack always clears. The dud branch leaves DamageAmount at
        // whatever it was before.
        if (mFireBallGo != null)
        {
            // Setup the actual fireball or the damaged fireball
            switch (objectName) {
                case "DragonFireball":
                    // Configures the existing fireball object rather than creating one. It must
                    // carry a DragonFireballController.
                    mFireBallController = mFireBallGo.GetComponent<DragonFireballController>();
                    mFireBallController.Direction = direction;
                    mFireBallController.Speed = mFireballSpeed;
                    mFireBallController.DamageAmount = mFireballDamage;
                    mFireBallController.SelfDestructTime = mFireballDestruct;
                    mFireBallController.Dud = false;
                    break;

                case "DragonFireballExhaust":
                    mFireBallController = mFireBallGo.GetComponent<DragonFireballController>();
                    mFireBallController.Direction = direction;
                    mFireBallController.Speed = mDudSpeed;
                    mFireBallController.Dud = true;
                    mFireBallController.SelfDestructTime = mDudDestruct;
                    break;

                default:
                    Debug.LogError("Trying to spawn unknown fireball type " + objectName);
                    break;
            }
        }

        // Flag that we have spawned the fireball from the turret
        mFireBallSpawned = true;

        // Flag that we are no longer pending an attack.
        mPendingAttack = false;
    }
    /// <summary>
    /// Needs both the resource manager and the region. Once ten splashes are tracked, a new one is
    /// still created but is not tracked, so this class never destroys it.
    /// </summary>
    public void SpawnSplashObject(Transform trans)
    {
        if (mAIEnabled == false)
            return;

        if (mResourceManager != null && mRegionGo != null)
        {
            // The result is null when the instantiated object is not a GameObject.
            GameObject splash = mResourceManager.InstantiateGameObject("DragonFireballSplash", trans.position, trans.rotation, mRegionGo.transform) as GameObject;
            if (splash != null && mSplashObjects.Count < mMaxSplashObjects)
            {
                mSplashObjects.Add(splash);
                mSplashStartTimes.Add(Time.time);
            }
            else
            {
                Debug.LogError("Either too many DragonFireballSplash objects or one returned NULL! Count = " + mSplashObjects.Count.ToString());
            }
        }
    }

    // play idle
    public void PlayIdle()
    {
        if (mAIEnabled == false)
            return;

        // Idle loops here, while Reset and EnableAI play it with ClampForever.
        mTurretAnimation.CrossFade(AnimationIds.Idle, /*WrapMode*/ WrapMode.Loop, /*PlaybackSpeed*/ 1.0f, /*blendTime*/ 0.0f);
        if (mTurretAnimation.IsPlaying() == false)
            Debug.LogError("Animation PlayIdle on DragonTurret returned false!");

        // Send dragon's head back to default position.
        if (mHeadLookController != null)
            mHeadLookController.Target = Vector3.zero;
    }

    /// <summary>
    /// Enables the dragon's AI and starts playing the Idle animation.
    /// </summary>
    public void EnableAI()
    {
        mAIEnabled = true;

        // Unity's bool conversion is false when the controller is unassigned, so EnableAI before
        // Reset plays nothing.
        if (mTurretAnimation)
            mTurretAnimation.Play(AnimationIds.Idle, WrapMode.ClampForever, /*PlaybackSpeed*/ 1.0f, /*blendTime*/ 0.0f);
    }

    /// <summary>
    /// Disables the dragon's AI.
    /// </summary>
    public void DisableAI()
    {
        // Only gates later calls. A running animation or pending attack is left as it is.
        mAIEnabled = false;
    }

    /// <summary>
    /// If false, attack requests, spawning and the animation event methods are ignored.
    /// </summary>
    private bool mAIEnabled;
}
