/*
 * Runs the character customization menu: the player browses weapons and armor, equips one of each,
 * and views the special-attack crests earned on the current save slot. Start fetches skin styles
 * and builds fixed layout rects, then reads save data in a set order: crests and highest chapter,
 * level and experience bar, weapons, armor. Update turns button input into StepGUISelection and
 * OnControlPressed calls, which drive a small state machine held in mActiveType, mbPopUpActive and
 * mSelectedControlIndex; OnGUI draws purely from that state. Equipping writes the chosen asset to
 * persistent data and then rebuilds the player model in the active chapter and retargets the
 * camera. InitTextures loads the textures, OnDisable unloads them, and mTexturesInit records which
 * of the two ran last.
 */
using System;
using UnityEngine;

public class CharacterCustomizationGUI : OnslaughtBaseGUI
{
	//================================
	// Constants
	//================================~
	
	private const float mSceneX = 160f;
	private const float mSceneY = 110f;
	/// <summary>
	/// Left x of the level number by digit count; GetLevelExp picks one so a longer number starts
	/// 10 units further left, e.g. "7" at 151, "12" at 141, "100" at 131.
	/// </summary>
	private const float mLevel1DigitX = 151f;
	private const float mLevel2DigitX = 141f;
	private const float mLevel3DigitX = 131f;
	/// <summary>
	/// Sizes every crest array built in GetChapterCrests and bounds its loop; OnGUI iterates a
	/// literal 5 over the same arrays, so the two must agree.
	/// </summary>
	private const int kNumCrests = 5;
	/// <summary>
	/// Crests are drawn at three quarters of their background size, e.g. a 200 by 160 background
	/// gives a 150 by 120 rect.
	/// </summary>
	private const float kCrestScale = 0.75f;
	/// <summary>
	/// Transform.Find path, relative to the player's first child, of the bone that weapons are
	/// parented to; ChangeWeapon and ChangeArmor both depend on it matching the model hierarchy.
	/// </summary>
	private const string kAttachWeaponBone = "A:Dummy_Compensator/A:CATRigHub001_A/A:CATRigSpineCATRigSpine1_A/A:CATRigSpine2_A/A:CATRigSpine3_A/A:CATRigRArmCollarbone_A/A:CATRigRArm1_A/A:CATRigRArm2_A/A:CATRigRArmPalm_A/A:Attach_Weapon";

	/// <summary>
	/// The numeric value of each id indexes mControlRects, is stored in mSelectedControlIndex, and
	/// as a string is the GUI control name. The three main buttons must stay contiguous at 1 to 3
	/// and before kPrev, because StepGUISelection wraps on kStart and kPrev; kStart also means no
	/// popup is open, and kEnd sizes the rect array.
	/// </summary>
	private enum eControlIds
	{
		kStart = 0,
		kSpecial,
		kWeapon,
		kArmor,
		kPrev,
		kEquip,
		kNext,
		kBack,
		kEnd
	}
	
	//================================
	// Member Data
	//================================~
	Texture VerticalPlateTexture;

	GUIStyle mWeaponStyle;
	GUIStyle mArmorStyle;
	GUIStyle mSpecialStyle;
	GUIStyle mSpecialTitleStyle;

	GUIStyle mTitleStyle;
	GUIStyle mLevelStyle;	
	GUIStyle mTextStyle;
	GUIStyle mMaxStyle;

	GUIStyle mCrestAmiraStyle;
	GUIStyle mCrestBaronStyle;
	GUIStyle mCrestBishopStyle;
	GUIStyle mCrestTombreStyle;
	GUIStyle mCrestFroreStyle;
	GUIStyle mCrestLockedStyle;
	GUIStyle[] mCrestStyle;
	GUIStyle[] mCrestTitleStyle;

	GUIStyle[] mAttackStyle;

	GUIStyle mSpecial0Style;
	GUIStyle mSpecial1Style;
	GUIStyle mSpecial2Style;
	GUIStyle mSpecial3Style;

	GUIStyle mBladeStormStyle;
	GUIStyle mFireBreakStyle;
	GUIStyle mChainSparkStyle;
	GUIStyle mEchoWakeStyle;
	GUIStyle mPetriFreezeStyle;
	GUIStyle mLockedStyle;

	//The texture for the item stat box
	Texture2D mLockedWeaponTexture;
	Texture2D mLockedArmorTexture;

	Texture2D[] mItemArmorTexture;
	Texture2D[] mItemWeaponTexture;

	GUIStyle mStatEmptyStyle;
	GUIStyle mStatFullStyle;
	GUIStyle mStatBaseDmgStyle;
	GUIStyle mStatCritDmgStyle;
	GUIStyle mStatDefenseStyle;
	GUIStyle mStatEvasionStyle;
	GUIStyle mRightArrowStyle;
	GUIStyle mLeftArrowStyle;

    GUIStyle mPrevWeaponStyle;

    Texture2D mCurrWeaponTexture;
    GUIStyle mNextWeaponStyle;

    GUIStyle mPrevArmorStyle;

    Texture2D mCurrArmorTexture;
    GUIStyle mNextArmorStyle;

    GUIStyle mEquipStyle;
    GUIStyle mEquippedStyle;

	Texture2D mUnlockLvl2Texture;
	Texture2D mUnlockLvl3Texture;
	Texture2D mUnlockLvl4Texture;
	Texture2D mUnlockLvl5Texture;
	Texture2D mUnlockLvl6Texture;
	Texture2D mUnlockLvl7Texture;
	Texture2D mUnlockLvl8Texture;
	Texture2D mUnlockLvl9Texture;
	Texture2D mUnlockLvl10Texture;
	Texture2D mUnlockLvl11Texture;
	Texture2D mUnlockLvl12Texture;
	Texture2D mUnlockLvl13Texture;
	Texture2D mUnlockLvl14Texture;
	Texture2D mUnlockLvl15Texture;
	Texture2D mUnlockLvl16Texture;
	Texture2D mUnlockLvl17Texture;
	Texture2D mUnlockLvl18Texture;
	Texture2D mUnlockLvl19Texture;
	Texture2D mUnlockLvl20Texture;
	Texture2D mUnlockLvl21Texture;
	Texture2D mUnlockLvl22Texture;
	Texture2D mUnlockLvl23Texture;
	Texture2D mUnlockLvl24Texture;
	Texture2D mUnlockLvl25Texture;
	Texture2D mUnlockBossDeathTexture;

	GUIStyle mCameraRotateStyle;
	GUIStyle mCameraZoomStyle;

	/// <summary>
	/// Which popup is open: kSpecial, kWeapon or kArmor, or kStart when the right panel is closed.
	/// </summary>
	eControlIds mActiveType;

	Rect mLevelRect;
	Rect mMaxRect;
	Rect mLevelTextRect;
	Rect mTitleRect;
	Rect mSpecialsRect;
	Rect[] mCrestRect;
	Rect[] mSpecialTitleRect;
	Rect[] mSpecialAttackRect;
	Rect mVertRect;
	Rect mExpEmptyRect;
	Rect mExpFullRect;

	Rect mStatBaseDmgRect;
	Rect mStatCritDmgRect;
	Rect mStatEvasionRect;
	Rect mStatDefenseRect;


	Rect mBaseDmgEmptyRect;
	Rect[] mBaseDmgFullRect;

	Rect mCritDmgEmptyRect;
	Rect[] mCritDmgFullRect;

	Rect mEvasionEmptyRect;
	Rect[] mEvasionFullRect;

	Rect mDefenseEmptyRect;
	Rect[] mDefenseFullRect;

	Rect mWeapRect;
	Rect mArmorRect;

	Rect[] mUnlockWeapRect;
	Rect[] mUnlockArmorRect;

	Rect mCameraRotateRect;
	Rect mCameraZoomRect;

	/// <summary>
	/// Level text produced by GetLevelAndExperienceBar; its length chooses the text x offset.
	/// </summary>
	string mCurrLevel;

	/// <summary>
	/// Highest chapter number parsed from the save slot's region string; feeds the crest count and
	/// the experience bar.
	/// </summary>
	int mCurrChapter;
	/// <summary>
	/// Number of crests shown as unlocked; can exceed kNumCrests, in which case all five are
	/// unlocked.
	/// </summary>
	int mNumCrests;

	/// <summary>
	/// Browsed weapon index, kept within 0 to mNumWeapons - 1 by the Prev and Next handlers; it
	/// indexes every per-weapon array.
	/// </summary>
	int mCurrWeapon;
	int mNumWeapons;
	int mCurrArmor;
	int mNumArmor;
	/// <summary>
	/// True when the level helper reports the cap, so OnGUI draws the max badge instead of the
	/// level text.
	/// </summary>
	bool mbShowMax = false;
	
	bool[] mbCrestsUnlocked;

    /// <summary>
    /// Asset names currently applied to the player; SetWeaponAsset and SetArmorAsset compare
    /// against them so equipping the same item twice does not rebuild the model.
    /// </summary>
    string mCurrWeaponAsset;
    string mCurrArmorAsset;

	/// <summary>
	/// While true, Update returns before any input handling, including the base class update.
	/// </summary>
	bool mIsWaitingConfirmation;
	/// <summary>
	/// True while the right-side panel for mActiveType is open; it switches StepGUISelection from
	/// focus cycling to item browsing and changes what kBack does.
	/// </summary>
	bool mbPopUpActive;

