/*
 * Makes a pickup that idles until Activate arms it, either at once or after a delay. Once the
 * Player-tagged object comes within grab range, the pickup steps toward the player for one frame,
 * sends PickupInventory with its item, and deactivates itself. Sparkle switches the child particle
 * emitters on or off. A checkpoint save copies the state and transform into a private struct. A
 * restore writes them back and re-enables the object unless the state is kCollect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InventoryObject : MonoBehaviour, ICheckPointSupport {
	
	protected Vector3 mVelocity = new Vector3(0,0,0);
	protected float mkMaxSpeed = 1f;
	protected float mkMaxForce = .5f;
	protected float mkMaxArriveRadius = 6f;
	protected float mBounceSpeed = 4f;
	/// <summary>
	/// Compared against squared distance, which avoids a square root; 9 gives a 3-unit radius.
	/// </summary>
	public float mGrabDistanceSqrd = 9f;
	
	public InventoryManager.Item item;
	
	
	private GameObject mPlayerGo;
	/// <summary>
	/// Defaults to kRest, the enum's first value, so Update ignores the player until Activate sets
	/// kActive.
	/// </summary>
	protected eState mState;
	
	public bool mSparkle;
	private ParticleEmitter[] mSparkles;

	// Use this for initialization
	void Start () {
		// Looked up only here, and Update dereferences it every frame, so a Player-tagged object
		// must exist when Start runs.
		mPlayerGo = GameObject.FindGameObjectWithTag("Player");
		mSparkles = gameObject.GetComponentsInChildren< ParticleEmitter >();
		mVelocity.y = .002f;
		if (mSparkle) {
			Sparkle(true);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		if (mState == eState.kActive && (mPlayerGo.transform.position - transform.position).sqrMagnitude < mGrabDistanceSqrd) {
			mState = eState.kCollect;
		}
		
		if (mState == eState.kCollect) {
			float mDistanceSqrToPlayer = (mPlayerGo.transform.position - transform.position).sqrMagnitude;
			Vector3 targetPosition = mPlayerGo.transform.position;

			mVelocity += SeekPosition(targetPosition, false);
			mVelocity = Vector3.ClampMagnitude(mVelocity, mkMaxSpeed);
			transform.position += mVelocity * Time.timeScale;
			
			// Synchronous:
			mPlayerGo.SendMessage("PickupInventory", item);
			// The move above is applied only once, because the object is deactivated in the same
			// frame. mState stays kCollect, so a restore keeps the object hidden unless the saved
			// checkpoint holds an earlier state.
			gameObject.SetActive(false);
		}
	}
	
	private Vector3 SeekPosition(Vector3 target, bool bSlowdown)
	{
		Vector3 velocity = new Vector3(0,0,0);
		Vector3 desiredVelocity = target - transform.position;
		float mag = desiredVelocity.magnitude;
		if (mag > 0)
		{
			float speed = mkMaxSpeed;
			desiredVelocity = desiredVelocity.normalized;
			if (bSlowdown && mag < mkMaxArriveRadius)
			{
				speed = mkMaxSpeed * (mag / mkMaxArriveRadius);
				desiredVelocity *= speed;
			}
			
			desiredVelocity *= speed;
			
			// Steering is the desired velocity minus the current one, capped at mkMaxForce. From
			// near rest with the target 10 units away, the desired velocity is a unit vector times
			// 1, so the step is clamped to length 0.5.
			velocity = desiredVelocity - mVelocity;
			velocity = Vector3.ClampMagnitude(velocity, mkMaxForce);
		}
		return velocity;
	}
	
	/// <summary>
	/// Enable or disable sparkle (for particle effects like "Twinkle")
	/// </summary>
	/// <param name='activate'>
	/// Activate.
	/// </param>
	public void Sparkle (bool activate) {
		if (mSparkles != null){
			foreach (ParticleEmitter sparkle in mSparkles) {
				sparkle.emit = activate;
			}
		}
	}
	
	//called at demand from the player when items drop out of the sky
	//this should be ok if they are already active
	public void Activate (float pickupInventoryDelay = 0.0f){
		Sparkle(true);
		if(pickupInventoryDelay > 0.0f){
			// The coroutine is started by name. mState stays unchanged until the wait ends, so a
			// delayed drop cannot be grabbed before then.
			StartCoroutine("WaitAndActivate", pickupInventoryDelay);
		}else{
			mState = eState.kActive;
		}
	}
	
	IEnumerator WaitAndActivate (float pickupInventoryDelay){
		yield return new WaitForSeconds(pickupInventoryDelay);
		mState = eState.kActive;
	}
	
	void AvoidTerrain () {
		if (transform.position.y < .2f) {
			transform.position = new Vector3(transform.position.x, .2f, transform.position.z);
			mVelocity.y = -Mathf.Abs(mVelocity.y);
		}
	}
	
	private struct CheckPointData {
		public InventoryObject.eState mState;
		public bool mSaved;
		public Vector3 mPosition;
		public Quaternion mRotation;
	}
	
	private CheckPointData mCheckPointData;
	
	public void OnCheckPointRestore ()
	{
		if(mCheckPointData.mSaved){
			mState = mCheckPointData.mState;
			transform.position = mCheckPointData.mPosition;
			transform.rotation = mCheckPointData.mRotation;
		}
		//return to checkpoint unless already collected
		if(mState != eState.kCollect){
			gameObject.SetActive(true);
		}else if (mSparkle) {
			Sparkle(true);
		}
	}
	
	public void OnCheckPointSave ()
	{
		mCheckPointData.mSaved = true;
		mCheckPointData.mState = mState;
		mCheckPointData.mPosition = transform.position;
		mCheckPointData.mRotation = transform.rotation;
	}
	
	public enum eState
	{
	   kRest,
	   kActive,
	   kCollect
	}
}
