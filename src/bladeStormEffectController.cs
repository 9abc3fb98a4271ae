using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Effect that damages each enemy inside its sword and vortex spheres at most once per activation,
/// starting AttackTime seconds in.
/// </summary>
public class bladeStormEffectController : effectInstanceManager {

  
	private bool			m_started_attack;
	private float			m_attack_time;			
	private float			m_attack_damage;
	private LayerMask		m_attack_target_layer;

	public float			AttackTime = 0.5f;
	public float			AttackDamage = 200.0f;
	private float			m_effect_duration = 4.0f;
	private float			m_swords_hit_radius = 2.0f;
	private float			m_vortex_hit_radius = 2.0f;

	// collision
	private GameObject		m_swords_hit_shape;
	private GameObject		m_vortex_hit_shape;
	private List<GameObject>m_hit_objects = new List<GameObject>(); //list of objects hit during time spent in contact
	
	// animation
	private Animation		m_animation;
	
	private const int kAvailableChapter = 0;

	protected override void OnAwake()
	{
		base.OnAwake();

		// Hitshape properties
		m_attack_target_layer = 1 << LayerMask.NameToLayer("Enemy");
	}

	protected override void OnStart() {
		// These start-time values replace the field defaults, and the duration is replaced again
		// by the attack clip length when that clip exists.
		m_effect_duration		= 3.2f;
		m_started_attack		= false;
		m_attack_time			= AttackTime;
		m_attack_damage			= AttackDamage;
		m_attack_target_layer	= 1 << LayerMask.NameToLayer("Enemy");

		m_swords_hit_radius		= 1.8f;
		m_vortex_hit_radius		= 2.2f;
		
		// Create attack objects
		CreateCollisionShapes();
		
		// Find the animation component
		m_animation = GetComponentInChildren<Animation>();
		
		// Start animations
		if (AnimationExists(AnimationIds.Attack))
		{
			// The clip length is used only when the clip exists, so the -1 fallback of
			// GetAnimationLength never reaches the duration.
			m_effect_duration = GetAnimationLength( AnimationIds.Attack );
			PlayAnimation(AnimationIds.Attack);			
		}
	}

	private static class AnimationIds
	{
        public const string Attack = "BladeStorm_Attack";
	}
  	
	protected override void OnUpdate() {
		// base class first
		base.OnUpdate();
	
        // check if the effect has expired
		if( mActiveTimeLapsed > m_effect_duration ) {
			// Expiry is checked before the attack start, so an attack time later than the duration
			// means no hit checks ever run.
			Deactivate(false);
		}
		else {
			// Update all the material animation time properties
			UpdateMaterialProperties();
		
			// Start the attack
			if( m_started_attack == false && mActiveTimeLapsed >= m_attack_time ) {
				StartAttack();
			}
		}
	}

	protected override void OnDeactivate()
	{
		// Clearing the hit list here lets the same enemies be damaged again on the next
		// activation.
		base.OnDeactivate();
		
		// clear the list of hit objects
		m_hit_objects.Clear();
		
		// reset necessary vars
		m_started_attack = false;		
	}
	
 	/// <summary>
 	/// Hit checks run on the physics step, so they start only once StartAttack has set the flag in
 	/// OnUpdate.
 	/// </summary>
 	protected void FixedUpdate()
	{
		if( m_started_attack ) {
			// check for hits
			CheckHitShapeCollisions();
		}
	}
	
	public void Reset()
	{
		Deactivate(false);
	}
	
	/// <summary>
	/// Both spheres go on the Weapon layer, and the sword sphere exists only if the
	/// "IcicleLarge/Collision" child is found.
	/// </summary>
	private void CreateCollisionShapes() {		
		// get the layer for the effect
		int collision_layer = LayerMask.NameToLayer("Weapon");

		// Swords hit shape
		Transform attach_point = transform.Find("IcicleLarge/Collision");
		if( attach_point != null ) {
			m_swords_hit_shape = CreateSphereCollisionObject("SwordsHitShape",
														collision_layer,
														attach_point,
														m_swords_hit_radius);
		}

		// Vortex hit shape
		m_vortex_hit_shape = CreateSphereCollisionObject("VortexHitShape",
														collision_layer,
														transform,
														m_vortex_hit_radius);
	}

	/// <summary>
	/// Builds a trigger sphere parented to and centred on the given transform, so it follows that
	/// transform.
	/// </summary>
	private GameObject CreateSphereCollisionObject(string name, int layer, Transform parent_transform, float radius) {
		// Make the attack game object
		GameObject sphere_object = new GameObject(name);
		sphere_object.layer = layer;
		sphere_object.transform.parent = parent_transform;
		sphere_object.transform.position = parent_transform.position;
					
		// Create the SphereCollider and set the radius
		SphereCollider collider = (SphereCollider) sphere_object.AddComponent( typeof(SphereCollider) );
		collider.name = name + "Collider";
		collider.isTrigger = true;
		collider.radius = radius;
		
		return sphere_object;
	}
	