	/// <summary>
	/// Exactly one entry is true after EquipItem runs; the arrays are sized to the item counts in
	/// GetWeapons and GetArmor.
	/// </summary>
	bool[] mbEquippedWeapons;
	bool[] mbEquippedArmor;

	/// <summary>
	/// Per-item lock flags for the current save slot, copied from the stat tables when the lists
	/// are built.
	/// </summary>
	bool[] mbWeaponLockedState;
	bool[] mbArmorLockedState;
	
	/// <summary>
	/// Set by InitTextures and cleared by OnDisable, so textures are loaded once per enable cycle.
	/// </summary>
	private bool mTexturesInit = false;

	//================================
	// Member Functions
	//================================~
	
	protected override void Awake()
	{
		base.Awake();

		// Base-class settings assigned here, before Start and OnGUI run.
		mBackgroundMusicName = "Amira_MainTheme";
		mClearBackground = false;
	}

	protected override void Start()
	{
		base.Start();

		// Returns at once if OnEnable already loaded the textures; it must run before mVertRect is
		// built from VerticalPlateTexture below.
		InitTextures();

		//set initial options to start

		mSelectedControlIndex = 1;

		mActiveType = eControlIds.kStart;
		mbPopUpActive = false;
		mIsWaitingConfirmation = false;

		//set styles
		mWeaponStyle = mFrontEndSkin.GetStyle("CC Weapon");
		mArmorStyle = mFrontEndSkin.GetStyle("CC Armor");
		mSpecialStyle = mFrontEndSkin.GetStyle("CC Special");
		mTitleStyle = mFrontEndSkin.GetStyle("Title Character Custom");
		mLevelStyle = mFrontEndSkin.GetStyle("Level");
		mTextStyle = mFrontEndSkin.GetStyle("LastSaveText");
		mMaxStyle = mFrontEndSkin.GetStyle("Max");
		mSpecialTitleStyle = mFrontEndSkin.GetStyle("Special Attacks");

		mCrestAmiraStyle = mFrontEndSkin.GetStyle("Crest Amira");
		mCrestBaronStyle = mFrontEndSkin.GetStyle("Crest Baron");
		mCrestBishopStyle = mFrontEndSkin.GetStyle("Crest Bishop");
		mCrestTombreStyle = mFrontEndSkin.GetStyle("Crest Tombre");
		mCrestFroreStyle = mFrontEndSkin.GetStyle("Crest Frore");
		mCrestLockedStyle = mFrontEndSkin.GetStyle("Crest Locked");

		mSpecial0Style = mFrontEndSkin.GetStyle("Special Level 0");
		mSpecial1Style = mFrontEndSkin.GetStyle("Special Level 1");
		mSpecial2Style = mFrontEndSkin.GetStyle("Special Level 2");
		mSpecial3Style = mFrontEndSkin.GetStyle("Special Level 3");

		mBladeStormStyle = mFrontEndSkin.GetStyle("BladeStorm");
		mFireBreakStyle = mFrontEndSkin.GetStyle("FireBreak");
		mChainSparkStyle = mFrontEndSkin.GetStyle("ChainSpark");
		mEchoWakeStyle = mFrontEndSkin.GetStyle("EchoWake");
		mPetriFreezeStyle = mFrontEndSkin.GetStyle("PetriFreeze");
		mLockedStyle = mFrontEndSkin.GetStyle("Locked Crest Title");

		mStatEmptyStyle = mFrontEndSkin.GetStyle("Stat Empty");
		mStatFullStyle = mFrontEndSkin.GetStyle("Stat Full");
		mStatBaseDmgStyle = mFrontEndSkin.GetStyle("Stat Base Damage");
		mStatCritDmgStyle = mFrontEndSkin.GetStyle("Stat Crit Damage");
		mStatDefenseStyle = mFrontEndSkin.GetStyle("Stat Defense");
		mStatEvasionStyle = mFrontEndSkin.GetStyle("Stat Evasion");
		mRightArrowStyle = mFrontEndSkin.GetStyle("Right Arrow");
		mLeftArrowStyle = mFrontEndSkin.GetStyle("Left Arrow");
		
		mEquipStyle = mFrontEndSkin.GetStyle("Equip");
		mEquippedStyle = mFrontEndSkin.GetStyle("Equipped");

		mCameraRotateStyle = mFrontEndSkin.GetStyle("Camera Rotate");
		mCameraZoomStyle = mFrontEndSkin.GetStyle("Camera Zoom");


		//Control Rects
		mControlRects = new Rect[(int)CharacterCustomizationGUI.eControlIds.kEnd];
		mControlRects[(int)eControlIds.kWeapon] = new Rect(1088, 620, mWeaponStyle.normal.background.width, mWeaponStyle.normal.background.height);
		mControlRects[(int)eControlIds.kArmor] = new Rect(1220, 620, mArmorStyle.normal.background.width, mArmorStyle.normal.background.height);
		mControlRects[(int)eControlIds.kSpecial] = new Rect(958, 620, mSpecialStyle.normal.background.width, mSpecialStyle.normal.background.height);
		mTitleRect = new Rect(422, 23, mTitleStyle.normal.background.width, mTitleStyle.normal.background.height);
		mLevelRect = new Rect(25, 31, mLevelStyle.normal.background.width, mLevelStyle.normal.background.height);
		// Begins at the one-digit position; GetLevelExp moves it once the level text is known.
		mLevelTextRect = new Rect(mLevel1DigitX, 34, 200, 40);
		mMaxRect = new Rect(mLevel3DigitX, 43, mMaxStyle.normal.background.width, mMaxStyle.normal.background.height);
		mSpecialsRect = new Rect(998, 21, mSpecialTitleStyle.normal.background.width, mSpecialTitleStyle.normal.background.height);
		mVertRect = new Rect(951, 9, VerticalPlateTexture.width, VerticalPlateTexture.height);
		mCameraRotateRect = new Rect(430, 698, mCameraRotateStyle.normal.background.width, mCameraRotateStyle.normal.background.height);
		mCameraZoomRect = new Rect(723, 698, mCameraZoomStyle.normal.background.width, mCameraZoomStyle.normal.background.height);
		mControlRects[(int)eControlIds.kPrev] = new Rect(965, 205, mLeftArrowStyle.normal.background.width, mLeftArrowStyle.normal.background.height);
		mControlRects[(int)eControlIds.kEquip] = new Rect(1007, 518, mEquipStyle.normal.background.width, mEquipStyle.normal.background.height);
		mControlRects[(int)eControlIds.kNext] = new Rect(1257, 205, mRightArrowStyle.normal.background.width, mRightArrowStyle.normal.background.height);

        
		//get the Crests
		GetChapterCrests();

		//Get Exp and Level
		GetLevelExp();

		//Get Weapons
		GetWeapons();

		//Get Armor
		GetArmor();	
	}

	protected override void OnEnable()
	{
		// Cleared before base.OnEnable so the base class sees the value when it enables.
		mShowBackground = false;
		base.OnEnable();
		// Reloads the textures released by OnDisable; the flag makes this a no-op when they are
		// already loaded.
		InitTextures();
		// Each re-enable, such as returning from a cancelled exit confirmation, restarts
		// highlighting on kSpecial.
		mSelectedControlIndex = 1; // should start at 1
    }

	protected override void OnDisable()
	{
		base.OnDisable();
		
		// Unload textures
		Resources.UnloadAsset( VerticalPlateTexture );
		Resources.UnloadAsset( mLockedArmorTexture );
		Resources.UnloadAsset( mLockedWeaponTexture );
		Resources.UnloadAsset( mUnlockLvl2Texture );
		Resources.UnloadAsset( mUnlockLvl3Texture );
		Resources.UnloadAsset( mUnlockLvl4Texture );
		Resources.UnloadAsset( mUnlockLvl5Texture );
		Resources.UnloadAsset( mUnlockLvl6Texture );
		Resources.UnloadAsset( mUnlockLvl7Texture );
		Resources.UnloadAsset( mUnlockLvl8Texture );
		Resources.UnloadAsset( mUnlockLvl9Texture );
		Resources.UnloadAsset( mUnlockLvl10Texture );
		Resources.UnloadAsset( mUnlockLvl11Texture );
		Resources.UnloadAsset( mUnlockLvl12Texture );
		Resources.UnloadAsset( mUnlockLvl13Texture );
		Resources.UnloadAsset( mUnlockLvl14Texture );
		Resources.UnloadAsset( mUnlockLvl15Texture );
		Resources.UnloadAsset( mUnlockLvl16Texture );
		Resources.UnloadAsset( mUnlockLvl17Texture );
		Resources.UnloadAsset( mUnlockLvl18Texture );
		Resources.UnloadAsset( mUnlockLvl19Texture );
		Resources.UnloadAsset( mUnlockLvl20Texture );
		Resources.UnloadAsset( mUnlockLvl21Texture );
		Resources.UnloadAsset( mUnlockLvl22Texture );
		Resources.UnloadAsset( mUnlockLvl23Texture );
		Resources.UnloadAsset( mUnlockLvl24Texture );
		Resources.UnloadAsset( mUnlockLvl25Texture );
		Resources.UnloadAsset( mUnlockBossDeathTexture );

		// Null out handles
		mLockedArmorTexture = null;
		mLockedWeaponTexture = null;
		VerticalPlateTexture = null;
		mUnlockLvl2Texture = null;
		mUnlockLvl3Texture = null;
		mUnlockLvl4Texture = null;
		mUnlockLvl5Texture = null;
		mUnlockLvl6Texture = null;
		mUnlockLvl7Texture = null;
		mUnlockLvl8Texture = null;
		mUnlockLvl9Texture = null;
		mUnlockLvl10Texture = null;
		mUnlockLvl11Texture = null;
		mUnlockLvl12Texture = null;
		mUnlockLvl13Texture = null;
		mUnlockLvl14Texture = null;
		mUnlockLvl15Texture = null;
		mUnlockLvl16Texture = null;
		mUnlockLvl17Texture = null;
		mUnlockLvl18Texture = null;
		mUnlockLvl19Texture = null;
		mUnlockLvl20Texture = null;
		mUnlockLvl21Texture = null;
		mUnlockLvl22Texture = null;
		mUnlockLvl23Texture = null;
		mUnlockLvl24Texture = null;
		mUnlockLvl25Texture = null;
		mUnlockBossDeathTexture = null;
		
		mTexturesInit = false;
	}

