using UnityEngine;

/// <summary>
/// Move instantly to the specified destination.
/// </summary>
[System.Serializable]
public class CinemaWarpToTransformClip : CinemaClipBase {
    // Public Member Data
    public CinemaObject Actor = new CinemaObject();

    public bool AffectPosition = true;
    public Vector3 TargetPosition;

    public bool AffectRotation = true;
    public Vector3 TargetRotation;

    public bool AffectScale = true;
    public Vector3 TargetScale = Vector3.one;

    // Private Member Data
    private Vector3 mStartPosition = Vector3.zero;
    private Quaternion mStartRotation = Quaternion.identity;
    private Vector3 mStartScale = Vector3.one;
    private GameObject mActorObject = null;

    /// <summary>
    /// Registers this clip using the CinemaClipRegistry and sets up any necessary descriptor information.
    /// </summary>
    static CinemaWarpToTransformClip() {
        CinemaClipDescriptor descriptor = CinemaClipBase.CreateDescriptor<CinemaWarpToTransformClip>();
        descriptor.UiName = "Warp To Transform";
        descriptor.Tooltip = "Move to a target transform instantly";

        CinemaClipRegistry.RegisterClipType(descriptor);
    }

    /// <summary>
    /// Contains code which executes when a clip starts.
    /// </summary>
    /// <param name="mode"></param>
    protected override void OnStartClip(CinemaMode mode) {
        if(Actor != null) {
            mActorObject = Actor.GameObject;
            if(mActorObject != null) {
                Transform actorTransform = mActorObject.transform;
                mStartPosition = actorTransform.position;
                mStartRotation = actorTransform.rotation;
                mStartScale = actorTransform.localScale;
                if(AffectPosition) {
                    // Position and rotation are set in world space, while scale is set in the
                    // actor's local space.
                    actorTransform.position = TargetPosition;
                }
                if(AffectRotation) {
                    // The Euler angles are given in degrees, for example (0, 90, 0) turns the
                    // actor a quarter turn about Y.
                    Quaternion targetQuaternion = Quaternion.identity;
                    targetQuaternion.eulerAngles = TargetRotation;
                    actorTransform.rotation = targetQuaternion;
                }
                if(AffectScale) {
                    actorTransform.localScale = TargetScale;
                }
            } else if(Actor.GameObject == null) {
                Debug.LogError("Actor game object not set in Clip: '" + this.Name + "' in Cinema game object: '" + this.CinemaController.name + "' with Cinema name: '" + this.CinemaController.CinemaName + "'!");
            }
        } else if(Actor == null) {
            Debug.LogError("Actor cinema object doesn't exist!");
        }
    }

    /// <summary>
    /// Update code which gets called when a clip is active.
    /// </summary>
    protected override bool OnUpdateClip(CinemaMode mode) {
        // The warp happens in OnStartClip, so the clip finishes on its first update.
        bool bFinished = true;

        return bFinished;
    }
}
