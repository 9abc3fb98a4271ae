/*
 * Overrides the camera zoom with cameraZoom while the player is inside, and releases the override
 * on exit.
 */
using UnityEngine;

// Changes the camera mode when in the volume
[RequireComponent(typeof(Collider))]
public class CameraModeVolumeTrigger: MonoBehaviour
{
	private CameraFollow mCameraScript;	
	
	public float cameraZoom = 0.1f;
	
	public void Start()
	{
		mCameraScript = Camera.main.GetComponent<CameraFollow>();
	}
	
	protected void OnTriggerEnter(Collider other) 
	{
		if( other.CompareTag("Player") == true && 
			other is CharacterController == false) 
		{
			// While the override holds, SetMode ignores every other request except reset.
			mCameraScript.SetMode( CameraFollow.eCameraMode.kGameplayOverride, cameraZoom );

		}	
	}
	
	protected void OnTriggerExit(Collider other) 
	{
		if( other.CompareTag("Player") == true && 
			other is CharacterController == false) 
		{
			// Only a reset is sent, which lifts the override so later mode triggers take effect
			// again.
			mCameraScript.SetMode( CameraFollow.eCameraMode.kReset );
		}
	}	
}
