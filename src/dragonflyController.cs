/*
 * Steers a companion creature by keeping a priority heap of steering behaviors and letting only
 * the top one drive it. The public Request methods push new behaviors onto the heap. Update drops
 * the top behavior once it reports mComplete, hides or shows the renderers depending on whether
 * anything is queued, queues a waypoint guide after the player stands still, and queues touch
 * tracking on a new touch. It then runs the top behavior's Update. FixedUpdate asks the same top
 * behavior for a steering vector, adds it into mVelocity and moves the transform, while behaviors
 * read the host's position and mVelocity back.
 */
using UnityEngine;
using C5;

/**
 * Controls the behaviour of the AI character "dragonfly" 
 */
public class dragonflyController : MonoBehaviour, IMustReset
{
	public enum eRenderMode
	{
		kNormal,
		kSpecial
	}

	protected Vector3 mTargetPosition = new Vector3(0f, 0f, 0f);
	/// <summary>
	/// Per-fixed-step displacement: FixedUpdate adds it straight to the position and caps its
	/// length at mkMaxSpeed, and every behavior reads it to compute steering.
	/// </summary>
	public Vector3 mVelocity = new Vector3(0f, 0f, 0f);
	protected Vector3 mPrevVelocity = new Vector3(0f, 0f, 0f);
	protected Vector3 mAcceleration = new Vector3(0f, 0f, 0f);
	/// <summary>
	/// Cap on mVelocity in FixedUpdate, separate from each behavior's own mkMaxSpeed used when
	/// forming a desired velocity.
	/// </summary>
	protected float mkMaxSpeed = 1f;

	/// <summary>
	/// Seconds the player has stayed still while only one behavior is queued; past 5 it triggers a
	/// waypoint guide.
	/// </summary>
	protected float mNavTimer;
	protected bool mRenderingEnabled = true;
	public bool mDebug = false;
	protected eRenderMode currentRenderMode;

	/// <summary>
	/// Player position from the previous frame, used to measure how far the player moved since
	/// then.
	/// </summary>
	private Vector3 mPlayerPrevPosition = new Vector3(0f, 0f, 0f);

	/// <summary>
	/// C5 interval heap ordered by DFBehavior.CompareTo, so FindMax yields the behavior with the
	/// largest mPriority; entries leave only when they are at the top with mComplete set.
	/// </summary>
	public IntervalHeap<DFBehavior> mBehaviourQueue;

	/// <summary>
	/// Cast to int to form mPriority, so a later member outranks an earlier one in the heap.
	/// </summary>
	public enum eBehaviorPriority
	{
		kLowest,
		kLow,
		kNormal,
		kHigh,
		kHighest
	}

	//
	// The basic AI behaviour interface
	//
	public class DFBehavior : System.IComparable<DFBehavior>
	{
		/// <summary>
		/// Every behavior builds its generator from this same constant seed.
		/// </summary>
		protected const int mRandomSeed = 12345;
		public int mPriority;
		/// <summary>
		/// Set by the behavior itself or by CancelRequest to ask the host to drop it; the host
		/// checks it only while this behavior is at the top of the heap.
		/// </summary>
		public bool mComplete;
		/// <summary>
		/// Heading angle on the wander circle, random-walked by each Wander call.
		/// </summary>
		protected float mWanderTheta;
		protected dragonflyController mHost;
		/// <summary>
		/// Stays at its default kNormal unless a subclass sets it; the host switches its particle
		/// mode to match the top behavior.
		/// </summary>
		protected eRenderMode mRenderMode;

		protected float mkMaxSpeed = 2.0f;
		protected float mkMaxForce = 0.5f;
		/// <summary>
		/// Distance inside which SeekPosition scales speed down linearly when slowdown is
		/// requested.
		/// </summary>
		protected float mkMaxArriveRadius = 10f;

		protected RandomGenerator mRandom = new RandomGenerator(mRandomSeed);

		public DFBehavior(dragonflyController host, int priority) {
			mHost = host;
			mPriority = priority;
		}

		public eRenderMode RenderMode {
			get {
				return mRenderMode;
			}
		}

		/// <summary>
		/// Orders by mPriority alone, and a null other counts as smaller; equal priorities compare
		/// as 0.
		/// </summary>
		public int CompareTo(DFBehavior other)
		{
			if (other == null)
				return 1;
			return mPriority.CompareTo(other.mPriority);
		}

