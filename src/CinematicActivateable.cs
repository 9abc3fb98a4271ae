/*
 * Plays a cinema on Activate and remembers that it was triggered. On checkpoint restore, a cinema
 * that had not been triggered at save time is reset so it can play again, while one already played
 * is left as it is.
 */
using UnityEngine;

public class CinematicActivateable : MonoBehaviour, IActivateable, ICheckPointSupport
{
    public CinemaController cinema;

    private bool bTriggered;
    
    private CheckPointSupportData cpsd = new CheckPointSupportData();

    private class CheckPointSupportData
    {
        public bool bValid;
        
        public bool bTriggered;
    }    
    
    public void Activate()
    {
        cinema.PlayCinema();
        
        bTriggered = true;
    }
    
    public void Deactivate()
    {
        cinema.StopCinema();
    }
    
    public void OnCheckPointRestore()
    {
        if( cpsd.bValid )
        {
            bTriggered = cpsd.bTriggered;
        }

        // With no save taken, the live bTriggered decides, so a cinema played before any
        // checkpoint is not reset.
        if( !bTriggered )
        {
            cinema.Reset();            
        }
    }
    
    public void OnCheckPointSave()
    {
        cpsd.bValid = true;
        cpsd.bTriggered = bTriggered;
    }
}
