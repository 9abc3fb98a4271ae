/*
 * Plays a skid turn clip chosen by which side of the current facing mDirection lies on. Example:
 * forward (0,0,1) and direction (-1,0,0) give cross y = −1, which plays SKIDOUT_RIGHT. Positive or
 * zero plays SKIDOUT_LEFT.
 */
using UnityEngine;



    public class TurnAction : BaseAction
    {

        public Vector3 mDirection = Vector3.zero;
        
        public TurnAction(amiraController controller, ActionManager manager)
            : base(controller, manager)
        {
            mId = ActionManager.ActionIds.Turn;
            mPriority = ActionManager.ActionPriority.Turn;
            Preemptable = false;
        }

        protected override void OnEnter()
        {
            
            base.OnEnter();

            if (Vector3.Cross(mController.transform.forward, mDirection).y < 0)
                CrossFadeAnimation("SKIDOUT_RIGHT");
            else
                CrossFadeAnimation("SKIDOUT_LEFT");
        }
    }
