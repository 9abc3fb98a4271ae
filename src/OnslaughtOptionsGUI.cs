/*
 * Runs the options menu, which sets music volume, sound-effect volume and gamepad use, shows an
 * EULA button and returns through Back. It works both in the front end and, when
 * mOptions.InGameOptions is set, over a running game. Start reads styles and builds the control
 * bounds in mControlRects, indexed by eControlIds. OnEnable picks the mode-specific layout and
 * requires mOnEndListener to be set. Update handles button navigation and volume steps, and OnGUI
 * draws the screen and lets the sliders edit the same gameOptions object. Both Update and OnGUI
 * call UpdateMusicVolume only when MusicVolume changed during that pass.
 */
using UnityEngine;

public class OnslaughtOptionsGUI : OnslaughtBaseGUI
{
  /// <summary>
  /// Declared with new because an inherited member has the same name; mOnEndListener holds this
  /// type.
  /// </summary>
  public new delegate void OnEndCallBack();
	/// <summary>
	/// Must be assigned before the component is enabled, or OnEnable logs an error and disables it.
	/// Back invokes it once and then clears it, so a caller has to register again before each
	/// showing.
	/// </summary>
	public OnEndCallBack mOnEndListener = null;
	
	private const uint mkMaxCPUs = 4;
	
  /// <summary>
  /// Pixels that OnGUI shifts every drawn element downward in the in-game menu. For example, the
  /// music label drawn at y 266 in the front end is drawn at y 285 in game.
  /// </summary>
  private const int mInGameYOffset = 19;
  
  /// <summary>
  /// Values index mControlRects and mSelectedControlIndex. kEnd (6) sizes the array, and kStart and
  /// kBack act as wrap bounds for StepGUISelection. kBack is reached only through the back button
  /// or its own OnControlPressed call.
  /// </summary>
  private enum eControlIds 
	{
		kStart = 0,
		kMusicSlider,
		kEffectsSlider,
    kGamepadToggle,
    kEula,
		kBack,
		kEnd		
	};
	
	// textures
	private Texture BackgroundPlateTexture = null;

  // skins
  private GUIStyle mButtonStyle;
  private GUIStyle mMusicStyle;
  private GUIStyle mEffectsStyle;
  private GUIStyle mHorizSliderStyle;
  private GUIStyle mHorizSliderBarStyle;
  private GUIStyle mHorizThumbStyle;
  private GUIStyle mEulaStyle;
  /// <summary>
  /// Shared GUI skin loaded through the resource manager; it supplies the slider, thumb and
  /// fill-bar styles.
  /// </summary>
  private GUISkin  mGUISkin;
  private GUIStyle mGamepadStyle;
  private GUIStyle mNotDetectedStyle;
  private GUIStyle mToggleOnStyle;
  private GUIStyle mToggleOffStyle;

  // controls
  private Vector2 mBackgroundPosition = new Vector2(346.0f, 215.0f);
  /// <summary>
  /// The label rects are kept outside mControlRects because only the interactive controls are
  /// indexed by eControlIds.
  /// </summary>
  private Rect    mMusicVolumeRect;
	private Vector2 mMusicVolumePosition = new Vector2(395.0f, 266.0f);
  private Vector2 mMusicSliderPosition =  new Vector2(624.0f, 273.0f);
	private Vector2 mMusicSliderKnobPosition = new Vector2(623.0f, 267.0f);
  private Rect    mEffectsVolumeRect;
	private Vector2 mEffectsVolumePosition = new Vector2(395.0f, 321.0f);
  private Vector2 mEffectsSliderPosition = new Vector2(624.0f, 329.0f);
	private Vector2 mEffectsSliderKnobPosition = new Vector2(623.0f, 323.0f);
	private Vector2 mEulaPosition = new Vector2(395.0f, 431.0f);
  private Rect    mOptionsRect;
  private Rect    mGamepadRect;
  private Rect    mGamepadNotDetectedRect;
  private string  mVersionString       = string.Empty;
  /// <summary>
  /// Measured label size plus padding, used to pin the version label to the bottom-right corner of
  /// the 1366x768 layout.
  /// </summary>
  private Vector2 mVersionStringDimensions;
  private Vector2 mGamepadPosition = new Vector2(395.0f, 376.0f);
  private Vector2 mGamepadTogglePosition = new Vector2(552.0f, 376.0f );
  private Vector2 mGamepadNotDetectedPosition =  new Vector2(553.0f, 382.0f);
  private Vector2 mBackPosition = new Vector2(378.0f, 506.0f);
	
