/*
 * Drives one floor button: when an object tagged Player enters or leaves this collider, it
 * activates or deactivates the linked SymbolBlockController and starts or stops the sibling Button
 * particle effect. SetTargetObject must be called before any trigger event, Reset or
 * IsTargetActivated call, because targetObject is set nowhere else.
 */
using UnityEngine;

public class SymbolBlockTrigger : MonoBehaviour, IMustReset {
	
	SymbolBlockController targetObject;
	ParticleSystem buttonEffect;

	public void SetTargetObject(SymbolBlockController ctrl) {
		targetObject = ctrl;
	}

	void Start () {
		// On and Off depend on this lookup, so the parent must have a child named Button that
		// carries a ParticleSystem.
		buttonEffect = transform.parent.FindChild("Button").GetComponent<ParticleSystem>();
	}
	
	void OnTriggerEnter(Collider other) {
		
		if(other.CompareTag("Player")) {
			targetObject.Activate();
			On();
		}
	}
	
	void OnTriggerExit(Collider other) {
		
		if(other.CompareTag("Player")) {
			targetObject.Deactivate();
			Off();
		}
	}
	
	public bool IsTargetActivated() {
		return targetObject.IsActivated();
	}

	private void On() {
		buttonEffect.enableEmission = true;
		buttonEffect.Play(true);
	}

	private void Off() {
		buttonEffect.enableEmission = false;
		buttonEffect.Stop();
	}

	
	public void Reset()
	{

		EnableTrigger ();
		Off ();
		targetObject.Reset ();
	}

	public void DisableTrigger()
	{
		Off ();
		// With the collider off, no more enter or exit events arrive until EnableTrigger or Reset
		// turns it back on.
		gameObject.GetComponent<Collider>().enabled = false;
		targetObject.StopDeactivate ();
	}

	public void EnableTrigger()
	{
		gameObject.GetComponent<Collider>().enabled = true;
	}
}
