using System;
using System.Timers ;
using UnityEngine;

/// <summary>
/// This class hold common variables and constants
/// </summary>
public class Onslaught
{
	#region Members
	/// <summary>
	/// the major and minor, ususally 16:9 resolution
	/// </summary>
	public const float	mkNativeResWidth = 1366.0f;
	public const float	mkNativeResHeight = 768.0f;
	public const float	mkNativeGUIWidth = 1366.0f;
    public const float	mkNativeGUIHeight = 768.0f;
	#endregion

	/// <summary>
	/// Filled only by UpdateDimensions; zero until it has run.
	/// </summary>
	public static float mRenderWidth;										// width of rendering area
	public static float mRenderHeight;										// height of rendering area

	/// <summary>
	/// Cached only once found; while no "Onslaught" object exists, every Instance read searches the
	/// scene again.
	/// </summary>
	static onslaughtMain	main = null;
	
	/// <summary>
	/// Returns null when no object named "Onslaught" with an onslaughtMain component is in the
	/// scene.
	/// </summary>
	public static onslaughtMain		Instance													// singleton
	{
		get
		{
			if(main == null)
			{
				GameObject	go = GameObject.Find("Onslaught");
				if(go != null)
					main = go.GetComponent<onslaughtMain>();
			}						
			return	main;
		}
	}
	
	/// <summary>
	/// max rendering height, if device resolution is larger than this, scale the resolution down
	/// </summary>
	public static float mkMaxRenderHeight = 720.0f;							

	/// <summary>
	/// max rendering width, if device resolution is larger than this, scale the resolution down
	/// </summary>
	public static float mkMaxRenderWidth = 1280.0f; 						

	public static float mGUIWidth = 1366.0f;										// width of GUI rendering area							
	public static float mGUIHeight = 768.0f;									// height of GUI rendering area
	public static bool  mbLimitWidth = false; 									// do we want to cap render pipeline width
	public static bool  mbLimitHeight = true; 									// do we want to cap render pipeline height

	public static Matrix4x4		mGUIMatrix;										// matrix for GUI scaling
	public static Matrix4x4		mGUIMatrixInverse;								// inverse mtx

	public static float	overscanCompenstation;									// overscan compensation 0.0=no compensation 0.25=25% compensation	

	/// <summary>
	/// Example, 1920x1080 (ratio 1.7778, just under native 1.7786): GUI 1920x1079.5; render width
	/// 1366 gives height 768.4, capped to 720, so render is 1280x720.
	/// </summary>
	public static void UpdateDimensions()										// update rendering dimensions if needed
	{
		Debug.Log("Device resolution: " + Screen.width + " x " + Screen.height);

		float	device_ratio = (float)Screen.width / (float)Screen.height;		// device resolution ratio
		float	native_ratio = mkNativeResWidth / mkNativeResHeight;			// constant resolution ratio
		

		// Example, 2400x1080 (ratio 2.222): GUI 1920.9x1080; render height 768 capped to 720,
		// width 720 * 2.222 = 1600.
		if(device_ratio > native_ratio)											// wider than native ratio, cap gui by height
		{
			mGUIWidth = (float)Screen.height * native_ratio;
			mGUIHeight = (float)Screen.height;

			if(mkNativeResHeight > Screen.height)							// height limit
				mRenderHeight = (float)Screen.height;
			else															// constant
			    mRenderHeight = mkNativeResHeight;

			if(mbLimitHeight)												// do we want to cap height
			{
				if(mRenderHeight > mkMaxRenderHeight)						// cap ren height to max
					mRenderHeight = mkMaxRenderHeight;
			}

			// Width follows the device ratio, so render pixels stay square on screen.
			mRenderWidth = mRenderHeight * device_ratio;					// set ren width

			if(mbLimitWidth)												// do we want to cap width
			{
				if(mRenderWidth > mkMaxRenderWidth)							// cap ren width if possible
				{
					mRenderWidth = mkMaxRenderWidth;
					mRenderHeight = mRenderWidth / device_ratio;
				}
			}
		}
		else																	// not wider than native ratio, cap gui by width
		{
			mGUIWidth = (float)Screen.width;
			mGUIHeight = (float)Screen.width / native_ratio;
			if(mkNativeResWidth > Screen.width)							// width limit
				mRenderWidth = (float)Screen.width;
			else															// constant
			    mRenderWidth = mkNativeResWidth;

			if(mbLimitWidth)												// do we want to cap width
			{
				if(mRenderWidth > mkMaxRenderWidth)							// cap ren width to max
					mRenderWidth = mkMaxRenderWidth;
			}


			mRenderHeight = mRenderWidth / device_ratio;					// set ren height

			if(mbLimitHeight)												// do we want to cap height
			{
				if(mRenderHeight > mkMaxRenderHeight)						// cap ren height if possible
				{
					mRenderHeight = mkMaxRenderHeight;
					mRenderWidth = mRenderHeight * device_ratio;
				}
			}
		}
		
		Debug.Log("Render Resolution: " + mRenderWidth + " x " + mRenderHeight);	// spit out render resolution
		Debug.Log("GUI Resolution: " + mGUIWidth + " x " + mGUIHeight);				// gui res

		// precalculate the GUI matrix for GUI scaling
		mGUIMatrix = Matrix4x4.TRS(new Vector3((Screen.width - (1.0f - 2.0f * overscanCompenstation) * mGUIWidth) / 2.0f,
												(Screen.height - (1.0f - 2.0f * overscanCompenstation) * mGUIHeight) / 2.0f, 
												0),
										   Quaternion.identity, 
										   new Vector3((1.0f - 2.0f * overscanCompenstation) * mGUIWidth / mkNativeResWidth,
														(1.0f - 2.0f * overscanCompenstation) * mGUIHeight / mkNativeResHeight,
														1));
		// Kept so screen positions can be mapped back into native GUI units.
		mGUIMatrixInverse = mGUIMatrix.inverse;
	}
}
/// <summary>
/// Hold information about the chapter like asset bundle etc
/// </summary>
public class Chapter
{
	#region Members
	public AssetBundle	mBundle;						// bundle the chapter is in
	public	string		mName;							// chapter name
	public	string		mDisplayName;					// display name for chapter, shows up in the map select menu
	#endregion
	
	#region Interface
	/// <summary>
	/// Two chapters are equal when their mName matches, case-sensitively; mBundle and mDisplayName
	/// are ignored.
	/// </summary>
	public override bool Equals(System.Object obj)
	{
		if(obj == null)
		{
			return false;
		}
		
		Chapter p = obj as Chapter;
		if(p == null)
		{
			return false;
		}
		
		return string.Compare(mName, p.mName) == 0;
	}
	
	/// <summary>
	/// mName must be non-null before a chapter is hashed or used as a key.
	/// </summary>
	public override int GetHashCode()
	{
		return mName.GetHashCode();
	}
	#endregion
}