  /// <summary>
  /// While true, PlaySampleEffect ignores further calls, so rapid volume changes do not stack
  /// sounds. Update clears it after kSampleEffectMaxPlayTime.
  /// </summary>
  private bool mSampleEffectPlaying = false;
  /// <summary>
  /// Holds the Time.time at which the sound started when the game is unpaused. When paused it holds
  /// seconds accumulated in fixed per-frame steps.
  /// </summary>
  private float mSampleEffectTimer = 0.0f;
  private const float kSampleEffectMaxPlayTime = 0.5f;
  
  /// <summary>
  /// Options object shared with Onslaught.Instance; the controls read and write it directly.
  /// </summary>
  private gameOptions  mOptions;
	
  protected override void Awake()
  {
    base.Awake();
    mBackgroundTextureName = "MainScreen_01";
	  // JavaUtil returns an empty default if the lookup gives nothing, which leaves just "version:
	  // ".
	  mVersionString = "version: " + JavaUtil.getString("getString_VersionName", string.Empty);
    mOptions      = Onslaught.Instance.Options;	
   }

  protected override void Start()
  {
    base.Start();

    // Selection starts on the music slider, the first navigable control.
    mSelectedControlIndex = 1;
    
    mBackgroundMusic = null;
    mMusicStyle      = mFrontEndSkin.GetStyle("Music Volume");
    mEffectsStyle    = mFrontEndSkin.GetStyle("Effects Volume");
		mEulaStyle       = mFrontEndSkin.GetStyle("Eula");
    mGamepadStyle    = mFrontEndSkin.GetStyle("Gamepad");
    mNotDetectedStyle = mFrontEndSkin.GetStyle("Not Detected");
    mToggleOnStyle   = mFrontEndSkin.GetStyle("Toggle On");
    mToggleOffStyle  = mFrontEndSkin.GetStyle("Toggle Off");

    mGUISkin = Onslaught.Instance.ResourceManager.GetResource<GUISkin>("OnslaughtGUISkin");
    mHorizSliderStyle    = mGUISkin.horizontalSlider;
    mHorizThumbStyle     = mGUISkin.horizontalSliderThumb;
    mHorizSliderBarStyle = mGUISkin.GetStyle("Horizontal Slider Bar");

    // store bounding boxes for controls
    mControlRects = new Rect[(int)eControlIds.kEnd];
    // Each rect takes its size from its style's normal background texture, so those textures must
    // exist when Start runs.
    mMusicVolumeRect   = new Rect(mMusicVolumePosition.x  , mMusicVolumePosition.y  , mMusicStyle.normal.background.width   , mMusicStyle.normal.background.height);
    mControlRects[(int)eControlIds.kMusicSlider]   = new Rect(mMusicSliderPosition.x   , mMusicSliderPosition.y  , mHorizSliderStyle.normal.background.width , mHorizSliderStyle.normal.background.height);
    mEffectsVolumeRect = new Rect(mEffectsVolumePosition.x, mEffectsVolumePosition.y, mEffectsStyle.normal.background.width , mEffectsStyle.normal.background.height);
    mControlRects[(int)eControlIds.kEffectsSlider]      = new Rect(mEffectsSliderPosition.x   , mEffectsSliderPosition.y     , mHorizSliderStyle.normal.background.width , mHorizSliderStyle.normal.background.height);
    mGamepadRect         = new Rect(mGamepadPosition.x       , mGamepadPosition.y       , mGamepadStyle.normal.background.width    , mGamepadStyle.normal.background.height);
    mGamepadNotDetectedRect = new Rect(mGamepadNotDetectedPosition.x, mGamepadNotDetectedPosition.y, mNotDetectedStyle.normal.background.width, mNotDetectedStyle.normal.background.height);
    // The toggle's bounds come from the "on" texture and are reused for the "off" texture as well.
    mControlRects[(int)eControlIds.kGamepadToggle] = new Rect(mGamepadTogglePosition.x, mGamepadTogglePosition.y, mToggleOnStyle.normal.background.width, mToggleOnStyle.normal.background.height);
    // OnEnable replaces this entry according to the menu mode.
    mControlRects[(int)eControlIds.kEula]         = new Rect(mEulaPosition.x          , mEulaPosition.y, mEulaStyle.normal.background.width, mEulaStyle.normal.background.height );

    // get dimensions of version string
    mVersionStringDimensions = mFrontEndSkin.label.CalcSize(new GUIContent(mVersionString));
    mVersionStringDimensions.x += 10.0f; // add some padding
    mVersionStringDimensions.y += 3.0f;  // add some padding
  }
	
