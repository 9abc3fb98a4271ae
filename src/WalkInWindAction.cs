/*
 * Walks against wind using an input direction in mDirection that Move clears every frame, so it
 * must be set again each frame to keep walking. With no input the character turns into the wind
 * and plays WIND_PUSH_DOWN. The movement always includes WindForce, and the action ends once the
 * wind drops to zero.
 */
using UnityEngine;

public class WalkInWindAction : BaseAction
{	
    public Vector3 mDirection = Vector3.zero;
	 
    public WalkInWindAction(amiraController controller, ActionManager manager) : base(controller, manager)
    {
        mId = ActionManager.ActionIds.WalkInWind;
        mPriority = ActionManager.ActionPriority.WalkInWind;
        Preemptable = true;
    }
    
    protected override void OnEnter()
    {
        mInterruptable = true;
        mInterruptType = eInterruptType.kEqual;

        mCameraScript.SetMode(CameraFollow.eCameraMode.kMovement, 1.1f);
    }
    
    protected override void OnExit()
    {
        base.OnExit();
        mCameraScript.SetMode(CameraFollow.eCameraMode.kAction, 1.1f);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        float speed = Move();
		
		if(mController.WindForce == Vector3.zero)
		{
			mFinished = true;
		}
    }

    private float Move()
    {
        float speed = 0;
        
        if (mDirection != Vector3.zero)
        {
            mController.FaceDirection(mDirection, 2.0f * Time.deltaTime);
        }
        else
        {
			// Facing opposite WindForce turns the character into the wind.
			mController.FaceDirection(-mController.WindForce, 2.0f * Time.deltaTime);
        }
		
        // For a unit input: 7.5 × 1.5 = 11.25, clamped to 7.5; at a facing dot of 1 this is then
        // capped at 2.625. With no input the speed is 0.
        speed = Mathf.Clamp((mDirection.magnitude * 7.5f) * 1.5f, 0.0f, 7.5f);

        float speedNormalized = Vector3.Dot(mController.transform.forward, mDirection);
        // Squaring keeps the factor positive even when facing away from the input.
        speed *= Mathf.Pow(speedNormalized, 2.0f);
			
        speed = Mathf.Clamp(speed, 0.0f, 2.625f);
        
        if (mDirection == Vector3.zero)
        {
            // Checking first avoids restarting the looping clip on every frame.
            if (CurrentAnimationId() != "WIND_PUSH_DOWN")
            {
                CrossFadeAnimation("WIND_PUSH_DOWN", WrapMode.Loop);
            }
        }
        else
        {            
            CrossFadeAnimation("WALK_AGAINST_WIND", WrapMode.Loop);
        }
        
        float distTraveled = speed * Time.deltaTime;
		
		// The wind is added after the speed cap, so the wind alone can move the character faster
		// than 2.625.
		Vector3 movePlayer = mDirection * distTraveled + mController.WindForce;
		
		mDirection = Vector3.zero;
        
        mController.Move(movePlayer);
        
        return distTraveled;
    }
}
