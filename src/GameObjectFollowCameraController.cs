/*
 * Each frame, sets every selected axis of this object's position to the main camera's coordinate
 * plus the matching offset; other axes keep their value.
 */
using UnityEngine;

public class GameObjectFollowCameraController : MonoBehaviour 
{
	Transform mTransform;
	public bool mFollowAxisX;
	public bool mFollowAxisY;	
	public bool mFollowAxisZ;

		
	public Vector3 mOffset;
			
	// Use this for initialization
	void Start () 
	{
		mTransform = transform;
	}
	
	// Update is called once per frame
	void Update () 
	{
		Vector3 lPosition = mTransform.position;
		Vector3 lCameraPos = Camera.main.transform.position;
		
		// E.g. camera x 5, offset x -2 gives x 3.
		if(mFollowAxisX) lPosition.x = lCameraPos.x + mOffset.x;		
		if(mFollowAxisY) lPosition.y = lCameraPos.y + mOffset.y;		
		if(mFollowAxisZ) lPosition.z = lCameraPos.z + mOffset.z;
		
		mTransform.position = lPosition;
			
	}
}
