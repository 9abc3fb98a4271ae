using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Object pool can be used instead for simple instantiate/destroy calls
/// this tracks particular object types that are pooled to cut down on runtime instantiation/garbage collection
/// you can use one or re a collection of these depending on eh
/// </summary>
public class ObjectPool
{
    /// <summary>
    /// Items stay in this queue while in use; GetPoolItem hands out the oldest one and puts it
    /// straight back at the tail, so the pool cycles round-robin.
    /// </summary>
    Queue<GameObject> effectPoolQueue;
    /// <summary>
    /// Filled once at construction so checkpoint restore never has to search the instances'
    /// hierarchies.
    /// </summary>
    List<ICheckPointSupport> icsComponents;
    
    public ObjectPool(PoolManager.PoolRecord poolRecord, GameObject parent)
    {
        // Both collections are sized up front to maxCount because the pool never grows past the
        // instances made here.
        effectPoolQueue = new Queue<GameObject>(poolRecord.maxCount);
        icsComponents = new List<ICheckPointSupport>(poolRecord.maxCount);
        InstantiatePool(poolRecord, parent);
    }
    
    private void InstantiatePool(PoolManager.PoolRecord poolRecord, GameObject parentGo)
    {
        var EffectsContainerInstance = new GameObject(poolRecord.prefab.name + "Pool");
        EffectsContainerInstance.transform.parent = parentGo.transform;
        for(int poolCount = 0; poolCount < poolRecord.maxCount; poolCount++)
        {
            // Instances are spawned far off at -999.9 on every axis so they stay out of view until
            // a caller positions them.
            GameObject poolResultInstance = Object.Instantiate(poolRecord.prefab, new Vector3(-999.9f,-999.9f,-999.9f), Quaternion.identity) as GameObject;
            poolResultInstance.name = poolRecord.prefab.name;
            // not really a need to change the names of each instance individually, just attach the parent pools
            poolResultInstance.transform.parent = EffectsContainerInstance.transform;
            Add(poolResultInstance);
        }
    }
    
    private void Add(GameObject go)
    {
        effectPoolQueue.Enqueue(go);

        // NOTE: done for performance so we know not to search through entire hierarchies for ICheckPointSupports that have no such components
        foreach(Component c in go.GetComponents<Component>())
        {
            // Only components on the instance's root object are collected; ICheckPointSupport
            // components on child objects are never restored.
            if(c is ICheckPointSupport)
                icsComponents.Add(c as ICheckPointSupport);
        }
    }

    /// <summary>
    /// gets the next item in the pool
    /// </summary>
    /// <returns></returns>
    public GameObject GetPoolItem(GameObject parent = null)
    {
        // The item is re-enqueued at once, so with maxCount of 3 the fourth call returns the first
        // item again, even if it is still playing.
        GameObject goToReturn = effectPoolQueue.Dequeue();
        effectPoolQueue.Enqueue(goToReturn);
        //if you wanted to deactivate you could do so here, but since this is more for particle fx, it doesn't make sense to deactivate them

        if(parent != null)
            goToReturn.transform.position = parent.transform.position;

        return goToReturn;
    }

    /// <summary>
    /// used for particles that don't go thru  whole cycle... they are recycled each loop randomly if they get played by a bad client
    /// because of this, if we're okay with a bad client getting to play them, then it's ok to
    /// not remove them from our queue until a client requests more to play
    /// </summary>
    /// <returns></returns>
    public GameObject GetPoolItemDontRecycle(GameObject parent = null)
    {
        // Unlike GetPoolItem this leaves the item out of the queue until Recycle is called; if the
        // queue is empty, Dequeue throws InvalidOperationException.
        GameObject goToReturn = effectPoolQueue.Dequeue();

        if(parent != null)
            goToReturn.transform.position = parent.transform.position;

        return goToReturn;
    }

    /// <summary>
    /// Placeholder function for recycling... can be used to do extra checks, but right now doesn't do anything
    /// </summary>
    /// <param name="go"></param>
    public void Recycle(GameObject go)
    {
        // No check for duplicates, so recycling the same object twice makes it come out of the
        // pool twice.
        effectPoolQueue.Enqueue(go);
    }

    #region ICheckPointSupport
    public void OnCheckPointRestore()
    {
        // Forwards the restore to every checkpoint-aware component gathered when the pool was
        // built.
        foreach(ICheckPointSupport support in icsComponents)
        {
            support.OnCheckPointRestore();
        }
    }

    public void OnCheckPointSave()
    {
        // NOTE: check to see if we need to save off anything here at a later date... right now, poolers by their nature will continue working
        // and recycle into states that need to be saved, so no need to save anything
    }
    #endregion
}
