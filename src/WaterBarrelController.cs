using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent (typeof(AudioManager))]
public class WaterBarrelController : BarrelController 
{
    private ObjectPool waterPool;
    private ObjectPool steamPool;
    public effectInstanceManager[] fireEffects;
    public float fireColliderDelay;
    
    /// <summary>
    /// True until the first hit spills the water; Reset restores it only when the barrel is back at
    /// full health.
    /// </summary>
    private bool bHoldsWater = true;
    
    public override void Awake()
    {
        base.Awake();
        
        // We use specific object pools for water and steam. The pool can be of any object type, as long as the object
        // has an effect instance manager component attached. Using this component it will manage the activation of any
        // effects or sounds that we want to happen when the water pool item is instanciated.
        PoolManager poolManager = Onslaught.Instance.ActiveChapter.GetPoolManager();
        waterPool = poolManager.GetPool("BarrelWaterSpray");
        steamPool = poolManager.GetPool("FireSteam");
    }

    public override void Reset ()
    {
        base.Reset ();
        
        // Cancels a pending collider shutdown so it cannot disable the fires that are re-lit
        // below.
        StopCoroutine("WaitAndDisableFireColliders");
        
        // Only a fully healed barrel refills and relights its fires; a damaged one stays spilled
        // and unlit.
        if ( m_health == m_max_health )
        {
            bHoldsWater = true;
            
            foreach (effectInstanceManager fire in fireEffects) 
            {
                if ( fire != null )
                {
                    fire.Activate(true);                
                    
                    // Enable any fire colliders via code here.
                    if ( fire.gameObject.collider != null )
                    {
                        fire.gameObject.collider.enabled = true;
                    }       
                }
            }
        }
    }
    
    /// <summary>
    /// The first hit spills the water and deals exactly 1 damage whatever its amount; later hits
    /// pass through unchanged. E.g. two hits of 10 cost 1 and then 10.
    /// </summary>
    protected override void Reducehealth(int damageAmount)
    {
        if (bHoldsWater)
        {       
            bHoldsWater = false;
            
            SpillWater();
            
            // Call the base again to actually cause some proper damage.
            base.Reducehealth(1);
        }
        else
        {   // We're out of water.. damage works normally now.
            base.Reducehealth(damageAmount);
        }
    }
    
    protected void SpillWater()
    {
        AudioManager audioManager =  gameObject.GetComponentInChildren<AudioManager>();
        if (audioManager!=null) {
            audioManager.PlayOneShot("sfx_barrel_water_steam");
        }
        
        // Play the water effect
        GameObject poolObject = waterPool.GetPoolItem(transform.gameObject);
        poolObject.GetComponent<effectInstanceManager>().Activate(false);
        
        PutOffFire();
    }
    
    /// <summary>
    /// The fire colliders stay on for fireColliderDelay seconds after the flames go out, then are
    /// switched off.
    /// </summary>
    private IEnumerator WaitAndDisableFireColliders()
    {
        yield return new WaitForSeconds (fireColliderDelay);
        
        foreach (effectInstanceManager fire in fireEffects) 
        {
            if ( fire != null && fire.gameObject.collider != null)
            {
                fire.gameObject.collider.enabled = false;
            }       
        }
    }
    
    private void PutOffFire()
    {
        // Deactivate the fires, and play a steam effect in their place.
        foreach (effectInstanceManager fire in fireEffects) 
        {
            if ( fire != null )
            {
                // Deactivate the fire..
                fire.Deactivate(false);
                
                // Spawn the steam effect.
                GameObject poolObject = steamPool.GetPoolItem(fire.gameObject);
                poolObject.GetComponent<effectInstanceManager>().Activate(false);
            }           
        }
        
        // Started by name so that Reset can cancel it with StopCoroutine using the same name.
        StartCoroutine("WaitAndDisableFireColliders");
    }
}
