/*
 * Controls one falling lamp for a DroppingLampTrigger. After Drop enables it, Update sways the
 * lamp around its vertical axis until the trigger's crosshair timer runs out. It then plays an
 * explosion sound once and moves the lamp along Direction until it reaches ground height or its
 * self-destruct time passes. Destroy asks the trigger to spawn impact particles, hides the lamp,
 * shakes the camera and disables the component. Reset returns the lamp to the position recorded in
 * Start.
 */
using UnityEngine;

public class DroppingLampController : MonoBehaviour {
	/// <summary>
	/// World height at which a falling lamp is clamped and destroyed.
	/// </summary>
	private const float mkYExplodePoint = 0.5f;
	// Sound-effect bags per state
	private static class SoundEffectBags {
		public static string[] Idle = { "sfx_chapter3_fireflypod_idle" };
		public static string[] Explosion = { "sfx_chapter3_fireflybomb", "sfx_chapter3_fireflybomb_2",
											 "sfx_chapter3_fireflybomb_3", "sfx_chapter3_fireflybomb_4" };
	}

	private Transform mTransform;
	/// <summary>
	/// Time the fall began. Update keeps overwriting it while the lamp sways, so mDestructInSec
	/// counts from the start of the fall, not from Drop.
	/// </summary>
	private float    mStartTimeInSec;
	public float	 mDestructInSec = 10.0f;
	private DroppingLampTrigger    mLampTrigger;

	private Vector3	mInitialPosition;
	
	private Vector3  mDirection = Vector3.down;
	
	private float	mDropSpeed = 9.8f;

	private float	mYRot;
	/// <summary>
	/// Sway rate picked in Drop from [-1, 1]. Its sign flips each time mYRot reaches its magnitude,
	/// so mYRot swings between -|mRandomRot| and +|mRandomRot|.
	/// </summary>
	private float	mRandomRot;
	
	private float kCameraShakeDuration = 0.65f;

	/// <summary>
	/// Makes the explosion sound play only once per fall; Start and Reset clear it.
	/// </summary>
	private bool 	mbTriggerExplosion;

	private AudioManager audioManager;
	
	public Vector3 Direction
	{
		set { mDirection = value; }
	}
	
	public float Speed
	{
		set { mDropSpeed = value; }
	}
	
	public float SelfDestructTime
	{
		set { mDestructInSec = value; }
	}
	
	public DroppingLampTrigger LampTrigger
	{
		set { mLampTrigger = value; }
	}
	
	/// <summary>
	/// Starts a fall: it re-enables Update, silences the idle loop and picks a new sway rate.
	/// </summary>
	public void Drop()
	{
		this.enabled = true;

		if( audioManager != null )
			audioManager.StopLoopingSounds();

		mStartTimeInSec = Time.time;
		
		mRandomRot = Random.Range ( -1.0f, 1.0f );
	}
	
	// Use this for initialization
	void Start ()
	{
		audioManager = gameObject.GetComponent<AudioManager>();
		
		mTransform = transform;
		
		mInitialPosition = mTransform.position;
		
		mbTriggerExplosion = false;

		if( audioManager != null ) {
			audioManager.Play( SoundEffectBags.Idle[0], true );
		}
	}
	
	/// <summary>
	/// Reset does not re-enable the component or undo the accumulated sway rotation; the next Drop
	/// re-enables it.
	/// </summary>
	public void Reset()
	{
		mTransform = transform;
		mTransform.position = mInitialPosition;
		
		mYRot = 0.0f;
		
		if (gameObject.renderer != null) {
			gameObject.renderer.enabled = true;
		}
		DrawChildren(true);

		mbTriggerExplosion = false;
		
		if( audioManager != null ) {
			audioManager.StopLoopingSounds();
			audioManager.Play( SoundEffectBags.Idle[0], true );
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if(enabled && mLampTrigger != null)
		{
			float timeSinceTriggerStart = Time.time - mLampTrigger.CrosshairStartTime;
			
			// The lamp waits for the trigger's random crosshair time. For example, a crosshair
			// started at 10.0 s with a time of 2.5 s makes the fall begin at 12.5 s.
			if(timeSinceTriggerStart >= mLampTrigger.CrosshairTime)
			{
				if( !mbTriggerExplosion ) {
					mbTriggerExplosion = true;

					if( audioManager != null ) {
						audioManager.StopLoopingSounds();
						audioManager.PlayRandomSoundEffect( SoundEffectBags.Explosion );
					}
				}


				//Use delta time for a fixed downward speed
				mTransform.position += mDirection * mDropSpeed * Time.deltaTime;
				

				// Clamping y before Destroy leaves the lamp exactly at ground height, and the
				// impact object is placed at the lamp's position.
				if(mTransform.position.y <= mkYExplodePoint)
				{
					mTransform.position = new Vector3(mTransform.position.x, mkYExplodePoint, mTransform.position.z);
					
					Destroy();
				}

				if( mDestructInSec <= Time.time - mStartTimeInSec ) {
					Destroy();
				}
				
			}
			else
			{
				// Example: with mRandomRot 0.5, mYRot reaches 0.5 after one second and the sign
				// flips. mYRot then falls to -0.5 two seconds later. Rotate adds mYRot degrees
				// every frame.
				mYRot += mRandomRot * Time.deltaTime;

				if( Mathf.Abs(mYRot) >= Mathf.Abs(mRandomRot) )
					mRandomRot = -mRandomRot;

				mTransform.Rotate( Vector3.up, mYRot );

				mStartTimeInSec = Time.time;
			}
		}
	}
	
	/// <summary>
	/// Ends a fall. SpawnImpactParticles also clears the trigger's current lamp, which lets the
	/// trigger drop the next one. Disabling the component stops Update until the next Drop.
	/// </summary>
	void Destroy()
	{
		// Spawn particles
		if(mLampTrigger != null)
		{
			mLampTrigger.SpawnImpactParticles();
		}
		
		DrawChildren(false);
		if (gameObject.renderer != null) {
			gameObject.renderer.enabled = false;
		}
		Onslaught.Instance.GetMainCameraGO().GetComponent<CameraFollow>().ActivateCameraShake(kCameraShakeDuration, transform.position);
		
		this.enabled = false;
	}

	/// <summary>
	/// Shows or hides renderers on children and grandchildren only; deeper descendants are left as
	/// they are. The lamp's own renderer is handled by the callers.
	/// </summary>
	void DrawChildren(bool on = true)
	{
		int count = gameObject.transform.childCount;
		for (int childIndex = 0; childIndex < count; childIndex++) {
			Transform child = gameObject.transform.GetChild(childIndex);
			GameObject childGO = child.gameObject;

			if(childGO != null)
			{
				if (childGO.renderer != null) {
					childGO.renderer.enabled = on;
				}

				int grandchildCount = childGO.transform.childCount;
				if (grandchildCount > 0)
				{
					for(int grandchildIndex=0; grandchildIndex < grandchildCount; grandchildIndex++) {
						Transform grandchild = childGO.transform.GetChild(grandchildIndex);
						GameObject grandchildGO = grandchild.gameObject;

						if (grandchildGO != null && grandchildGO.renderer != null) {
							grandchildGO.renderer.enabled = on;
						}
					}
				}
			}
		}
	}
}
