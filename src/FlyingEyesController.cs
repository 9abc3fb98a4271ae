/*
 * Drives a flying-eyes enemy through three states: idle at rest, flying after FlyTo, and dying
 * once it gets close to its target. While flying, Update steers toward the target with a clamped
 * seek force and moves along a velocity rebuilt each frame. Kill stops the two eye-glow particle
 * systems, and LateUpdate hides the object once a glow has died out. Reset and checkpoint restore
 * bring back the pose saved in Start and replay the glows.
 */
using UnityEngine;

public class FlyingEyesController : MonoBehaviour, IMustReset, ICheckPointSupport
{
    public enum eState
    {
        kRest, kFly, kDie
    }
    /// <summary>
    /// FlyTo sets kFly, Update switches to kDie near the target, and Initialize puts it back to
    /// kRest.
    /// </summary>
    private eState mState = eState.kRest;
    private Vector3 mVelocity = new Vector3(0.0f, 0.0f, 0.0f);
    private float mRot = 0.0f;
    private float mFlyingSpeed = 1.5f;
    public float Speed { set { mFlyingSpeed = value; } }
    /// <summary>
    /// SeekPosition clamps steering to 0.25, then Update clamps it again to 0.2, so 0.2 is the
    /// limit that applies.
    /// </summary>
    private float mkMaxForce = 0.25f;
    private float mkMaxAcc = 0.2f;
    Vector3 mTargetPos;
    private AudioManager mAudioMgr;
    /// <summary>
    /// Captured once in Start and written back by Initialize.
    /// </summary>
    Vector3 mSavedLocalPosition;
    Quaternion mSavedLocalRotation;

    private ParticleSystem mLeftEyeGlow;
    private ParticleSystem mRightEyeGlow;
    private Transform mTransform;

    // Checkpointing
    struct CheckPointData
    {
        public eState mState;
        public bool   mSaved;
    };

    /// <summary>
    /// mSaved stays false until the first OnCheckPointSave, so a restore before any save does
    /// nothing.
    /// </summary>
    CheckPointData mCheckPointData;

    // Use this for initialization
    void Start()
    {
        mTransform = transform;
        mSavedLocalPosition = transform.localPosition;
        mSavedLocalRotation = transform.localRotation;
        mAudioMgr = gameObject.GetComponentInChildren<AudioManager>();
        ResetParticles();
    }

    // Update is called once per frame
    void Update()
    {
        if (mState == eState.kFly)
        {
            // Squared distance, so the threshold of 10 means about 3.16 units.
            float dist = (transform.position - mTargetPos).sqrMagnitude;

            if (dist < 10.0f)
            {
                Kill();
            }
            else
            {
                Vector3 acceleration = Navigate();
                acceleration = Vector3.ClampMagnitude(acceleration, mkMaxAcc);
                // Velocity does not build up across frames: forward has length 1, so with
                // acceleration at most 0.2 the speed is at most 1.2.
                mVelocity = transform.forward + acceleration;
                mVelocity = Vector3.ClampMagnitude(mVelocity, mFlyingSpeed);
                mRot += Time.deltaTime;
                // Wraps after about 6.28 seconds of flight; Rotate reads it as degrees per frame,
                // so the spin speeds up and then restarts.
                mRot = (mRot > Mathf.PI * 2.0f) ? 0.0f : mRot;
                Vector3 dir = mVelocity * Time.deltaTime;
                transform.position = transform.position + dir;
                // Rolling about the local forward axis leaves transform.forward unchanged, so the
                // heading used next frame is not affected.
                mTransform.Rotate(Vector3.forward, mRot);
            }
        }
    }

    public void LateUpdate()
    {
        if (mState == eState.kDie)
        {
            bool inActiveLeft  = mLeftEyeGlow  != null && !mLeftEyeGlow.IsAlive();
            bool inActiveRight = mRightEyeGlow != null && !mRightEyeGlow.IsAlive();

            // Hides the object when either glow has finished; if both are null it stays active in
            // kDie.
            if (inActiveLeft || inActiveRight)
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void Reset()
    {
        // Reactivates first, so an object hidden after dying comes back before its pose and glows
        // are restored.
        gameObject.SetActive(true);
        Initialize();
    }

    private void ResetParticles()
    {
        GameObject eyeGlows = gameObject.transform.GetChild(0).gameObject;
        
        if (eyeGlows == null)
        {
            Debug.LogError("Missing EyeGlowStatues Particle System!");
        }
        else 
        {
            mLeftEyeGlow  = eyeGlows.transform.GetChild(0).GetComponent<ParticleSystem>();
            if (mLeftEyeGlow == null)
            {
                Debug.LogError("Missing Left Eye Particle System!");
            }
            else
            {
                mLeftEyeGlow.enableEmission = true;
                mLeftEyeGlow.Play();
            }

            mRightEyeGlow = eyeGlows.transform.GetChild(1).GetComponent<ParticleSystem>();
            if (mRightEyeGlow == null)
            {
                Debug.LogError("Missing Right Eye Particle System!");
            }
            else
            {
                mRightEyeGlow.enableEmission = true;
                mRightEyeGlow.Play();
            }
        }
    }

    private void Initialize()
    {
        mState = eState.kRest;

        transform.localPosition = mSavedLocalPosition;
        transform.localRotation = mSavedLocalRotation;

        // The local pose is also written through the cached transform.
        mTransform.localPosition = mSavedLocalPosition;
        mTransform.localRotation = mSavedLocalRotation;

        // Turns emission back on and replays the glows that Kill stopped.
        ResetParticles();
        mRot = 0.0f;
    }

    private void Kill()
    {
        if (mLeftEyeGlow != null)
        {
            mLeftEyeGlow.enableEmission = false;
            mLeftEyeGlow.Stop();
        }
        if (mRightEyeGlow != null)
        {
            mRightEyeGlow.enableEmission = false;
            mRightEyeGlow.Stop();
        }
        mState = eState.kDie;
    }

    public void FlyTo(Vector3 targetPos)
    {
        mState = eState.kFly;
        mTargetPos = targetPos;
        mVelocity = Vector3.ClampMagnitude(gameObject.transform.forward, mFlyingSpeed);

        if (mAudioMgr != null) 
        {
            mAudioMgr.StopLoopingSounds();
        }
    }

    public Vector3 Navigate()
    {
        return SeekPosition(mTargetPos);
    }

    Vector3 SeekPosition(Vector3 target)
    {
        Vector3 steering = new Vector3(0, 0, 0);
        Vector3 desiredVelocity = target - transform.position;
        float dist = desiredVelocity.magnitude;
        
        if (dist > 0)
        {
            float speed = mFlyingSpeed;
            desiredVelocity = desiredVelocity.normalized * speed;
            // Steering is desired velocity minus current velocity; a zero distance skips this and
            // returns zero.
            steering = desiredVelocity - mVelocity;
            steering = Vector3.ClampMagnitude(steering, mkMaxForce);
        }
        return steering;
    }

    // Called when the checkpoint delegate is called to restore the saved data.
    public void OnCheckPointRestore()
    {
        if (mCheckPointData.mSaved)
        {
            // Only a return to rest rebuilds the pose and particles; other cases copy the state
            // alone and leave position and glows as they are.
            if (mCheckPointData.mState == eState.kRest && mState != eState.kRest)
            {
                Reset();
            }
            else
            {
                mState = mCheckPointData.mState;
            }
        }
    }

    // Called when a checkpoint delegate is called to save the data.
    public void OnCheckPointSave()
    {
        mCheckPointData.mSaved = true;
        mCheckPointData.mState = mState;
    }

}
