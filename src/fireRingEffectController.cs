using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Ring spell that grows from the centre to AttackRadius during a short window and damages each
/// enemy collider at most once per activation.
/// </summary>
public class fireRingEffectController : effectInstanceManager
{
	public const int kAvailableChapter = 1;
	
    // Holds the animation IDs used by this effect
    private static class AnimationIds
    {
        public const string Attack = "FireRing_Attack";
    }

    
    // Exposed variables
    public float AttackTime = 1.0f;        // attack time for the fire ring ground puncture
    public float AttackRadius = 8f;
    public float AttackDamage = 400f;

    // Hard-Coded variables
    private float mEffectDuration = 4f;			// duration of total effect as designed in animation
	private float mAttackDuration = .25f;		// duration of attack time as designed in animation and scaling

    // Effect parameters
    private float m_attack_time;
    private float mAttackRadius;
    private float mAttackDamage;
    private LayerMask mAttackTargetLayer;

    // Dictionary of already-harmed colliders
    private Dictionary<int, Collider> mCollidersHit = new Dictionary<int, Collider>(24);

    // Animation component to play clips
    private Animation m_animation;

    protected override void OnStart()
    {
		mEffectDuration = 4f;	// hard-coding because this effect is created once
		
        m_attack_time = AttackTime;
        mAttackRadius = AttackRadius;
        // Damage is scaled by a per-chapter completion factor for the current save slot, so the
        // same inspector value hits harder or softer depending on progress.
        mAttackDamage = AttackDamage * Onslaught.Instance.PersistentData.GetChapterCompleteFactor(Onslaught.Instance.Options.SaveSlot, kAvailableChapter);
        // This is a bit mask for OverlapSphere, not a layer index.
        mAttackTargetLayer = 1 << LayerMask.NameToLayer("Enemy");

        m_animation = GetComponentInChildren<Animation>();
        if (AnimationExists(AnimationIds.Attack))
        {
            // When the clip is present, its length replaces the hard-coded 4 seconds as the total
            // lifetime.
            mEffectDuration = GetAnimationLength(AnimationIds.Attack);
            PlayAnimation(AnimationIds.Attack);
        }
    }
	
	protected override void OnUpdate()
	{
		if (mActiveTimeLapsed > mEffectDuration)
		{
			Deactivate(false);
		}
		else
		{
			UpdateMaterialProperties();
			
			// The attack runs every frame from AttackTime through AttackTime + 0.25s. The radius
			// grows each frame, and the hit dictionary stops repeat damage.
			if (mActiveTimeLapsed >= m_attack_time) // we can attack
			{
				if (mActiveTimeLapsed - m_attack_time <= mAttackDuration) // and it's within our window
				{
					ProcessAttack();	
				}
			}	
		}
	}
	
	private void OnDrawGizmosSelected()
	{
		// Attack Radius
		Gizmos.DrawSphere(transform.position, mAttackRadius * Mathf.Max(0f, Mathf.Min(1f, (mActiveTimeLapsed - m_attack_time) / mAttackDuration)));
	}
	
	protected override void OnActivate()
	{
		base.OnActivate(); 
		
		// Cleared on every activation so a reused instance can hit the same enemies again.
		mCollidersHit.Clear();
	}
	
	protected override void OnDeactivate()
	{
		base.OnDeactivate();
	}

    // This is where we can pass custom shader properties
    private void UpdateMaterialProperties()
    {
        // This assumes at least one child; the visible mesh tree is expected under child 0.
        Transform node_transform = transform.GetChild(0);
        UpdateMaterialProperties(node_transform);    // recursive call
    }

    // Recursive function to update all material shader in child nodes
    private void UpdateMaterialProperties(Transform node_transform)
    {
		// Update all children parts
        if (node_transform != null)
        {
            Renderer node_renderer = node_transform.renderer;
            SetMaterialPropertyFloat(node_renderer, "animation_time", mActiveTimeLapsed);
			
			int n = node_transform.childCount;
			for (int i = 0; i < n; ++i)
			{
				Transform child_transform = node_transform.GetChild(i);
				UpdateMaterialProperties(child_transform);
			}
        }
    }

    // Utility function to get and set float property on an named shader
    private void SetMaterialPropertyFloat(Renderer renderer, string property_name, float property_value)
    {
        if (renderer != null)
        {
            Material material = renderer.material;
            if (material != null)
            {
                if (material.HasProperty(property_name))
                    material.SetFloat(property_name, property_value);
            }
        }
    }

    private void ProcessAttack()
    {
        // Fraction of the window elapsed, capped at 1. For example, 0.125s into a 0.25s window
        // gives 0.5, so the radius is 4 when AttackRadius is 8.
        float attackTime = Mathf.Min(1f, (mActiveTimeLapsed - m_attack_time) / mAttackDuration);
        float current_attack_range = mAttackRadius * attackTime;

        // Damage - 
        Collider[] hit_colliders = Physics.OverlapSphere(transform.position, current_attack_range, mAttackTargetLayer);
        if (hit_colliders != null)
        {
            for (int i = 0; i < hit_colliders.Length; ++i)
            {
                Collider col = hit_colliders[i];
                // Character controllers are skipped so only their other colliders take the hit.
                if (col is CharacterController)
                    continue;

                // Hits are keyed by the collider's instance ID, so each collider counts as its own
                // target.
                if (mCollidersHit.ContainsKey(col.GetInstanceID()) == true)  // skip all damaged colliders
                    continue;

                damageParams damageInfo = new damageParams();
                damageInfo.mDamageAmount = (float)mAttackDamage;
                damageInfo.mDamageFlags = 6144u;

                // Calculate amount of damage
                Vector3 delta = col.gameObject.transform.position - transform.position;
                // Damage falls off with squared distance. At distance 4 in a radius of 8: 1 -
                // 16/64 = 0.75, so 400 becomes 300.
                damageInfo.mDamageAmount = mAttackDamage * Mathf.Max(0.0f, 1.0f - delta.sqrMagnitude / (mAttackRadius * mAttackRadius));

                col.SendMessageUpwards("DamageMessage", damageInfo);

                mCollidersHit.Add(col.GetInstanceID(), col);
            }
        }
    }

    // Utility functions
    private bool AnimationExists(string anim_name)
    {
        bool anim_exists = false;
        if (m_animation != null && m_animation[anim_name] != null)
        {
            anim_exists = true;
        }
        return anim_exists;
    }

    private float GetAnimationLength(string anim_name)
    {
        // Returns -1 when the clip is absent; OnStart only calls this after AnimationExists
        // succeeds.
        float timeInSec = -1f;
        if (m_animation != null && m_animation[anim_name] != null)
        {
            timeInSec = (float)m_animation[anim_name].length;
        }
        return timeInSec;
    }

    private void PlayAnimation(string anim_name)
    {
        if (m_animation != null && m_animation[anim_name] != null)
        {
            m_animation.Play(anim_name);
        }
    }
}
