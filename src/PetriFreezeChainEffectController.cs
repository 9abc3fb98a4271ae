/*
 * Fires one petri-freeze projectile at each enemy found in a sphere around this effect's position
 * when it activates. OnActivate builds a pool of deactivated projectile instances once, sized by
 * the spawn manager's total enemy count. TriggerAttack then collects enemy CharacterControllers,
 * binds mChainTree to the pool, gives each slot the next-nearest enemy, configures and launches
 * the projectiles, and releases the slots. mChainList persists and is reused across activations,
 * while mChainTree points at it only during a single attack. Freeze time grows with the number of
 * times chapter 4 has been completed.
 */
using System.Collections.Generic;
using UnityEngine;

//Chain variant of the Petri Freeze effect
//Generates a batch of petri freeze projectiles, one for each enemy in range.

[System.Serializable]
public class PetriFreezeChainEffectController : effectInstanceManager 
{
	/// <summary>
	/// One projectile slot: the pooled projectile object and its controller, plus the enemy it
	/// targets and the per-enemy values that ProcessChainTree hands to the projectile.
	/// </summary>
	public class Chain 
	{
		public Transform 	mTarget;
		public PetriFreezeEffectController	mEffect;
		public GameObject 	mPetriObject;
		public GameObject	mEnemyObj;
		public CharacterController mController;
		public float		mFreezeTime;
        public bool mIsBoss;
	}
	
	/// <summary>
	/// Chapter whose completion count, read in OnAwake, sets mSpecialLevel.
	/// </summary>
	public const int 		kAvailableChapter = 4;
	private int				mEnemiesHitByChain = 0;
	public GameObject		mPetriFreezeTrailPrefab;
	
	//Chain config
	private int				mLayerMask;
	
	//Chain data	
	private Chain[] mChainTree = null;
	
	//Custom attributes
	private amiraController	mAmiraController;	//Player controller
	/// <summary>
	/// Never below 1; used as a multiplier in the freeze-time formula.
	/// </summary>
	private float	mSpecialLevel;
	
	//Resuable array
	private Chain[]		mChainList = null;
	
	//Inner coutner
	public int			mCount = 0;
	
	//Multi chain
	private int 	mChainLevels = 1;
	/// <summary>
	/// Radius of the OverlapSphere that selects targets.
	/// </summary>
	public float 	mChainLevelRadiusMax  = 20.0f;
	
	//Petri Freeze target settings
	public float 	mDamageAmount  = 300.0f;
	public float 	mFreezeEnemyDurationInSecs  = 2.0f;
	public float 	mGiveUpIfEnemyAboveY  = 1.0f;
	public float 	mStartDelayInSec  = 1.0f;
	
	//Temporary containers
	private List<Collider> mRetrievedColliders = new List<Collider>(20);
	/// <summary>
	/// Replaced by the spawn manager's total enemy count when the pool is built; otherwise it only
	/// appears in the error message.
	/// </summary>
	private int mMaxEnemies = 5;
	
	protected override void OnAwake()
	{
		base.OnAwake();
		
		if( mPetriFreezeTrailPrefab == null )
		{
			Debug.LogError("Petri-Freeze Trail Effect Prefab not set!");
			return;
		}
		
		mAmiraController = Onslaught.Instance.ActiveChapter.Player.GetComponent<amiraController>();
		
		// Bit mask with only the Enemy layer set, for the OverlapSphere query.
		mLayerMask = 1 << LayerMask.NameToLayer("Enemy");
		
		LoadSavePersistentData data = Onslaught.Instance.PersistentData;
		int slot = Onslaught.Instance.Options.SaveSlot;
		mSpecialLevel = (float)data.GetChapterCompleteCount(slot, kAvailableChapter);
		// A completion count of 0 becomes 1, so players who have never completed the chapter still
		// get the level-1 duration.
		mSpecialLevel = mSpecialLevel < 1.0f ? 1.0f : mSpecialLevel;
		
		mEnemiesHitByChain = 0;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		DestroyChainTree();
	}
	
	protected override void OnActivate()
	{
		base.OnActivate();
		
		// Recomputed on each activation, so the mask is set even when OnAwake returned early
		// because the prefab was missing.
		mLayerMask = 1 << LayerMask.NameToLayer("Enemy");
		
		// The pool must exist before TriggerAttack, which binds mChainTree to it.
		InstantiateChainTree();
		
		TriggerAttack();
	}
	