		/// <summary>
		/// Base hooks: Update does nothing and Navigate returns a zero steering vector.
		/// </summary>
		public virtual void Update() {}
		public virtual Vector3 Navigate() { return new Vector3(0f,0f,0f); }

		//
		// Helper functions
		//
		public Vector3 SeekPosition(Vector3 target, bool bSlowdown)
		{
			// Desired velocity points at the target at mkMaxSpeed, reduced inside
			// mkMaxArriveRadius when bSlowdown is set; the returned steering is desired minus the
			// host's current velocity, clamped to mkMaxForce. A host already at the target gets
			// zero.
			Vector3 steering = new Vector3(0f, 0f, 0f);
			Vector3 desired = target - mHost.transform.position;
			float distance = desired.magnitude;
			
			if (distance > 0f) {
				float speed = mkMaxSpeed;
				desired = desired.normalized;

				if (bSlowdown && distance < mkMaxArriveRadius) {
					// Linear arrival: with max speed 2 and radius 10, a target 5 away gives speed
					// 2 * 0.5 = 1.
					speed = mkMaxSpeed * (distance / mkMaxArriveRadius);
				}
					
				desired *= speed;
				steering = desired - mHost.mVelocity;
				steering = Vector3.ClampMagnitude(steering, mkMaxForce);
			}

			return steering;
		}

		/// <summary>
		/// Random-walks mWanderTheta by up to maxRotationRad and projects a point ahead of centerPt
		/// along the host's velocity times wanderDist. It adds a point at that angle on a
		/// horizontal circle of wanderRadius, keeps the host's current height and seeks the result
		/// with slowdown.
		/// </summary>
		public Vector3 Wander(Vector3 centerPt, float wanderRadius, float wanderDist, float maxRotationRad)
		{
			mWanderTheta += mRandom.Range(-maxRotationRad, maxRotationRad);
			Vector3 dest = mHost.mVelocity;
			// A motionless host projects along +z instead, so the wander point still lies ahead of
			// centerPt.
			if (dest.magnitude == 0f)
				dest.z = 1f;
			// mVelocity is not normalized here, so the look-ahead distance grows with current
			// speed.
			dest = centerPt + (dest * wanderDist);

			Vector3 wanderPt = new Vector3(wanderRadius * Mathf.Cos(mWanderTheta), 0f, wanderRadius * Mathf.Sin(mWanderTheta));

			Vector3 desPt = new Vector3(dest.x + wanderPt.x, mHost.transform.position.y, dest.z + wanderPt.z);

			return SeekPosition(desPt, true);
		}
	}

	/// <summary>
	/// Follows a live object's position; with time 0 it runs until the object is destroyed,
	/// otherwise for that many seconds. maxSpeedScaleFactor multiplies the inherited max speed, so
	/// a factor of 3 gives 6.
	/// </summary>
	public class DFTrackTarget : DFBehavior {
		GameObject mTarget;
		Vector3 mTargetPosition;
		float mMaxTrackTime;
		float mCurTrackTime;

		public DFTrackTarget(dragonflyController host, eBehaviorPriority priority, GameObject target, float time = 0f, int maxSpeedScaleFactor = 1) : base(host, (int)priority) {
			mkMaxSpeed *= maxSpeedScaleFactor;
			mMaxTrackTime = time;
			mCurTrackTime = 0f;
			mTarget = target;
		}

		public override void Update() {
			// Unity's object bool test is false once the target is destroyed, which ends the
			// behavior.
			if (mTarget) {
				mTargetPosition = mTarget.transform.position;
				if (mMaxTrackTime > 0f) {
					mCurTrackTime += Time.deltaTime;
					if (mCurTrackTime > mMaxTrackTime) {
						mComplete = true;
					}
				}
			}
			else {
				mComplete = true;
			}
		}

		public override Vector3 Navigate() {
			return SeekPosition(mTargetPosition, true);
		}
	}

	/// <summary>
	/// Completes once within 1 unit of the target or when the target no longer exists.
	/// </summary>
	public class DFSeekTarget : DFBehavior {
		GameObject mTarget;
		Vector3 mTargetPosition;

		public DFSeekTarget(dragonflyController host, int priority, GameObject target) : base(host, priority) {
			mTarget = target;
		}

		public override void Update() {
			if (mTarget) {
				mTargetPosition = mTarget.transform.position;
				float dist = (mTargetPosition - mHost.transform.position).magnitude;
				if (dist < 1f) {
					mComplete = true;
				}
			}
			else {
				mComplete = true;
			}
		}

		public override Vector3 Navigate() {
			return SeekPosition(mTargetPosition, true);
		}
	}

