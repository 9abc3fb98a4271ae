/*
 * Switches child objects carrying ShurikenOffscreenAutoPause on and off by their squared distance
 * from a point 50 units in front of the main camera. Start gathers those children, including
 * inactive ones, and splits the list into slices. Update handles the slice for the current frame,
 * so every emitter is checked once per 10-frame cycle and no frame walks the whole list. Because
 * children are found once in Start, emitters added later are never managed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShurikenParticleSystemManager : MonoBehaviour
{
    private const float kActiveDistance = 50.0f;
    private const int kCheckParticleDistanceFramesTotal = 10;
    private int mCheckNumParticlesPerFrame = 0;
    /// <summary>
    /// Squared radius, so distance tests need no square root; 50 squared matches kActiveDistance.
    /// </summary>
    private float mActiveDistanceSqrd = 50.0f * 50.0f;


    private List<ShurikenOffscreenAutoPause> mParticleSystems = new List<ShurikenOffscreenAutoPause>(128);

    void Start()
    {
        ShurikenOffscreenAutoPause[] childrenEmitters = GetComponentsInChildren<ShurikenOffscreenAutoPause>(true);
        if (childrenEmitters != null)
        {
            mParticleSystems.AddRange(childrenEmitters);
        }

        if (mParticleSystems.Count > 0)
        {
            // Slice size is the ceiling of count/10. For example, 25 emitters give 2 + 1 = 3 per
            // frame: frames 0 to 8 cover indices 0 to 24, and frame 9 gets an empty range because
            // its start index 27 is past the end.
            mCheckNumParticlesPerFrame = (mParticleSystems.Count / kCheckParticleDistanceFramesTotal) + ((mParticleSystems.Count % kCheckParticleDistanceFramesTotal != 0) ? 1 : 0);
            mCheckNumParticlesPerFrame = (mCheckNumParticlesPerFrame == 0) ? mParticleSystems.Count : mCheckNumParticlesPerFrame;
        }
        else
        {
            // With no emitters the component disables itself, so Update never indexes an empty
            // list.
            this.enabled = false;
        }
    }

    void Update()
    {
        int currentFrameIndex = Time.frameCount % kCheckParticleDistanceFramesTotal;
        int particleSystemStartIndex = currentFrameIndex * mCheckNumParticlesPerFrame;
        // The end index is clamped to the list size because the last non-empty slice is usually
        // shorter than the slice size.
        int particleSystemEndIndex = Mathf.Min((currentFrameIndex + 1) * mCheckNumParticlesPerFrame, mParticleSystems.Count);

        // The test point is pushed 50 units along the camera's forward axis, the same sphere that
        // OnDrawGizmosSelected draws. Emitters in front of the camera therefore stay active
        // farther away than those behind it.
        Vector3 playerPostion = Camera.main.transform.position + Camera.main.transform.forward * kActiveDistance;
        
        for (int i = particleSystemStartIndex; i < particleSystemEndIndex; ++i)
        {
            GameObject emitter = mParticleSystems[i].gameObject;
            if (emitter != null)
            {
                Vector3 diffVec = emitter.transform.position - playerPostion;
                float distanceSqrd = diffVec.sqrMagnitude;

                // Both comparisons are strict, so an emitter exactly 50 units away keeps whichever
                // state it already has.
                if (emitter.activeSelf)
                {
                    if (distanceSqrd > mActiveDistanceSqrd)
                    {
                        emitter.SetActive(false);
                    }
                }
                else
                {
                    if (distanceSqrd < mActiveDistanceSqrd)
                    {
                        emitter.SetActive(true);
                    }
                }
            }
        }
    }
    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(Camera.main.transform.position + Camera.main.transform.forward * kActiveDistance, kActiveDistance);
    }
}
