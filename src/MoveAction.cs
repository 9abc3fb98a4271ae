/*
 * Moves the character toward mTargetOffset, which is set outside this class. Each frame it
 * subtracts the movement made, and the action finishes once a frame moves less than float.Epsilon.
 * Normal and arena cameras turn the character toward the move and pick run, walk or
 * walk-against-wind from the speed and wind. The boss-battle camera picks forward, backward or
 * strafe movement from the angle to the boss. Entering switches the camera to movement mode, and
 * exiting switches it back to action mode.
 */
using UnityEngine;

public class MoveAction : BaseAction
{
    private const float kMovementTimeout = 1.0f;

    private amiraController.eMoveType mMoveType;
    private amiraController.eDirectionType mMoveDirectionType;
    /// <summary>
    /// Remaining offset to travel; Move shrinks it by each frame's movement, wind included.
    /// </summary>
    public Vector3 mTargetOffset = Vector3.zero;
    
    private Vector3 mDirection = Vector3.zero;
    public MoveAction(amiraController controller, ActionManager manager) : base(controller, manager)
    {
        mId = ActionManager.ActionIds.Move;
        mPriority = ActionManager.ActionPriority.Move;
        Preemptable = true;
    }

    public bool IsRunning
    {
        get { return mMoveType == amiraController.eMoveType.kRun; }
    }
    
    public Vector3 Direction
    {
        get { return mDirection; }
    }

    public amiraController.eMoveType MoveType
    {
        get { return mMoveType; }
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

        float distTraveled = Move();

        // Zero comes from an offset shorter than 0.1. A zero or negative step also ends the
        // action.
        if (distTraveled < float.Epsilon)
            mFinished = true;
    }

    private float Move()
    {
        Vector3 offset = mTargetOffset;
        float offsetMagnitude = offset.magnitude;
        
        mDirection = offset.normalized;
		offset.y = 0.0f;
        
        // Uses the full 3D length, taken before y is zeroed.
        if (offsetMagnitude < 0.1)
            return 0.0f;
        
        float speed = 0;
        bool running = false;
        bool windpush = false;
        if (mCameraScript.CameraType == CameraFollow.eCameraType.kNormal || mCameraScript.CameraType == CameraFollow.eCameraType.kArena)
        {
            mController.FaceDirection(mDirection);
            // Speed grows with the remaining distance up to 7.5, the same value as
            // playerStats.mRunSpeed; an offset of 0.5 gives 3.75.
            speed = Mathf.Clamp(offsetMagnitude * 7.5f, 0.0f, 7.5f);
            float speedNormalized = Vector3.Dot(mController.transform.forward, mDirection);
            // The cube slows movement while the character is still turning. Example: offset 1 and
            // dot 0.9 give 7.5 × 0.729 ≈ 5.47, which is above 5.25, so it runs. Dot 0.8 gives
            // 3.84, so it walks.
            speed *= Mathf.Pow(speedNormalized, 3.0f);
            
            // 5.25 matches playerStats.mRunRadius; mForceRun runs at any speed.
            running = speed > 5.25f || mController.mForceRun;
            
            if (mController.WindForce != Vector3.zero)
                windpush = true;
            
            if (running && windpush == false)
            {
                CrossFadeAnimation("RUN_FAST", WrapMode.Loop);
                mMoveType = amiraController.eMoveType.kRun;
            }

            else if (windpush)
            {
                // In wind the speed is capped at 1.75, and the wind force is added to the movement
                // further down.
                speed = Mathf.Clamp(speed, 0.0f, 1.75f);

                CrossFadeAnimation("WALK_AGAINST_WIND", WrapMode.Loop);
                mMoveType = amiraController.eMoveType.kWalkInWind;
            }
            
            else
            {
                CrossFadeAnimation("WALK", WrapMode.Loop);
                mMoveType = amiraController.eMoveType.kWalk;
            }
            
            mMoveDirectionType = amiraController.eDirectionType.kForward;
        }
        else
        {
            // In a boss battle the boss position must exist. The angle between
            // mDirection and the line to the boss picks forward, strafe or backward movement.
            Vector3 bishopToPlayer = Onslaught.Instance.ActiveChapter.Boss.transform.position - mController.transform.position;
            float angle = Vector3.Angle(bishopToPlayer.normalized, mDirection);
            
            // Hysteresis: once moving forward the limit is 50 degrees, otherwise 30. For example,
            // 40 degrees keeps forward movement going but does not start it from a strafe.
            if (angle < (mMoveDirectionType == amiraController.eDirectionType.kForward ? 50 : 30))
            {
                mController.FaceDirection(mDirection);
                speed = offsetMagnitude * 7.5f;
                
                running = speed > 5.25f || mController.mForceRun;
                
                if (running)
                {
                    CrossFadeAnimation("RUN_FAST", WrapMode.Loop);
                    mMoveType = amiraController.eMoveType.kRun;
                }
                else
                {
                    CrossFadeAnimation("WALK", WrapMode.Loop);
                    mMoveType = amiraController.eMoveType.kWalk;
                }
                
                mMoveDirectionType = amiraController.eDirectionType.kForward;
            }
            else
            {
                // Strafe and back-walk keep facing along the camera and move at 3.5 × offset, the
                // walk speed, with no cap. mMoveType is left unchanged here, so IsRunning and the
                // wind addition below keep its last value.
                mController.FaceDirection(mCameraScript.transform.forward);
                speed = 3.5f * offsetMagnitude;
                
                // Hysteresis again: backward stays on above 145 degrees but only starts above 155.
                if (angle > (mMoveDirectionType == amiraController.eDirectionType.kReverse ? 145 : 155))
                {
                    CrossFadeAnimation("WALK_BACK", WrapMode.Loop);
                    mMoveDirectionType = amiraController.eDirectionType.kReverse;
                }
                else
                {
                    Vector3 cross = Vector3.Cross(mCameraScript.transform.forward, mDirection);
                    // A negative y means mDirection lies to the left of the camera's forward, by
                    // the same cross-product sign rule as the evade.
                    if (Vector3.Dot(cross, Vector3.up) < 0.0f)
                    {
                        CrossFadeAnimation("WALK_LEFT2", WrapMode.Loop);
                        mMoveDirectionType = amiraController.eDirectionType.kLeft;
                    }
                    else
                    {
                        CrossFadeAnimation("WALK_RIGHT2", WrapMode.Loop);
                        mMoveDirectionType = amiraController.eDirectionType.kRight;
                    }
                }
            }
        }
        
        float distTraveled = speed * Time.deltaTime;
        Vector3 playerMove = mDirection * distTraveled;
        
        if(mMoveType == amiraController.eMoveType.kWalkInWind)
        {
            // Only the walk-in-wind type adds the wind, and the added wind is also subtracted from
            // mTargetOffset.
            playerMove += mController.WindForce;
        }
                    
        mController.Move(playerMove);
        
        if(windpush)
        {
            float fallingStep = playerStats.mGravity * Time.deltaTime * Time.deltaTime;
            mController.PushedOffFloorByWind(fallingStep);
        }
        
        mTargetOffset -= playerMove;
        
        // The returned distance leaves out the wind, so OnUpdate's finish test looks only at
        // self-driven movement.
        return distTraveled;
    }
}
