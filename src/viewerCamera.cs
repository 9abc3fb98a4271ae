/*
 * Turns the camera every frame to face its parent's position.
 */
using UnityEngine;

public class viewerCamera : MonoBehaviour {
	
	private Transform mTransform;
	private Transform mParent;

	void Awake() {
		mTransform = transform;
		mParent = transform.parent;
	}
	
	void Update() {
        mTransform.LookAt(mParent);
	}
}
