/*
 * Runs a timed hammer trap that, once activated, waits startDelay and then loops: it waits
 * raiseDelay, plays the raise clip until it ends, waits holdTime, plays the drop clip until it
 * ends, then takes the next hold time from enableDisableSequence. The phase is driven by
 * mIsStarted, mIsRaised and mCurrTime, and mStartRaise and mStartDrop stop a clip from being
 * restarted every frame. A Player-tagged collider or a CharacterController entering the trigger is
 * sent a DamageMessage through Crush. Activate turns the trap on, Deactivate resets it to off, and
 * the checkpoint methods save and restore only the activation flag.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class HammerController : MonoBehaviour, IActivateable, ICheckPointSupport
{
    public float   startDelay  = 0.15f;
    public float   raiseDelay  = 0.15f;
    /// <summary>
    /// Hold before the first drop. After each drop ends it is replaced by the next value from
    /// enableDisableSequence.
    /// </summary>
    private float  holdTime = 0.033333335f;
    /// <summary>
    /// Hold times used in order, wrapping to the start. NextInSequence indexes it directly, so it
    /// needs at least one entry by the time the first drop finishes.
    /// </summary>
    public float[] enableDisableSequence;
    private int    enableDisableIndex = 0;
    private bool   mIsRaised    = false;
    private bool   mIsStarted   = false;
    private bool   mIsActivated = false;
    private bool   mWallDisabled = false;
    private bool   mRaisedAudio = false;
    private bool   mDroppedAudio = false;
    private Vector3 mStartPos = Vector3.zero;
    private Vector3 mCurrPos = Vector3.zero;
    float mCurrTime = 0.0f;
    const float mkPlayerHeight = 1.8f;

    private AudioManager      mAudioManager  = null;
    private AnimationController mAnimation = null;    // animation on the hammer

	/// <summary>
	/// Set when the raise clip has been started in the current phase, so Play runs once per phase
	/// rather than every frame.
	/// </summary>
	bool mStartRaise = false;
	bool mStartDrop  = false;

    private struct AnimationIds
    {
        public const string Raise = "C5_R1_Hammer_Up";
        public const string Drop = "C5_R1_Hammer_Down";
    }

    private CheckPointData mCheckPointData;
    private struct CheckPointData
    {
        public bool mbIsActivated;
        public bool mSaved;
    }

    void Awake()
    {
        // The AudioManager is looked up on the parent object, not on the hammer itself.
        GameObject pApe = this.gameObject.transform.parent.gameObject;
        if (pApe != null)
        {
            mAudioManager = pApe.GetComponent<AudioManager>();
        }

        mAnimation = this.gameObject.GetComponent<AnimationController>();
        if (mAnimation == null)
        {
            Debug.LogWarning("Animation component missing from Hammer!");
        }
        else
        {
            // The rest position is read from the animation object's parent, and Reset later moves
            // this object to it.
            Transform pAniObj = mAnimation.transform.parent;
            mStartPos = pAniObj.position;
            mCurrPos = mStartPos;
        }
    }

    public void Start ()
    {
        mIsStarted   = false;
        mIsActivated = false;
    }

    public void Reset(bool bIsActivated = false)
    {
        mIsStarted = false;
        mIsActivated = bIsActivated;
        this.gameObject.transform.position = mStartPos;
        mCurrPos = mStartPos;
    }

    public void Update()
    {
        if (mIsActivated == false)  // if trap not been activate, then skip updates
        {
            return;
        }

        //
        // Hammer animation
        //
        if (mIsStarted)
        {
            if (mIsRaised == false)
            {
                // Counts time since the drop ended, or since the raise clip started once
                // mStartRaise is set.
                mCurrTime += Time.deltaTime;

                if (mCurrTime > raiseDelay)
                {
                    if (mIsRaised == false && mAnimation != null)
                    {
                        if (mStartRaise == false)
                        {
                            // mCurrTime is zeroed when the clip starts, so raiseDelay must pass a
                            // second time before completion is checked. With raiseDelay 0.15, the
                            // hammer is marked raised no sooner than 0.3 s after the drop ended,
                            // or later if the clip runs longer.
                            mAnimation.Stop(AnimationIds.Drop);
                            mAnimation.Play(AnimationIds.Raise, WrapMode.ClampForever, 1, 0f);
                            mCurrTime = 0.0f;
                            mStartRaise = true;
                        }

                        // On the frame the clip starts, mCurrTime is 0, so neither branch treats
                        // the raise as finished.
                        if (mCurrTime > 0 && mAnimation.IsPlaying())
                        {
                        }
                        else
                        {
                            if (mCurrTime > 0)
                            {
                                // set raise state
                                mIsRaised = true;

                                mStartDrop = false;
                                mStartRaise = false;
                                mCurrTime = 0.0f;
                            }
                        }
                    }
                    mCurrPos = this.gameObject.transform.position;
                }
            }
            else
            {
                mCurrTime += Time.deltaTime;

                // The drop follows the same two-step timing with holdTime: it starts after one
                // hold and is checked for completion after a second one.
                if (mCurrTime > holdTime)
                {
                    if (mIsRaised && mAnimation != null)
                    {
                        if (mStartDrop == false)
                        {
                            mAnimation.Stop(AnimationIds.Raise);
                            mAnimation.Play(AnimationIds.Drop, WrapMode.ClampForever, 1, 0f);
                            mCurrTime = 0.0f;
                            mStartDrop = true;
                        }

                        if (mCurrTime > 0 && mAnimation.IsPlaying())
                        {
                        }
                        else
                        {
                            if (mCurrTime > 0)
                            {
                                mIsRaised = false;

                                mStartDrop = false;
                                mStartRaise = false;
                                mCurrTime = 0.0f;

                                // The next raised hold comes from the sequence. This assignment
                                // happens only after a drop completes.
                                holdTime = NextInSequence();
                            }
                        }
                    }
                    mCurrPos = this.gameObject.transform.position;
                }
            }
        }
        else
        {
            // Before the loop starts, mCurrTime counts the start delay. OnActivate skips this wait
            // when startDelay is exactly 0.
            mCurrTime += Time.deltaTime;

            if (mCurrTime > startDelay)
            {
                mIsStarted = true;
                mCurrTime = 0.0f;
            }
        }
    }
    
    /// <summary>
    /// Sends DamageMessage to the object and its parents, with up-attack and not-dodgeable flags
    /// and a direction opposite the target's facing. A missing receiver is not an error.
    /// </summary>
    protected void Crush(GameObject go, float health)
    {
        damageParams pDamageParams;
        pDamageParams = new damageParams();

        pDamageParams.mDamageAmount = health;
        pDamageParams.mDamageFlags = damageParams.kDamageFlagUpAttack | damageParams.kDamageFlagNotDodgeableAttack;
        pDamageParams.mDamageDirection = -go.transform.forward;
        go.SendMessageUpwards("DamageMessage", pDamageParams, SendMessageOptions.DontRequireReceiver);
    }

    protected void OnTriggerEnter(Collider other)
    {
        if ((other.tag == "Player" || other is CharacterController))
        {
            // Damage used for a CharacterController that is not tagged Player.
            float fHealth = 500.0f;

            GameObject pPlayerObj = Onslaught.Instance.ActiveChapter.Player;
            if (pPlayerObj != null && other.tag == "Player")
            {
                // For the player, the damage equals the current health read from the chapter's
                // player object rather than from the collider that entered.
                amiraController pPlayerScript = pPlayerObj.GetComponent<amiraController>();
                if (pPlayerScript != null)
                {
                    fHealth = pPlayerScript.Health;
                }
                // Only Player-tagged hits count toward the hazard total.
                Onslaught.Instance.IncrementHazardCount();
            }

            Crush(other.gameObject, fHealth);
        }
    }

    public virtual void OnActivate()
    {
        mIsActivated = true;

        if (startDelay == 0.0f)
        {
            mIsStarted = true;
        }

        SwitchParticles();
    }

    private void SwitchParticles(bool on = true)
    {
    }

    private float NextInSequence()
    {
        float retVal = enableDisableSequence[enableDisableIndex];
        // The index wraps around. With three entries, index 2 returns the third value and then
        // sets the index back to 0.
        enableDisableIndex = (enableDisableIndex + 1) % enableDisableSequence.Length;

        return retVal;
    }

    #region Activable Interface

    public void Activate()
    {
        OnActivate();
    }

    public void Deactivate()
    {
        // Resets with activation off, so Update returns immediately until the trap is activated
        // again.
        Reset();
    }

    #endregion

    #region checkpoint
    //--------------------------------------------------------------------------------------------------------------------------
    public void OnCheckPointRestore()
    {
      // Restores only the activation state. The loop restarts from the start-delay phase.
      Reset(mCheckPointData.mbIsActivated);
    }
    //----------------------------------------------------------------------------------------------------------------------------
    //--------------------------------------------------------------------------------------------------------------------------
    public void OnCheckPointSave()
    {
      mCheckPointData.mSaved = true;
      mCheckPointData.mbIsActivated = mIsActivated;
    }
    #endregion //checkpoint
    //----------------------------------------------------------------------------------------------------------------------------
}
