using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spawns enemies into one squad while the player stays in the trigger. It caps squad size per
/// type, caps total spawns per type, counts player kills, and saves and restores those counts at
/// checkpoints.
/// </summary>
public class enemySpawn : MonoBehaviour, IMustReset, ICheckPointSupport
{
    // events
    public class AllWeakDeadEvent : BaseEvent { }
    public class AllStrongDeadEvent : BaseEvent { }
    public class AllCommandersDeadEvent : BaseEvent { }
    public class AllDeadEvent : BaseEvent { }

    public AllWeakDeadEvent mAllWeakDeadEvent = new AllWeakDeadEvent();
    public AllStrongDeadEvent mAllStrongDeadEvent = new AllStrongDeadEvent();
    public AllCommandersDeadEvent mAllCommandersDeadEvent = new AllCommandersDeadEvent();
    public AllDeadEvent mAllDeadEvent = new AllDeadEvent();

    public bool mDebug = false;

    // ref
    private GameObject mPlayerGo = null;
    private GameObject mChapterGo = null;                                       // chapter reference
    private GameObject mEnemySquadGo = null;                                    // squad container object
    private LayerMask mSquadLayer;                                              // squad layer

    public enum eSpawnType
    {
        kClosest,
        kFurthest
    }
    /// <summary>
    /// kClosest uses the spawn point group nearest the player, kFurthest the one farthest away.
    /// </summary>
    public eSpawnType mSpawnType = eSpawnType.kFurthest;                         // min: spawn closest spawn area, max: spawn furthest spawn area
    public bool mDisableAIOnFirstSpawn = false;
    /// <summary>
    /// When set, other spawn areas leave this area's enemies alone when they collect enemies out of
    /// range.
    /// </summary>
    public bool mDisableEnemiesOutOfRangeCollection = false;
    
    // max number of enemy to spawn
    public int mWeakEnemiesSize = 20;                                           // maximum number of weak enemies in this spawn point 
    public int mStrongEnemiesSize = 4;                                          // maximum number of strong enemies in this spawn point
    public int mCommanderEnemiesSize = 2;                                       // maximum number of commander enemies in this spawn point  
    
    // max number of members that should be inside the squad at any given time
    public int mWeakEnemiesInSquadMax = 10;                                     // maximum number of weak enemies to spawn
    public int mStrongEnemiesInSquadMax = 2;                                    // maximum number of strong enemies to spawn
    public int mCommanderEnemiesInSquadMax = 1;                                 // maximum number of commander enemies to spawn
    
    // current counters
    private int mWeakEnemiesSpawned = 0;                                        // counter
    private int mStrongEnemiesSpawned = 0;                                      // counter
    private int mCommanderEnemiesSpawned = 0;                                   // counter

    private int mWeakEnemiesDead = 0;                                           // counter
    private int mStrongEnemiesDead = 0;                                         // counter
    private int mCommanderEnemiesDead = 0;                                      // counter

    private float mCollectEnemiesLapsedTime = 0;
    public float mCollectEnemiesOutsideRadius = 20.0f;
    private float mCollectEnemiesTimeInterval = 2.0f;

    private enemySpawnPointManager[] mEnemySpawnPointGroups = null;             // enemy spawn point group - only one is enabled at any given time depending on player position
    private enemySpawnManager mEnemySpawnManager = null;

    // transform
    private Transform mTransform = null;                                        // transform reference

    /// <summary>
    /// Only dead counts are backed up. On restore, the spawned counters are set from them too.
    /// </summary>
    private struct CheckPointData
    {
        public int mWeakEnemiesDead;                                            // backup for check point
        public int mStrongEnemiesDead;                                          // backup for check point
        public int mCommanderEnemiesDead;                                       // backup for check point
        public bool mDisableAIOnFirstSpawn;
        public bool mActive;
        public bool mSaved;
    }

    private CheckPointData mCheckPointData;

    public ActivateableGameObjects mOnSpawnEnemies;
    private BaseEvent.EventHandler mCachedEnemyDeadHandler;

    public bool mIsDragonMiniGame = false;

    // Quieres / Getters
    public int WeakEnemiesInSquadMax { get { return mWeakEnemiesInSquadMax; } }
    public int StrongEnemiesInSquadMax { get { return mStrongEnemiesInSquadMax; } }
    public int CommanderEnemiesInSquadMax { get { return mCommanderEnemiesInSquadMax; } }
    public GameObject Squad { get { return mEnemySquadGo; } }


