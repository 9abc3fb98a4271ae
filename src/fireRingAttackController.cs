using UnityEngine;


/// <summary>
/// One shot fire blast: shows the effect on the first frame and deals damage on the second, then
/// removes itself.
/// </summary>
public class fireRingAttackController : MonoBehaviour, IMustReset 
{
    private GameObject mEffect;
    public float mRadius = 7.5f;
    public float mDamage = 5.0f;
    public LayerMask mTargetLayer = -1;
    private bool mDelayDamage = true;

    // Create a Fireringattackcontroller who's job is to mess some stuff up
    public static GameObject SpawnAttackObject(Vector3 position, LayerMask targetLayer)
    {
        // The new object goes on the Attack layer; targets are picked only by the layer mask given
        // here.
        LayerMask attackLayer = LayerMask.NameToLayer("Attack");
        GameObject newObj = new GameObject();
        newObj.layer = attackLayer;
        newObj.transform.position = position;
        fireRingAttackController attackRing = newObj.AddComponent<fireRingAttackController>();
        attackRing.mTargetLayer = targetLayer;
        return newObj;
    }
    
    
    // Use this for initialization
    void Start () 
    {
        mEffect = Resources.Load("FireAttackTemp") as GameObject;
    }
    
    // Update is called once per frame
    void Update() 
    {
        // Spawn this first

        if (mDelayDamage)
        {
            // Temp fix.
            GameObject effect = Instantiate(mEffect, transform.position, Quaternion.identity) as GameObject;
            effect.transform.parent = transform.parent;
            // This reads the emitter of the instance made above.
            ParticleEmitter rayEmit = effect.GetComponent<ParticleEmitter>();

            rayEmit.emit = true;
            mDelayDamage = false;
        }
        else
        {
            // On next update test if there is some tasty guys nearby
            int layerMask = (int)mTargetLayer;
            // Do the fireball blast to find all with them that match
            Collider[] testColliders = Physics.OverlapSphere(transform.position, mRadius, layerMask);

            damageParams burn = new damageParams();
            burn.mDamageAmount = mDamage;
            // Fire only, with no melee flag, so a weak soldier takes the hurt sound and tossed
            // knockdown.
            burn.mDamageFlags = (uint)damageParams.kDamageFlagFireAttack;

            // Any objects in the radius with colliders damage them
            foreach (Collider collider in testColliders)
            {
                // No DontRequireReceiver option here, so a collider with no receiver logs an
                // error.
                collider.SendMessageUpwards("DamageMessage", burn);
            }
            // Clean up
            Destroy(this.gameObject);
        }             
    }
    /// <summary>
    /// Reset assumes Start already ran; mEffect is null before then.
    /// </summary>
    public void Reset()
    {

        ParticleEmitter rayEmit = mEffect.GetComponent<ParticleEmitter>();
        rayEmit.emit = false;

        mDelayDamage = true;

        Destroy(this.gameObject);
    }
}
