/*
 * Runs an area attack effect that damages and charms enemies. OnStart scales damage by the
 * chapter-complete factor and keeps the completion count for charm length. OnUpdate calls
 * ProcessAttack each frame during a window after activation. ProcessAttack damages each enemy
 * character in range once per activation, with damage falling off over distance. It also starts
 * ApplyPoison on that enemy, which turns its AI toward the nearest other enemy. StopPoison points
 * the AI back at the player, and the dead-event listeners end or retarget charms when enemies die.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EchoWakeEffectController : effectInstanceManager
{
	/// <summary>
	/// Chapter whose completion count and factor scale this effect.
	/// </summary>
	public const int kAvailableChapter = 3;
	
	private static class AnimationIds
	{
		public const string Attack = "FireRing_Attack";
	}
	
	public float AttackTime = 1.0f;
	public float AttackRadius = 8.0f;
	public float AttackDamage = 400;
	public float PoisonEnemyDurationInSecs = 10.0f;
	
	private float m_attack_time;
	private float mAttackRadius;
	private float mAttackDamage;
	/// <summary>
	/// Length in seconds of the attack window that starts at m_attack_time.
	/// </summary>
	private float mAttackDuration = 4.0f;
	
	private LayerMask mAttackTargetLayer;
	
	/// <summary>
	/// Instance ids of colliders already hit in this activation. The list keeps the same colliders
	/// for OnTargetDeadListener to walk.
	/// </summary>
	private Dictionary<int, Collider> mCollidersHitDictionary = new Dictionary<int, Collider>(24);
	private List<Collider> mCollidersHitList = new List<Collider>(24);

	float mSpecialLevel;

	private Animation m_animation;

	protected override void OnStart()
	{
		mSpecialLevel = (float)Onslaught.Instance.PersistentData.GetChapterCompleteCount( Onslaught.Instance.Options.SaveSlot, kAvailableChapter );
		mAttackRadius = AttackRadius;
		m_attack_time = AttackTime;
		mAttackDamage = AttackDamage * Onslaught.Instance.PersistentData.GetChapterCompleteFactor( Onslaught.Instance.Options.SaveSlot, kAvailableChapter );
		// Mask with only the Enemy layer bit set, used by both overlap queries.
		mAttackTargetLayer = 1 << LayerMask.NameToLayer("Enemy");
	}
	
	protected override void OnUpdate()
	{
		// Example: with AttackTime 1 and a 4 s window, ProcessAttack runs every frame from 1 s to
		// 5 s of active time.
		if(mActiveTimeLapsed >= m_attack_time && mActiveTimeLapsed - m_attack_time <= mAttackDuration)
		{
			ProcessAttack();
		}
	}

	void OnDrawGizmosSelected()
	{
		// The gizmo radius grows from 0 to mAttackRadius over the attack window and is clamped
		// outside it.
		float r = mAttackRadius * Mathf.Max(0.0f, Mathf.Min(1.0f, (mActiveTimeLapsed - m_attack_time) / mAttackDuration));
		Gizmos.DrawSphere( transform.position, r );
	}
	
	protected override void OnActivate()
	{
		base.OnActivate();

		// Reset debug info (all hit colliders)
		mCollidersHitDictionary.Clear();
		mCollidersHitList.Clear();

	}
	
	protected override void OnDeactivate()
	{
		base.OnDeactivate();
		
	}
	
	private void UpdateMaterialProperties()
	{
		Transform t = this.transform.GetChild( 0 );
		UpdateMaterialProperties( t );
	}
	
	private void UpdateMaterialProperties(Transform node_transform)
	{
		if (node_transform != null)
		{
			Renderer renderer = node_transform.renderer;
			SetMaterialPropertyFloat(renderer, "animation_time", mActiveTimeLapsed);
			
			int num_children = node_transform.childCount;
			
			for (int i = 0; i < num_children; i++)
			{
				Transform child_transform = node_transform.GetChild( i );
				UpdateMaterialProperties(child_transform);
			}
		}
	}

	private void SetMaterialPropertyFloat(Renderer renderer, string property_name, float property_value)
	{
		if(renderer != null)
		{
			Material material = renderer.material;
			
			if(material != null && material.HasProperty(property_name))
			{
				material.SetFloat(property_name, property_value);
			}
		}
	}

	private void ProcessAttack()
	{
		float radius = mAttackRadius;
		
		Collider[] colliders = Physics.OverlapSphere(this.transform.position, radius, mAttackTargetLayer);
		
		if(colliders != null)
		{	
			for(int i=0; i < colliders.Length; i++)
			{
				Collider c = colliders[i];
				// Hits are keyed by the collider's instance id, so each enemy is damaged only once
				// per activation.
				if (mCollidersHitDictionary.ContainsKey(c.GetInstanceID())) {
					continue;
				}

				// Only character colliders that carry an enemyController are handled. Others are
				// skipped without being recorded, so they are checked again next frame.
				if (c is CharacterController) {
					enemyController hit = c.GetComponent<enemyController>();
					if (hit != null) {
						hit.StartCoroutine(ApplyPoison(hit));
					} else {
						continue;
					}
				} else {
					continue;
				}
				
				Debug.LogError("Charmed: " + c.name);
				damageParams parms = new damageParams();
				parms.mDamageAmount = mAttackDamage;
				parms.mDamageFlags = (uint)(damageParams.kDamageFlagEchoWakeAttack | damageParams.kDamageFlagGroundAttack | damageParams.kDamageFlagSpecialAttack);
				
				Vector3 vecTo = c.gameObject.transform.position - this.transform.position;
				// Overrides the flat amount set above with a quadratic falloff. With radius 8 and
				// an enemy 4 units away, 1 - 16/64 gives 0.75 of mAttackDamage; at the edge it is
				// 0.
				parms.mDamageAmount = mAttackDamage * Mathf.Max(0.0f, 1.0f - vecTo.sqrMagnitude / (mAttackRadius * mAttackRadius));
				
				// RequireReceiver makes Unity log an error if nothing up the hierarchy handles
				// DamageMessage.
				c.SendMessageUpwards("DamageMessage", parms, SendMessageOptions.RequireReceiver);
				// Recording the hit keeps this enemy from being damaged again on later frames of
				// the same window.
				mCollidersHitDictionary.Add(c.GetInstanceID(), c);
				mCollidersHitList.Add( c );
				
			}
		}
	}
	
	/// <summary>
	/// Searches around the given enemy, not around the effect, and skips the enemy itself. On
	/// success it sets the AI target and subscribes to the target's death so OnTargetDeadListener
	/// can retarget.
	/// </summary>
	private bool FindClosestEnemyAndSetAsTarget(enemyController controller)
	{
		//Find the closest enemy with the search range smaller than the attach range
		
		Collider[] colliders = Physics.OverlapSphere(controller.transform.position, this.mAttackRadius, mAttackTargetLayer);
		
		Collider bestHit = null;
		
		float bestDistanceSqr = 9999.9f;
		
		if(colliders != null)
		{
			for(int i = 0; i < colliders.Length; i++)
			{
				if (colliders[i] is CharacterController)
				{
					if (colliders[i].gameObject == controller.gameObject)
					{
						continue;
					}
					
					float distSqr = (controller.transform.position - colliders[i].transform.position).sqrMagnitude;
					if (distSqr < bestDistanceSqr)
					{
						bestHit = colliders[i];
						bestDistanceSqr = distSqr;
					}
				}
			}
		}
		
		if (bestHit != null) {
			controller.AI.SetTarget(bestHit.gameObject);
			bestHit.gameObject.GetComponent<enemyController>().OnDeadEvent.Add(OnTargetDeadListener);
			return true;
		}
		
		return false;
	}
	
	private IEnumerator ApplyPoison(enemyController controller)
	{	
		// An enemy with no other enemy in range is damaged but not charmed.
		if (!FindClosestEnemyAndSetAsTarget(controller)) {
			yield break;
		}
		
		//Set the appropriate duration for the enemy
		float duration = PoisonEnemyDurationInSecs + (PoisonEnemyDurationInSecs * mSpecialLevel * 0.5f);
		
		EnemyBuffEffectController buffEffectController = controller.GetComponent<EnemyBuffEffectController>();

		controller.EffectManager.Emit( "EnemyCharmed", true );
		buffEffectController.StartEffect( duration, new Color(0.64f, 0.48f, 0.90f), 0.2f, 1.0f );

		// If the charmed enemy dies first, OnDeadListener ends the charm through StopPoison.
		controller.OnDeadEvent.Add(OnDeadListener);
		
		yield return new WaitForSeconds(duration);
		
		StopPoison(controller);
		
		yield break;
	}

	private void StopPoison(enemyController controller)
	{
		//reset controller target back
		controller.AI.SetTarget(Onslaught.Instance.ActiveChapter.Player);

		controller.EffectManager.Stop( "EnemyCharmed", false );
		controller.GetComponent<EnemyBuffEffectController>().StopEffect();
		// Unsubscribing keeps a later death from calling StopPoison again.
		controller.OnDeadEvent.Remove(OnDeadListener);
	}
	
	void OnDeadListener(System.EventArgs args)
	{
		enemyController.DeadEvent.DeadEventArgs args2 = args as enemyController.DeadEvent.DeadEventArgs;
		
		StopPoison(args2.mEnemyController);
	}
	
	/// <summary>
	/// The loop breaks after the first hit enemy found targeting the dead one, so only that enemy
	/// is retargeted. If no other enemy is near it, its target goes back to the player.
	/// </summary>
	void OnTargetDeadListener(System.EventArgs args)
	{
		enemyController.DeadEvent.DeadEventArgs args2 = args as enemyController.DeadEvent.DeadEventArgs;
		EnemyBuffEffectController buffEffectController = args2.mEnemyController.GetComponent<EnemyBuffEffectController>();
		
		args2.mEnemyController.OnDeadEvent.Remove(OnTargetDeadListener);
		
		foreach ( Collider collider in mCollidersHitList )
		{
			enemyController controller = collider.GetComponent<enemyController>();
			
			GameObject target = controller.AI.GetTarget();
			
			if (target == null)
			{
				Debug.LogError("Controller: " + controller.name + " had no target assigned!");
				continue;
			}
			
			if (target == args2.mEnemyController.gameObject)
			{
				if (!FindClosestEnemyAndSetAsTarget(controller))
				{
					StopPoison(controller);
				}

				break;
			}
		}
	}
}
