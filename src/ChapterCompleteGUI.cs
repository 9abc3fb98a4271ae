/*
 * Shows the end-of-chapter results screen: an experience bar and a kill counter that count up over
 * two seconds, the chapter crest and special-attack level when the chapter was really completed,
 * and, if items were newly unlocked, a panel to browse and equip them. OnEnable switches to
 * victory music, reads the save slot's newly unlocked items and flags the ones already worn, then
 * calls Initialize, which loads styles and layout rects and fills the per-chapter data in a fixed
 * order. Update routes button presses through StepGUISelection and OnControlPressed. These share
 * mSelectedControlIndex, mCurrUnlockedIndex and mbEquipped with OnGUI, and Continue leaves the
 * screen by disabling the component.
 */
using System;
using UnityEngine;

public class ChapterCompleteGUI : OnslaughtBaseGUI
{
/// <summary>
/// Ids double as indexes into mControlRects and, converted to strings, as GUI control names; kEnd
/// is the array length, so new ids must go before it.
/// </summary>
private enum eControlIds
{
   kStart = 0,
   kContinue,
   kViewUnlockedItems,
   kEquip,
   kScroll,
   kPrev,
   kNext,
   kBack,
   kEnd
}

private enum eItemType
{
   kWeapon,
   kArmor,
   kEndItems,

}

Texture              mHorizontalPlateTexture;
Texture              mVerticalPlateNormalTexture;
Texture              mVerticalPlateActiveTexture;

GUIStyle             mContinueStyle;
GUIStyle             mViewUnlockedItemsStyle;
GUIStyle             mLevelStyle;
GUIStyle             mMaxStyle;
GUIStyle             mTextStyle;
GUIStyle             mCompleteStyle;
GUIStyle             mEquipStyle;
GUIStyle             mEquippedStyle;
GUIStyle             mSpecial0Style;
GUIStyle             mSpecial1Style;
GUIStyle             mSpecial2Style;
GUIStyle             mSpecial3Style;
GUIStyle             mKillsStyle;
GUIStyle             mStatEmptyStyle;
GUIStyle             mStatFullStyle;
GUIStyle             mItemUnlockedStyle;
GUIStyle             mCrestAmiraStyle, mCrestBaronStyle, mCrestBishopStyle, mCrestStyle;
GUIStyle             mItemStyle;
GUIStyle             mNewAttackStyle;
GUIStyle             mSpecialLevelStyle;
Texture2D            mUnlockedTexture;
GUIStyle             mStat1Style, mStat2Style;

private int          mCurrChapter;
/// <summary>
/// Index of the unlocked item shown in the panel, kept between mStartUnlockedIndex and
/// mTotalUnlockedItems - 1 by the Prev and Next handlers.
/// </summary>
private int          mCurrUnlockedIndex;
private int          mNumUnlockedItems;
private int          mTotalUnlockedItems;
/// <summary>
/// Lower bound for browsing; OnEnable sets it to 0, so in the code here it equals the first item
/// index.
/// </summary>
private int          mStartUnlockedIndex;
private string       mCurrLevel;
private int          mKillCount;
/// <summary>
/// True when the character's level is shown as the Max graphic instead of the mCurrLevel text.
/// </summary>
private bool         mbShowMax;
bool                 mbShowCrest;
private bool         mbItemsUnlocked;
/// <summary>
/// Set in OnEnable only when the active chapter is completed and the completion count is above
/// zero; it decides whether Continue moves on or returns to the main menu, and whether the crest is
/// drawn.
/// </summary>
private bool         mbSuccessfulCompletion;
private bool         mbKillCountAudioDone;
GUIStyle             mRightArrowStyle;
GUIStyle             mLeftArrowStyle;
private const float  mCountSoundTime = 0.5f;
/// <summary>
/// Left edges for the level text by digit count, stepping 10 pixels left per extra digit so wider
/// numbers stay aligned next to the level label.
/// </summary>
private const float  mLevel1DigitX = 202.0f;
private const float  mLevel2DigitX = 192.0f;
private const float  mLevel3DigitX = 182.0f;
Rect                 mCompleteRect;
Rect                 mHorizRect;
Rect                 mVertRect;
Rect                 mLevelRect;
Rect                 mMaxRect;
Rect                 mLevelTextRect;
Rect                 mSpecialAttackRect;
Rect                 mSpecialTitleRect;
Rect                 mSpecialLevelRect;
Rect                 mKillsRect;
Rect                 mKillCntRect;
Rect                 mItemUnlockedRect;
Rect                 mCrestRect;
Rect                 mItemRect;
Rect                 mExpEmptyRect;
Rect                 mExpFullRect;
Rect                 mStat1EmptyRect, mStat1FullRect;
Rect                 mStat2EmptyRect, mStat2FullRect;
Rect                 mStat1Rect, mStat2Rect;
/// <summary>
/// One flag per newly unlocked item, indexed like GetNewUnlockName, marking which one is the
/// character's current weapon or costume.
/// </summary>
bool[]               mbEquipped;
bool                 mbInitialized = false;
float                mAnimStartTime;
/// <summary>
/// Seconds the experience bar and kill counter take to reach their full values in OnGUI.
/// </summary>
float                mAnimEndTime = 2.0f;
float                mCountPlayTime = 0.5f;
gameOptions          mOptions = null;