    // Use this for initialization
    private void Start()
    {
        Initialize();
    }

    // Called when the player enters in a spawn area.
    private void OnTriggerEnter()
    {
        // Spawn point groups stay inactive unless the player is inside the area.
        for (int i = 0; i < mEnemySpawnPointGroups.Length; i++)
        {
            mEnemySpawnPointGroups[i].gameObject.SetActive(true);
        }

        if (mEnemySquadGo == null)
        {
            // A squad found under the parent is stored first, so CreateSquad returns it instead of
            // building a new one.
            Transform squad = base.gameObject.transform.parent.FindChild("Squad");
            mEnemySquadGo = squad != null ? squad.gameObject : null;
            mEnemySquadGo = CreateSquad("Squad", mTransform.position);
            if (mEnemySquadGo == null)
                Debug.LogError("Spawn point " + mTransform.name + " failed to create the squad object!");
        }

        // The squad is moved to this area each time the player enters, so one squad can be shared
        // between areas.
        mEnemySquadGo.transform.position = mTransform.position;
    }

    // If the player is inside a spawn area, callback is called every frame until he leaves that area.
    private void OnTriggerStay()
    {
        mCollectEnemiesLapsedTime += Time.deltaTime;
        // Collection runs at most once per interval (2 s), not every frame. Spawning below still
        // runs every frame.
        if (mCollectEnemiesLapsedTime > mCollectEnemiesTimeInterval)
        {
            // Collect enemies that should have been instantiated by me, but got created by someone else
            CollectOutOfRangeEnemies(mPlayerGo.transform.position, mCollectEnemiesOutsideRadius);

            // Collect any enemy that was created by this spawn area but is at least twice as distant to the player than mCollectEnemiesOutsideRadius.
            CollectOutOfRangeEnemies(mPlayerGo.transform.position, mCollectEnemiesOutsideRadius * 2.0f, true);

            mCollectEnemiesLapsedTime = 0.0f;
        }
        
        // Activation fires only on frames where the squad was short of some type, even if no spawn
        // point was free.
        if (SpawnEnemies())
            mOnSpawnEnemies.Activate();
    }
    
    // Called when the player has left the spawn area.
    private void OnTriggerExit()
    {
        for (int i = 0; i < mEnemySpawnPointGroups.Length; i++)
        {
            mEnemySpawnPointGroups[i].gameObject.SetActive(false);
        }
    }

    // Stats control.
    private void OnEnemyDeadHandler(System.EventArgs args)
    {
        // Expects DeadEventArgs. Other argument types leave unboxedArgs null.
        enemyController.DeadEvent.DeadEventArgs unboxedArgs = args as enemyController.DeadEvent.DeadEventArgs;
        if (mDebug)        
            Debug.Log("Enemy Dead: " + unboxedArgs.mEnemyController.name);
        
        switch (unboxedArgs.mEnemyController.GetEnemyType())
        {
          case enemyController.EnemyType.Weak:
                // Only player kills count toward the wipe-out totals. Other deaths free a spawn
                // slot instead.
                if (unboxedArgs.mKilledByPlayer)
                {
                    mWeakEnemiesDead++;
                    // The equality check makes the event fire once, when the count reaches the
                    // size. A size of 0 never fires it.
                    if (mWeakEnemiesSize != 0 && mWeakEnemiesDead == mWeakEnemiesSize)
                    {
                        mAllWeakDeadEvent.Notify();
                    }
                }
                else
                {
                    mWeakEnemiesSpawned--;
                }
                break;
          case enemyController.EnemyType.Strong:
                if (unboxedArgs.mKilledByPlayer)
                {
                    mStrongEnemiesDead++;
                    if (mStrongEnemiesSize != 0 && mStrongEnemiesDead == mStrongEnemiesSize)
                    {
                        mAllStrongDeadEvent.Notify();
                    }
                }
                else
                {
                    mStrongEnemiesSpawned--;
                }
                break;
          case enemyController.EnemyType.Commander:
                if (unboxedArgs.mKilledByPlayer)
                {
                    mCommanderEnemiesDead++;
                    if (mCommanderEnemiesSize != 0 && mCommanderEnemiesDead == mCommanderEnemiesSize)
                    {
                        mAllCommandersDeadEvent.Notify();
                    }
                }
                else
                {
                    mCommanderEnemiesSpawned--;
                }
                break;
        }

        // When every type has reached its size, the whole area is deactivated and stops spawning.
        if (mWeakEnemiesDead == mWeakEnemiesSize && mStrongEnemiesDead == mStrongEnemiesSize && mCommanderEnemiesDead == mCommanderEnemiesSize)
        {
            // disable everything
            mAllDeadEvent.Notify();
            mTransform.gameObject.SetActive(false);
        }
        // The handler is removed on death, so a pooled enemy that is reused later does not report
        // its death here twice.
        unboxedArgs.mEnemyController.OnDeadEvent.Remove(mCachedEnemyDeadHandler);
    }

