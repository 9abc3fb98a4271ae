/*
 * Breaks a prop by animation: the first damage message plays the animation and audio, places a
 * pooled impact effect, spawns a health pickup, triggers an achievement check, then marks the prop
 * destroyed and disables its collider. Awake takes the pools from the active chapter, and Start
 * finds the child Animation. Checkpoints save the destroyed flag, and restoring rewinds intact
 * props to their first frame.
 */
using UnityEngine;

public class BreakableObjectAnimatedController : MonoBehaviour, ICheckPointSupport
{
    public string mEffectName;

    private bool mIsDestroyed = false;
    private ObjectPool mPool;
    private Animation mAnimation;
    private CheckPointData mCheckPointData;
    private ObjectPool mPickupPool;

    void Awake()
    {
        PoolManager poolManager = Onslaught.Instance.ActiveChapter.GetPoolManager();
        mPool = poolManager.GetPool(mEffectName);
        mPickupPool = poolManager.GetPool("HealthPickup");
    }

    void Start()
    {
        mAnimation = gameObject.GetComponentInChildren<Animation>();
    }

    /// <summary>
    /// Samples the clip at time 0 with full weight so the prop shows its first frame, then disables
    /// the state so it does not keep playing. It needs Start to have found an Animation that has a
    /// clip.
    /// </summary>
    private void Reset()
    {
        mIsDestroyed = false;
        collider.enabled = true;

        AnimationState anim = mAnimation[mAnimation.clip.name];
        anim.time = 0;
        anim.speed = 1;
        anim.weight = 1;
        anim.enabled = true;
        mAnimation.Sample();
        anim.enabled = false;
    }

    void DamageMessage(damageParams damageDesc)
    {

        // Guards the whole break, so later hits do nothing until Reset runs.
        if (!mIsDestroyed)
        {
            if (mAnimation != null)
            {
                mAnimation.Play();

                if (audio != null)
                {
                    audio.Play();
                }
            }

            GameObject impactEffect = mPool.GetPoolItem();
            if (impactEffect != null)
            {
                impactEffect.transform.position = transform.position;
                impactEffect.GetComponent<effectInstanceManager>().Activate();
            }
			
			if (ShouldSpawnPickup()) {
				GameObject pickupGameObject = mPickupPool.GetPoolItemDontRecycle();
				Pickup pickup = pickupGameObject.GetComponent<Pickup>();
				
				pickup.Enable(this.gameObject.transform.position, false, mPickupPool);
			}
			
			Onslaught.Instance.CheckBullInChinaAchieved();
            mIsDestroyed = true;
            collider.enabled = false;
        }
    }
	
	private bool ShouldSpawnPickup() {
		return true;
	}

    public void OnCheckPointRestore()
    {
        // A prop that was never saved is restored as intact.
        if (mCheckPointData.mSaved)
        {
            mIsDestroyed = mCheckPointData.mIsDestroyed;
        }
        else
        {
            mIsDestroyed = false;
        }

        if (!mIsDestroyed)
        {
            Reset();
        } 
    }

    public void OnCheckPointSave()
    {
        mCheckPointData.mIsDestroyed = mIsDestroyed;
        mCheckPointData.mSaved = true;
    }

    struct CheckPointData
    {
        public bool mIsDestroyed;
        public bool mSaved;
    }
}
