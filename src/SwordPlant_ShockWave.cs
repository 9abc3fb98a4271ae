/*
 * Shock-wave effect that tints its particles with the player's weapon trail colour on awake. When
 * activated, it sends a zero-damage message to each collider within 4 units on the Enemy or
 * Breakable layers. Colliders that are CharacterController components are skipped.
 */
using UnityEngine;

public class SwordPlant_ShockWave : effectInstanceManager
{
	private float mRadius = 4f;
	private LayerMask mTargetLayer;
	
	protected override void OnAwake()
	{
		base.OnAwake();
		
		mTargetLayer = (1 << LayerMask.NameToLayer("Enemy")) | (1 << LayerMask.NameToLayer("Breakable"));
		
		// The tint is applied only when a player exists and carries a WeaponTrailManager among its
		// children.
		if(Onslaught.Instance.ActiveChapter.Player)
		{
			WeaponTrailManager manager = Onslaught.Instance.ActiveChapter.Player.transform.GetComponentInChildren<WeaponTrailManager>();
			
			if(manager != null)
			{
				ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
				
				if(particleSystems != null)
				{
					for(int i = 0; i < particleSystems.Length; i++)
					{
						particleSystems[i].startColor = manager.trailColor;
					}
				}
			}
		}
	}
	
	protected override void OnActivate()
	{
		Collider[] cols = Physics.OverlapSphere(transform.position, mRadius, mTargetLayer);
		
		damageParams p = new damageParams();
		p.mDamageAmount = 0f;
		p.mDamageFlags = (uint)damageParams.kDamageFlagStrongAttack;
		// The flags are summed rather than OR-ed, which equals an OR only while the strong flag,
		// 16 and the storm flag share no bits.
		p.mDamageFlags = p.mDamageFlags + 16u;
		p.mDamageFlags = p.mDamageFlags + (uint)damageParams.kDamageFlagStormAttack;
		
		for(int i = 0; i < cols.Length; i++)
		{
			Collider col = cols[i];
			
			// Colliders that are CharacterController components get no message.
			if(!(col is CharacterController))
			{
				col.SendMessageUpwards("DamageMessage", p, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