    //////////////////////////////////////////////////////////////////////////////////////////////////////////
    // current progress:
    // --> initialization starts
    private bool Initialize()
    {
        mOnSpawnEnemies.Initialize();

        mTransform = transform;
        // A single delegate instance is needed so that Remove matches the Add made at spawn.
        mCachedEnemyDeadHandler = new BaseEvent.EventHandler(OnEnemyDeadHandler); // "cached" delegate, as opposed to in-place delegate creation at every subscribe/unsubscribe (perf reasons)

        // spawn point managers
        mEnemySpawnPointGroups = base.GetComponentsInChildren<enemySpawnPointManager>();
        if (mEnemySpawnPointGroups == null)
        {
            Debug.LogError("Spawn Point Managers not found!");
            return false;
        }
        // Groups start disabled and are enabled only by OnTriggerEnter.
        for (int i = 0; i < mEnemySpawnPointGroups.Length; i++)
        {
            mEnemySpawnPointGroups[i].gameObject.SetActive(false);
        }

        // setup squad layer
        mSquadLayer = LayerMask.NameToLayer("EnemySquad");

        // chapter
        mChapterGo = GameObject.FindWithTag("Chapter");
        if (mChapterGo == null)
        {
            Debug.LogError("Chapter object not found!");
            return false;
        }

        // find player
        mPlayerGo = GameObject.FindWithTag("Player");
        if (!mPlayerGo)
        {
            Debug.LogError("Player object not found!");
            return false;
        }

        // Enemy spawn manager.
        mEnemySpawnManager = GameObject.FindWithTag("Enemy Spawn Manager").GetComponent<enemySpawnManager>();
        if (mEnemySpawnManager == null)
        {
            Debug.LogError("EnemySpawnManager object not found!");
            return false;
        }
        
        // done with initialization
        return true;
    }

	/// <summary>
	/// Returns the existing squad if there is one. Otherwise it builds a squad on the EnemySquad
	/// layer, parented beside this area.
	/// </summary>
	private GameObject CreateSquad(string name, Vector3 position)
	{    
        if(mEnemySquadGo != null)
        return mEnemySquadGo;

		// Create squad
		mEnemySquadGo = new GameObject();
		mEnemySquadGo.name = name;
		mEnemySquadGo.layer = mSquadLayer;
		mEnemySquadGo.transform.position = position;
		mEnemySquadGo.AddComponent<enemySquadController>();
        mEnemySquadGo.transform.parent = mTransform.parent;
		
		return mEnemySquadGo;
    }

