using UnityEngine;

/// <summary>
/// Straight moving projectile that burns the first non character collider it enters.
/// </summary>
public class fireBallController : MonoBehaviour 
{
    private Transform mTransform;
    private float mStartTimeInSec;
    private Vector3 mDirection = Vector3.zero;
    private float mSpeed = 20.0f;
    private bool mControlled = true;
    public float mDestructInSec = 3.0f;
    private float mDamageAmount = 5.0f;
    private bool mHasHit = false;
    
	public Vector3 Direction 
    { 
        set { mDirection = value; }
    }
    public float Speed
    {
        set { mSpeed = value; }
    }
    public float DamageAmount
    {
        set { mDamageAmount = value; }
    }
    public bool Controlled
    {
        get { return mControlled; }
        set { mControlled = value; }
    }
    // Use this for initialization
	void Start () 
    {
        mTransform = transform;
        mStartTimeInSec = Time.time;
	}
	
	// Update is called once per frame
	void Update () 
    {   
        // move into direction
        mTransform.position += (mDirection * mSpeed) * Time.deltaTime;
	    
        // destruct once the lifetime has passed
        if (mDestructInSec <= (Time.time - mStartTimeInSec))
        {
            Destroy();
        }
	}
    
    // Destroy the fireball by aborting the emission of particles
    private void Destroy()
    {
        transform.GetComponent<ParticleEmitter>().emit = false;
    }
    
    // process an individual collision by doing damage to it
    private void ProcessCollision(Collider collider)
    {
        damageParams damageParams;
        damageParams = new damageParams();
        damageParams.mDamageAmount = mDamageAmount;
        // Flagged as fire strong melee, so a weak soldier takes the strong reaction and the fire
        // effect.
        damageParams.mDamageFlags = (uint) (damageParams.kDamageFlagFireAttack | damageParams.kDamageFlagStrongAttack);
        damageParams.mDamageDirection = mDirection;    
        collider.gameObject.SendMessageUpwards("DamageMessage", damageParams, SendMessageOptions.DontRequireReceiver);        
    }

    public void OnTriggerEnter(Collider collider)
    {
        // Check if the collider hit is a type collider we would like to inflict damage on
        if (!mHasHit && !(collider is CharacterController))
        {
            mHasHit = true;
            ProcessCollision(collider);
            // Stopping emission does not disable the trigger, so the hit is recorded to deal damage
            // only once.
            Destroy();
        }
    }
}
