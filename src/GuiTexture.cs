using System;
using UnityEngine;

using float2 = UnityEngine.Vector2;
using float4 = UnityEngine.Color;

/// <summary>
/// A GuiTexture makes it possible to paint a visual graphics on the screen.
/// </summary>
[System.Serializable]
public class GuiTexture: GuiObject
{
	/// <summary>
	/// Added to mDepth so every texture depth is shifted by one.
	/// </summary>
	private const int	mDepthOffset = 1;							// Depth offset, so we can draw GuiTextures before feedback.

	public Texture2D		mTexture;								// The texture to paint.
	public float2			mPosition = Vector2.zero;				// Screen space position of this object.
	public float2			mScale = Vector2.one;					// Screen space scale of this object.
	public int				mDepth;									// The rendering depth, this determines when this object is rendered on the screen.
	public float			mRotation;								// The rotation of this object in screen space. In Degrees.

	private float2			mLocalScale = Vector2.one;			// The local scale of this object (made available for animations).
	private float2			mLocalPosition = Vector2.zero;		// The local position of this object (made available for animations).
	private float			mLocalRotation;							// The local rotation of this object (made available for animations).
	private float4			mColor = Color.white;					// The color of this object.
	private GuiAnimation	mAnimation;								// Animation component, this object can use to play animations.
	private Rect			mRect;
	/// <summary>
	/// Returns the animation component used on this object, if any.
	/// </summary>
	public GuiAnimation GuiAnimation 
	{
		// Looked up lazily. When no component exists the lookup repeats on every access.
		get { 
			if(mAnimation == null)
			{
				mAnimation = GetComponent<GuiAnimation>();
			}
			return mAnimation;
		}
	}

	/// <summary>
	/// (Local) rotation of the texture.
	/// </summary>
	public float Rotation
	{
		get { return mRotation; }
		set { mRotation = value; }
	}

	/// <summary>
	/// (Local) rotation of this object.
	/// </summary>
	public float LocalRotation
	{
		get { return mLocalRotation; }
		set { mLocalRotation = value; }
	}

	/// <summary>
	/// (Local) scale of the texture.
	/// </summary>
	public float2 Scale
	{
		get { return mScale; }
		set { mScale = value; }
	}
	
	/// <summary>
	/// (Local) scale of this GuiObject.
	/// </summary>
	public float2 LocalScale
	{
		get { return mLocalScale; }
		set { mLocalScale = value; }
	}
	
	/// <summary>
	/// (Local) color of the texture.
	/// </summary>
	public float4 Color
	{
		get { return mColor; }
		set { mColor = value; }
	}
	
	/// <summary>
	/// (Local) position of the texture.
	/// </summary>
	public float2 Position
	{
		get { return mPosition; }
		set { mPosition = value; }
	}
	
	/// <summary>
	/// (Local) position of this GuiObject, aka offset.
	/// </summary>
	public float2 LocalPosition
	{
		get { return mLocalPosition; }
		set { mLocalPosition = value; }
	}

	// Enable the animation component, if any.
	private void OnEnable()
	{
		if(GuiAnimation)
		{
			GuiAnimation.enabled = true;
		}
	}
	
	// Disable the animation component, if any.
	private void OnDisable()
	{
		if(GuiAnimation)
		{
			GuiAnimation.enabled = false;
		}
	}

	/// <summary>
	/// Paints this GuiTexture.
	/// </summary>
	private void OnGUI()
	{
		float2 sf = LayoutManager.ScaleFactor;

		// keep the matrix, so we can reset it when we are done with the custom transform
		float4 realcolor = GUI.color;
		Matrix4x4 temp = GUI.matrix;

		// Animations write only the local offset, so the base position set by layout is kept.
		float2 pos = mPosition + mLocalPosition;
		pos = GUIUtility.GUIToScreenPoint(pos);

		// The rect uses the unscaled texture size. All scaling comes from GUI.matrix.
		mRect = new Rect(pos.x, pos.y, mTexture.width, mTexture.height);

		// Rect scaled by the layout manager, used as pivot.
		Rect screenrect = new Rect(mRect.xMin * sf.x, mRect.yMin * sf.y, mRect.width * sf.x, mRect.height * sf.y);

		// Check if scale amounts are 0, if so the final matrix is singular and cannot be inversed.
		// Which failed to set a matrix.
		if(mScale.x < float.Epsilon || mScale.y < float.Epsilon || mLocalScale.x < float.Epsilon || mLocalScale.y < float.Epsilon)
		{
			return;
		}

		// Rotation and animation rotation add, in degrees, around the scaled rect centre.
		GUIUtility.RotateAroundPivot(mRotation + mLocalRotation, screenrect.center);

		GUIUtility.ScaleAroundPivot(new Vector2(mScale.x * mLocalScale.x , mScale.y * mLocalScale.y), screenrect.center);
		GUIUtility.ScaleAroundPivot(new Vector2(sf.x, sf.y), new Vector2(0,0)); // apply layout manager scale, this needs to be scaled from 0,0

		realcolor = mColor;
		GUI.color = realcolor;

		// Sets the depth used for this draw call.
		GUI.depth = mDepthOffset + mDepth;
		GUI.DrawTexture(mRect, mTexture, ScaleMode.ScaleToFit, true);

		realcolor = Color.white;
		GUI.color = realcolor;

		GUI.matrix = temp;
	}
}