	override protected void Update()
	{
		chapterBase currChapter = Onslaught.Instance.ActiveChapter;
		
		// All input, including base.Update, is skipped while this flag is set.
		if (mIsWaitingConfirmation)
		{
			return;
		}

		base.Update();

		// Holding either trigger suppresses navigation and selection for that frame.
		if( IsButtonDown( eButtons.kLeftTrigger ) ||
		    IsButtonDown( eButtons.kRightTrigger ))
		{
			return;
		}
		
		// Right is checked before left, so if both are pressed in one frame only right steps.
		if( IsButtonPressed( eButtons.kRight ))
		{
			StepGUISelection( 1 );
		}
		else if( IsButtonPressed( eButtons.kLeft ))
		{
			StepGUISelection( -1 );
		}
		
		// Select acts on the highlighted id, while Back always routes to kBack whatever is
		// highlighted.
		if( IsButtonPressed( eButtons.kSelect ))
		{
			OnControlPressed( mSelectedControlIndex );
		}
		else if( IsButtonPressed( eButtons.kBack ))
		{
			OnControlPressed( (int)eControlIds.kBack );
		}
	}


	/// <summary>
	/// Outside a popup, moves the highlight across the three main buttons with wraparound; inside a
	/// weapon or armor popup, left and right instead trigger Prev and Next directly.
	/// </summary>
	override protected void StepGUISelection( int offset )
	{
		int oldIndex;
		
		// In a popup the highlight is not moved; a step is turned into a press only when an item
		// exists in that direction, e.g. with mCurrWeapon 0 a left step does nothing. The special
		// popup matches neither case, so steps are ignored there.
		if(mbPopUpActive)
		{
			if(offset == -1)
			{
				if( ((mActiveType == eControlIds.kWeapon) && (mCurrWeapon > 0)) || 
				    ((mActiveType == eControlIds.kArmor) && (mCurrArmor > 0 )) )
				{
					mSelectedControlIndex = (int)eControlIds.kPrev;
					OnControlPressed( mSelectedControlIndex );
				}
			}
			else if(offset == 1)
			{
				if( ((mActiveType == eControlIds.kWeapon) && (mCurrWeapon < mNumWeapons - 1)) || 
				    ((mActiveType == eControlIds.kArmor) && (mCurrArmor < mNumArmor - 1) ))
				{
					mSelectedControlIndex = (int)eControlIds.kNext;
					OnControlPressed( mSelectedControlIndex );	
				}
			}
			
			// Returning here skips the sound below; OnControlPressed plays its own for Prev and
			// Next.
			return;
		}
		else
		{
			// Wraps within 1 to 3: stepping +1 from kArmor gives 4, which is at least kPrev, so it
			// becomes kSpecial; stepping -1 from kSpecial gives 0, which becomes kArmor.
			oldIndex = mSelectedControlIndex;
			mSelectedControlIndex = mSelectedControlIndex + offset;
		
			if( mSelectedControlIndex <= (int)eControlIds.kStart )
			{
				mSelectedControlIndex = (int)eControlIds.kArmor;
			}
			else if( mSelectedControlIndex >= (int)eControlIds.kPrev )
			{
				mSelectedControlIndex = (int)eControlIds.kSpecial;
			}
		}
		
		
		
		if( oldIndex != mSelectedControlIndex )
		{
			PlaySelectionChangeSound();
		}
	}
	
