/*
 * Damages characters for as long as they stay in its trigger: 20 each physics step, directed along
 * the victim's forward, and each step a player spends inside also raises the hazard count.
 */
using UnityEngine;

[RequireComponent(typeof(effectInstanceManager))]
[RequireComponent(typeof(Collider))]
public class FireHazardController : MonoBehaviour {
	private damageParams mDamage;
	
	private void Start()
	{
		// Setup damage parameters.
		mDamage = default(damageParams);
		mDamage.mDamageAmount = 20;
		mDamage.mDamageFlags = 135177;
	}

	public void OnTriggerStay(Collider other)
	{
		if(other is CharacterController)
		{
			if(other.CompareTag("Player")){
         		Onslaught.Instance.IncrementHazardCount();
    		}
			
			mDamage.mDamageDirection = other.transform.forward;
			
			other.SendMessageUpwards("DamageMessage", mDamage);			
		}
	}
}