  protected override void OnEnable()
  {
    // The full background is shown only for the front-end version of the menu.
    mShowBackground = !mOptions.InGameOptions;
    base.OnEnable();

    // Loaded on every enable and unloaded in OnDisable, so the two calls stay paired.
    BackgroundPlateTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_backplate");

    mSelectedControlIndex = 1;

   mSampleEffectTimer = 0.0f;
	  
    // Enforces the precondition that a listener exists, because Back would otherwise return
    // nowhere.
    if (mOnEndListener == null)
    {
      Debug.LogError("OnEndListener is required!");
      this.enabled = false;
    }

    if ( mOptions.InGameOptions )
    {
      // On the first enable Unity runs OnEnable before Start, so mControlRects can still be null
      // here.
      if( mControlRects != null )
      {
    	  // Moves the EULA bounds to a half-pixel rect off screen, so the hidden button has no
    	  // usable area in the in-game menu.
    	  mControlRects[(int)eControlIds.kEula] = new Rect(-1.0f, -1.0f, 0.5f, 0.5f);
      }
      mClearBackground  = false;
    }
    else
    {
      if( mControlRects != null )
      {
        mControlRects[(int)eControlIds.kEula] = new Rect( mEulaPosition.x, mEulaPosition.y, mEulaStyle.normal.background.width, mEulaStyle.normal.background.height );
      }
      mClearBackground = true;
    }
  }

  protected override void OnDisable()
  {
      base.OnDisable();
      
      // Releases the plate texture loaded in OnEnable.
      Resources.UnloadAsset(BackgroundPlateTexture);
  }

  private void PlaySampleEffect()
  {
    if ( !mSampleEffectPlaying )
    {
      mSampleEffectPlaying = true;
      ((OnslaughtGUIAudio)Onslaught.Instance.GUIAudio).PlayOneShot("sfx_strongsoldier_attack2");
			// for the front end, we have don't have the pause/resume system up yet, allow this audio
			//  to never be stopped since we will always be frame a Time.time of 0.0f... 
      if( !Onslaught.Instance.IsGamePaused() )
      {
        // While the game is paused the timer is left as it is, and Update counts it up in fixed
        // steps instead, because the comparison with Time.time would not advance.
        mSampleEffectTimer = Time.time;
      }
    }
  }


