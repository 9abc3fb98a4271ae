/*
 * Sorts the child spawn points into one queue per enemy group at Start and hands out the next one
 * that reports itself available.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class enemySpawnPointManager : MonoBehaviour, IMustReset, ICheckPointSupport
{
    private bool mInitialized = false;

    /// <summary>
    /// Indexed by the int value of enemyController.EnemyType; each entry stays null until Start
    /// fills it.
    /// </summary>
    private Queue<enemySpawnPoint>[] mSpawnPointsPool = new Queue<enemySpawnPoint>[(int)enemyController.EnemyType.NumEnemyTypes];

    void Start()
    {
        enemySpawnPoint[] points = GetComponentsInChildren<enemySpawnPoint>();
        
        for(int i = 0; i < (int)enemyController.EnemyType.NumEnemyTypes; ++i)
        {
            mSpawnPointsPool[i] = new Queue<enemySpawnPoint>();
            // Enable only those points which are matching given spawn point.
            for(int j = 0; j < points.Length; ++j)
            {
                if((int)points[j].mSpawnType == i)
                {
                    mSpawnPointsPool[i].Enqueue(points[j]);
                }
            }
        }

        mInitialized = true;
    }

    void OnDisable()
    {
        Reset();
    }

    public enemySpawnPoint GetAvailableSpawnPoint(enemyController.EnemyType type)
    {
        if (mSpawnPointsPool[(int)type] != null)
        {
            // Each checked point is moved to the back of the queue, so Count does not change and
            // every point is tried at most once. The next call starts after the last point tried,
            // which spreads spawns round-robin.
            for (int i = 0; i < mSpawnPointsPool[(int)type].Count; ++i)
            {
                enemySpawnPoint spawnPoint = mSpawnPointsPool[(int)type].Dequeue();
                mSpawnPointsPool[(int)type].Enqueue(spawnPoint);
                
                if (spawnPoint.IsAvailable)
                {
                    return spawnPoint;
                }
            }
        }

        // Null when no point of that group is free or the queue has not been created yet.
        return null;
    }


    #region IMustReset implementation
    
    /// <summary>
    /// Does nothing beyond the initialization check; OnDisable and checkpoint restore both route
    /// here.
    /// </summary>
    public void Reset()
    {
        if (!mInitialized)
        {
            return;
        }
    }
    #endregion

    public void OnCheckPointRestore()
    {
        Reset();
    }

    public void OnCheckPointSave() { }
}
