using UnityEngine;
using System.Collections;

/// <summary>
/// A ball that travels from an origin to a target, damages the target on arrival, then deactivates;
/// reused by the chain controller.
/// </summary>
public class LightningBallEffectController : effectInstanceManager
{
    // Effects
    public GameObject mLightningBallSplosionEffectPrefab;
    
    // Transforms
    private Transform mOriginTransform = null;
    private Transform mTargetTransform = null;
    
    // Parameters
    private Vector3 mStartPosition = Vector3.zero;
    private float mStartDelayInSec = 0.0f;
    private float mTransitionSpeed = 6.0f;
    private float mAttackDamage = 75.0f;
    
    // Private members
    private Transform mTransform = null;
    private effectInstanceManager mLightningBallSplosionEffect = null;
    private float mStep = 0.0f;
    
    /// <summary>
    /// Getters to be accessed from LightningChainEffectController.
    /// </summary>
    public Transform OriginTransform
    {
        get { return (mOriginTransform); }
        // Also records the origin's position so the travel start stays fixed if the origin later
        // disappears.
        set { mOriginTransform = value; mStartPosition = mOriginTransform.position; }
    }
    
    public Transform TargetTransform
    {
        get { return (mTargetTransform); }
        set { mTargetTransform = value; }
    }
    
    public float StartDelayInSec
    {
        get { return (mStartDelayInSec); }
        set { mStartDelayInSec = value; }
    }
    
    public float TransitionSpeed
    {
        get { return (mTransitionSpeed); }
        set { mTransitionSpeed = value; }
    }
    
    public float TimeToCompleteInSec
    {
        // mStep advances by TransitionSpeed per second toward 1, so a speed of 6 takes about 0.17
        // seconds.
        get { return (1 / mTransitionSpeed); }
    }
    
    public float AttackDamage
    {
        get { return (mAttackDamage); }
        set { mAttackDamage = value; }
    }
    
    /// <summary>
    /// All necessary objects are set during the awake.
    /// Everything is ready to be activated after that.
    /// </summary>
    protected override void OnAwake() 
    { 
        base.OnAwake();
        
        // Cache necessary components
        mTransform = transform;
    }
    
    protected override void OnStart() 
    { 
        // Create lightning ball effect instance and deactivate it 
        GameObject go = Instantiate(mLightningBallSplosionEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        // Parents the burst effect to the active chapter so its lifetime follows the chapter, not
        // this ball.
        go.transform.parent = Onslaught.Instance.ActiveChapter.transform; 
        mLightningBallSplosionEffect = go.GetComponent<effectInstanceManager>();
        
        if (mLightningBallSplosionEffect == null)
        {
            Debug.LogError("Prefab effect " + mLightningBallSplosionEffectPrefab.name + " " +
                                "could not find the effectInstanceManager component!");   
            return;
        }
    }
    
    /// <summary>
    /// Sets the origin and target transforms for the effect to use.
    /// If no delay has been set to the effect it starts right away.
    /// </summary>
    protected override void OnActivate() 
    { 
        base.OnActivate(); 
        
        if (mOriginTransform == null || mTargetTransform == null)
        {
            Debug.LogError("Trasforms not set!");
            return;
        }
        
        // Deactivate effect if target is not activated (captured)
        if (mTargetTransform.gameObject.activeSelf == false)
        {
            // An inactive target deactivates the effect, but execution continues and the position
            // and step are still reset.
            Deactivate(false);
        }
        
        // The Origin transforms can be destroyed or disableb during the execution of this effect,
        // Therefore, check if it exists and get the last position if it does not, otherwise get the active position
        mTransform.position = mOriginTransform.gameObject.activeSelf == false ? mStartPosition : mOriginTransform.position;
        
        mStep = 0.0f;
    }
    
    public IEnumerator ActivateDelayed()
    {
        yield return new WaitForSeconds(mStartDelayInSec);
        Activate(true);
        yield break;
    }
    
    /// <summary>
    /// Transits attack from one enemy to another.
    /// When reaching the target it plays the effect that caused the attack.
    /// </summary>
    protected override void OnUpdate() 
    { 
        base.OnUpdate(); 
        
        // Update the step
        mStep += Time.deltaTime * mTransitionSpeed;
        
        // mStartPosition is not refreshed here, so the ball always lerps from the origin's
        // position when OriginTransform was set, following a moving target.
        mTransform.position = Vector3.Lerp(mStartPosition, mTargetTransform.position, mStep);
        
        // Check if transition is complete
        if ((mTransform.position - mTargetTransform.position).sqrMagnitude < 0.1f)
        {
            // Apply the necessary damage when reaching the target and play the effect
            damageParams damageParameters = new damageParams();
            damageParameters.mDamageAmount = mAttackDamage;
            // The special flag makes the enemy take the hit as the electricity special.
            damageParameters.mDamageFlags = (uint) damageParams.kDamageFlagElectricityAttack |
                                            (uint) damageParams.kDamageFlagSpecialAttack;            
            damageParameters.mDamageDirection = (mTargetTransform.position - mTransform.position).normalized;

            // DontRequireReceiver lets the ball hit objects with no damage handler without error.
            mTargetTransform.SendMessageUpwards("DamageMessage", damageParameters,
                                                SendMessageOptions.DontRequireReceiver);
            
            mLightningBallSplosionEffect.transform.position = mTargetTransform.position;
            mLightningBallSplosionEffect.Activate(false);
            
            AudioManager effectsAudio = gameObject.GetComponentInChildren<AudioManager>();
            if (effectsAudio != null)
            {
                effectsAudio.PlayRandomSoundEffect(SoundEffectBags.HitSounds);
            }
            
            // Deactivate effect. Activation is done externally by the LightningChainEffectController class
            Deactivate(false);
        }
    }
    
    protected override void OnDestroy() 
    { 
        base.OnDestroy(); 
        
        // The burst effect is separately instantiated and parented elsewhere, so it must be
        // destroyed explicitly.
        if (mLightningBallSplosionEffect != null)
        {
            Destroy(mLightningBallSplosionEffect.gameObject);
        }
    }
    
    // static sound information
    private static class SoundEffectBags
    {
        public static string[] HitSounds = new string[]
        {
            "sfx_ChainSpark_Hit_1",
            "sfx_ChainSpark_Hit_2"
        };
    }
}