  protected override void Update()
  {
    base.Update();

    // stop the sample effect being played half a second after trigger
    if ( mSampleEffectPlaying )
    {
      // if we are in the pause menu, we will use a timer since the game has been paused, and we don't
      //  want this audio to ever become inactivate.
      if ( Onslaught.Instance.IsGamePaused() )
      {
        // The paused branch adds 0.033 per frame, roughly one frame at 30 fps. Starting from 0,
        // sixteen frames reach 0.528, and the next frame clears the flag.
        if( mSampleEffectTimer >= kSampleEffectMaxPlayTime )
        {
          mSampleEffectTimer    = 0.0f;
          mSampleEffectPlaying  = false;
        }
        else
        {
          mSampleEffectTimer += 0.033f;
        }
      }
      else if( (Time.time - mSampleEffectTimer) >= kSampleEffectMaxPlayTime )
      {
        mSampleEffectTimer    = 0.0f;
        mSampleEffectPlaying  = false;
      }
    }

    // Remembered so that UpdateMusicVolume runs only when this frame's input changed the value.
    int origMusicVolume = mOptions.MusicVolume;
    
    if ( IsButtonPressed(eButtons.kUp) )
		{
			StepGUISelection(-1);
		}
		else if ( IsButtonPressed(eButtons.kDown) )
		{
			StepGUISelection(1);
		}

    if ( IsButtonPressed(eButtons.kRight) )
    {
      if( mSelectedControlIndex == (int)eControlIds.kMusicSlider )
      {
        // Steps are 10 and clamped to 0–100, so 95 becomes 100. A slider drag can leave values
        // that are not multiples of 10.
        mOptions.MusicVolume = Mathf.Clamp(mOptions.MusicVolume + 10, 0, 100);
      }
      else if( mSelectedControlIndex == (int)eControlIds.kEffectsSlider )
      {
        mOptions.SoundFxVolume = Mathf.Clamp(mOptions.SoundFxVolume + 10, 0, 100);
        // Plays a sample so the user hears the new effects level.
        PlaySampleEffect();
      }
    }
    else if ( IsButtonPressed(eButtons.kLeft) )
    {
      if( mSelectedControlIndex == (int)eControlIds.kMusicSlider )
      {
        mOptions.MusicVolume = Mathf.Clamp(mOptions.MusicVolume - 10, 0, 100);
      }
      else if( mSelectedControlIndex == (int)eControlIds.kEffectsSlider )
      {
        mOptions.SoundFxVolume = Mathf.Clamp(mOptions.SoundFxVolume - 10, 0, 100);
        PlaySampleEffect();
      }
    }
    
    if ( IsButtonPressed(eButtons.kSelect) )
    {
      OnControlPressed(mSelectedControlIndex);
    }
    
    if ( IsButtonPressed(eButtons.kBack) )
    {
      // Back always triggers the kBack action, whatever control is currently selected.
      OnControlPressed((int)eControlIds.kBack);
    }

    if (origMusicVolume != mOptions.MusicVolume)
    {
      UpdateMusicVolume();
    }
  }

  protected override void StepGUISelection(int offset)
  {
    // After the base step, the index is adjusted for the in-game skip and wrapped into the
    // navigable range.
    base.StepGUISelection(offset);
    
    // skip eula in in-game menu
    if (mSelectedControlIndex == (int)eControlIds.kEula && mOptions.InGameOptions)
		{
      // skip eula button in in-game menu
			mSelectedControlIndex += offset;
    }
		
    if ( mSelectedControlIndex <= (int)eControlIds.kStart )
		{
			// Moving up past the top wraps to the last navigable control: index 3 (gamepad toggle)
			// in game, or 4 (EULA) in the front end.
			mSelectedControlIndex = mOptions.InGameOptions ? (int)(eControlIds.kBack - 2) : (int)(eControlIds.kBack - 1);
		}
		else if ( mSelectedControlIndex >= (int)eControlIds.kBack )
		{
			// Moving down past the last control wraps to the music slider; kBack is never selected
			// by navigation.
			mSelectedControlIndex = (int)eControlIds.kMusicSlider ;
		}
	}

  protected override void OnControlPressed(int ctrlId)
  {
    switch ((eControlIds) ctrlId)
    {
      case eControlIds.kGamepadToggle:
        // The toggle does nothing when no gamepad is detected.
        if ( Onslaught.Instance.Options.GamepadDetected )
        {
          // The new setting is the inverse of the current value on Onslaught.Instance.
          mOptions.UseGamepad = !Onslaught.Instance.UseGamepad;

          // lock gamepad selection during the game?
          mOptions.UserGamepadOverride = mOptions.UseGamepad ? false : true;

          if( Onslaught.Instance.Options.InGameOptions )
          {
            chapterBaseGUI hud = Onslaught.Instance.GetHUD();
            if( hud != null )
            {
              // While in game, the HUD repositions its on-screen buttons for the new control
              // scheme.
              hud.PositionButtonsForControlScheme();
            }
          }
        }
        break;

      case eControlIds.kBack:
        PlayPickedSound();
        // The component is disabled before the callback runs; clearing the listener afterwards
        // keeps it from firing a second time.
        this.enabled = false;
        if (mOnEndListener != null)
        {
           mOnEndListener();
           mOnEndListener = null;
        }
        break;
			
		case eControlIds.kEula:
			JavaUtil.invoke("showEULADialog");
			break;

      default:
        break;
    }
  }

