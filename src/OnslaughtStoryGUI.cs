/*
 * Runs the story-mode front-end screen for save slot 0. It reads that slot's character data and
 * shows a chapter/region picture, either the last-save time or an empty-slot box, and a column of
 * buttons. Start and OnEnable both refresh the slot through SetupControlRects and then
 * GetTextForSlot. When that refresh leaves no valid picture name, they immediately start loading
 * "chapter1" as a new game. Up/down input moves the selection through mControlEnables, and
 * OnControlPressed hands each button off to em, disabling this component first.
 */
using System;
using System.IO;
using UnityEngine;

public class OnslaughtStoryGUI : OnslaughtBaseGUI
{
	/// <summary>
	/// Values index mControlRects and mControlEnables and match the control names set in OnGUI;
	/// kStart and kEnd are never drawn.
	/// </summary>
	private enum eControlIds
	{
		kStart,
		kContinue,
		kChapterSel,
		kCharCustom,
		kDelete,
		kBack,
		kEnd
	}

	/// <summary>
	/// Indexed by eControlIds. SetupControlRects rewrites entries 1 and 4 from whether a save
	/// exists; entries 0 and 6 are never changed.
	/// </summary>
	private bool[] mControlEnables = new bool[7]
	{
		false,
		true,
		true,
		true,
		true,
		true,
		false
	};

	private GUIStyle mContinueStyle;

	private GUIStyle mChapterSelectStyle;

	private GUIStyle mCharCustomStyle;

	private GUIStyle mDeleteStyle;

	private GUIStyle mLastSaveStyle;

	private string chapterRegionTextureName;

	private Texture2D chapterRegionTexture;

	private GUIStyle mGameOptionsStyle;

	private GUIStyle mEmptyStyle;

	private GUIStyle mComingSoonStyle;

	private Rect mOptionsRect;

	private Rect mChapterRect;

	private Rect mTextRect;

	private Rect mEmptyRect;

	private Rect mComingSoonRect;

	private bool mSaveFileExists;

	private string mText;

	private int mChapter;

	private int mSaveChapter;

	private int mRegion;

	private bool mbAvailable;

	/// <summary>
	/// Fixed GUI-pixel box for the last-save timestamp text.
	/// </summary>
	private float mDateTimeBoxX = 212f;

	private float mDateTimeBoxY = 604f;

	private float mDateTimeBoxW = 360f;

	private float mDateTimeBoxH = 76f;

	/// <summary>
	/// Top-left of the empty-slot box; its size comes from the style's background texture.
	/// </summary>
	private float mEmptyBoxX = 248f;

	private float mEmptyBoxY = 604f;

	/// <summary>
	/// Set during Start; until then OnEnable skips its refresh, because Unity calls OnEnable before
	/// Start on first activation.
	/// </summary>
	private bool mInitialized;

	protected override void Awake()
	{
		base.Awake();
		mBackgroundTextureName = "MainScreen_02";
		mBackgroundMusicName = "Amira_MainTheme";
		mClearBackground = true;
	}

