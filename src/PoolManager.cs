/*
 * Hands out object pools by prefab name, creating each pool only on its first request and keeping
 * it on its record. Checkpoint restores are passed on to the pools that already exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour, ICheckPointSupport
{
    [Serializable]
    public class PoolRecord
    {
        public GameObject prefab;
        public int maxCount;
        public ObjectPool objectPool;
    }
    
    public List<PoolRecord> poolRecords;
    private Dictionary<string, PoolRecord> poolRecordDict = new Dictionary<string, PoolRecord>();

    public ObjectPool GetPool(string effectName)
    {
        ObjectPool objectPool = null;

        PoolRecord record = null;
        // Unknown names return null. The lookup table is built in Awake, so calls made before
        // Awake find nothing.
        if(poolRecordDict.TryGetValue(effectName, out record))
        {
            if(record.objectPool == null)
            {
                record.objectPool = new ObjectPool(poolRecordDict[effectName], gameObject);
            }
            objectPool = record.objectPool;
        }

        return objectPool;
    }

    public void Awake()
    {
        foreach (PoolRecord record in poolRecords)
        {
            // Records that share a prefab name overwrite each other, so the last one in the list
            // wins.
            poolRecordDict[record.prefab.name] = record;
        }
    }
    
    public void OnCheckPointRestore()
    {
        foreach (PoolRecord pool in poolRecords)
        {
            if(pool.objectPool != null)
            {
                pool.objectPool.OnCheckPointRestore();
            }
        }        
    }
    
    public void OnCheckPointSave()
    {
    }
}
