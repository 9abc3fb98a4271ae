/*
 * Handles animation events for the enemy model on a child object. Start looks up the
 * enemyController and a tronTrail from the parent object. The trail event handlers switch the
 * trail on or off only if one was found. Footstep events play a quieter footstep sound and emit
 * dust at the matching foot.
 */
using System;
using UnityEngine;

[AddComponentMenu("Enemy/Behavior/Fright Brute Event Handler")]
public class FrightBruteEventHandler : BaseEventHandler
{
    public static class SoundEffectBags
    {
        public static string[] Footsteps = new string[] { "sfx_footstepmeddirt_1", "sfx_footstepmeddirt_2", "sfx_footstepmeddirt_3", "sfx_footstepmeddirt_4", "sfx_footstepmeddirt_5" };
    }

    private tronTrail mTrail;
    private enemyController mEnemyController;
    
    protected override void Start()
    {
        base.Start();

        // Looked up on the parent, so this component has to sit on a child object. When the lookup
        // fails, only an error is logged.
        mEnemyController = transform.parent.GetComponent<enemyController>();
        if (mEnemyController == null)
        {
            Debug.LogError(String.Format("GameObject '{0}' does not contain an enemyController component", transform.parent.gameObject.name));
        }

        mTrail = transform.parent.gameObject.GetComponentInChildren<tronTrail>();
    }

    public void OnTronTrailActivate()
    {
        if (mTrail != null)
        {
            mTrail.OnActivate();
        }
    }

    public void OnTronTrailDeactivate()
    {
        if (mTrail != null)
        {
            mTrail.OnDeactivate();
        }
    }

    protected override void OnFootstep(int foot)
    {
        // Foot 0 emits right-foot dust and any other value emits left-foot dust. Both feet play
        // the same footstep sound.
        if (foot == 0)
        {
            mAudioManager.PlayRandomSoundEffectWithReducedVolume(SoundEffectBags.Footsteps, 0.1f);
            mEffectManager.Emit("RightFootDust", false);
        }
        else
        {
            mAudioManager.PlayRandomSoundEffectWithReducedVolume(SoundEffectBags.Footsteps, 0.1f);
            mEffectManager.Emit("LeftFootDust", false);
        }
    }
}
