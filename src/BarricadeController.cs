/*
 * Manages a destructible barricade built from child sets that disappear one by one as its float
 * health drops. Each damage message plays the object's AudioSource, emits a pooled effect at every
 * child of the current set, and then hides sets in proportion to the health lost. At zero health
 * the barricade is marked destroyed, ignores further damage and disables its collider. Checkpoints
 * store only whether it was destroyed.
 */
using UnityEngine;

[RequireComponent(typeof (Collider))]
public class BarricadeController : MonoBehaviour, IMustReset, ICheckPointSupport
{
    /// <summary>
    /// Only the ratio of health to this maximum decides how many sets remain.
    /// </summary>
    public float m_max_health = 120.0f; // higher is good.
    public string mEffectName = "BarricadeParticles";

    private float m_health;
    private bool isDestroyed;
    /// <summary>
    /// Read from the child count in Start; every child of this object is treated as one set.
    /// </summary>
    private int numSets;
    /// <summary>
    /// Index of the first still-visible set; OnHit reads effect spawn points from this child before
    /// changing it.
    /// </summary>
    private int mCurrentSet;
    private ObjectPool effectPool;

    #region checkpoint
    private CheckPointData mCheckPointData;
    struct CheckPointData
    {
        public bool mIsDestroyed;
        public bool mSaved;
    }
    #endregion

    private void Awake()
    {
        PoolManager poolManager = Onslaught.Instance.ActiveChapter.GetPoolManager();
        effectPool = poolManager.GetPool(mEffectName);
    }

    private void Start()
    {
        numSets = gameObject.transform.childCount;
        Reset();
    }

    /// <summary>
    /// Shows all sets, restores full health and re-enables the collider; it is also the restore
    /// path for a barricade that was not destroyed at the checkpoint.
    /// </summary>
    public void Reset()
    {
        isDestroyed = false;
        m_health = m_max_health;
        SetStateIndex(0);

        if (collider != null)
        {
            collider.enabled = true;
        }
    }

    protected void Reducehealth(float damageAmount)
    {
        m_health -= damageAmount;
        // OnHit runs before the death check, so the killing blow still plays sound, spawns effects
        // and updates the sets.
        OnHit();

        if (m_health <= 0.0f)
        {
            m_health = 0;
            OnDeath();
        }
    }

    private void DamageMessage(damageParams damageDesc)
    {
        if (!isDestroyed)
        {
            Reducehealth(damageDesc.mDamageAmount);
        }
    }

    private int GetStateIndexFromHealth()
    {
        // Rounds the remaining sets up: with 4 sets, max 120 and health 70, 4 × 70 / 120 = 2.33
        // rounds to 3, giving index 1; at health 0 the index is 4 and every set is hidden.
        int cur_health = Mathf.CeilToInt((float)numSets * (m_health / m_max_health));
        return numSets - cur_health;
    }

    private void SetStateIndex(int index)
    {
        mCurrentSet = index;
        for (int i = 0; i < numSets; i++)
        {
            // Sets at or above index stay active and lower ones are hidden, so raising the index
            // removes sets from the front.
            if (i >= index)
            {
                (transform.GetChild(i)).gameObject.SetActive(true);
            }
            else
            {
                (transform.GetChild(i)).gameObject.SetActive(false);
            }
        }
    }

    private void OnHit()
    {
        // The bool cast tests the legacy audio shortcut for an AudioSource, which then plays its
        // own assigned clip.
        if ((bool)audio)
        {
            audio.Play();
        }

        Vector3 dir = GetDirectionToPlayer();
        Quaternion rot = Quaternion.LookRotation(dir, Vector3.up);

        // Spawns one pooled effect per child of the current set; when GetPoolItem returns null,
        // that child is skipped.
        for (int i = 0; i < GetCurrentStateObject().childCount; i++)
        {
            GameObject g = GetCurrentStateObject().GetChild(i).gameObject;
            GameObject effect = effectPool.GetPoolItem(g);
            if (effect != null)
            {
                effect.transform.rotation = rot;
                effectInstanceManager effectManager = effect.GetComponent<effectInstanceManager>();
                effectManager.Activate(false);
            }
        }

        int stateIndex = GetStateIndexFromHealth();
        SetStateIndex(stateIndex);
    }

    private Transform GetCurrentStateObject()
    {
        return transform.GetChild(mCurrentSet);
    }

    private void OnDeath()
    {
        isDestroyed = true;

        // Set visibility stays as the last OnHit left it.
        if (collider != null)
        {
            collider.enabled = false;
        }
    }

    public Vector3 GetDirectionToPlayer()
    {
        Vector3 dir = new Vector3(0, 0, 0);

        dir = GetDirectionToTarget(Onslaught.Instance.ActiveChapter.Player.transform.position);
        return (dir);
    }

    public Vector3 GetDirectionToTarget(Vector3 target_position)
    {
        Vector3 dir = target_position - this.transform.position;
        dir.Normalize();
        return (dir);
    }


    #region checkpoint
    public void OnCheckPointRestore()
    {
        if (mCheckPointData.mSaved)
        {
            isDestroyed = mCheckPointData.mIsDestroyed;
        }

        // A barricade saved as destroyed takes the flag and keeps its current visuals; otherwise
        // it is rebuilt at full health, because health itself is not saved.
        if (!mCheckPointData.mSaved || !isDestroyed)
        {
            Reset();
        }
    }

    public void OnCheckPointSave()
    {
        mCheckPointData.mSaved = true;
        mCheckPointData.mIsDestroyed = isDestroyed;
    }

    #endregion //checkpoint
}
