/*
 * Warps an actor onto a target in the first frame of the clip. OnStartClip resolves both
 * CinemaObject references to GameObjects and copies the target's transform values onto the actor,
 * with each part gated by its own flag. OnUpdateClip returns true at once, so the clip finishes
 * after its first update whether or not the warp happened, and a missing reference only logs an
 * error.
 */
using UnityEngine;

/// <summary>
/// Move instantly to the target destination object.
/// </summary>
[System.Serializable]
public class CinemaWarpToObjectClip : CinemaClipBase {
    // Public Member Data
    public CinemaObject Actor = new CinemaObject();
    public CinemaObject Target = new CinemaObject();
    public bool AffectPosition = true;
    public bool AffectRotation = true;
    public bool AffectScale = true;

    /// <summary>
    /// Registers this clip using the CinemaClipRegistry and sets up any necessary descriptor information.
    /// </summary>
    static CinemaWarpToObjectClip() {
        // Runs once, the first time the type is used, as C# static constructors do, so the
        // registry learns of this clip type only from then on.
        CinemaClipDescriptor descriptor = CinemaClipBase.CreateDescriptor<CinemaWarpToObjectClip>();
        descriptor.UiName = "Warp To Object";
        descriptor.Tooltip = "Move to a target object instantly";

        CinemaClipRegistry.RegisterClipType(descriptor);
    }

    /// <summary>
    /// Contains code which executes when a clip starts.
    /// </summary>
    /// <param name="mode"></param>
    protected override void OnStartClip(CinemaMode mode) {
        if(Actor != null && Target != null) {
            GameObject actorGameObject = Actor.GameObject;
            GameObject targetGameObject = Target.GameObject;
            if(actorGameObject != null && targetGameObject != null) {
                Transform actorTransform = actorGameObject.transform;
                Transform targetTransform = targetGameObject.transform;
                if(AffectPosition) {
                    actorTransform.position = targetTransform.position;
                }
                if(AffectRotation) {
                    actorTransform.rotation = targetTransform.rotation;
                }
                // Position and rotation are copied in world space, but scale is copied as
                // localScale, so an actor under a differently scaled parent ends up with a
                // different world size than the target.
                if(AffectScale) {
                    actorTransform.localScale = targetTransform.localScale;
                }
            } else {
                // The references are checked again here so that each missing GameObject gets its
                // own error, naming the clip and its cinema.
                if(Actor.GameObject == null) {
                    Debug.LogError("Actor game object not set in Clip: '" + this.Name + "' in Cinema game object: '" + this.CinemaController.name + "' with Cinema name: '" + this.CinemaController.CinemaName + "'!");
                }
                if(Target.GameObject == null) {
                    Debug.LogError("Target game object not set in Clip: '" + this.Name + "' in Cinema game object: '" + this.CinemaController.name + "' with Cinema name: '" + this.CinemaController.CinemaName + "'!");
                }
            }
        } else {
            if(Actor == null) {
                Debug.LogError("Actor cinema object doesn't exist!");
            }
            if(Target == null) {
                Debug.LogError("Target cinema object doesn't exist!");
            }
        }
    }

    /// <summary>
    /// Update code which gets called when a clip is active.
    /// </summary>
    protected override bool OnUpdateClip(CinemaMode mode) {
        bool bFinished = true;

        return bFinished;
    }
}
