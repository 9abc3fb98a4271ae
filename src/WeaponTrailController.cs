using UnityEngine;
using System.Collections.Generic;

public class WeaponTrailController : MonoBehaviour
{
	private Transform mTransform;
	private Transform mParentTransform;
	private float mStartTime;
	private Material mMaterial;
	private bool mActivated = false;

	public float mLength = 0.2f;	
	public bool mIsMeshCollider = true;
	
	/// <summary>
	/// Write-only; WeaponTrailManager sets it before each Activate.
	/// </summary>
	private float mDuration = 1.0f;	
	public float Duration {
		set {
			mDuration = value;
		}
	}
	
	private Dictionary<int, Collider> mColliders = new Dictionary<int, Collider>();
	
	public bool IsMeshCollider {
		get { return mIsMeshCollider; }
	}
	
	private void Start()
	{
		mTransform = transform;		
		mMaterial = mTransform.GetComponentInChildren<Renderer>().material;

		// A mesh trail becomes its own trigger; the kinematic Rigidbody lets trigger events fire
		// without physics moving the trail.
		if (mIsMeshCollider)
		{
			MeshCollider meshCollider = mTransform.gameObject.AddComponent<MeshCollider>();
			meshCollider.sharedMesh = mTransform.gameObject.GetComponentInChildren<MeshFilter>().sharedMesh;
			meshCollider.isTrigger = true;
		
			Rigidbody body = mTransform.gameObject.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.isKinematic = true;
		}
	
		// Receives the weapon object this trail is attached to ('swords').
		SendMessageUpwards("ConnectToTopParentMessage", mTransform);

		// Position should be at 0.
		mTransform.localPosition = Vector3.zero;
		
		// Read after the message is sent, since its receiver may reparent the trail.
		mParentTransform = mTransform.parent;

		// Hide our gameobject.
		Deactivate(true);
	}
	
	private void Update()
	{
		mMaterial.SetFloat("_CurrentTime", Time.time);
		
		float currentTime = Time.time - mStartTime;
		// The trail hides once its duration plus length have passed since Activate. E.g. the
		// defaults 1.0 + 0.2 hide it 1.2 s after the start.
		if (currentTime > mDuration + mLength)
		{
			Deactivate(true);
		}
	}
	
	public void Activate()
	{
		mActivated = true;
		mStartTime = Time.time;
		
		mTransform.parent = mParentTransform;
		mTransform.localPosition = Vector3.zero;
		mTransform.localRotation = Quaternion.identity;

		mMaterial.SetFloat("_StartTime", mStartTime);
		mMaterial.SetFloat("_CurrentTime", mStartTime);
		mMaterial.SetFloat("_TrailDuration", mDuration);
		mMaterial.SetFloat("_TrailLength", mLength);

       	gameObject.SetActive(true);
       	
       	// Clear out our colliders so new hits can register.
		mColliders.Clear();
	}
    
    public void Deactivate(bool clear)
    {
    	if (mActivated)
    	{
    		// Remove the trail from the weapon so it can run its course.
    		mTransform.parent = Onslaught.Instance.ActiveChapter.gameObject.transform;
    		mActivated = false;
    	}
    
    	// Without clear the trail stays visible and detached until Update hides it.
    	if (clear)
    	{
    		gameObject.SetActive(false);
    		
    		// Restore the weapon now.
    		mTransform.parent = mParentTransform;
    	}
    }
    
    public void OnTriggerEnter(Collider collider)
    {
		// Each collider is reported once per activation; the set is emptied in Activate.
		if (mActivated && !mColliders.ContainsKey(collider.GetInstanceID()))
		{
			SendMessageUpwards("WeaponDamageMessage", collider);
			mColliders.Add(collider.GetInstanceID(), collider);
		}
    }
}
