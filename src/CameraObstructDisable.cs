using System;
using UnityEngine;

/// <summary>
/// Fades out any object that comes close to the camera
/// </summary>
public class CameraObstructDisable : MonoBehaviour
{
	private CameraFollow mCamFollow;
	
	/// <summary>
	/// Distance beyond which there's no fade
	/// </summary>
	public float mSqFarDist = 36.0f;

	/// <summary>
	/// Distance within which it's fully faded
	/// </summary>
	public float mSqNearDist = 9.0f;
	
	private bool mVisible = false;
	
	private void Start()
    {
		mCamFollow = Onslaught.Instance.GetMainCameraGO().GetComponent<CameraFollow>();
	}
	
	private void Awake()
	{
		mCamFollow = Onslaught.Instance.GetMainCameraGO().GetComponent<CameraFollow>();
	}
	
	private void Update()
	{
		// Only update object when it's visible
		if (!mVisible)
		{
			return;
		}
		
		// Despite the names, these distance limits are compared with an unsquared distance, so
		// fading begins within 36 units.
		float dist =  (mCamFollow.transform.position - gameObject.transform.position).magnitude;
		
		bool bHasShader = false;

		if (dist <= mSqFarDist)
		{
			bHasShader = true;
			
			// Alpha goes from 0 at the near limit to 1 at the far limit; a distance of 22.5 gives
			// 0.5.
			float alphaVal = (dist - mSqNearDist)/(mSqFarDist - mSqNearDist);

			alphaVal = Mathf.Clamp (alphaVal, 0, 1);
			
			// During cinematics objects stay fully opaque.
			alphaVal = CinemaManager.IsCinemaPlaying ? 1.0f : alphaVal;
			
			if (gameObject.renderer.material != null )
			{
				if (gameObject.renderer.material.HasProperty("_AlphaVal"))
				{
					gameObject.renderer.material.SetFloat ("_AlphaVal", alphaVal);
				}
				
				SetChildrensAlpha(alphaVal);
			}
		}
		
		//! check that _AlphaVal is present to prevent NullRefExceptions
		if (bHasShader == false && gameObject.renderer.material.HasProperty("_AlphaVal"))
		{
			// If we are modifying the alpha val, increment it
			float alphaVal = gameObject.renderer.material.GetFloat("_AlphaVal");
			
			// Fade back into reality
			if (alphaVal < 1.0f)
			{
				// Away from the camera the alpha rises 0.1 per frame and may end slightly above 1.
				alphaVal += 0.1f;
				
				gameObject.renderer.material.SetFloat("_AlphaVal", alphaVal);
				
				// If we are doing this, cut off child objects visibility as they get visible
				// when the parent is
				SetChildrensAlpha (alphaVal);
			}
		}
	}
	
	// set the visible flag to true
	private void OnBecameVisible()
	{
		mVisible = true;
	}
	
	// set the visible flag to false
	private void OnBecameInvisible()
	{
		mVisible = false;
	}
	
	/// <summary>
	/// Sets children's alpha.
	/// </summary>
	/// <param name="alpha">
	/// Alpha val for the shader <see cref="System.Single"/>
	/// </param>
	private void SetChildrensAlpha (float alpha)
	{
		// Only direct children are set; deeper descendants are left alone.
		int childCount = gameObject.transform.childCount;
		
		// Loop through all the children and switch their alpha
		for (int i = 0; i < childCount; i++)
		{
			// Get the component
			Transform child = gameObject.transform.GetChild(i);
			
			GameObject go = child.gameObject;
			
			if (go != null && go.renderer != null && go.renderer.material != null && go.renderer.material.HasProperty("_AlphaVal"))
			{
				go.renderer.material.SetFloat("_AlphaVal", alpha);
			}
		}
	}
	
	/// <summary>
	/// Tests the childrens tags.
	/// </summary>
	/// <param name="tag">
	/// Tag to compare with <see cref="System.String"/>
	/// </param>
	/// <returns>
	/// True if the tag is present in the children, false otherwise <see cref="System.Boolean"/>
	/// </returns>
	private bool TestChildrensTags (String tag) 
	{
		int childCount = gameObject.transform.childCount;
		
		// Loop through all the children
		for (int i = 0; i < childCount; i++)
		{
			// Get the component
			Transform child = gameObject.transform.GetChild(i);
			
			GameObject go = child.gameObject;
			
			if (go != null && go.collider != null && go.collider.tag.CompareTo(tag) == 0)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Tests if the transform is one of the children.
	/// </summary>
	/// <param name="transform">
	/// Transform to compare against <see cref="Transform"/>
	/// </param>
	/// <returns>
	/// True if it is one of the objects, false overwise
	/// </returns>
	private bool TestChildrensTransforms (Transform transform)
	{
		int childCount = gameObject.transform.childCount;
		
		// Loop through all the children
		for (int i = 0; i < childCount; i++)
		{
			// Get the component
			Transform child = gameObject.transform.GetChild(i);
			
			if (child == transform)
			{
				return true;
			}
		}
		
		return false;
	}
}
