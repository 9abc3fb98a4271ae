using UnityEngine;

public class OnslaughtBaseGUI : MonoBehaviour
{
	/// <summary>
	/// Seconds between repeated selection steps while a stick or key is held.
	/// </summary>
	protected const float mkMaxSelectionTime = 0.300f;
	
	//////////////////////////////////
	// Sound Stuff
	//////////////////////////////////
	private static class SoundEffectBags
	{
		public static string[] Select = new string[]{"sfx_uimove_1", "sfx_uimove_2", "sfx_uimove_3"};
	};
	//////////////////////////////////
	
	// back buttons... there ain't nothin else
	private const float mBackX = 8f;
	private const float mBackY = 687f;
	
	// the background texture that will be displayed for this page
	protected Texture mBackgroundTexture;
	protected string mBackgroundTextureName;
	protected GUISkin mFrontEndSkin;
	protected onslaughtMain em;
	
	// the background music being played for this page. if null, no music is updated
	protected string mBackgroundMusicName = null;
	protected AudioClip mBackgroundMusic;
	
	// atm this is all the buttons... this guarantees the navigation is always the same everywhere
	protected int mSelectedControlIndex = 0;	// currently selected index
	protected Rect[] mControlRects;				// rect array that has the length of the number of buttons
	protected string[] mControlNames;			// arbitrary names for each of the controls in the ctrlRects array
	
	// time from starting a rollover to the point of actually changing selection
	protected float mSelectionTimer = mkMaxSelectionTime;
	
	// if the background should be cleared to black before drawing
	protected bool mClearBackground = true;
	
	// if the background should be rendered
	protected bool mShowBackground = true;
	
	// show backbutton?
	protected bool mShowBackButton = true;
	
	// any connected gamepads?
	protected bool mWaitForGamepad = true;
	private GUIStyle mBackButton;
	private Rect mBackRect;
	private bool mBackSelected;
	private float mGamepadTextX;
	private Texture2D mGamepadReconnectTexture;
	private Rect mGamepadReconnectRect;
	
	//////////////////////////////////
	// Buttons
	//////////////////////////////////
	protected enum eButtons
	{
		kSelect = 0,
		kBack,
		kUp,
		kDown,
		kLeft,
		kRight,
		kLeftTrigger,
		kRightTrigger,
		kNumButtons
	};	
	
	/// <summary>
	/// Per-frame pressed flags, indexed by eButtons and cleared at the start of each ProcessInput.
	/// </summary>
	bool[] mButtonsState = new bool[(int)eButtons.kNumButtons];
	//////////////////////////////////
	
	// for thumbstick: since thumbsticks return a value between 0.1 and -0.1, we'll have
	// to knowo to stop the input so it doesn't rapid-fire-change selection
	private bool mButtonPressed = false;

	// handling time for buttons
	private float mCurrentRealTime = 0.0f;
	
	// axis-related variables
	private bool mHorizontalAxisTriggered = false;
	private bool mVerticalAxisTriggered = false;
	private bool mIsConceptArtPage;
	
	public onslaughtMain Parent
	{
		protected get{ return em;}
		set{ em = value; }
	}
	
	public bool IsConceptArtPage
	{
		get{ return mIsConceptArtPage; }
		set{ mIsConceptArtPage = value; }
	}
	
    protected void PlaySound(string soundname)
    {
        Onslaught.Instance.GUIAudio.PlayOneShotRandPitchVol(soundname);
	}
	
	protected void PlayPickedSound(){
        Onslaught.Instance.GUIAudio.PlayOneShotRandPitchVol("sfx_uiselect");
	}
	
	protected void PlaySelectionChangeSound(){
		Onslaught.Instance.GUIAudio.PlayRandomSoundEffect( SoundEffectBags.Select );
	}
	
