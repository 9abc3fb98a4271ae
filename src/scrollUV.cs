using UnityEngine;

public class scrollUV : MonoBehaviour 
{
	public float USpeed = 0.5f;
	public float VSpeed = 0.5f;
	
	// Use this for initialization
	void Start() 
	{
	}
	
	void OnEnable()
	{
		// Accessing renderer.material gives this renderer its own material copy, so the offset
		// does not touch shared materials.
		renderer.material.mainTextureOffset = new Vector2(0, 0);
	}
	
	// Update is called once per frame
	void Update() 
	{
		float lDeltaU = Time.deltaTime * USpeed;
		float lDeltaV = Time.deltaTime * VSpeed;
		
		// Example: at 0.5 per second the texture scrolls one full tile every 2 s; the offset grows
		// without bound until the next enable.
		renderer.material.mainTextureOffset += new Vector2(lDeltaU, lDeltaV); 
	}
}
