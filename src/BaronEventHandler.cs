/*
 * Adds eye-trail and footstep feedback for the Baron on top of BaseEventHandler. On start it moves
 * the sibling BaronEyeTrail object under an eye attachment bone in the rig; each footstep event
 * plays a random footstep sound and emits dust on the matching foot.
 */
using UnityEngine;

using System.Collections.Generic;

public class BaronEventHandler : BaseEventHandler
{
    static class TrailDataHolder
    {
        public static string mId = null;

        public static float mDuration;
    }

    public static class SoundEffectBags
    {
        /// <summary>
        /// Each name must exist in the AudioManager's Clips list, or the pick plays nothing.
        /// </summary>
        public static string[] Footsteps =
        {
            "sfx_boss_footstep1",
            "sfx_boss_footstep2",
            "sfx_boss_footstep3",
            "sfx_boss_footstep4",
            "sfx_boss_footstep5",
        };
    }

    private Dictionary<string, ParticleEmitter> mEffectTable;

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        Transform eye_trail = this.transform.parent.FindChild("BaronEyeTrail");
        Transform attach_eye = this.transform.Find("m:Compensator/m:CATRigHub001/m:CATRigSpineCATRigSpine1/m:CATRigSpine2/m:CATRigSpine3/m:CATRigHub002/m:CATRigSpine/m:CATRigHub003/m:Attach_Effect_Eye");
        if (attach_eye != null)
        {
            if (eye_trail != null)
            {
                // Reparenting and zeroing localPosition pin the trail to the bone's origin, so it
                // moves with the animation.
                eye_trail.parent = attach_eye;
                eye_trail.localPosition = Vector3.zero;
            }
            else
            {
                Debug.LogError("Failed to locate 'BaronEyeTrail'");
            }
        }
        else
        {
            Debug.LogError("Failed to locate 'm:Compensator/m:CATRigHub001/m:CATRigSpineCATRigSpine1/m:CATRigSpine2/m:CATRigSpine3/m:CATRigHub002/m:CATRigSpine/m:CATRigHub003/m:Attach_Effect_Eye'");
        }
    }

    /// <summary>
    /// Any value other than 0 is treated as the left foot; both feet draw from the same sound bag.
    /// </summary>
    protected override void OnFootstep(int foot)
    {
        // 0: right
        // 1: left
        if (foot == 0)
        {
            mAudioManager.PlayRandomSoundEffect(SoundEffectBags.Footsteps);
            mEffectManager.Emit("RightFootDust", false);
        }
        else
        {
            mAudioManager.PlayRandomSoundEffect(SoundEffectBags.Footsteps);
            mEffectManager.Emit("LeftFootDust", false);
        }
    }

}
