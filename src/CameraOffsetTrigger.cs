/*
 * Shifts the camera's target offset by cameraOffset while the player is inside the volume, and
 * exit returns it to the normal offset.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]

public class CameraOffsetTrigger : MonoBehaviour
{
	public Vector3 cameraOffset;
	
	private CameraFollow mCameraScript;
	
	public void Start()
	{
		mCameraScript = Camera.main.GetComponent<CameraFollow>();
	}

	// On volume enter
	protected void OnTriggerEnter(Collider other) 
	{
		if (other.CompareTag("Player") == true && 
			other is CharacterController == false) 
		{
            // The camera eases toward the new offset rather than jumping.
            mCameraScript.SetOffset(cameraOffset);
		}	
	}
	
	// On volume exit
	protected void OnTriggerExit(Collider other) 
	{
		if (other.CompareTag("Player") == true && 
			other is CharacterController == false) 
		{
			mCameraScript.SetOffset(Vector3.zero);
		}
	}
}
