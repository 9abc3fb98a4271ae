/*
 * Drives a raven through rest, take-off, flight and death. FlyTo starts take-off, the feathers and
 * the sound. Update moves to flight once the queued fly animation plays, steers toward the target
 * with a seek force, and calls Kill once close. LateUpdate then deactivates the object after the
 * feather particles finish. Reset and checkpoint restore bring the raven back to the local pose
 * saved in Start.
 */
using UnityEngine;

public class RavenController : MonoBehaviour, IMustReset, ICheckPointSupport {

	private static class AnimationIds
    {
        public const string Idle   = "IDLE";
        public const string TakeOff = "TAKEOFF";
        public const string Fly = "FLY";
    }
	
	public static class SoundIds
    {
        public const string CrowsIdle1 = "sfx_crowsidle1";
        public const string CrowsIdle2 = "sfx_crowsidle2";
    }

	public enum eState { kRest, kTakeOff, kFly, kDie};
	private eState mState;

	private Vector3 mTargetPos;

	private Animation mRavenAnimation;
	private AudioManager mAudioMgr;
	
	private Vector3 mSavedLocalPosition;
    private Quaternion mSavedLocalRotation;

	private ParticleSystem mFeathers;

    private Vector3 mVelocity = new Vector3(0.0f, 0.0f, 0.0f);

    /// <summary>
    /// Speed cap in units per second, and also the length of the desired velocity in SeekPosition.
    /// </summary>
    private float mkMaxSpeed = 6.0f;

	/// <summary>
	/// Cap on the steering vector that SeekPosition returns.
	/// </summary>
	private float mkMaxForce = 0.50f;

	/// <summary>
	/// Cap on the acceleration added to mVelocity in each Update.
	/// </summary>
	private float mkMaxAcc = 0.50f;

    private struct CheckPointData
    {
        public eState mState;
        public bool mSaved;
    }

	private CheckPointData mCheckPointData;
	
	void Start ()
	{
        // Save current pos and rotation
		mSavedLocalPosition = transform.localPosition;
		mSavedLocalRotation = transform.localRotation;

		// Get components
		mRavenAnimation = gameObject.GetComponentInChildren<Animation>();
        mAudioMgr = gameObject.GetComponentInChildren<AudioManager>();
		mFeathers = gameObject.GetComponentInChildren<ParticleSystem>();
        if (mFeathers != null) {
            mFeathers.enableEmission = false;
            mFeathers.Stop ();
        }
	}
	
	void Update ()
	{
		// Detect switch from take off to flying
		if (mState == eState.kTakeOff) { 
			if (mRavenAnimation.IsPlaying(AnimationIds.Fly)) {
			   mState = eState.kFly;
 		    }
		}
        // Detect if about to land
		else if (mState == eState.kFly) { 
		   float dist = (transform.position - mTargetPos).sqrMagnitude;
    	   // sqrMagnitude is compared, so the raven stops within about 3.16 units (the square root
    	   // of 10) of the target.
    	   if ( dist < 10.0f ) {
		   	   // Stop emitting feathers	
		   	   Kill ();
	  	   }
		}
		
		// Fly or take off - apply forces
		if (mState == eState.kTakeOff || mState == eState.kFly) {
			// Calculate navigation 
		    Vector3 acceleration = Navigate();
		
			// Clamp acc and velocity
			acceleration = Vector3.ClampMagnitude(acceleration, mkMaxAcc);
	        // Velocity changes by at most 0.5 per frame and is held at or below 6 units per
	        // second.
	        mVelocity = mVelocity + acceleration;
	        mVelocity = Vector3.ClampMagnitude(mVelocity, mkMaxSpeed);

		    // Apply translation
		    transform.position = transform.position + mVelocity * Time.deltaTime;
			
            // Apply rotation (actually turn flying onto new heading)
            // face forward...
            transform.forward = mVelocity != Vector3.zero ? mVelocity.normalized : transform.forward;		
   		}
}

    public void LateUpdate()
    {
        // Without a feather particle system this never fires, so a dead raven then stays active
        // and motionless.
        if (mState == eState.kDie && mFeathers && !mFeathers.IsAlive())
        {
            // Kill/disable, but don't destroy.
            gameObject.SetActive(false);
        }
    }

    public void Reset()
	{
        gameObject.SetActive(true);
		
		Initialize ();
	}
	
	private void Initialize ()
    {
        mState = eState.kRest;

        transform.localPosition = mSavedLocalPosition;
        transform.localRotation = mSavedLocalRotation;

		// Idle animate
        mRavenAnimation.Play(AnimationIds.Idle);
		// Places each raven at a random point in its idle loop.
		mRavenAnimation[AnimationIds.Idle].time = Random.Range(0.0f, mRavenAnimation[AnimationIds.Idle].length);
	}
	
	private void Kill ()
	{
        // Stop emitting feathers	
        if (mFeathers != null) {
            mFeathers.enableEmission = false;
            mFeathers.Stop ();
        }

		// Stop flying and playing animations 
		mState = eState.kDie;
	}

	/// <summary>
	/// Can be called from any state. It restarts take-off with a velocity of one unit per second
	/// along the raven's facing, since forward is a unit vector and lies under the 3-unit cap.
	/// </summary>
	public void FlyTo (Vector3 targetPos)
	{
		// Initilize some stuff
		mState = eState.kTakeOff;

        // Emit feathers
        if (mFeathers != null) {
            mFeathers.enableEmission = true;
            mFeathers.Play ();
    	}

		// Save target pos
		mTargetPos = targetPos;
		
		// Set initial velocity
	    mVelocity = Vector3.ClampMagnitude(gameObject.transform.forward, 0.5f * mkMaxSpeed);

		// Play take off animation
	    mRavenAnimation.Play(AnimationIds.TakeOff);
		// PlayQueued starts FLY when TAKEOFF ends; Update watches for FLY to switch the state to
		// kFly.
		mRavenAnimation.PlayQueued(AnimationIds.Fly);
		
        if (mAudioMgr != null) {
		    mAudioMgr.StopLoopingSounds();
            mAudioMgr.PlayOneShot("sfx_crowsflyaway");
        }
	}
	
	public Vector3 Navigate ()
	{
        // Calculate steering...
        Vector3 seek = SeekPosition(mTargetPos);

        return seek;
	}
	
    private Vector3 SeekPosition (Vector3 target)
    {
		Vector3 steering = new Vector3(0.0f, 0.0f, 0.0f);

        Vector3 desired = target - transform.position;
        float distance = desired.magnitude;
        if (distance > 0.0f) {
            float speed = mkMaxSpeed;

            desired = desired.normalized * speed;

            // Seek steering is the desired velocity (full speed toward the target) minus the
            // current velocity. Example: with the target straight ahead and a velocity of 1
            // forward, this gives 6 - 1 = 5, clamped to 0.5.
            steering = desired - mVelocity;
            steering = Vector3.ClampMagnitude(steering, mkMaxForce);
        }

        return steering;
    }

    public void OnCheckPointRestore()
    {
        if (mCheckPointData.mSaved)
        {
            // Only a checkpoint taken at rest triggers a full Reset, which reactivates and
            // re-poses the raven. Otherwise only the state is copied back, and position and
            // velocity stay as they are.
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

    public void OnCheckPointSave()
    {
        mCheckPointData.mSaved = true;
        mCheckPointData.mState = mState;
    }
}
