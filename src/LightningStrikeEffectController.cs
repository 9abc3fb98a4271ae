/*
 * Lightning strike area that hurts the player. Its sphere trigger is disabled on awake, on every
 * activation and on deactivation. It is re-enabled only once the base class's mActiveTimeLapsed
 * passes mEnableColliderAtSec, which gives a window without damage. While the effect is active, a
 * random strike sound plays about every 0.5 s. The player entering the trigger gets a strong
 * electric DamageMessage.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class LightningStrikeEffectController : effectInstanceManager
{
    // Sphere Collider
    private SphereCollider mCollider;

    // Time a lightning strikes
    private const float mStrikeTime = 0.5f;
    private float mLastStrikeTime = 0.0f;

    // Damage to deal per lightning strike
    public float mAttackDamage = 30.0f;

    // At what time should the collider be enabled
    public float mEnableColliderAtSec = 2.0f; 

    protected override void OnAwake()
    {
        base.OnAwake();

        // Disable the collider at the beginning
        mCollider = GetComponent<SphereCollider>();
        mCollider.enabled = false;  
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        // Reset all properties
        mCollider.enabled = false;
        mLastStrikeTime = 1.0f; // In order to make it trigger the sound at the beginning
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // Countdown timer. After activation the first sound plays once the 1.0 s starting value
        // runs out, then about every 0.5 s after that.
        mLastStrikeTime -= Time.deltaTime;
        if (mLastStrikeTime <= 0.0f)
        {
            AudioManager effectsAudio = gameObject.GetComponentInChildren<AudioManager>();
            if (effectsAudio != null)
            {
                // The timer is reset only when an AudioManager is found; without one the check
                // repeats every frame.
                mLastStrikeTime = mStrikeTime;
                effectsAudio.PlayRandomSoundEffectWithRandomPitchAndVol(SoundEffectBags.LightningSounds);
            }
        }

        if (mActiveTimeLapsed > mEnableColliderAtSec)
        {
            mCollider.enabled = true;
        }
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();

        mCollider.enabled = false;
    }

    private void OnTriggerEnter(Collider collider)
    {
        // Exclude controller colliders
        if (collider is CharacterController)
        {
            return;
        }

        // Check if collider was from Amira
        if (collider.tag != "Player")
        {
            return;
        }

        damageParams damageParameters = new damageParams();
        damageParameters.mDamageAmount = mAttackDamage;
        // Both flags are set together, so the receiver handles the hit as a strong attack and as
        // an electric attack.
        damageParameters.mDamageFlags = (uint)damageParams.kDamageFlagStrongAttack |
                                       (uint)damageParams.kDamageFlagElectricityAttack; 
        damageParameters.mDamageDirection = (collider.transform.position - transform.position).normalized;
        
        // With RequireReceiver, Unity logs an error if nothing up the hierarchy handles
        // DamageMessage.
        collider.gameObject.SendMessageUpwards("DamageMessage", damageParameters,
                                            SendMessageOptions.RequireReceiver);                
    }

    public static class SoundEffectBags
    {
        public static string[] LightningSounds = new string[]
        {
            "sfx_BossFight_Lightning",
            "sfx_chapter2_boss_lightning",
            "sfx_chapter2_boss_lightning_2"
        };
    }
}
