/*
 * When a Player-tagged collider that is not a CharacterController leaves the volume, sets the
 * camera mode for the side it exits on.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]

public class CameraModeTrigger : MonoBehaviour
{
	public CameraFollow.eCameraMode rightSideMode;
	
	public CameraFollow.eCameraMode leftSideMode;
	
	private CameraFollow mCameraScript;
	
	public void Start()
	{
		mCameraScript = Camera.main.GetComponent<CameraFollow>();
	}

	protected void OnTriggerExit(Collider other) 
	{	
		if (other.CompareTag("Player") == true && 
			other is CharacterController == false) 
		{
			Vector3 vTriggerPos = other.gameObject.transform.position - gameObject.transform.position;
			
			// Check to see which side it was activated
			if (Vector3.Dot(vTriggerPos, transform.right) > 0.0f)
			{
				mCameraScript.SetMode(rightSideMode);
			}
			else
			{
				mCameraScript.SetMode(leftSideMode);
			}
		}	
	}
}
