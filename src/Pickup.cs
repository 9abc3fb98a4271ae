/*
 * A health or mana pickup that flies out from its spawn point, hovers, then homes in on the player
 * and applies its modifier on reaching them. Update runs a three-state machine, kSpawn to kRest to
 * kCollect, and kSpawn can also jump straight to kCollect. In every state except kRest the pickup
 * moves by a clamped steering force. Enable places and activates a pooled instance, OnEnable picks
 * the outward target, and Disable hands the object back to its pool. All instances share one
 * seeded random generator and one parameter object per type.
 */
using UnityEngine;

public class Pickup : MonoBehaviour, IMustReset, ICheckPointSupport
{
	private const int kPickupChildParticleSystemCloudIndex = 1;
	private const int kPickupChildParticleSystemGlowIndex = 2;

	// Parameters
	static private PickupParams ManaPickupParams = new PickupParams(25.0f, 12.0f, new Color (178.0f/255.0f, 88.0f/255.0f, 0.0f/255.0f, 188.0f/255.0f),new Color(255.0f/255.0f, 224.0f/255.0f, 99.0f/255.0f, 150.0f/255.0f));
	static private PickupParams HealthPickupParams = new PickupParams(25.0f, 12.0f, new Color (129.0f/255.0f, 0.0f/255.0f, 0.0f/255.0f, 188.0f/255.0f), new Color(255.0f/255.0f, 23.0f/255.0f, 23.0f/255.0f, 150.0f/255.0f));
	/// <summary>
	/// A shared fixed seed, so the sequence of random bounce speeds, spread angles and distances
	/// repeats from run to run.
	/// </summary>
	static protected int mRandomSeed = 12345;
	static protected RandomGenerator mRandom = null;
	/// <summary>
	/// Points at the shared static parameters for the type, so changing a field affects every
	/// pickup of that type.
	/// </summary>
	public PickupParams mPickupParams;
	
	public ePickupType PickupType;
	private GameObject mPlayerGo;
	
	// Per instance state
	protected ePickupState mState;
	
	// Targets and velocities
	protected Vector3 mTargetPos;
	protected Vector3 mVelocity = new Vector3(0.0f,0.0f,0.0f);
	
	protected float mkMaxSpeed = 15.0f;
	protected float mkMaxForce = 3.0f;
	protected float mkMaxArriveRadius = 6.0f;
	
	protected float mBounceSpeed = 8.0f;
	
	protected float mAge = 0.0f;
	
	private CameraFollow mCameraFollow = null;
	private int mLayerMask;
	
	// Flags
	private ObjectPool objectPool;
	private bool bRadiateOutOnEnable = true;
	
	public enum ePickupType
	{
		kHealth = 0,
		kMana,
	};
	
	public enum ePickupState
	{
		kSpawn = 0,
		kRest,
		kCollect,
	};
	
	public class PickupParams
	{
		public PickupParams(float m, float l, Color c, Color g)
		{
			Modifier = m;
			Lifespan = l;
			cloudColor = c;
			glowColor = g;
		}
		public float Modifier;
		public float Lifespan;
		public Color cloudColor;
		public Color glowColor;
	};
	
	private void Awake()
	{
		if (mRandom == null)
		{
			mRandom = new RandomGenerator( mRandomSeed );
		}
		
		// Wall, Floor and Invisible Wall, used for the outward-target clamp and for the ground
		// check in kRest.
		mLayerMask = 	(1 << LayerMask.NameToLayer("Wall")) + 
						(1 << LayerMask.NameToLayer("Floor")) +
						(1 << LayerMask.NameToLayer("Invisible Wall"));
		
		SetParameters( PickupType );
		// The pickup stays inactive until Enable is called.
		Disable();
	}
	
	void Start()
	{
		ResetPickup();
		mCameraFollow = Onslaught.Instance.GetMainCameraGO().GetComponent<CameraFollow>();
	}