	protected override void Awake()
	{
		base.Awake();
		mBackgroundTextureName = "MainScreen_01";
		mClearBackground = true;
		// Cached here, and OnEnable falls back to a component lookup if it is still null.
		mOptions = Onslaught.Instance.Options;
		mbKillCountAudioDone = false;
      mBackgroundMusicName = "Onslaught_Victory";
	}
	
	protected override void Start()
	{
		base.Start();
	}

	protected override void OnEnable()
	{
      // Set again before base.OnEnable so the victory track is the one assigned to
      // mBackgroundMusic, which is played below with a 9 second argument.
      mBackgroundMusicName = "Onslaught_Victory";
		base.OnEnable();
		// Stop any ambient sounds
		Onslaught.Instance.StopAmbientAudio();

		// stop the current background music
		Onslaught.Instance.MusicController.Stop();

		// play the victory music
		Onslaught.Instance.MusicController.Play(mBackgroundMusic, 9.0f);
      // Both conditions must hold; a chapter flagged complete with no recorded completions still
      // counts as unsuccessful.
      mbSuccessfulCompletion = ((Onslaught.Instance.ActiveChapter.Completed) && (Onslaught.Instance.GetChapterCompleteCount() > 0)) ? true : false;

		mShowBackButton = false;
		mbShowCrest = false;
		if (mbSuccessfulCompletion)
			mbShowCrest = true;

		if (mOptions == null)
			mOptions = GetComponent<gameOptions>();

		mbItemsUnlocked = false;
		mNumUnlockedItems = 0;

		// Real time rather than scaled time, so the count-up animation runs even if the game's
		// time scale is zero.
		mAnimStartTime = Time.realtimeSinceStartup;

		int saveSlot = Onslaught.Instance.Options.SaveSlot;
		int chapter = Onslaught.Instance.GetChapterForSlot(saveSlot);
		// Records unlocks before the count and names are read below, so the newly unlocked list
		// reflects this chapter.
		Onslaught.Instance.RecordAnyUnlockedItems(saveSlot);
		// Previous chapter index, floored at 0; it is only used in the log line below.
		chapter = (chapter > 0) ? chapter - 1 : 0;

		mNumUnlockedItems = Onslaught.Instance.PersistentData.GetNewlyUnlockedItemCount(saveSlot);
		mbItemsUnlocked = (mNumUnlockedItems > 0) ? true : false;
		// The equipped flags are sized to the unlocked count, so mbEquipped exists only when at
		// least one item was unlocked; OnGUI and the handlers only touch it under mbItemsUnlocked.
		if (mbItemsUnlocked)
		{
			mbEquipped = new bool[mNumUnlockedItems];

			mCurrUnlockedIndex = mStartUnlockedIndex = 0;
			mTotalUnlockedItems = mNumUnlockedItems;
			for (int i = 0; i < mNumUnlockedItems; i++)
			{
				bool bEquipped = false;
				string itemName = Onslaught.Instance.PersistentData.GetNewUnlockName(saveSlot, i);

				if (itemName != "None")
				{
					UnlockItemInfo info = Onslaught.Instance.GameSettings.GetUnlockItemInfo(itemName);
					if (info != null)
					{
						// An item counts as already equipped when its asset name matches the
						// slot's current weapon (for weapons) or costume (for armor); e.g.
						// unlocking the sword the character already holds shows Equipped instead
						// of an Equip button.
						if (info.mType == UnlockItemInfo.eType.kWeapon)
						{
							WeaponStat wstat = Onslaught.Instance.GameSettings.GetWeaponStat(info.mName);
							if ((wstat != null) && (wstat.mAssetName == Onslaught.Instance.PersistentData.mCharacters[saveSlot].mWeapon))
							{
								Debug.Log("Item " + wstat.mAssetName + " already equipped!");
								bEquipped = true;
								mbEquipped[i] = true;
							}
						}
						else if (info.mType == UnlockItemInfo.eType.kArmor)
						{
							ArmorStat astat = Onslaught.Instance.GameSettings.GetArmorStat(info.mName);
							if ((astat != null) && (astat.mAssetName == Onslaught.Instance.PersistentData.mCharacters[saveSlot].mCostume))
							{
								Debug.Log("Item " + astat.mAssetName + " already equipped!");
								bEquipped = true;
								mbEquipped[i] = true;
							}
						}
					}
				}
				else
				{
					Debug.LogWarning("Invalid itemName in ChapterComplete::OnEnable");
				}
				if (!bEquipped)
					mbEquipped[i] = false;
			}
			mSelectedControlIndex = (int)eControlIds.kEquip;
		}

		mHorizontalPlateTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_backplate_horizontal");
		mVerticalPlateNormalTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_backplate_vertical");
		mVerticalPlateActiveTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_backplate_vertical_active");
		// Runs after the unlock block, so the screen always opens with Continue selected, whether
		// or not items were unlocked.
		mSelectedControlIndex = (int)eControlIds.kContinue;

		Debug.Log("Chapter Complete Displayed for chapter " + chapter);

		// Must follow the texture loads above, because Initialize sizes mHorizRect and mVertRect
		// from those textures.
		Initialize();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Releases the plate and item textures; OnEnable and GetUnlockedItems load them again the
		// next time the screen is shown.
		Resources.UnloadAsset(mHorizontalPlateTexture);
		Resources.UnloadAsset(mVerticalPlateNormalTexture);
		Resources.UnloadAsset(mVerticalPlateActiveTexture);
		Resources.UnloadAsset(mUnlockedTexture);
		mHorizontalPlateTexture = null;
		mVerticalPlateNormalTexture = null;
		mVerticalPlateActiveTexture = null;
		mUnlockedTexture = null;
	}
	