	/// <summary>
	/// Flies to a fixed point; after coming within 1 unit it waits maxWaitTime seconds before
	/// completing, and a wait of 0 or less never completes.
	/// </summary>
	public class DFSeekLocation : DFBehavior {
		Vector3 mLocation;
		float mMaxWaitTime;
		float mCurWaitTime;
		bool mWaiting;

		public DFSeekLocation(dragonflyController host, int priority, Vector3 location, float maxWaitTime) : base(host, priority) {
			mLocation = location;
			mMaxWaitTime = maxWaitTime;
		}

		public override void Update() {
			if (!mWaiting) {
				float dist = (mLocation - mHost.transform.position).magnitude;
				if (dist < 1f) {
					mWaiting = true;
				}
			}
			else if (mMaxWaitTime > 0f) {
				mCurWaitTime += Time.deltaTime;
				if (mCurWaitTime > mMaxWaitTime) {
					mComplete = true;
				}
			}
		}

		public override Vector3 Navigate() {
			return SeekPosition(mLocation, true);
		}
	}

	/// <summary>
	/// Follows the screen pointer while a touch is held: Update clears mComplete on every frame
	/// with an active touch and sets it as soon as none is active.
	/// </summary>
	public class DFTrackInput : DFBehavior
	{
		Vector3 mTargetPosition = new Vector3(0f, 0f, 0f);

		public DFTrackInput(dragonflyController host, int priority) : base(host, priority) {

		}

		public override void Update() {
			if (Input.touchCount > 0) {
				if (Input.GetTouch(0).phase != TouchPhase.Ended && Input.GetTouch(0).phase != TouchPhase.Canceled) {
					Ray inputRay = Camera.main.ScreenPointToRay(Input.mousePosition);

					// The target sits 10 units from the camera along the ray through the pointer
					// position.
					mTargetPosition = inputRay.GetPoint(10);

					mComplete = false;
					return;
				}
			}
			mComplete = true;
		}

		public override Vector3 Navigate() {
			return SeekPosition(mTargetPosition, true);
		}

	}

	/// <summary>
	/// Leads the player toward a waypoint by hovering 6 units ahead of the player, in the direction
	/// from the dragonfly to the waypoint.
	/// </summary>
	public class DFGuideToWaypoint : DFBehavior
	{
		Vector3 mTargetPosition = new Vector3(0f, 0f, 0f);
		GameObject mWaypoint;
		GameObject mPlayer;
		float mPlayerSqDist;
		float mTheta = 0f;
		float mMaxGuideTime;
		float mCurGuideTime;
		float mRadius = 2.5f;

		public DFGuideToWaypoint(dragonflyController host, int priority, GameObject player, GameObject waypoint, float maxGuideTime) : base(host, priority) {
			mPlayer = player;
			mWaypoint = waypoint;
			mMaxGuideTime = maxGuideTime;
			// Baseline squared player-to-waypoint distance; the behavior ends once the player gets
			// closer than this.
			mPlayerSqDist = (mWaypoint.transform.position - mPlayer.transform.position).sqrMagnitude;
		}

		public override void Update() {
			// Any missing object leaves the behavior idle without completing it.
			if (mWaypoint == null || mHost == null || mPlayer == null) {
				return;
			}

			if (mMaxGuideTime > 0f) {
				mCurGuideTime += Time.deltaTime;
				if (mCurGuideTime > mMaxGuideTime) {
					mComplete = true;
				}
			}

			Vector3 v = mWaypoint.transform.position - mHost.transform.position;
			// 250 is a squared distance, about 15.8 units.
			if (v.sqrMagnitude < 250f) {
				mComplete = true;
				// Clearing the tag removes this waypoint from the PlayerNav search in the host's
				// Update, so it is not chosen again.
				mWaypoint.tag = string.Empty;
				return;
			}

			float sqDist = (mWaypoint.transform.position - mPlayer.transform.position).sqrMagnitude;
			if (sqDist < mPlayerSqDist) {
				mComplete = true;
				return;
			}

			v.Normalize();
			Vector3 target = mPlayer.transform.position + (v * 6f);
			float dist = (target - mHost.transform.position).magnitude;

			// Near the lead point it circles around it with an offset of up to mRadius, advancing
			// mTheta by 0.1 per frame.
			if (dist < 4f) {
				float t = Mathf.Sin(mTheta);
				mTargetPosition.x = target.x + mRadius * t;
				mTargetPosition.y = target.y;
				mTargetPosition.z = target.z + mRadius * t * Mathf.Cos(mTheta);

				mTheta += 0.1f;
			}
			else {
				mTargetPosition = target;
			}
		}

