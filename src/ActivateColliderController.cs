/*
 * Counts seconds since the component was enabled and keeps this GameObject's collider on only
 * while that time is between mStartTime and mStopTime.
 */
using UnityEngine;

public class ActivateColliderController : MonoBehaviour {
	public float mStartTime;
	public float mStopTime;	
	float mTimeLapsed;
	// Update is called once per frame
	void Update () {
		mTimeLapsed+=Time.deltaTime;
		if(collider.enabled==false){
			if(mTimeLapsed>=mStartTime&&mTimeLapsed<=mStopTime)
				collider.enabled=true;
		}else{
			if(mTimeLapsed>=mStopTime)
				collider.enabled=false;
		}
	}

	void OnEnable(){
		mTimeLapsed=0;
		if(collider==null){
			Debug.Log("Collider not found in this gameobject! Disabling...");
			enabled=false;
			return;
		}
		// Starts off, so Update turns it on only inside the window.
		collider.enabled=false;
	}
}
