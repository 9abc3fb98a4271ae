/*
 * Marks the player dead and shows the dead GUI on entry. The DEATH animation is started only
 * outside the dragon mini-game. It has no update logic of its own.
 */
using UnityEngine;



    public class DeathAction : BaseAction
    {
        public DeathAction(amiraController controller, ActionManager manager)
            : base(controller, manager)
        {
            mId = ActionManager.ActionIds.Death;
            mPriority = ActionManager.ActionPriority.Death;
            Preemptable = false;
        }

        protected override void OnEnter()
        {            
            if (Onslaught.Instance.ActiveChapter.IsDragonMiniGame)
            {
                this.mController.IsDead = true;
                Onslaught.Instance.ActivatePlayerDeadGUI();
            }
            else
            {
                CrossFadeAnimation("DEATH");
            }
            mController.IsDead = true;
            Onslaught.Instance.ActivatePlayerDeadGUI();         
        }
    }
