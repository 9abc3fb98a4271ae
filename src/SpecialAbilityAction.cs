/*
 * Fires a special ability whose animation, effect and sound IDs are set on the public fields
 * before entry. It costs 100 mana.
 */
using UnityEngine;

public class SpecialAbilityAction : BaseAction
{
    public string mAnimationId;
    public string mEffectId;
    public string mSoundId;

    public SpecialAbilityAction(amiraController controller, ActionManager manager) : base(controller, manager)
    {
        mId = ActionManager.ActionIds.SpecialAbility;
        mPriority = ActionManager.ActionPriority.SpecialAbility;
        Preemptable = false;
    }
	
	protected override void OnEnter()
	{
		// A null animation ID finishes the action at once, with no effect, sound or mana cost.
		if(mAnimationId == null)
		{
			// No special is available.
			mFinished = true;
			return;
		}
		
		CrossFadeAnimation(mAnimationId);
		mController.EffectManager.Emit(mEffectId, false);
		mController.PlaySound(mSoundId, true);
		mController.ModifyMana(-100.0f);
	}
}
