/*
 * Last connector in a light puzzle chain. IsConnected always returns true, so the base Update
 * activates it as soon as its previous connector is active. Activation plays the optional
 * cinematic and disables every linked button trigger. The light and dark gem objects are switched
 * only through TurnOnGem and TurnOffGem.
 */
using UnityEngine;

public class LightPuzzleBridgeController : LightPuzzleConnector
{    
    public CinemaController cinematic;
    public ParticleSystem onActivePS;
    public LightPuzzleButtonTrigger[] triggers;
    
    public GameObject darkGem;
    public GameObject lightGem;
    
    /// <summary>
    /// Every bridge starts in the dark-gem state with its particles cleared.
    /// </summary>
    private void Start()
    {
        TurnOffGem();
    }
    public override void Update()
    {
        base.Update();
    }
    
    public override void OnActivated()
    {
        if (cinematic)
        {
            cinematic.PlayCinema();
        }
        for (int i = 0; i < triggers.Length; ++i)
        {
            triggers[i].DisableTrigger();
        }
    }
    
    public void TurnOnGem()
    {
        if (onActivePS != null)
        {
            onActivePS.enableEmission = true;
            onActivePS.Play(true);
        }
        lightGem.SetActive(true);
        darkGem.SetActive(false);
    }
    
    public void TurnOffGem()
    {
        if (onActivePS != null)
        {
            onActivePS.enableEmission = false;
            onActivePS.Clear(true);
            onActivePS.Stop(true);
        }
        lightGem.SetActive(false);
        darkGem.SetActive(true);
    }
    
    public override void OnDeactivated()
    {
    }
        
    /// <summary>
    /// Because this always returns true, activation depends only on the previous connector's state.
    /// </summary>
    public override bool IsConnected()
    {
        return true;
    }
    
    public override void OnCheckPointRestore()
    {
        base.OnCheckPointRestore();
        // The base call has already restored isActivated from the checkpoint. An unsolved bridge
        // gets its triggers re-enabled, its cinematic reset and its gem dark; a solved one is left
        // as it is.
        if (!isActivated)
        {
            for (int i = 0 ; i < triggers.Length; ++i)
            {
                triggers[i].Reset();
            }
            if (cinematic != null)
            {
                cinematic.Reset();
            }
            TurnOffGem();
        }
    }
}
