using UnityEngine;

[RequireComponent(typeof(Camera))]
public class RenderTextureCamera : MonoBehaviour {

	public RenderTextureFormat mRenderTextureFormat;
	
	private Camera mRenderCamera;
	
	public float mRenderTextureBasedOnScreenSizeScale = 0.5f;
	
	public int mRenderTextureDepth = 24;
	// Use this for initialization
	void Start () {
			mRenderCamera = GetComponent<Camera>();
		
			if(mRenderCamera.targetTexture == null)
			{
				Debug.LogError("Render texture cannot be null!");
				return ;
			}
		//We can set up the render texture configuration at the begining.
		//But Global shaders will be created and banded after the level was loaded.
			mRenderCamera.targetTexture.Release();
			mRenderCamera.targetTexture.format = mRenderTextureFormat;
			// Sized from a fixed 1366x768 base and not from the real screen; at scale 0.5 this
			// gives 683x384.
			mRenderCamera.targetTexture.width = (int)(1366 * mRenderTextureBasedOnScreenSizeScale) ;
			mRenderCamera.targetTexture.height = (int)(768 * mRenderTextureBasedOnScreenSizeScale);
			mRenderCamera.targetTexture.depth = mRenderTextureDepth;
			mRenderCamera.targetTexture.Create();
		
		    mRenderCamera = GetComponent<Camera>();
		    mRenderCamera.fieldOfView = Camera.main.fieldOfView;
		    mRenderCamera.farClipPlane = Camera.main.farClipPlane;
		    mRenderCamera.nearClipPlane = Camera.main.nearClipPlane;
	}
	
	/// <summary>
	/// Copies the main camera's view just before each render, so the texture shows the same
	/// framing.
	/// </summary>
	private void OnPreRender()
	{
		mRenderCamera.fieldOfView = Camera.main.fieldOfView;
		mRenderCamera.transform.position = Camera.main.transform.position;
		mRenderCamera.transform.rotation = Camera.main.transform.rotation;
	}
}
