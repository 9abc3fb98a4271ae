/*
 * Destroys its own game object once the attached particle system is no longer alive.
 */
using UnityEngine;

public class ShurikenAutoDestruct : MonoBehaviour
{
    private ParticleSystem mSystem;
    
    void Start()
    {
        mSystem = GetComponent<ParticleSystem>();
    }

    void LateUpdate()
    {
        if(null != mSystem && !mSystem.IsAlive())
        {
            Destroy(this.gameObject);
        }
    }
}
