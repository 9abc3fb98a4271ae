/*
 * Drains the character's health to zero over mAnimLength seconds while the cliff death animation
 * plays. On entry it marks the player dead and shows the dead GUI.
 */
using UnityEngine;

	public class CliffDeathAction : BaseAction
	{
		float mCurrHealth;
		public float mAnimLength = 1.533f;

		public CliffDeathAction(amiraController controller, ActionManager manager) : base(controller, manager)
		{
			mId = ActionManager.ActionIds.CliffDeath;
			mPriority = ActionManager.ActionPriority.CliffDeath;			
			Preemptable = false;

			mInterruptable = false;
		}

		protected override void OnEnter()
		{
			mCurrHealth = mController.Health;
			CrossFadeAnimation("CLIFF_DEATH");
			mController.IsDead = true;
			Onslaught.Instance.ActivatePlayerDeadGUI();
		}

		protected override void OnUpdate()
		{
			// The rate is the health at entry divided by the length: 100 health over 1.533 s is
			// about 65.2 per second.
			float healthStep = -(mCurrHealth / mAnimLength) * Time.deltaTime;
			mController.ModifyHealth(healthStep);

			// Sets exactly zero at the end, so any remainder left by frame-time steps is cleared.
			if(mFinished)
				mController.Health = 0f;
		}
	}
