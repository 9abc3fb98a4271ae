/*
 * Moves an Actor from the pose it had at clip start toward fixed TargetPosition, TargetRotation
 * (Euler degrees) and TargetScale over the clip. OnStartClip caches the actor object and its start
 * pose, and updates interpolate only while that cache is set. OnResetClip puts the actor back to
 * the start pose and clears the cache, so the next start captures fresh values.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CinemaGoToTransformClip : CinemaClipBase
{
    public CinemaObject Actor = new CinemaObject();
    public bool AffectPosition = true;
    public bool AffectRotation = true;
    public bool AffectScale = true;
    public Vector3 TargetPosition = new Vector3();
    public Vector3 TargetRotation = new Vector3();
    public Vector3 TargetScale = Vector3.one;

    private Vector3 mStartPosition;
    private Quaternion mStartRotation;
    private Vector3 mStartScale;
    /// <summary>
    /// Set in OnStartClip and cleared in OnResetClip; its null check gates both updates and resets.
    /// </summary>
    private GameObject mActorObject;

    static CinemaGoToTransformClip()
    {
        CinemaClipDescriptor descriptor = CreateDescriptor<CinemaGoToTransformClip>();
        descriptor.UiName = "Go To Transform";
        descriptor.Tooltip = "Move to a target transform over time";
        CinemaClipRegistry.RegisterClipType(descriptor);
    }

    protected override void OnStartClip(CinemaMode mode)
    {
        if (Actor != null)
        {
            mActorObject = Actor.GameObject;
            if (mActorObject != null)
            {
                mStartPosition = mActorObject.transform.position;
                mStartRotation = mActorObject.transform.rotation;
                mStartScale = mActorObject.transform.localScale;
            }
        }
    }

    protected override void OnResetClip()
    {
        if (mActorObject != null)
        {
            // Restores world position, world rotation and local scale, the same values OnStartClip
            // captured.
            mActorObject.transform.position = mStartPosition;
            mActorObject.transform.rotation = mStartRotation;
            mActorObject.transform.localScale = mStartScale;
            mActorObject = null;
        }
    }

    protected override bool OnUpdateClip(CinemaMode mode)
    {
        bool ret = base.OnUpdateClip(mode);

        if (mActorObject != null)
        {
            float normTime = NormalizedClipTime;
            if (ret)
            {
                // The finishing update lands exactly on the target, whatever NormalizedClipTime
                // reads at that moment.
                normTime = 1.0f;
            }

            if (AffectPosition)
            {
                Vector3 newPos = Vector3.Lerp(mStartPosition, TargetPosition, normTime);
                mActorObject.transform.position = newPos;
            }
            if (AffectRotation)
            {
                Quaternion newRot = Quaternion.identity;
                // Converts the Euler target to a quaternion so Slerp can blend along the shortest
                // arc; for example, (0, 90, 0) at time 0.5 gives (0, 45, 0).
                newRot.eulerAngles = TargetRotation;

                Quaternion quat = Quaternion.Slerp(mStartRotation, newRot, normTime);
                mActorObject.transform.rotation = quat;
            }
            if (AffectScale)
            {
                Vector3 newScale = Vector3.Lerp(mStartScale, TargetScale, normTime);
                mActorObject.transform.localScale = newScale;
            }
        }

        return ret;
    }
}
