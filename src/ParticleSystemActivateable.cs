/*
 * Wraps a particle effect and its audio clip behind IActivateable and checkpoint support.
 * Initialize picks the effect, an effectInstanceManager on this object if present or else a
 * ShurikenActivateableEffectAdapter, and takes the default active and looping state first from the
 * ParticleSystem and then from the manager, which wins. Checkpoint restore reapplies the saved
 * state without replaying the sound of a resumed effect.
 */
using UnityEngine;

public class ParticleSystemActivateable : MonoBehaviour, IActivateable, ICheckPointSupport
{
    private IActivateableEffect effect;
	
    private bool looping = false;
    private bool bIsActive = false;
    private bool mInitialized = false;
	
    private bool bRestoredFromCheckpoint = false;
    
    private AudioClipPlayer audioClipPlayer = new AudioClipPlayer();
    
    private CheckPointSupportData cpsd = new CheckPointSupportData();

    private class CheckPointSupportData
    {
        public bool bValid;
        
        public bool bIsActive;
    }    
        	
    public void Start()
    {
        Initialize();
    }
	
    public void Initialize()
    {
		// inspect particle system state to determine default activation state
        ParticleSystem psComponent = GetComponent<ParticleSystem>();
		
		if( psComponent != null )
		{
			bIsActive = psComponent.playOnAwake;
        	looping = psComponent.loop;
		}
		else
		{
			// Without a ParticleSystem the effect counts as looping unless an effect manager says
			// otherwise.
			looping = true;
		}
		
        audioClipPlayer.Initialize(gameObject);
		
		effect = GetComponent<effectInstanceManager>();

		// if effect instance manager found, use its state
		if( effect != null )
		{
			bIsActive = ((effectInstanceManager)effect).IsActive;
			looping = ((effectInstanceManager)effect).Loop;
		}

		// From here on effect is set, so Activate and Deactivate act on it.
		if( effect == null )
		{
			// try instantiate shuriken particle effect system from gameobject
			effect = new ShurikenActivateableEffectAdapter(this.gameObject);
		}
		
		bRestoredFromCheckpoint = false;
		
        mInitialized = true;
    }
	
    public void Activate()
    {
        if(mInitialized == false)
        {
			Initialize();
        }

		if( effect != null )
		{
			effect.Activate(looping);
			
	        // Audio is skipped on inactive objects and during checkpoint restore, so a resumed
	        // effect does not replay its sound.
	        if(gameObject.activeInHierarchy 
	        && !bRestoredFromCheckpoint)
	            audioClipPlayer.Play();
	        
	        bIsActive = true;
		}
		else
		{
			Debug.LogError("Effect not found for gameobject: " + 
					this.transform.parent.name + "/" + 
					this.transform.name);
		}
    }
	
    public void Deactivate()
    {
		// Before Initialize has run, effect is null and this call does nothing, bIsActive
		// included.
		if( effect != null )
		{
	        bIsActive = false;
	
	        if(gameObject.activeInHierarchy == true)
	            audioClipPlayer.Stop();
	        
	        bRestoredFromCheckpoint = false;
			
	        effect.Deactivate(false);
		}
    }
    
    public void OnCheckPointRestore()
    {
        if( cpsd.bValid )
        {
            bIsActive = cpsd.bIsActive;
        }

        if( bIsActive )
        {
            // The flag is raised only around this Activate call and cleared right after.
            bRestoredFromCheckpoint = true;
            Activate();
            bRestoredFromCheckpoint = false;
        }
        else
        {
            Deactivate();
        }
    }
    
    public void OnCheckPointSave()
    {
        cpsd.bValid = true;
        cpsd.bIsActive = bIsActive;
    }
    
}