	private void CheckHitShapeCollisions()
	{
		// Both shapes share one hit list, so an enemy inside both spheres is still damaged only
		// once.
		ProcessHitShape( m_swords_hit_shape );
		ProcessHitShape( m_vortex_hit_shape );
	}
	
	private void ProcessHitShape( GameObject hit_shape_object ) {
		// The sword shape stays null when its attach point is missing, so that shape is skipped.
		if( hit_shape_object == null ) {
			return;
		}

		// get the world space position
		Vector3 shape_position = hit_shape_object.transform.position;

		// get the radius from the sphere collider
		SphereCollider collider = hit_shape_object.GetComponent<SphereCollider>();
		// The collider radius is used in local units, so scaling on the parents does not change
		// the overlap radius.
		float shape_radius = collider.radius;
		
		// Now check for collisions and extract a list of rigidbody's that are hit
		Collider[] good_cols = null;

		// Perloform the sphere check
		good_cols = Physics.OverlapSphere( shape_position, shape_radius, m_attack_target_layer );
		
		if( good_cols != null ) {
			// Some params we'll use in the loop below
			damageParams dp = new damageParams();
			dp.mDamageAmount = m_attack_damage;
			dp.mDamageFlags  = (uint)damageParams.kDamageFlagSpecialAttack | (uint)damageParams.kDamageFlagStormAttack;

			// apply damage to hit objects
			foreach( Collider collider_hit in good_cols ) {
				// skip CharacterControllers, they aren't important
            	if (collider_hit is CharacterController) {
            	    // Character controllers are skipped, so only the enemy's other colliders can
            	    // register the hit.
            	    continue;
            	}

				// check if this object has been hit before
				GameObject good_game_object = collider_hit.gameObject;
				// Tracking is per GameObject, so an enemy with several colliders on different
				// objects can be hit once for each of them.
				if( m_hit_objects.Contains(good_game_object) == false ) {
					// SendMessageUpwards lets a DamageMessage handler on the collider's object or
					// any parent receive the damage.
					good_game_object.SendMessageUpwards("DamageMessage", dp);

					// add it to the list so we don't blast it multiple times
					m_hit_objects.Add( good_game_object );
				}
			} // foreach collider
		}
	}
	

	private void UpdateMaterialProperties()
	{
		// the particle system material is on a child of the effect gameobject
		Transform fire_ball = transform.GetChild(0);
        UpdateMaterialProperties(fire_ball);
	}
	
	private void UpdateMaterialProperties( Transform node_transform )
	{
		if( node_transform != null ) {
			// set the animation time property on any materials that have a property named "animation_time"
			Renderer renderer = node_transform.renderer;
			// The value is elapsed active time in seconds, for example 1.5 at one and a half
			// seconds in.
			SetMaterialPropertyFloat( renderer, "animation_time", mActiveTimeLapsed );

			// Iterate the children as well
			int child_count = node_transform.childCount;
			for( int child_index = 0; child_index < child_count; child_index++ ) {
				Transform child_node_transform = node_transform.GetChild(child_index);
				UpdateMaterialProperties(child_node_transform);
			}
		}
	}

	// Sets a floating point property on the supplied renderer's material
	private void SetMaterialPropertyFloat( Renderer renderer, string property_name, float property_value ) {
		if( renderer != null ) {
			// Reading renderer.material gives each renderer its own material instance, so the
			// shared asset is left unchanged.
			Material renderer_material = renderer.material;
			if( renderer_material != null ) {
				if( renderer_material.HasProperty(property_name) ) {
					renderer_material.SetFloat( property_name, property_value );
				}
			}
		}
	}
	
	// Starts the attack
	private void StartAttack()
	{
		// we've started the attack, hit checks run from now on
		m_started_attack = true;
	}

	// returns true if the animation component has an animation of the specified name
	// otherwise it returns false
	private bool AnimationExists(string anim_name) {
		bool result = false;
		if( ( m_animation != null ) && ( m_animation[anim_name] != null ) ) {
			result = true;
		}
		return result;
	}
	
	// returns the length of the animation if it exists
	// otherwise returns -1
	private float GetAnimationLength( string anim_name ) {
		float result = -1.0f;
		if( ( m_animation != null ) && ( m_animation[anim_name] != null ) ) {
			result = m_animation[anim_name].length;
		}
		return result;
	}
		
	// plays the animation if it exists on the animation game object
	private void PlayAnimation(string anim_name) {
		if( ( m_animation != null ) && ( m_animation[anim_name] != null ) ) {
			m_animation.Play(anim_name);
		}
	}
}
