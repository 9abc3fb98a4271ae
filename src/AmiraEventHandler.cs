/*
 * Reacts to animation callbacks for the character on the parent object. It toggles whether the
 * parent's amiraController may have its current animation interrupted, and turns each footstep
 * into a particle effect and random sound that match the surface. Start resolves the controller
 * from the parent transform. The interrupt handlers skip their work when that lookup failed.
 * Footsteps probe the ground below with one raycast per layer and pick a single surface by a fixed
 * priority.
 */
using UnityEngine;

public class AmiraEventHandler : BaseEventHandler
{
	private amiraController mAmiraController;
	private bool mIsDirtHack;
	
    /// <summary>
    /// Pools of sound effect names. Each footstep hands one whole pool to PlayRandomSoundEffect, so
    /// adding a name to an array widens the variety with no other change.
    /// </summary>
    public static class SoundEffectBags
    {
        public static string[] FootstepsDirt = new string[]{"sfx_footsteplightdirt1", "sfx_footsteplightdirt2",    "sfx_footsteplightdirt3", "sfx_footsteplightdirt4", "sfx_footsteplightdirt5"};
        public static string[] FootstepsSnow = new string[]{"sfx_footstep_snow_1", "sfx_footstep_snow_2", "sfx_footstep_snow_3", "sfx_footstep_snow_4", "sfx_footstep_snow_5"};
        public static string[] FootstepsIce  = new string[]{"sfx_footstep_ice_1", "sfx_footstep_ice_2", "sfx_footstep_ice_3", "sfx_footstep_ice_4", "sfx_footstep_ice_5", "sfx_footstep_ice_6"};
        public static string[] FootstepsMetal = new string[]{"sfx_footstep_metal_1", "sfx_footstep_metal_2", "sfx_footstep_metal_3", "sfx_footstep_metal_4", "sfx_footstep_metal_5"};
    }

	protected override void Start ()
	{
        base.Start();
		mAmiraController = transform.parent.GetComponent<amiraController>();
		if (mAmiraController == null)
		{
			Debug.LogError(string.Format("GameObject '{0}' does not contain an amiraController component",transform.parent.gameObject.name));
		}
		mIsDirtHack = Onslaught.Instance.ActiveChapter.name == "Chapter1";
	}


	private void OnInterruptableStartEvent(int type)
	{
	    // Values 0 to 3 are accepted silently. A value of 4 or more is logged but still cast and
	    // stored, so the enum receives whatever number the event carried.
	    if (type >= 4)
	    {
	        Debug.LogError("Restrict type not found!");
	    }
        if (mAmiraController != null)
        {
            mAmiraController.AnimationInterruptable = true;
            mAmiraController.AnimationInterruptType = (BaseAction.eInterruptType) type;
        }
	}

	private void OnInterruptableEndEvent()
	{
        if (mAmiraController != null)
        {
            // Only the flag is cleared. AnimationInterruptType keeps its last value until the next
            // start event overwrites it.
            mAmiraController.AnimationInterruptable = false;
        }
	}

    protected override void OnFootstep(int foot)
    {
        // Each probe starts one unit above the controller's position, so ground level with the
        // feet is still hit. It casts downward with no distance limit against a mask built from a
        // layer index; for example, index 4 gives mask 16.
        bool bWet = Physics.Raycast(mAmiraController.transform.position + Vector3.up, Vector3.down, Mathf.Infinity, 1 << LayerMask.NameToLayer("Water"));
        bool bSnowy = Physics.Raycast(mAmiraController.transform.position + Vector3.up, Vector3.down, Mathf.Infinity, 1 << LayerMask.NameToLayer("Snow"));
        bool bDirty = Physics.Raycast(mAmiraController.transform.position + Vector3.up, Vector3.down, Mathf.Infinity, 1 << LayerMask.NameToLayer("Dirt"));

        // Foot 0 is the right foot and any other value is the left. Surfaces are tested wet, then
        // dirt, then snow, so overlapping layers yield only the first match. When no ray hits,
        // neither an effect nor a sound plays.
        if (foot == 0)
        {

            if (bWet)
            {
                mEffectManager.Emit("RightFootSplash");
                if (mAudioManager != null)
                {
                    mAudioManager.PlayRandomSoundEffect(SoundEffectBags.FootstepsDirt);
                }
            }
            else if (bDirty)
            {
                // play dirt emitter at foot location
                mEffectManager.Emit("RightFootDust");
                if (mAudioManager != null)
                {
                    mAudioManager.PlayRandomSoundEffect(SoundEffectBags.FootstepsDirt);
                }
            }
            else if (bSnowy)
            {
                if (mAudioManager != null)
                {
                    mAudioManager.PlayRandomSoundEffect(SoundEffectBags.FootstepsSnow);
                }
                mEffectManager.Emit("RightFootSnow");
            }
        }
        else
        {
            // left foot
            if (bWet)
            {
                if (mAudioManager != null)
                {
                    mAudioManager.PlayRandomSoundEffect(SoundEffectBags.FootstepsDirt);
                }
                mEffectManager.Emit("LeftFootSplash");
            }
            else if (bDirty)
            {
                if (mAudioManager != null)
                {
                    mAudioManager.PlayRandomSoundEffect(SoundEffectBags.FootstepsDirt);
                }
                mEffectManager.Emit("LeftFootDust");
            }
            else if (bSnowy)
            {
                if (mAudioManager != null)
                {
                    mAudioManager.PlayRandomSoundEffect(SoundEffectBags.FootstepsSnow);
                }
                mEffectManager.Emit("LeftFootSnow");
            }
        }
    }
}
