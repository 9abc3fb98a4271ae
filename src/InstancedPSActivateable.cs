/*
 * Spawns a pooled particle object at this transform when activated, taking the pool named
 * particleSystemName from the active chapter's pool manager in Start. Looping effects keep a
 * single held instance until Deactivate recycles it, while one-shot effects take a fresh item each
 * time and leave it to the pool. Any ParticleSystemActivateable on the spawned object is activated
 * and deactivated along with it.
 */
using UnityEngine;

public class InstancedPSActivateable : MonoBehaviour, IActivateable, ICheckPointSupport
{    
    public string particleSystemName;
    public bool looping = false;

    ObjectPool psPool;
    GameObject psGameObject;

    IActivateable iActivateable;

    private bool bIsActive = false;
    
    private AudioClipPlayer audioClipPlayer = new AudioClipPlayer();
    
    private CheckPointSupportData cpsd = new CheckPointSupportData();

    private class CheckPointSupportData
    {
        public bool bValid;
        
        public bool bIsActive;
    }    
        
    public void Start()
    {
        PoolManager pm = null;
            
        if(Onslaught.Instance.ActiveChapter != null)
        {
            pm = Onslaught.Instance.ActiveChapter.GetPoolManager();
        }

        if (pm != null)
        {
            psPool = pm.GetPool(particleSystemName);
        }
    }

    public void Activate()
	{
		if( looping )
		{
			// A looping effect already running is not fetched again, but its stored
			// ParticleSystemActivateable is still activated again below.
			if( !bIsActive )
			{
				psGameObject = psPool.GetPoolItemDontRecycle( this.transform.gameObject );
		        psGameObject.transform.rotation = transform.rotation;
		        psGameObject.transform.position = transform.position;
				
				bIsActive = true;
				
				iActivateable = psGameObject.GetComponent<ParticleSystemActivateable>();
			}
		}
		else
		{
	        // Not stored in psGameObject, so Deactivate cannot recycle it; Deactivate reaches only
	        // the ParticleSystemActivateable of the last one spawned.
	        GameObject go = psPool.GetPoolItem( this.transform.gameObject );
       
	        go.transform.rotation = transform.rotation;
	        go.transform.position = transform.position;
			
			iActivateable = go.GetComponent<ParticleSystemActivateable>();
		}
		
		// activate if there's an 'activateable' script on the particle system (e.g. audio clip)
        if( iActivateable != null )
		{
			iActivateable.Activate();
		}
	}

    public void Deactivate()
	{
		// stop looping
		bIsActive = false;
		
        if( psGameObject != null )
		{
			psPool.Recycle( psGameObject );
			psGameObject = null;
		}
        
        if( iActivateable != null )
		{
			iActivateable.Deactivate();
		}    
	}

    public void OnCheckPointRestore()
    {
        // Without a save, the current state is reapplied.
        bool bRestoreActive = bIsActive;
        if( cpsd.bValid )
        {
            bRestoreActive = cpsd.bIsActive;
        }

        if( bRestoreActive )
        {
            Activate();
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
