/*
 * On exit, sets the camera's requested yaw and smoothing time from whichever side the player
 * leaves on.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class CameraRotationTrigger : MonoBehaviour
{
	public CameraFollow.RotateParams rightSideRotation = null;
	
	public CameraFollow.RotateParams leftSideRotation = null;
	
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
				// Right side means a positive dot product with the trigger's right axis; the
				// values are copied, so later edits to these params only count at the next exit.
				mCameraScript.SetCameraRotation(rightSideRotation);
			}
			else
			{
				mCameraScript.SetCameraRotation(leftSideRotation);
			}
		}	
	}
}