		public override Vector3 Navigate() {
			return SeekPosition(mTargetPosition, true);
		}

	}

	/// <summary>
	/// Lowest-priority fallback queued by Reset; it never sets mComplete itself, so it stays in the
	/// heap beneath every requested behavior.
	/// </summary>
	public class DFDefault : DFBehavior {
		public DFDefault(dragonflyController host) : base(host, (int)eBehaviorPriority.kLowest) {
		}

		public override Vector3 Navigate() {
			// Reads the player from the active chapter on every call.
			GameObject player = Onslaught.Instance.ActiveChapter.Player;
			Vector3 desiredVelocity = new Vector3(0f, 0f, 0f);
			Vector3 seek = SeekPosition(player.transform.position, true);
			Vector3 wander = Wander(player.transform.position, 4f, 2f, 0.25f);

			float dist = (mHost.transform.position - player.transform.position).magnitude;
			// Blends by distance: at 5 units pcnt is 0.5, giving half seek and half wander; at 0
			// it is pure wander and at 10 pure seek.
			float pcnt = dist / 10f;

			seek *= pcnt;
			wander *= (1f - pcnt);

			desiredVelocity += seek;
			desiredVelocity += wander;
			return desiredVelocity;
		}
	}

	/// <summary>
	/// Wanders around an object for maxWanderTime seconds, or with no time limit for 0 or less.
	/// </summary>
	public class DFWander : DFBehavior {
		GameObject mAroundObject;
		float mMaxWanderTime;
		float mCurWanderTime;

		public DFWander(dragonflyController host, int priority, GameObject aroundObj, float maxWanderTime) : base(host, priority) {
			mAroundObject = aroundObj;
			mMaxWanderTime = maxWanderTime;
		}

		public override void Update() {
			if (mMaxWanderTime > 0f) {
				mCurWanderTime += Time.deltaTime;
				if (mCurWanderTime > mMaxWanderTime) {
					mComplete = true;
				}
			}
		}

		public override Vector3 Navigate() {
			Vector3 desiredVelocity = new Vector3(0f, 0f, 0f);

			Vector3 seek = Vector3.zero;
			Vector3 wander = Vector3.zero;

			// In the last 2 seconds of a timed wander it heads, without slowdown, toward a point
			// 20 units along -x from the object and drops the wander term.
			if (mMaxWanderTime > 0f && mCurWanderTime + 2f > mMaxWanderTime) {
				seek = SeekPosition(new Vector3(mAroundObject.transform.position.x - 20f, mAroundObject.transform.position.y, mAroundObject.transform.position.z), false);
				wander = new Vector3(0f, 0f, 0f);
			}
			else {
				seek = SeekPosition(mAroundObject.transform.position, true);
				wander = Wander(mAroundObject.transform.position, 4f, 2f, 0.25f);
			}

			float dist = (mHost.transform.position - mAroundObject.transform.position).magnitude;
			float pcnt = dist / 10f;

			seek *= pcnt;
			wander *= (1f - pcnt);

			desiredVelocity += seek;
			desiredVelocity += wander;
			return desiredVelocity;
		}
	}

	/// <summary>
	/// Circles an object on a shifting path: theta advances 0.2 per frame and phi sways between
	/// about -0.8 and 0.8 radians, and the constructor's render mode is reported to the host.
	/// </summary>
	public class DFOrbit : DFBehavior{
		GameObject mAroundObject;
		float mRadius;
		float mTheta;
		float mPhi;
		float mPhiOffset = 0.01f;
		float mMaxOrbitTime;
		float mCurOrbitTime;
		
		public DFOrbit(dragonflyController host, int priority, GameObject aroundObj, float radius, float maxOrbitTime, 
			eRenderMode renderMode) 
			: base(host, priority) {
			mRenderMode = renderMode;
			mAroundObject = aroundObj;
			mRadius = radius;
			mMaxOrbitTime = maxOrbitTime;
		}

		public override void Update () {
			if (mMaxOrbitTime > 0f) {
				mCurOrbitTime += Time.deltaTime;
				if (mCurOrbitTime > mMaxOrbitTime) {
					mComplete = true;
				}
			}

			mTheta += 0.2f;
			mPhi += mPhiOffset;

			// Reversing the step once phi passes ±0.8 makes it oscillate; at a step of 0.01 from 0
			// it turns after about 81 frames.
			if (mPhi > 0.8f || mPhi < -0.8f) {
				mPhiOffset *= -1f;
			}
		}

