/*
 * Runs a sequence of lamp drops while the player stays in the trigger volume. Start collects the
 * player, region and pools, sets each lamp's speed, takes one crosshair object and shuffles the
 * lamps. OnTriggerStay picks the next lamp, places the crosshair under it with a random warning
 * time, and calls Drop. The lamp reads that warning time through CrosshairStartTime and
 * CrosshairTime. When the lamp lands it calls SpawnImpactParticles, which places a pooled impact
 * object and clears mLampController so the next drop can start.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drops its lamps one at a time, in the order RandomizeLamps shuffles them into, while the player
/// stays inside, at least mDropTime seconds apart, with only one lamp falling at a time.
/// </summary>
public class DroppingLampTrigger : MonoBehaviour, ICheckPointSupport
{
	private struct CheckPointData
	{
		public bool mIsActivated;
		public bool mSaved;
	}
	
	/// <summary>
	/// Cap on impact objects tracked at once. Reset empties the list and RemoveImpactParticles
	/// shrinks it.
	/// </summary>
	private const int mMaxImpactObjects = 4;
	
	public	DroppingLampController[]	mAffectedObjects;
	
	public	float	mDropTime;

	// We clear this out first if we use it multiple times per pickup
	private List<GameObject> mImpactObjects = new List<GameObject>(mMaxImpactObjects);

	// Drop Speed for the impact object
	public	float			mDropSpeed = 9.8f;
	
	// The amount of time before the collider should be enabled
	public	float			mColliderTime = 0.3f;
	/// <summary>
	/// Warning time for the current drop, drawn from [mCrosshairMinTime, mCrosshairMaxTime] in
	/// ActivateCrosshair.
	/// </summary>
	private	float			mCrosshairTime = 1.5f;

	public	float			mCrosshairMinTime = 1.5f;
	public	float			mCrosshairMaxTime = 3.5f;

	private bool 			mbIsActivated;
	private CheckPointData	mCheckPointData;
	
	/// <summary>
	/// Lamp that is falling now; while it is non-null no new drop starts.
	/// </summary>
	private DroppingLampController mLampController;
	
	protected OnslaughtResourceManager mResourceManager;
	protected GameObject mPlayer;
	protected GameObject mRegionGo;
	protected amiraController mPlayerController;
	
	private float	mLastDropTime;
	/// <summary>
	/// Index of the next lamp in mAffectedObjects. Once it reaches the array length no more lamps
	/// drop until Reset.
	/// </summary>
	private int		mLastLamp;
	
	private GameObject mCrosshair;
	private float	   mCrosshairStartTime;
	private bool mShowCrosshair;
	private Vector3	mCrosshairPos = new Vector3(-999.0f, -999.0f, -999.0f);	// Make sure this is way outside the valid play area.

	private ObjectPool mLampPool = null;
	private ObjectPool mCrosshairPool = null;

	public float CrosshairTime
	{
		get { return mCrosshairTime; }
	}
	
	public float CrosshairStartTime
	{
		get { return mCrosshairStartTime; }
	}
	
	// Use this for initialization
	protected void Start()
	{
		mbIsActivated = false;
		
		mResourceManager = Onslaught.Instance.ResourceManager;
		
		mShowCrosshair = false;
		
		if(mResourceManager == null)
			Debug.LogError("Resource Manager not found! Dropping lamps will not trigger!");
		
		mPlayer = Onslaught.Instance.ActiveChapter.Player;
		
		if(mPlayer == null)
		{
			Debug.LogError("Couldn't find Player GameObject!");
		}
		else
		{
			mPlayerController = mPlayer.GetComponent<amiraController>();
			
			if(mPlayerController == null)
				Debug.LogError("Couldn't find Player Controller!");
		}
		
		mRegionGo = GameObject.FindWithTag("Region");
		
		if(mRegionGo == null)
			Debug.LogError("Region Game Object not found! Dropping lamps will not trigger!");
		
		mLastDropTime = Time.time;
		
		// Setup pool
		PoolManager pm = null;
		if (Onslaught.Instance.ActiveChapter != null) {
			pm = Onslaught.Instance.ActiveChapter.GetPoolManager();
		}
		if (pm != null) {
			this.mLampPool = pm.GetPool("HiveLampTrapBreak");
			this.mCrosshairPool = pm.GetPool("HiveLampTrapTarget");
		}
		
		// Setup Lamps
		if(mAffectedObjects.Length == 0)
		{
			Debug.LogError("No Dropping Lamps found for this trigger! Please fix!");
		}
		else
		{
			for(int i=0; i<mAffectedObjects.Length; i++)
			{
				DroppingLampController lamp = mAffectedObjects[i];

				if(lamp != null)
					lamp.Speed = mDropSpeed;
			}
		}
		
		mImpactObjects.Clear();

		// One crosshair object is reused for every drop; it is moved, not spawned each time.
		mCrosshair = mCrosshairPool.GetPoolItem(mRegionGo);

		DeactivateCrosshair();
		
		RandomizeLamps();
	}

	protected void OnTriggerStay(Collider other)
	{
		// A drop needs three things: lamps left, mDropTime seconds since the last drop, and no
		// lamp still falling. Example with mDropTime 2: a lamp dropped at 10 s that lands at 13 s
		// lets the next drop start at 13 s, and one that lands at 11 s makes the next wait until
		// 12 s.
		if(mAffectedObjects != null && mLastLamp < mAffectedObjects.Length)
		{
			float timeElapsedSinceLastDrop = Time.time - mLastDropTime;
			if(timeElapsedSinceLastDrop >= mDropTime && mLampController == null)
			{
				if(other.CompareTag("Player"))
				{
					mLampController = mAffectedObjects[mLastLamp];
					
					if(mLampController != null)
					{
						mLampController.LampTrigger = this;
						mLampController.Speed = mDropSpeed;

						Vector3 lampPos = mLampController.transform.position;
						
						ActivateCrosshair(lampPos);
						
						mLampController.Drop();
					}
					
					// The index advances even when the slot is null, so empty entries are skipped,
					// not retried.
					mLastLamp++;
					mLastDropTime = Time.time;
				}
			}
			else
			{
				// Once the crosshair time has passed, a stay event that does not start a drop
				// moves the crosshair back to its parking spot.
				if(Time.time - mCrosshairStartTime >= mCrosshairTime)
					DeactivateCrosshair();
			}
		}
	}
	
	/// <summary>
	/// Lamps are not reshuffled here, so after a reset they drop in the same order as before.
	/// </summary>
	public void Reset()
	{
		if(mAffectedObjects != null)
		{
			for(int i=0; i < mAffectedObjects.Length; i++)
			{
				DroppingLampController lamp = mAffectedObjects[i];
				
				if(lamp != null)
					lamp.Reset();
			}
		}
		
		mImpactObjects.Clear();
		
		mLastLamp = 0;
		mbIsActivated = false;
		// Re-enables this object's collider so stay events can start the sequence again.
		this.collider.enabled = true;
	
		mLastDropTime = Time.time;
	}

	void ActivateCrosshair(Vector3 pos)
	{
		// The crosshair sits just above the ground plane directly under the lamp, whatever the
		// lamp's height.
		pos.y = 0.01f;

		if(mCrosshair != null)
		{
			mCrosshairStartTime = Time.time;
			mCrosshairTime = Random.Range(mCrosshairMinTime, mCrosshairMaxTime);
			mCrosshair.transform.position = pos;
			ParticleSystem group = mCrosshair.GetComponent<ParticleSystem>();
			if (group != null)
			{
				group.enableEmission = true;
				group.Play();
			}
		}
	}
	
	void DeactivateCrosshair()
	{
		if(mCrosshair != null)
		{
			mCrosshair.transform.position = mCrosshairPos;
			if (mShowCrosshair)
			{
				ParticleSystem group = mCrosshair.GetComponent<ParticleSystem>();
				if (group != null)
				{
					group.enableEmission = false;
					group.Stop();
				}
			}
		}
	}

	/// <summary>
	/// Called by a lamp from its Destroy. Every path, including the cap, clears mLampController, so
	/// the next lamp can drop even when no impact object is made.
	/// </summary>
	public void SpawnImpactParticles()
	{
		if(mImpactObjects.Count >= mMaxImpactObjects)
		{
			Debug.LogWarning("Already spawned max number of impact objects ["+mMaxImpactObjects.ToString()+"]");
			mLampController = null;
			return;
		}

		if(mRegionGo != null && mResourceManager != null)
		{
			GameObject go = mLampPool.GetPoolItem(mRegionGo);

			if(go != null)
			{
				// The impact object takes the position of the lamp that just landed, which the
				// lamp clamped to its ground height.
				go.transform.position = mLampController.transform.position;
				
				mImpactObjects.Add(go);
				
				HiveLampFireballController controller = go.GetComponent<HiveLampFireballController>();
				if(controller != null)
				{
					controller.ColliderTime = mColliderTime;
					controller.EnableTrigger();
					
					if(mPlayerController != null)
					{
						// Calculate direction from player
						Vector3 dir = go.transform.position - mPlayerController.transform.position;

						// The vector runs from the player to the impact point and is not
						// normalized here.
						controller.Direction = dir;
					}

					controller.LampTrigger = this;
				}
			}
			else
			{
				Debug.LogError("Failed to create Dropping Lamp impact particle object!");
			}
		}
		
		mLampController = null;
	}
	
	public void RemoveImpactParticles(GameObject obj)
	{
		mImpactObjects.Remove(obj);
	}
	
	void RandomizeLamps()
	{
		// Shuffles the order the lamps drop in, so each start of the trigger drops them in a new order.
		for(int i=0; i<mAffectedObjects.Length; i++)
		{
			// Fisher–Yates shuffle. Random.Range with ints excludes the upper bound, so slot i
			// swaps with a random slot from i to the end. For example, with 3 lamps i=0 picks 0–2,
			// i=1 picks 1–2 and i=2 picks 2.
			int swap = Random.Range(i, mAffectedObjects.Length);
			DroppingLampController lamp = mAffectedObjects[swap];
			mAffectedObjects[swap] = mAffectedObjects[i];
			mAffectedObjects[i] = lamp;
		}
	}

	#region ICheckPointSupport implementation
	
	/// <summary>
	/// Restores the saved activation flag if a save happened. When the trigger is not activated, it
	/// resets the lamps, the impact list and the drop index.
	/// </summary>
	public void OnCheckPointRestore ()
	{
		if(mCheckPointData.mSaved)
			mbIsActivated = mCheckPointData.mIsActivated;
		
		if(!mbIsActivated)
			Reset();
	}
	
	public void OnCheckPointSave ()
	{
		mCheckPointData.mSaved = true;
		mCheckPointData.mIsActivated = mbIsActivated;
	}

	#endregion

}
