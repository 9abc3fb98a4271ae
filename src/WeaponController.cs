using UnityEngine;

// Attachs to an enemy's weapon and serves to activate collisions and inform the enemy of player hits.
public class WeaponController : MonoBehaviour 
{	
	public bool mIsCritical = false;
	
	public Transform mOwnerTransform;
	public string mAttachPointName;
	
	public bool mDebug = false;
	
	protected bool mDamageActive = false;
	
	protected Collider mCollider;
	
	// Enables/disables the collider so that it causes damage.
	public bool DamageActive
	{
		// Enabling flushes every hit recorded for this owner, so each new swing can hit a collider
		// again. Keys are the owner's instance id, so each owner keeps its own record.
		set {
			mDamageActive = value;
			mCollider.enabled = value;
			
			// Flush out stale entries.
			if ( true == value ) {
			    WeaponCollisionManager.ClearHits( mOwnerTransform.GetInstanceID() );
			}
		} get {
			return mDamageActive;
		}
	}
	
	// Subclasses should override this method instead of Start().
	protected virtual void OnStart() {}
	
	private void Start() 
	{
		// Weapons should be children of their owners.
		if (mAttachPointName != string.Empty)
		{
			Transform attachPoint = FindChild(mOwnerTransform, mAttachPointName);
			if (attachPoint)
			{
				transform.parent = attachPoint;
				transform.localPosition = Vector3.zero;
				transform.localRotation = Quaternion.identity;
			}
			else 
			{
				Debug.LogError("Attach point with name " + mAttachPointName + " not found under transform " + mOwnerTransform.ToString());
			}
		}
		else
		{
			transform.parent = mOwnerTransform;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		}

		mCollider = gameObject.GetComponent<Collider>();
		// The collider starts disabled; only DamageActive turns it on.
		mCollider.enabled = false;
		
		OnStart();
	}
	
	// Subclasses should override this method instead of Update().
	protected virtual void OnUpdate() {}
	
	private void Update() 
	{		
		OnUpdate();
	}
	
	// Called when a collider enters the weapon's collider.
	public void OnTriggerEnter(Collider collider)
	{
		// CharacterController colliders are ignored in all three trigger callbacks.
		if ( collider is CharacterController ) return;
		
		if ( mDebug ) {
			Debug.Log ("Weapon collided with: " + collider.name );
		}

		// Only send out hit messages if the weapon is active and hasn't already hit a collider.
		if ( mDamageActive && !WeaponCollisionManager.IsHitRegistered( mOwnerTransform.GetInstanceID(), collider.GetInstanceID() ) ) 
		{
			WeaponCollisionManager.RegisterHit( mOwnerTransform.GetInstanceID(), collider.GetInstanceID() );
			// This message will get captured by an enemy listening for messages from their weapon.
			SendMessageUpwards( "WeaponDamageMessage", collider );
		}
	}
	
	public void OnTriggerStay(Collider collider)
	{
		if ( collider is CharacterController ) return;
		
		if ( mDebug ) {
			Debug.Log ("Weapon collided with: " + collider.name );
		}

		// Only send out hit messages if the weapon is active and hasn't already hit a collider.
		if ( mDamageActive && !WeaponCollisionManager.IsHitRegistered( mOwnerTransform.GetInstanceID(), collider.GetInstanceID() ) ) 
		{
			WeaponCollisionManager.RegisterHit( mOwnerTransform.GetInstanceID(), collider.GetInstanceID() );
			// This message will get captured by an enemy listening for messages from their weapon.
			SendMessageUpwards( "WeaponDamageMessage", collider );
		}
	}

	public void OnTriggerExit(Collider collider)
	{
		if ( collider is CharacterController ) return;
		
		if ( mDebug ) {
			Debug.Log ("Weapon collided with: " + collider.name );
		}

		// Only send out hit messages if the weapon is active and hasn't already hit a collider.
		if ( mDamageActive && !WeaponCollisionManager.IsHitRegistered( mOwnerTransform.GetInstanceID(), collider.GetInstanceID() ) ) 
		{
			// This message will get captured by an enemy listening for messages from their weapon.
			SendMessageUpwards( "WeaponDamageMessage", collider );
		}
	}
	
	// Searches the root's hierarchy for any children that match the given attach point name.
	private Transform FindChild(Transform root, string pointName)
	{
	    // The search includes root itself and returns the first name match in hierarchy order;
	    // inactive children are not searched.
	    Transform[] transforms = root.GetComponentsInChildren<Transform>();

		foreach (Transform childTransform in transforms) {
		    if (childTransform.name.CompareTo(pointName) == 0) {
		        return childTransform.transform;
		    }
		}
		return null;
	}
	
	// Called when a weapon is destroyed so we can clear out collision data.
	private void OnDestroy()
	{
		// Drops the hit records of this weapon's owner.
		WeaponCollisionManager.Remove( mOwnerTransform.GetInstanceID() );
	}
}
