/*
 * Plays an AnimatableObject forward when activated and, after the duration Play returns, switches
 * from the onAnimating group to the onComplete group. A named coroutine serves as the timer so
 * Deactivate can cancel it, then either reverses the animation or pauses it and turns onAnimating
 * off. Checkpoints record only whether completion was reached.
 */
using UnityEngine;
using System.Collections;

public class AnimationActivateable : MonoBehaviour, IActivateable, ICheckPointSupport
{
    public AnimatableObject ao;
    public bool bReversible;
    public ActivateableGameObjects onAnimating;
    public ActivateableGameObjects onComplete;
    
    private bool bCompleted;
    
    private CheckPointSupportData cpsd = new CheckPointSupportData();

    private class CheckPointSupportData
    {
        public bool bValid;
        public bool bCompleted;
    }    
    
    public void Start()
    {
        // Both groups must be initialized before any Activate, since they act only on components
        // cached here.
        if( onComplete != null )
        {
            onComplete.Initialize();
        }
        
        if( onAnimating != null )
        {
            onAnimating.Initialize();
        }
    }

    public void Activate()
    {
        float time = ao.Play(AnimatableObject.Mode.Forward);
        
        onAnimating.Activate();
        
        StartTimer(time);
    }

    public void Deactivate()
    {
                StopTimer();

        // When reversible, onAnimating is left active during the reverse play.
        if(bReversible) 
        {
            ao.Play(AnimatableObject.Mode.Reverse);
        }
        else
        {
            ao.Pause();
                        
            onAnimating.Deactivate();
        }
    }
    
    private void OnComplete()
    {
        onAnimating.Deactivate();
        onComplete.Activate();
        
        bCompleted = true;
    }
    
    private IEnumerator WaitAndTriggerCompletion( float animationTime )
    {
        yield return new WaitForSeconds( animationTime );
        OnComplete();
    }

    private void StartTimer(float time){
        // Started by name so that StopCoroutine with the same string in StopTimer can cancel it.
        StartCoroutine( "WaitAndTriggerCompletion", time );
    }

    private void StopTimer(){
        StopCoroutine( "WaitAndTriggerCompletion" );    
    }
    
    public void OnCheckPointRestore()
    {
        // Only an animation that had not completed at save time is rewound; with no save yet,
        // nothing is reset.
        if( cpsd.bValid && !cpsd.bCompleted )
        {
            bCompleted = false;
            ao.Reset();        
        }
        else
        {
            // obj is in completed state, no action required
        }
    }
    
    public void OnCheckPointSave()
    {
        cpsd.bCompleted = bCompleted;
        cpsd.bValid = true;
    }

}
