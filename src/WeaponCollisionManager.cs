using UnityEngine;
using System.Collections.Generic;

// Keeps track of registered hits on colliders so we don't end up overwriting animation reactions when a weapon impacts multiple times.
public static class WeaponCollisionManager 
{
	// The dictionary holds a dictionary of collider IDs for each weapon ID with the contents being the time a hit was registered.
	// This will effectively allow us to support enemies with more than one weapon registered.
	private static Dictionary<int, Dictionary<int, float>> mRegisteredColliders = new Dictionary<int, Dictionary<int, float>>(24);
	
	// Max time a hit remains active, in seconds.
	private static float mHitActiveTime = 0.5f;
	
	// Determines is a hit is already registered.
	public static bool IsHitRegistered( int weaponOwnerId, int colliderHitId ) 
	{
		Dictionary<int, float> colliderIds = null;
		
		float time;
		// Both lookups must succeed; an unknown weapon owner or collider counts as not registered.
		if ( mRegisteredColliders.TryGetValue( weaponOwnerId, out colliderIds ) && colliderIds.TryGetValue( colliderHitId, out time ) ) 
		{		
			// If the last hit has been active for longer than our Max time then go ahead 
			// and remove it and return false to indicate that it's no longer registered.
			if ( Time.time - time > mHitActiveTime )
			{
				colliderIds.Remove( colliderHitId );
				return false;
			}
			
			return true;
		}
		
		return false;
	}
	
	// Register a hit on a collider by an enemy.
	public static void RegisterHit( int weaponOwnerId, int colliderHitId ) 
	{
		Dictionary<int, float> colliderIds = null;
		if ( mRegisteredColliders.TryGetValue( weaponOwnerId, out colliderIds ) )
		{
			// Remove then Add refreshes the timestamp without the duplicate-key exception that Add
			// alone would throw.
			colliderIds.Remove( colliderHitId );
			colliderIds.Add( colliderHitId, Time.time );
		}
		else
		{
			colliderIds = new Dictionary<int, float>();
			colliderIds.Add( colliderHitId, Time.time );
			mRegisteredColliders.Add( weaponOwnerId, colliderIds );
		}
	}
	
	// Unregisteres a hit by an enemy on another collider.
	public static void UnregisterHit( int weaponOwnerId, int colliderHitId ) 
	{
		Dictionary<int, float> colliderIds = null;
		if ( mRegisteredColliders.TryGetValue( weaponOwnerId, out colliderIds ) )	
		{
			colliderIds.Remove( colliderHitId );
		}
	}
	
	// Clears all colliders by an enemy's weapon.
	public static void ClearHits(int weaponOwnerId)
	{
		Dictionary<int, float> colliderIds = null;
		if ( mRegisteredColliders.TryGetValue( weaponOwnerId, out colliderIds ) )
		{
			// Keeps the inner dictionary so the owner's entry is reused on its next hit; Remove
			// drops it entirely.
			colliderIds.Clear();
		}
	}
	
	// Call this method when an enemy has been destroyed so it can properly manage the weapon's collisions.
	public static void Remove( int weaponOwnerId ) 
	{
		mRegisteredColliders.Remove( weaponOwnerId );
	}
	
	// Clears all registered hits for every weapon.
	public static void Reset() 
	{
		mRegisteredColliders.Clear();
	}
}
