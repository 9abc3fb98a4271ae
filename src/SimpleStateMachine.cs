/*
 * Runs a player-triggered sequence. When the player enters, an inactive machine becomes
 * activating, waits animationStartDelay, plays every affected object forward, and becomes
 * activated after the longest remaining play time. Leaving while still activating cancels the
 * coroutine, returns to inactive, and plays the objects in reverse if they had already started.
 * Reset clears the objects and the state by writing the field directly, so onStateChanged is not
 * called then.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Collider))]
public class SimpleStateMachine : MonoBehaviour, IMustReset
{
    public enum eState
    {
        kInactive = 0,
        kActivating,
        kActivated,
    }

    public AnimatableObject[] affectedObjects;
    public float animationStartDelay;

    /// <summary>
    /// Set in Start to the longest clip length among non-null affected objects with a clip; 0 when
    /// there are none.
    /// </summary>
    protected float animationTime = 0;

    private eState stateId = eState.kInactive;
    private bool animationsStarted = false;

    /// <summary>
    /// Every assignment calls onStateChanged, even when the value does not change. Start and Reset
    /// write stateId directly so that the hook stays silent.
    /// </summary>
    public eState State
    {
        set 
        { 
            stateId = value;
            onStateChanged();
        }

        get { return stateId; }
    }

    protected virtual void Start()
    {
        float maxTime = 0.0f;
        for (int i = 0, c = affectedObjects.Length; i < c; ++i)
        {
            AnimatableObject animatable = affectedObjects[i];
            if (animatable != null && animatable.animationClip != null && animatable.animationClip.length > maxTime)
            {
                maxTime = animatable.animationClip.length;
            }
        }
        animationTime = maxTime;
        stateId = eState.kInactive;
        animationsStarted = false;
    }

    protected void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (State == eState.kInactive)
            {
                State = eState.kActivating;
                // The coroutine is started by name because Unity's StopCoroutine(string) only
                // stops coroutines started with the same string, which OnTriggerExit and Reset
                // rely on.
                StartCoroutine("ChangeState");
            }
        }
    }

    protected void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (State == eState.kActivating)
            {
                StopCoroutine("ChangeState");
                State = eState.kInactive;

                // Reverse only runs if the forward play already happened. During the start delay
                // nothing has moved, so there is nothing to undo.
                if (animationsStarted)
                {
                    Play(AnimatableObject.Mode.Reverse);
                }
                animationsStarted = false;
            }
        }
    }

    /// <summary>
    /// State is checked only on entry. Cancellation after that depends on StopCoroutine, so
    /// activation is only reached if the player stays inside for the delay plus the longest play
    /// time.
    /// </summary>
    private IEnumerator ChangeState()
    {
        if (State == eState.kActivating)
        {
            yield return new WaitForSeconds(animationStartDelay);

            float maxTimeRemaining = Play(AnimatableObject.Mode.Forward);
            animationsStarted = true;
            yield return new WaitForSeconds(maxTimeRemaining);

            State = eState.kActivated;
        }
    }

    /// <summary>
    /// Plays every affected object in the given mode and returns the largest time any of them
    /// reports; for example, 1.2, 0.5 and 2.0 give 2.0. An empty array returns 0, so the
    /// coroutine's second wait is then instant.
    /// </summary>
    private float Play(AnimatableObject.Mode mode)
    {
        float maxTimeRemaining = 0.0f;

        int i;
        int c = affectedObjects.Length;
        AnimatableObject animatable = null;
        float timeRemaining = 0.0f;
        for (i = 0; i < c; ++i)
        {
            animatable = affectedObjects[i];
            timeRemaining = animatable.Play(mode);
            if (timeRemaining > maxTimeRemaining)
            {
                maxTimeRemaining = timeRemaining;
            }
        }
        return maxTimeRemaining;  
    }

    public virtual void Reset()
    {
        StopCoroutine("ChangeState");
        for (int i = 0, c = affectedObjects.Length; i < c; ++i)
        {
            affectedObjects[i].Reset();
        }
        animationsStarted = false;
        stateId = eState.kInactive;
    }

    /// <summary>
    /// Hook for subclasses, called after each assignment to State.
    /// </summary>
    public virtual void onStateChanged()
    {

    }
}
