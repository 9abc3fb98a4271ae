/*
 * Pre-spawns fixed numbers of health and mana pickups and hands them out on request. A requested
 * pickup moves from its free queue to a used queue. Every half second a coroutine moves pickups
 * whose script is disabled back to the free queue, so a pickup becomes available again up to 0.5
 * seconds after it disables itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PickupPoolManager : MonoBehaviour {
	
	public int mHealthPickupsMax = 10;
	public int mManaPickupsMax = 10;
	
	private Queue<Pickup> mHealthPickupFreePool = new Queue<Pickup>();
	private Queue<Pickup> mManaPickupFreePool = new Queue<Pickup>();
	
	private Queue<Pickup> mHealthPickupUsedPool = new Queue<Pickup>();
	private Queue<Pickup> mManaPickupUsedPool = new Queue<Pickup>();
	
	void Start()
	{
		chapterBaseLoader chapter = Onslaught.Instance.ActiveChapter.GetComponent<chapterBaseLoader>();
		for ( int i = 0; i < mHealthPickupsMax; ++i )
		{
			// Pickups are created through the chapter loader and parented under this object.
			GameObject go = chapter.SpawnPickup( Pickup.ePickupType.kHealth, Vector3.zero );
			go.transform.parent = this.transform;
			Pickup pickup = go.GetComponent<Pickup>();
			pickup.SetParameters(Pickup.ePickupType.kHealth);
			mHealthPickupFreePool.Enqueue(pickup);
		}

		for ( int i = 0; i < mManaPickupsMax; ++i )
		{
			GameObject go = chapter.SpawnPickup( Pickup.ePickupType.kMana, Vector3.zero );
			go.transform.parent = this.transform;
			Pickup pickup = go.GetComponent<Pickup>();
			pickup.SetParameters(Pickup.ePickupType.kMana);
			mManaPickupFreePool.Enqueue(pickup);
		}
		
		StartCoroutine("UpdatePool");
	}
	
	IEnumerator UpdatePool()
	{
		while( true )
		{
			yield return new WaitForSeconds(0.5f);
			
			UpdateFreeUsedPool();
		}
	}
	
	void UpdateFreeUsedPool()
	{
		// Loops exactly the starting count, so each used pickup is examined once; still-enabled
		// pickups go back to the end of the queue.
		int count = mHealthPickupUsedPool.Count;
		for( int i = 0; i < count; ++i )
		{
			Pickup pickup = mHealthPickupUsedPool.Dequeue();
			if ( pickup.enabled == false )
			{
				mHealthPickupFreePool.Enqueue( pickup );
			}
			else
			{
				mHealthPickupUsedPool.Enqueue( pickup );
			}
		}

		count = mManaPickupUsedPool.Count;
		for( int i = 0; i < count; ++i )
		{
			Pickup pickup = mManaPickupUsedPool.Dequeue();
			if ( pickup.enabled == false )
			{
				mManaPickupFreePool.Enqueue( pickup );
			}
			else
			{
				mManaPickupUsedPool.Enqueue( pickup );
			}
		}
		
	}
	
	/// <summary>
	/// Returns null when the type's free queue is empty, so the caller receives no pickup.
	/// </summary>
	public Pickup RequestPickupFromPool( Pickup.ePickupType type )
	{
		if ( type == Pickup.ePickupType.kHealth )
		{
			if ( mHealthPickupFreePool.Count == 0 )
				return null;
			
			Pickup p = mHealthPickupFreePool.Dequeue();
			mHealthPickupUsedPool.Enqueue(p);
			
			return p;
		}
		else if ( type == Pickup.ePickupType.kMana )
		{
			if ( mManaPickupFreePool.Count == 0 )
				return null;
			
			Pickup p = mManaPickupFreePool.Dequeue();
			mManaPickupUsedPool.Enqueue(p);
			
			return p;
		}
		
		Debug.LogError("Pickup type is invalid");
		return null;
	}
	
}
