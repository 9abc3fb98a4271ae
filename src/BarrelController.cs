/*
 * Manages a breakable barrel whose children are its visual damage stages, with one child shown at
 * a time. Health starts at the child count minus one, and each unit lost moves the barrel to the
 * next child; a normal or strong attack removes all of it at once. On destruction the barrel
 * spawns pooled debris and a health or mana pickup, shows the last child and disables its
 * collider. A checkpoint save stores health, and restore re-applies it through Reset.
 */
using UnityEngine;

using System;

public class BarrelController : MonoBehaviour, ICheckPointSupport
{
    // Barrel can be shot down to 3 variants. It starts off pristeen, gets damaged into the "damaged" version, then the collapsed version.


	protected int m_max_health;
	/// <summary>
	/// Kept between 0 and m_max_health; Reducehealth clamps it at 0.
	/// </summary>
	protected int m_health;
    static string[] WoodBreakSoundBag =
    {
        "sfx_woodbreak1",
        "sfx_woodbreak2",
        "sfx_woodbreak3",
    };

    /// <summary>
    /// Guards OnDeath so debris and pickups appear only once, even if damage keeps arriving at 0
    /// health.
    /// </summary>
    private bool m_death_activated = false;

    GameObject m_player = null;

    /// <summary>
    /// Start sets this to the same value as m_max_health, so health and stage index move in
    /// lockstep.
    /// </summary>
    private int maxStateIndex;
    private ObjectPool debrisPool;
    private ObjectPool healthPool;
    private ObjectPool manaPool;
	private int m_pickupSpawnCount = 1;

    #region checkpoint
    private CheckPointData mCheckPointData;
    struct CheckPointData
    {
        public bool mSaved;
        public int mHealth;
    }
    #endregion

    // Use this for initialization
    public virtual void Awake()
    {
        // Pools are looked up by name; DisplayDebris and DisplayPickup use them without null
        // checks.
        PoolManager poolManager = Onslaught.Instance.ActiveChapter.GetPoolManager();
        debrisPool = poolManager.GetPool("BarrelParticles");
        healthPool = poolManager.GetPool("HealthPickup");
        manaPool = poolManager.GetPool("ManaPickup");
    }

    public virtual void Start()
    {
        // With three children this gives maxStateIndex 2 and max health 2: health 2 shows child 0,
        // health 1 shows child 1, and health 0 shows child 2.
        this.maxStateIndex = this.gameObject.transform.childCount - 1;
		m_max_health = this.gameObject.transform.childCount - 1;
        m_player = GameObject.FindGameObjectWithTag("Player");

		m_health = m_max_health;
        
        Reset();
    }
    /// <summary>
    /// Rebuilds the visible child, the death flag and the collider from m_health alone, which is
    /// what lets a checkpoint restore work.
    /// </summary>
    public virtual void Reset()
    {
        SetStateIndex(GetStateIndexFromHealth());
        if (m_health > 0)
        {
            m_death_activated = false;
            this.gameObject.GetComponent<Collider>().enabled = true;
        }
        else
        {
            m_death_activated = true;
            this.gameObject.GetComponent<Collider>().enabled = false;
        }
    }
    
    protected virtual void Reducehealth(int damageAmount)
    {
        // The sound plays on every call, including calls made when health is already 0.
        AudioManager audio = (AudioManager)(this.gameObject.GetComponentInChildren<AudioManager>());
        if (audio != null)
        {
			audio.PlayRandomSoundEffect(WoodBreakSoundBag);
        }

		m_health -= damageAmount;
        
		if (m_health <= 0)
        {
			m_health = 0;
			OnDeath();
        }
        else
        {
            OnHit();
        }
    }

    private void DamageMessage(damageParams damageDesc)
    {
        // Normal or strong attacks subtract m_max_health, which always empties health in one hit;
        // any other damage removes exactly one stage.
        if ( (damageDesc.mDamageFlags & (damageParams.kDamageFlagNormalAttack | damageParams.kDamageFlagStrongAttack)) != 0) {
            Reducehealth(m_max_health);
        }
        else {
			Reducehealth (1);
        }
       
    }

