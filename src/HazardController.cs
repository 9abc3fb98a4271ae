/*
 * Deals damage on every physics step to each collider inside this trigger that is not a
 * CharacterController, and switches that trigger on and off with delays. Activate starts the
 * delayed enable coroutine and fires onPreActivate. When the delay ends, the coroutine swaps
 * onPreActivate for onActivated and enables the collider. Deactivate cancels an enable that is
 * still waiting, turns onActivated off, and disables the collider after its own delay.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Collider))]
public class HazardController : MonoBehaviour, IActivateable
{
	// Damage parameters.
	public float damageAmount;
	public damageParams.eDamageFlag[] damageFlags;

	// Set/Enable/Activate Actions
	public ActivateableGameObjects onPreActivate;
	public ActivateableGameObjects onActivated;

	// Set/Enable Collider
	public float colliderDeactivateDelay;
	public float colliderActivateDelay;

	// Cache damage param for speed.
	private damageParams damage = new damageParams();

	// Set while the enable coroutine started by Activate still waits.
	private bool mEnablePending = false;

	void Awake()
	{
		onPreActivate.Initialize();
		onActivated.Initialize();

		damage.mDamageAmount = damageAmount;
		damage.mDamageFlags = damageParams.Flatten(damageFlags);
	}


	public void OnTriggerStay(Collider other)
	{
		// The hit is counted as a hazard hit on the player only when the transform four parents
		// above the collider carries the Player tag.
		if(!(other is CharacterController))
		{
			// Get the transform
			Transform trans = other.transform.parent;

			if(trans != null)
			{
				// Get the top
				trans = trans.transform.parent;

				if(trans != null)
				{
					trans = trans.transform.parent;

					if(trans != null)
					{
						trans = trans.transform.parent;

						if(trans != null)
						{
							if(trans.CompareTag("Player")) 
							{
								Onslaught.Instance.IncrementHazardCount();
							}
						}
					}
				}
			}
				
			// Points from the hazard's centre toward the struck collider. The one cached damage
			// object has its direction rewritten on each contact.
			damage.mDamageDirection = (other.transform.position - transform.position).normalized;
			other.SendMessageUpwards("DamageMessage", damage, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void Activate()
	{
		mEnablePending = true;
		StartCoroutine("WaitAndEnableCollider", colliderActivateDelay);
		onPreActivate.Activate();
	}

	public void Deactivate()
	{
		// Only an enable that is still waiting needs cancelling here; once the coroutine has run,
		// it has already turned onPreActivate off.
		if(mEnablePending)
		{
			StopCoroutine("WaitAndEnableCollider");
			mEnablePending = false;
			onPreActivate.Deactivate();
		}
		onActivated.Deactivate();

		StartCoroutine("WaitAndDisableCollider", colliderDeactivateDelay);
	}

	IEnumerator WaitAndDisableCollider(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		collider.enabled = false;
	}

	IEnumerator WaitAndEnableCollider(float waitTime) {

		yield return new WaitForSeconds(waitTime);
		mEnablePending = false;
		onPreActivate.Deactivate();
		onActivated.Activate();
		collider.enabled = true;
	}
}
