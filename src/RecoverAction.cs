/*
 * Plays KNOCKDOWN_RECOVER and, every update, turns the character toward the opposite of mDirection
 * by a 6 × deltaTime step. mDirection is public and must be set before entry to take effect.
 */
using UnityEngine;
	
	public class RecoverAction : BaseAction
    {
        public Vector3 mDirection = Vector3.zero;
		
        public RecoverAction(amiraController controller, ActionManager manager)
            : base(controller, manager)
        {
            mId = ActionManager.ActionIds.Recover;
            mPriority = ActionManager.ActionPriority.Recover;
            Preemptable = false;
        }
		
		protected override void OnEnter()
        {
            base.OnEnter();
			CrossFadeAnimation("KNOCKDOWN_RECOVER");
		}
		
		protected override void OnUpdate()
        {
			base.OnUpdate();
			mController.FaceDirection(-mDirection, 6.0f * Time.deltaTime);
		}
    }