	protected virtual void OnEnable ()
    {
		// Clears held axis values so that input carried over from the previous page does not move
		// the selection at once.
		Input.ResetInputAxes();
		
		/*
		 * Load and aquire the background image asset
		 */
		if(mBackgroundTextureName != null && mBackgroundTextureName != string.Empty && mShowBackground){	  
			// Loaded on every enable and released in OnDisable, so the texture is only held while
			// the page is active.
			mBackgroundTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>(mBackgroundTextureName);
		}
		
		/*
		 * Change music
		 */
		if(mBackgroundMusicName != null){	
			mBackgroundMusic = Resources.Load( mBackgroundMusicName ) as AudioClip;
			Onslaught.Instance.MusicController.Play( mBackgroundMusic, 0.0f );
		}		

		// when the device should check for connected gamepads
		mGamepadReconnectTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("p_gamepad_reconnect");
    }
	
	protected virtual void OnDisable ()
    {
		if(mBackgroundTexture != null){
			Resources.UnloadAsset( mBackgroundTexture );
			mBackgroundTexture = null;
		}
		
		// Unloaded with no null check, so OnDisable assumes OnEnable has loaded the texture.
		Resources.UnloadAsset( mGamepadReconnectTexture );
		mGamepadReconnectTexture = null;
    }

    protected virtual void Awake() {
		mFrontEndSkin = GetFrontEndGUISkin();
        // Awake runs before Start, so the skin is available when Start reads the "Back" style.
        Parent = Onslaught.Instance;
    }
	
	protected virtual void Start () {
		/*
		 * Back button
		 */
		mBackButton = mFrontEndSkin.GetStyle( "Back" );
		// The back button rect takes the size of the style's normal background texture, so that
		// style needs a background set.
		mBackRect = new Rect( mBackX, mBackY, mBackButton.normal.background.width, mBackButton.normal.background.height );
		
		float gamepadTextX = mGamepadReconnectTexture.width * 0.5f;
		float gamepadTextY = mGamepadReconnectTexture.height * 0.5f;
		mGamepadReconnectRect = new Rect( gamepadTextX, gamepadTextY, mGamepadReconnectTexture.width, mGamepadReconnectTexture.height );				
	}
		
	private GUISkin GetFrontEndGUISkin(){
		string englishSkin = "OnslaughtFrontEndGUIEnglish";
        // Picks a skin by the system language, such as "OnslaughtFrontEndGUIFrench", and falls
        // back to English; it can return null.
        string desiredLanguageGUITag = "OnslaughtFrontEndGUI" + Application.systemLanguage.ToString();

        if (Onslaught.Instance.ResourceManager.ResourceExists( desiredLanguageGUITag ) )
        {
            return Onslaught.Instance.ResourceManager.GetResource<GUISkin>(desiredLanguageGUITag);
        }
        else
        {
            // can't find this language skin? try English language
        	Debug.LogError( "GUISkin " + desiredLanguageGUITag + " not found in the resources directory!" );
        	if(Onslaught.Instance.ResourceManager.ResourceExists( englishSkin )){
           		return Onslaught.Instance.ResourceManager.GetResource<GUISkin>( englishSkin );
			}			
			Debug.LogError( "Default GUISkin " + englishSkin + " not found in the resources directory!" );
			return null;	         
        }
	}
	
	// resets all button states... might be a better way to do this, but I haven't put the idea through thought
	private void ResetButtonStates()
    {
		for(int i = 0; i < (int)eButtons.kNumButtons; i++)
			mButtonsState[i] = false;
		mButtonPressed = false;
    }
	
	private void ButtonPressed( eButtons button )
    {
		mButtonsState[(int)button] = true;
		mButtonPressed = true;	// for thumbstick: to stop rapid-firing
    }

	protected bool IsButtonPressed( eButtons button )
    {
		return mButtonsState[(int)button];
    }
	
