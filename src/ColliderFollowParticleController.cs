/*
 * Each frame while the particle system plays, keeps this object's sphere, capsule or box collider
 * centred on the first particle, plus mOffset. Start disables the component if either the particle
 * system or the collider is missing. Other collider types are left untouched.
 */
using UnityEngine;

/// <summary>
/// Moves the colliders attached to this object to where the particle system attached to this object is.
/// </summary>
public class ColliderFollowParticleController : MonoBehaviour {
    /// <summary>
    /// Holds one slot, so GetParticles copies only the first particle, and the collider follows
    /// that particle alone.
    /// </summary>
    private ParticleSystem.Particle[] mParticles = new ParticleSystem.Particle[1];

    public Vector3 mOffset = Vector3.zero;

    void Start() {
        if(particleSystem == null){
            Debug.LogError("This script requires a particle system! Disabling...");
            enabled = false;
        }
        if (collider == null) {
            Debug.LogError("This script requires a collider! Disabling...");
            enabled = false;
        }
    }

    void Update() {
        if (particleSystem.isPlaying && particleSystem.particleCount > 0) {
            particleSystem.GetParticles(mParticles);

            if (mParticles.Length == 0) {
                return;
            }

            if ((collider is SphereCollider) == true) {
                SphereCollider sc = (collider as SphereCollider);
                // center is in the collider's local space.
                sc.center = mParticles[0].position + mOffset;
            } else if ((collider is CapsuleCollider) == true) {
                CapsuleCollider cc = (collider as CapsuleCollider);
                cc.center = mParticles[0].position + mOffset;
            } else if ((collider is BoxCollider) == true) {
                BoxCollider bc = (collider as BoxCollider);
                bc.center = mParticles[0].position + mOffset;
            }
        }
    }
}