	protected override void Update()
	{
		// Until Initialize succeeds there are no styles or rects, so input and music handling are
		// skipped.
		if (!mbInitialized)
			return;

		base.Update();
		// Once the victory clip has played out, hands over to the main theme with no fade, so the
		// screen is not left silent.
		if ((Onslaught.Instance.MusicController.audio.clip.name.Equals("Onslaught_Victory") && Onslaught.Instance.MusicController.audio.isPlaying == false))
      {
			mBackgroundMusicName = "Amira_MainTheme";
			mBackgroundMusic = Resources.Load(mBackgroundMusicName) as AudioClip;
			Onslaught.Instance.MusicController.Play(mBackgroundMusic, 0.0f);
		}
		// Checked in priority order: a direction press wins over Select, and Select over Back,
		// within one frame.
		if (IsButtonPressed(eButtons.kLeft) || IsButtonPressed(eButtons.kRight) || IsButtonPressed(eButtons.kUp) || IsButtonPressed(eButtons.kDown))
		{
			StepGUISelection((0));
		}
		else if (IsButtonPressed(eButtons.kSelect))
		{
			OnControlPressed((int)mSelectedControlIndex);
		}
		else if (IsButtonPressed(eButtons.kBack))
		{
			OnControlPressed((int)eControlIds.kBack);
		}
	}
	
	/// <summary>
	/// Ignores offset and reads the pressed direction directly, so navigation is a fixed map:
	/// Continue and View Unlocked Items swap with Right and Left, and on the item panel Left and
	/// Right page through items at once; Up and Down change nothing.
	/// </summary>
	protected override void StepGUISelection(int offset)
	{
		int startSelectedIndex = mSelectedControlIndex;

		if (mbItemsUnlocked)	// Change nav if there are unlocked items
		{
			if (mSelectedControlIndex == (int)eControlIds.kContinue)
			{
				if (IsButtonPressed(OnslaughtBaseGUI.eButtons.kRight))
					mSelectedControlIndex = (int)eControlIds.kViewUnlockedItems;
			}
			// A plain if rather than else-if, so after Right moves from Continue to View Unlocked
			// Items this frame the Left check below runs too, though Left is not pressed at the
			// same time in the usual case.
			if (mSelectedControlIndex == (int)eControlIds.kViewUnlockedItems)
			{
				if (IsButtonPressed(OnslaughtBaseGUI.eButtons.kLeft))
					mSelectedControlIndex = (int)eControlIds.kContinue;
			}
			else if (mSelectedControlIndex == (int)eControlIds.kScroll)
			{
				if (IsButtonPressed(OnslaughtBaseGUI.eButtons.kLeft))
				{
					// Paging only happens when there is an item on that side; at the ends the
					// selection stays on kScroll and no sound plays.
					if (mCurrUnlockedIndex > 0)
					{
						mSelectedControlIndex = (int)eControlIds.kPrev;
						OnControlPressed((int)mSelectedControlIndex);
					}
				}
				else if (IsButtonPressed(OnslaughtBaseGUI.eButtons.kRight))
				{
					if (mCurrUnlockedIndex < mTotalUnlockedItems - 1)
					{
						mSelectedControlIndex = (int)eControlIds.kNext;
						OnControlPressed((int)mSelectedControlIndex);
					}
				}
			}
		}
		// The selection sound plays only when the index actually changed, including moves made
		// through the Prev and Next handlers.
		if (startSelectedIndex != mSelectedControlIndex)
			PlaySelectionChangeSound();
	}