	protected bool IsButtonDown(eButtons button)
	{
		// mapped input = Tech problem... so just polling thru all branches manually
		if(button == eButtons.kUp)
		{
			// scroll up
			return Input.GetAxis("Vertical") > 0.1f || Input.GetKey(KeyCode.UpArrow);
		}
		else if(button == eButtons.kDown)
		{
			// scroll down
			return Input.GetAxis("Vertical") < -0.1f || Input.GetKey(KeyCode.DownArrow);
		}
		else if(button == eButtons.kRight)
		{
			// scroll right
			return Input.GetAxis("Horizontal") > 0.1f || Input.GetKey(KeyCode.RightArrow);
		}
		else if(button == eButtons.kLeft)
		{
			// scroll left
			return Input.GetAxis("Horizontal") < -0.1f || Input.GetKey(KeyCode.LeftArrow);	
		}
		else if(button == eButtons.kSelect)
		{
			// select
			return Input.GetButton("Select") || Input.GetKey(KeyCode.A);
		}
		else if(button == eButtons.kBack)
		{
			// back
			return (Input.GetKey(KeyCode.B) || Input.GetButton("Back") || Input.GetKey(KeyCode.Escape));
		}
		else if(button == eButtons.kRightTrigger)
		{
			// special
			return Input.GetButton("SpecialModifier") || Input.GetKey(KeyCode.H);
		}
		else if(button == eButtons.kLeftTrigger)
		{
			// evade
			return Input.GetButton("EvadeModifier") || Input.GetKey(KeyCode.J);
		}
		else
		{
			Debug.LogError( "Button " + button.ToString() + " not supported!" );
		}
		
		return false;
	}
	
	// gets the input and makes the appropriate functional calls
	private void ProcessInput()
    {
		// State is rebuilt from scratch every frame, so button flags last for one frame only.
		ResetButtonStates();
		
		if(Input.GetAxis("Vertical") > 0.1f)
		{
			// thumbstick controls button focus
			mVerticalAxisTriggered = true;
			// Stick movement only counts as a press once the repeat timer is full, which limits
			// holding to one step per mkMaxSelectionTime.
			if(mSelectionTimer >= mkMaxSelectionTime)
			{
				ButtonPressed(eButtons.kUp);
			}
		} else if(Input.GetAxis("Vertical") < -0.1f)
		{
			mVerticalAxisTriggered = true;
			if(mSelectionTimer >= mkMaxSelectionTime)
			{
				ButtonPressed(eButtons.kDown);
				mVerticalAxisTriggered = true;
			}
		} else {
			mVerticalAxisTriggered = false;	
		}
		
		if(Input.GetAxis("Horizontal") > 0.1f)
		{
			// Horizontal stick movement also sets the vertical flag, which blocks arrow-key up and
			// down while the stick is tilted sideways.
			mVerticalAxisTriggered = true;
			if(mSelectionTimer >= mkMaxSelectionTime)
			{
				ButtonPressed(eButtons.kRight);
				mHorizontalAxisTriggered = true;
			} else {
				mHorizontalAxisTriggered = false;
			}
		} else if(Input.GetAxis("Horizontal") < -0.1f)
		{
			mVerticalAxisTriggered = true;
			if(mSelectionTimer >= mkMaxSelectionTime)
			{
				ButtonPressed(eButtons.kLeft);
				mHorizontalAxisTriggered = true;
			} else {
				mHorizontalAxisTriggered = false;
			}
		} else {
			mHorizontalAxisTriggered = false;
		}

		//---------------

		// prevent multiple input (axis + special buttons)
		if(!mVerticalAxisTriggered && Input.GetKeyDown(KeyCode.UpArrow))
		{
			ButtonPressed(eButtons.kUp);
		} else if(!mVerticalAxisTriggered && Input.GetKeyDown(KeyCode.DownArrow))
		{
			ButtonPressed(eButtons.kDown);
		} else if(!mHorizontalAxisTriggered && Input.GetKeyDown(KeyCode.RightArrow))
		{
			ButtonPressed(eButtons.kRight);
		} else if(!mHorizontalAxisTriggered && Input.GetKeyDown(KeyCode.LeftArrow))
		{
			ButtonPressed(eButtons.kLeft);
		} else if(Input.GetButtonDown("Select") || Input.GetKeyDown(KeyCode.A))
		{
			ButtonPressed(eButtons.kSelect);
		} else if((Input.GetKeyDown(KeyCode.B) || Input.GetButtonDown("Back") || Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu)))
		{
			ButtonPressed(eButtons.kBack);
		} else if(Input.GetButtonDown("SpecialModifier") || Input.GetKeyDown(KeyCode.H))
		{
			ButtonPressed(eButtons.kRightTrigger);
		} else if(Input.GetButtonDown("EvadeModifier") || Input.GetKeyDown(KeyCode.J))
		{
			ButtonPressed(eButtons.kLeftTrigger);	
		}
		
