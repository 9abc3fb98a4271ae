/*
 * Fades a particle system's emission rate toward zero as its squared distance from the active
 * chapter's player grows. It checks only every 30th frame and only while the system is not
 * stopped. Each check blends from the rate captured in Awake to zero.
 */
using UnityEngine;


public class ShurikenOffscreenAutoPause : MonoBehaviour
{
    public bool mDebug = false;
    private ParticleSystem mParticleSystem = null;
    private float mEmissionRate;
    private float mActiveDistanceSqrd = 50.0f * 50.0f;
    private Bounds mBounds;
    private int mCheckDistanceInterval = 30;
	
    void Awake()
    {
        mParticleSystem = GetComponent<ParticleSystem>();
        // The authored rate is captured once, so each later fade starts from the full rate rather
        // than from a rate that was already reduced.
        mEmissionRate = mParticleSystem.emissionRate;
    }

    void Update()
    {
        if (Time.frameCount % mCheckDistanceInterval == 0 && !mParticleSystem.isStopped)
        {
            Vector3 playerPostion = Onslaught.Instance.ActiveChapter.Player.transform.position;

            Vector3 diffVec = this.transform.position - playerPostion;
            float distanceSqrd = diffVec.sqrMagnitude;


            const float margin = 0.1f;
            // With the 2500 squared limit, a player 30 units away gives a ratio of 900/2500 =
            // 0.36, minus the 0.1 margin = 0.26, so emission is 74% of the original. Within about
            // 15.8 units the ratio is at most 0.1 and emission stays full; beyond about 52.4 units
            // it clamps to zero.
            float distanceRatio = distanceSqrd / mActiveDistanceSqrd;
            mParticleSystem.emissionRate = Mathf.Lerp(mEmissionRate, 0.0f, Mathf.Clamp(distanceRatio - margin, 0.0f, 1.0f));

			if (mDebug)
			{
			Debug.Log("Emission rate: " + mParticleSystem.emissionRate);
			}
            
        }
    }
}
