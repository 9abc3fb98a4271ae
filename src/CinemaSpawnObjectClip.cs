using UnityEngine;

/// <summary>
/// This class allows a user to spawn an object with a position and rotation on one tick
/// </summary>
[System.Serializable]
public class CinemaSpawnObjectClip : CinemaClipBase {
    // Public Member Data
    public GameObject PrefabSource = null;
    public bool Rename = false;
    public string NewName = string.Empty;
    public Vector3 Position = Vector3.zero;
    public Vector3 Rotation = Vector3.zero;
    public Vector3 Scale = Vector3.one;
    public bool AttachToParent = true;
    public CinemaObject Parent = new CinemaObject();

    /// <summary>
    /// Registers this clip using the CinemaClipRegistry and sets up any necessary descriptor information.
    /// </summary>
    static CinemaSpawnObjectClip() {
        CinemaClipDescriptor descriptor = CinemaClipBase.CreateDescriptor<CinemaSpawnObjectClip>();
        descriptor.UiName = "Spawn Object";
        descriptor.Tooltip = "Spawns an object";

        CinemaClipRegistry.RegisterClipType(descriptor);
    }

    /// <summary>
    /// Contains code which executes when a clip starts.
    /// </summary>
    /// <param name="mode"></param>
    protected override void OnStartClip(CinemaMode mode) {
        // Check for valid a prefab
        if (PrefabSource != null) {
            // The object is spawned once, at clip start; nothing removes it when the clip ends.
            GameObject go = Object.Instantiate(PrefabSource) as GameObject;
            if (go != null) {
                if (Rename) {
                    go.name = NewName;
                }

                Transform goTransform = go.transform;

                // When the parent cannot be resolved the object stays at the scene root, and the
                // local values below then act as world values.
                if (AttachToParent == true) {
                    // Make sure the parent exists
                    GameObject goParent = Parent.GameObject;
                    if (goParent != null) {
                        goTransform.parent = goParent.transform;
                    }
                }

                // Transform values are applied after parenting so that they are relative to the
                // parent.
                goTransform.localPosition = Position;
                goTransform.localRotation = Quaternion.Euler(Rotation);
                goTransform.localScale = Scale;
            }
        }
    }

    /// <summary>
    /// Update code which gets called when a clip is active.
    /// </summary>
    protected override bool OnUpdateClip(CinemaMode mode) {
        // Spawning finishes in one tick, so the clip reports finished on its first update.
        bool bFinished = true;

        return bFinished;
    }
}