	protected override void OnControlPressed(int ctrlId)
	{
		PlayPickedSound();

		switch ((eControlIds)ctrlId)
		{
			case eControlIds.kContinue:
				Debug.Log("Chapter Complete Continue button pressed");
				// Marks the unlocks seen before leaving, so they are not listed again next time
				// this screen opens.
				Onslaught.Instance.CopyUnlocksNotSeenToUnlocks();
            if (mbSuccessfulCompletion)
              em.LoadNextRegion();
            else
            {
               Debug.LogError("Identified as a cheat completion! So going to main menu and not next chapter!");
				   em.ActivateMainMenu();
            }
				Onslaught.Instance.MusicController.ResetTimer();
				// Clearing mbInitialized and disabling the component stops Update and OnGUI until
				// OnEnable runs Initialize again.
				mbInitialized = false;
				enabled = false;
				break;
			case eControlIds.kViewUnlockedItems:
				// Entering the item panel only moves the selection; equipping happens on a later
				// Select press while on kScroll.
				mSelectedControlIndex = (int)eControlIds.kScroll;
				break;
			case eControlIds.kScroll:
				{
					// mStartUnlockedIndex is 0 here, so this is the current item's slot in
					// mbEquipped.
					int index = mCurrUnlockedIndex - mStartUnlockedIndex;
					// Equips through the kEquip case, which returns to kScroll and recurses once
					// more; the item is then flagged, so the second pass stops. An already
					// equipped item does nothing.
					if (mbEquipped[index] == false)
					{
						mSelectedControlIndex = (int)eControlIds.kEquip;
						OnControlPressed((int)mSelectedControlIndex);
					}
				}
				break;
			case eControlIds.kEquip:
				EquipItem();
				mSelectedControlIndex = (int)eControlIds.kScroll;
				OnControlPressed((int)mSelectedControlIndex);
				break;
			case eControlIds.kPrev:
				if (mbItemsUnlocked)
				{
					// Clamped at both ends, then the item texture, stat styles and bar widths are
					// rebuilt for the new index; e.g. with 3 items, Next from index 2 stays at 2.
					mCurrUnlockedIndex = (mCurrUnlockedIndex > mStartUnlockedIndex) ? mCurrUnlockedIndex - 1 : mCurrUnlockedIndex;
					GetUnlockedItems();
					mSelectedControlIndex = (int)eControlIds.kScroll;
				}
				break;
			case eControlIds.kNext:
				if (mbItemsUnlocked)
				{
					mCurrUnlockedIndex = (mCurrUnlockedIndex < (mTotalUnlockedItems - 1)) ? mCurrUnlockedIndex + 1 : mCurrUnlockedIndex;
					GetUnlockedItems();
					mSelectedControlIndex = (int)eControlIds.kScroll;
				}
				break;
			case eControlIds.kBack:
				// Back climbs one level of the navigation: Equip to Scroll to View Unlocked Items
				// to Continue; on Continue it does nothing.
				if (mSelectedControlIndex == (int)eControlIds.kEquip)
					mSelectedControlIndex = (int)eControlIds.kScroll;
				else if (mSelectedControlIndex == (int)eControlIds.kScroll)
					mSelectedControlIndex = (int)eControlIds.kViewUnlockedItems;
				else if (mSelectedControlIndex == (int)eControlIds.kViewUnlockedItems)
					mSelectedControlIndex = (int)eControlIds.kContinue;
				break;
			default:
				break;
		}
	}
	