		// check if the mouse is over a button
		if(mControlRects != null){
			// Starts at 1, so control 0 is never chosen by pointer; index 0 is used for the back
			// button below.
			for( int i = 1; i < mControlRects.Length; ++i ){
				// Uses the first touch when there is one, otherwise the mouse. The position is
				// converted to GUI space to match the rects.
				if( (Input.touchCount == 0 && mControlRects[i].Contains( ScreenSpaceToGui(Input.mousePosition) ) ) ||
					(Input.touchCount > 0 && mControlRects[i].Contains( ScreenSpaceToGui(Input.touches[0].position) ) ) ){		
					mSelectedControlIndex = i;
					if((Input.GetMouseButtonDown(0)))
					{
						// A click replaces any keyboard or stick press from this frame, so only
						// Select is reported.
						ResetButtonStates();
						ButtonPressed(eButtons.kSelect);	
					}
				}
			}
		}
		
		// if the back button is shown and the mouse is over it, "select" it
		if( mShowBackButton ){
			if( (Input.touchCount == 0 && mBackRect.Contains( ScreenSpaceToGui(Input.mousePosition) ) ) ||
				(Input.touchCount > 0 && mBackRect.Contains( ScreenSpaceToGui(Input.touches[0].position) ) ) ){
				mSelectedControlIndex = 0;
				mBackSelected = true;
				if((Input.GetMouseButtonDown(0)))
				{
					ResetButtonStates();
					ButtonPressed(eButtons.kBack);
				}
			} else {
				mBackSelected = false;
			}
		}
		
		// tweak to stop the thumbstick control from rapid-firing cos it doesn't return 0
		if(mSelectionTimer < mkMaxSelectionTime)
		{
			ResetButtonStates();
		}