		public override Vector3 Navigate() {
			Vector3 dest;
			dest = new Vector3();
			float st = Mathf.Sin(mTheta);

			// Without an object the destination stays at the origin.
			if (mAroundObject != null) {
				dest.x = mAroundObject.transform.position.x + (mRadius * st * Mathf.Cos(mPhi));
				dest.y = mAroundObject.transform.position.y + (mRadius * st * Mathf.Sin(mPhi));
				dest.z = mAroundObject.transform.position.z + (mRadius * Mathf.Cos(mTheta));
			}

			return SeekPosition(dest, true);
		}

	}

	void Start() {
		Reset();
	}

	/// <summary>
	/// Rebuilds the heap with only DFDefault, dropping every queued behavior and restoring normal
	/// render mode and visibility; Start calls it, so the heap exists before the first Update.
	/// </summary>
	public void Reset() {
		currentRenderMode = eRenderMode.kNormal;
		mRenderingEnabled = true;
		mBehaviourQueue = new IntervalHeap<DFBehavior>();
		mBehaviourQueue.Add(new DFDefault(this));
	}

	public void RequestPickup(GameObject pickup) {
		DFSeekTarget bhvr = new DFSeekTarget(this, (int)eBehaviorPriority.kNormal, pickup);
		mBehaviourQueue.Add(bhvr);
	}

	/// <summary>
	/// An orbit runs at kHighest for 100 seconds with the special render mode; the returned
	/// behavior can be passed to CancelRequest.
	/// </summary>
	public DFBehavior RequestOrbit(GameObject target, float radius = 2f) {
		DFOrbit bhvr = new DFOrbit(this, (int)eBehaviorPriority.kHighest, target, radius, 100f, eRenderMode.kSpecial);
		mBehaviourQueue.Add(bhvr);

		return bhvr;
	}

	public DFBehavior RequestTrack(GameObject target, eBehaviorPriority priority, float time = 0f, int maxSpeedScaleFactor = 1) {
		// The returned behavior can be passed to CancelRequest to stop an untimed track.
		DFTrackTarget bhvr = new DFTrackTarget(this, priority, target, time, maxSpeedScaleFactor);
		mBehaviourQueue.Add(bhvr);

		return bhvr;
	}

	public void RequestMove(Vector3 location) {
		// A move is queued only when the heap holds at most one behavior.
		if (mBehaviourQueue.Count > 1) {
			return;
		}
		// Waits 1 second at the location after arriving, then completes.
		DFSeekLocation bhvr = new DFSeekLocation(this, (int)eBehaviorPriority.kNormal, location, 1f);
		mBehaviourQueue.Add(bhvr);
	}

	/// <summary>
	/// Toggles the trail, particle and mesh renderers on the named children and records the state,
	/// so Update calls this only on a change.
	/// </summary>
	void SetRenderFlag(bool bRender) {
		GameObject rt = transform.FindChild("RibbonTrail01").gameObject;
		if (rt != null) {
			TrailRenderer trailRenderer = rt.GetComponent<TrailRenderer>();
			trailRenderer.enabled = bRender;
		}

		GameObject pt = transform.FindChild("ParticleTrail01").gameObject;
		if (pt != null) {
			ParticleRenderer particleRenderer = pt.GetComponent<ParticleRenderer>();
			particleRenderer.enabled = bRender;
		}

		GameObject dfMesh = transform.FindChild("Dragonfly").gameObject;
		if (dfMesh != null) {
			SkinnedMeshRenderer meshRenderer = dfMesh.GetComponentInChildren<SkinnedMeshRenderer>();
			meshRenderer.enabled = bRender;
		}

		mRenderingEnabled = bRender;
	}