	protected override void OnGUI()
	{
		if (!mbInitialized)
			return;

		base.OnGUI();
		
		// Animation fraction; Mathf.Lerp clamps it to 1, so e.g. 1 second in, t is 0.5 and a
		// 40-kill count shows 20, and from 2 seconds on the full values stay put.
		float t = (Time.realtimeSinceStartup - mAnimStartTime) / mAnimEndTime;
		GUI.DrawTexture(mHorizRect, mHorizontalPlateTexture, ScaleMode.StretchToFill, true, 0.0f);

		GUI.Box(mCompleteRect, string.Empty, mCompleteStyle);
		GUI.Box(mLevelRect, string.Empty, mLevelStyle);
		GUI.Box(mExpEmptyRect, string.Empty, mStatEmptyStyle);
		Rect newRect = mExpFullRect;
		// The full bar is revealed by clipping: the group grows in width while the full texture is
		// drawn at its own size inside it.
		newRect.width = (int)Mathf.Lerp(0.0f, mExpFullRect.width, t);
		newRect.height = mExpFullRect.height;
		Texture statTexture = mStatFullStyle.normal.background;
		Rect statRect = new Rect(0, 0, statTexture.width, statTexture.height);
		GUI.BeginGroup(newRect);
		GUI.DrawTexture(statRect, statTexture, ScaleMode.ScaleAndCrop);
		GUI.EndGroup();
		if (mbShowMax)
		{
			GUI.Box(mMaxRect, string.Empty, mMaxStyle);
		}
		else
			GUI.Box(mLevelTextRect, mCurrLevel, mTextStyle);
		GUI.Box(mKillsRect, string.Empty, mKillsStyle);
		float countNum = Mathf.Lerp(0.0f, (float)mKillCount, t);
		string s = ((int)countNum).ToString();
		GUI.Box(mKillCntRect, s, mTextStyle);

		if (mbItemsUnlocked)
		{
			// The vertical plate shows its active texture only while the item panel has focus.
			if (mSelectedControlIndex != (int)eControlIds.kScroll)
				GUI.DrawTexture(mVertRect, mVerticalPlateNormalTexture, ScaleMode.StretchToFill, true, 0.0f);
			else
				GUI.DrawTexture(mVertRect, mVerticalPlateActiveTexture, ScaleMode.StretchToFill, true, 0.0f);
		}
		if (mbShowCrest)
		{
			// GetChapterCrest leaves the crest style null when the chapter has no crest, which
			// hides the crest, the special-attack level and its title together.
			if (mCrestStyle != null)
			{
				GUI.Box(mSpecialAttackRect, string.Empty, mSpecialLevelStyle);
				GUI.Box(mSpecialTitleRect, string.Empty, mNewAttackStyle);
				GUI.Box(mCrestRect, string.Empty, mCrestStyle);
			}
		}
		GUI.SetNextControlName(((int)(eControlIds.kContinue)).ToString());
		GUI.Button(mControlRects[(int)eControlIds.kContinue], string.Empty, mContinueStyle);
		if (mbItemsUnlocked)
		{
			GUI.SetNextControlName(((int)(eControlIds.kViewUnlockedItems)).ToString());
			GUI.Button(mControlRects[(int)eControlIds.kViewUnlockedItems], string.Empty, mViewUnlockedItemsStyle);
			// If already equipped, just show equipped box
			int index = mCurrUnlockedIndex;

			// An equipped item gets a plain non-interactive box in place of the Equip button.
			if (mbEquipped[index])
			{
				GUI.Box(mControlRects[(int)eControlIds.kEquip], string.Empty, mEquippedStyle);
			}
			else
			{
				GUI.SetNextControlName(((int)(eControlIds.kEquip)).ToString());
				// With a gamepad, keyboard focus is put on Equip while browsing so the highlighted
				// control matches the panel selection.
				if (Onslaught.Instance.UseGamepad && mSelectedControlIndex == (int)eControlIds.kScroll)
					GUI.FocusControl(((int)(eControlIds.kEquip)).ToString());
				GUI.Button(mControlRects[(int)eControlIds.kEquip], string.Empty, mEquipStyle);
			}
			GUI.DrawTexture(mItemRect, mUnlockedTexture);
			GUI.Box(mStat1EmptyRect, string.Empty, mStatEmptyStyle);
			GUI.Box(mStat2EmptyRect, string.Empty, mStatEmptyStyle);
			// Both stat bars clip the full texture to widths precomputed by GetUnlockedItems from
			// the item's stats.
			GUI.BeginGroup(mStat1FullRect);
			GUI.DrawTexture(new Rect(0.0f, 0.0f, mStatFullStyle.normal.background.width, mStatFullStyle.normal.background.height), mStatFullStyle.normal.background, ScaleMode.ScaleAndCrop);
			GUI.EndGroup();
			GUI.BeginGroup(mStat2FullRect);
			GUI.DrawTexture(new Rect(0.0f, 0.0f, mStatFullStyle.normal.background.width, mStatFullStyle.normal.background.height), mStatFullStyle.normal.background, ScaleMode.ScaleAndCrop);
			GUI.EndGroup();
			GUI.Box(mStat1Rect, string.Empty, mStat1Style);
			GUI.Box(mStat2Rect, string.Empty, mStat2Style);
			if (mCurrUnlockedIndex > mStartUnlockedIndex)
			{
				// With a gamepad the arrows are drawn as plain boxes, since paging goes through
				// StepGUISelection rather than clicks.
				if (Onslaught.Instance.Options.UseGamepad)
				{
					GUI.Box(mControlRects[(int)eControlIds.kPrev], string.Empty, mLeftArrowStyle);
				}
				else
				{
					GUI.SetNextControlName(((int)(eControlIds.kPrev)).ToString());
					GUI.Button(mControlRects[(int)eControlIds.kPrev], string.Empty, mLeftArrowStyle);
				}
			}
			if (mCurrUnlockedIndex < mTotalUnlockedItems - 1)
			{
				if (Onslaught.Instance.Options.UseGamepad)
				{
					GUI.Box(mControlRects[(int)eControlIds.kNext], string.Empty, mRightArrowStyle);
				}
				else
				{
					GUI.SetNextControlName(((int)(eControlIds.kNext)).ToString());
					GUI.Button(mControlRects[(int)eControlIds.kNext], string.Empty, mRightArrowStyle);
				}
			}
		}
	}