	private void TriggerAttack()
	{
		Vector3 origin = transform.position;
		
		//Single Chain - Primary-Secondary
		{
			// Returns every collider on the Enemy layer within the radius. Only
			// CharacterController colliders are counted, so the enemy count equals the number of
			// CharacterControllers found.
			Collider[] retrievedColliders = Physics.OverlapSphere(origin, mChainLevelRadiusMax, mLayerMask);
			foreach ( Collider c in retrievedColliders )
			{
				if ( c is CharacterController )
				{
					mEnemiesHitByChain++;
					mRetrievedColliders.Add( c );
				}
			}
		}
		
		//If we found atleast 1 enemy, we initiate the effect
		if ( mEnemiesHitByChain > 0 && mChainTree == null )
		{
			// Runs only when no chain is bound. These four calls must stay in this order because
			// each one reads the slots and mCount set by the previous one, and ClearChainTree
			// unbinds the chain so the next activation can fire.
			CreateChainTree( mEnemiesHitByChain );
			AddCollidersToChainTree(mRetrievedColliders, origin);
			ProcessChainTree();
			ClearChainTree();
		}
		
		//Always clear our containers!
		mRetrievedColliders.Clear();
	}
	
	/// <summary>
	/// Scans linearly for the collider nearest the origin by squared distance and removes it from
	/// the list, so repeated calls return enemies in order of increasing distance. A collider 99999
	/// or more squared units away (about 316 units) is never chosen and yields null.
	/// </summary>
	Collider GetClosestColliderAndRemoveFromList( Vector3 origin, List<Collider> colliders )
	{
		if ( colliders == null || colliders.Count == 0 )
			return null;
		
		int index = -1;
		float minSqDist = 99999.0f;
		for( int i = 0; i < colliders.Count; ++ i )
		{
			float sqDist = ( colliders[i].transform.position - origin ).sqrMagnitude;
			if ( sqDist < minSqDist )
			{
				index = i;
				minSqDist = sqDist;
			}
		}
		
		if ( index != -1 )
		{
			Collider c = colliders[index];
			colliders.Remove( c );
			return c;
		}
		
		return null;
	}
	
	/// <summary>
	/// Binds mChainTree to the pooled array and sets mCount to the enemy count. If the pool was
	/// never built, it first creates a one-slot pool. If the count exceeds the pool size, it logs
	/// an error and leaves mChainTree null, so no projectile is launched.
	/// </summary>
	void CreateChainTree( int numEnemiesHitByChain )
	{
		//Create new list
		if ( mChainList == null )
		{
			mChainList = new Chain[1];
			mChainList[0] = new Chain();
			GameObject go = (GameObject)Instantiate( mPetriFreezeTrailPrefab, Vector3.zero, Quaternion.identity );
			if ( go != null )
			{
				go.GetComponent<PetriFreezeEffectController>().Deactivate(true);
				go.transform.parent = Onslaught.Instance.ActiveChapter.transform;
				mChainList[0].mPetriObject = go;
			}
		}
		
		if ( numEnemiesHitByChain > mChainList.Length )
		{
			Debug.LogError("Number of enemies " + numEnemiesHitByChain + " is greater than Max supported " + mMaxEnemies + "!");
			return;
		}
		
		mChainTree = mChainList;
		mCount = numEnemiesHitByChain;
		
		for( int i = 0; i < mCount; ++ i )
		{
			// Caches each slot's projectile controller. A missing component stops the loop with an
			// error, and later slots are not refreshed.
			mChainTree[i].mEffect = mChainTree[i].mPetriObject.GetComponent<PetriFreezeEffectController>();
			if ( mChainTree[i].mEffect == null )
			{
				Debug.LogError("Prefab " + mPetriFreezeTrailPrefab.name + " Could not find the PetriFreezeEffectController component!");
				return;
			}
		}
	}
	
	/// <summary>
	/// Unbinds the slots after launch so the next activation can fire again; the projectile objects
	/// stay in mChainList for reuse.
	/// </summary>
	void ClearChainTree()
	{
		for( int i = 0; i < mCount; ++ i )
		{
			mChainTree[i].mTarget = null;
		}
		
		mCount = 0;
		
		mEnemiesHitByChain = 0;
		mChainTree = null;
	}
	
	/// <summary>
	/// Destroys the projectiles of the slots currently bound; returns without doing anything when
	/// no chain is bound.
	/// </summary>
	void DestroyChainTree()
	{
		if ( mChainTree == null )
			return;
		
		for( int i = 0; i < mCount; ++ i )
		{
			Destroy( mChainTree[i].mEffect.gameObject );
		}
		
		mCount = 0;
		mChainTree = null;
	}
	