	// Update is called once per frame
	void Update () {
		// Only the top behavior is checked, so a completed one lower in the heap is removed only
		// after it rises to the top.
		if (mBehaviourQueue.Count > 0) {
			if (mBehaviourQueue.FindMax().mComplete) {
				mBehaviourQueue.DeleteMax();
			}
		}

		// Hides the creature while nothing is queued and shows it again once something is.
		if (mBehaviourQueue.Count == 0 && mRenderingEnabled) {
			SetRenderFlag(false);
		}
		else if (mBehaviourQueue.Count > 0 && !mRenderingEnabled) {
			SetRenderFlag(true);
		}

		// Determine if player is stationary
		GameObject player = Onslaught.Instance.ActiveChapter.Player;
		Vector3 vel = mPlayerPrevPosition - player.transform.position;
		mPlayerPrevPosition = player.transform.position;
		// Counts only while the player moved less than 0.1 in a frame and just one behavior is
		// queued.
		if (vel.magnitude < .1f && mBehaviourQueue.Count == 1) {
			mNavTimer += Time.deltaTime;
		}
		else {
			mNavTimer = 0f;
		}

		// After 5 seconds of that, queue a 5-second guide to the PlayerNav-tagged object nearest
		// the dragonfly, then restart the timer.
		if (mNavTimer > 5f) {
			float sqDist = Mathf.Infinity;
			GameObject closestNavPoint = null;
			foreach (GameObject navPoint in GameObject.FindGameObjectsWithTag("PlayerNav")) {
				Vector3 v = navPoint.transform.position - transform.position;
				if (v.sqrMagnitude < sqDist) {
					sqDist = v.sqrMagnitude;
					closestNavPoint = navPoint;
				}
			}

			if (closestNavPoint != null) {
				DFGuideToWaypoint bhvr = new DFGuideToWaypoint(this, (int)eBehaviorPriority.kNormal, player, closestNavPoint, 5f);
				mBehaviourQueue.Add(bhvr);			
			}
			else if (mDebug) {
				Debug.LogWarning("DragonFly: Found no 'closestNavPoint'! Please add 'PlayerNavPoints' to this region! See Chapter1_Region1 for examples");
			}

			mNavTimer = 0f;
		}

		// If the player becomes active we'll interrupt the clients current behavior
		if (Input.touchCount > 0) {
			// Each new touch queues another kHighest track-input behavior on top.
			if (Input.GetTouch(0).phase == TouchPhase.Began) {
				DFTrackInput bhvr = new DFTrackInput(this, (int)eBehaviorPriority.kHighest);
				mBehaviourQueue.Add(bhvr);
			}
		}

		// Render mode follows whichever behavior is on top, and then that behavior updates its
		// state for this frame.
		if (mBehaviourQueue.Count > 0) {
			DFBehavior bhvr = mBehaviourQueue.FindMax();
			if (currentRenderMode != bhvr.RenderMode) {
				SetRenderMode(bhvr.RenderMode);
			}
			bhvr.Update();
		}
	}

	// Physics update happens in fixed step instead of being frame-rate locked
	void FixedUpdate() {
		if (mBehaviourQueue.Count == 0) {
			return;
		}

		// Steering is clamped to 0.2 per fixed step and velocity to mkMaxSpeed; the velocity is
		// then added to the position without scaling by time.
		Vector3 steering = mBehaviourQueue.FindMax().Navigate();
		steering = Vector3.ClampMagnitude(steering, 0.2f);

		mVelocity += steering;
		mVelocity = Vector3.ClampMagnitude(mVelocity, mkMaxSpeed);

		transform.position = transform.position + mVelocity;

		AvoidTerrain();

		transform.forward = mVelocity.normalized;

	}

	void AvoidTerrain() {
		// Keeps the dragonfly at least 0.5 units high.
		if (transform.position.y < 0.5f) {
			transform.position = new Vector3(transform.position.x, 0.5f, transform.position.z);
			mVelocity.y = -Mathf.Abs(mVelocity.y);
		}
	}

	/// <summary>
	/// A null argument is ignored; otherwise Update drops the behavior on the first frame it is the
	/// heap maximum.
	/// </summary>
	public void CancelRequest(DFBehavior bhvr)
	{
		// HACK! Setting complete to true will cause it to be deleted
		// Since IntervalHeap doesn't provide a good way to search if the entry is still in the container..

		if (bhvr != null) {
			bhvr.mComplete = true;
		}
	}

	/// <summary>
	/// Sets the particle emission to 13 for normal mode and 65 for special, and records the mode so
	/// Update calls this only on a change.
	/// </summary>
	void SetRenderMode(eRenderMode mode) {
		GameObject pt = transform.FindChild("ParticleTrail01").gameObject;
		if (pt != null) {
			ParticleEmitter emitter = pt.GetComponent<ParticleEmitter>();
			switch(mode) {
				case eRenderMode.kNormal:
				{
					if (emitter != null) {
						emitter.maxEmission = 13;
					}
				}
				break;

				case eRenderMode.kSpecial:
				{
					if (emitter != null) {
						emitter.maxEmission = 65;
					}
				}
				break;
			}
		}
		currentRenderMode = mode;
	}
}