	private void SetSpecialAttackIcons()
	{
		// The rect is sized from the level 0 graphic for all levels.
		mSpecialAttackRect = new Rect(564.0f, 467.0f, mSpecial0Style.normal.background.width, mSpecial0Style.normal.background.height);

		int saveSlot = Onslaught.Instance.Options.SaveSlot;
		// Number of times the current chapter has been completed in this slot; it needs
		// mCurrChapter, so GetChapterCrest has to run first.
		int chapter = Onslaught.Instance.PersistentData.GetChapterCompleteCount(saveSlot, mCurrChapter - 1);
		// 2, 3 and 4 completions pick levels 1 to 3; any other count, including 0, 1 or 5 and
		// above, falls back to level 0.
		switch (chapter)
		{
			case 2:
				mSpecialLevelStyle = mSpecial1Style;
				break;
			case 3:
				mSpecialLevelStyle = mSpecial2Style;
				break;
			case 4:
				mSpecialLevelStyle = mSpecial3Style;
				break;
			default:
				mSpecialLevelStyle = mSpecial0Style;
				break;
		}
	}

	private void GetLevelExpKills()
	{
		// Fills both experience rects and the level text and returns whether Max replaces the
		// text.
		mbShowMax = GetLevelAndExperienceBar(out mExpEmptyRect, out mExpFullRect, mStatEmptyStyle, mStatFullStyle, 243.0f, 467.0f, mCurrChapter, out mCurrLevel);

		// Get kill count
		em.ResetChapterKillCount(-1);
		int saveSlot = Onslaught.Instance.Options.SaveSlot;
		LoadSavePersistentData data = Onslaught.Instance.PersistentData;
		// The total is read before the reset on the next line; swapping them would show 0 kills.
		mKillCount = data.mCharacters[saveSlot].mTotalKills;
		data.ResetTotalKillCount(saveSlot);

		// Picks the text's left edge by digit count: "7" goes to 202, "12" to 192 and "100" or
		// longer to 182.
		if (mCurrLevel.Length > 2)
			mLevelTextRect.x = mLevel3DigitX;
		else if (mCurrLevel.Length > 1)
			mLevelTextRect.x = mLevel2DigitX;
		else
			mLevelTextRect.x = mLevel1DigitX;

	}

	private void GetUnlockedItems()
	{
		int saveSlot = Onslaught.Instance.Options.SaveSlot;
		// Looks up the item at mCurrUnlockedIndex and loads its picture and two stats; for a type
		// other than weapon or armor the texture and styles from the previous item are kept.
		string itemName = Onslaught.Instance.PersistentData.GetNewUnlockName(saveSlot, mCurrUnlockedIndex);
		UnlockItemInfo info = Onslaught.Instance.GameSettings.GetUnlockItemInfo(itemName);
		float stat1 = 0.0f;
		float stat2 = 0.0f;
		switch (info.mType)
		{
		case UnlockItemInfo.eType.kWeapon:
			WeaponStat wstat = Onslaught.Instance.GameSettings.GetWeaponStat(info.mName);
			mUnlockedTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>(wstat.mGUIName);
			stat1 = wstat.mBaseDamage;
			stat2 = wstat.mCritChance;
			mStat1Style = mFrontEndSkin.GetStyle("Stat Base Damage");
			mStat2Style = mFrontEndSkin.GetStyle("Stat Crit Damage");
			break;
		case UnlockItemInfo.eType.kArmor:
			ArmorStat astat = Onslaught.Instance.GameSettings.GetArmorStat(info.mName);
			mUnlockedTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>(astat.mGUIName);
			stat1 = astat.mDefense;
			stat2 = astat.mEvasion;
			mStat1Style = mFrontEndSkin.GetStyle("Stat Defense");
			mStat2Style = mFrontEndSkin.GetStyle("Stat Evasion");
			break;
		default:
			break;
		}
		// Item picture is drawn at its own size at a fixed position in the panel.
		mItemRect = new Rect(1015.0f, 41.0f, mUnlockedTexture.width, mUnlockedTexture.height);
		if (mStat1Style != null)
		{
			mStat1Rect = new Rect(1168.0f, 430.0f, mStat1Style.normal.background.width, mStat1Style.normal.background.height);
		}
		if (mStat2Style != null)
		{
			mStat2Rect = new Rect(1168.0f, 479.0f, mStat2Style.normal.background.width, mStat2Style.normal.background.height);
		}
		// Bar width is the full texture width scaled by the stat, so a stat of 0.5 on a 200 pixel
		// texture gives a 100 pixel bar.
		mStat1FullRect = new Rect(982.0f, 420.0f, 
			mStatFullStyle.normal.background.width * stat1, 
			mStatFullStyle.normal.background.height);
		mStat2FullRect = new Rect(982.0f, 468.0f, 
			mStatFullStyle.normal.background.width * stat2, 
			mStatFullStyle.normal.background.height);
    }