	protected override void Start()
	{
		base.Start();
		ReInitializeLevelUpAndGameSettings();
		em.InitPersistentData();
		mInitialized = true;
		mSelectedControlIndex = 1;
		mContinueStyle = mFrontEndSkin.GetStyle("Continue");
		mChapterSelectStyle = mFrontEndSkin.GetStyle("Chapter Select");
		mCharCustomStyle = mFrontEndSkin.GetStyle("Character Customize");
		mDeleteStyle = mFrontEndSkin.GetStyle("Delete Game");
		mLastSaveStyle = mFrontEndSkin.GetStyle("LastSaveText");
		mGameOptionsStyle = mFrontEndSkin.GetStyle("Game Options");
		mEmptyStyle = mFrontEndSkin.GetStyle("Empty Slot");
		mComingSoonStyle = mFrontEndSkin.GetStyle("Coming Soon");
		// Slot 0 is a zero-size placeholder and slot 5 (Back) keeps a default rect, since Back is
		// reached only through the back button.
		mControlRects = new Rect[6];
		mControlRects[0] = new Rect(0f, 0f, 0f, 0f);
		SetupControlRects();
		float buttonX = 675f;
		mControlRects[1] = new Rect(buttonX, 167f, mContinueStyle.normal.background.width, mContinueStyle.normal.background.height);
		mControlRects[2] = new Rect(buttonX, 282f, mChapterSelectStyle.normal.background.width, mChapterSelectStyle.normal.background.height);
		mControlRects[3] = new Rect(buttonX, 397f, mCharCustomStyle.normal.background.width, mCharCustomStyle.normal.background.height);
		mControlRects[4] = new Rect(buttonX, 512f, mDeleteStyle.normal.background.width, mDeleteStyle.normal.background.height);
		GetTextForSlot();
		int saveSlot;
		// Holds when GetTextForSlot found no chapter in 1..5, for example with no save (mChapter
		// -1). The screen starts a fresh chapter1 load, yet execution continues below and sets up
		// the fallback picture.
		if (chapterRegionTextureName == null)
		{
			em.AttractMode = false;
			em.ActivateChapterLoadGUI();
			em.SkipSavedProgress = true;
			em.RelockUnlockedItems(false);
			em.SavePersistFile = true;
			base.enabled = false;
			StartCoroutine(Parent.LoadChapter("chapter1"));
		}
		saveSlot = em.Options.SaveSlot;
		em.PersistentData.mCharacters[saveSlot].RestoreUnlockedItems(saveSlot);
		if (chapterRegionTextureName == null)
		{
			// Fallback picture used when the slot has no valid chapter/region name.
			chapterRegionTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_new_game_slot");
		}
		else
		{
			chapterRegionTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_" + chapterRegionTextureName + "_slot");
		}
		// Drawn at a fixed origin and sized by the loaded texture.
		mChapterRect = new Rect(185f, 165f, chapterRegionTexture.width, chapterRegionTexture.height);
		mOptionsRect = new Rect(498f, 24f, mGameOptionsStyle.normal.background.width, mGameOptionsStyle.normal.background.height);
		mTextRect = new Rect(mDateTimeBoxX, mDateTimeBoxY, mDateTimeBoxW, mDateTimeBoxH);
		mEmptyRect = new Rect(mEmptyBoxX, mEmptyBoxY, mEmptyStyle.normal.background.width, mEmptyStyle.normal.background.height);
		mComingSoonRect = new Rect(185f, 165f, mComingSoonStyle.normal.background.width, mComingSoonStyle.normal.background.height);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (!mInitialized)
		{
			return;
		}
		// Resets Unity's input axes before this screen starts reading buttons again.
		Input.ResetInputAxes();
		em.InitPersistentData();
		SetupControlRects();
		GetTextForSlot();
		int saveSlot;
		if (chapterRegionTextureName == null)
		{
			em.AttractMode = false;
			em.ActivateChapterLoadGUI();
			em.SkipSavedProgress = true;
			em.RelockUnlockedItems(false);
			em.SavePersistFile = true;
			base.enabled = false;
			StartCoroutine(Parent.LoadChapter("chapter1"));
		}
		saveSlot = em.Options.SaveSlot;
		em.PersistentData.mCharacters[saveSlot].RestoreUnlockedItems(saveSlot);
		if (chapterRegionTextureName == null)
		{
			chapterRegionTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_new_game_slot");
		}
		else
		{
			chapterRegionTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_" + chapterRegionTextureName + "_slot");
		}
		mChapterRect = new Rect(185f, 165f, chapterRegionTexture.width, chapterRegionTexture.height);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// The name is cleared too, so the next OnEnable rebuilds it through GetTextForSlot.
		Resources.UnloadAsset(chapterRegionTexture);
		chapterRegionTexture = null;
		chapterRegionTextureName = null;
	}

	protected override void Update()
	{
		base.Update();
		if (IsButtonPressed(eButtons.kUp))
		{
			StepGUISelection(-1);
		}
		else if (IsButtonPressed(eButtons.kDown))
		{
			StepGUISelection(1);
		}
		if (IsButtonPressed(eButtons.kSelect))
		{
			OnControlPressed(mSelectedControlIndex);
		}
		if (IsButtonPressed(eButtons.kBack))
		{
			// Back always maps to control 5 (kBack), whatever is selected.
			OnControlPressed(5);
		}
	}

	protected override void StepGUISelection(int offset)
	{
		base.StepGUISelection(offset);
		// Wraps the index into 1..4: 0 or below goes to 4, 5 or above goes to 1.
		if (mSelectedControlIndex <= 0)
		{
			mSelectedControlIndex = 4;
		}
		else if (mSelectedControlIndex >= 5)
		{
			mSelectedControlIndex = 1;
		}
		// Skips disabled entries only while the index stays within 1..3; the loop stops as soon as
		// it reaches 0 or 4, with no further wrap.
		while (!mControlEnables[mSelectedControlIndex] && mSelectedControlIndex > 0 && mSelectedControlIndex < 4)
		{
			mSelectedControlIndex += offset;
		}
	}

