using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sends damage messages to objects which have their collisions with a collider/CC or particles.
/// It's work for collider trigger, collider contact, particle collision.
/// </summary>
public class DamageOnCollisionController : MonoBehaviour
{
	public float mDamage = 40.0f;
	public LayerMask mLayerMask;
	public List<damageParams.eDamageFlag> mDamageFlagList;
	
	private Collider mOwnerCollider;
	private uint mDamageFlags;
	
	/// <summary>
	/// Starts at 16 entries and only grows when the particle system needs more room.
	/// </summary>
	private ParticleSystem.CollisionEvent[] mCollisionEvents = new ParticleSystem.CollisionEvent[16];
	
	/// <summary>
	/// Lets the spawner exclude its own collider so this object never damages its owner.
	/// </summary>
	public Collider OwnerCollider
	{
		set
		{
			mOwnerCollider = value;
		}
	}
	
	void Awake()
	{
		// Flags are combined once here; later edits to mDamageFlagList have no effect until the
		// next Awake.
		mDamageFlags = damageParams.Flatten(mDamageFlagList.ToArray());
	}
	
	#region COLLIDER
	void OnTriggerEnter(Collider other)
	{
		if (other is CharacterController)
		{
			// return, if it's a character controller
			return;
		}
		// Layer bit test, e.g. layer 5 gives 32, kept only when bit 5 is set in the mask.
		int otherLayerBit = 1 << other.gameObject.layer;
		if ((mOwnerCollider != null && mOwnerCollider == other) ||
			((mLayerMask.value & otherLayerBit) != otherLayerBit))
		{
			// Return if this is the owner collider or the layermask is wrong!
            return;
        }
		
        damageParams param = new damageParams();
        param.mDamageAmount = mDamage;
        param.mDamageFlags = mDamageFlags;
        // Direction points from this object toward the hit object.
        param.mDamageDirection = (other.transform.position - transform.position).normalized;
		// Damage goes to the first handler up the parent chain; no handler is not an error.
		other.gameObject.SendMessageUpwards("DamageMessage", param, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnCollisionEnter(Collision other)
	{
		if (other.collider is CharacterController)
		{
			// return, if it's a character controller
			return;
		}
		int otherLayerBit = 1 << other.gameObject.layer;
		if ((mOwnerCollider != null && mOwnerCollider == other.collider) ||
			((mLayerMask.value & otherLayerBit) != otherLayerBit))
		{
			// Return if this is the owner collider or the layermask is wrong!
            return;
        }
		
        damageParams param = new damageParams();
        param.mDamageAmount = mDamage;
        param.mDamageFlags = mDamageFlags;
        param.mDamageDirection = (other.transform.position - transform.position).normalized;
		other.gameObject.SendMessageUpwards("DamageMessage", param, SendMessageOptions.DontRequireReceiver);
	}
	#endregion
	
	#region PARTICLE
	
	void OnParticleCollision(GameObject other)
	{
        int safeLength = particleSystem.safeCollisionEventSize;
        // Regrow the buffer to the reported size so no collision event is cut off.
        if (mCollisionEvents.Length < safeLength)
        {
            mCollisionEvents = new ParticleSystem.CollisionEvent[safeLength];
        }
        int count = particleSystem.GetCollisionEvents(other, mCollisionEvents);
		
		// One damage message is sent for each collision event counted.
		for (int i = 0; i < count; ++i)
		{
			int otherLayerBit = 1 << other.layer;
			if ((mOwnerCollider != null && mOwnerCollider == other.collider) ||
				((mLayerMask.value & otherLayerBit) != otherLayerBit))
			{
				// Skip if this is the owner collider or the layermask is wrong!
				continue;
			}
			
	        damageParams param = new damageParams();
	        param.mDamageAmount = mDamage;
	        param.mDamageFlags = mDamageFlags;
	        param.mDamageDirection = (other.transform.position - transform.position).normalized;
			other.gameObject.SendMessageUpwards("DamageMessage", param, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	#endregion
}
