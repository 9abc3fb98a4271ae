/*
 * Plays an evade whose clip and facing depend on the camera type and on the angle between the
 * character's facing and mDirection. OnEnter stores the chosen side in mDirectionType, and each
 * update keeps turning toward the facing that matches it. Outside boss battles, wind force set on
 * the controller pushes the character and may push it off the floor.
 */
using UnityEngine;

public class EvadeAction : BaseAction
{
    public Vector3 mDirection;
    public amiraController.eDirectionType mDirectionType;
    
    public EvadeAction(amiraController controller, ActionManager manager) : base(controller, manager)
    {
        mId = ActionManager.ActionIds.Evade;
        mPriority = ActionManager.ActionPriority.Evade;
        Preemptable = false;
    }

    protected override void OnEnter()
    {
        base.OnEnter();

        // Vector3.Angle is unsigned, in the range 0 to 180, so left and right are told apart
        // further down.
        float angle = Vector3.Angle(mController.transform.forward, mDirection);

	    // Outside the boss-battle camera every evade is forward. In a boss battle, 45 degrees or
	    // less is forward, 135 or more is backward, and anything between is a side evade.
	    if(mCameraScript.CameraType != CameraFollow.eCameraType.kBossBattle || angle <= 45.0f)
	    {
	        CrossFadeAnimation("EVADE_FORWARD_2");
	        mController.FaceDirection(mDirection, Time.deltaTime * 8.0f);
	        mDirectionType = amiraController.eDirectionType.kForward;
	    }
	    else if (angle >= 135.0f)
	    {
	        CrossFadeAnimation("EVADE_BACKWARD_2");
	        mController.FaceDirection(-mDirection, 1.0f);
	        mDirectionType = amiraController.eDirectionType.kReverse;
	    }
	    else
	    {
			float UXSinTheta = mController.transform.forward.x;
			float COSTheta = mController.transform.forward.z;
			
			float VZSinTheta = mDirection.x;
			float VZCosTheta = mDirection.z; 
			
			// Equals the y part of Cross(forward, mDirection). Example: forward (0,0,1) with
			// direction (1,0,0) gives 1·1 − 0·0 = 1, which picks Right.
			float REQUIREDQUANTITY =  (COSTheta * VZSinTheta) - (UXSinTheta *  VZCosTheta);
			// REQUIREDQUANTITY < 0  => Evade Left
			// REQUIREDQUANTITY > 0  => Evade Right
			mDirectionType = REQUIREDQUANTITY < 0.0f ? amiraController.eDirectionType.kLeft : amiraController.eDirectionType.kRight;
			if(mDirectionType == amiraController.eDirectionType.kLeft)
			{
	            // Rotating by +90 turns a leftward direction back to the old facing. Example:
	            // forward (0,0,1) with direction (-1,0,0) gives (0,0,1).
	            mController.FaceDirection(Quaternion.AngleAxis(90, Vector3.up)*mDirection, 1.0f);
	            CrossFadeAnimation("EVADE_LEFT_2");
			}
			else
			{
	            mController.FaceDirection(Quaternion.AngleAxis(-90, Vector3.up)*mDirection, 1.0f);
	            CrossFadeAnimation("EVADE_RIGHT_2");
			}			
	    }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        
        bool windpush = false;
        // In a boss battle the character faces along the camera, and wind is ignored for this
        // frame.
        if (mCameraScript.CameraType == CameraFollow.eCameraType.kBossBattle)
        {
            mController.FaceDirection(Camera.main.transform.forward);
        }
        else
        {
            if (mController.WindForce != Vector3.zero)
                windpush = true;
            
            if (mDirectionType == amiraController.eDirectionType.kForward)
            {
                mController.FaceDirection(mDirection, 6.0f * Time.deltaTime);
            }
            else if (mDirectionType == amiraController.eDirectionType.kReverse)
            {
                mController.FaceDirection(-mDirection, 6.0f * Time.deltaTime);
            }
            else if (mDirectionType == amiraController.eDirectionType.kLeft)
            {
                mController.FaceDirection(Quaternion.AngleAxis(90, Vector3.up) * mDirection, 6.0f * Time.deltaTime);
            }
            else if (mDirectionType == amiraController.eDirectionType.kRight)
            {
                mController.FaceDirection(Quaternion.AngleAxis(-90, Vector3.up) * mDirection, 6.0f * Time.deltaTime);
            }
        }

        if (windpush)
        {
            // Gravity is negative, so the step is downward. With dt 0.02 it is −9.8 × 0.0004 ≈
            // −0.0039.
            float fallingStep = playerStats.mGravity * Time.deltaTime * Time.deltaTime;
            mController.Move(mController.WindForce);
            mController.PushedOffFloorByWind(fallingStep);
        }
		// Cleared every frame, so wind pushes only on frames where it has been set again before
		// the update.
		mController.WindForce = Vector3.zero;
    }
}
