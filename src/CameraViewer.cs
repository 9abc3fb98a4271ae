/*
 * Orbits the camera around Target under touch or gamepad input: one finger, or the gamepad with
 * EvadeModifier held, changes yaw and pitch, and two fingers, or the gamepad with SpecialModifier
 * held, change the distance. LateUpdate then rebuilds the rotation from the stored angles and
 * places the camera Distance back from a pivot above the target.
 */
using UnityEngine;

public class CameraViewer : MonoBehaviour 
{
	public float mXRotationSpeed = 100.0f;
	public float mYRotationSpeed = 50.0f;
	public float mZoomSpeed = 3.0f;
	public float YMinLimit = 0.0f;
	public float YMaxLimit = 80.0f;
	public float DistMinLimit = 0.5f;
	public float DistMaxLimit = 5.0f;
	public float Distance = 1.0f;
	public float TargetHeight = 2.0f;
	
	public float XRotation { get{ return mXRot; } set{ mXRot = value; } }
	public float YRotation { get{ return mYRot; } set{ mYRot = value; } }
	
	private float mXRot;
	
	private float mYRot;
	
	public Transform Target = null;
	
	private Vector2 mTouch0PrevPos = new Vector2();
	private Vector2 mTouch1PrevPos = new Vector2();

    private void Start()
    {
		Vector3 angles = transform.eulerAngles;
		// mXRot holds yaw and mYRot pitch, both taken from the starting orientation.
		mXRot = angles.y;
		mYRot = angles.x;
	}

    private void PinchZoom()
    {        
		if (Onslaught.Instance.Options.UseGamepad)
		{
			// Pushing the stick up gives a negative value here, which brings the camera closer.
			float scroll = -Input.GetAxis("Vertical") * Time.deltaTime * mZoomSpeed;
			Distance = Mathf.Clamp(Distance+scroll, DistMinLimit, DistMaxLimit);
		}
		else
		{
			if( Input.GetTouch(0).phase == TouchPhase.Began )
			{
				mTouch0PrevPos = Input.GetTouch(0).position;
			}
			
			if( Input.GetTouch(1).phase == TouchPhase.Began )
			{
				mTouch1PrevPos = Input.GetTouch(1).position;
			}
			
			if( Input.GetTouch(0).phase == TouchPhase.Moved )
			{
				if( Input.GetTouch(1).phase == TouchPhase.Moved )
				{
					Vector2 touch0 = Input.GetTouch(0).position;
					Vector2 touch1 = Input.GetTouch(1).position;
					
					// Fingers closer together than last time move the camera out by 0.1, and
					// fingers farther apart move it in by 0.1, within the distance limits.
					if ((mTouch0PrevPos - mTouch1PrevPos).sqrMagnitude > (touch0 - touch1).sqrMagnitude)
					{
						Distance = Mathf.Clamp(Distance+0.1f, DistMinLimit, DistMaxLimit);
					}
					else
					{
						Distance = Mathf.Clamp(Distance-0.1f, DistMinLimit, DistMaxLimit);
					}
					
					// Previous positions update only while both fingers move, so each step
					// compares against the last two-finger move.
					mTouch0PrevPos = touch0;
					mTouch1PrevPos = touch1;
				}
			}
		}
    }

    private void OrbitCamera()
    {
		if (Onslaught.Instance.Options.UseGamepad)
		{
			// Get camera rotation
			float xSpeed = Input.GetAxis("Horizontal") * Time.deltaTime * mXRotationSpeed;
			float ySpeed = Input.GetAxis("Vertical") * Time.deltaTime * mYRotationSpeed;
			
			mXRot += xSpeed;
			mYRot += ySpeed;
			
			mYRot = ClampAngle(mYRot, YMinLimit, YMaxLimit);
		}
		else if( Input.GetTouch(0).phase == TouchPhase.Began )
		{
			mTouch0PrevPos = Input.GetTouch(0).position;
		}
		// Handle orbit camera
		else if( Input.GetTouch(0).phase == TouchPhase.Moved )
		{
			Vector2 touchPos = Input.GetTouch(0).position;
			Vector2 deltaMovement = mTouch0PrevPos - touchPos;
			
			mTouch0PrevPos = touchPos;
			
			// Drags are scaled by screen size, so a full-width swipe turns the yaw by
			// mXRotationSpeed degrees; dragging right increases the yaw.
			mXRot -= (deltaMovement.x / Screen.width) * mXRotationSpeed;
			mYRot += (deltaMovement.y / Screen.height) * mYRotationSpeed;
			
			mYRot = ClampAngle(mYRot, YMinLimit, YMaxLimit);
		}
    }

    private void LateUpdate()
    {
        if (Target == null)
        {
            return;
        }
		
		// Use orbit so long as one finger is placed on the screen
		if (Input.touchCount == 1
			|| Onslaught.Instance.Options.UseGamepad && Input.GetButton("EvadeModifier"))
        {            
			OrbitCamera();
        }
		// Use pinch to zoom so long as two fingers are touching the screen
		else if (Input.touchCount == 2
			|| Onslaught.Instance.Options.UseGamepad && Input.GetButton("SpecialModifier"))
        {
            PinchZoom();
        }

		Quaternion aimRotation = Quaternion.Euler(mYRot, mXRot, 0);
		Vector3 startPos = Target.position;
		// The pivot sits at 80% of TargetHeight above the target, with the camera Distance behind
		// it along the view; e.g. with no rotation and the defaults, it sits at (0, 1.6, -1) from
		// the target.
		startPos.y += 0.8f*TargetHeight;	
		Vector3 finalPos = aimRotation * new Vector3(0, 0, -Distance) + startPos; 
		
		// Set camera position and look target
		transform.rotation = aimRotation;
		transform.position = finalPos;
	}

    private static float ClampAngle(float angle, float min, float max)
    {
        // Wraps by one turn before clamping, so the pitch always ends inside min to max, 0 to 80
        // degrees by default.
        if (angle < -360)
        {
            angle += 360;
        }

        if (angle > 360)
        {
            angle -= 360;
        }

        return Mathf.Clamp(angle, min, max);
    }
}