	protected override void OnControlPressed(int ctrlId)
	{
		PlayPickedSound();
		switch ((eControlIds)ctrlId)
		{
			case eControlIds.kContinue:
				// Continue works only when GetTextForSlot found the chapter available. The level
				// name comes from mChapter, so 3 loads "chapter3".
				if (mbAvailable)
				{
					em.AttractMode = false;
					em.ActivateChapterLoadGUI();
					em.Options.SaveFileExists = true;
					em.SkipSavedProgress = false;
					base.enabled = false;
					string levelName = "chapter" + mChapter;
					StartCoroutine(Parent.LoadChapter(levelName));
				}
				break;
			case eControlIds.kChapterSel:
				base.enabled = false;
				em.ActivateChapterSelectMenu(true, false);
				break;
			case eControlIds.kCharCustom:
				em.AttractMode = false;
				em.SkipSavedProgress = true;
				em.Options.SaveFileExists = true;
				em.ActivateChapterLoadGUI();
				base.enabled = false;
				StartCoroutine(Parent.LoadChapter("characterCustomization"));
				break;
			case eControlIds.kDelete:
				base.enabled = false;
				// This screen stays disabled until OnConfirmationListener either deletes the slot
				// or re-enables it.
				em.ActivateConfirmationMenu(ConfirmationGUI.eType.kDeleteGame, OnConfirmationListener);
				break;
			case eControlIds.kBack:
				base.enabled = false;
				em.UnloadPersistentData();
				em.ActivateMainMenu();
				break;
			case eControlIds.kStart:
				break;
		}
	}

	/// <summary>
	/// Confirming resets and writes this slot's character data, returns to the main menu and
	/// relocks items; cancelling just re-enables this screen.
	/// </summary>
	private void OnConfirmationListener(bool result)
	{
		if (result)
		{
			int saveSlot = em.Options.SaveSlot;
			em.PersistentData.ResetCharacterData(saveSlot);
			em.SaveCharacterData(saveSlot, false, false);
			em.ActivateMainMenu();
			em.RelockUnlockedItems(true);
		}
		else
		{
			base.enabled = true;
		}
	}

	protected override void OnGUI()
	{
		base.OnGUI();
		// Recomputed on every GUI event, so the file checks in GetTextForSlot run each time OnGUI
		// is called.
		GetTextForSlot();
		// Return values of every button here are ignored; activation comes from Update through the
		// selected index.
		GUI.Button(mOptionsRect, string.Empty, mGameOptionsStyle);
		GUI.DrawTexture(mChapterRect, chapterRegionTexture);
		if (!mbAvailable)
		{
			GUI.Box(mComingSoonRect, string.Empty, mComingSoonStyle);
		}
		// "None" is the sentinel GetTextForSlot leaves when there is no timestamp to show.
		if (mText != "None")
		{
			GUI.Box(mTextRect, mText, mLastSaveStyle);
		}
		else
		{
			GUI.Box(mEmptyRect, string.Empty, mEmptyStyle);
		}
		// Continue and Delete appear only when a save exists; the control names "1".."4" match
		// eControlIds.
		if (mSaveFileExists)
		{
			GUI.SetNextControlName(1.ToString());
			GUI.Button(mControlRects[1], string.Empty, mContinueStyle);
		}
		GUI.SetNextControlName(2.ToString());
		GUI.Button(mControlRects[2], string.Empty, mChapterSelectStyle);
		GUI.SetNextControlName(3.ToString());
		GUI.Button(mControlRects[3], string.Empty, mCharCustomStyle);
		if (mSaveFileExists)
		{
			GUI.SetNextControlName(4.ToString());
			GUI.Button(mControlRects[4], string.Empty, mDeleteStyle);
		}
	}

