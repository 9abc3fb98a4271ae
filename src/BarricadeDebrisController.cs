/*
 * Runs a destructible barricade that shows one object from mSetOrderList at a time and steps
 * through them as it takes damage. Damage goes through DamageMessage and Reducehealth. Each state
 * absorbs m_health_per_state; emptying a state moves to the next one through OnHit, and emptying
 * the one before the last ends in OnDeath, which disables the collider. Health and mCurrentSet are
 * the shared state. Reset reapplies both after Start and after a checkpoint restore.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ RequireComponent ( typeof ( Collider ) ) ]
public class BarricadeDebrisController : MonoBehaviour , IMustReset , ICheckPointSupport 
{
    /// <summary>
    /// Health for each state; damage beyond zero is not carried into the next state.
    /// </summary>
    public float m_health_per_state = 120f;
    public List<GameObject> mSetOrderList = null;
    private float m_health = 0f;
    private bool m_death_activated = false;

    private int numSets = 0;
    private int mCurrentSet = 0;
    private int maxStateIndex = 0;

    private ObjectPool effectPool;

    public string mEffectName = "BarricadeParticles";

    void Awake ()
    {
        PoolManager poolManager = Onslaught.Instance.ActiveChapter.GetPoolManager();

        // The pool is looked up by mEffectName here, so the name must be set before Awake runs.
        effectPool = poolManager.GetPool(mEffectName);

    }
    void Start ()
    {
        numSets = mSetOrderList.Count;

        if (numSets == 0)
        {
            Debug.LogError("Set order list must not be empty. Please add sets to the set order list!");
        }

        // SetStateIndex loops up to this index, so it stays 0 until Start runs.
        maxStateIndex = mSetOrderList.Count - 1;

        m_health = m_health_per_state;
        Reset ();
    }

    public void Reset ()
    {
        SetStateIndex (mCurrentSet);
        // Zero health marks the destroyed state, so restoring a checkpoint saved at death keeps
        // the barricade dead with its collider off.
        if ( m_health > 0 )
        {
            m_death_activated = false;
            gameObject.GetComponent< Collider >().enabled = true;
        }
        else
        {
            m_death_activated = true;
            gameObject.GetComponent< Collider >().enabled = false;
        }
    }

    /// <summary>
    /// Example with 120 per state and four sets: a 150 hit at set 0 leaves -30, moves to set 1 and
    /// refills to 120, not 90. Emptying set 2 reaches index 3, the last one, and triggers death.
    /// </summary>
    protected void Reducehealth ( float damageAmount )
    {
        m_health -= damageAmount;
        if ( m_health <= 0 )
        {
            mCurrentSet++;
            if (mCurrentSet >= (mSetOrderList.Count - 1))
            {
                m_health = 0.0f;
                if ( audio )
                {
                    audio.Play ();
                }
                OnDeath();
            }
            else
            {
                m_health = m_health_per_state;
                OnHit();
            }
        }
        else
        {
            OnHit();
        }
    }

    private void DamageMessage( damageParams damageDesc )
    {
        // Once dead, further damage is ignored.
        if ( !m_death_activated )
        {
            Reducehealth( damageDesc.mDamageAmount );
        }
    }

    void SetStateIndex( int index )
    {
        mCurrentSet = index;
        // Only the entry at index is active; an index outside 0..maxStateIndex deactivates every
        // state.
        for (int i = 0; i <= maxStateIndex; i++ )
        {
            if ( i == index )
            {
                mSetOrderList[i].SetActive(true);
            }
            else
            {
                mSetOrderList[i].SetActive(false);
            }
        }
    }

    void DisplayDebris()
    {
        // Show sparkies
        Vector3 dir = GetDirectionToPlayer();
        Quaternion quat = Quaternion.LookRotation(dir, Vector3.up);
        GameObject pooledObj = effectPool.GetPoolItem(gameObject);

        // Nothing is shown when the pool returns null.
        if (pooledObj != null)
        {
            pooledObj.transform.rotation = Quaternion.identity;
            effectInstanceManager eim = pooledObj.GetComponent<effectInstanceManager>();
            eim.Activate(false);
        }
    }

    void OnHit()
    {
        if ( audio )
        {
            audio.Play ();
        }
        SetStateIndex (mCurrentSet);
        DisplayDebris();
    }

    Transform GetCurrentStateObject()
    {
        return mSetOrderList[ mCurrentSet ].transform;
    }

    void OnDeath ()
    {
        // The guard keeps debris from spawning twice; the death sound is played by Reducehealth,
        // not here.
        if (!m_death_activated)
        {
            DisplayDebris();
            SetStateIndex(mSetOrderList.Count - 1);
            m_death_activated = true;
            gameObject.GetComponent<Collider>().enabled = false;

        }
    }

    public Vector3 GetDirectionToPlayer()
    {
        Vector3 dir = new Vector3 (0.0f,0.0f,0.0f);
        dir = GetDirectionToTarget( Onslaught.Instance.ActiveChapter.Player.transform.position);

        return dir;
    }

    /// <summary>
    /// Gives the unit vector from this object toward the target; if the positions coincide,
    /// Normalize leaves a zero vector.
    /// </summary>
    public Vector3 GetDirectionToTarget(Vector3 target_position)
    {
        Vector3 dir = target_position - transform.position;
        dir.Normalize ();

        return dir;
    }

    private struct CheckPointData
    {
        public float mHealth;
        public int mState;
        public bool mSaved;
    }

    private CheckPointData mCheckPointData;

    public void OnCheckPointRestore()
    {
        if ( mCheckPointData.mSaved == true)
        {
            m_health = mCheckPointData.mHealth;
            mCurrentSet = mCheckPointData.mState;
        }
        else
        {
            // Without a prior save, restoring returns to full health at the first state.
            m_health = m_health_per_state;
            mCurrentSet = 0;
        }

        Reset ();
    }

    public void OnCheckPointSave()
    {
        mCheckPointData.mSaved = true;
        mCheckPointData.mHealth = m_health;
        mCheckPointData.mState = mCurrentSet;
    }
}
