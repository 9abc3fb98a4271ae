/*
 * Builds and runs the on-screen combat HUD for a chapter: attack, power-sword, special and
 * gamepad-Y buttons, a virtual move pad, player and boss stat bars and two key icons. Each frame,
 * Update gathers keyboard, gamepad and touch input into button hold states, optionally records or
 * replays them, then executes the move pad before the buttons so their callbacks send messages to
 * mParent.Player. It then pushes the player's and boss's stats into the bars and redraws the
 * controls. The nested classes supply the move pad, boss bar and mana-driven power-sword button.
 * The shared `buttons` array is indexed by ButtonID, and the controls must be built in Awake
 * before any Measure call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class chapterBaseGUI : MonoBehaviour, IMustReset
{
	/// <summary>
	/// Values are indices into `buttons`, so the order matters: loops starting at 2 skip the two
	/// attack buttons, and BTN_MAXID (9) is the array length.
	/// </summary>
	private enum ButtonID
	{
		BTN_NORMALATTACK = 0,
		BTN_STRONGATTACK,
		BTN_POWERSWORD,
		BNT_JOYY,
		BTN_SPECIAL0,
		BTN_SPECIAL1,
		BTN_SPECIAL2,
		BTN_SPECIAL3,
		BTN_SPECIAL4,
		BTN_MAXID
	}

	private const float mkStrongAttackDelay = 1.0f;
	
	public chapterBase mParent;
	protected UIButton keyBtn;
	protected UIButton keyBtn2;
	protected UIButton[] buttons;
	protected MoveControl moveControl;
	protected PlayerStatsCtrl playerStats;
	protected BossStatsCtrl bossStats;
	
	protected bool mResourcesLoaded;
	/// <summary>
	/// Flipped by the Backslash key in Update and cleared by Backspace while recording, which also
	/// saves the replay to ReplayFilename.
	/// </summary>
	private bool mRecordReplay;
	private bool mPlaybackReplay;
	/// <summary>
	/// Reset to zero at the start of each TranslateInput and filled by OnMoveControl, so they only
	/// hold a direction in frames where the move pad is held.
	/// </summary>
	private Vector3 moveInputVec = Vector3.zero;
	private Vector3 moveInputDir = Vector3.zero;
	/// <summary>
	/// The recorder and player are created once and cleared through Reset rather than replaced.
	/// </summary>
	private GameReplayRecorder mReplayRecorder = new GameReplayRecorder();
	private GameReplayPlayer mReplayPlayer = new GameReplayPlayer();
	private GameReplay mReplay;
	
	private CameraFollow mCameraFollowScript;
	private bool  mInitialized;
    private inputParams mInputParams = new inputParams();
    private LevelMaxInfo mLevelMaxInfo;
    /// <summary>
    /// Used only when a recording is stopped with Backspace.
    /// </summary>
    public static string ReplayFilename = "AttractMode.replay";

    public PlayerStatsCtrl PlayerStats
    {
        get { return playerStats; }
    }
	
	#region Touch States
	/// <summary>
	/// Cleared and refilled every TranslateInput, so it holds only the current frame's touches.
	/// </summary>
	private List<Vector3> mTouchPoints = new List<Vector3>();
	#endregion
	
	#region GUI Controls Attribute
	/// <summary>
	/// Touch/keyboard layout for the power sword and the five specials;
	/// PositionButtonsForControlScheme overwrites them for gamepad and restores these same values
	/// otherwise.
	/// </summary>
	private float mSpecialButtonX = 385f;
	private float mSpecialButtonY = 48f;
	private float mSpec0ButtonX = 431f;
	private float mSpec0ButtonY = 46f;
	private float mSpec1ButtonX = 386f;
	private float mSpec1ButtonY = 190f;
	private float mSpec2ButtonX = 291f;
	private float mSpec2ButtonY = 334f;
	private float mSpec3ButtonX = 147f;
	private float mSpec3ButtonY = 418f;
	private float mSpec4ButtonX = 3f;
	private float mSpec4ButtonY = 438f;
	public bool specialsActivated = false;
	private bool showKey = false;
	private bool showKey2 = false;
	private bool closeSpecials = false;
	/// <summary>
	/// Set in Awake from handedness and reused by PositionButtonsForControlScheme, so the specials
	/// follow the same handedness as the attack buttons.
	/// </summary>
	private int  mAttackAlign = 0;
	/// <summary>
	/// Gamepad layout: every special sits on one row at Y 15, starting at X 15 and stepping right
	/// by 120.
	/// </summary>
	float mGamepadButtonX = 15f;
	float mGamepadButtonY = 15f;
	float mGamepadXOffset = 120f;
	#endregion
	
	// GUI Skin
	private GUISkin mGuiSkin;
	
	/// <summary>
	/// Loads the GUI skin and creates every control with its textures and callbacks, filling
	/// `buttons` by ButtonID. It ends by setting which specials are unlocked and hiding everything.
	/// The controls stay hidden until OnEnable shows them.
	/// </summary>
	private void InitControls()
	{
		mGuiSkin = Onslaught.Instance.ResourceManager.GetResource<GUISkin>("ChapterGUISkin");
		Texture2D lockedSprite = mGuiSkin.GetStyle("PowerLocked").normal.background as Texture2D;
		
		// Sized to match ButtonID.BTN_MAXID; the loops elsewhere index all nine slots.
		buttons = new UIButton[9];

        //////////////////////////////////////////////////////////////
        // For weak and strong attack, normal and large button sprites will vary
        // position will also vary , as per handedness.
        UIButton normal = new UIButton("WeakAttackButton", this.transform);
        // Each texture comes from the `background` of a named style in the skin; a missing style
        // name would fail here rather than at draw time.
        normal.NormalTexture = mGuiSkin.GetStyle("AttackBase").normal.background as Texture2D;
        normal.HighlightTexture = mGuiSkin.GetStyle("AttackPress").normal.background as Texture2D;
        normal.pressCallback = new UIButton.callbackFn(onPressNormalAttack);
        normal.button = "NrmAttack";
        buttons[(int)ButtonID.BTN_NORMALATTACK] = normal;

        UIButton heavy = new UIButton("StrongAttackButton", this.transform);
        heavy.NormalTexture = mGuiSkin.GetStyle("AttackStrongBase").normal.background as Texture2D;
        heavy.HighlightTexture = mGuiSkin.GetStyle("AttackStrongPress").normal.background as Texture2D;
        heavy.pressCallback = new UIButton.callbackFn(onPressStrongAttack);
        heavy.button = "StrAttack";
        buttons[(int)ButtonID.BTN_STRONGATTACK] = heavy;

		
		//////////////////////////////////////////////////////////////
		// The power sword will have a multi-sprite button, based on mana.
		MultiSpriteButton powerSword = new MultiSpriteButton("PowerSwordButton", this.transform);
		powerSword.NormalTexture = mGuiSkin.GetStyle("PowerSword1").normal.background as Texture2D; // Empty sprite
		powerSword.HighlightTexture = mGuiSkin.GetStyle("PowerSwordHighlight").normal.background as Texture2D;
		powerSword.pressCallback = new UIButton.callbackFn(OnPowerSwordPressBegin);
		// Press and release are split so that, with a gamepad, holding the button shows the
		// specials and releasing it hides them (see OnPowerSwordPressBegin and OnPowerSwordPress).
		powerSword.releaseCallback = new UIButton.callbackFn(OnPowerSwordPress);
		// Three extra fill sprites give this button three states above the empty base sprite;
		// MultiSpriteButton.SetValue maps mana onto them.
		powerSword.AddTexture(mGuiSkin.GetStyle("PowerSword2").normal.background as Texture2D, "Power_Sword2");
		powerSword.AddTexture(mGuiSkin.GetStyle("PowerSword3").normal.background as Texture2D, "Power_Sword3");
		powerSword.AddTexture(mGuiSkin.GetStyle("PowerSword4").normal.background as Texture2D, "Power_Sword4");
		powerSword.button = "SpecialModifier";
		powerSword.keyCode = KeyCode.P;
		buttons[(int)ButtonID.BTN_POWERSWORD] = powerSword;
		
		// The key icons are not placed in `buttons`, so they never take input; UpdateGui shows or
		// hides them from showKey and showKey2.
		keyBtn = new UIButton("Key", this.transform);
		keyBtn.NormalTexture = mGuiSkin.GetStyle("KeyFill").normal.background as Texture2D;
		keyBtn2 = new UIButton("Key2", this.transform);
		keyBtn2.NormalTexture = mGuiSkin.GetStyle("KeyFill").normal.background as Texture2D;
		//////////////////////////////////////////////////////////////
		UIButton yButton = new GamepadButton("GamepadYButton", this.transform);
		// The Y button uses the locked sprite as its normal image; PositionButtonsForControlScheme
		// always hides it.
		yButton.NormalTexture = lockedSprite;
		yButton.pressCallback = new UIButton.callbackFn(OnYButtonPress);
		yButton.button = "YKey";
		buttons[(int)ButtonID.BNT_JOYY] = yButton;
		
		/////////////////////////////////////////////////////////////
		// Move control is there anyway, no additional parent options here.

		moveControl = new MoveControl("DPad", this.transform, powerSword);
		moveControl.moveCallback = new MoveControl.onMovecallbackFn(OnMoveControl);
		moveControl.NormalTexture = mGuiSkin.GetStyle("MoveBase").normal.background as Texture2D;
		moveControl.MoveStickTexture = mGuiSkin.GetStyle("MoveButton").normal.background as Texture2D;
		
		// Buttons is Amira Family Specials
		//////////////////////////////////////////////////////////////
		SpecialButton s0 = new SpecialButton("TornadoSpecial", this.transform);
		s0.LockedTexture = lockedSprite;
		s0.NormalTexture = mGuiSkin.GetStyle("PowerAmiraFamilyFill").normal.background as Texture2D;
		s0.HighlightTexture = mGuiSkin.GetStyle("PowerAmiraFamilyHighlight").normal.background as Texture2D;
		s0.releaseCallback = new UIButton.callbackFn(OnSpecial0);
		// All five specials share "SpecialModifier", the same input name the power sword uses, and
		// each pairs it with a different second button name.
		s0.modifier = "SpecialModifier";
		s0.modifierButton = "NrmAttack";	// (Manual Attack to be used for aiming)
		s0.button = "Special0";
		buttons[(int)ButtonID.BTN_SPECIAL0] = s0;


		//////////////////////////////////////////////////////////////
		SpecialButton s1 = new SpecialButton("FireSpecial", this.transform);
		s1.LockedTexture = lockedSprite;
		s1.NormalTexture = mGuiSkin.GetStyle("PowerBaronFill").normal.background as Texture2D;
		s1.HighlightTexture = mGuiSkin.GetStyle("PowerBaronHighlight").normal.background as Texture2D;
		s1.releaseCallback = new UIButton.callbackFn(OnSpecial1);
		s1.modifier = "SpecialModifier";
		s1.modifierButton = "StrAttack";	// (Heavy Attack)
		s1.button = "Special1";
		buttons[(int)ButtonID.BTN_SPECIAL1] = s1;


		//////////////////////////////////////////////////////////////
		SpecialButton s2 = new SpecialButton("LightningChainSpecial", this.transform);
		s2.LockedTexture = lockedSprite;
		s2.NormalTexture = mGuiSkin.GetStyle("PowerBishopFill").normal.background as Texture2D;
		s2.HighlightTexture = mGuiSkin.GetStyle("PowerBishopHighlight").normal.background as Texture2D;
		s2.releaseCallback = new UIButton.callbackFn(OnSpecial2);
		s2.modifier = "SpecialModifier";
		s2.modifierButton = "YKey";
		s2.button = "Special2";
		buttons[(int)ButtonID.BTN_SPECIAL2] = s2;


		//////////////////////////////////////////////////////////////
		SpecialButton s3 = new SpecialButton("EchoWakeSpecial", this.transform);
		s3.LockedTexture = lockedSprite;
		s3.NormalTexture = mGuiSkin.GetStyle("PowerTombreFill").normal.background as Texture2D;
		s3.HighlightTexture = mGuiSkin.GetStyle("PowerTombreHighlight").normal.background as Texture2D;
		s3.releaseCallback = new UIButton.callbackFn(OnSpecial3);
		s3.modifier = "SpecialModifier";
		s3.modifierButton = "Back";
		s3.button = "Special3";
		buttons[(int)ButtonID.BTN_SPECIAL3] = s3;


		//////////////////////////////////////////////////////////////
		SpecialButton s4 = new SpecialButton("PetriFreezeSpecial", this.transform);
		s4.LockedTexture = lockedSprite;
		s4.NormalTexture = mGuiSkin.GetStyle("PowerFroreFill").normal.background as Texture2D;
		s4.HighlightTexture = mGuiSkin.GetStyle("PowerFroreHighlight").normal.background as Texture2D;
		s4.releaseCallback = new UIButton.callbackFn(OnSpecial4);
		s4.modifier = "SpecialModifier";
		s4.modifierButton = "EvadeModifier";	
		s4.button = "Special4";
		buttons[(int)ButtonID.BTN_SPECIAL4] = s4;
		
		//////////////////////////////////////////////////////////////
		playerStats = new PlayerStatsCtrl("PlayerStats", this.transform);
		playerStats.NormalTexture = mGuiSkin.GetStyle("HealthFrame").normal.background as Texture2D;
		playerStats.HealthBarTexture = mGuiSkin.GetStyle("HealthBar").normal.background as Texture2D;
		playerStats.ExperienceBarTexture = mGuiSkin.GetStyle("ExpBar").normal.background as Texture2D;
		
		bossStats = new BossStatsCtrl("BossStats", this.transform);
		bossStats.NormalTexture = mGuiSkin.GetStyle("BossHealthFrame").normal.background as Texture2D;
		bossStats.HealthBarTexture = mGuiSkin.GetStyle("BossHealthBar").normal.background as Texture2D;
		
		// Unlock states are set before Hide so the buttons already carry their Enabled flags the
		// first time they are shown.
		InitSpecialAttackButtons();
		Hide();
	}

	/// <summary>
	/// Places every control according to the handedness option, loads the attract-mode replay, and
	/// caches the camera script and level-max info. InitControls must run first, because
	/// MoveControl and BossStatsCtrl read their extra textures inside Measure.
	/// </summary>
	private void Awake()
	{
        InitControls();
		
		// Bits 1 and 2 swap between the two handedness settings, and bit 4 or 8 is added per
		// group; Measure interprets the flags. Right-handed gives centre 1|8=9, attack 2|8=10,
		// right 1|4=5, left 2|4=6. Left-handed gives 10, 9, 6 and 5.
		int centreAlign = 0;
		mAttackAlign = 0;
		int rightAlign = 0;
		int leftAlign = 0;
		//////////////////////////////////////////////////////////////
		
		// Move, Attack, Power Sword, and Special (slot0..4) controls are based on handedness setting
		if ( Onslaught.Instance.Options.Handedness == gameOptions.eHandedness.kLeft )
		{
			centreAlign |= 2;
			mAttackAlign |= 1;
			rightAlign |= 2;
			leftAlign |= 1;
		} else {
			centreAlign |= 1;
			mAttackAlign |= 2;
			rightAlign |= 1;
			leftAlign |= 2;
        }
		
		centreAlign |= 8;
		rightAlign |= 4;
		mAttackAlign |= 8;
		leftAlign |= 4;
		
		// The power sword and specials are measured later, in PositionButtonsForControlScheme,
		// because their positions depend on the control scheme.
		buttons[(int)ButtonID.BTN_NORMALATTACK].Measure(30.0f, 178.0f, mAttackAlign);
		buttons[(int)ButtonID.BTN_STRONGATTACK].Measure(185.0f, 61.0f, mAttackAlign);
		
		moveControl.Measure(30.0f, 30.0f, centreAlign);
		
		playerStats.Measure(22.0f, 12.0f, rightAlign);
		keyBtn.Measure(500f, 12.0f, rightAlign);
		keyBtn2.Measure(530f, 12.0f, rightAlign);
		bossStats.Measure(10.0f, 4.0f, leftAlign);

		// Animate specials out
		buttons[(int)ButtonID.BTN_SPECIAL0].SetAnimations(new UIAnimation(84,0,-9,0,0,1), new UIAnimation(0,84,0,-9,1,0));
		// Each hide animation repeats the show animation's numbers with each adjacent pair
		// swapped, for example (84,0,-9,0,0,1) becomes (0,84,0,-9,1,0).
		buttons[(int)ButtonID.BTN_SPECIAL1].SetAnimations(new UIAnimation(39,0,135,0,0,1), new UIAnimation(0,39,0,135,1,0));
		buttons[(int)ButtonID.BTN_SPECIAL2].SetAnimations(new UIAnimation(-56,0,279,0,0,1), new UIAnimation(0,-56,0,279,1,0));
		buttons[(int)ButtonID.BTN_SPECIAL3].SetAnimations(new UIAnimation(-200,0,363,0,0,1), new UIAnimation(0,-200,0,363,1,0));
		buttons[(int)ButtonID.BTN_SPECIAL4].SetAnimations(new UIAnimation(-344,0,383,0,0,1), new UIAnimation(0,-344,0,383,1,0));
		

		////////
		// load replay if attract mode is enabled
		mPlaybackReplay = Onslaught.Instance.AttractMode;		
		// Playback stays on only if the replay resource loaded and gave a non-null replay;
		// otherwise attract mode runs without replaying input.
		if (mPlaybackReplay)
		{
			GameReplayHolder gameReplayObtj = Onslaught.Instance.ResourceManager.GetResource<GameReplayHolder>("AttractMode");
			if (gameReplayObtj != null)
			{
				mReplay = gameReplayObtj.Replay;
				mReplayPlayer.SetReplay(mReplay);
			}
			mPlaybackReplay = (mReplay != null);
		}
		// Looked up once here; UpdateGui, UpdateStats and the attack handlers read CameraType from
		// it without a null check.
		mCameraFollowScript = Onslaught.Instance.GetComponentInChildren<CameraFollow>();
		if (mCameraFollowScript == null)
		{
			Debug.LogError("Camera Script not found!");
		}
		
		//initialize level max
		mLevelMaxInfo = Onslaught.Instance.GameSettings.GetLevelMaxInfo();
		// The fallback sets level max to 1, so UpdateStats asks for the level-up value of level 0
		// and treats level 1 as max.
		if (mLevelMaxInfo == null)
		{
			Debug.LogWarning("LevelMax info not found! Creating dummy one.");
			mLevelMaxInfo = new LevelMaxInfo();
			mLevelMaxInfo.mLevelMax = 1;
		}
		
		mInitialized = true;
	}
	
	/// <summary>
	/// Clears both the recorder and the player, so the next Update starts whichever of them is
	/// enabled again.
	/// </summary>
	public void Reset()
	{
		mReplayRecorder.Reset();
		mReplayPlayer.Reset();
	}
	
	/// <summary>
	/// Runs after Awake on first activation and on every re-enable. It refreshes the unlocked
	/// specials, shows the HUD, and applies the current gamepad or touch layout.
	/// </summary>
	private void OnEnable()
	{
		// Re-init the special attack button states
		InitSpecialAttackButtons();
		Show();
		PositionButtonsForControlScheme();
	}
	
	private void OnDisable()
	{
		Hide();
	}
	
	/// <summary>
	/// Redraws the visible controls each frame after stats are set.
	/// </summary>
	private void UpdateGui()
	{
		if (!mInitialized)
		{
			return;
		}
		
		// With a gamepad, slots 0 and 1 (the attack buttons) are not updated, matching their
		// textures being hidden in PositionButtonsForControlScheme.
		if (Onslaught.Instance.Options.UseGamepad)
		{
			for (int i = 2; i < (int)ButtonID.BTN_MAXID; ++i)
			{
				buttons[i].Update();
			}
		} else {
			for (int i = 0; i < (int)ButtonID.BTN_MAXID; ++i)
			{
				buttons[i].Update();
			}
		}
		playerStats.Update();
		// The boss bar is updated only during the boss-battle camera; at other times it keeps
		// whatever it last drew.
		if (mCameraFollowScript.CameraType == CameraFollow.eCameraType.kBossBattle)
		{
			bossStats.Update();
		}
		moveControl.Update();
		
		// Hide(true) on the key icons is repeated every frame they are not needed.
		if (showKey)
		{
			keyBtn.Show();
			keyBtn.Update();
		} else {
			keyBtn.Hide(true);
		}
		
		if (showKey2)
		{
			keyBtn2.Show();
			keyBtn2.Update();
		} else {
			keyBtn2.Hide(true);
		}
	}
	
	/// <summary>
	/// Converts the player's stats into 0–1 fractions for the health, experience and mana displays.
	/// It also derives the key-icon flags from inventory count and sets the boss bar during boss
	/// battles. Mana drives the power-sword sprite and every special's fill.
	/// </summary>
	private void UpdateStats()
	{


		//////////////////////////////////////////////////////////////
		// Update all the relevant stats and any controls depending on them
		
		// 1. Computation for the power sword mana state
		
		//We need the guard health value across different characters
		float mana = 0;
		// Experience is normalised within the current level's range; for example, Experience 150
		// with a range of 100–200 gives (150-100)/100 = 0.5.
		float exp = 0;
		float healthFactor = 1.0f;
		if (mParent.Player != null)
		{
			characterStats cStats = mParent.Player.GetComponent<characterStats>();
			if( cStats )
			{
				mana = cStats.Mana / cStats.MaxMana;
				exp = (cStats.Experience - cStats.MinExperience) / (float)(cStats.MaxExperience - cStats.MinExperience);
				healthFactor = cStats.Health / cStats.MaxHealth;

                // Leveling up is done during the next encounter, thus taking care of "level max"
                amiraController amiraCtrl = mParent.Player.GetComponent<amiraController>();
                // Level max is 1-based, hence the minus 1 when asking for the experience needed to
                // pass it; for level max 3 the threshold is GetLevelUpValueForNextLevel(2).
                int currentLevelMax = mLevelMaxInfo.mLevelMax;
                float levelMaxExp = Onslaught.Instance.GetLevelUpValueForNextLevel(currentLevelMax - 1);
                int level = amiraCtrl.Level;
                // Reaching the max level, or holding enough experience for it, pins the bar full
                // and shows "MAX" instead of the level number.
                if (level == currentLevelMax || cStats.Experience >= levelMaxExp)
                {
                    exp = 1.0f;
                    playerStats.SetValues(healthFactor, exp, "MAX");
                }
                else
                {
                    playerStats.SetValues(healthFactor, exp, level.ToString());
                }
			}
			InventoryManager inv = mParent.Player.GetComponent<InventoryManager>();
			if( inv )
			{
				// One inventory item shows the first key icon; two or more also show the second.
				showKey = (inv.GetNumItemsInInventory() > 0);
				showKey2 = (inv.GetNumItemsInInventory() > 1);
			}
		}
		
	    // During boss battles without a boss, only an error is logged and the boss bar keeps its
	    // previous value.
	    if( mCameraFollowScript.CameraType == CameraFollow.eCameraType.kBossBattle )
	    {
	        if(mParent.Boss != null)
	        {
	            //assume static boss for now
	            characterStats cStats = mParent.Boss.GetComponent<characterStats>();
	            if( cStats )
	            {
	                bossStats.SetValue(cStats.Health / cStats.MaxHealth);
	            }
				
	        }else{
	           Debug.LogError("Drawing boss health bar without an active boss");
	        }
	    }
		//Draw power sword/guard related items
		MultiSpriteButton pSword = (MultiSpriteButton)buttons[(int)ButtonID.BTN_POWERSWORD];
		// Mana stays 0 when there is no player or characterStats, which leaves the power sword
		// empty and not ready.
		pSword.SetValue(mana);
		
		// Manage specials
		SpecialButton specialBtn = (SpecialButton)buttons[(int)ButtonID.BTN_SPECIAL0];
		// The specials get the same mana fraction as the power sword.
		specialBtn.FillLAmount = mana;

		specialBtn = (SpecialButton)buttons[(int)ButtonID.BTN_SPECIAL1];
		specialBtn.FillLAmount = mana;

		specialBtn = (SpecialButton)buttons[(int)ButtonID.BTN_SPECIAL2];
		specialBtn.FillLAmount = mana;

		specialBtn = (SpecialButton)buttons[(int)ButtonID.BTN_SPECIAL3];
		specialBtn.FillLAmount = mana;

		specialBtn = (SpecialButton)buttons[(int)ButtonID.BTN_SPECIAL4];
		specialBtn.FillLAmount = mana;
		
		
	}
	
	/// <summary>
	/// Rebuilds this frame's hold state for every control from keys, gamepad and touches, then
	/// records or replays it. Order matters: holds are reset, keys set them, touches can add more,
	/// and replayed input finally overwrites the recorded controls.
	/// </summary>
	private void TranslateInput()
	{
		mTouchPoints.Clear();
		
		// While time is stopped, the method returns before resetting holds, so buttons and the
		// move pad keep last frame's hold state.
		if (Time.timeScale < float.Epsilon)
		{
			return;
		}
		
		int touchCount = Input.touchCount;
		// Touches are ignored entirely when the gamepad option is on.
		if (!Onslaught.Instance.Options.UseGamepad 
			&& touchCount > 0)
		{
			for (int i = 0; i < touchCount; i++)
			{
				Touch t = Input.touches[i];
				mTouchPoints.Add(new Vector3(t.position.x, t.position.y, 0.0f));
			}
		}
		
		#region Reset all to unpressed
		// With a gamepad, the power sword's hold is kept across frames; its ProcessKeys clears it
		// on a timer instead.
		for (int i = 0; i < (int)ButtonID.BTN_MAXID; ++i)
		{
			if (!Onslaught.Instance.Options.UseGamepad || (Onslaught.Instance.Options.UseGamepad && i != (int)ButtonID.BTN_POWERSWORD))
			{
				// if using gamepad we dont want to reset the powersword button state because we need it to check for its current state
				// since the button state will be compared with the input from keyboard/controller
				buttons[i].ResetHoldState();
			}
		}
		moveControl.ResetHoldState();
		#endregion
		
		#region Compare with keys (keyboard or gamepad) and set press states
		// Every button reads keys or gamepad input before touches, so a touch can only add holds,
		// never clear one set by a key.
		for (int i = 0; i < (int)ButtonID.BTN_MAXID; ++i)
		{
			buttons[i].ProcessKeys();
		}
		moveControl.ProcessKeys();
		#endregion
		
		#region Compare with touches and set press states
		// Cleared here so a frame without move input sends no stale direction to the attack
		// handlers.
		moveInputDir = Vector3.zero;
		moveInputVec = Vector3.zero;
		if (mTouchPoints.Count > 0)
		{
			// Any touch that lands on no control marks the specials to close; the flag is only
			// changed inside this block, so frames without touches keep the previous value.
			closeSpecials = true;
			// Limitation
			// - it does not handle overlapping buttons and will
			// trigger all of them. In the simple scale of things
			// it will probably be OK, but owners should try to
			// avoid putting buttons over another
			for (int i = 0; i < mTouchPoints.Count; ++i)
			{
				Vector3 touch = mTouchPoints[i];
				Vector3 ht = touch;
				
				// Each touch presses at most one button (the first in ButtonID order that claims
				// it) but is still tested against the move pad.
				for (int j = 0; j < (int)ButtonID.BTN_MAXID; ++j )
				{
					if (buttons[j].ProcessTouch(ht))
					{
						closeSpecials = false;
						break;
					}
				}
				// A touch claimed by a button can also drive the move pad if the two areas
				// overlap.
				if (moveControl.ProcessTouch(ht))
				{
					closeSpecials = false;
				}
			}
		}
		#endregion
		
		// Recording captures the holds after all live input has been applied.
		if (mRecordReplay)
		{
			RecordCurrentFrame();
			
			// temporairy enable/disable recording
			if (Input.GetKey(KeyCode.Backspace))
			{
				Debug.Log("Replay Recording: OFF");
				mRecordReplay = false;
				mReplayRecorder.Stop();
				mReplayRecorder.SaveReplayToFile(ReplayFilename);
			}
		}
		
		// Once playback ends, the active chapter is reset, which starts the level over.
		if (mPlaybackReplay)
		{
			ReplayCurrentFrame();
			
			if (mReplayPlayer.IsFinished)
			{
				mReplayPlayer.Stop();
				
				// restart level
				chapterBase activeChapter = Onslaught.Instance.ActiveChapter;
				if (activeChapter != null)
				{
					activeChapter.Reset();
				}
			}
		}
	}
	
	/// <summary>
	/// Per-frame driver: handles the recording toggle, starts the recorder or player when needed,
	/// then runs input, execution, stats and drawing in that order.
	/// </summary>
	void Update()
	{
		if (!mInitialized)
		{
			return;
		}
		
		// temporairy enable/disable recording
		if (Input.GetKeyUp(KeyCode.Backslash))
		{
			// The toggle frame returns early, so no input is processed or executed on that frame.
			mRecordReplay = !mRecordReplay;
			Debug.Log("Replay Recording: " + (mRecordReplay ? "ON" : "OFF"));
			return;
		}
		
		// The recorder and player are started lazily, so a Reset or a finished replay gets a fresh
		// start on the next frame.
		if (mRecordReplay && !mReplayRecorder.Active)
		{
			mReplayRecorder.Start();
		}
		if (mPlaybackReplay && !mReplayPlayer.Active)
		{
			mReplayPlayer.Start();
		}
		
		TranslateInput();
		
		// Execute certain events before others to create a perception of
		// priority, as individual buttons have no character of its own.
		moveControl.Execute();
		// The move pad runs first, so moveInputDir, which the attack handlers read, already holds
		// this frame's direction when the buttons execute.
		for (int i = 0; i < (int)ButtonID.BTN_MAXID; ++i)
		{
			buttons[i].Execute();
		}
		
		// Runs after the buttons execute, so a stray touch closes the specials only after any
		// special pressed in the same frame has fired.
		if (closeSpecials)
		{
			hideAllSpecials();
		}
				
		UpdateStats();
		
		UpdateGui();
	}
	#region PowerSword and guard item handlers
	
	/// <summary>
	/// Started and stopped by name, because Unity's StopCoroutine(string) only stops coroutines
	/// started with the string overload.
	/// </summary>
	private IEnumerator specialsTimer(){
		yield return new WaitForSeconds(5);
		hideAllSpecials();
	}
	
	/// <summary>
	/// Opens the special buttons and hides the power sword, doing nothing if they are already open.
	/// In touch/keyboard mode, a 5-second timer closes them again; with a gamepad, any pending
	/// timer is cancelled.
	/// </summary>
	private void showAllSpecials ()
	{
        if (!specialsActivated)
        {
            // When using mouse/keyboard, close specials after 5 seconds idle is brought up
            // When gamepad is used, special buttons can be closed only by toggle open/close
            if (!Onslaught.Instance.Options.UseGamepad)
            {
                StopCoroutine("specialsTimer");
                StartCoroutine("specialsTimer");
            }
            else
            {
                StopCoroutine("specialsTimer");
            }
            
			buttons[(int)ButtonID.BTN_SPECIAL0].Show();
			buttons[(int)ButtonID.BTN_SPECIAL1].Show();
			buttons[(int)ButtonID.BTN_SPECIAL2].Show();
			buttons[(int)ButtonID.BTN_SPECIAL3].Show();
			buttons[(int)ButtonID.BTN_SPECIAL4].Show();
			
			// Hide guard button
			buttons[(int)ButtonID.BTN_POWERSWORD].Hide(true);
			
			specialsActivated = true;
		}
	}
	/// <summary>
	/// Closes the specials and brings back the power sword, doing nothing if the specials are not
	/// open. `immediate` is passed to Hide; Show and Hide call it with true.
	/// </summary>
	void hideAllSpecials (bool immediate = false)
	{
		if (specialsActivated)
		{
			//hide them
			StopCoroutine("specialsTimer");
			
			buttons[(int)ButtonID.BTN_SPECIAL0].Hide(immediate);
			buttons[(int)ButtonID.BTN_SPECIAL1].Hide(immediate);
			buttons[(int)ButtonID.BTN_SPECIAL2].Hide(immediate);
			buttons[(int)ButtonID.BTN_SPECIAL3].Hide(immediate);
			buttons[(int)ButtonID.BTN_SPECIAL4].Hide(immediate);
			
			// Show guard button
			buttons[(int)ButtonID.BTN_POWERSWORD].Show();
			
			specialsActivated = false;
		}
	}
	
	#endregion
	
	#region Canvas Methods
	/// <summary>
	/// Shows every control and then immediately closes the specials, so the HUD opens with the
	/// power sword visible and the specials hidden.
	/// </summary>
	private void Show()
	{
		playerStats.Show();
		for (int i = 0; i < (int)ButtonID.BTN_MAXID; ++i)
		{
			buttons[i].Show();
		}

		// Forced to true so hideAllSpecials does not return early and actually hides the specials
		// that were just shown.
		specialsActivated = true;
		hideAllSpecials(true);
		if (mCameraFollowScript != null 
			&& mCameraFollowScript.CameraType == CameraFollow.eCameraType.kBossBattle)
		{
			bossStats.Show();
		}
		moveControl.Show();
		if (showKey)
		{
			keyBtn.Show();
		}
		
		if (showKey2)
		{
			keyBtn2.Show();
		}
	}

	/// <summary>
	/// Hides every control, including the boss bar and key icons.
	/// </summary>
	private void Hide()
	{
		playerStats.Hide(true);
		for (int i = 0; i < (int)ButtonID.BTN_MAXID; ++i)
		{
			buttons[i].Hide(true);
		}

		bossStats.Hide(true);
		moveControl.Hide(true);

		// Forced to true so hideAllSpecials runs. It shows the power sword again as a side effect,
		// hence the explicit Hide that follows.
		specialsActivated = true;
		hideAllSpecials(true);
		buttons[(int)ButtonID.BTN_POWERSWORD].Hide(true);
		
		keyBtn.Hide(true);
		keyBtn2.Hide(true);
	}
	#endregion

	/// <summary>
	/// Snapshots this frame's move pad and the holds of the attack and special buttons into one
	/// replay input. The power sword and Y button are not recorded.
	/// </summary>
	private void RecordCurrentFrame()
	{
		GameReplayInput inputDevice = new GameReplayInput();
		inputDevice.MoveGuiTouch = moveControl.MoveGuiTouch;
		inputDevice.MoveHold = moveControl.Hold;
		inputDevice.AttackHold = buttons[(int)ButtonID.BTN_NORMALATTACK].hold;
		inputDevice.StrongAttackHold = buttons[(int)ButtonID.BTN_STRONGATTACK].hold;
		inputDevice.SpecialHold[0] = buttons[(int)ButtonID.BTN_SPECIAL0].hold;
		inputDevice.SpecialHold[1] = buttons[(int)ButtonID.BTN_SPECIAL1].hold;
		inputDevice.SpecialHold[2] = buttons[(int)ButtonID.BTN_SPECIAL2].hold;
		inputDevice.SpecialHold[3] = buttons[(int)ButtonID.BTN_SPECIAL3].hold;
		inputDevice.SpecialHold[4] = buttons[(int)ButtonID.BTN_SPECIAL4].hold;
		mReplayRecorder.AddInput(inputDevice);
		
		// record player stats and levels
		mReplayRecorder.RecordCharacterStates();
	}

	/// <summary>
	/// Overwrites the same fields RecordCurrentFrame captured with the player's current input.
	/// Because it runs after touch processing, replayed holds replace live input for those
	/// controls.
	/// </summary>
	private void ReplayCurrentFrame()
	{
		GameReplayInput inputDevice = mReplayPlayer.GetInput();
		moveControl.MoveGuiTouch = inputDevice.MoveGuiTouch;
		moveControl.Hold = inputDevice.MoveHold;
		buttons[(int)ButtonID.BTN_NORMALATTACK].hold = inputDevice.AttackHold;
		buttons[(int)ButtonID.BTN_STRONGATTACK].hold = inputDevice.StrongAttackHold;
		buttons[(int)ButtonID.BTN_SPECIAL0].hold = inputDevice.SpecialHold[0];
		buttons[(int)ButtonID.BTN_SPECIAL1].hold = inputDevice.SpecialHold[1];
		buttons[(int)ButtonID.BTN_SPECIAL2].hold = inputDevice.SpecialHold[2];
		buttons[(int)ButtonID.BTN_SPECIAL3].hold = inputDevice.SpecialHold[3];
		buttons[(int)ButtonID.BTN_SPECIAL4].hold = inputDevice.SpecialHold[4];
		
		// we 'record' player stats only for debugging so we don't need to replay the stats here
		
		mReplayPlayer.UpdateCharacters();
	}

	/// <summary>
	/// Receives the move pad's vector, with x and z in -1..1, from MoveControl.Execute.
	/// </summary>
	private void OnMoveControl(Vector3 moveVec)
	{
		// The pad vector is rotated into camera space, then flattened and normalised so the
		// direction is horizontal. For example, pad (1,0,0) becomes the camera's right vector with
		// y removed.
		moveInputVec = mCameraFollowScript.transform.TransformDirection(moveVec);
		moveInputVec.y = 0.0f;
		moveInputDir = moveInputVec.normalized;

		// A pending evade is consumed here, so it fires once and replaces that frame's move
		// message.
		if (moveControl.EvadeTriggered)
		{
			mInputParams.mEvade.mDirection = moveInputDir;
			mParent.Player.SendMessage("EvadeMessage", mInputParams.mEvade);
			moveControl.EvadeTriggered = false;
		}
		else
		{
			mInputParams.mMove.mInput = moveInputVec;
			mParent.Player.SendMessage("MoveDirectionMessage", mInputParams.mMove);
		}
	}

	#region display status
	/// <summary>
	/// Outside boss battles the attack follows the current move direction (zero when the pad is
	/// idle); in boss battles it uses the camera's forward vector.
	/// </summary>
	public void onPressStrongAttack()
	{
		if (mCameraFollowScript.CameraType != CameraFollow.eCameraType.kBossBattle)
		{
			mInputParams.mAttack.mDirection = moveInputDir;
		}
		else
		{
			mInputParams.mAttack.mDirection = mCameraFollowScript.transform.forward;
		}

		mInputParams.mAttack.mType = amiraController.eAttackType.kStrongAttack;
		mParent.Player.SendMessage("AttackMessage", mInputParams.mAttack);
		// The direction is cleared after sending; the normal attack handler does not clear it, but
		// sets it again each time it runs.
		mInputParams.mAttack.mDirection = Vector3.zero;
	}
	
	public void onPressNormalAttack()
	{
		if (mCameraFollowScript.CameraType != CameraFollow.eCameraType.kBossBattle)
		{
			mInputParams.mAttack.mDirection = moveInputDir;
		}
		else
		{
			mInputParams.mAttack.mDirection = mCameraFollowScript.transform.forward;
		}

		mInputParams.mAttack.mType = amiraController.eAttackType.kWeakAttack;
		mParent.Player.SendMessage("AttackMessage", mInputParams.mAttack);
	}
	#endregion
	
	#region Gamepad Y button Handling
	void OnYButtonPress()
	{
		if (Onslaught.Instance.Options.UseGamepad) // only effective for gamepad
		{
		}
	}
	#endregion
	
	#region PowerSword and guard item handlers
	/// <summary>
	/// Only gamepad mode opens the specials on press; touch/keyboard handles them on release.
	/// </summary>
	void OnPowerSwordPressBegin()
	{
		if (Onslaught.Instance.Options.UseGamepad)
		{
			showAllSpecials();
		}
	}
	
	/// <summary>
	/// Release handler: with a gamepad, release always closes the specials. Otherwise, each release
	/// toggles them open or closed.
	/// </summary>
	void OnPowerSwordPress()
	{
		if (Onslaught.Instance.Options.UseGamepad)
		{
			hideAllSpecials();
		}else if (specialsActivated) {
			hideAllSpecials();
		}else {
			showAllSpecials();
		}
	}
	
	/// <summary>
	/// Each special handler sends its ability to the player and then closes the special row.
	/// </summary>
	void OnSpecial0 ()
	{
		mParent.Player.SendMessage("SpecialAbilityMessage", amiraController.eSpecialAbilityType.kBladeStorm);
		hideAllSpecials();
	}
	
	void OnSpecial1 ()
	{
		mParent.Player.SendMessage("SpecialAbilityMessage", amiraController.eSpecialAbilityType.kFireRing);
		hideAllSpecials();
	}
	
	void OnSpecial2 ()
	{
		mParent.Player.SendMessage("SpecialAbilityMessage", amiraController.eSpecialAbilityType.kLightningChain);
		hideAllSpecials();
	}
	
	void OnSpecial3 ()
	{
		mParent.Player.SendMessage("SpecialAbilityMessage", amiraController.eSpecialAbilityType.kEchoWake);
		hideAllSpecials();
	}
	
	void OnSpecial4 ()
	{
		mParent.Player.SendMessage("SpecialAbilityMessage", amiraController.eSpecialAbilityType.kPetriFreeze);
		hideAllSpecials();
	}
	
	/// <summary>
	/// Sets each special's Enabled flag from chapter progress. Special0 is always on. In the last
	/// chapter or beyond, every special and the Y button are enabled. Otherwise chapter i maps to
	/// button BTN_SPECIAL1 + i and is enabled only if that chapter has been completed at least
	/// once.
	/// </summary>
	public void InitSpecialAttackButtons ()
	{		
		// special 0: tornado is always enabled
		buttons[(int)ButtonID.BTN_SPECIAL0].Enabled = true;
		
		int currentChapter = Onslaught.Instance.CurrentChapter;
		// For example, with 5 chapters, any currentChapter of 4 or more takes this branch.
		if (currentChapter >= Onslaught.Instance.PersistentData.kNumChapters-1)
		{
			// last level, enable all, dont bother to check if its been completed
			buttons[(int)ButtonID.BTN_SPECIAL1].Enabled = true;
			buttons[(int)ButtonID.BTN_SPECIAL2].Enabled = true;
			buttons[(int)ButtonID.BTN_SPECIAL3].Enabled = true;
			buttons[(int)ButtonID.BTN_SPECIAL4].Enabled = true;
			// yButton is also enabled there
			buttons[(int)ButtonID.BNT_JOYY].Enabled = true;
		}else{
			//enable moves for remaining levels
			for(int i=Onslaught.Instance.PersistentData.kNumChapters-2;i>currentChapter;--i)
			{
				// Chapter 0 maps to Special1 (index 5), chapter 1 to Special2 (index 6), and so
				// on. With 5 chapters, the highest index checked is chapter 3, giving 8
				// (Special4). Together the two loops cover chapters kNumChapters-2 down to 0 with
				// identical logic.
				int buttonIndex = (int)ButtonID.BTN_SPECIAL1 + i;
				if (Onslaught.Instance.GetChapterCompleteCount(i) > 0)
				{
					buttons[buttonIndex].Enabled = true;
					// enable yButton if corresponding button index is greater or equal 6
					if (buttonIndex >= (int)ButtonID.BTN_SPECIAL2)
					{
						buttons[(int)ButtonID.BNT_JOYY].Enabled = true;
					}
				}else{
					buttons[buttonIndex].Enabled = false;
				}
			}
			//enable moves for current level
			for(int i=currentChapter;i>=0;--i)
			{
				// Once any chapter from 1 upward is completed, the Y button is enabled. Nothing in
				// this method disables it again.
				int buttonIndex = (int)ButtonID.BTN_SPECIAL1 + i;
				if (Onslaught.Instance.GetChapterCompleteCount(i) > 0)
				{
					buttons[buttonIndex].Enabled = true;
					// enable yButton if corresponding button index is greater or equal 6
					if (buttonIndex >= (int)ButtonID.BTN_SPECIAL2)
					{
						buttons[(int)ButtonID.BNT_JOYY].Enabled = true;
					}
				}else{
					buttons[buttonIndex].Enabled = false;
				}
			}
		}
	}
	#endregion
	
	#region GUI Positioning
	/// <summary>
	/// Moves the power sword and specials to the gamepad row or back to the touch layout and
	/// measures them with the handedness flags. With a gamepad, it also hides the textures of the
	/// attack buttons and move pad.
	/// </summary>
	public void PositionButtonsForControlScheme()
	{
		if (Onslaught.Instance.Options.UseGamepad)
		{
			float buttonOffset = mGamepadXOffset;
			// With a gamepad, the power sword sits at (15,15), and each special follows 120 to the
			// right: 135, 255, 375, 495 and 615.
			mSpecialButtonX = mGamepadButtonX; mSpecialButtonY = mGamepadButtonY;
			
			mSpec0ButtonX = mGamepadButtonX + buttonOffset; 
			buttonOffset += mGamepadXOffset;
			mSpec0ButtonY = mGamepadButtonY;

			mSpec1ButtonX = mGamepadButtonX + buttonOffset; 
			buttonOffset += mGamepadXOffset;
			mSpec1ButtonY = mGamepadButtonY;

			mSpec2ButtonX = mGamepadButtonX + buttonOffset; 
			buttonOffset += mGamepadXOffset;
			mSpec2ButtonY = mGamepadButtonY;

			mSpec3ButtonX = mGamepadButtonX + buttonOffset; 
			buttonOffset += mGamepadXOffset;
			mSpec3ButtonY = mGamepadButtonY;

			mSpec4ButtonX = mGamepadButtonX + buttonOffset; 
			buttonOffset += mGamepadXOffset;
			mSpec4ButtonY = mGamepadButtonY;
		}else{
			// Back to keyboard/touch pos
			mSpecialButtonX = 385f;
			mSpecialButtonY = 48f;
			mSpec0ButtonX = 431f;
			mSpec0ButtonY = 46f;
			mSpec1ButtonX = 386f;
			mSpec1ButtonY = 190f;
			mSpec2ButtonX = 291f;
			mSpec2ButtonY = 334f;
			mSpec3ButtonX = 147f;
			mSpec3ButtonY = 418f;
			mSpec4ButtonX = 3f;
			mSpec4ButtonY = 438f;
		}
		
		// Measure must follow the coordinate update, since the new positions take effect only
		// through this call.
		buttons[(int)ButtonID.BTN_POWERSWORD].Measure(mSpecialButtonX, mSpecialButtonY, mAttackAlign);
		buttons[(int)ButtonID.BTN_SPECIAL0].Measure(mSpec0ButtonX, mSpec0ButtonY, mAttackAlign);
		buttons[(int)ButtonID.BTN_SPECIAL1].Measure(mSpec1ButtonX, mSpec1ButtonY, mAttackAlign);
		buttons[(int)ButtonID.BTN_SPECIAL2].Measure(mSpec2ButtonX, mSpec2ButtonY, mAttackAlign);
		buttons[(int)ButtonID.BTN_SPECIAL3].Measure(mSpec3ButtonX, mSpec3ButtonY, mAttackAlign);
		buttons[(int)ButtonID.BTN_SPECIAL4].Measure(mSpec4ButtonX, mSpec4ButtonY, mAttackAlign);
		
		// The gamepad branch hides only the textures; the attack buttons and move pad still exist.
		if (Onslaught.Instance.Options.UseGamepad)
		{
			buttons[(int)ButtonID.BTN_NORMALATTACK].HideTextureOnly();
			buttons[(int)ButtonID.BTN_STRONGATTACK].HideTextureOnly();
			moveControl.HideTextureOnly();
		}
		
		// Always hide gamepad Y button since its clashing with special 0 button
		buttons[(int)ButtonID.BNT_JOYY].Hide(true);
	}
	#endregion
	/// <summary>
	/// Virtual joystick: converts a touch, arrow key or analog stick position inside its rect into
	/// a move vector for moveCallback, and detects evade from repeated taps or the gamepad evade
	/// button. Each frame it expects ResetHoldState, then ProcessKeys, then ProcessTouch, then
	/// Execute.
	/// </summary>
	public class MoveControl : UIControl
	{
		public delegate void callbackFn();
		public delegate void onMovecallbackFn(Vector3 moveVec);
		public callbackFn releaseCallback = null;
		public onMovecallbackFn moveCallback = null;

		private const float mkDoubleTapTimeOut = 0.5f;

		/// <summary>
		/// Set by an arrow key or by releasing the pad; a following touch within 0.5 s of the last
		/// timer start turns it into an evade.
		/// </summary>
		private bool					mTabTriggered = false;
		private GUITexture 				mMoveStickGuiTexture;
		private float					mDoubleTapStartTime = 0f;
		private Vector3 				moveInputVec;
		private bool					mEvadeTriggered;
		private Vector3 				mMoveGUITouch = Vector3.zero;
		/// <summary>
		/// The touch rect is enlarged by half its size on each side, clamped to a 1366x768 screen
		/// scaled by DPI. It is used while the pad was already held, so a drag that slides past the
		/// edge keeps control.
		/// </summary>
		private Rect					mGuardRect;
		private Vector3					mCenter;
		/// <summary>
		/// The farthest the stick centre may move from mCenter, equal to the pad's half-width minus
		/// half the scaled stick texture width.
		/// </summary>
		private float					mRadius;
		private bool					mHold;
		/// <summary>
		/// Last frame's hold, captured by ResetHoldState; it chooses between the enlarged and
		/// normal touch rect and marks a release in Execute.
		/// </summary>
		private bool					mPreviousHold;
		private float					mHoldTime;
		private MultiSpriteButton		mPowerSwordBtn;

		public MoveControl(string name, Transform parent, MultiSpriteButton powerSwordBtn) : base(name, parent)
		{
			mPowerSwordBtn = powerSwordBtn;
		}

		public bool EvadeTriggered
		{
			get { return mEvadeTriggered; }
			set { mEvadeTriggered = value; }
		}

        public bool Hold
        {
            get { return mHold; }
            set { mHold = value; }
        }

        public Vector3 MoveGuiTouch
        {
            get { return mMoveGUITouch; }
            set { mMoveGUITouch = value; }
        }

        /// <summary>
        /// Reuses an existing GameObject with the derived name if one is found in the scene, and
        /// adds the GUITexture only once. Zero local scale lets the legacy GUITexture's pixelInset
        /// alone set its screen rect.
        /// </summary>
        public Texture2D MoveStickTexture
        {
            set
            {
                string moveStickGuiTextureName = ControlGo.name + "MoveStickTexture";
                GameObject go = GameObject.Find(moveStickGuiTextureName);
                if (go == null)
                {
                    go = new GameObject(moveStickGuiTextureName);
                    go.transform.parent = ControlGo.transform;
                    go.transform.localScale = Vector3.zero;
                    go.transform.localPosition = new Vector3(0, 0, 1);
                }
                
                if (mMoveStickGuiTexture == null)
                {
                    mMoveStickGuiTexture = go.AddComponent<GUITexture>();
                }
                mMoveStickGuiTexture.texture = value;
            }
        }
		#region UIControl implementation
		/// <summary>
		/// Derives the enlarged touch rect, the centre and the stick radius from the measured rect.
		/// It needs the stick texture already set. For example, a rect from x 30 to 230 becomes 0
		/// to 330 after clamping. With a width of 200 and a 64-pixel stick at scale 1, the radius
		/// is 100-32 = 68.
		/// </summary>
		protected override void OnMeasure()
		{
			mGuardRect = rect;
			mGuardRect.xMin = Mathf.Clamp(rect.xMin - rect.width*0.5f, 0, 1366f*LayoutManager.ScaleFactorBasedOnDPI.x);
			mGuardRect.xMax = Mathf.Clamp(rect.xMax + rect.width*0.5f, 0, 1366f*LayoutManager.ScaleFactorBasedOnDPI.x);
			mGuardRect.yMin = Mathf.Clamp(rect.yMin -  rect.height*0.5f, 0, 768f*LayoutManager.ScaleFactorBasedOnDPI.y);
			mGuardRect.yMax = Mathf.Clamp(rect.yMax + rect.height*0.5f, 0, 768f*LayoutManager.ScaleFactorBasedOnDPI.y);
			
			mCenter = new Vector3((rect.xMax+rect.xMin) * 0.5f, (rect.yMax+rect.yMin) * 0.5f, 0.0f);
			mRadius = rect.width*0.5f - mMoveStickGuiTexture.texture.width * 0.5f * LayoutManager.ScaleFactorBasedOnDPI.x;
		}

		/// <summary>
		/// Must run before ProcessKeys and ProcessTouch each frame, so holds only last while input
		/// keeps setting them.
		/// </summary>
		public void ResetHoldState()
		{
			mPreviousHold = mHold;
			mHold = false;
		}

		public void ProcessKeys()
		{
			float x = (rect.xMax + rect.xMin) * 0.5f;
			float y = (rect.yMax + rect.yMin) * 0.5f;
			bool  set = false;

			// Analog axes are only used with a gamepad; keyboard arrows always move the stick to
			// the full edge.
			float xAxis = Input.GetAxis("Horizontal");
			float yAxis = Input.GetAxis("Vertical");
			if (!Onslaught.Instance.Options.UseGamepad) // do not allow analog input for keyboard (at least for now)
			{
				xAxis = 0.0f;
				yAxis = 0.0f;
			}

			// An arrow key beats the analog axis on the same side. For example, axis 0.5 with no
			// arrow puts x halfway from the centre to xMax. If both arrows on an axis are held,
			// the later check (left or down) wins.
			if (Input.GetKey(KeyCode.RightArrow))
			{
				x = rect.xMax;
				set = true;
				mTabTriggered = true;
			} else if (xAxis > 0.0f)
			{
                x = Mathf.Lerp((rect.xMax + rect.xMin) * 0.5f, rect.xMax, xAxis);
				set = true;
			}

			if (Input.GetKey(KeyCode.LeftArrow))
			{
				x = rect.xMin;
				set = true;
				mTabTriggered = true;
			} else if (xAxis < -0.0f)
			{
                x = Mathf.Lerp((rect.xMax + rect.xMin) * 0.5f, rect.xMin, Mathf.Abs(xAxis));
				set = true;
			}

			if (Input.GetKey(KeyCode.UpArrow))
			{
				y = rect.yMax;
				set = true;
				mTabTriggered = true;
			} else if (yAxis > 0.0f)
			{
                y = Mathf.Lerp((rect.yMax + rect.yMin) * 0.5f, rect.yMax, yAxis);
				set = true;
			}

			if (Input.GetKey(KeyCode.DownArrow))
			{
				y = rect.yMin;
				set = true;
				mTabTriggered = true;
			}else if (yAxis < -0.0f)
			{
                y = Mathf.Lerp((rect.yMax + rect.yMin) * 0.5f, rect.yMin, Mathf.Abs(yAxis));
				set = true;
			}

			// With a gamepad, evade follows the EvadeModifier button directly, except while the
			// power sword is enabled, ready and SpecialModifier is held.
			if (Onslaught.Instance.Options.UseGamepad)
			{
				if (Input.GetButton("EvadeModifier"))
				{
					if(mPowerSwordBtn.Enabled && mPowerSwordBtn.isReady && Input.GetButton("SpecialModifier"))
					{
						mEvadeTriggered = false;
					}else{
						// Disable evade while shooting powersword
						mEvadeTriggered = true;
					}
				}else{
					mEvadeTriggered = false;
				}
			}

			// Key input only sets the stick position if nothing has claimed the pad yet this
			// frame.
			if (mHold == false && set)
			{
				mMoveGUITouch.x = x;
				mMoveGUITouch.y = y;
				mHold = true;
			}
		}

		/// <summary>
		/// Claims a touch that falls inside the pad (the enlarged rect if the pad was held last
		/// frame) and moves the stick there. A tap that follows a pending trigger within 0.5 s
		/// raises an evade; a slower one restarts the timer. Returns whether the pad is held, which
		/// may already be true from keys.
		/// </summary>
		public bool ProcessTouch(Vector3 guiTouch)
		{
			Rect r;

			if (mPreviousHold)
			{
				r = mGuardRect;
			} else {
				r = rect;
			}
			if (r.Contains(guiTouch))
			{
				mHold = true;
				mMoveGUITouch = guiTouch;

				// This will generate an evade if done twice within
				// a certain time window while the move bar is active,
				// no matter which repeated key is used (LeftArrow,
				// UpArrow, RightArrow or DownArrow)
				if ((Time.time - mDoubleTapStartTime) > mkDoubleTapTimeOut && mTabTriggered)
				{
					// Taps are too slow, restart timer
					mDoubleTapStartTime = Time.time;
				} else {
					mEvadeTriggered = mTabTriggered;
				}

				mTabTriggered = false;
			}

			return mHold;
		}

		/// <summary>
		/// When held, clamps the stick to mRadius and divides by it, so each component ends up in
		/// -1..1. Screen y maps to world z. For example, centre (130,130), radius 68 and touch
		/// (230,130) clamp to (198,130), which gives (1,0,0). On release it marks a pending tap and
		/// calls releaseCallback if one is assigned and the pad was held.
		/// </summary>
		public void Execute()
		{
			moveInputVec = Vector3.zero;

			if (mHold)
			{
                mMoveGUITouch = mCenter + Vector3.ClampMagnitude(mMoveGUITouch - mCenter, mRadius);
                moveInputVec = mMoveGUITouch - mCenter;
				moveInputVec = new Vector3(moveInputVec.x, 0.0f, moveInputVec.y); // Set move direction to be on ground plane
				moveInputVec.x /= mRadius;
				moveInputVec.z /= mRadius;
				moveCallback(moveInputVec);
                mHoldTime += Time.deltaTime;
			} else {
				// Releasing after a held frame arms the double-tap, so touch, lift and touch again
				// can trigger an evade.
				mTabTriggered = mPreviousHold ? true : mTabTriggered;
				if (releaseCallback != null && mHoldTime > 0.0f) {
					releaseCallback();
				}
				mHoldTime = 0.0f;
			}
		}
		
		/// <summary>
		/// With a gamepad, the stick image stays hidden and the base image is turned off after the
		/// base class shows it.
		/// </summary>
		protected override void OnShow ()
		{
			base.OnShow ();
			
			if (mMoveStickGuiTexture != null && !Onslaught.Instance.Options.UseGamepad)
			{
				mMoveStickGuiTexture.enabled = true;
			}
			
			if (Onslaught.Instance.Options.UseGamepad)
			{
				mNormalGuiTexture.enabled = false;	// do not show the move base control image anymore
			}
		}
		
		protected override void OnHide ()
		{
			base.OnHide ();
			
			if (mMoveStickGuiTexture != null)
			{
				mMoveStickGuiTexture.enabled = false;
			}
		}
		
		/// <summary>
		/// Draws nothing with a gamepad. Otherwise it keeps the base over the measured rect and
		/// places the stick at the held position or centred in the pad.
		/// </summary>
		protected override void OnUpdate (Rect drawRect, float drawAlpha)
		{
			if (!isVisible || Onslaught.Instance.Options.UseGamepad)
			{
				return;
			}
			
			mNormalGuiTexture.pixelInset = rect;
            Vector2 center = new Vector2(mMoveStickGuiTexture.texture.width / 2.0f, mMoveStickGuiTexture.texture.height / 2.0f);
            center.Scale(LayoutManager.ScaleFactorBasedOnDPI);
            if (mHold)
            {
                // The stick's lower-left corner is the touch point minus half the scaled stick
                // size, clamped so the stick's centre stays within the pad rect.
                float posX = mMoveGUITouch.x - center.x;
                float lowerLimitX = rect.xMin - center.x;
                float upperLimitX = rect.xMax - center.x;
                float posY = mMoveGUITouch.y - center.y;
                float lowerLimitY = rect.yMin - center.y;
                float upperLimitY = rect.yMax - center.y;
                mMoveStickGuiTexture.pixelInset = new Rect(Mathf.Clamp(posX, lowerLimitX, upperLimitX),
                                                            Mathf.Clamp(posY, lowerLimitY, upperLimitY),
                                                            mMoveStickGuiTexture.texture.width * LayoutManager.ScaleFactorBasedOnDPI.x,
                                                            mMoveStickGuiTexture.texture.height * LayoutManager.ScaleFactorBasedOnDPI.y);
            } else {
                mMoveStickGuiTexture.pixelInset = new Rect(rect.xMin + rect.width * 0.5f - center.x,
                                                            rect.yMin + rect.height* 0.5f - center.y,
                                                            mMoveStickGuiTexture.texture.width * LayoutManager.ScaleFactorBasedOnDPI.x,
                                                            mMoveStickGuiTexture.texture.height * LayoutManager.ScaleFactorBasedOnDPI.y);
            }
		}
		#endregion
	}
	
	/// <summary>
	/// Boss health bar: a frame texture plus a fill texture whose width follows the 0–1 value from
	/// SetValue. The fill rect's position and height come from OnMeasure, and its width is
	/// recomputed on every update.
	/// </summary>
	public class BossStatsCtrl : UIControl
	{
		private GUITexture		mHealthBarGuiTexture;
		
		private float			mHealth;
		
		private Rect			mHealthProgressRect;
		
		public BossStatsCtrl(string name, Transform parent) : base(name, parent)
		{
			
		}
		
		/// <summary>
		/// Finds or creates the child object by derived name and adds the GUITexture only once; the
		/// fill sits at local z of -1, unlike the move stick at 1.
		/// </summary>
		public Texture2D HealthBarTexture
		{
			set {
				string healthBarguiTextureName = ControlGo.name + "HealthBarTexture";
				GameObject go = GameObject.Find(healthBarguiTextureName);
				if (go == null)
				{
					go = new GameObject(healthBarguiTextureName);
					go.transform.parent = ControlGo.transform;
					go.transform.localPosition = new Vector3(0, 0, -1);
					go.transform.localScale = Vector3.zero;
				}
				
				if (mHealthBarGuiTexture == null)
				{
					mHealthBarGuiTexture = go.AddComponent<GUITexture>();
				}
				mHealthBarGuiTexture.texture = value;
			}
		}
		
		
		#region UI Control implementation
		protected override void OnMeasure()
		{
			base.OnMeasure();
			
			Vector2 scaleFactorDPI = LayoutManager.ScaleFactorBasedOnDPI;
			Texture texture = mHealthBarGuiTexture.texture;
			// The fill starts 65 by 21 scaled pixels from the frame's corner with zero width;
			// OnUpdate sets the width.
			mHealthProgressRect = new Rect(65f*scaleFactorDPI.x + rect.x, 21.0f*scaleFactorDPI.y + rect.y, 0, texture.height*scaleFactorDPI.y);		
		}
		
		/// <summary>
		/// Only values above 1 are clamped here; OnUpdate clamps negative widths to 0.
		/// </summary>
		public void SetValue(float health)
		{
			if (health > 1.0f)
			{
				health = 1.0f;
			}
			mHealth = health;
		}
		
		protected override void OnShow ()
		{
			base.OnShow ();
			
			if (mHealthBarGuiTexture != null)
			{
				mHealthBarGuiTexture.enabled = true;
			}
		}
		
		protected override void OnHide ()
		{
			base.OnHide ();
				
			if (mHealthBarGuiTexture != null)
			{
				mHealthBarGuiTexture.enabled = false;
			}
		}
		
		protected override void OnUpdate (Rect drawRect, float drawAlpha)
		{
			if (!isVisible)
			{
				return;
			}
			Vector2 scaleFactorDPI = LayoutManager.ScaleFactorBasedOnDPI;
			mNormalGuiTexture.pixelInset = rect;
			Texture texture = mHealthBarGuiTexture.texture;
			// For example, health 0.4 with a 200-pixel fill texture at scale 1 gives a width of
			// 80.
			mHealthProgressRect.width = Mathf.Clamp(texture.width * mHealth, 0f, texture.width)*scaleFactorDPI.x;
			mHealthBarGuiTexture.pixelInset = mHealthProgressRect;
		}
		#endregion
	}
	
	/// <summary>
	/// Button with stacked fill sprites: SetValue turns a 0–1 value into a count of visible
	/// sprites, and a full value marks the button ready and shows the pulsing highlight. With a
	/// gamepad, its hold is driven by a readiness check and a short hold timer.
	/// </summary>
	public class MultiSpriteButton : UIButton
	{
		private List<GUITexture> mGuiTextures = new List<GUITexture>();
		private int numStates;
		private int currentState;
		private float fValue;
		/// <summary>
		/// Hold threshold in seconds, used only in gamepad mode.
		/// </summary>
		private float kHoldTimeUpdateFreq;
		
		public MultiSpriteButton(string name, Transform parent) : base(name, parent)
		{
			numStates = 0;
			currentState = 0;
			fValue = 0;
			isReady = false;
			kHoldTimeUpdateFreq = 0.017666668f;
		}
		
		/// <summary>
		/// A repeated nameId only swaps that sprite's texture without adding a state. A new nameId
		/// creates a child GUITexture at local z of 1 and counts one more state.
		/// </summary>
		public void AddTexture(Texture2D texture, string nameId)
		{
			for (int i=0; i < mGuiTextures.Count; ++i)
			{
				if (mGuiTextures[i].name == nameId)
				{
					mGuiTextures[i].texture = texture;
					return;
				}
				
			}
			
			GameObject go = new GameObject(nameId);
			go.transform.parent = ControlGo.transform;
			go.transform.localPosition = new Vector3(0, 0, 1);
			go.transform.localScale = Vector3.zero;

			GUITexture guiTex = go.AddComponent<GUITexture>();
			guiTex.texture = texture;
			mGuiTextures.Add(guiTex);
			++numStates;
		}
		#region UIButton Implementation
		/// <summary>
		/// Without a gamepad, this defers to UIButton. With a gamepad, it returns false when
		/// disabled and otherwise leaves hold unchanged until the value is full. When ready, a hold
		/// older than the threshold is cleared and then set again while the button is down.
		/// TranslateInput does not reset this button's hold with a gamepad, so hold carries across
		/// frames.
		/// </summary>
		public override bool ProcessKeys ()
		{
			if (!Onslaught.Instance.Options.UseGamepad)
			{
				return base.ProcessKeys ();
			}
			
			if (!isEnabled)
			{
				return false;
			}
			
			if (isReady == true)
			{
				if (holdTime > kHoldTimeUpdateFreq)
				{
					hold = false;
					holdTime = kHoldTimeEpsilon;
				}
				if (Input.GetButton(button))
				{
					hold = true;
				}
			}
			return hold;
		}
		
		
		// Beware that the update should be driven by the caller
		public void SetValue(float f)
		{
			// Only a value of 1 or more makes the button ready; anything lower clears readiness.
			if(f >= 1.0f)
			{
				f = 1.0f;
				isReady = true;
			}else{
				isReady = false;
			}
			fValue = f;
			
			// With three added sprites, the state is floor(4 * f): 0.5 gives 2, 0.75 gives 3, and
			// only 1.0 reaches 4 (= 1 + numStates), the highlight state.
			currentState = Mathf.FloorToInt((1+numStates) * fValue);
		}
		
		/// <summary>
		/// Shows every fill sprite; OnUpdate then hides those above currentState on the next draw.
		/// </summary>
		protected override void OnShow ()
		{
			base.OnShow();
			
			// Show all elements first
			for (int i=0; i < numStates; ++i)
			{
				if (mGuiTextures[i] != null)
				{
					mGuiTextures[i].enabled = true;
				}
			}
			
			// The highlight is shown only when the value is full.
			if (mHighlightGuiTexture != null
				&& currentState == 1 + numStates)
			{
				mHighlightGuiTexture.enabled = true;
			}
		}
		
		protected override void OnHide ()
		{
			base.OnHide();
			
			for (int i=0; i < numStates; ++i)
			{
				if (mGuiTextures[i] != null)
				{
					mGuiTextures[i].enabled = false;
				}
			}

			if (mHighlightGuiTexture != null
				&& currentState == 1 + numStates)
			{
				mHighlightGuiTexture.enabled = false;
			}
		}
		
		/// <summary>
		/// Lays the base and the first currentState fill sprites over drawRect and hides the rest.
		/// For example, state 2 shows sprites 0 and 1. At full value it also pulses the highlight.
		/// </summary>
		protected override void OnUpdate (Rect drawRect, float drawAlpha)
		{
			if (!isVisible)
			{
				return;
			}
			
			// Draw item
			mNormalGuiTexture.pixelInset = drawRect;
			for (int i=0; i < numStates; ++i)
			{
				if (i < currentState)
				{
					mGuiTextures[i].pixelInset = drawRect;
					mGuiTextures[i].enabled = true;
				} else {
					mGuiTextures[i].enabled = false;
				}
			}
			
			if (mHighlightGuiTexture != null)
			{
				if (currentState == 1 + numStates)
				{
					mHighlightGuiTexture.enabled = true;
					PulsateRect(drawRect, 10.0f, 5.0f);
				} else {
					mHighlightGuiTexture.enabled = false;
				}
			}
		}
		#endregion
	}
}