	/// <summary>
	/// Gives slot i the i-th nearest enemy. A slot keeps a null target, and ProcessChainTree skips
	/// it, unless the enemy root has both an enemyController and a CharacterController.
	/// </summary>
	void AddCollidersToChainTree( List<Collider> colliderList, Vector3 origin )
	{
		if ( colliderList == null )
		{
			Debug.LogError("Collider list provided is null!");
			return;
		}
		
		for( int i = 0; i < mCount; ++ i )
		{
			mChainTree[i].mTarget = null;
			Collider closestCollider = GetClosestColliderAndRemoveFromList( origin, colliderList );
			if ( closestCollider != null )
			{
				Transform enemyRoot = GetGrandParent( closestCollider.transform );
				mChainTree[i].mEnemyObj = enemyRoot.gameObject;
				if ( enemyRoot.gameObject != null )
				{
					enemyController enemycontroller = mChainTree[i].mEnemyObj.GetComponent<enemyController>();
					if ( enemycontroller != null )
					{
						CharacterController c  = mChainTree[i].mEnemyObj.GetComponent<CharacterController>();
						if( c != null )
						{
							mChainTree[i].mController = c;
						}

						if ( c != null )
						{
							mChainTree[i].mTarget = closestCollider.transform;
							//Freeze duration according to specialLevel
							float t = mFreezeEnemyDurationInSecs + mFreezeEnemyDurationInSecs * mSpecialLevel * 0.5f;
							//'half-duration' if the enemy type is not Weak
							if ( enemycontroller.GetEnemyType() != enemyController.EnemyType.Weak )
								t *= 0.5f;

							//if it's a boss, it deals damage
							if ( enemycontroller.GetEnemyType() == enemyController.EnemyType.Boss )
							{
								// For bosses, the projectile deals mDamageAmount instead of
								// passing the freeze time as damage (see
								// PetriFreezeEffectController.OnUpdate).
								mChainTree[i].mIsBoss = true;
							}
							else
							{
								mChainTree[i].mIsBoss = false;
							}

							// Worked example with the default 2 seconds: level 3 gives 2 + 2*3*0.5
							// = 5 seconds, which is halved to 2.5 for any type other than Weak,
							// bosses included.
							mChainTree[i].mFreezeTime = t;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Copies the per-slot values and shared settings into each targeted projectile, then starts
	/// it. The delayed start runs as a coroutine hosted by the player's controller rather than by
	/// this effect.
	/// </summary>
	void ProcessChainTree()
	{
		for( int i = 0; i < mCount; ++ i )
		{
			if ( mChainTree[i].mTarget != null && mChainTree[i].mEffect != null )
			{
				//Set target timer
				mChainTree[i].mEffect.StartDelayInSec = mStartDelayInSec;
				//Set origin position
				mChainTree[i].mEffect.OriginTransform = mAmiraController.PelvisTransform;
				//Set target
				mChainTree[i].mEffect.TargetTransform = mChainTree[i].mTarget;
				//Set damange
				mChainTree[i].mEffect.AttackDamage = mDamageAmount;
				AIController ai = mChainTree[i].mEnemyObj.GetComponent<AIController>();
				mChainTree[i].mEffect.Controller = mChainTree[i].mController;
				mChainTree[i].mEffect.FreezeTime = mChainTree[i].mFreezeTime;
				mChainTree[i].mEffect.GiveUpY = mGiveUpIfEnemyAboveY;
				mChainTree[i].mEffect.IsBoss = mChainTree[i].mIsBoss;

				if ( mStartDelayInSec > 0.0f ) //Start Delayed Activation
				{
					mAmiraController.StartCoroutine( mChainTree[i].mEffect.ActivateDelayed() );
				}
				else //Activate immediately
				{
					mChainTree[i].mEffect.Activate(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Builds the pool once per component: one deactivated projectile per enemy the spawn manager
	/// reports, each parented under the active chapter. If no spawn manager is found, mChainList
	/// stays null and CreateChainTree falls back to its one-slot pool.
	/// </summary>
	private void InstantiateChainTree()
	{
		//Create new list
		if ( mChainList == null )
		{
			enemySpawnManager spawnManager = null;
			GameObject maybeSpawnManager = GameObject.FindWithTag("Enemy Spawn Manager");
			if ( maybeSpawnManager != null )
			{
				spawnManager = maybeSpawnManager.GetComponent<enemySpawnManager>();
			}
			if ( spawnManager != null )
			{
				mMaxEnemies = spawnManager.GetEnemiesCountAllTypes();
				mChainList = new Chain[mMaxEnemies];

				for( int i = 0; i < mMaxEnemies; ++ i )
				{
					mChainList[i] = new Chain();
					GameObject go = (GameObject)Instantiate( mPetriFreezeTrailPrefab, Vector3.zero, Quaternion.identity );
					if ( go != null )
					{
						go.GetComponent<PetriFreezeEffectController>().Deactivate(true);
						go.transform.parent = Onslaught.Instance.ActiveChapter.transform;
						mChainList[i].mPetriObject = go;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Walks up from the collider's transform, at most maxLevel steps, and stops at the first
	/// transform that carries an enemyController. If none is found, it returns the topmost
	/// transform reached, such as the root of a shallower hierarchy.
	/// </summary>
	private Transform GetGrandParent( Transform transform, int maxLevel = 6 )
	{
		Transform current = transform;
		Transform parent = current.parent;
		for( int i = 0; parent != null && i < maxLevel; current = parent, parent = current.parent, ++i )
		{
			if ( current.gameObject != null && current.gameObject.GetComponent<enemyController>() != null )
				break;
		}
		
		return current;
	}
}