  protected override void OnGUI()
  {
    base.OnGUI();
    
    // Catches volume changes made by dragging the slider, which Update cannot see.
    int origMusicVolume = mOptions.MusicVolume;
    
    // Draw Background
    GUI.DrawTexture(new Rect(mBackgroundPosition.x,mBackgroundPosition.y,
                             BackgroundPlateTexture.width, BackgroundPlateTexture.height),
                    BackgroundPlateTexture, ScaleMode.StretchToFill);

    int yOffset = mOptions.InGameOptions ? mInGameYOffset : 0;
    // With top -19 and bottom +19, Add moves a rect down 19 pixels and keeps its height. Each Add
    // is applied to the stored, unshifted rect.
    RectOffset extraBufferOffset = new RectOffset(0, 0,(-yOffset), yOffset); // Add padding to the top and bottom for in-game menu.
    // Music
    Rect musicRect = extraBufferOffset.Add(mMusicVolumeRect);
    if( mSelectedControlIndex == (int)eControlIds.kMusicSlider )
    {
      // The selected control is drawn with its style's active texture; the other controls use the
      // normal texture.
      GUI.DrawTexture(musicRect, mMusicStyle.active.background, ScaleMode.StretchToFill, true);
    }
    else
    {
      GUI.DrawTexture(musicRect, mMusicStyle.normal.background, ScaleMode.StretchToFill, true);
    }

    // Effects
    extraBufferOffset.Remove(mMusicVolumeRect);
    Rect effectsRect = extraBufferOffset.Add(mEffectsVolumeRect);
    if( mSelectedControlIndex == (int)eControlIds.kEffectsSlider )
    {
      GUI.DrawTexture(effectsRect, mEffectsStyle.active.background, ScaleMode.StretchToFill, true);
    }
    else
    {
      GUI.DrawTexture(effectsRect, mEffectsStyle.normal.background, ScaleMode.StretchToFill, true);
    }
    
    // Gamepad
    extraBufferOffset.Remove(mEffectsVolumeRect);
    Rect gamepadRect = extraBufferOffset.Add(mGamepadRect);
    if( mSelectedControlIndex == (int)eControlIds.kGamepadToggle )
    {
      GUI.DrawTexture(gamepadRect, mGamepadStyle.active.background, ScaleMode.StretchToFill, true);
    }
    else
    {
      GUI.DrawTexture(gamepadRect, mGamepadStyle.normal.background, ScaleMode.StretchToFill, true);
    }
    
    extraBufferOffset.Remove(mGamepadRect); // Remove the padding - Reset for next element.
    
    // Toggle 
    if ( Onslaught.Instance.Options.GamepadDetected )
    {
      // The toggle image follows Onslaught.Instance.UseGamepad.
      Rect toggleRect = extraBufferOffset.Add(mControlRects[(int)eControlIds.kGamepadToggle]);
      if ( Onslaught.Instance.UseGamepad )
      {
        GUI.Box( toggleRect, string.Empty, mToggleOnStyle );
      }
      else
      {
        GUI.Box( toggleRect, string.Empty, mToggleOffStyle );
      }
      extraBufferOffset.Remove( mControlRects[(int)eControlIds.kGamepadToggle] );
    }
    else
    {
      // When no gamepad is detected, a "not detected" image replaces the toggle.
      Rect notDetectedRect = extraBufferOffset.Add(mGamepadNotDetectedRect);
      GUI.Box( notDetectedRect, string.Empty, mNotDetectedStyle );
      extraBufferOffset.Remove( mGamepadNotDetectedRect );
    }
    
    // Music Slider
    Rect sliderRect = extraBufferOffset.Add(mControlRects[(int)eControlIds.kMusicSlider]);
    // The fill bar is clipped to a width proportional to the volume. For example, volume 40 on a
    // 200-pixel slider gives 80 pixels.
    sliderRect.width = ( mOptions.MusicVolume / 100.0f) * sliderRect.width;
    GUI.BeginGroup(sliderRect);
    	// The inner rect keeps the full slider size at the group's origin, so the bar texture is
    	// drawn whole and the group's narrower width crops it.
    	Rect rect = mControlRects[(int)eControlIds.kMusicSlider];
    	rect.x = 0;
    	rect.y = 0;
      	GUI.DrawTexture(rect, mHorizSliderBarStyle.normal.background, ScaleMode.ScaleAndCrop, true);
    GUI.EndGroup();
    extraBufferOffset.Remove( mControlRects[(int)eControlIds.kMusicSlider] );
    
    sliderRect = extraBufferOffset.Add(mControlRects[(int)eControlIds.kMusicSlider]);
    // The slider is drawn at full width over the fill. Its float result is truncated to an int, so
    // 57.8 is stored as 57.
    mOptions.MusicVolume = (int)GUI.HorizontalSlider(sliderRect, mOptions.MusicVolume, 
                                                     0.0f, 100.0f, mHorizSliderStyle, mHorizThumbStyle);
	  extraBufferOffset.Remove( mControlRects[(int)eControlIds.kMusicSlider ] );

    // Effects Slider
    sliderRect = extraBufferOffset.Add(mControlRects[(int)eControlIds.kEffectsSlider]);
    sliderRect.width = ( mOptions.SoundFxVolume / 100.0f) * sliderRect.width;
    GUI.BeginGroup(sliderRect);
    	Rect secondRect = mControlRects[(int)eControlIds.kEffectsSlider];
    	secondRect.x = 0;
    	secondRect.y = 0;
    	GUI.DrawTexture(secondRect, mHorizSliderBarStyle.normal.background, ScaleMode.ScaleAndCrop, true);
    GUI.EndGroup();
    extraBufferOffset.Remove( mControlRects[(int)eControlIds.kEffectsSlider] );  
  
    // Kept so that a slider drag on the effects volume plays the sample sound once per change.
    int origSFXVolume = mOptions.SoundFxVolume;
    sliderRect = extraBufferOffset.Add(mControlRects[(int)eControlIds.kEffectsSlider]);
    mOptions.SoundFxVolume = (int)GUI.HorizontalSlider(sliderRect, mOptions.SoundFxVolume, 0.0f, 100.0f, mHorizSliderStyle, mHorizThumbStyle);
	  extraBufferOffset.Remove( mControlRects[(int)eControlIds.kEffectsSlider] );

		// if we changed the effects volume, give user aural feedback
    if (origSFXVolume != mOptions.SoundFxVolume)
		{
      PlaySampleEffect();
		}

    // Eula
    if (!mOptions.InGameOptions)
    {
      // Gives the EULA button its control id, as a string, as its name.
      GUI.SetNextControlName( ((int)eControlIds.kEula).ToString() );
      Rect eulaRect = extraBufferOffset.Add(mControlRects[(int)eControlIds.kEula]);
      GUI.Button( eulaRect, string.Empty, mEulaStyle );	
      extraBufferOffset.Remove( mControlRects[(int)eControlIds.kEula] );

      // Version
      Color col = GUI.color;
      // The version label is drawn at half alpha, and full alpha is restored afterwards so later
      // GUI drawing is unaffected.
      col.a = 0.5f;
      GUI.color = col;
      GUI.Label( new Rect(1366.0f - mVersionStringDimensions.x,
                          768.0f  - mVersionStringDimensions.y, 
                          mVersionStringDimensions.x,
                          mVersionStringDimensions.y), mVersionString);
		  col.a = 1.0f;
      GUI.color = col;
    }

    if (origMusicVolume != mOptions.MusicVolume)
    {
        UpdateMusicVolume();
    }
  }

  protected override void UpdateMusicVolume()
  {
    // Only forwards to the base; it is reached from both Update and OnGUI when MusicVolume
    // changed.
    base.UpdateMusicVolume();
  }
	
}
