/*
 * Places the main camera each LateUpdate around Target with one of three rigs chosen by camera
 * type: a yawed, zoom-scaled offset for normal play, an orbit that turns with the target for
 * arena, and a view aimed at Secondary for boss battles. SetMode, SetType, SetOffset and
 * SetCameraRotation only change target values, and LateUpdate eases the live zoom, offset and
 * angle toward them with SmoothDamp. A vertical shake is added after positioning, and checkpoint
 * save and restore copy mode, type, zoom and requested rotation through a private struct.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour,IMustReset, ICheckPointSupport
{	
	public enum eCameraMode
	{
		kReset = 0,
		kAction,
		kMovement,
		kGameplayOverride
	}
	
	public enum eCameraType
	{
		kNormal = 0,
		kBossBattle,
		kArena
	}
	
	[System.Serializable]
	public class RotateParams
	{
		public float targetAngle;
		public float smoothTime;
	}
	
	private eCameraMode mCameraMode = eCameraMode.kAction;
	
	/// <summary>
	/// SetCameraRotation copies values into this object, so the caller's RotateParams instance is
	/// not kept.
	/// </summary>
	private RotateParams mRequestedRotation = new RotateParams();
	
	public RotateParams RequestedRotation
	{
		get { return mRequestedRotation; }
	}
	
	public Transform	Target;

    public Transform Secondary;
    
    protected float mTransitionTime = 0.0f;
    
    protected bool mShoulder = false;
	
    const float constNormalMovementCameraFOV = 45.0f;
	
    const float constNormalActionCameraFOV = 55.0f;
	
	const float constFarClipDistanceMax = 350.0f;

	protected bool mShakeActive = false;
	
	protected float mShakeActiveTime = 0.0f;
	
	protected float mShakeDuration = 0.0f;

    public float mZoom = 0;

    public float mTargetZoom = 0;
    
    public float mZoomVel = 0;
	
	private Vector3 constNormalCameraOffset = new Vector3( 8.5f, 12.8f, 17.7f );
	
	private Vector3 constArenaCameraOffset = new Vector3( 0.0f, 12.8f, 19.7f );
	
	private Vector3 mTargetOffset = new Vector3( 8.5f, 10.8f, 17.7f );
	
	private Vector3 mOffset = new Vector3( 8.5f, 10.8f, 17.7f );
	
	private Vector3 mOffsetVel = new Vector3( 0.0f, 0.0f, 0.0f );
	
	private Vector3 mPositionVel = Vector3.zero;
	
	private Vector3 mTargetVel = Vector3.zero;
	
	private eCameraType mCameraType = eCameraType.kNormal;
	
	protected float mPlayerOffsetX = 0.01584f;
	
	protected float mPlayerOffsetY = 1.55159f;
	
	protected float mPlayerOffsetZ = 0.05027f;
	
	protected float mAnchorX = 1.51f;
	
	protected float mAnchorY = 1.42f;
	
	protected float mAnchorZ = -5.57f;
	
	protected float mTargetX = 0.6754100f;
	
	protected float mTargetY = 1.84898f;
	
	protected float mTargetZ = 0.34768f;
	
	protected float mTransitionSpeed = 4f;
	
	protected float mTransitionIncrements = 0.033f; 
	
	protected float mTransitionDiv = 5f;	
	
	protected float mTransitionOffset = 5.0f;
	
	protected float mTransitionY = 10.0f;
	
	protected Vector3 mShakePosition = Vector3.zero;	
	
	protected float mZoomNormalMin = 0.3f;
	
	protected float mZoomNormalMax = 0.5f;
	
	protected float mZoomArenaMin = 0.3f;
	
	protected float mZoomArenaMax = 0.45f;
	
	/// <summary>
	/// In arena action mode the camera only turns once the angle between its right axis and the
	/// target's exceeds this many degrees.
	/// </summary>
	private float mAngleArenaThreshold = 125.0f;
	
    public float mFogExpZoomedIn = 3e-2f;
	
    public float mFogExpZoomedOut = 1e-2f;
	
	public float mShakeFrequency = 16.0f;
	
	public float mShakeAmplitude = 0.4f;
	
	private float mCurrentAngleOffset = 0.0f;
	
	private float mSpeed = 0.0f;
	
	// Gets the current angle offset of the camera
	public float CurrentAngleOffset
	{		
		get{ return mCurrentAngleOffset; }
	}
	
	// Gets the target zoom
	public float CameraZoom
	{
		get{ return mTargetZoom; }
	}

	public eCameraMode CameraMode
	{
		get{ return mCameraMode; }
	}
	
	public eCameraType CameraType
	{
		get{ return mCameraType; }
	}	
	
	// Change offset
	public void SetOffset(Vector3 offset)
	{
		// The offset is relative to the normal-type offset whatever the current type, so passing
		// zero restores it.
		mTargetOffset = constNormalCameraOffset + offset;
	}

	// Initiate camera zoom
	public void SetMode( eCameraMode mode, float overrideZoom = 1.1f )
	{
		// Reset mode is always accepted
		if (mode == eCameraMode.kReset)
		{
			// Storing reset lifts a gameplay override, so the next non-reset call is accepted;
			// when the type is not normal, the target zoom also drops to the arena minimum.
			mCameraMode = mode;				
			
			if( mCameraType == eCameraType.kNormal )
			{					
				if( mCameraMode == eCameraMode.kAction )
				{					
					mTargetZoom = mCameraType == eCameraType.kNormal? mZoomNormalMin : mZoomArenaMin;
					mSpeed = 0.0f;
				}
				else if( mCameraMode == eCameraMode.kMovement )
				{				
					mTargetZoom = mCameraType == eCameraType.kNormal? mZoomNormalMax : mZoomArenaMax;
				}
			}
			else
			{
				mTargetZoom = mZoomArenaMin;
			}	
		}
		// Disallow other changes if zoom is overriden
		else if (mCameraMode != eCameraMode.kGameplayOverride)
		{
			// Action zooms to the minimum and zeroes the angle-smoothing speed, and movement zooms
			// to the maximum. The override takes overrideZoom and then blocks every later change
			// until a reset.
			mCameraMode = mode;						
			
			if( mCameraMode == eCameraMode.kAction )
			{					
				mTargetZoom = mCameraType == eCameraType.kNormal? mZoomNormalMin : mZoomArenaMin;
				mSpeed = 0.0f;
			}
			else if( mCameraMode == eCameraMode.kMovement )
			{				
				mTargetZoom = mCameraType == eCameraType.kNormal? mZoomNormalMax : mZoomArenaMax;
			}
			// Overridden zoom
			else if (mCameraMode == eCameraMode.kGameplayOverride)
			{
				mTargetZoom = overrideZoom;
			}
		}
	}
	
	// Set camera rotation stats
	public void SetCameraRotation( RotateParams rotateParams )
	{
		mRequestedRotation.smoothTime = rotateParams.smoothTime;
		mRequestedRotation.targetAngle = rotateParams.targetAngle;
	}
	
	public void SetType( eCameraType cameraType )
	{
		mCameraType = cameraType;
		// Boss battle keeps the current mOffset; in every case the target offset is set to the
		// live one, so no easing follows the type change.
		if( mCameraType == eCameraType.kNormal )
		{
			mOffset = constNormalCameraOffset;
		}
		else if( mCameraType == eCameraType.kArena )
		{			
			mOffset = constArenaCameraOffset;
		}
		
		mTargetOffset = mOffset;
	}
	
	public Transform SecondaryTransform
	{
		get { return Secondary; }
		set { Secondary = value; }
	}
	
	private void Awake()
	{
		Initialize();
	}
	
	// keep things separated in case we need to do a reset instead of needing to create a new instance
	private void Initialize()
	{
        mZoom = mZoomNormalMin;
		mCurrentAngleOffset = 0.0f;
        mZoomVel = 0.0f;
        mSpeed = 0.0f;
		// Reset must come before action: if the mode was a gameplay override, SetMode would refuse
		// the action request.
		SetType( eCameraType.kNormal );
		// Switch to reset zoom mode
		SetMode( eCameraMode.kReset );		
		SetMode( eCameraMode.kAction );
        mShoulder = false;
        mTransitionTime = 0.0f;
        mOffset = constNormalCameraOffset;
          
		Camera.main.fieldOfView = constNormalMovementCameraFOV;
		Camera.main.farClipPlane = constFarClipDistanceMax;	
	}

	
	public void Reset()
	{
		Initialize();
	}
	
	public void LateUpdate()
	{						
		if( Target == null ){ return; }
		
		// Align camera with target
        if (mCameraType == eCameraType.kBossBattle)
        {			
            // Boss mode without Secondary falls back to the normal type and skips positioning for
            // this frame.
            if (Secondary == null)
            {
                Debug.LogWarning("Camera type set to Boss Battle but Secondary transform not found! Switching to normal mode...");
                SetType(eCameraType.kNormal);
                return;
            }

            UpdateBossMode();
        }
		else if( mCameraType == eCameraType.kNormal )
		{	
			// Prevent message when game is paused
			if( Time.deltaTime > float.Epsilon )
			{				
				// Zoom
				mZoom = Mathf.SmoothDamp( mZoom, mTargetZoom, ref mZoomVel, 1f );
               	// SmoothDampAngle eases the yaw across the 0/360 wrap toward the angle requested
               	// by rotation triggers, over smoothTime seconds.
               	mCurrentAngleOffset = Mathf.SmoothDampAngle( mCurrentAngleOffset, mRequestedRotation.targetAngle, ref mSpeed, mRequestedRotation.smoothTime);
				mOffset = Vector3.SmoothDamp(mOffset, mTargetOffset, ref mOffsetVel, 1f);
			}
			
			// Only the target's ground-plane position is used, plus the zoom-scaled offset turned
			// by the yaw; e.g. offset (8.5, 12.8, 17.7) at zoom 0.3 gives (2.55, 3.84, 5.31)
			// before rotation.
			Vector3 point = new Vector3( Target.position.x, 0, Target.position.z ) + Quaternion.Euler(0.0f, mCurrentAngleOffset, 0.0f) * 
				new Vector3( mOffset.x * mZoom, 
							 mOffset.y * mZoom, 
						     mOffset.z * mZoom );
			transform.position = point;            
			transform.LookAt( Target.position );
			
			if (mCameraMode == eCameraMode.kAction)
			{
				// Using Time.deltaTime as the lerp factor closes that fraction of the gap each
				// frame, so the field of view drifts toward 55 in action and 45 in movement.
				Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, constNormalActionCameraFOV, Time.deltaTime);
			}
			else
			{
				Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, constNormalMovementCameraFOV, Time.deltaTime);
			}
		}
		else
        {
			// Prevent message when game is paused
			if( Time.deltaTime > float.Epsilon )
			{				
				// Zoom
				mZoom = Mathf.SmoothDamp( mZoom, mTargetZoom, ref mZoomVel, 1f );
				
				// Rotate to opposite side of the target position
				float angle = Vector3.Angle(transform.right, Target.right);
				
				// Test for the desired camera rotation
				if( mCameraMode == eCameraMode.kAction )
				{
					// Don't rotate until the angle is greater than the threshold
					if (angle > mAngleArenaThreshold)	
					{										
						// Check to see which way we should go
						bool bNegate = Vector3.Cross( Target.forward, transform.forward).y < 0.0f;
							
						// Clamp angle				
						angle = Mathf.Clamp(bNegate? -angle : angle, -mAngleArenaThreshold, mAngleArenaThreshold);
						
						// The cross-product sign picks the turning side, the angle is clamped to
						// plus or minus the threshold and added to the target's yaw, and the
						// camera's own yaw eases toward that over one second.
						mCurrentAngleOffset = Mathf.SmoothDampAngle( transform.eulerAngles.y, (Target.rotation*Quaternion.AngleAxis(angle, Vector3.up)).eulerAngles.y, ref mSpeed, 1f );
					}					
					else	// reset camera speed to prevent wiggling when the character stops
					{
						mSpeed = 0.0f;
					}
				}
				else if (mCameraMode == eCameraMode.kMovement)
				{
					mCurrentAngleOffset = Mathf.SmoothDampAngle( transform.eulerAngles.y, Target.rotation.eulerAngles.y , ref mSpeed, 1f );
				}
				
				mOffset = Vector3.SmoothDamp(mOffset, mTargetOffset, ref mOffsetVel, 1f);	
			}
			
			// Rotate the point of the camera on its axis
			transform.position = new Vector3( Target.position.x, 0, Target.position.z ) + Quaternion.Euler(0.0f, mCurrentAngleOffset, 0.0f) * 
				new Vector3(0, mOffset.y * mZoomArenaMin, -mOffset.z * mZoom);			
			// The position just set has no sideways part, uses the fixed arena-minimum height
			// factor and negative z; e.g. offset (0, 12.8, 19.7) at zoom 0.3 gives height 3.84 and
			// z of -5.91 before the yaw.
			transform.LookAt( Target );			
			
		}
		
		// Shake runs after this frame's freshly computed position, so its displacement never
		// accumulates.
		if( mShakeActive )
		{
			ApplyShake();
		}		
	}
	
	private void UpdateBossMode()
    {       
		Vector3 anchorPoint;
		anchorPoint = new Vector3();
		
        // Secondary is not null here, because LateUpdate returns before this call otherwise.
        BossCamShared(ref anchorPoint);
            
        Vector3 secondaryTargetPos = Secondary.position;

        // Calculate some Y offset to target the secondary object at where it needs
		float yCorrection = Mathf.Abs(secondaryTargetPos.y - transform.position.y);
        // The pull-back grows with the height gap between Secondary and the camera and is capped
        // at 5; e.g. a gap of 4 gives 3 and a gap of 10 gives 5.
        float yOffset = Mathf.Min(yCorrection * 0.75f, 5.0f);

		transform.position = new Vector3(anchorPoint.x, anchorPoint.y, anchorPoint.z);
		// This uses last frame's forward flattened to the ground, since LookAt comes after.
		transform.position -= new Vector3(transform.forward.x, 0, transform.forward.z).normalized * yOffset;

        // Scaling the world height by 0.65 aims below Secondary's pivot when that height is
        // positive.
        secondaryTargetPos.y *= 0.65f;
		transform.LookAt( secondaryTargetPos );
    }
	
    private void BossCamShared(ref Vector3 anchorPoint)
    {
        anchorPoint = Vector3.zero;

        // Operations only worth doing when Secondary has an actual value
        if (Secondary != null)
        {
            Vector3 normTargetDir = (Secondary.position - Target.position).normalized;
            Vector3 groundForwardNorm = new Vector3(normTargetDir.x, 0, normTargetDir.z).normalized;

            // Get rotation back
            Quaternion aimRotation = Quaternion.LookRotation(normTargetDir, Vector3.up);

            // Get a correct camera offset for boss mode
            Vector3 temporaryOffset = new Vector3(mAnchorX, mAnchorY, mAnchorZ);
            // The anchor offset is turned to face along the target-to-Secondary direction, putting
            // the camera to the side of, above and behind the target relative to Secondary.
            Vector3 finalOffset = aimRotation * temporaryOffset;
            anchorPoint = Target.position + finalOffset;

            float angle = Vector3.Angle(groundForwardNorm, normTargetDir);
            // The angle is Secondary's elevation from the target, so the anchor moves back along
            // the ground one unit per 90 degrees; e.g. 45 degrees moves it 0.5.
            anchorPoint = anchorPoint - groundForwardNorm * angle / 90.0f;

            anchorPoint.y = Mathf.Max(anchorPoint.y, 1.0f);
        }
    }
	
	// Change follow target	
	public void SetFollowTarget(Transform target,Transform other=null)
	{
		// Target is used at once, so it must not be null; the camera snaps to the normal-type
		// position and faces the target.
		Target = target;
		Secondary = other;
		
		transform.position = new Vector3( Target.position.x, 0, Target.position.z ) + Quaternion.Euler(0.0f, mCurrentAngleOffset, 0.0f) * 
				new Vector3( mOffset.x * mZoom, 
							 mOffset.y * mZoom, 
						     mOffset.z * mZoom );
		transform.forward = (Target.position - transform.position).normalized;
		
		if( mCameraType == eCameraType.kBossBattle && other == null )
		{
			Debug.Log("WARNING: Triggered Boss Battle camera mode with NULL Boss GameObject!");
		}
	}
	
	public void ActivateCameraShake(float duration, Vector3 position )
	{
		// Only one shake runs at a time; a new one replaces it only when its source is closer to
		// the camera by squared distance.
		if( mShakeActive )
		{
			// Get the distances and keep the closer one
			float distance = (position - transform.position).sqrMagnitude;
			float currentDistance = (mShakePosition - transform.position).sqrMagnitude;
			
			if( distance >= currentDistance )
			{
				// Ignore this shake since it's too far away
				return;
			}
		}
		
		mShakeActive = true;
		mShakeActiveTime = 0.0f;
		mShakeDuration = duration;
		mShakePosition = position;
	}
	
	private  void ApplyShake()
	{
		mShakeActiveTime += Time.deltaTime;
		
		if( mShakeActiveTime > mShakeDuration )
		{
			mShakeActive = false;
		}
		else
		{
			const float constRadius = 4000.0f;
			
			// Get the distance from the player and the shake point
    		float sqrDistance = (mShakePosition - transform.position).sqrMagnitude;
			// The falloff is over squared distance: 1 at the shake point, 0.75 at a squared
			// distance of 1000, and 0 from 4000 on, about 63 units.
			float factor = Mathf.Max((constRadius - sqrDistance) / constRadius, 0.0f);
			
			// Get the time factor
			float timeFactor = mShakeActiveTime / mShakeDuration;
			
			// Get the final factors
			float shakeMagnitude = (1.0f-timeFactor) * factor;
			// Magnitude fades linearly to zero over the duration and scales both frequency and
			// amplitude.
			float shakeFrequencyFactor = shakeMagnitude * mShakeFrequency;
			float shakeAmplitudeFactor = shakeMagnitude * mShakeAmplitude;
			
			// Noise()
			float x = mShakeActiveTime * shakeFrequencyFactor * 2.0f * Mathf.PI;
			// This noise runs from 0 to 1, so the camera only rises; the displacement is magnitude
			// squared times noise times mShakeAmplitude, up to 0.4 at full magnitude with the
			// default.
			float noise = 0.5f - (Mathf.Cos(x)) / 2.0f;
			
			// Calculate the final displacement to move the camera by
			float verticalDisplacement = shakeMagnitude * (noise * shakeAmplitudeFactor);
			
			Vector3 shakePosition = transform.position;
			shakePosition.y += verticalDisplacement;

			// Shake vertically
			transform.position = shakePosition;
		}
	}	

	public void OnCheckPointRestore()
    {
		// Restore does nothing before a save, or while the active chapter reports
		// IsDragonMiniGame.
		if(mCheckPointData.mSaved && !Onslaught.Instance.ActiveChapter.IsDragonMiniGame)
		{					
			// After defaults are restored, the explicit reset makes sure the saved mode is
			// accepted even when it is an override, the only case where the saved zoom is used.
			Reset();
			SetMode( eCameraMode.kReset );
			SetMode( mCheckPointData.mCameraMode, mCheckPointData.mTargetZoom );	
			SetType (mCheckPointData.mCameraType);
			mRequestedRotation.smoothTime = mCheckPointData.mSmoothTime;
			mRequestedRotation.targetAngle = mCheckPointData.mTargetAngle;
			// Zeroing the speed and snapping the angle to its target keep the camera from sweeping
			// to the restored rotation.
			mSpeed = 0.0f;
			mCurrentAngleOffset = mRequestedRotation.targetAngle;
		}
    }
	
	public void OnCheckPointSave()
	{
		mCheckPointData.mSaved = true;
		mCheckPointData.mCameraMode = mCameraMode;
		mCheckPointData.mTargetZoom = mTargetZoom;
		mCheckPointData.mCameraType = mCameraType;
		mCheckPointData.mSmoothTime = mRequestedRotation.smoothTime;
		mCheckPointData.mTargetAngle = mRequestedRotation.targetAngle;
		mCheckPointData.mSpeed = mSpeed;
		mCheckPointData.mCurrentAngleOffset = mCurrentAngleOffset;
	}
	
	private struct CheckPointData
	{
		public eCameraType mCameraType;
		
		public eCameraMode mCameraMode;

		public float mTargetZoom;
		
		public float mTargetAngle;
		
		public float mSmoothTime;
		
		public float mCurrentAngleOffset;
		
		public float mSpeed;
		
		public bool mSaved;
	}
	
	private CheckPointData mCheckPointData = new CheckPointData();
}
