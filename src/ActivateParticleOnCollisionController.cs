/*
 * Keeps a small pool of effect instances under this object and plays one while another collider is
 * inside its trigger. Awake fills the queue and hooks each effect's deactivate callback,
 * OnTriggerEnter takes one effect from the queue, OnTriggerExit stops it, and the callback puts it
 * back once it deactivates. Only one effect plays at a time, tracked in mTriggeredEffect.
 * Checkpoints carry the enabled state, which kOnce turns off after the first exit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ActivateParticleOnCollisionController : MonoBehaviour , ICheckPointSupport
{
	/// <summary>
	/// kOnce disables the component and its collider after the first trigger exit; kAlways stays
	/// armed for every entry.
	/// </summary>
	public enum eTriggerType
	{
		kOnce = 0,
		kAlways,
	}

	public GameObject mParticlePrefab;
	public eTriggerType mType = eTriggerType.kOnce;
	/// <summary>
	/// Pool size; zero leaves the queue empty, so nothing ever plays.
	/// </summary>
	public int mNumParticlesMax = 1;
	public bool mDetachOnEnter = false;
	public bool mDetachOnExit = false;
	public bool mDeactivateGameObjectOnCollision = false;
	public bool mLoop = false;
	public bool mDebug = false;
	
	// Queue of particles in reserve (awaiting trigger)
	private Queue<effectInstanceManager> mParticleQueue = new Queue<effectInstanceManager>();
	
	// The particle instance currently triggered by the collision
	private effectInstanceManager mTriggeredEffect = null;
	private Collider mOwnerCollider = null;
	
	private CheckPointData mCheckPointData = new CheckPointData();


	public struct CheckPointData
	{
		public bool mValid;
		public bool mActive;
	}
		
	void ICheckPointSupport.OnCheckPointRestore()
	{
		if( mCheckPointData.mValid == true )
		{
			enabled = mCheckPointData.mActive;
			// The collider follows the component, so a kOnce trigger that had fired at save time
			// stays inert and one saved before firing is armed again.
			collider.enabled = enabled;
		}			
	}
		
	void ICheckPointSupport.OnCheckPointSave()
	{
		mCheckPointData.mValid = true;
		mCheckPointData.mActive = enabled;		
	}
	
	/// <summary>
	/// Write-only; both trigger handlers ignore the collider assigned here.
	/// </summary>
	public Collider OwnerCollider
	{ 
		set { mOwnerCollider = value; } 
	}

	/// <summary>
	/// Instantiates the reserve particle effects and parents them to this object.
	/// </summary>
	private void Awake()
	{
		if( mParticlePrefab == null )
		{
			Debug.LogError("Particle prefab cannot be null!");
			enabled = false;
			return;
		}
		
		for( int i =0; i < mNumParticlesMax; ++i )
		{
			GameObject effectGo = Instantiate(mParticlePrefab, Vector3.zero, Quaternion.identity) as GameObject;
			effectInstanceManager effect = effectGo.GetComponent<effectInstanceManager>();
			if( effect == null )
			{
				Debug.LogError("Effect prefab must have effect instance manager component!");
				// A prefab without the component is skipped, so the pool can end up smaller than
				// mNumParticlesMax.
				continue;
			}
			
			effect.transform.parent = transform;
			effect.transform.localPosition = Vector3.zero;
			effect.transform.localRotation = Quaternion.identity;
			effect.Deactivate(true);
			
			// The listener is attached after the initial Deactivate, so that call cannot send this
			// effect back into the queue before it is enqueued below.
			effect.OnDeactivateListener = OnParticleDeactivateListener;
			
			// add the particle effect to our queue
			mParticleQueue.Enqueue(effect);
		}
	}	
	
	private void OnParticleDeactivateListener(effectInstanceManager effect)
	{
		// The slot is cleared only if this is the effect still tracked, so a newer triggered
		// effect is not forgotten when an older detached one finishes.
		if( effect == mTriggeredEffect )
			mTriggeredEffect = null;
		// add the particle effect to our queue
		mParticleQueue.Enqueue(effect);
	}
	
	private void OnTriggerEnter(Collider other)
	{
		// Character controllers, the owner's collider and any collider sharing this object's name
		// are ignored on both enter and exit.
		if( other is CharacterController || other == mOwnerCollider || 
			other.name == name )
		{
			return;
		}
		
		if( mDebug == true )
		{
			Debug.Log( name + " collided with " + other.name + " on enter" );	
		}
		
		// No new effect starts while one is still tracked, so overlapping entries do not stack.
		if( enabled == true && mTriggeredEffect == null &&
			mParticleQueue.Count > 0 )
		{
			mTriggeredEffect = mParticleQueue.Dequeue(); 
			
			if( mTriggeredEffect != null )
			{
				// orient the effect based on the pivot game object
				mTriggeredEffect.transform.parent			= transform;
				mTriggeredEffect.transform.localPosition		= Vector3.zero;
				mTriggeredEffect.transform.localRotation		= Quaternion.identity;
			
				if( mDetachOnEnter == true )
				 	mTriggeredEffect.transform.parent = (Onslaught.Instance.ActiveChapter ? Onslaught.Instance.ActiveChapter.transform : null);
				
				mTriggeredEffect.Activate(mLoop);
			}
		}
	}	
	
	private void OnTriggerExit(Collider other)
	{
		if( other is CharacterController || other == mOwnerCollider || 
			other.name == name )
		{
			return;
		}		
		
		if( mDebug == true )
		{
			Debug.Log( name + " collided with " + other.name + " on exit" );	
		}		
		
		// Trigger messages can still reach a disabled component, so this check keeps a spent kOnce
		// trigger from acting again.
		if( enabled == true )
		{
			if( mTriggeredEffect != null )
			{
				mTriggeredEffect.Deactivate(false);

				// if detach on exit is specified, detach the particle effect from us
				// the effect will return to us when it's finished playing it's effect automatically
				if( mDetachOnExit == true )
				 	mTriggeredEffect.transform.parent = (Onslaught.Instance.ActiveChapter ? Onslaught.Instance.ActiveChapter.transform : null);
				
				mTriggeredEffect = null;
			}

			if( mType == eTriggerType.kOnce )
			{
				enabled = false;
				collider.enabled = enabled;
			}
			
			if( mDeactivateGameObjectOnCollision == true )
			{
				gameObject.SetActive(false);
			}
		}
	}	
}
