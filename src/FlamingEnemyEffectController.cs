/*
 * Runs a timed particle effect: Update adds up elapsed time, and once it passes EmitterLifetime,
 * emission is switched off on each child's ParticleEmitter. The object destroys itself as soon as
 * it has no children left. Reset stops emission, clears the timer and flag, and destroys the
 * object right away.
 */
using UnityEngine;

public class FlamingEnemyEffectController : MonoBehaviour, IMustReset
{
    float m_effect_time;
    bool m_stopped_emitters;

    public void Reset()
    {
        StopEmitters();
        m_effect_time = 0.0f;
        m_stopped_emitters = false;
        GameObject.Destroy(gameObject);
    }

    public float EmitterLifetime = 1;

    // Use this for initialization
    protected void Awake()
    {
    }

    protected void Start()
    {
        m_effect_time = 0.0f;
        m_stopped_emitters = false;
    }

    // Update is called once per frame
    protected void Update()
    {
        m_effect_time += Time.deltaTime;

        if (m_effect_time > EmitterLifetime && !m_stopped_emitters)
        {
            StopEmitters();
        }

        if (transform.childCount <= 0)
        {
            GameObject.Destroy(this.gameObject);
        }
    }

    private void StopEmitters()
    {
        int num_children = transform.childCount;
        for (int i = 0; i < num_children; ++i)
        {
            Transform child = transform.GetChild(i);
            GameObject child_go = child.gameObject;

            if (child_go != null)
            {
                ParticleEmitter emitter = child_go.GetComponent<ParticleEmitter>();

                if (emitter != null)
                {
                    emitter.emit = false;
                }
            }
        }
        // Set even when no child has an emitter, so StopEmitters runs at most once from Update.
        m_stopped_emitters = true;
    }

}