		// handle the timer for scrolling
		if(!mVerticalAxisTriggered && !mHorizontalAxisTriggered && !mButtonPressed)
		{
			// set the timer so on the next frame the socre is changed
			mSelectionTimer = (float)mkMaxSelectionTime;
		}
		else
		{
			// Uses real time so that menu repeat still works while Time.timeScale is zero.
			float deltaTime = Time.realtimeSinceStartup - mCurrentRealTime;
			mSelectionTimer -= deltaTime;
			// When the countdown runs out it refills, so the next frame it is full and allows
			// another step; about one step every 0.3 seconds while held.
			if(mSelectionTimer <= 0.0f)
			{
				mSelectionTimer = (float)mkMaxSelectionTime;
			}
		}
		// Recorded every frame, so the first held frame only subtracts a single frame's time.
		mCurrentRealTime = Time.realtimeSinceStartup;
	}

    protected virtual void Update()
    {
		ProcessInput();
		
    }
	
	// this gets called when the user presses the "enter" button on a control
	// you can override this in derived classes to get customized behaviour
	protected virtual void OnControlPressed( int ctrlId ){		
		PlayPickedSound();
	}
	
	protected virtual void StepGUISelection(int offset)
	{
        // No wrapping or clamping here, so derived classes have to keep the index within
        // mControlRects.
        mSelectedControlIndex += offset;
		PlaySelectionChangeSound();
	}
	
	protected virtual void UpdateMusicVolume(){
		// Options store music volume from 0 to 100, so 75 becomes 0.75.
		em.MusicController.SetVolume( ( em.Options.MusicVolume / 100.0f ) );
	}
	
	protected virtual void OnGUI() {
		if( mBackSelected ){
			// Control names are the index strings, so derived pages must name their controls with
			// SetNextControlName(index.ToString()).
			GUI.FocusControl( "Back" );
		}else{
        	GUI.FocusControl( mSelectedControlIndex.ToString() );
		}
		
		GUI.matrix = Onslaught.mGUIMatrix;	   
		GUI.skin = mFrontEndSkin;
		
		if(mClearBackground){
        	GL.Clear(true, true, Color.black);
		}
		
		if(mIsConceptArtPage == true){
			if(mShowBackground && mBackgroundTexture != null){
				// Centres the texture at its own pixel size on a 1366x768 virtual screen; for
				// example, a 1000-wide texture starts at x = 183.
				GUI.DrawTexture( new Rect( (1366.0f - mBackgroundTexture.width) * 0.5f, (768.0f - mBackgroundTexture.height) * 0.5f, mBackgroundTexture.width, mBackgroundTexture.height ), mBackgroundTexture );
			}	
		}else{
        	if(mShowBackground && mBackgroundTexture != null)
        	{
				// Stretches the background across the whole 1366x768 virtual screen.
				GUI.DrawTextureWithTexCoords( new Rect( 0, 0, 1366, 768 ), mBackgroundTexture, new Rect( 0.0f, 0.0f, 1.0f, 1.0f ) );
        	}
		}

		// draw back button
		if(mShowBackButton){
			GUI.SetNextControlName( "Back" );
			GUI.Box( mBackRect, string.Empty, mBackButton );
		}
    }

	protected Vector3 ScreenSpaceToGui( Vector3 screenPt ){
		// Screen y counts up from the bottom while GUI y counts down, so y is flipped before the
		// virtual-resolution matrix is undone.
		Vector3 pt = new Vector3( screenPt.x, Screen.height - screenPt.y, 0.0f );
		Vector3 result = Onslaught.mGUIMatrixInverse.MultiplyPoint( pt );
		return result;
	}

	protected void DrawWaitForGamepadScreen()
	{
		// gamepad not connected
		GUI.DrawTexture( mGamepadReconnectRect, mGamepadReconnectTexture, ScaleMode.ScaleAndCrop, true );
	}

	/// <summary>
	/// The saved slot's level and experience bar. The empty bar sits at (x, y) at its style's
	/// background size; the full bar is as wide as the share of the current level's experience band,
	/// as the HUD shows it. Returns true at the level cap of the chapter (or of the game's settings),
	/// where the bar is full.
	/// </summary>
	protected bool GetLevelAndExperienceBar(out Rect emptyRect, out Rect fullRect, GUIStyle emptyStyle, GUIStyle fullStyle, float x, float y, int chapter, out string level)
	{
		float experience = em.PersistentData.mCharacters[em.Options.SaveSlot].mExperience;
		int currentLevel = 1;
		while (em.GetLevelUpValueForNextLevel(currentLevel + 1) >= 0 && experience >= em.GetLevelUpValueForNextLevel(currentLevel))
		{
			currentLevel++;
		}
		float minExperience = currentLevel > 1 ? em.GetLevelUpValueForNextLevel(currentLevel - 1) : 0.0f;
		float maxExperience = em.GetLevelUpValueForNextLevel(currentLevel);
		float share = maxExperience > minExperience ? Mathf.Clamp01((experience - minExperience) / (maxExperience - minExperience)) : 1.0f;

		ChapterInfo chapterInfo = em.GameSettings.GetChapterInfo(chapter - 1);
		LevelMaxInfo levelMaxInfo = em.GameSettings.GetLevelMaxInfo();
		int levelMax = (chapterInfo != null && chapterInfo.mLevelMax > 0) ? chapterInfo.mLevelMax : (levelMaxInfo != null ? levelMaxInfo.mLevelMax : currentLevel);
		bool atMax = currentLevel >= levelMax || experience >= em.GetLevelUpValueForNextLevel(levelMax - 1);
		if (atMax)
		{
			share = 1.0f;
		}

		Texture2D empty = emptyStyle.normal.background;
		Texture2D full = fullStyle.normal.background;
		emptyRect = new Rect(x, y, empty.width, empty.height);
		fullRect = new Rect(x, y, full.width * share, full.height);
		level = currentLevel.ToString();
		return atMax;
	}
}
