/*
 * Shows a paged help viewer whose background is one of four help screen textures, using a gamepad
 * variant of each when gamepad input is on. Button polling in Update sends every input through
 * OnControlPressed. That method moves the page index within bounds or, on back, fires the end
 * callback once and disables the screen. A caller must assign mOnEndListener before enabling:
 * OnEnable disables the screen when it is missing, and the callback is cleared after use, so each
 * opening needs it set again.
 */
using UnityEngine;

public class onslaughtHelpGUI : OnslaughtBaseGUI 
{
	public delegate void OnEndCallBack();
	public OnEndCallBack mOnEndListener = null;
	
	private enum eControlIds
	{
		kStart,
		kPrev,
		kNext,
		kBack,
		kEnd,
	}
	
	private string[] mHelpTextureNames = 
	{
		"HelpScreen1",
		"HelpScreen2",
		"HelpScreen3",
		"HelpScreen4",
	};
	
	private GUIStyle mRightArrowStyle;
	private GUIStyle mLeftArrowStyle;
	private int mCurrentIndex;
	/// <summary>
	/// -1 means no page texture is loaded, so the next LoadHelpScreenTexture call always loads.
	/// </summary>
	private int mCurrentLoadedTextureIndex = -1;

	protected override void Start ()
	{
		base.Start();
		mBackgroundMusic = null;
		mSelectedControlIndex = (int)eControlIds.kNext;
		
		mRightArrowStyle = mFrontEndSkin.GetStyle("Right Arrow");
		mLeftArrowStyle = mFrontEndSkin.GetStyle("Left Arrow");
		
	    mControlRects = new Rect[(int)eControlIds.kEnd];
		
		// Both arrows sit at mid-height of a 768-high layout, raised 20 pixels; Prev is at x 10
		// and Next at x 1257.
		mControlRects[(int)eControlIds.kPrev] = new Rect(10, (768-mLeftArrowStyle.normal.background.height)/2 - 20, 
		                                                mLeftArrowStyle.normal.background.width, 
		                                                mLeftArrowStyle.normal.background.height); 
		mControlRects[(int)eControlIds.kNext] = new Rect(1257, (768-mLeftArrowStyle.normal.background.height)/2 - 20, 
		                                                mRightArrowStyle.normal.background.width,
		                                                mRightArrowStyle.normal.background.height);
	}

	protected override void OnEnable()
	{
		// Both are cleared before the base enable logic runs; the page textures are loaded by this
		// class instead.
		mBackgroundTextureName = null;
		mBackgroundMusicName = null;
		
		base.OnEnable();
		
		mSelectedControlIndex = (int)eControlIds.kNext;
		
		mCurrentIndex = 0;
		mCurrentLoadedTextureIndex = -1;
		LoadHelpScreenTexture(mCurrentIndex);
		
		if(mOnEndListener == null)
		{
			Debug.LogError("OnEndListener is required!");
			enabled = false;
		}
	}
	
	protected override void Update()
	{
		base.Update();
        
        // Select activates whichever control is selected, starting as kNext on enable, so by
        // default it moves to the next page.
        if (IsButtonPressed(OnslaughtBaseGUI.eButtons.kSelect))
        {
            OnControlPressed(mSelectedControlIndex);
        }
        else if (IsButtonPressed(OnslaughtBaseGUI.eButtons.kBack))
        {
            OnControlPressed((int)eControlIds.kBack);
        }
        else if (IsButtonPressed(OnslaughtBaseGUI.eButtons.kLeft))
        {
            OnControlPressed((int)eControlIds.kPrev);
        }
        else if (IsButtonPressed(OnslaughtBaseGUI.eButtons.kRight))
        {
            OnControlPressed((int)eControlIds.kNext);
        }
	}
	
	protected override void OnControlPressed (int ctrlId)
	{
		eControlIds ctrl_id = (eControlIds)ctrlId;
		switch(ctrl_id)
		{
			case eControlIds.kPrev:
			{
				// Paging stops at the ends rather than wrapping: Prev on page 0 stays at 0, and
				// Next on page 3 stays at 3. The reload that follows is then skipped because that
				// page is already loaded.
				mCurrentIndex = ((mCurrentIndex-1) >= 0) ? mCurrentIndex-1 : mCurrentIndex;
				LoadHelpScreenTexture(mCurrentIndex);
				break;
			}
			case eControlIds.kNext:
			{
				mCurrentIndex = ((mCurrentIndex+1) < mHelpTextureNames.Length) ? mCurrentIndex+1 : mCurrentIndex;
				LoadHelpScreenTexture(mCurrentIndex);
				break;
			}
			case eControlIds.kBack:
			{
				// The listener is cleared after the call so it can't fire twice; a second back
				// press only disables the screen again.
				if(mOnEndListener != null)
				{
					mOnEndListener();
					mOnEndListener = null;
				}
				enabled = false;
				break;
			}
		}
	}
	
	private void LoadHelpScreenTexture(int index)
	{
		// Skips work when the requested page is already loaded or out of range.
		if(mCurrentLoadedTextureIndex != index && index < mHelpTextureNames.Length)
		{
			string help_screen_name = mHelpTextureNames[index];
			if(Onslaught.Instance.Options.UseGamepad)
				help_screen_name += "_Gamepad";
			
			// The previous page's texture is released before its replacement is loaded.
			if(mBackgroundTexture)
				Resources.UnloadAsset(mBackgroundTexture);
			
			mBackgroundTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>(help_screen_name);
			// If the gamepad variant, e.g. HelpScreen2_Gamepad, can't be found, the plain page
			// texture is used.
			if(mBackgroundTexture == null)
			{
				// Load the default non-gamepad texture
				mBackgroundTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>(mHelpTextureNames[index]);
			}
			mCurrentLoadedTextureIndex = index;
		}
	}
	
	protected override void OnGUI()
	{
		base.OnGUI();
		
		// Draw Next/Prev markers
		if(mCurrentIndex > 0)
		{
			// Arrows appear only where another page exists. With a gamepad they are drawn as plain
			// boxes, otherwise as buttons.
			if(Onslaught.Instance.Options.UseGamepad)
			{
				GUI.Box(mControlRects[(int)eControlIds.kPrev], string.Empty, mLeftArrowStyle);
			}
			else
			{
				GUI.Button(mControlRects[(int)eControlIds.kPrev], string.Empty, mLeftArrowStyle);
			}
		}
		
		if(mCurrentIndex < (mHelpTextureNames.Length-1))
		{
			if(Onslaught.Instance.Options.UseGamepad)
			{
				GUI.Box(mControlRects[(int)eControlIds.kNext], string.Empty, mRightArrowStyle);
			}
			else
			{
				GUI.Button(mControlRects[(int)eControlIds.kNext], string.Empty, mRightArrowStyle);
			}
		}
	}
}
