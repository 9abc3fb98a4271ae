using UnityEngine;

using float2 = UnityEngine.Vector2;
using float4 = UnityEngine.Color;

/// <summary>
/// This object makes it possible to place interactive buttons on the screen.
/// Uses Unity GUI, so should not be used anywhere else than in the OnGui callback.
/// </summary>
public class GuiButton : GuiObject
{
	public delegate void onButtonPressedCallbackFn();
	public onButtonPressedCallbackFn		OnButtonPressed;

	public Texture2D			mTexture;							// Texture used for this button.
	public float2				mScreenPosition;					// Position of this button on the screen.

	private float				mRotation;
	private Rect				mRect;

	private float				mOpacity = 1.0f;					// Button's opacity.
	private float				mScale = 1.0f;						// Scale of the button.
	private float4				mColor = Color.white;
	private float2				mPosition = Vector2.zero;			// In screen space.

	/// <summary>
	/// Button opacity.
	/// </summary>
	public float Opacity
	{
		get { return mOpacity; }
		set { mOpacity = value; }
	}

	/// <summary>
	/// Button rotation.
	/// </summary>
	public float Rotation
	{
		get { return mRotation; }
		set { mRotation = value; }
	}

	/// <summary>
	/// Button scale.
	/// </summary>
	public float Scale
	{
		get { return mScale; }
		set { mScale = value; }
	}

	/// <summary>
	/// Button color.
	/// </summary>
	public float4 Color
	{
		get { return mColor; }
		set { mColor = value; }
	}
	
	/// <summary>
	/// Button position.
	/// </summary>
	public float2 Position
	{
		get { return mPosition; }
		set { 
			mPosition = value; 
			// The rect is centred on the position and sized to the texture. For example, a 64x32
			// texture at (100,50) gives (68,34,64,32). mTexture must be assigned before any
			// Position set, including the one in Reset.
			mRect = new Rect(mPosition.x - mTexture.width * 0.5f, mPosition.y - mTexture.height * 0.5f, mTexture.width, mTexture.height);
		}
	}
	
	// Reset some variables
	private void Reset()
	{
		Position = Vector2.zero;
	}
	
	// Reset variables when enabling.
	public void OnEnable()
	{
		Reset();
	}
	
	//  Reset variables on awake.
	public void Awake()
	{
		Reset();
	}
	
	/// <summary>
	/// Draws the button.
	/// </summary>
	public void OnGUI()
	{
		float2 sf = LayoutManager.ScaleFactor;

		// keep the matrix, so we can reset it when we are done with the custom transform
		float4 realcolor = GUI.color;
		Matrix4x4 temp = GUI.matrix;
		
		// The matrix is already rotated here, so the zero-scale exit below restores it before
		// returning.
		GUIUtility.RotateAroundPivot(mRotation, mRect.center);

		// Check for 0 scale, othwerwise we would divide by zero.
		if(mScale < float.Epsilon)
		{
			GUI.matrix = temp;
			return;
		}

		// The button scale is applied around its centre and is
		// combined with the layout scale.
		GUIUtility.ScaleAroundPivot(new Vector2(mScale * sf.x, mScale * sf.y), mRect.center);

		realcolor = mColor;
		// Opacity replaces the colour's own alpha.
		realcolor.a = mOpacity;
		GUI.color = realcolor;

		// If button is pressed and callback not null, call on button pressed.
		if(GUI.Button(mRect, mTexture, GUIStyle.none))
		{
			if(OnButtonPressed != null)
			{
				OnButtonPressed();
			}
		}

		realcolor = Color.white;
		GUI.color = realcolor;

		// Restores the saved matrix so later GUI calls are not rotated or scaled.
		GUI.matrix = temp;
	}
}
