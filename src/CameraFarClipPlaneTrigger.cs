/*
 * Swaps the main camera's far clip plane to mfarClipDistance while a Player-tagged collider that
 * is not a CharacterController is inside the volume.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class CameraFarClipPlaneTrigger : MonoBehaviour {

	public float mfarClipDistance = 0f;
	private float mDefaultFarClipDistance = 0f;
	
	protected void OnTriggerEnter(Collider other) {
		if (other.CompareTag("Player") == true && 
			other is CharacterController == false) {
			// The value in effect on entry is kept so exit can put it back.
			mDefaultFarClipDistance = Camera.main.farClipPlane;
			Camera.main.farClipPlane = mfarClipDistance;		
		}	
	}	
	
	protected void OnTriggerExit(Collider other) {
		if (other.CompareTag("Player") == true && 
			other is CharacterController == false) {
			Camera.main.farClipPlane = mDefaultFarClipDistance;	
		}	
	}
}
