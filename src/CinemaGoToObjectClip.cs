/*
 * Moves an Actor from its own transform to a Target object's transform over the clip's length.
 * OnStartClip snapshots both transforms, and each update interpolates between those snapshots by
 * NormalizedClipTime. Because of this, motion of the Target after the start is not followed. On
 * the finishing update the time is forced to 1, so the actor lands exactly on the stored end
 * values.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CinemaGoToObjectClip : CinemaClipBase
{
    public CinemaObject Actor = new CinemaObject();
    public CinemaObject Target = new CinemaObject();
    public bool AffectPosition = true;
    public bool AffectRotation = true;
    public bool AffectScale = true;
    
    /// <summary>
    /// Filled only in OnStartClip, and only when both GameObjects exist; otherwise they keep
    /// earlier or default values.
    /// </summary>
    private Vector3 mStartPosition;
    private Quaternion mStartRotation;
    private Vector3 mStartScale;
    private Vector3 mEndPosition;
    private Quaternion mEndRotation;
    private Vector3 mEndScale;

    static CinemaGoToObjectClip()
    {
        CinemaClipDescriptor descriptor = CreateDescriptor<CinemaGoToObjectClip>();
        descriptor.UiName = "Go To Object";
        descriptor.Tooltip = "Move to a target object over time";
        CinemaClipRegistry.RegisterClipType(descriptor);
    }

    protected override void OnStartClip(CinemaMode mode)
    {
        if (Actor != null && Target != null)
        {
            GameObject actorObject = Actor.GameObject;
            GameObject targetObject = Target.GameObject;

			if (actorObject != null && targetObject != null)
			{
				mStartPosition = actorObject.transform.position;
				mStartRotation = actorObject.transform.rotation;
				mStartScale = actorObject.transform.localScale;
				
				mEndPosition = targetObject.transform.position;
				mEndRotation = targetObject.transform.rotation;
				mEndScale = targetObject.transform.localScale;
			}
        }
    }

    protected override bool OnUpdateClip(CinemaMode mode)
    {
        bool ret = base.OnUpdateClip(mode);

        if (Actor != null && Target != null)
        {
            GameObject actorObject = Actor.GameObject;
            GameObject targetObject = Target.GameObject;

            if (actorObject != null && targetObject != null)
            {
                float normTime = NormalizedClipTime;
                if (ret)
                {
                    // The finishing update sets the exact stored end pose, whatever
                    // NormalizedClipTime reads at that moment.
                    normTime = 1.0f;
                }

                if (AffectPosition)
                {
                    Vector3 newPos = Vector3.Lerp(mStartPosition, mEndPosition, normTime);
                    actorObject.transform.position = newPos;
                }
                if (AffectRotation)
                {
                    // Slerp takes the shorter arc; for example, halfway from 0 to 90 degrees about
                    // y gives 45 degrees.
                    Quaternion newRot = Quaternion.Slerp(mStartRotation, mEndRotation, normTime);
                    actorObject.transform.rotation = newRot;
                }
                if (AffectScale)
                {
                    Vector3 newScale = Vector3.Lerp(mStartScale, mEndScale, normTime);
                    actorObject.transform.localScale = newScale;
                }
            }
        }

        return ret;
    }
}
