/*
 * Shows or hides this whole GameObject through IActivateable and tracks the state in bIsActive so
 * checkpoints can reapply it.
 */
using UnityEngine;

public class GameObjectActivateable : MonoBehaviour, IActivateable, ICheckPointSupport
{
    private bool bIsActive = false;
    
    private CheckPointSupportData cpsd = new CheckPointSupportData();

    private class CheckPointSupportData
    {
        public bool bValid;
        
        public bool bIsActive;
    }    
    
    public void Awake()
    {
    }
    
    public void Activate()
    {
        gameObject.SetActive(true); 
        
        bIsActive = true;
    }
    
    public void Deactivate()
    {
        gameObject.SetActive(false);
        
        bIsActive = false;
    }
    
    public void OnCheckPointRestore()
    {
        if( cpsd.bValid )
        {
            bIsActive = cpsd.bIsActive;
        }

        // Restore always reapplies a state; before any save bIsActive starts false, so restoring
        // then hides the object.
        if( bIsActive )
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