	private void SetupControlRects()
	{
		// Forces slot 0 in both the options and the persistent data.
		em.Options.SaveSlot = (em.PersistentData.mCurrentSlot = 0);
		// A slot s is valid when bit 1<<s of ValidSaveSlot is set; for slot 0 that mask is 1.
		bool slotValid = (em.Options.ValidSaveSlot & (1 << em.Options.SaveSlot)) == 1 << em.Options.SaveSlot;
		mSaveFileExists = false;
		if (slotValid)
		{
			// A slot whose chapter is still "chapter0" counts as having no save.
			mSaveFileExists = ((!(em.PersistentData.mCharacters[em.Options.SaveSlot].mChapter == "chapter0")) ? true : false);
		}
		if (mSaveFileExists)
		{
			mSelectedControlIndex = 1;
			mControlEnables[1] = true;
			mControlEnables[4] = true;
		}
		else
		{
			mSelectedControlIndex = 2;
			mControlEnables[1] = false;
			mControlEnables[4] = false;
			if (slotValid)
			{
				// Runs only when the bit is set, so the XOR clears it. The & 0x1F keeps the shift
				// count within 0..31.
				em.Options.ValidSaveSlot ^= 1 << (em.Options.SaveSlot & 0x1F);
			}
		}
	}

	private void GetTextForSlot()
	{
		int saveSlot = em.Options.SaveSlot;
		string saveFileBasePath = onslaughtMain.SaveFileBasePath;
		LoadSavePersistentData persistentData = em.PersistentData;
		bool firstSlotValid = (em.Options.ValidSaveSlot & 1) == 1;
		string chapterName = "chapter1";
		// Validity is checked on slot 0's bit, file and character, while the values below are read
		// from mCharacters[saveSlot]. With no save, chapterName stays "chapter1" and decides
		// availability.
		if (firstSlotValid && File.Exists(saveFileBasePath + "/CharData0.txt") && persistentData.mCharacters[0].mChapter != "chapter0")
		{
			chapterName = persistentData.mCharacters[saveSlot].mChapter;
			// Splits on 'r', so "chapter3" gives ["chapte", "3"] and mChapter 3. A failed parse
			// logs and leaves -1.
			string[] parts = chapterName.Split('r');
			mChapter = -1;
			try
			{
				mChapter = int.Parse(parts[1]);
			}
			catch (Exception)
			{
				Debug.Log("Unable to convert chapter string to int:" + parts[1]);
			}
			// Takes the text after the first '_', then the piece between its first and second 'n',
			// as the region number; a failed parse logs and leaves 0.
			parts = persistentData.mCharacters[saveSlot].mRegion.Split('_');
			parts = parts[1].Split('n');
			mRegion = 0;
			try
			{
				mRegion = int.Parse(parts[1]);
			}
			catch (Exception)
			{
				Debug.Log("Unable to convert region string to int:" + parts[1]);
			}
		}
		else
		{
			mChapter = -1;
			mRegion = 0;
		}
		ChapterInfo chapterInfo = Onslaught.Instance.GameSettings.GetChapterInfo(chapterName);
		mbAvailable = chapterInfo.mbAvailable;
		// A name such as "chapter_3_2" is built only for chapters 1..5; the region is never
		// checked.
		if (IsInvalid(mChapter, mRegion))
		{
			chapterRegionTextureName = null;
		}
		else
		{
			chapterRegionTextureName = "chapter_" + mChapter + "_" + mRegion;
		}
		mText = "None";
		// Shows the last write time of CharData{slot}.txt when the slot's bit (1, 2 or 4) is set
		// and its chapter is not "chapter0"; any slot outside 0..2 logs an error and keeps "None".
		switch (saveSlot)
		{
			case 0:
				if ((em.Options.ValidSaveSlot & 1) == 1 && em.PersistentData.mCharacters[0].mChapter != "chapter0")
				{
					mText = File.GetLastWriteTime(saveFileBasePath + "/CharData0.txt").ToString();
				}
				break;
			case 1:
				if ((em.Options.ValidSaveSlot & 2) == 2 && em.PersistentData.mCharacters[1].mChapter != "chapter0")
				{
					mText = File.GetLastWriteTime(saveFileBasePath + "/CharData1.txt").ToString();
				}
				break;
			case 2:
				if ((em.Options.ValidSaveSlot & 4) == 4 && em.PersistentData.mCharacters[2].mChapter != "chapter0")
				{
					mText = File.GetLastWriteTime(saveFileBasePath + "/CharData2.txt").ToString();
				}
				break;
			default:
				Debug.LogError("Invalid SaveSlot!");
				break;
		}
	}

	private bool IsInvalid(int chapter, int region)
	{
		if (chapter <= 0 || chapter > 5)
		{
			return true;
		}
		return false;
	}

	private void ReInitializeLevelUpAndGameSettings()
	{
		Onslaught.Instance.InitLevelup();
		Onslaught.Instance.InitGameSettings();
	}
}