	private void GetChapterCrest()
	{
		int saveSlot = Onslaught.Instance.Options.SaveSlot;
		// Sets mCurrChapter, which GetLevelExpKills and SetSpecialAttackIcons both read
		// afterwards; chapter info is looked up at mCurrChapter - 1.
		mCurrChapter = Onslaught.Instance.GetChapterForSlot(saveSlot);
		ChapterInfo chapter = Onslaught.Instance.GameSettings.GetChapterInfo(mCurrChapter - 1);
		if (chapter.mCrest != null)
		{
			mCrestStyle = mFrontEndSkin.GetStyle(chapter.mCrest);
			// Crest is drawn at 75% of its texture size, e.g. 200 by 160 becomes 150 by 120.
			mCrestRect = new Rect(464.0f, 452.0f, 
				mCrestStyle.normal.background.width * 0.75f, mCrestStyle.normal.background.height * 0.75f);
		}
		else
			mCrestStyle = null;

		if (chapter.mSpecial != null)
		{
			mNewAttackStyle = mFrontEndSkin.GetStyle(chapter.mSpecial);
			mSpecialTitleRect = new Rect(461.0f, 563.0f, mNewAttackStyle.normal.background.width, mNewAttackStyle.normal.background.height);
		}
		else
			mNewAttackStyle = null;
	}

	private void EquipItem()
	{
		int saveSlot = Onslaught.Instance.Options.SaveSlot;
		LoadSavePersistentData data = Onslaught.Instance.PersistentData;
		// Replace the currently equipped item
		string itemName = Onslaught.Instance.PersistentData.GetNewUnlockName(saveSlot, mCurrUnlockedIndex);
		UnlockItemInfo info = Onslaught.Instance.GameSettings.GetUnlockItemInfo(itemName);
		// Writes the item's asset name into the slot's weapon or costume field, the same fields
		// OnEnable compares against.
		switch (info.mType)
		{
			case UnlockItemInfo.eType.kWeapon:
				WeaponStat wstat = Onslaught.Instance.GameSettings.GetWeaponStat(info.mName);
				data.mCharacters[saveSlot].mWeapon = wstat.mAssetName;
				break;
			case UnlockItemInfo.eType.kArmor:
				ArmorStat astat = Onslaught.Instance.GameSettings.GetArmorStat(info.mName);
				data.mCharacters[saveSlot].mCostume = astat.mAssetName;
				break;
			default:
				break;
		}

		int index = mCurrUnlockedIndex;
		mbEquipped[index] = true;
		// Clears out any other weapon/costume equipped to avoid confusion
		for (int i=0;i<mNumUnlockedItems;i++)
		{
			itemName = Onslaught.Instance.PersistentData.GetNewUnlockName(saveSlot, i);
			UnlockItemInfo newInfo = Onslaught.Instance.GameSettings.GetUnlockItemInfo(itemName);
			// Reference comparison with the equipped item's info, which is skipped; every other
			// item of the same type loses its flag, so at most one weapon and one armor stay
			// marked.
			if (newInfo == info)
				continue;

			if (newInfo.mType == info.mType)
				mbEquipped[i] = false;
		}
	}

