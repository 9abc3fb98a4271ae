/*
 * Adds a stamina-exhaustion check to boss perception.
 */
using UnityEngine;

public class WarlordFrorePerceptionController : BossPerceptionController
{
    private WarlordFroreController Controller
    {
        get { return mController as WarlordFroreController; }
    }
 
    public bool IsStaminaEmpty() 
    {
        // Stamina at or below float.Epsilon counts as empty.
        return Controller.Stamina <= float.Epsilon;
    }   
}
