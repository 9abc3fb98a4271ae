/*
 * Keeps one pool of pre-built enemies per enemy group and hands them out to spawn areas. Start
 * creates a free list and a used list per group. Initialize then finds the player and the tagged
 * spawn points, sizes each pool to the largest squad any area asks for, builds the enemies through
 * the chapter loader and parks them far away with AI off. RequestEnemyFromPool moves an enemy from
 * free to used. When a dead event arrives with collection set, OnEnemyDeadHandler parks the enemy
 * again and puts it back in the free list in Id order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class enemySpawnManager : MonoBehaviour, IMustReset, ICheckPointSupport
{
    public enum eWeakEnemyType
    {
        kEnemyWeakA = 0,
        kShadowMonk,
        kHarpy,
        kNomadSoldier,
        kBrimSoldier,
    };

    public enum eStrongEnemyType
    {
        kFrightBrute = 0,
        kStoneSoldier,
        kFlameHarpy,
        kNomadRider,
        kStoneSoldierMagmaGolem
    };

    public enum eSupportEnemyType
    {
        kCommander = 0,
        kTundraBeast
    };
    /// <summary>
    /// Chosen in the Inspector; Initialize turns these enum names into the prefab names for the
    /// Weak, Strong and Commander pools.
    /// </summary>
    public eWeakEnemyType mWeakEnemyType;
    public eStrongEnemyType mStrongEnemyType;
    public eSupportEnemyType mSupportEnemyType;

    /// <summary>
    /// Per group, the enemies waiting in the pool; returned enemies are inserted in ascending Id
    /// order, and requests take index 0.
    /// </summary>
    private List<enemyController>[] mEnemyFreeLists = null;
    /// <summary>
    /// Per group, the enemies handed out and not yet collected; GetSpawnedEnemies and the count
    /// methods read these lists.
    /// </summary>
    private List<enemyController>[] mEnemyUsedLists = null;

    private bool mInitialized = false;

    private enemySpawn[] mSpawnAreas;

    private enemySpawn mActiveSpawnArea;

    public bool mDebug = false;

    private GameObject mPlayerGo = null;
    public float mWarpOutOfRangeEnemiesRadius = 10f;

    /// <summary>
    /// Base of the parking spot for pooled enemies, far from play; each enemy is offset along world
    /// forward from here so they do not stack.
    /// </summary>
    private Vector3 mSpawnedEnemiesPosition = new Vector3(-9999.9f, -9999.9f, -9999.9f);
    public bool mDisableSpawning = false;

    public bool DisableSpawning
    {
        get { return mDisableSpawning; }
        set { mDisableSpawning = value; }
    }

    public enemySpawn ActiveSpawnArea
    {
        get { return mActiveSpawnArea; }
        set { mActiveSpawnArea = value; }
    }

    public bool Initialized
    {
        get { return mInitialized; }
    }

    IEnumerator Start()
    {
        // One free and one used list per group, indexed by the int value of
        // enemyController.EnemyType; every loop below runs to NumEnemyTypes.
        mEnemyFreeLists = new List<enemyController>[(int)enemyController.EnemyType.NumEnemyTypes];
        mEnemyUsedLists = new List<enemyController>[(int)enemyController.EnemyType.NumEnemyTypes];

        for (int i = 0; i < (int)enemyController.EnemyType.NumEnemyTypes; ++i)
        {
            mEnemyFreeLists[i] = new List<enemyController>();
            mEnemyUsedLists[i] = new List<enemyController>();
        }


        // Start runs as a coroutine so it finishes only after the pools are filled, and the lists
        // above must exist before Initialize adds to them.
        yield return StartCoroutine(Initialize());
    }

    void OnDrawGizmos()
    {
        if (mDebug && mPlayerGo != null)
        {
            Gizmos.DrawWireSphere(mPlayerGo.transform.position, mWarpOutOfRangeEnemiesRadius);
        }
    }

    #region IMustReset implementation
    /// <summary>
    /// Kills the handed-out enemies without registering kills and lifts any spawn block set through
    /// DisableSpawning or the debug key.
    /// </summary>
    public void Reset()
    {
        KillSpawnedEnemies();
        mDisableSpawning = false;
    }
    #endregion

    /// <summary>
    /// With registerAsKill false, Die is called with false; otherwise it is called with no
    /// argument.
    /// </summary>
    public void KillSpawnedEnemies(bool registerAsKill = false)
    {
        for (int i = 0; i < (int)enemyController.EnemyType.NumEnemyTypes; ++i)
        {
            // The count is read once and index 0 is used on every pass, because when Die leads to
            // a dead event with mCollect set, OnEnemyDeadHandler removes that enemy from this same
            // list and the next one moves to the front.
            int enemiesUsedCount = mEnemyUsedLists[i].Count;
            for (int j = 0; j < enemiesUsedCount; ++j)
            {
                if (registerAsKill)
                {
                    mEnemyUsedLists[i][0].Die();
                }
                else
                {
                    mEnemyUsedLists[i][0].Die(false);
                }

            }
        }
    }

    /// <summary>
    /// Sets PauseAI to the inverse of resume on handed-out enemies only, so pooled enemies are left
    /// as they are.
    /// </summary>
    public void ChangeSpawnedEnemiesAI(bool resume)
    {
        for (int i = 0; i < (int)enemyController.EnemyType.NumEnemyTypes; ++i)
        {
            int enemiesUsedCount = mEnemyUsedLists[i].Count;
            for (int j = 0; j < enemiesUsedCount; ++j)
            {
                enemyController enemyControllerScript = mEnemyUsedLists[i][j];
                if (enemyControllerScript != null)
                {
                    enemyControllerScript.PauseAI = !resume;
                }
            }
        }
    }
    

    /// <summary>
    /// Initializes enemy pools based on predicted, maximum
    /// enemies which can be spawned in currently loaded chapter.
    /// </summary>
    private IEnumerator Initialize()
    {
        // Without a Player-tagged object the method stops here, and every pool stays empty, so
        // RequestEnemyFromPool returns null.
        mPlayerGo = GameObject.FindWithTag("Player");

        if (mPlayerGo == null)
        {
            yield break;
        }

        GameObject chapterGo = GameObject.FindWithTag("Chapter");
        chapterBase chapterScript = chapterGo.GetComponent<chapterBase>();

        // Get the distances to the spawn points.
        GameObject[] spawnPointsGo = GameObject.FindGameObjectsWithTag("Enemy Spawn Point");

        if (spawnPointsGo == null)
        {
            Debug.LogWarning("Enemy spawn points not found!");
            yield break;
        }

        // Order the spawn points array based on the distance to the player.
        for (int i = 0; i < spawnPointsGo.Length; ++i)
        {
            // Squared distances keep the same ordering as true distances without square roots; any
            // later point nearer than the point first measured at slot i is swapped into slot i.
            float currSpawnPointDistance = (spawnPointsGo[i].transform.position - mPlayerGo.transform.position).sqrMagnitude;
            for (int j = i; j < spawnPointsGo.Length; ++j)
            {
                float nextSpawnPointDistance = (spawnPointsGo[j].transform.position - mPlayerGo.transform.position).sqrMagnitude;
                if (currSpawnPointDistance > nextSpawnPointDistance)
                {
                    GameObject temp = spawnPointsGo[i];
                    spawnPointsGo[i] = spawnPointsGo[j];
                    spawnPointsGo[j] = temp;
                }
            }
        }

        // Store the references to the spawn point components.
        mSpawnAreas = new enemySpawn[spawnPointsGo.Length];
        for (int i = 0; i < spawnPointsGo.Length; ++i)
        {
            mSpawnAreas[i] = spawnPointsGo[i].GetComponent<enemySpawn>();
        }

        // Get the max. number of enemies for each group type in all spawn areas.
        int[] nPoolSize = new int[(int)enemyController.EnemyType.NumEnemyTypes];
        for (int i = 0; i < mSpawnAreas.Length; ++i)
        {
            enemySpawn spawnPoint = mSpawnAreas[i];

            // Each pool is sized to the largest squad of any single area, not the sum: areas with
            // WeakEnemiesInSquadMax of 3, 5 and 2 give a Weak pool of 5.
            nPoolSize[(int)enemyController.EnemyType.Weak] = Mathf.Max(spawnPoint.WeakEnemiesInSquadMax, nPoolSize[(int)enemyController.EnemyType.Weak]);
            nPoolSize[(int)enemyController.EnemyType.Strong] = Mathf.Max(spawnPoint.StrongEnemiesInSquadMax, nPoolSize[(int)enemyController.EnemyType.Strong]);
            // The Commander pool is sized from CommanderEnemiesInSquadMax.
            nPoolSize[(int)enemyController.EnemyType.Commander] = Mathf.Max(spawnPoint.CommanderEnemiesInSquadMax, nPoolSize[(int)enemyController.EnemyType.Commander]);
        }

        // Create the enemies for each group type.
        chapterBaseLoader loader = chapterScript.gameObject.GetComponent<chapterBaseLoader>();

        for (int i = 0; i < (int)enemyController.EnemyType.NumEnemyTypes; ++i)
        {
            for (uint j = 0; j < nPoolSize[i]; ++j)
            {
                GameObject goEnemy = null;

                if (i == (int)enemyController.EnemyType.Weak)
                {
                    // TrimStart drops leading 'k' characters from the enum name, so kHarpy asks
                    // the loader for Harpy.
                    goEnemy = loader.SpawnEnemy(mWeakEnemyType.ToString().TrimStart('k'), Vector3.zero, false);
                }
                if (i == (int)enemyController.EnemyType.Strong)
                {
                    goEnemy = loader.SpawnEnemy(mStrongEnemyType.ToString().TrimStart('k'), Vector3.zero, false);
                }
                if (i == (int)enemyController.EnemyType.Commander)
                {
                    goEnemy = loader.SpawnEnemy(mSupportEnemyType.ToString().TrimStart('k'), Vector3.zero, false);
                }

                // A null result from the loader is skipped, which leaves that pool smaller than
                // nPoolSize.
                if (goEnemy != null)
                {
                    // Parks the enemy at (i + 1) * (j + 1) * 50 units along world forward; for
                    // group index 1 and j = 2 that is 2 * 3 * 50 = 300 units from
                    // mSpawnedEnemiesPosition.
                    goEnemy.transform.position = mSpawnedEnemiesPosition + Vector3.forward * (i + 1) * (j + 1) * 50;
                    goEnemy.transform.parent = this.transform;

                    // D3 pads the index to three digits, so j = 7 adds the suffix 007.
                    goEnemy.name += j.ToString("D3");

                    enemyController controller = goEnemy.GetComponent<enemyController>();

                    // Id is the enemy's index within its pool; OnEnemyDeadHandler uses it both to
                    // keep the free list sorted and to choose the parking spot.
                    controller.Id = j;
                    // This subscription is the only path in this class by which a dead enemy moves
                    // back to the free list.
                    controller.OnDeadEvent.Add(OnEnemyDeadHandler);
                    mEnemyFreeLists[i].Add(controller);
                }
            }
        }

        // Make sure that enemies have their AI switched off.
        for (int i = 0; i < (int)enemyController.EnemyType.NumEnemyTypes; ++i)
        {
            for (int j = 0; j < mEnemyFreeLists[i].Count; ++j)
            {
                enemyController controller = mEnemyFreeLists[i][j];
                controller.EnableAI = false;
            }
        }

        yield return 1;
    }

    /// <summary>
    /// Returns a spawn point closest to current position.
    /// </summary>
    /// <returns>The spawn point.</returns>
    /// <param name="position">Position.</param>
    public enemySpawn GetClosestSpawnPoint(Vector3 position)
    {
        // -1 means no area has been measured yet, so the first area becomes the starting best.
        // Ties keep the lower index, and the result does not depend on the order Initialize gave
        // mSpawnAreas.
        float distance = -1;
        int sIdx = 0;

        for (int i = 0; i < mSpawnAreas.Length; ++i)
        {
            float dist = (mSpawnAreas[i].transform.position - position).sqrMagnitude;
            if (distance < 0 || dist < distance)
            {
                sIdx = i;
                distance = dist;
            }
        }

        return mSpawnAreas[sIdx];
    }

    /// <summary>
    /// Spawn the enemies in current active spawn area.
    /// </summary>
    public void SpawnEnemies()
    {
        // ActiveSpawnArea must be set first, since the call goes straight through it.
        mActiveSpawnArea.SpawnEnemies(false);
    }

    /// <summary>
    /// Relocates the alive enemies to the position of the active spawn point.
    /// </summary>
    public void RelocateEnemiesToActiveSpawnPoint()
    {
        // Enemies are killed without registering kills, then a fresh squad is spawned in the
        // active area, which moves the fight to that point.
        KillSpawnedEnemies();
        SpawnEnemies();
    }

    public enemyController RequestEnemyFromPool(GameObject spawnPointGo, enemyController.EnemyType enemyType, Vector3 pos)
    {
        // Returns null when spawning is disabled or the group's free list is empty, so callers
        // must handle both cases.
        if (mDisableSpawning)
            return null;

        int type = (int)enemyType;

        if (mEnemyFreeLists[type].Count == 0)
        {
            return null;
        }

        // Takes the front entry, which is the lowest Id among returned enemies. AI is not switched
        // on here; Initialize and the dead handler leave EnableAI false.
        enemyController controller = mEnemyFreeLists[type][0];

        mEnemyFreeLists[type].RemoveAt(0);
        mEnemyUsedLists[type].Add(controller);

        controller.transform.position = pos;

        return controller;
    }

    public void OnEnemyDeadHandler(System.EventArgs args)
    {
        enemyController.DeadEvent.DeadEventArgs deadArgs = args as enemyController.DeadEvent.DeadEventArgs;

        enemyController controller = deadArgs.mEnemyController;
        int type = (int)controller.GetEnemyType();

        // An enemy whose death is not collected stays in the used list, at the position where it
        // died.
        if (!deadArgs.mCollect)
        {
            return;
        }

        // The parking offset here is type * Id * 50 units: type 2 with Id 3 gives 300 units, and
        // type 0 or Id 0 lands on mSpawnedEnemiesPosition itself.
        controller.transform.position = mSpawnedEnemiesPosition + Vector3.forward * (type) * (controller.Id) * 50;

        controller.EnableAI = false;

        List<enemyController> enemyList = mEnemyFreeLists[type];
        bool enemyAddedProperly = false;

        if (enemyList.Count == 0)
        {
            enemyList.Insert(0, controller);
            enemyAddedProperly = true;
        }
        else
        {
            // Inserts before the first entry with a larger Id, or after the last entry. With free
            // Ids 1 and 4, Id 2 goes to index 1, giving 1, 2, 4. Id 5 reaches the last index and
            // is appended. An equal Id goes after the existing one.
            for (int i = 0; i < enemyList.Count; ++i)
            {
                if (controller.Id < enemyList[i].Id)
                {
                    enemyList.Insert(i, controller);
                    enemyAddedProperly = true;
                    break;
                }
                else if (i == enemyList.Count - 1)
                {
                    enemyList.Insert(i + 1, controller);
                    enemyAddedProperly = true;
                    break;
                }
            }
        }

        if (!enemyAddedProperly)
        {
            Debug.LogError("Enemy not added to the list!");
            // Debug.Break pauses the editor so the pool state can be inspected.
            Debug.Break();
        }
        else
        {
            if (mDebug)
                Debug.LogError("Enemy: " + controller.name + " with Id:" + controller.Id + " added back to Free List");
        }

        if (mDebug)
            Debug.LogError("Enemy: " + controller.name + " with Id:" + controller.Id + " removed from Used List");

        // The enemy is removed from the used list only after it has been inserted into the free
        // list.
        mEnemyUsedLists[type].Remove(controller);
    }


    void Update()
    {
        // GetKey is true on every frame the key is held, so the flag flips once per such frame.
        // Turning spawning off also clears the field through KillSpawnedEnemies.
        if (Input.GetKey(KeyCode.RightAlt))
        {
            if (!DisableSpawning)
            {
                DisableSpawning = true;
                KillSpawnedEnemies();
            }
            else
            {
                DisableSpawning = false;
            }
        }
    }



    public List<enemyController>  GetSpawnedEnemies(enemyController.EnemyType type)
    {
        // Returns the used list itself, not a copy, so changes made by the caller alter the pool's
        // own bookkeeping.
        return mEnemyUsedLists[(int)type];
    }
    public int GetEnemiesCountByType(enemyController.EnemyType type)
    {
        // Counts handed-out and waiting enemies of the group together.
        return mEnemyUsedLists[(int)type].Count + mEnemyFreeLists[(int)type].Count;
    }

    public int GetEnemiesCountAllTypes()
    {
        int count = 0;

        for (int i = 0; i < (int)enemyController.EnemyType.NumEnemyTypes; ++i)
        {
            count += mEnemyUsedLists[i].Count + mEnemyFreeLists[i].Count;
        }

        return count;

    }


    public void OnCheckPointRestore()
    {

    }

    public void OnCheckPointSave() { }
}