	/// <summary>
	/// Applies a press of the given id; ids without a case, such as kStart, do nothing.
	/// </summary>
	override protected void OnControlPressed( int ctrlId )
	{
		switch( (eControlIds) ctrlId )
		{
			case eControlIds.kSpecial:
			{
				// Pressing the button of the already open popup is ignored, but pressing another
				// main button switches popups directly since mbPopUpActive stays true.
				if ( mActiveType != eControlIds.kSpecial )
				{
					PlayPickedSound();
					mbPopUpActive = true;
					mActiveType = eControlIds.kSpecial;
					// Selection moves to kStart, which has no case below, so Select does nothing
					// while the special panel is open.
					mSelectedControlIndex = 0;
				}
				break;
			}
			case eControlIds.kWeapon:
			{
				if( mActiveType != eControlIds.kWeapon )
				{
					PlayPickedSound();
					mbPopUpActive = true;
					mActiveType = eControlIds.kWeapon;
					// 5 is the value of kEquip, so Select inside the popup acts as Equip.
					mSelectedControlIndex = 5;
				}

				break;
			}
			case eControlIds.kArmor:
			{
				if( mActiveType != eControlIds.kArmor )
				{
					PlayPickedSound();
					mbPopUpActive = true;
					mActiveType = eControlIds.kArmor;
					mSelectedControlIndex = 5;
				}
				
				break;
			}

			// Steps back one item, clamping at 0; the sound plays even when clamped, and in the
			// special popup only the sound plays.
			case eControlIds.kPrev:
			{
				PlaySelectionChangeSound();
				if(mActiveType == eControlIds.kWeapon)
				{
					mCurrWeapon = (mCurrWeapon > 0 ) ? mCurrWeapon - 1 : mCurrWeapon;
					// For a locked item the array holds its unlock hint texture, not item art, so
					// OnGUI shows the hint under the locked image.
					mCurrWeaponTexture = mItemWeaponTexture[mCurrWeapon];
					mSelectedControlIndex = (int)eControlIds.kEquip;
				}
				else if(mActiveType == eControlIds.kArmor)
				{
					mCurrArmor = (mCurrArmor > 0 ) ? mCurrArmor - 1 : mCurrArmor;
					mCurrArmorTexture = mItemArmorTexture[mCurrArmor];
					mSelectedControlIndex = (int)eControlIds.kEquip;
				}
				break;
			}

			case eControlIds.kEquip:
			{
				// Equip proceeds only if the browsed item is unlocked for this slot; locked items
				// ignore the press.
				if((mActiveType == eControlIds.kWeapon && !mbWeaponLockedState[mCurrWeapon]) ||
				   (mActiveType == eControlIds.kArmor && !mbArmorLockedState[mCurrArmor]))
				{
					mSelectedControlIndex = (int)eControlIds.kEquip;
					EquipItem();
				}
				break;
			}

			case eControlIds.kNext:
			{
				PlaySelectionChangeSound();
				if(mActiveType == eControlIds.kWeapon)
				{
					// Steps forward one item, clamping at the last index, e.g. with 6 weapons
					// index 5 stays at 5.
					mCurrWeapon = (mCurrWeapon < (mNumWeapons-1) ) ? mCurrWeapon + 1 : mCurrWeapon;
					mCurrWeaponTexture = mItemWeaponTexture[mCurrWeapon];
					mSelectedControlIndex = (int)eControlIds.kEquip;
				}
				else if(mActiveType == eControlIds.kArmor)
				{
					mCurrArmor = (mCurrArmor < (mNumArmor-1) ) ? mCurrArmor + 1 : mCurrArmor;
					mCurrArmorTexture = mItemArmorTexture[mCurrArmor];
					mSelectedControlIndex = (int)eControlIds.kEquip;
				}
				break;
			}

			case eControlIds.kBack:
			{
				// With a popup open, Back closes it and returns the highlight to the button that
				// opened it, since 1, 2 and 3 are kSpecial, kWeapon and kArmor.
				if ( mbPopUpActive )
				{
					mbPopUpActive = false;

					if ( mActiveType == eControlIds.kSpecial )
					{
						mSelectedControlIndex = 1;
					}
					else if ( mActiveType == eControlIds.kWeapon )
					{
						mSelectedControlIndex = 2;
					}
					else if ( mActiveType == eControlIds.kArmor )
					{
						mSelectedControlIndex = 3;
					}
					mActiveType = eControlIds.kStart;
				}
				else
				{
					// With no popup, disabling this component stops Update and OnGUI while the
					// exit confirmation menu is shown; OnConfirmationListener re-enables it if the
					// player declines.
					PlayPickedSound();
					enabled = false;
					Onslaught.Instance.ActivateConfirmationMenu(ConfirmationGUI.eType.kExit, OnConfirmationListener);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Called by the confirmation menu: accepting leaves to the story menu, declining re-enables
	/// this menu.
	/// </summary>
	private void OnConfirmationListener( bool result )
	{
		if ( result )
		{
			em.ActivateStoryMenu();
		}
		else
		{
			enabled = true;
		}
	}
	
	protected override void OnGUI() 
	{	
		base.OnGUI();
	
		// The plate is drawn first so the popup contents drawn later appear on top of it.
		if ( mbPopUpActive )
		{
			GUI.DrawTexture( mVertRect, VerticalPlateTexture, ScaleMode.StretchToFill, true, 0 );			
		}
		
		GUI.Box( mTitleRect, "", mTitleStyle );	
		GUI.Box( mLevelRect, "", mLevelStyle );		
		
		//Experience Bar
        
		GUI.Box(mExpEmptyRect, "", mStatEmptyStyle);
		// The group clips to mExpFullRect, and the full texture is drawn at the group origin at
		// its natural size, so only the group's width of it shows; a group half the texture's
		// width gives a half-filled bar.
		GUI.BeginGroup(mExpFullRect);		
		{
			GUI.DrawTexture(new Rect(0, 0, mStatFullStyle.normal.background.width, mStatFullStyle.normal.background.height), mStatFullStyle.normal.background, ScaleMode.ScaleAndCrop);
		}
		GUI.EndGroup();

		
		
		if ( mbShowMax )
		{
			GUI.Box( mMaxRect, "", mMaxStyle );
		}
		else
		{
			GUI.Box( mLevelTextRect, mCurrLevel, mTextStyle );
		}

		//depending on what is pressed
		if(mbPopUpActive && (mActiveType == eControlIds.kSpecial))
		{
			//Draw Special Title
			GUI.Box( mSpecialsRect, "", mSpecialTitleStyle );

			// Crests, titles and attack-level styles were all chosen in GetChapterCrests, so
			// locked crests are drawn with the locked styles.
			for(int i = 0; i < 5; ++i) 
			{	
				GUI.Box( mCrestRect[i], "", mCrestStyle[i] );
				GUI.Box( mSpecialTitleRect[i], "", mCrestTitleStyle[i] );
				GUI.Box( mSpecialAttackRect[i], "", mAttackStyle[i] );					
			}
			
			
		}
		else if ( mbPopUpActive && (mActiveType == eControlIds.kWeapon) ) 
		{
			// Unlocked items show art, stat bars and the equip button; locked ones show the locked
			// picture with the unlock hint drawn at mUnlockWeapRect.
			if(!mbWeaponLockedState[mCurrWeapon])
			{
				//Draw Weapon
				GUI.DrawTexture( mWeapRect, mCurrWeaponTexture );
	
				//Stat Backs
				GUI.Box( mStatBaseDmgRect, "", mStatBaseDmgStyle );
				GUI.Box( mStatCritDmgRect, "", mStatCritDmgStyle );
	
				GUI.Box( mBaseDmgEmptyRect, "", mStatEmptyStyle );
				GUI.Box( mCritDmgEmptyRect, "", mStatEmptyStyle );
				
				// The GUI.Button return values are not read in this method; the equipped style
				// marks the item already in use.
				if(mbEquippedWeapons[mCurrWeapon])
				{
					GUI.Button( mControlRects[(int)eControlIds.kEquip], "", mEquippedStyle );
				}
				else
				{
					// Focus is requested by name before the equip button is given that name, so
					// the named button below is the focus target.
					GUI.FocusControl(((int)eControlIds.kEquip).ToString());
					GUI.SetNextControlName(((int)eControlIds.kEquip).ToString());
					GUI.Button( mControlRects[(int)eControlIds.kEquip], "", mEquipStyle );
				}
				
				//Draw Stats for items out of 5
				GUI.BeginGroup(mBaseDmgFullRect[mCurrWeapon]);		
				{
					GUI.DrawTexture(new Rect(0, 0, mStatFullStyle.normal.background.width, mStatFullStyle.normal.background.height), mStatFullStyle.normal.background, ScaleMode.ScaleAndCrop);
				}				
				GUI.EndGroup();
				
				GUI.BeginGroup(mCritDmgFullRect[mCurrWeapon]);		
				{
					GUI.DrawTexture(new Rect(0, 0, mStatFullStyle.normal.background.width, mStatFullStyle.normal.background.height), mStatFullStyle.normal.background, ScaleMode.ScaleAndCrop);
				}						
				GUI.EndGroup();
			}
			else
			{
				// Focuses the kStart name, which no control in this method is given, so the equip
				// button is not focused for a locked item.
				GUI.FocusControl(((int)eControlIds.kStart).ToString());
				//Draw Weapon
				GUI.DrawTexture( mWeapRect, mLockedWeaponTexture );
				//draw actual item under the Question Mark box
				GUI.DrawTexture( mUnlockWeapRect[mCurrWeapon], mCurrWeaponTexture );
			}
			

			//Next/Prev
			if(mCurrWeapon < (mNumWeapons-1))
			{
				GUI.SetNextControlName(((int)eControlIds.kNext).ToString());
				if( Onslaught.Instance.Options.UseGamepad )
				{
					GUI.Box( mControlRects[(int)eControlIds.kNext], "", mRightArrowStyle );
				}
				else
				{
					GUI.Button( mControlRects[(int)eControlIds.kNext], "", mRightArrowStyle );
				}
			}
			if(mCurrWeapon > 0)
			{
				GUI.SetNextControlName(((int)eControlIds.kPrev).ToString());
				if( Onslaught.Instance.Options.UseGamepad )
				{
					GUI.Box( mControlRects[(int)eControlIds.kPrev], "", mLeftArrowStyle );
				}
				else
				{
					GUI.Button( mControlRects[(int)eControlIds.kPrev], "", mLeftArrowStyle );
				}
			}
		}
		else if ( mbPopUpActive && (mActiveType == eControlIds.kArmor) ) 
		{
			// Mirrors the weapon branch using the armor arrays, evasion and defense bars, and the
			// armor lock and equipped flags.
			if(!mbArmorLockedState[mCurrArmor])
			{
				//Draw Armor
				GUI.DrawTexture( mArmorRect, mCurrArmorTexture );
	
				//Stat Backs
				GUI.Box( mStatEvasionRect, "", mStatEvasionStyle );
				GUI.Box( mStatDefenseRect, "", mStatDefenseStyle );
	
				GUI.Box( mEvasionEmptyRect, "", mStatEmptyStyle );
				GUI.Box( mDefenseEmptyRect, "", mStatEmptyStyle );
	
				if(mbEquippedArmor[mCurrArmor])
				{
					GUI.Button( mControlRects[(int)eControlIds.kEquip], "", mEquippedStyle );
				}
				else
				{
					//else Equip button
					GUI.FocusControl(((int)eControlIds.kEquip).ToString());
					GUI.SetNextControlName(((int)eControlIds.kEquip).ToString());
					GUI.Button( mControlRects[(int)eControlIds.kEquip], "", mEquipStyle );
				}
	
				//Draw Stats for items out of 5
				GUI.BeginGroup(mEvasionFullRect[mCurrArmor]);		
				{
					GUI.DrawTexture(new Rect(0, 0, mStatFullStyle.normal.background.width, mStatFullStyle.normal.background.height), mStatFullStyle.normal.background, ScaleMode.ScaleAndCrop);
				}				
				GUI.EndGroup();
				
				GUI.BeginGroup(mDefenseFullRect[mCurrArmor]);		
				{
					GUI.DrawTexture(new Rect(0, 0, mStatFullStyle.normal.background.width, mStatFullStyle.normal.background.height), mStatFullStyle.normal.background, ScaleMode.ScaleAndCrop);
				}					
				GUI.EndGroup();
			}
			else
			{
				GUI.FocusControl( ( (int)eControlIds.kStart ).ToString() );
				//Draw Armor
				GUI.DrawTexture( mArmorRect, mLockedArmorTexture );
				//draw actual item under the Question Mark box
				GUI.DrawTexture( mUnlockArmorRect[mCurrArmor], mCurrArmorTexture );
			}
			
			//Next/Prev
			if(mCurrArmor < (mNumArmor-1))
			{
				GUI.SetNextControlName(((int)eControlIds.kNext).ToString());
				if( Onslaught.Instance.Options.UseGamepad )
				{
					GUI.Box( mControlRects[(int)eControlIds.kNext], "", mRightArrowStyle );
				}
				else
				{
					GUI.Button( mControlRects[(int)eControlIds.kNext], "", mRightArrowStyle );
				}
			}
			if(mCurrArmor > 0)
			{
				GUI.SetNextControlName(((int)eControlIds.kPrev).ToString());
				if( Onslaught.Instance.Options.UseGamepad )
				{
					GUI.Box( mControlRects[(int)eControlIds.kPrev], "", mLeftArrowStyle );
				}
				else
				{
					GUI.Button( mControlRects[(int)eControlIds.kPrev], "", mLeftArrowStyle );
				}
			}
		}

		// The three main buttons are drawn every frame, each named with its numeric id string, the
		// same naming used for FocusControl.
		GUI.SetNextControlName(((int)eControlIds.kWeapon).ToString());
		GUI.Button( mControlRects[(int)eControlIds.kWeapon], "", mWeaponStyle );
		
		GUI.SetNextControlName(((int)eControlIds.kArmor).ToString());
		GUI.Button( mControlRects[(int)eControlIds.kArmor], "", mArmorStyle );

		GUI.SetNextControlName(((int)eControlIds.kSpecial).ToString());
		GUI.Button( mControlRects[(int)eControlIds.kSpecial], "", mSpecialStyle );

		// Camera control hints appear only when a gamepad is in use.
		if ( Onslaught.Instance.Options.UseGamepad )
		{
			GUI.Box( mCameraRotateRect,"", mCameraRotateStyle );
			GUI.Box( mCameraZoomRect,"", mCameraZoomStyle );
		}
	}

	void GetLevelExp()
	{
		// The base helper fills both experience rects and the level string and returns whether the
		// level is at its cap; it depends on mCurrChapter from GetChapterCrests.
		mbShowMax = GetLevelAndExperienceBar( out mExpEmptyRect, out mExpFullRect, mStatEmptyStyle, mStatFullStyle, 192f, 33f, mCurrChapter, out mCurrLevel);
		
		// Chooses the x offset by digit count so longer level numbers shift left, e.g. a length of
		// 3 uses mLevel3DigitX.
		if(mCurrLevel.Length > 2)
		{
			mLevelTextRect.x = mLevel3DigitX;
		}
		else if(mCurrLevel.Length > 1)
		{
			mLevelTextRect.x = mLevel2DigitX;
		}
		else
		{
			mLevelTextRect.x = mLevel1DigitX;
		}
	}
		
	/// <summary>
	/// Decides how many crests are unlocked and, for each of the five slots, which crest, title and
	/// attack-level styles to draw and where.
	/// </summary>
	void GetChapterCrests()
	{
		int slot = Onslaught.Instance.Options.SaveSlot;

		// Chapter number parsed from the save slot's highest region string; a parse failure yields
		// 0.
		mCurrChapter = GetHighestChapter( slot );

		mbCrestsUnlocked = new bool[kNumCrests];
		mCrestStyle = new GUIStyle[kNumCrests];
		mCrestTitleStyle = new GUIStyle[kNumCrests];
		mAttackStyle = new GUIStyle[kNumCrests];
		mCrestRect = new Rect[kNumCrests];
		mSpecialTitleRect = new Rect[kNumCrests];
		mSpecialAttackRect = new Rect[kNumCrests];
		
		//set crest positions
		float[] positionX = { 1003f, 1163, 1003f, 1163f, 1083f };
		float[] positionY = { 119f, 119f, 290f, 290f, 460f };
		
		//set title positions
		float[] specTitlePosX = { 1000, 1160f, 1000f, 1160f, 1080f };
		float[] specTitlePosY = { 230f, 230f, 401f, 401f, 579f };
		
		//set special description positions
		float[] specAttPosX = { 1103f, 1263f, 1103f, 1263f, 1183f };
		float[] specAttPosY = { 134f, 134f, 305f, 305f, 475f };

		// Unlocked crests equal the highest chapter, plus one if that chapter, at index
		// mCurrChapter - 1, has been completed at least once; e.g. chapter 2 with chapter index 1
		// completed once gives 3 crests.
		mNumCrests = mCurrChapter;

		int completes = em.PersistentData.GetChapterCompleteCount( slot, mCurrChapter-1);

		if(completes >= 1)
		{
			mNumCrests = mCurrChapter + 1;
		}
		
		//set style based off count
		for (int i = 0; i < kNumCrests; ++i )
		{
			if( i < mNumCrests )
			{
				//set the attack styles				
				int specialLevel = 4;
				if ( i > 0 )
				{	
					specialLevel = em.PersistentData.GetChapterCompleteCount( slot, i - 1 );
				}
				
				switch (specialLevel)
				{
				case 2:
					mAttackStyle[i] = mSpecial1Style;
					break;
				case 3:
					mAttackStyle[i] = mSpecial2Style;
					break;
				case 4:
					mAttackStyle[i] = mSpecial3Style;
					break;
				default:
					mAttackStyle[i] = mSpecial0Style;
					break;
				}
				
				mbCrestsUnlocked[i] = true;
				
				//first chapter is always unlocked
				switch (i)
				{
					case 0:
					{
						mCrestStyle[0] = mCrestAmiraStyle;
						mCrestTitleStyle[0] = mBladeStormStyle;
			
						// Attack rects are sized from one special style per slot, mSpecial3Style
						// here and mSpecial0Style for the others, regardless of which style
						// mAttackStyle holds.
						mCrestRect[0] = new Rect( positionX[0], positionY[0], 
							                      mCrestAmiraStyle.normal.background.width * kCrestScale, 
							                      mCrestAmiraStyle.normal.background.height * kCrestScale );
			
						mSpecialTitleRect[0] = new Rect( specTitlePosX[0], specTitlePosY[0], 
							                             mBladeStormStyle.normal.background.width,
							                             mBladeStormStyle.normal.background.height );
			
						mSpecialAttackRect[0] = new Rect( specAttPosX[0], specAttPosY[0], 
							                              mSpecial3Style.normal.background.width,
							                              mSpecial3Style.normal.background.height );
			
						break;
					}
					case 1:
					{
						mCrestStyle[1] = mCrestBaronStyle;
						mCrestTitleStyle[1] = mFireBreakStyle;
									
						mCrestRect[1] = new Rect( positionX[1], positionY[1], 
							                      mCrestBaronStyle.normal.background.width * kCrestScale, 
							                      mCrestBaronStyle.normal.background.height * kCrestScale );
			
						mSpecialTitleRect[1] = new Rect( specTitlePosX[1], specTitlePosY[1], 
							                             mFireBreakStyle.normal.background.width, 
							                             mFireBreakStyle.normal.background.height );
			
						mSpecialAttackRect[1] = new Rect( specAttPosX[1], specAttPosY[1], 
							                              mSpecial0Style.normal.background.width,
							                              mSpecial0Style.normal.background.height );
			
						break;
					}
					case 2:
					{
						mCrestStyle[2] = mCrestBishopStyle;
						mCrestTitleStyle[2] = mChainSparkStyle;
			
						mCrestRect[2] = new Rect( positionX[2], positionY[2], 
							                      mCrestBishopStyle.normal.background.width * kCrestScale, 
							                      mCrestBishopStyle.normal.background.height * kCrestScale );
			
						mSpecialTitleRect[2] = new Rect( specTitlePosX[2], specTitlePosY[2], 
							                             mChainSparkStyle.normal.background.width, 
							                             mChainSparkStyle.normal.background.height );
			
						mSpecialAttackRect[2] = new Rect( specAttPosX[2], specAttPosY[2], 
							                              mSpecial0Style.normal.background.width, 
							                              mSpecial0Style.normal.background.height );
			
						break;
					}
					case 3:
					{
						mCrestStyle[3] = mCrestTombreStyle;
						mCrestTitleStyle[3] = mEchoWakeStyle;
			
						mCrestRect[3] = new Rect( positionX[3], positionY[3], 
							                      mCrestTombreStyle.normal.background.width * kCrestScale, 
							                      mCrestTombreStyle.normal.background.height * kCrestScale );
			
						mSpecialTitleRect[3] = new Rect( specTitlePosX[3], specTitlePosY[3], 
							                             mEchoWakeStyle.normal.background.width, 
							                             mEchoWakeStyle.normal.background.height );
			
						mSpecialAttackRect[3] = new Rect( specAttPosX[3], specAttPosY[3], 
							                              mSpecial0Style.normal.background.width, 
							                              mSpecial0Style.normal.background.height );
			
						break;
					}
					case 4:
					{
						mCrestStyle[4] = mCrestFroreStyle;
						mCrestTitleStyle[4] = mPetriFreezeStyle;
			
						mCrestRect[4] = new Rect( positionX[4], positionY[4], 
							                      mCrestFroreStyle.normal.background.width * kCrestScale, 
							                      mCrestFroreStyle.normal.background.height * kCrestScale );
			
						mSpecialTitleRect[4] = new Rect( specTitlePosX[4], specTitlePosY[4], 
							                             mPetriFreezeStyle.normal.background.width, 
							                             mPetriFreezeStyle.normal.background.height );
			
						mSpecialAttackRect[4] = new Rect( specAttPosX[4], specAttPosY[4], 
							                              mSpecial0Style.normal.background.width, 
							                              mSpecial0Style.normal.background.height );
			
						break;
					}
					default:
					{
						mCrestStyle[i] = mCrestLockedStyle;
						mCrestTitleStyle[i] = mLockedStyle;
			
						mCrestRect[i] = new Rect( positionX[i], positionY[i], 
							                      mCrestLockedStyle.normal.background.width * kCrestScale, 
							                      mCrestLockedStyle.normal.background.height * kCrestScale );
			
						mSpecialTitleRect[i] = new Rect( specTitlePosX[i], specTitlePosY[i], 
							                             mLockedStyle.normal.background.width, 
							                             mLockedStyle.normal.background.height );
			
						mSpecialAttackRect[i] = new Rect( specAttPosX[i], specAttPosY[i], 
							                              mSpecial0Style.normal.background.width,
							                              mSpecial0Style.normal.background.height);
			
						break;
					}
				}
			}
			else
			{
				//The remaining crests are shown as locked
				mbCrestsUnlocked[i] = false;
				mCrestStyle[i] = mCrestLockedStyle;
				mCrestTitleStyle[i] = mLockedStyle;
				mAttackStyle[i] = mSpecial0Style;
				
				mCrestRect[i] = new Rect( positionX[i], positionY[i], 
					                      mCrestLockedStyle.normal.background.width * kCrestScale, 
					                      mCrestLockedStyle.normal.background.height * kCrestScale );
					
				mSpecialTitleRect[i] = new Rect( specTitlePosX[i], specTitlePosY[i], 
					                             mLockedStyle.normal.background.width, 
					                             mLockedStyle.normal.background.height );
					
				mSpecialAttackRect[i] = new Rect( specAttPosX[i], specAttPosY[i], 
					                              mSpecial0Style.normal.background.width, 
					                              mSpecial0Style.normal.background.height );				
			}
		}
	}
	
	void GetWeapons()
	{
		// hide the last weapon unless it has been unlocked
		UnlockItemInfo unlockable = Onslaught.Instance.GameSettings.GetUnlockItemInfo( "Cragmore's Rage" );

		if ( unlockable != null )
		{
			if ( unlockable.IsItemUnlocked( Onslaught.Instance.Options.SaveSlot ) )
			{
				mNumWeapons = Onslaught.Instance.GameSettings.WeaponStatCount;
			}
			else
			{
				mNumWeapons = Onslaught.Instance.GameSettings.WeaponStatCount - 1;
			}
		}
		else
		{
			Debug.LogWarning( "Failed to get Cragmore's Rage UnlockItemInfo!" );
			mNumWeapons = Onslaught.Instance.GameSettings.WeaponStatCount;
		}
		
		
		//Basic save info
		mbEquippedWeapons = new bool[mNumWeapons];
		mbWeaponLockedState = new bool[mNumWeapons];
		
		mItemWeaponTexture = new Texture2D[mNumWeapons];
		
		mBaseDmgFullRect = new Rect[mNumWeapons];
		mCritDmgFullRect = new Rect[mNumWeapons];
		
		mUnlockWeapRect = new Rect[mNumWeapons];
		
		// Weapon and armor stat rects share screen positions; only one popup is drawn at a time.
		mStatBaseDmgRect = new Rect( 1176f, 430f, mStatBaseDmgStyle.normal.background.width, mStatBaseDmgStyle.normal.background.height );
		mStatCritDmgRect = new Rect( 1174f, 482f, mStatCritDmgStyle.normal.background.width, mStatCritDmgStyle.normal.background.height );		
		mBaseDmgEmptyRect = new Rect( 986f, 418f, mStatEmptyStyle.normal.background.width, mStatEmptyStyle.normal.background.height );		
		mCritDmgEmptyRect = new Rect( 986f, 468f, mStatEmptyStyle.normal.background.width, mStatEmptyStyle.normal.background.height );		
		
		int slot = Onslaught.Instance.Options.SaveSlot;
		// Stays 0 if no unlocked weapon matches the saved asset name, so the first weapon is shown
		// first.
		int equippedIndex = 0;
		for(int i = 0; i < mNumWeapons; ++i)
		{
			
			// Set if unlocked or locked;
			WeaponStat currentWeapon = Onslaught.Instance.GameSettings.GetWeaponStat( i );
            
			// Lock flags are stored per save slot and indexed by the active slot.
			if ( currentWeapon.mbLocked[slot] )
			{
				mbWeaponLockedState[i] = true;
				
				UnlockItemInfo item = Onslaught.Instance.GameSettings.GetUnlockItemInfo( currentWeapon.mName );
				
				if ( item == null )
				{
                    Debug.LogError( "Unlock Item Info for weapon: " + currentWeapon.mName + " not found!" );
				}
				else
				{
                    // A locked weapon's texture entry receives its unlock hint texture; if its
                    // unlock info is missing the error is logged and the entry stays null.
                    SetUnlockWeaponDescription( item, i );
				}
			}
			else
			{
				mbWeaponLockedState[i] = false;
				mItemWeaponTexture[i] = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( currentWeapon.mGUIName );
				
				// The equipped item is found by comparing the saved weapon asset name with each
				// unlocked weapon's asset name.
				if ( Onslaught.Instance.PersistentData.mCharacters[slot].mWeapon == currentWeapon.mAssetName )
				{
					mbEquippedWeapons[i] = true;
                    equippedIndex = i;
				}
			}

			//BASE DAMAGE
			float baseDmg = currentWeapon.mBaseDamage;
			// Bar width is the full texture width times the stat, e.g. a 200 wide texture and a
			// base damage of 0.6 give a 120 wide group, so 60 percent of the bar shows.
			mBaseDmgFullRect[i] = new Rect(986f, 418f, mStatFullStyle.normal.background.width * baseDmg, mStatFullStyle.normal.background.height );

			//CRIT DAMAGE
			float critDmg = currentWeapon.mCritChance;
			mCritDmgFullRect[i] = new Rect( 986f, 468f, mStatFullStyle.normal.background.width * critDmg, mStatFullStyle.normal.background.height );
		}
		
		// mWeapRect is sized from the initially shown texture and reused for every weapon;
		// DrawTexture scales other art into it.
		mCurrWeaponTexture = mItemWeaponTexture[equippedIndex];
		mWeapRect = new Rect( 1020f, 41f, mCurrWeaponTexture.width, mCurrWeaponTexture.height );

		mCurrWeapon = equippedIndex;
		// Cached so SetWeaponAsset can skip rebuilding when the same weapon is equipped again.
		mCurrWeaponAsset = Onslaught.Instance.PersistentData.mCharacters[slot].mWeapon;        
	}

	void GetArmor()
	{
		// Unlike weapons, every armor stat entry is listed.
		mNumArmor = Onslaught.Instance.GameSettings.ArmorStatCount;
		
		mbEquippedArmor = new bool[mNumArmor];
		mbArmorLockedState = new bool[mNumArmor];
		
		mItemArmorTexture = new Texture2D[mNumArmor];
		
		mEvasionFullRect = new Rect[mNumArmor];
		mDefenseFullRect = new Rect[mNumArmor];
		
		mUnlockArmorRect = new Rect[mNumArmor];
		
		mStatEvasionRect = new Rect( 1176f, 430f, mStatEvasionStyle.normal.background.width, mStatEvasionStyle.normal.background.height );
		mStatDefenseRect = new Rect( 1174f, 482f, mStatDefenseStyle.normal.background.width, mStatDefenseStyle.normal.background.height );
		
		mEvasionEmptyRect = new Rect( 986f, 418f, mStatEmptyStyle.normal.background.width, mStatEmptyStyle.normal.background.height );		
		mDefenseEmptyRect = new Rect( 986f, 468f, mStatEmptyStyle.normal.background.width, mStatEmptyStyle.normal.background.height );		
		
		int slot = Onslaught.Instance.Options.SaveSlot;
		
		int equippedIndex = 0;
		
		for(int i = 0; i < mNumArmor; ++i)
		{
			// Set if unlocked or locked;
			ArmorStat currentArmor = Onslaught.Instance.GameSettings.GetArmorStat( i );
            
			// Locked armor gets its unlock hint texture through SetUnlockArmorDescription;
			// unlocked armor loads its art and is flagged equipped when its asset name matches the
			// saved costume.
			if ( currentArmor.mbLocked[slot] )
			{
				mbArmorLockedState[i] = true;
                UnlockItemInfo item = Onslaught.Instance.GameSettings.GetUnlockItemInfo( currentArmor.mName );
				SetUnlockArmorDescription( item, i );
			}
			else
			{
				mbArmorLockedState[i] = false;
				mItemArmorTexture[i] = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( currentArmor.mGUIName );
				
				if ( Onslaught.Instance.PersistentData.mCharacters[slot].mCostume == currentArmor.mAssetName )
				{
					mbEquippedArmor[i] = true;
                    equippedIndex = i;
				}
			}
			
			//EVASION
			float evasion = currentArmor.mEvasion;
			// Evasion and defense bars are scaled the same way as the weapon stats: texture width
			// times the stat value.
			mEvasionFullRect[i] = new Rect(986f, 418f, mStatFullStyle.normal.background.width * evasion, mStatFullStyle.normal.background.height );
			
			//DEFENSE
			float defense = currentArmor.mDefense;
			mDefenseFullRect[i] = new Rect( 986f, 468f, mStatFullStyle.normal.background.width * defense, mStatFullStyle.normal.background.height );
		}
		
		// As with weapons, the first armor entry is shown when no unlocked armor matches the saved
		// costume.
		mCurrArmorTexture = mItemArmorTexture[equippedIndex];
		mArmorRect = new Rect( 1020f, 41f, mCurrArmorTexture.width, mCurrArmorTexture.height );
		
		mCurrArmor = equippedIndex;
		mCurrArmorAsset = Onslaught.Instance.PersistentData.mCharacters[slot].mCostume;
	}

	void SetWeaponAsset()
	{
		WeaponStat weapon = Onslaught.Instance.GameSettings.GetWeaponStat( mCurrWeapon );
		
		int slot = Onslaught.Instance.Options.SaveSlot;

		// Applies the browsed weapon only if its stat exists, it is unlocked for this slot, and
		// its asset differs from the one already applied.
		if ( weapon != null && !weapon.mbLocked[slot] && mCurrWeaponAsset != weapon.mAssetName ) 
		{
			mCurrWeaponAsset = weapon.mAssetName;
			
			//set the weapon here                                
			em.PersistentData.SetWeaponAsset( slot, mCurrWeaponAsset );
			
			ChangeWeapon( slot );			
		}
	}
	
	void SetArmorAsset()
	{
		ArmorStat armor = Onslaught.Instance.GameSettings.GetArmorStat( mCurrArmor );

		int slot = Onslaught.Instance.Options.SaveSlot;

		// Same guards as SetWeaponAsset for armor.
		if ( armor != null && !armor.mbLocked[slot] && mCurrArmorAsset != armor.mAssetName ) 
		{
			mCurrArmorAsset = armor.mAssetName;
			
			//set the armor here                                
			Onslaught.Instance.PersistentData.SetArmorAsset( slot, mCurrArmorAsset );	
			
			ChangeArmor( slot );			
		}
	}
	
	/// <summary>
	/// Replaces the weapon held by the active chapter's player with mCurrWeaponAsset; nothing
	/// happens when there is no active chapter.
	/// </summary>
	void ChangeWeapon( int currentslot )
	{
		chapterBase currentChapter = em.ActiveChapter;
		OnslaughtResourceManager manager = em.ResourceManager;
		
		if ( currentChapter != null )
		{			
			Transform parent = currentChapter.Player.transform;
			GameObject currPlayer = currentChapter.Player;

			if(currPlayer != null)
			{
				// The attach bone is searched under the player's first child using the constant
				// path.
				Transform attachPointTransform = currPlayer.transform.GetChild(0).Find(kAttachWeaponBone);
			
				if ( attachPointTransform != null )
				{
					//Destroy Current Weapon
					GameObject weapon = null;
					
					// Scans every GameObject in the scene for the first one parented directly to
					// the attach bone; that object is treated as the current weapon.
					foreach(GameObject obj in GameObject.FindObjectsOfType(typeof(GameObject)))
					{
						if ( obj != null && obj.transform.parent == attachPointTransform)
						{
							weapon = obj;
							break;
						}
					}
					
					if(weapon == null)
					{
						Debug.LogError( "ChangeWeapon: Failed to find current weapon!");
					}
					else
					{
						// Destroy child effect before destroying the player so it can handle its child'd death
						EffectManager child = weapon.GetComponentInChildren<EffectManager>();
						if ( child != null )
						{
							Destroy( child );
						}
						else
						{
							child = currPlayer.GetComponent<EffectManager>().Child;
							if ( child != null )
							{
								Destroy( child );
							}
						}
						// Unity's Destroy is deferred to the end of the frame, so the old weapon
						// still exists while the new one is created.
						Destroy( weapon );
						
						//instantiate the new weapon at the attach point
						GameObject currWeapon = manager.InstantiateGameObject( mCurrWeaponAsset, Vector3.zero, Quaternion.identity, parent ) as GameObject;
						currWeapon.transform.parent = attachPointTransform;
						currWeapon.transform.localPosition = Vector3.zero;
						currWeapon.transform.localRotation = Quaternion.identity;
						
						// The weapon controller is given its owner transform and the bone's name.
						currWeapon.GetComponent<WeaponController>().mOwnerTransform = currPlayer.transform;
						currWeapon.GetComponent<WeaponController>().mAttachPointName = attachPointTransform.name;
                        
						// If the new weapon carries an effect component, it is linked as the
						// player's EffectManager child.
						child = currWeapon.GetComponentInChildren<EffectManager>();
						if ( child != null )
						{		
							EffectManager parentEM = currPlayer.GetComponent<EffectManager>();
							if ( parentEM != null )
							{
								currPlayer.GetComponent<EffectManager>().Child = child;
							}
							else
							{
								Debug.LogError( "No \'EffectManager\' component found on Amira\'s prefab - effects will not work correctly" );
							}
						}
					}
				}
				else
				{
					Debug.LogError( "Failed to find weapon attach point \'Amira_Weapon\'" );
				}
			}	
			else
			{
				Debug.LogError( "ChangeWeapon: Couldn't Find Amira GameObject!");			
			}
		}
	}

	/// <summary>
	/// Rebuilds the player with the saved costume: a new model is spawned at the old one's pose,
	/// the weapon is moved onto it, the old model is destroyed, and the chapter and camera are
	/// pointed at the new model.
	/// </summary>
	void ChangeArmor( int currentslot )
	{
		chapterBase currentChapter = em.ActiveChapter;
		OnslaughtResourceManager manager = em.ResourceManager;
		
		if ( currentChapter != null )
		{			
			GameObject obj = currentChapter.Player;
			Transform parent = obj.transform;
			
			Vector3 position = obj.transform.position;
			Quaternion rotation = obj.transform.rotation;
			
			// The bone is found on the old model first, so the weapon still attached to it can be
			// located.
			Transform attachPointTransform = obj.transform.GetChild(0).Find(kAttachWeaponBone);
			
			string currArmorAsset = em.PersistentData.mCharacters[currentslot].mCostume;
            
			//destroy amira and create a new costume
			GameObject currPlayer = null;
			
			// Spawned at the old model's position and rotation, then given the Player tag, the
			// asset name and the old model's parent so it takes the old model's place in the
			// hierarchy.
			currPlayer = manager.InstantiateGameObject( currArmorAsset, position, rotation, parent ) as GameObject;
			
			if(currPlayer != null)
			{							
				currPlayer.tag = "Player";
				currPlayer.name = currArmorAsset;
				currPlayer.transform.parent = obj.transform.parent;
				
				if ( attachPointTransform != null )
				{
					//destroy attached weapon and recreate on new amira
					GameObject weapon = null;
					
					foreach(GameObject o in GameObject.FindObjectsOfType(typeof(GameObject)))
					{
						if ( o != null && o.transform.parent == attachPointTransform)
						{
							weapon = o;
							break;
						}
					}
					
					if(weapon == null)
					{
						Debug.LogError( "ChangeWeapon: Failed to find current weapon!");
					}
					else
					{
						// Destroy child effect before destroying the player so it can handle its child'd death
						EffectManager child = weapon.GetComponentInChildren<EffectManager>();
						if ( child != null )
						{
							Destroy( child );
						}
						else
						{
							child = currPlayer.GetComponent<EffectManager>().Child;
							if ( child != null )
							{
								Destroy( child );
							}
						}
						Destroy( weapon );
						
						//save the new attach point transform
						attachPointTransform = currPlayer.transform.GetChild(0).Find(kAttachWeaponBone);
			
						if(attachPointTransform != null)
						{			
							//instantiate the new weapon at the attach point
							string currWeaponAsset = em.PersistentData.mCharacters[currentslot].mWeapon;
							GameObject currWeapon = manager.InstantiateGameObject( currWeaponAsset, Vector3.zero, Quaternion.identity, parent ) as GameObject;
							
							//weapon parenting
							currWeapon.transform.parent = attachPointTransform;
							currWeapon.transform.localPosition = Vector3.zero;
							currWeapon.transform.localRotation = Quaternion.identity;
							
							amiraController ac = currPlayer.GetComponent<amiraController>();
							if ( ac == null )
							{
								Debug.LogError( "Failed to find amiraController!" );
							}
							
							currWeapon.GetComponent<WeaponController>().mOwnerTransform = currPlayer.transform;
							currWeapon.GetComponent<WeaponController>().mAttachPointName = attachPointTransform.name;
							// Passes the new weapon's and costume's object names to the new
							// model's controller.
							ac.SetupWeaponArmorParameters( currWeapon.name, currPlayer.name );
                        
							// The new model's EffectManager is disabled before its child link is
							// set below.
							currPlayer.GetComponent<EffectManager>().enabled = false;

							child = currWeapon.GetComponentInChildren<EffectManager>();
							if ( child != null )
							{		
								EffectManager parentEM = currPlayer.GetComponent<EffectManager>();
								if ( parentEM != null )
								{
									currPlayer.GetComponent<EffectManager>().Child = child;
								}
								else
								{
									Debug.LogError( "No \'EffectManager\' component found on Amira\'s prefab - effects will not work correctly" );
								}
							}
						}
						else
						{
							Debug.LogError("Failed to find weapon attach point \'Amira_Weapon\'");
						}
					}
				}
				else
				{
					Debug.LogError("Failed to find weapon attach point \'Amira_Weapon\'");
				}
				
				
				// The old model is destroyed only after the weapon has been moved; the chapter
				// then refers to the new model and the camera follows it.
				Destroy( obj );
				
				currentChapter.Player = currPlayer;
				
				UpdateCameraTarget( currPlayer );
			}
			else
			{
                Debug.LogError( "Couldn't Instantiate Amira!" );
			}
		}
	}    

	/// <summary>
	/// Equips the browsed weapon or armor, plays its sound, keeps the popup open, and makes the
	/// browsed item the only one flagged as equipped.
	/// </summary>
	private void EquipItem()
	{
		if(mActiveType == eControlIds.kWeapon)
		{
			mbPopUpActive = true;
			Onslaught.Instance.GUIAudio.PlayOneShotRandPitchVol("sfx_selectsword");
			SetWeaponAsset();
			
			// All flags are cleared first so exactly one item shows the equipped style afterwards.
			for(int i = 0; i < mNumWeapons; ++i)
			{
				mbEquippedWeapons[i] = false;
			}
			
			mbEquippedWeapons[mCurrWeapon] = true;
		}
		else if(mActiveType == eControlIds.kArmor)
		{
			Onslaught.Instance.GUIAudio.PlayOneShotRandPitchVol("sfx_selectarmor");
			mbPopUpActive = true;
			
			SetArmorAsset();	
			
			for(int i = 0; i < mNumArmor; ++i)
			{
				mbEquippedArmor[i] = false;
			}
			mbEquippedArmor[mCurrArmor] = true;
		}
	}
	
	/// <summary>
	/// Picks the unlock hint texture and its rect for a locked weapon: a boss-death unlock uses its
	/// own texture, otherwise the level reached at the unlock experience selects a level texture.
	/// </summary>
	void SetUnlockWeaponDescription( UnlockItemInfo unlockItem, int index )
	{
		// Check boss unlock
		if ( unlockItem.mUnlockOnBossDeath )
		{
			mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockBossDeathTexture.width, mUnlockBossDeathTexture.height );
			mItemWeaponTexture[index] = mUnlockBossDeathTexture;
		
			return;
		}		

		float unlock_exp = unlockItem.mUnlockExp;
		// E.g. an unlock experience that GetLevelFromExperience maps to 7 selects
		// mUnlockLvl7Texture.
		int unlock_level = Onslaught.Instance.GetLevelFromExperience( unlock_exp );
		
		switch (unlock_level)
		{
			case 2:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl2Texture.width, mUnlockLvl2Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl2Texture;
				break;
			}

			case 3:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl3Texture.width, mUnlockLvl3Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl3Texture;
				break;
			}

			case 4:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl4Texture.width, mUnlockLvl4Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl4Texture;
				break;
			}

			case 6:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl6Texture.width, mUnlockLvl6Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl6Texture;
				break;
			}

			case 7:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl7Texture.width, mUnlockLvl7Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl7Texture;
				break;
			}