	private void Initialize()
	{
		// Without the front-end skin nothing can be laid out, so the screen stays uninitialized
		// and Update and OnGUI return early.
		if (mFrontEndSkin != null)
		{
			mContinueStyle = mFrontEndSkin.GetStyle("Continue");
			mViewUnlockedItemsStyle = mFrontEndSkin.GetStyle("View Unlocked Items");
			mLevelStyle = mFrontEndSkin.GetStyle("Level");
			mMaxStyle = mFrontEndSkin.GetStyle("Max");
			mTextStyle = mFrontEndSkin.GetStyle("LastSaveText");
			mCompleteStyle = mFrontEndSkin.GetStyle("Chapter Complete");
			mEquipStyle = mFrontEndSkin.GetStyle("Equip");
			mEquippedStyle = mFrontEndSkin.GetStyle("Equipped");
			mSpecial0Style = mFrontEndSkin.GetStyle("Special Level 0");
			mSpecial1Style = mFrontEndSkin.GetStyle("Special Level 1");
			mSpecial2Style = mFrontEndSkin.GetStyle("Special Level 2");
			mSpecial3Style = mFrontEndSkin.GetStyle("Special Level 3");
			mKillsStyle = mFrontEndSkin.GetStyle("Kills");

			mStatEmptyStyle = mFrontEndSkin.GetStyle("Stat Empty");
			mStatFullStyle = mFrontEndSkin.GetStyle("Stat Full");
			mItemUnlockedStyle = mFrontEndSkin.GetStyle("Item Unlocked");
			mRightArrowStyle = mFrontEndSkin.GetStyle("Right Arrow");
			mLeftArrowStyle = mFrontEndSkin.GetStyle("Left Arrow");

			// kScroll and kBack keep default empty rects, as they are selection states and are
			// never drawn as buttons.
			mControlRects = new Rect[(int)eControlIds.kEnd];
			mControlRects[(int)eControlIds.kStart] = new Rect(0, 0, 0, 0);
			mControlRects[(int)eControlIds.kContinue] = new Rect(112.0f, 643.0f,
				mContinueStyle.normal.background.width, mContinueStyle.normal.background.height);
			mControlRects[(int)eControlIds.kViewUnlockedItems] = new Rect(947.0f, 643.0f,
				mViewUnlockedItemsStyle.normal.background.width, mViewUnlockedItemsStyle.normal.background.height);
			mControlRects[(int)eControlIds.kEquip] = new Rect(1007.0f, 518.0f,
				mEquipStyle.normal.background.width, mEquipStyle.normal.background.height);

			mControlRects[(int)eControlIds.kPrev] = new Rect(957.0f, 210.0f,
				mLeftArrowStyle.normal.background.width, mLeftArrowStyle.normal.background.height);
			mControlRects[(int)eControlIds.kNext] = new Rect(1249.0f, 210.0f,
				mRightArrowStyle.normal.background.width, mRightArrowStyle.normal.background.height);

			mCompleteRect = new Rect(120.0f, 348.0f, mCompleteStyle.normal.background.width, mCompleteStyle.normal.background.height);

			mHorizRect = new Rect(35.0f, 331.0f, mHorizontalPlateTexture.width, mHorizontalPlateTexture.height);
			mVertRect = new Rect(946.0f, 14.0f, mVerticalPlateNormalTexture.width, mVerticalPlateNormalTexture.height);
			mLevelRect = new Rect(76.0f, 465.0f, mLevelStyle.normal.background.width, mLevelStyle.normal.background.height);
			mLevelTextRect = new Rect(mLevel1DigitX, 470.0f, 200.0f, 40.0f);
			mMaxRect = new Rect(mLevel3DigitX, 477.0f, mMaxStyle.normal.background.width, mMaxStyle.normal.background.height);
			// Order matters: the crest step sets mCurrChapter, which the level and special-attack
			// steps read.
			GetChapterCrest();
			GetLevelExpKills();
			SetSpecialAttackIcons();
			if (mbItemsUnlocked)
				GetUnlockedItems();	// Initialize both rects and sprites here

			mKillsRect = new Rect(76.0f, 518.0f, mKillsStyle.normal.background.width, mKillsStyle.normal.background.height);
			mKillCntRect = new Rect(183.0f, 520.0f, 200.0f, 40.0f);

			mStat1EmptyRect = new Rect(982.0f, 420.0f, mStatEmptyStyle.normal.background.width, mStatEmptyStyle.normal.background.height);
			mStat2EmptyRect = new Rect(982.0f, 468.0f, mStatEmptyStyle.normal.background.width, mStatEmptyStyle.normal.background.height);

			mItemUnlockedRect = new Rect(995.0f, 30.0f, mItemUnlockedStyle.normal.background.width, mItemUnlockedStyle.normal.background.height);
			// Set last, so Update and OnGUI start only after every style and rect above is in
			// place.
			mbInitialized = true;
			mbKillCountAudioDone = false;
		}
		else
		{
			mbInitialized = false;
		}
	}
}