	void Update()
	{
		// face the camera
		transform.LookAt(transform.position + (Camera.main.transform.rotation * Vector3.back), (Camera.main.transform.rotation * Vector3.up));
		
		// Squared distances are used below: 10 is about 3.16 units, 3 is about 1.73 units and 0.25
		// is 0.5 units.
		float playerDistSqr = (mPlayerGo.transform.position-transform.position).sqrMagnitude;
		
		if ( mState == ePickupState.kSpawn )
		{
			// Spawn ends on reaching the outward target, or switches to collection if the player
			// is close after half a second.
			if ( (mTargetPos - transform.position).sqrMagnitude < 3.0f )
			{
				mState = ePickupState.kRest;
			}
			else if ( playerDistSqr < 10.0f && mAge > 0.5f )
			{
				mState = ePickupState.kCollect;
			}
		}
		else if ( mState == ePickupState.kRest )
		{
			// Rest ends when the player comes close, while the boss-battle camera is active, or
			// when no Wall, Floor or Invisible Wall lies within 5 units below.
			if( playerDistSqr < 10.0f || mCameraFollow.CameraType == CameraFollow.eCameraType.kBossBattle || !Physics.Linecast(transform.position, transform.position + (Vector3.down * 5.0f), mLayerMask ) )
			{
				mState = ePickupState.kCollect;
				// A smaller arrive radius once collecting; SeekPosition reads it only when slowing
				// down.
				mkMaxArriveRadius = 2.0f;
				mTargetPos = mPlayerGo.transform.position;				

			}
		}
		else if ( mState == ePickupState.kCollect )
		{
			mTargetPos = mPlayerGo.transform.position;
			
			// lerp back to me
			if ( playerDistSqr < 0.25f )
			{
				// Swallowed by the player
				if ( PickupType == ePickupType.kHealth )
				{
					mPlayerGo.SendMessage("ModifyHealthMessage", mPickupParams.Modifier);
				}
				else if ( PickupType == ePickupType.kMana )
				{
					mPlayerGo.SendMessage("ModifyManaMessage", mPickupParams.Modifier);
				}
				
				// Disable returns the pickup to its pool, which also stops further updates.
				Disable();
				
			}
		}
		
		if ( mState != ePickupState.kRest )
		{
			// Seek Pos
			Vector3 force = SeekPosition(mTargetPos, false);
			
			// Add to vel
			mVelocity += force;
			// Speed is capped at 15. The position step is velocity times timeScale, so the step
			// size is per frame rather than per second.
			mVelocity = Vector3.ClampMagnitude( mVelocity, mkMaxSpeed );
            // Update pos
            transform.position = transform.position + (mVelocity * Time.timeScale);

			// Avoid terrain
            AvoidTerrain();

		}
		else
		{
			// bounce on the spot
			Vector3 pos = transform.position;
			// The bob height ranges from 0.5 to 1.0.
			pos.y = Mathf.Sin( Time.time * mBounceSpeed ) * 0.25f + 0.75f;
			transform.position = pos;
		}

		mAge += Time.deltaTime;
		// The default lifespan is 12 seconds for both types and applies in every state.
		if ( mAge > mPickupParams.Lifespan )
		{
			Disable();
		}
	}
	
	public void SetParameters( ePickupType type )
	{
		PickupType = type;
		
		if ( type == ePickupType.kHealth )
		{
			mPickupParams = HealthPickupParams;
		}
		else if ( type == ePickupType.kMana )
		{
			mPickupParams = ManaPickupParams;
		}
	}
	
	void OnEnable()
	{
		ResetPickup();
		
		// Set target to radiate instantly
		Vector3 awayFromPlayer = -1.0f*(mPlayerGo.transform.position-transform.position).normalized;
		Quaternion rot = Quaternion.AngleAxis(mRandom.Range(-45.0f, 45.0f), Vector3.up );
		awayFromPlayer = rot * awayFromPlayer;
		
		mTargetPos = transform.position;
		
		if (bRadiateOutOnEnable)
		{
			// Outward travel of 4 to 6 units.
			mTargetPos += awayFromPlayer * mRandom.Range(4.0f, 6.0f);
		}
		
		// Check whether we've collided
		RaycastHit hit;
		if ( Physics.Linecast(transform.position, mTargetPos, out hit, mLayerMask ) )
		{
			// The target is pulled back 0.1 units from the blocking surface toward the start
			// point.
			mTargetPos = hit.point - awayFromPlayer*0.1f;
		}
	}
	
