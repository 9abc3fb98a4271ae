/*
 * Enables or disables this object's collider through IActivateable, and on checkpoint restore puts
 * back the collider's enabled state from the last save; before any save, restore leaves it
 * unchanged.
 */
using UnityEngine;

public class ColliderActivateable : MonoBehaviour, IActivateable, ICheckPointSupport
{
    private CheckPointSupportData cpsd = new CheckPointSupportData();

    private class CheckPointSupportData
    {
        public bool bValid;
        public bool bState;
    }    
    
    public void Activate()
	{
        gameObject.collider.enabled = true;
	}

    public void Deactivate()
	{
        gameObject.collider.enabled = false;        
	}

    public void OnCheckPointRestore()
    {
        if( cpsd.bValid )
        {
            gameObject.collider.enabled = cpsd.bState;
        }
    }
    
    public void OnCheckPointSave()
    {
        cpsd.bValid = true;
        cpsd.bState = gameObject.collider.enabled;     
    }
}