			case 8:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl8Texture.width, mUnlockLvl8Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl8Texture;
				break;
			}

			case 9:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl9Texture.width, mUnlockLvl9Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl9Texture;
				break;
			}

			case 11:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl11Texture.width, mUnlockLvl11Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl11Texture;
				break;
			}

			case 12:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl12Texture.width, mUnlockLvl12Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl12Texture;
				break;
			}

			case 13:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl13Texture.width, mUnlockLvl13Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl13Texture;
				break;
			}

			case 14:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl14Texture.width, mUnlockLvl14Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl14Texture;
				break;
			}

			case 16:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl16Texture.width, mUnlockLvl16Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl16Texture;
				break;
			}

			case 17:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl17Texture.width, mUnlockLvl17Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl17Texture;
				break;
			}

			case 18:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl18Texture.width, mUnlockLvl18Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl18Texture;
				break;
			}

			case 19:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl19Texture.width, mUnlockLvl19Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl19Texture;
				break;
			}

			case 21:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl21Texture.width, mUnlockLvl21Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl21Texture;
				break;
			}

			case 22:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl22Texture.width, mUnlockLvl22Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl22Texture;
				break;
			}

			case 23:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl23Texture.width, mUnlockLvl23Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl23Texture;
				break;
			}

			case 24:
			{
				mUnlockWeapRect[index] = new Rect( 1056f, 430f, mUnlockLvl24Texture.width, mUnlockLvl24Texture.height );
				mItemWeaponTexture[index] = mUnlockLvl24Texture;
				 break;
			}

			// Levels without a case are logged; the texture entry stays null and the rect stays at
			// its default.
			default:
			{
				Debug.LogError( "Unsupported level " + unlock_level + " for weapon " + unlockItem.mName + " in SetUnlockWeaponDescripion!" );
				break;
			}
		}
	}

	/// <summary>
	/// Armor uses only levels 5, 10, 15, 20 and 25; any other level is logged and leaves the
	/// entries unset. Unlike weapons, there is no boss-death case.
	/// </summary>
	void SetUnlockArmorDescription( UnlockItemInfo unlockItem, int index)
	{
		float unlock_exp = unlockItem.mUnlockExp;
		int unlock_level = Onslaught.Instance.GetLevelFromExperience( unlock_exp );
		
		switch (unlock_level)
		{
			case 5:
			{
				mUnlockArmorRect[index] = new Rect( 1056f, 430f, mUnlockLvl5Texture.width, mUnlockLvl5Texture.height );
				mItemArmorTexture[index] = mUnlockLvl5Texture;
				break;
			}

			case 10:
			{
				mUnlockArmorRect[index] = new Rect( 1056f, 430f, mUnlockLvl10Texture.width, mUnlockLvl10Texture.height );
				mItemArmorTexture[index] = mUnlockLvl10Texture;
				break;
			}

			case 15:
			{
				mUnlockArmorRect[index] = new Rect( 1056f, 430f, mUnlockLvl15Texture.width, mUnlockLvl15Texture.height );
				mItemArmorTexture[index] = mUnlockLvl15Texture;
				break;
			}

			case 20:
			{
				mUnlockArmorRect[index] = new Rect( 1056f, 430f, mUnlockLvl20Texture.width, mUnlockLvl20Texture.height );
				mItemArmorTexture[index] = mUnlockLvl20Texture;
				break;
			}

			case 25:
			{
				mUnlockArmorRect[index] = new Rect( 1056f, 430f, mUnlockLvl25Texture.width, mUnlockLvl25Texture.height );
				mItemArmorTexture[index] = mUnlockLvl25Texture;
				break;
			}

			default:
			{
				Debug.LogError( "Unsupported level " + unlock_level + " in SetUnlockArmorDescripion!" );
				break;
			}
		}
	}
    
	/// <summary>
	/// Parses a chapter number from the slot's highest region string: the part before the first '_'
	/// is split on 'r' and the second piece is parsed, e.g. a first part of "r2" splits into "" and
	/// "2" and gives 2.
	/// </summary>
	int GetHighestChapter( int currentslot )
	{
		
		//Assumes strings in the form of: region_level_mode
		String[] crestString = Onslaught.Instance.PersistentData.mCharacters[currentslot].mHighestRegion.Split('_');
		string region = crestString[0];	
		int chapter = 0;
		crestString = region.Split('r');
		try
		{
			chapter = int.Parse( crestString[1] );
		}
		catch(Exception)
		{
			// A parse failure is logged and 0 is returned.
			Debug.Log("Unable to convert string to int:" + crestString[1]);
		}

		return chapter;
	}

	/// <summary>
	/// Points the CameraViewer on this object's child named "Camera" at the given model, so the
	/// view follows the rebuilt player.
	/// </summary>
	private void UpdateCameraTarget( GameObject obj )
	{
		GameObject camera = transform.FindChild( "Camera" ).gameObject;
		if ( camera == null )
		{
			Debug.LogError( "Failed to locate the camera object in characterCustomization!" );
			return;
		}
		
		CameraViewer viewer = camera.GetComponent<CameraViewer>();
		if ( viewer == null )
		{
			Debug.LogError( "Failed to locate the camera viewer in characterCustomization!" );
			return;
		}
		
		viewer.Target = obj.transform;
	}

	/// <summary>
	/// Loads the locked-item, backplate and unlock hint textures through the resource manager; it
	/// returns at once if they are already loaded, and OnDisable releases all of them.
	/// </summary>
	private void InitTextures()
	{
		if ( mTexturesInit )
		{
			return;
		}

		mLockedArmorTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_armor_locked" );
		mLockedWeaponTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_sword_locked" );
	    VerticalPlateTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "m_backplate_vertical" );
		
		mUnlockLvl2Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_2" );		
		mUnlockLvl3Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_3" );
		mUnlockLvl4Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_4" );
		mUnlockLvl5Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_5" );
		mUnlockLvl6Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_6" );
		mUnlockLvl7Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_7" );
		mUnlockLvl8Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_8" );
		mUnlockLvl9Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_9" );
		mUnlockLvl10Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_10" );
		mUnlockLvl11Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_11" );
		mUnlockLvl12Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_12" );
		mUnlockLvl13Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_13" );
		mUnlockLvl14Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_14" );
		mUnlockLvl15Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_15" );
		mUnlockLvl16Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_16" );
		mUnlockLvl17Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_17" );
		mUnlockLvl18Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_18" );
		mUnlockLvl19Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_19" );
		mUnlockLvl20Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_20" );
		mUnlockLvl21Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_21" );
		mUnlockLvl22Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_22" );
		mUnlockLvl23Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_23" );
		mUnlockLvl24Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_24" );
		mUnlockLvl25Texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_level_25" );
		mUnlockBossDeathTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>( "item_unlock_boss_death" );

		// Set only after every texture is assigned, so a repeat call within the same enable cycle
		// does no work.
		mTexturesInit = true;
	}
}