	public void OnCheckPointRestore()
	{
		Reset();
	}

	public void OnCheckPointSave()
	{
	}
	
	public void Reset()
	{
		Disable();
		
		ResetPickup();
	}

	/// <summary>
	/// Returns to kSpawn and restarts the age. The bounce speed drifts by up to 0.5 on every reset,
	/// and the drift accumulates.
	/// </summary>
	public void ResetPickup()
	{
		mState = ePickupState.kSpawn;
		
		// Only the heights are reset here; OnEnable sets the full target afterwards.
		mTargetPos.y = 0.5f;
		mVelocity.y = 0.2f;
		
		mAge = 0.0f;
		
		mBounceSpeed += mRandom.Range(-0.5f, 0.5f);
	}
	
	/// <summary>
	/// Entry point for pooled spawns. Disables the pickup if no player exists, and only moves a
	/// pickup that is already enabled. Otherwise it activates the object, which triggers OnEnable.
	/// </summary>
	public void Enable(Vector3 position, bool bRadiateOutOnEnable, ObjectPool parentPool=null)
	{
		objectPool = parentPool;
		this.bRadiateOutOnEnable = bRadiateOutOnEnable;
		mPlayerGo = Onslaught.Instance.ActiveChapter.Player;
		if( mPlayerGo == null )
		{
			Disable();
			return;
		}

		gameObject.transform.position = position;
		
		if ( enabled )
			return;
		
		gameObject.SetActive(true);
		enabled = true;
	}
	
	public void Disable()
	{
		// Recycles the object to its owning pool once; the reference is then cleared so a later
		// Disable does not recycle it again.
		if (objectPool != null)
		{
			objectPool.Recycle (this.gameObject);
		}
		objectPool = null;
		gameObject.SetActive(false);
		enabled = false;
	}
	
	/// <summary>
	/// Steering toward the target: the desired per-frame velocity minus the current velocity,
	/// clamped to mkMaxForce. With speed 15 and a 0.02 s frame, the desired vector has length 0.3.
	/// Callers here pass false, so the slowdown branch is not taken.
	/// </summary>
	private Vector3 SeekPosition( Vector3 target, bool bSlowdown )
	{
		Vector3 steer = new Vector3(0.0f,0.0f,0.0f);
		Vector3 desired = target - transform.position;
		
		float len = desired.magnitude;
		if ( len > 0.0f )
		{
			float speed = mkMaxSpeed;

			desired = desired.normalized;
			
			if ( bSlowdown && len < mkMaxArriveRadius )
			{
				speed = (mkMaxSpeed * len/mkMaxArriveRadius);
				desired = desired * speed * Time.deltaTime;
			}
			
			desired = desired * speed * Time.deltaTime;

			steer = desired - mVelocity;
			steer = Vector3.ClampMagnitude( steer, mkMaxForce );
		}
		
		return steer;
	}

	private void AvoidTerrain()
	{
		// Keeps the pickup at a height of 0.2 or more and makes its vertical velocity
		// non-positive.
		if ( transform.position.y < 0.2f )
		{
			transform.position = new Vector3( transform.position.x, 0.2f, transform.position.z );
			mVelocity.y = -Mathf.Abs(mVelocity.y);
		}
	}
	
	public static ePickupType GetRandomPickupType()
	{
		ePickupType type = ePickupType.kHealth;
		
		// Uses UnityEngine.Random, not the seeded generator, so this choice does not follow the
		// shared seed.
		if ( Random.value < 0.5 )
		{
			type = ePickupType.kMana;
		}
		else
		{
			type = ePickupType.kHealth;
		}
		
		return type;
	}

	/// <summary>
	/// Alternates between the two types; any other value yields kMana.
	/// </summary>
	public static ePickupType NextPickupType( ePickupType type )
	{
		ePickupType eType = ePickupType.kMana;
	
		if ( type == ePickupType.kHealth )
		{
			eType = ePickupType.kMana;
		}
		else if ( type == ePickupType.kMana )
		{
			eType = ePickupType.kHealth;
		}
		
		return eType;
	}
}