    /// <summary>
    /// The spawn point group is chosen from the player's position at each call. Returns false when
    /// there is no free point or the pool gives no enemy, and the caller's counter is not raised.
    /// </summary>
    private bool AddEnemyToSquad(enemyController.EnemyType type, GameObject squad_object)
    {
        enemySpawnPointManager pointManager = GetActiveSpawnPointGroup(mPlayerGo.transform.position);
        enemySpawnPoint spawnPoint = pointManager.GetAvailableSpawnPoint(type);
        
        // no spawn point available in this point group right now
        if (spawnPoint == null)
        {
            return false;
        }

        // The pooled enemy is placed at the spawn point below, so the position passed here is only
        // a placeholder.
        enemyController newEnemy = mEnemySpawnManager.RequestEnemyFromPool(this.gameObject, type, Vector3.zero);
        if (newEnemy != null)
        {
            newEnemy.JoinSquad(mEnemySquadGo);
            AIController ai = newEnemy.AI;
            if (ai != null)
            {
                ai.SetTarget(mPlayerGo);
            }
            else
            {
                Debug.LogWarning("AI Controller not found in " + newEnemy.GetEnemyType().ToString());
            }

            // Reset comes before the assignments below, so it cannot overwrite the spawn area or
            // placement.
            newEnemy.Reset();
            newEnemy.SpawnArea = this;                       // register the spawn area from where it was created.
            newEnemy.transform.localPosition = Vector3.zero; // move it to 0 so that when we set the rotation it's calculated from the rotation pivot on the enemy.
            newEnemy.transform.localRotation = Quaternion.identity;
            newEnemy.transform.position = spawnPoint.transform.position;
            newEnemy.transform.rotation = spawnPoint.transform.rotation;

            // NOTE: This order of these fn calls is important
            newEnemy.EnableAI = true;
            // On the first spawn, enemies can start with AI paused. The flag is cleared once the
            // squad is full.
            newEnemy.PauseAI = mDisableAIOnFirstSpawn;
                       
            // death event, subscribe
            newEnemy.OnDeadEvent.Add(mCachedEnemyDeadHandler);

            if (mDebug)
            {
                Debug.Log("Enemy spawned: " + newEnemy.name + " at position: " + newEnemy.transform.position.ToString());
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// With collectEnemiesSpawnedByMe set, only this area's enemies are checked. Otherwise only
    /// enemies of other areas that allow collection are checked. A radius of zero or below collects
    /// every match, whatever its distance.
    /// </summary>
    public void CollectOutOfRangeEnemies(Vector3 position, float radius, bool collectEnemiesSpawnedByMe = false)
    {
        List<enemyController> spawned_enemies = mEnemySpawnManager.GetSpawnedEnemies(enemyController.EnemyType.Weak);
        for (int i = 0; i < spawned_enemies.Count; i++)
        {
            enemyController enemy = spawned_enemies[i];

            // In the other-areas branch, enemy.SpawnArea is dereferenced, so every listed enemy is
            // expected to have one.
            bool createdByMe = collectEnemiesSpawnedByMe ? enemy.SpawnArea == this : enemy.SpawnArea != this && !enemy.SpawnArea.mDisableEnemiesOutOfRangeCollection;
            if (createdByMe)
            {
                // Squared distances avoid a square root. With a radius of 20, enemies past 400
                // squared units are taken.
                if (radius <= float.Epsilon || (enemy.GetPosition() - position).sqrMagnitude > radius * radius)
                {
                    mEnemyToCollectHolder.Add(enemy);
                }
            }
        }

        spawned_enemies = mEnemySpawnManager.GetSpawnedEnemies(enemyController.EnemyType.Strong);
        for (int i = 0; i < spawned_enemies.Count; i++)
        {
            enemyController enemy = spawned_enemies[i];

            bool createdByMe = collectEnemiesSpawnedByMe ? enemy.SpawnArea == this : enemy.SpawnArea != this && !enemy.SpawnArea.mDisableEnemiesOutOfRangeCollection;
            if (createdByMe)
            {
                if (radius <= float.Epsilon || (enemy.GetPosition() - position).sqrMagnitude > radius * radius)
                {
                    mEnemyToCollectHolder.Add(enemy);
                }
            }
        }

        spawned_enemies = mEnemySpawnManager.GetSpawnedEnemies(enemyController.EnemyType.Commander);
        for (int i = 0; i < spawned_enemies.Count; i++)
        {
            enemyController enemy = spawned_enemies[i];

            bool createdByMe = collectEnemiesSpawnedByMe ? enemy.SpawnArea == this : enemy.SpawnArea != this && !enemy.SpawnArea.mDisableEnemiesOutOfRangeCollection;
            if (createdByMe)
            {
                if (radius <= float.Epsilon || (enemy.GetPosition() - position).sqrMagnitude > radius * radius)
                {
                    mEnemyToCollectHolder.Add(enemy);
                }
            }
        }

        // Enemies are killed only after all three lists are scanned, so no list is walked while
        // enemies die.
        for (int i = mEnemyToCollectHolder.Count - 1; i >= 0; i--)
        {
            // Die(false, ...) counts as a non-player death, so it returns budget rather than
            // adding to kills.
            mEnemyToCollectHolder[i].Die(false, true);
        }

        mEnemyToCollectHolder.Clear();
    }

    /// <summary>
    /// Kept as a reused buffer to avoid allocating on each collection. It is always cleared after
    /// use.
    /// </summary>
    public List<enemyController> mEnemyToCollectHolder = new List<enemyController>(16); 

    // Populates player squad with members.
    // Member classes are MonoBehaivor derived, so sampling from current spawn point is expensive, therefore just add from range of spawn points
    // without checking in which spawn point type they are.
    public bool SpawnEnemies(bool deferred = false)
    {
        // Marks this area as the active spawner in the manager on every call.
        mEnemySpawnManager.ActiveSpawnArea = this;

        bool bNeedsWeakEnemy = false;
        bool bNeedsStrongEnemy = false;
        bool bNeedsCommanderEnemy = false;

        // weak square spawn points
        enemySquadController enemySquadScript = mEnemySquadGo.GetComponent<enemySquadController>();
        int weakInSquadCount = enemySquadScript.GetSquadMembersCountByType(enemyController.EnemyType.Weak);
        if (weakInSquadCount < mWeakEnemiesInSquadMax)
        {
            bNeedsWeakEnemy = true;
        }

        // strong spawn points
        int strongInSquadCount = enemySquadScript.GetSquadMembersCountByType(enemyController.EnemyType.Strong);
        if (strongInSquadCount < mStrongEnemiesInSquadMax)
        {
            bNeedsStrongEnemy = true;
        }

        // commanders spawn points
        int commanderInSquadCount = enemySquadScript.GetSquadMembersCountByType(enemyController.EnemyType.Commander);
        if (commanderInSquadCount < mCommanderEnemiesInSquadMax)
        {
            bNeedsCommanderEnemy = true;
        }

        // A full squad clears the first-spawn AI pause, so later refills get active AI.
        if (!bNeedsWeakEnemy && !bNeedsStrongEnemy && !bNeedsCommanderEnemy)
        {
            mDisableAIOnFirstSpawn = false;
            return false;
        }

        // check if we need to spawn enemies
        uint weakCount = (uint)Mathf.Max(0, Mathf.Min(mWeakEnemiesInSquadMax - weakInSquadCount, mWeakEnemiesSize - mWeakEnemiesSpawned));
        uint strongCount = (uint)Mathf.Max(0, Mathf.Min(mStrongEnemiesInSquadMax - strongInSquadCount, mStrongEnemiesSize - mStrongEnemiesSpawned));
        uint commanderCount = (uint)Mathf.Max(0, Mathf.Min(mCommanderEnemiesInSquadMax - commanderInSquadCount, mCommanderEnemiesSize - mCommanderEnemiesSpawned));

        // limit the counts when spawning is deferred
        if (weakCount > 2)
            weakCount = deferred ? 2 : weakCount;
        if (strongCount > 1)
            strongCount = deferred ? 1 : strongCount;
        if (commanderCount > 1)
            commanderCount = deferred ? 1 : commanderCount;

        // Spawn weak enemies.
        for (uint i = 0; i < weakCount; ++i)
        {
            // Counters rise only on a successful spawn, so failed attempts are retried on a later
            // frame.
            if (AddEnemyToSquad(enemyController.EnemyType.Weak, mEnemySquadGo))
            {
                mWeakEnemiesSpawned++;
            }
        }

        // strong enemies
        for (uint i = 0; i < strongCount; ++i)
        {
            if (AddEnemyToSquad(enemyController.EnemyType.Strong, mEnemySquadGo))
            {
                mStrongEnemiesSpawned++;
            }
        }

        // commander enemies
        for (uint i = 0; i < commanderCount; ++i)
        {
            if (AddEnemyToSquad(enemyController.EnemyType.Commander, mEnemySquadGo))
            {
                mCommanderEnemiesSpawned++;
            }
        }
        return true;
    }

    /// <summary>
    /// Group 0 is the starting choice, so at least one group must exist. Ties keep the lower index.
    /// </summary>
    private enemySpawnPointManager GetActiveSpawnPointGroup(Vector3 position)
    {
        int activeSpawnPointIndex = 0;
        float distanceFromPlayer = (position - mEnemySpawnPointGroups[0].transform.position).sqrMagnitude;

        activeSpawnPointIndex = 0;
        float minDistanceFromPlayer = distanceFromPlayer;

        // Pick up the closest group.
        if (mSpawnType == eSpawnType.kClosest)
        {
            for (int i = 1; i < mEnemySpawnPointGroups.Length; i++)
            {
                distanceFromPlayer = (position - mEnemySpawnPointGroups[i].transform.position).sqrMagnitude;
                if (distanceFromPlayer < minDistanceFromPlayer)
                {
                    activeSpawnPointIndex = i;
                    minDistanceFromPlayer = distanceFromPlayer;
                }
            }
        }
        else if (mSpawnType == eSpawnType.kFurthest)
        {
            for (int i = 1; i < mEnemySpawnPointGroups.Length; i++)
            {
                distanceFromPlayer = (position - mEnemySpawnPointGroups[i].transform.position).sqrMagnitude;
                if (distanceFromPlayer > minDistanceFromPlayer)
                {
                    activeSpawnPointIndex = i;
                    minDistanceFromPlayer = distanceFromPlayer;
                }
            }
        }
        return mEnemySpawnPointGroups[activeSpawnPointIndex];
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, mCollectEnemiesOutsideRadius);
    }
    
    #region IMustReset Members
    #region ICheckPointSupport Members

    /// <summary>
    /// Clears any saved checkpoint, empties the squad, and zeroes all counters.
    /// </summary>
    public void Reset()
    {
        mCheckPointData.mSaved = false;

        if (mEnemySquadGo)
        {
            enemySquadController enemySquadController = mEnemySquadGo.GetComponent<enemySquadController>();
            enemySquadController.RemoveAllMembers();
        }

        for (int i = 0; i < mEnemySpawnPointGroups.Length; ++i)
        {
            mEnemySpawnPointGroups[i].Reset();
        }

        mWeakEnemiesSpawned = 0;
        mStrongEnemiesSpawned = 0;
        mCommanderEnemiesSpawned = 0;

        mWeakEnemiesDead = 0;
        mStrongEnemiesDead = 0;
        mCommanderEnemiesDead = 0;

        if (mDebug)
        {
            Debug.Log("Resetting " + this.ToString());
        }
    }
    
    public void OnCheckPointRestore()
    {
        // disable the collider so the following commands don't reactivate the spawn.
        GetComponent<Collider>().enabled = false;

        // collect all the active enemies in case there's any that was not created by me, just to clean up.. this was a pesky bug to find..
        CollectOutOfRangeEnemies(Vector3.zero, 0.0f, true);
        
        // if there was a backup, otherwise we shall use the default parameters of each.
        if (mCheckPointData.mSaved)
        {
            mWeakEnemiesDead = mCheckPointData.mWeakEnemiesDead;
            mStrongEnemiesDead = mCheckPointData.mStrongEnemiesDead;
            mCommanderEnemiesDead = mCheckPointData.mCommanderEnemiesDead;

            // Spawned counters restart at the kill counts. The enemies that were alive are counted
            // as unspawned and will be spawned again.
            mWeakEnemiesSpawned = mCheckPointData.mWeakEnemiesDead;
            mStrongEnemiesSpawned = mCheckPointData.mStrongEnemiesDead;
            mCommanderEnemiesSpawned = mCheckPointData.mCommanderEnemiesDead;
            mDisableAIOnFirstSpawn = mCheckPointData.mDisableAIOnFirstSpawn;

            // Enable/disable the GameObject according to the saved state.
            gameObject.SetActive(mCheckPointData.mActive);
        }

        // The dragon mini game needs the flag here and on the active chapter. It refills the squad
        // at once instead of waiting for the player to enter the trigger.
        if (mIsDragonMiniGame && Onslaught.Instance.ActiveChapter.IsDragonMiniGame)
        {
            OnTriggerStay();
        }

        // enable the collider so the game behaves as usual
        GetComponent<Collider>().enabled = true;
    }

    
    /// <summary>
    /// Stores kill counts, the AI pause flag and the active state. Spawned counts are derived from
    /// kills on restore.
    /// </summary>
    public void OnCheckPointSave()
    {
        mCheckPointData.mSaved = true;
        mCheckPointData.mWeakEnemiesDead = mWeakEnemiesDead;
        mCheckPointData.mStrongEnemiesDead = mStrongEnemiesDead;
        mCheckPointData.mCommanderEnemiesDead = mCommanderEnemiesDead;
        mCheckPointData.mDisableAIOnFirstSpawn = mDisableAIOnFirstSpawn;
        mCheckPointData.mActive = gameObject.activeSelf;
    }
    #endregion
    #endregion
}