	private int GetStateIndexFromHealth()
	{
		int cur_health = m_health;
		return maxStateIndex - cur_health;
	}

	private void SetStateIndex(int index)
    {
        // SetActiveRecursively switches each child's descendants along with it, leaving only the
        // child at index active.
        for (int i = 0; i <= maxStateIndex; i++)
        {
            if (i == index)
            {
                (this.transform.GetChild(i)).gameObject.SetActiveRecursively(true);
            }
            else
            {
                (this.transform.GetChild(i)).gameObject.SetActiveRecursively(false);
            }
        }
    }

    private void DisplayDebris()
    {
        GameObject effect = debrisPool.GetPoolItem(this.transform.gameObject);

        Vector3 dir = GetDirectionToPlayer();
        // Debris is turned to face the player; with no player found, the direction is the zero
        // vector.
        Quaternion rot = Quaternion.LookRotation(dir, Vector3.up);

        effect.transform.rotation = rot;
        effectInstanceManager effectManager = effect.GetComponent<effectInstanceManager>();
        effectManager.Activate(false);
    }

    private void DisplayPickup()
    {
		// The first pickup type is random and each further one takes the next type; with
		// m_pickupSpawnCount at 1, only the random one spawns, and a type that is neither health
		// nor mana spawns nothing.
		Pickup.ePickupType pickupType = Pickup.GetRandomPickupType ();

		for (int i = 0; i < m_pickupSpawnCount; i++) {

			Pickup pickup = null;
			GameObject pickupGO = null;

			if (pickupType == Pickup.ePickupType.kHealth)
			{
				pickupGO = healthPool.GetPoolItemDontRecycle(null);
				pickup = pickupGO.GetComponent<Pickup>();
				pickup.Enable(base.transform.position, false, healthPool);
			}
			else if (pickupType == Pickup.ePickupType.kMana)
			{
				pickupGO = manaPool.GetPoolItemDontRecycle(null);
				pickup = pickupGO.GetComponent<Pickup>();
				pickup.Enable(base.transform.position, false, manaPool);
			}

			pickupType = Pickup.NextPickupType(pickupType);
		}
    }

    private void OnHit()
    {
        int stateIndex = GetStateIndexFromHealth();
        SetStateIndex(stateIndex);

        DisplayDebris();
    }

    private bool ShouldSpawnPickup()
    {
        return (true);
    }

    private void OnDeath()
    {
        if (m_death_activated == false)
        {
            DisplayDebris();
            if (ShouldSpawnPickup())
            {
                DisplayPickup();
            }

            SetStateIndex(maxStateIndex);
            m_death_activated = true;
            // Reset re-enables the collider when restored health is above 0.
            this.gameObject.GetComponent<Collider>().enabled = false;
        }
    }

    public Vector3 GetDirectionToPlayer()
    {
        Vector3 dir = new Vector3(0, 0, 0);
        if (m_player != null)
        {
            dir = GetDirectionToTarget(m_player.transform.position);
        }
        return (dir);
    }

    public Vector3 GetDirectionToTarget(Vector3 target_position)
    {
        Vector3 dir = target_position - this.transform.position;
        dir.Normalize();
        return (dir);
    }

    public void OnCheckPointRestore()
    {
        // Without a save, the barrel returns to full health.
        if (mCheckPointData.mSaved)
        {
            m_health = mCheckPointData.mHealth;
        }
        else
        {
            this.m_health = m_max_health;
        }
        Reset();
    }

    public void OnCheckPointSave()
    {
        // Stores only health; the stage and the death flag are recomputed from it by Reset on
        // restore.
        mCheckPointData.mSaved = true;
        mCheckPointData.mHealth = m_health;
    }
}
