/*
 * On every update, including the finishing one and Skip-mode ones, copies the Leader object's
 * world position, world rotation and local scale onto the Actor. Each part can be turned off, and
 * each can be combined with a fixed offset. No state is kept between updates, so the actor tracks
 * the leader for as long as the clip updates. If either CinemaObject or its GameObject is null,
 * nothing moves, but the base result is still returned.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CinemaFollowObjectClip : CinemaClipBase
{
    public CinemaObject Actor = new CinemaObject();
    public CinemaObject Leader = new CinemaObject();
    public bool AffectPosition = true;
    public bool AffectRotation = true;
    public bool AffectScale = true;
    public bool UsePositionOffset = true;
    public bool UseRotationOffset = true;
    public bool UseScaleOffset = true;
    public Vector3 PositionOffset = new Vector3();
    public Vector3 RotationOffset = new Vector3();
    public Vector3 ScaleOffset = Vector3.one;

    static CinemaFollowObjectClip()
	{
		CinemaClipDescriptor descriptor = CreateDescriptor<CinemaFollowObjectClip>();
		descriptor.UiName = "Follow Object";
		descriptor.Tooltip = "Copy the movement of another object";
		CinemaClipRegistry.RegisterClipType(descriptor);
	}
	
	protected override void OnStartClip(CinemaMode mode)
	{
	
    }

    protected override bool OnUpdateClip(CinemaMode mode)
    {
        bool ret = base.OnUpdateClip(mode);

        if (Actor != null && Leader != null)
        {
            GameObject actorObject = Actor.GameObject;
            GameObject leaderObject = Leader.GameObject;

            if (actorObject != null && leaderObject != null)
            {
                Transform actorTransform = actorObject.transform;
                Transform leaderTransform = leaderObject.transform;

                if (AffectPosition)
                {
                    Vector3 newPos = leaderTransform.position;

                    if (UsePositionOffset)
                    {
                        // The offset is added in world space, so it does not turn with the leader.
                        newPos = newPos + PositionOffset;
                    }

                    actorTransform.position = newPos;
                }

				if (AffectRotation)
				{
					Quaternion newRot = leaderTransform.rotation;
					
					if (UseRotationOffset)
					{
						Quaternion offset = Quaternion.Euler(RotationOffset);
						// Multiplying the offset on the right applies it in the leader's local
						// frame. For example, (0, 90, 0) turns the actor 90 degrees about the
						// leader's own up axis.
						newRot = newRot * offset;
					}
					
					actorTransform.rotation = newRot;
				}
				
				if (AffectScale)
				{
					Vector3 newScale = leaderTransform.localScale;
					
					if (UseScaleOffset)
					{
						// Component-wise product: the default of one leaves the leader's scale
						// unchanged, while (2, 1, 1) doubles x only.
						newScale = new Vector3(newScale.x * ScaleOffset.x, newScale.y * ScaleOffset.y, newScale.z * ScaleOffset.z);
					}
					
					actorTransform.localScale = newScale;
				}
            }
        }

        return ret;
    }
}
