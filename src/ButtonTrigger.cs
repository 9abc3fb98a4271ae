/*
 * Makes a trigger volume act as a button: a collider with triggerTag entering it activates the
 * onActivated set, and leaving deactivates it. Activate and Deactivate switch the button itself by
 * enabling or disabling its collider, and the checkpoint hooks save and restore that flag.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]

public class ButtonTrigger : MonoBehaviour,
IActivateable, ICheckPointSupport
{
	public ActivateableGameObjects onActivated;
	
	public string triggerTag = "Player";
	
	private class CheckPointSupportData
	{
		public bool bValid = false;
		
		public bool bState = false;
	}
	
	private CheckPointSupportData cpsd = new CheckPointSupportData();		
	
	public virtual void Start(){
		onActivated.Initialize();
	}
	
	void OnTriggerEnter(Collider other) {
		// CharacterController derives from Collider and is skipped, so only the tagged object's
		// other colliders press the button.
		if (other.CompareTag(triggerTag) == true && 
			other is CharacterController == false){
			OnActivate();
		}	
	}	
	
	void OnTriggerExit(Collider other) {
		if (other.CompareTag(triggerTag) == true &&
			other is CharacterController == false) {
			OnDeactivate();
		}	
	}
	
	public virtual void OnActivate(){
		onActivated.Activate();
	}
	
	public virtual void OnDeactivate(){
		onActivated.Deactivate();
	}
	
	// Enable button
    public void Activate()
    {
		gameObject.collider.enabled = true;
    }
	
	// Effectively disable button
	public void Deactivate()
    {
		gameObject.collider.enabled = false;
    }
	
	// Checkpoint system
	public void OnCheckPointRestore()
    {
		if(cpsd.bValid)
		{
			gameObject.collider.enabled = cpsd.bState;
		}
    }
	
	public void OnCheckPointSave()
    {
		cpsd.bValid = true;
		cpsd.bState = gameObject.collider.enabled;
    }
}
