/*
 * Registers this trigger with the HealthModifierManager on its parent when a player collider that
 * is not a CharacterController enters, and unregisters it when that collider exits. Without a
 * manager nothing happens.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class HealthModifier : MonoBehaviour
{
	public int mPriority;
	public BuffParams.Health HealthParams;
	
	private HealthModifierManager  manager;

	public int Priority { get { return mPriority; } }

	public void Start()
	{
		manager = this.transform.parent.gameObject.GetComponent<HealthModifierManager>();
	}

	private void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player") && !(other is CharacterController))
		{
			if(manager != null)
			{
				manager.Add(this);
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if(other.CompareTag("Player") && !(other is CharacterController))
		{
			if(manager != null)
			{
				manager.Remove(this);
			}
		}
	}
}
