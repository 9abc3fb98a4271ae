using UnityEngine;

/// <summary>
/// Copies another transform's local rotation each frame, then turns about local up by offsetX
/// degrees.
/// </summary>
public class RotationConstraint : MonoBehaviour {

	public Transform ObjectTransform;
	public float offsetX;

	// Use this for initialization
	void Start () {
		//If there is not set transform, then use the camera (kind of broken for now)
		if(!ObjectTransform)
			ObjectTransform = Camera.mainCamera.transform;
	}
	
	// Update is called once per frame
	void Update () {

		gameObject.transform.localRotation = ObjectTransform.localRotation;
		gameObject.transform.RotateAroundLocal(Vector3.up, offsetX);
					
	}
}
