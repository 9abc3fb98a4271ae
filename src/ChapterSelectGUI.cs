/*
 * Runs the front-end picker for chapters and regions. It reads the save slot's current region and
 * its furthest region, shows the chosen region's slot texture in the middle with faded neighbours
 * at the sides, and slides a five-slot strip of textures when the player steps left or right.
 * OnEnable loads the fifteen slot textures and OnDisable unloads them, so the texture-picking
 * methods rely on OnEnable having run. The selection lives in mChapterNum and mRegionNum. Each
 * move refreshes the side boxes through GetPrevAndNextFromChapter, and the strip through
 * UpdateAnimPointers once the slide ends. Choosing the middle box either loads that chapter at
 * once or first asks the player to discard progress.
 */
using UnityEngine;

public class ChapterSelectGUI : OnslaughtBaseGUI
{
	/// <summary>
	/// Upper bound for mHiChapterNum: completing a chapter unlocks the next one only while the
	/// highest chapter is below this value.
	/// </summary>
	public const int kNumChapters = 5;	// The actual chapters in-game.
    /// <summary>
    /// Indices into mControlRects and values for mSelectedControlIndex. kEnd sizes the array, and
    /// OnGUI names each drawn control with its id's integer string.
    /// </summary>
    private enum eControlIds
    {
        kStart = 0,
		kPrev,
		kCurrent,
		kNext,
        kBack,
        kEnd
    };
	
    /// <summary>
    /// One slot texture per region, named by chapter and region. They are loaded in OnEnable and
    /// unloaded in OnDisable.
    /// </summary>
    private Texture2D mChapter1_1;
    private Texture2D mChapter1_2;
    private Texture2D mChapter1_3;
    private Texture2D mChapter2_1;
    private Texture2D mChapter2_2;
    private Texture2D mChapter2_3;
    private Texture2D mChapter2_4;
    private Texture2D mChapter3_1;
    private Texture2D mChapter3_2;
    private Texture2D mChapter3_3;
    private Texture2D mChapter4_1;
    private Texture2D mChapter4_2;
    private Texture2D mChapter4_3;
    private Texture2D mChapter5_1;
    private Texture2D mChapter5_2;

    private GUIStyle mLastSaveStyle;
	private GUIStyle mSelectStyle;
	/// <summary>
	/// Textures for the resting side boxes and the middle box, set by GetPrevAndNextFromChapter. A
	/// null side texture means that neighbour is locked or does not exist; its box and arrow are
	/// then hidden and the step is refused.
	/// </summary>
	private Texture2D mPrevStyle;
	private Texture2D mCurrStyle;
	private Texture2D mNextStyle;
	private GUIStyle mRightArrowStyle;
	private GUIStyle mLeftArrowStyle;
    private GUIStyle mComingSoonStyle;

    /// <summary>
    /// Names of the shown chapter and region, such as chapter2 and chapter2_Region1. The middle box
    /// loads these.
    /// </summary>
    private string mCurrentChapter;
	private string mCurrentRegion;

	/// <summary>
	/// Real-time clock value at the last animation frame. The next frame adds the difference to
	/// mCurrAnimTime.
	/// </summary>
	private float mCurrentTime;

	/// <summary>
	/// Region the save slot is currently at, taken as stored. It is compared with mCurrentRegion to
	/// decide whether loading needs a lose-progress confirmation.
	/// </summary>
	private string mInRegion;

	private GUIStyle mButtonStyle;
    private GUIStyle mDummyStyle;
	private Rect mPrevRect;
	private Rect mNextRect;
	private Rect mSelectRect;
	/// <summary>
	/// Chapter number of the shown selection, counted from 1.
	/// </summary>
	private int mChapterNum;
	/// <summary>
	/// Furthest chapter the player may browse to: the save's highest chapter, plus one when that
	/// chapter has been completed.
	/// </summary>
	private int mHiChapterNum;
	/// <summary>
	/// Holds mHiChapterNum before that completion bump; a rise tells GetCurrentChapterAndRegion to
	/// reset mHighRegion to 1.
	/// </summary>
	private int mOrigChapterNum;
	/// <summary>
	/// Chapter and region parsed from the save's current region; both stay 0 if parsing fails.
	/// </summary>
	private int mSaveChapterNum;
	private int mRegionNum;
	private int mSaveRegionNum;
	/// <summary>
	/// Furthest region unlocked within mHiChapterNum; GetCurrentChapterAndRegion leaves it at 1 or
	/// more.
	/// </summary>
	private int mHighRegion;
	/// <summary>
	/// Number of regions in the shown chapter, the bound for stepping right inside a chapter.
	/// </summary>
	private int mRegionCount;
	private float mStartXPos;
	private float mStartYPos;
	float mStartWidth;
	float mStartHeight;
	
	// Animation Variables
	private bool mbAnimate;
	/// <summary>
	/// Textures for the five strip slots: two left of the middle, the middle, and two right. Null
	/// slots are not drawn.
	/// </summary>
	private Texture2D mAnimStyle1;
	private Texture2D mAnimStyle2;
	private Texture2D mAnimStyle3;
	private Texture2D mAnimStyle4;
	private Texture2D mAnimStyle5;
	/// <summary>
	/// Resting rectangles of the five slots, set in Start. Slot 1 rests off the left edge and slot
	/// 5 at the right edge, both at 0.4 scale; slots 2 and 4 are at 0.8 scale and slot 3 is full
	/// size.
	/// </summary>
	private Rect mDestRect1;
	private Rect mDestRect2;
	private Rect mDestRect3;
	private Rect mDestRect4;
	private Rect mDestRect5;
	/// <summary>
	/// Rectangles where each slot is drawn this frame while sliding, interpolated between
	/// neighbouring resting rectangles.
	/// </summary>
	private Rect mAnimRect1;
	private Rect mAnimRect2;
	private Rect mAnimRect3;
	private Rect mAnimRect4;
	private Rect mAnimRect5;
	private float mAlpha1;
	private float mAlpha2;
	private float mAlpha3;
	/// <summary>
	/// Seconds elapsed in the current slide; the slide ends when this reaches mAnimTime.
	/// </summary>
	private float mCurrAnimTime;
	private float mAnimTime;
	/// <summary>
	/// Slide direction set by OnControlPressed: 1 moves every slot one place right for a Prev step,
	/// 0 moves them one place left for a Next step.
	/// </summary>
	private int mAnimType;	// 0 - next box to current box. 
							// 1 - prev box to current box.
	private bool mReset;

	private Rect mComingSoonRect;

	/// <summary>
	/// Whether the shown chapter can be played, copied from its ChapterInfo. When false, the middle
	/// box ignores presses and a coming-soon box covers it.
	/// </summary>
	private bool mbAvailable;
    gameOptions mOptions;

    private bool mIsWaitingConfirmation;
	
	public bool Reset
	{
		set{mReset = value;}
		get{return mReset;}
	}
	
	private bool mFirstRegion = false;
	/// <summary>
	/// When true, GetCurrentChapterAndRegion opens the picker on region 1 of the save's chapter
	/// instead of the saved region.
	/// </summary>
	public bool FirstRegion
	{
		get{return mFirstRegion;}
		set{mFirstRegion = value;}
	}
	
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

		// kStart + 2 is 0 + 2, which equals kCurrent.
		mSelectedControlIndex = (int)ChapterSelectGUI.eControlIds.kStart + 2; // Make initial focus the current box.
		
		mReset = false;

        mIsWaitingConfirmation = false;
		
        mDummyStyle = new GUIStyle();
        mSelectStyle = mFrontEndSkin.GetStyle("Select Chapter");
        mRightArrowStyle = mFrontEndSkin.GetStyle("Right Arrow");
        mLeftArrowStyle = mFrontEndSkin.GetStyle("Left Arrow");
        mComingSoonStyle = mFrontEndSkin.GetStyle("Coming Soon");

		// Unity calls OnEnable before Start, so the slot textures are already loaded here. Parsing
		// the save picks the selection that GetPrevAndNextFromChapter needs to set mCurrStyle,
		// whose size is read below.
		GetCurrentChapterAndRegion();
		
		// Determine if the chapter is available to play.
		mbAvailable = true;

		GetPrevAndNextFromChapter();

		// One rectangle per control id. The kStart entry is an empty rectangle, and kBack is left
		// at a default rectangle.
		mControlRects = new Rect[(int)ChapterSelectGUI.eControlIds.kEnd];

		mControlRects[(int)ChapterSelectGUI.eControlIds.kStart] = new Rect();

		// Resting place and size of the middle box, the same as slot 3 of the strip.
		mStartXPos = 514f;
		mStartYPos = 165f;
		
		mStartWidth = (float)mCurrStyle.width;
		mStartHeight = (float)mCurrStyle.height;
		
		float ScreenEndXPos = 1366f;
		float ScreenEndYPos = 255f;
		
		// Example: a middle texture 300 pixels wide gives a shrunk width of 120, so slot 1 rests
		// at x -240, fully off screen, and slots 2 and 4 are 240 wide.
		float ShrunkBoxWidth = (float)mCurrStyle.width*0.4f;
		float ShrunkBoxHeight= (float)mCurrStyle.height*0.4f;

		// This is the shrunk size, off of the side of the container...the final destination
		// for the boxes when they're animated.
		mDestRect1 = new Rect(0f-ShrunkBoxWidth*2f, ScreenEndYPos, ShrunkBoxWidth, ShrunkBoxHeight);
		// Slots 2 and 4 rest at the same positions as mPrevRect and mNextRect, so a finished slide
		// lines up with the static layout.
		mDestRect2 = new Rect(169f, 210f, ShrunkBoxWidth*2f, ShrunkBoxHeight*2f);
		// Slot 3 equals the middle box's rectangle.
		mDestRect3 = new Rect(514f, 165f, mCurrStyle.width*1f, mCurrStyle.height*1f);
		mDestRect4 = new Rect(927f, 210f, ShrunkBoxWidth*2f, ShrunkBoxHeight*2f);
		mDestRect5 = new Rect((float)ScreenEndXPos, ScreenEndYPos, ShrunkBoxWidth, ShrunkBoxHeight);
		
		// Get the textures for the boxes that should animate.
		GetAnimatingStyles();

		// The arrow buttons take their size from the background textures of their styles, so those
		// styles need backgrounds.
		mControlRects[(int)ChapterSelectGUI.eControlIds.kPrev] 
			= new Rect(395, 313, mLeftArrowStyle.normal.background.width, mLeftArrowStyle.normal.background.height);

		mControlRects[(int)ChapterSelectGUI.eControlIds.kCurrent] 
			= new Rect(mStartXPos, mStartYPos, mStartWidth, mStartHeight);
		
		mControlRects[(int)ChapterSelectGUI.eControlIds.kNext] 
			= new Rect(877, 313, mRightArrowStyle.normal.background.width, mRightArrowStyle.normal.background.height);

		mSelectRect = new Rect(492, 32-9, (float)mSelectStyle.normal.background.width, (float)mSelectStyle.normal.background.height);

		// Each slide lasts 0.2 seconds of real time.
		mAnimTime = 0.2f;

		mComingSoonRect 
			= new Rect(mStartXPos, mStartYPos, 
				(float)mComingSoonStyle.normal.background.width, (float)mComingSoonStyle.normal.background.height);

		mbAnimate = false;
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// Loaded on every enable because OnDisable unloads them. The texture-picking calls below
		// need them in place.
		mChapter1_1 = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_chapter_1_1_slot");
		mChapter1_2 = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_chapter_1_2_slot");
		mChapter1_3 = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_chapter_1_3_slot");
		mChapter2_1 = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_chapter_2_1_slot");
		mChapter2_2 = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_chapter_2_2_slot");
		mChapter2_3 = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_chapter_2_3_slot");
		mChapter2_4 = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_chapter_2_4_slot");
		mChapter3_1 = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_chapter_3_1_slot");
		mChapter3_2 = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_chapter_3_2_slot");
		mChapter3_3 = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_chapter_3_3_slot");
		mChapter4_1 = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_chapter_4_1_slot");
		mChapter4_2 = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_chapter_4_2_slot");
		mChapter4_3 = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_chapter_4_3_slot");
		mChapter5_1 = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_chapter_5_1_slot");
		mChapter5_2 = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_chapter_5_2_slot");

        // Zeroes all input axes for the frame, so a button still held from the previous screen is
        // not read as a press here.
        Input.ResetInputAxes();
        if (mOptions == null)
        {
            mOptions = GetComponent<gameOptions>();
        }
        
        // Rereads the save each time the component is enabled, so the selection and unlocked range
        // follow progress made since then. The order matters because the two later calls read
        // mChapterNum, mRegionNum and the unlock limits set here.
        GetCurrentChapterAndRegion();
		GetPrevAndNextFromChapter();
		GetAnimatingStyles();
		
		mReset = false;
        
    }

	protected override void OnDisable()
	{
		base.OnDisable();

		// Unloads every slot texture; OnEnable loads them again when the component is next
		// enabled.
		Resources.UnloadAsset(mChapter1_1);
		Resources.UnloadAsset(mChapter1_2);
		Resources.UnloadAsset(mChapter1_3);
		Resources.UnloadAsset(mChapter2_1);
		Resources.UnloadAsset(mChapter2_2);
		Resources.UnloadAsset(mChapter2_3);
		Resources.UnloadAsset(mChapter2_4);
		Resources.UnloadAsset(mChapter3_1);
		Resources.UnloadAsset(mChapter3_2);
		Resources.UnloadAsset(mChapter3_3);
		Resources.UnloadAsset(mChapter4_1);
		Resources.UnloadAsset(mChapter4_2);
		Resources.UnloadAsset(mChapter4_3);
		Resources.UnloadAsset(mChapter5_1);
		Resources.UnloadAsset(mChapter5_2);
	}

	protected override void Update()
	{
		base.Update();
		
		// Input is ignored while a slide runs, so the selection cannot move again until
		// UpdateAnimation ends the slide and shifts the strip.
		if (mbAnimate)
		{
			UpdateAnimation();
		}
		else
		{
			int maxRegion = mHighRegion;
			int maxChapter = mHiChapterNum;
			// Right and Left go through StepGUISelection, which checks the unlock limits before it
			// presses the Next or Prev control.
			if (IsButtonPressed(eButtons.kRight))
			{
				StepGUISelection(1, maxChapter, maxRegion);
			}
			else if (IsButtonPressed(eButtons.kLeft))
			{
				StepGUISelection(-1, maxChapter, maxRegion);
			}
			else if (IsButtonPressed(eButtons.kSelect))
			{
				// Select presses the control that has focus. Focus starts on kCurrent and is reset
				// to it after each gamepad step.
				OnControlPressed(mSelectedControlIndex);
			}
			else if (IsButtonPressed(eButtons.kBack))
			{
				OnControlPressed((int)ChapterSelectGUI.eControlIds.kBack);
			}
		}
	}

    // Checked for left/right when dealing with controller input.
	// 
	// This is called only when an prev or next box is available. 
	//
	// offset is either -1 (left) or +1 (right).
	// maxChapter is the maximum chapter available via saved game.
	// maxRegion is the maximum region available via saved game.
    private void StepGUISelection(int offset, int maxChapter, int maxRegion)
    {
        // Starts true and is cleared by each refused step, so the selection sound plays only when
        // a step was attempted.
        bool bChanged = true;
        // We must check that mPrevStyle and mNextStyle are not null...
        //	Could be the case where then save game is first chapter, first region.
        if (offset == -1)
        {
			if (null != mPrevStyle)	// Could be that we have a saved game at chapter 1, region 1.
			{
				// Example: at chapter 1 region 1 both numbers are 1, so the step is refused.
				if ((mRegionNum > 1) || (mChapterNum > 1))
				{
					OnControlPressed((int)ChapterSelectGUI.eControlIds.kPrev);
				}
				else
				{
					bChanged = false;
				}
			}
			else
			{
				bChanged = false;
			}
        }
        else if (offset == 1)
        {
			if (null != mNextStyle)
			{
				// Example: with maxChapter 2 and maxRegion 1, chapter 1 region 3 passes because 1
				// < 2, even though region 3 is not below maxRegion.
				if ((mChapterNum < maxChapter) || (mRegionNum < maxRegion))
				{
					OnControlPressed((int)ChapterSelectGUI.eControlIds.kNext);
				}
				else
				{
					bChanged = false;
				}
			}
			else
			{
				bChanged = false;
			}
        }

        if (bChanged)
        {
            PlaySelectionChangeSound();
        }
    }
	
	protected override void OnControlPressed(int ctrlId)
	{
		switch ((eControlIds)ctrlId)
		{
			case eControlIds.kPrev:
				// A null prev texture means there is no box to the left, so the press does
				// nothing, not even play the sound.
				if (mPrevStyle == null) return;
				PlaySelectionChangeSound();
                mAnimType = 1;
				// Steps back one region, or to the last region of the previous chapter. Example:
				// chapter 3 region 1 becomes chapter 2, with mRegionNum and mRegionCount both set
				// to chapter 2's region count from ChapterInfo.
				if (mRegionNum > 1)
                {
					mRegionNum--;
				}
				else if (mChapterNum > 1)
				{
                    mChapterNum = mChapterNum - 1;
					string chap = "chapter" + mChapterNum.ToString();
					ChapterInfo info = Onslaught.Instance.GameSettings.GetChapterInfo(chap);
					mRegionNum = info.mNumRegions;
					mRegionCount = info.mNumRegions;
				}
				
				// Refreshes the side textures for the new selection before the slide starts, so
				// the resting view is already correct afterwards. The strip textures shift only
				// when the slide ends.
				GetPrevAndNextFromChapter();
				// Without a gamepad, focus stays on Prev outside chapter 1, so each further Select
				// press steps again.
				if ((em.Options.UseGamepad) || (mChapterNum == 1))
				{
					// Always reset to current box in the case of same save, either keyboard
					//	or gamepad...
					mSelectedControlIndex = (int)ChapterSelectGUI.eControlIds.kStart + 2; 
				}
				StartAnimation();
				break;
			
			case eControlIds.kCurrent:
			{
				// An unavailable chapter ignores the press entirely.
				if (mbAvailable) 
				{
					// Disabling stops this menu's Update and OnGUI while the load or the
					// confirmation menu runs.
					enabled = false;

					// Check if we should start a new game (lose progress warning)
					if ((mCurrentRegion == mInRegion) || ((mChapterNum == mSaveChapterNum) && (mRegionNum <= mSaveRegionNum)))
					{
						PlayPickedSound();
						// Marks the slot's save as in use and points it at the chosen region
						// before the chapter-load screen shows and the load coroutine starts.
						int slot = em.Options.SaveSlot;
						em.AttractMode = false;
						em.Options.SaveFileExists = true;
						em.SkipSavedProgress = false;
						em.SetRegionToLoad(mCurrentRegion, slot);
						em.DeactivateConfirmationMenu();
						em.ActivateChapterLoadGUI();
						em.PersistentData.mCharacters[slot].RestoreUnlockedItems(slot);
		                // Begin loading the level
				        StartCoroutine(Parent.LoadChapter(mCurrentChapter));
					}
					else
					{
						PlayPickedSound();

                        enabled = false;
						
						// OnConfirmationListener takes over from here: yes loads with the
						// chapter's progress cleared, no re-enables this menu.
						Onslaught.Instance.ActivateConfirmationMenu(ConfirmationGUI.eType.kLoseProgress, OnConfirmationListener);
					}
				}					
				
				break;
			}
				
			case eControlIds.kNext:
				if (mNextStyle == null) return;
				PlaySelectionChangeSound();
                mAnimType = 0;
                int maxRegion = mHighRegion;
                int maxChapter = mHiChapterNum;
				// Steps forward one region inside the chapter, or to region 1 of the next chapter
				// with mRegionCount refreshed. Example: chapter 2 region 4 of 4 becomes chapter 3
				// region 1. The chapter never passes maxChapter.
				if (mRegionNum < mRegionCount)
				{
					mRegionNum++;
				}
				else 
				{
					mChapterNum = (mChapterNum < maxChapter) ? (mChapterNum + 1) : mChapterNum;
					string chap = "chapter" + mChapterNum.ToString();
					ChapterInfo info = Onslaught.Instance.GameSettings.GetChapterInfo(chap);
					mRegionCount = info.mNumRegions;
					mRegionNum = 1;
				}
				
				GetPrevAndNextFromChapter();
				// Focus returns to the middle box for a gamepad, or when the new selection reaches
				// the furthest unlocked chapter and region.
				if ((em.Options.UseGamepad) || ((mHiChapterNum == mChapterNum) && (maxRegion == mRegionNum)))
				{
					// Always reset selection to current box in case of same save...either keyboard
					//	or gamepad...
					mSelectedControlIndex = (int)ChapterSelectGUI.eControlIds.kStart + 2; 
				}
				StartAnimation();
				break;

            case eControlIds.kBack:
                PlayPickedSound();
				
				// Hands control to the story menu; this menu stops updating until it is enabled
				// again.
				enabled = false;
				em.ActivateStoryMenu();
				break;

			default:
				break;
		}
	}
	
	
	private void OnConfirmationListener (bool result)
	{
        if (result)
        {
			// Uses the same load setup as the direct path in OnControlPressed, plus clearing the
			// chosen chapter's progress.
			int slot = em.Options.SaveSlot;
			em.AttractMode = false;
			em.Options.SaveFileExists = true;
			em.SkipSavedProgress = false;
			em.SetRegionToLoad(mCurrentRegion, slot);
			em.DeactivateConfirmationMenu();
			em.ActivateChapterLoadGUI();
			
            // Zero-based chapter index for the persistent data. Example: chapter3 gives 3 - 1 = 2.
            int Index = GetChapterIndex(mCurrentChapter)-1;
            // No chapters are completed
			em.PersistentData.SetEntireChapterFlag(slot, Index, false);
			// Reset the powerups and orbs.
			em.PersistentData.mCharacters[slot].RestoreUnlockedItems(slot);
			
			// Records the chosen chapter as the character's current chapter.
			em.PersistentData.mCharacters[slot].mChapter = mCurrentChapter;
			
            // Begin loading the level
	        StartCoroutine(Parent.LoadChapter(mCurrentChapter));
        }
        else
        {
            // Cancel brings the picker back, because it was disabled when the confirmation opened.
            enabled = true;
        }
	}

	// chapterName here should be in the form 'chapter2','chapter3', etc.
	private int GetChapterIndex(string chapterName)
	{
		// The only 'r' in a chapter name is its last letter, so 'chapter2' splits into 'chapte'
		// and '2'. Returns -1 when the number does not parse.
		string[] cStr = chapterName.Split(new char[] { 'r' });
		int ch = -1;
		try
		{
			ch = System.Int32.Parse(cStr[1]);
		}
		catch (System.Exception)
		{
			Debug.Log("Unable to convert chapter string to int:" + cStr[1]);
		}
		return ch;
	}

	protected override void OnGUI()
	{
		base.OnGUI();
		
		// This assures stuff in the center 'blocks' stuff in the required order of
		// layout...
		GUI.Button (mSelectRect, "", mSelectStyle);
		
		// "Previous" Box
		Color OldColor = GUI.color;
		
		// Half of the 1366-pixel layout width; box opacity falls off with distance from this line.
		float screenCenterX = 683f;
		float dist = 0f;
		float lerpT = 0f;
		Color col;
		
		if (mbAnimate)
		{
			if (mAnimStyle1!=null)
			{
				// Alpha is 1 minus the distance of the box centre from 683, as a fraction of 683.
				// Example: a box 240 wide at x 169 has its centre at 289, a distance of 394/683 ≈
				// 0.58, so it draws at about 0.42 alpha. A box centred on 683 is opaque.
				dist = Mathf.Clamp(Mathf.Abs(screenCenterX-mAnimRect1.center.x)/screenCenterX, 0f, 1f);
				lerpT = 1.0f - dist;
				col=GUI.color; col.a=lerpT;
				GUI.color = col;
				GUI.DrawTexture(mAnimRect1, mAnimStyle1);
				// Restores the colour so this alpha does not carry into later draws.
				GUI.color = OldColor;
			}
			if (mAnimStyle2!=null)
			{
				dist = Mathf.Clamp(Mathf.Abs(screenCenterX-mAnimRect2.center.x)/screenCenterX, 0f, 1f);
				lerpT = 1.0f - dist;
				col=GUI.color; col.a=lerpT;
				GUI.color = col;
				GUI.DrawTexture(mAnimRect2, mAnimStyle2);
				GUI.color = OldColor;
			}
			if (mAnimStyle4!=null)
			{
				dist = Mathf.Clamp(Mathf.Abs(screenCenterX-mAnimRect4.center.x)/screenCenterX, 0f, 1f);
				lerpT = 1.0f - dist;
				col=GUI.color; col.a=lerpT;
				GUI.color = col;
				GUI.DrawTexture(mAnimRect4, mAnimStyle4);
				GUI.color = OldColor;
			}
			if (mAnimStyle5!=null)
			{
				dist = Mathf.Clamp(Mathf.Abs(screenCenterX-mAnimRect5.center.x)/screenCenterX, 0f, 1f);
				lerpT = 1.0f - dist;
				col=GUI.color; col.a=lerpT;
				GUI.color = col;
				GUI.DrawTexture(mAnimRect5, mAnimStyle5);
				GUI.color = OldColor;
			}
			// The middle slot is drawn last so it appears over the others.
			if (mAnimStyle3!=null)
			{
				dist = Mathf.Clamp(Mathf.Abs(screenCenterX-mAnimRect3.center.x)/screenCenterX, 0f, 1f);
				lerpT = 1.0f - dist;
				col=GUI.color; col.a=lerpT;
				GUI.color = col;
				GUI.DrawTexture(mAnimRect3, mAnimStyle3);
				GUI.color = OldColor;
			}
		}
		else
		{
			// At rest, the side boxes use the textures from GetPrevAndNextFromChapter and appear,
			// with their arrow buttons, only when that neighbour exists.
			if (mPrevStyle != null)
			{
				// Make the control visible in the before the button rect.
				GUI.SetNextControlName(((int)ChapterSelectGUI.eControlIds.kPrev).ToString());
				dist = Mathf.Clamp(Mathf.Abs(screenCenterX-mPrevRect.center.x)/screenCenterX, 0f, 1f);
				lerpT = 1.0f - dist;
				col=GUI.color; col.a=lerpT;
				GUI.color = col;
				GUI.DrawTexture(mPrevRect, mPrevStyle);
				GUI.color = OldColor;
				
				GUI.Button(mControlRects[(int)ChapterSelectGUI.eControlIds.kPrev], "", mLeftArrowStyle);
			}
			
			GUI.SetNextControlName(((int)ChapterSelectGUI.eControlIds.kCurrent).ToString());
			// The middle box is a button whose content is the current slot texture, drawn with an
			// empty style so only the texture shows.
			GUI.Button(mControlRects[(int)ChapterSelectGUI.eControlIds.kCurrent], mCurrStyle, mDummyStyle);

			if (mNextStyle!=null)
			{
				col=GUI.color;
				dist = Mathf.Clamp(Mathf.Abs(screenCenterX-mNextRect.center.x)/screenCenterX, 0f, 1f);
				lerpT = 1.0f - dist;
				col.a=lerpT; 
				GUI.color = col;
				GUI.DrawTexture(mNextRect, mNextStyle);
				GUI.color = OldColor;

				GUI.Button(mControlRects[(int)ChapterSelectGUI.eControlIds.kNext], "", mRightArrowStyle);
			}
			
			if (!mbAvailable)
			{
				// Covers the middle box when the chapter is not available.
				GUI.Box(mComingSoonRect, "", mComingSoonStyle);
			}
		}
	}

	private void GetCurrentChapterAndRegion()
	{
		int slot = Onslaught.Instance.Options.SaveSlot;
		LoadSavePersistentData data = Onslaught.Instance.PersistentData;
		
		// Saved region string, expected in the form chapter2_Region1; splitting on '_' gives
		// 'chapter2' and 'Region1'.
		mInRegion = data.mCharacters[slot].mRegion;
		
		string[] sStr = mInRegion.Split(new char[] { '_' }); // Getting the region.
		string chapter = sStr[0]; // Now contains the chapter for mInRegion.
		string region = sStr[1];
		
		// Determine the chapter number to start on from current save.
		// 	Expecting region to be in the form of chapter2_Region1
		sStr = chapter.Split(new char[] { 'r' });

		// Initialize this to be the next one to try and load.  Used for changing
		// the chapter based on what is stored for GUI current choice.
		mChapterNum = 0;
		mSaveChapterNum = 0;
		mSaveRegionNum = 0;
		try
		{
			mChapterNum = System.Int32.Parse(sStr[1]);
			mSaveChapterNum = mChapterNum;
		}
		catch (System.Exception)
		{
			Debug.Log("Unable to convert chapter string to int:" + sStr[1]);
		}
		
		// 'Region' has a single 'n', so 'Region1' splits into 'Regio' and '1'.
		sStr = region.Split(new char[] { 'n' });

		mRegionNum = 0;
		try
		{
			mRegionNum = System.Int32.Parse(sStr[1]);
			mSaveRegionNum = mRegionNum;
		}
		catch (System.Exception)
		{
			Debug.Log("Unable to convert region string to int:" + sStr[1]);
		}
		
		// A failed chapter parse leaves 0, which is raised to chapter 1 so the texture switches
		// have a valid case.
		if (mChapterNum <= 0)
        {
            mChapterNum = 1;
        }
		
		// Region count of the save's chapter, which is the first chapter shown. It is left
		// unchanged if no ChapterInfo is found.
		ChapterInfo info = Onslaught.Instance.GameSettings.GetChapterInfo(chapter);
		if (null != info)
		{
			mRegionCount = info.mNumRegions;
		}
		else
		{
			Debug.LogError("ChapterInfo for chapter " + chapter + " was NULL!");
		}
		
		// Determine the highest chapter and region we're able to play.
		//
		// Chapters contain regions, i.e. chapter2 contains chapter2_Region1, chapter2_Region2,
		// chapter2_Region3 each chapter (1..5).
		//
		// If the chapterComplete is true for a given chapter, the mHiChapterNum for
		// the next chapter becomes available as well as the first region for that
		// next chapter. (i.e. chapter2_Region1).
		//
		// As progessive regions are completed (i.e. chapter2_Region1, chapter2_Region2) they
		// become available via GetPrevAndNextFromChapter().
		string region2 = data.mCharacters[slot].mHighestRegion;
		
		// Same parsing, applied to the furthest region reached.
		sStr = region2.Split(new char[] { '_' }); // Getting the region.
		chapter = sStr[0]; // Now contains the chapter for the highest region.
		region = sStr[1];
		
		// 	Expecting region to be in the form of chapter2_Region1
		sStr = chapter.Split(new char[] { 'r' });

		mHiChapterNum = 0;
		try
		{
			mHiChapterNum = System.Int32.Parse(sStr[1]);
		}
		catch (System.Exception)
		{
			Debug.Log("Unable to convert chapter string to int:" + sStr[1]);
		}
		
		sStr = region.Split(new char[] { 'n' });

		mHighRegion = 0;
		try
		{
			mHighRegion = System.Int32.Parse(sStr[1]);
		}
		catch (System.Exception)
		{
			Debug.Log("Unable to convert region string to int:" + sStr[1]);
		}
		
		mOrigChapterNum = mHiChapterNum;
		
		// Determine the highest chapter we're able to play.
        bool bChapterComplete = (data.GetChapterCompleteCount(slot, mHiChapterNum-1)>=1) ? true : false;
		// If the chapter is complete, allow the next chapter as well.
		mHiChapterNum = (bChapterComplete && (mHiChapterNum<kNumChapters)) ? (mHiChapterNum+1) : mHiChapterNum;

		// Determine the highest level we're able to play.
		

		// This is reset to 1 if mHiChapterNum changed, i.e. chapter was completed
		// and we need to show the first region in the next chapter.
		if ((mHighRegion <= 0) || (mHiChapterNum > mOrigChapterNum))
        {
            // A failed region parse leaves 0, which also becomes 1.
            mHighRegion = 1;
        }
		
		// Applied last, so it overrides the saved region but keeps the saved chapter.
		if (mFirstRegion)
		{
			mRegionNum = 1;
		}
	}
    
	//	This provides a simple 'step' functionality for the region textures.
	// For the GUI, we are trying to display:
	//
	//		PREV | CURR | NEXT (i.e. chapter1_Region1, chapter1_Region2, chapter1_Region3).
	//
	// For each chapter...and regionNum.
	//
	// With the exception of chapter1_Region1 and chapter5_Region2, which
	// have no PREV or NEXT box respectively.
	private void GetPrevAndNextFromChapter()
	{
		// Both start null, so any neighbour not set below stays hidden and blocked.
		mPrevStyle = null;
		mNextStyle = null;

		LoadSavePersistentData data = Onslaught.Instance.PersistentData;
		int slot = Onslaught.Instance.Options.SaveSlot;

        // Whether the shown chapter has been completed at least once. A completed chapter unlocks
        // all of its regions and the step into the next chapter.
        bool bChapterComplete = (data.GetChapterCompleteCount(slot, mChapterNum-1)>=1) ? true : false;

		switch (mChapterNum)
		{
			case 1:
			{
				switch (mRegionNum)
				{
					// Rule used in every case: the next region inside a chapter is unlocked when a
					// later chapter is reachable, mHighRegion is past this region, or the chapter
					// is complete. The step into the next chapter needs a later chapter or
					// completion. Example: chapter 1 region 1 with mHiChapterNum 1, mHighRegion 2
					// and no completion shows region 2 on the right.
					case 1:
						mCurrStyle = mChapter1_1;
						mCurrentChapter = "chapter1";
						mCurrentRegion = "chapter1_Region1";
                        if ((mHiChapterNum>1) || (mHighRegion > 1) || bChapterComplete)
						{
							mNextStyle = mChapter1_2;
						}
                        break;
					case 2:
                        mPrevStyle = mChapter1_1;
                        mCurrStyle = mChapter1_2;
						mCurrentChapter = "chapter1";
						mCurrentRegion = "chapter1_Region2";
                        if ((mHiChapterNum>1) || (mHighRegion > 2) || bChapterComplete)
						{
							mNextStyle = mChapter1_3;
						}
                        break;
					case 3:
                        mPrevStyle = mChapter1_2;
                        mCurrStyle = mChapter1_3;
						mCurrentChapter = "chapter1";
						mCurrentRegion = "chapter1_Region3";
                        if ((mHiChapterNum>1) || bChapterComplete)
                        {
                            mNextStyle = mChapter2_1;
                        }
                        break;
					default:
						Debug.LogError("Invalid region " + mRegionNum + " in chapter 1 select");
						break;
				}
				break;
			}
			case 2:
			{
				switch (mRegionNum)
				{
					case 1:
                        // The first region of each later chapter shows the last region of the
                        // previous chapter on its left.
                        mPrevStyle = mChapter1_3;
                        mCurrStyle = mChapter2_1;
						mCurrentChapter = "chapter2";
						mCurrentRegion = "chapter2_Region1";
                        if ((mHiChapterNum > 2) || (mHighRegion > 1) || bChapterComplete)
						{
							mNextStyle = mChapter2_2;
						}
                        break;
					case 2:
                        mPrevStyle = mChapter2_1;
                        mCurrStyle = mChapter2_2;
						mCurrentChapter = "chapter2";
						mCurrentRegion = "chapter2_Region2";
                        if ((mHiChapterNum > 2) || (mHighRegion > 2) || bChapterComplete)
						{
							mNextStyle = mChapter2_3;
						}
                        break;
					case 3:
                        mPrevStyle = mChapter2_2;
                        mCurrStyle = mChapter2_3;
						mCurrentChapter = "chapter2";
						mCurrentRegion = "chapter2_Region3";
                        if ((mHiChapterNum > 2) || (mHighRegion > 3) || bChapterComplete)
						{
							mNextStyle = mChapter2_4;
						}
                        break;
                    case 4:
                        mPrevStyle = mChapter2_3;
                        mCurrStyle = mChapter2_4;
						mCurrentChapter = "chapter2";
						mCurrentRegion = "chapter2_Region4";
                        if ((mHiChapterNum > 2) || bChapterComplete)                          
                        {
                            mNextStyle = mChapter3_1;
                        }
                        break;
					default:
						Debug.LogError("Invalid region " + mRegionNum + " in chapter 2 select");
						break;
				}
				break;
			}
			case 3:
			{
				switch (mRegionNum)
				{
					case 1:
                        mPrevStyle = mChapter2_4;
                        mCurrStyle = mChapter3_1;
						mCurrentChapter = "chapter3";
						mCurrentRegion = "chapter3_Region1";
                        if ((mHiChapterNum > 3) || (mHighRegion > 1) || bChapterComplete)
						{
							mNextStyle = mChapter3_2;
						}
                        break;
					case 2:
                        mPrevStyle = mChapter3_1;
                        mCurrStyle = mChapter3_2;
						mCurrentChapter = "chapter3";
						mCurrentRegion = "chapter3_Region2";
                        if ((mHiChapterNum > 3) || (mHighRegion > 2) || bChapterComplete)
						{
							mNextStyle = mChapter3_3;
						}
                        break;
					case 3:
                        mPrevStyle = mChapter3_2;
                        mCurrStyle = mChapter3_3;
						mCurrentChapter = "chapter3";
						mCurrentRegion = "chapter3_Region3";
                        if ((mHiChapterNum > 3) || bChapterComplete)
                        {
                            mNextStyle = mChapter4_1;
                        }
                        break;
					default:
						Debug.LogError("Invalid region " + mRegionNum + " in chapter 3 select");
						break;
				}
				break;
			}
			case 4:
			{
				switch (mRegionNum)
				{
					case 1:
                        mPrevStyle = mChapter3_3;
                        mCurrStyle = mChapter4_1;
						mCurrentChapter = "chapter4";
						mCurrentRegion = "chapter4_Region1";
                        if ((mHiChapterNum > 4) || (mHighRegion > 1) || bChapterComplete)
						{
							mNextStyle = mChapter4_2;
						}
                        break;
					case 2:
                        mPrevStyle = mChapter4_1;
                        mCurrStyle = mChapter4_2;
						mCurrentChapter = "chapter4";
						mCurrentRegion = "chapter4_Region2";
                        if ((mHiChapterNum > 4) || (mHighRegion > 2) || bChapterComplete)
						{
							mNextStyle = mChapter4_3;
						}
                        break;
					case 3:
                        mPrevStyle = mChapter4_2;
                        mCurrStyle = mChapter4_3;
						mCurrentChapter = "chapter4";
						mCurrentRegion = "chapter4_Region3";
                        if ((mHiChapterNum > 4) || bChapterComplete)
                        {
                            mNextStyle = mChapter5_1;
                        }
                        break;
					default:
						Debug.LogError("Invalid region " + mRegionNum + " in chapter 4 select");
						break;
				}
				break;
			}
			case 5:
			{
				switch (mRegionNum)
				{
					case 1:
                        mPrevStyle = mChapter4_3;
                        mCurrStyle = mChapter5_1;
                        mCurrentChapter = "chapter5";
						mCurrentRegion = "chapter5_Region1";
						// Chapter 5 is the last, so only mHighRegion or completion unlock its
						// second region, and region 2 has no right box.
						if ((mHighRegion > 1) || bChapterComplete)
						{
							mNextStyle = mChapter5_2;
						}
						break;
					case 2:
                        mPrevStyle = mChapter5_1;
                        mCurrStyle = mChapter5_2;
                        mCurrentChapter = "chapter5";
						mCurrentRegion = "chapter5_Region2";
						break;
					default:
						Debug.LogError("Invalid region " + mRegionNum + " in chapter 5 select");
						break;
				}
				break;
			}
			default:
				Debug.LogError("Invalid chapter " + mChapterNum);
				break;
		}
		
		// The left box rests at x 169 and the right box at x 927, each at 0.8 of its own texture
		// size.
		if (mPrevStyle != null)
		{
            mPrevRect = new Rect(169, 210, mPrevStyle.width*0.8f, mPrevStyle.height*0.8f);
		}
		
		// mCurrentChapter is set by every valid case above; for an invalid chapter or region it
		// keeps its previous value.
		ChapterInfo info = Onslaught.Instance.GameSettings.GetChapterInfo(mCurrentChapter);
		mbAvailable = info.mbAvailable;
		
		if (mNextStyle != null)
		{
            mNextRect = new Rect(927, 210, mNextStyle.width*0.8f, mNextStyle.height*0.8f);
		}
	}
	
	
	// Gets the prev, current, and next textures to determine the animation...i.e.
	// the first one being animated off the GUI and the second being animated on.
	private void GetAnimatingStyles()
	{
		LoadSavePersistentData data = Onslaught.Instance.PersistentData;
		int slot = Onslaught.Instance.Options.SaveSlot;
        // bChapter5Complete uses index 4 and unlocks chapter5_Region2 as the far-right slot when
        // chapter 4 region 3 is shown.
        bool bChapterComplete = (data.GetChapterCompleteCount(slot, mChapterNum-1)>=1) ? true : false;
        bool bChapter5Complete = (data.GetChapterCompleteCount(slot, 4)>=1) ? true : false;
		
		switch (mChapterNum)
		{
			case 1:
			{
				switch (mRegionNum)
				{
					// The slots hold the two regions before the shown one, the shown one, and the
					// next two. Slot 4 follows the same unlock rule as mNextStyle, and slot 5 also
					// needs the region after it to be unlocked. Regions that do not exist or are
					// locked leave the slot null.
					case 1:
						mAnimStyle1 = null;
						mAnimStyle2 = null;
						mAnimStyle3 = mChapter1_1;
						if ((mHiChapterNum>1) || (mHighRegion > 1) || bChapterComplete)
						{
							mAnimStyle4 = mChapter1_2;
							if ((mHiChapterNum>1) || (mHighRegion > 2) || bChapterComplete)
							{
								mAnimStyle5 = mChapter1_3;
							}
							else
							{
								mAnimStyle5 = null;
							}
						}
						else
						{
							mAnimStyle4 = null;
							mAnimStyle5 = null;
						}
						break;
					case 2:
						mAnimStyle1 = null;
						mAnimStyle2 = mChapter1_1;
						mAnimStyle3 = mChapter1_2;
						if ((mHiChapterNum>1) || (mHighRegion > 2) || bChapterComplete)
						{
							mAnimStyle4 = mChapter1_3;
							if ((mHiChapterNum>1) || bChapterComplete)
							{
								mAnimStyle5 = mChapter2_1;
							}
							else
							{
								mAnimStyle5 = null;
							}
						}
						else
						{
							mAnimStyle4 = null;
							mAnimStyle5 = null;
						}
						break;
					case 3:
						mAnimStyle1 = mChapter1_1;
						mAnimStyle2 = mChapter1_2;
						mAnimStyle3 = mChapter1_3;
						if ((mHiChapterNum>1) || bChapterComplete)
						{
							mAnimStyle4 = mChapter2_1;
							// Slot 5 here is region 2 of the next chapter. It needs that chapter
							// reachable with mHighRegion above 1, or a chapter beyond it
							// reachable.
							if (((mHiChapterNum>1) && (mHighRegion>1)) || (mHiChapterNum>2) )
							{
								mAnimStyle5 = mChapter2_2;
							}
							else
							{
								mAnimStyle5 = null;
							}
						}
						else
						{
							mAnimStyle4 = null;
							mAnimStyle5 = null;
						}
						break;
					default:
						Debug.LogError("Invalid region " + mRegionNum + " in chapter 1 select");
						break;
				}
				break;
			}
			case 2:
			{
				switch (mRegionNum)
				{
					case 1:
						mAnimStyle1 = mChapter1_2;
						mAnimStyle2 = mChapter1_3;
						mAnimStyle3 = mChapter2_1;
						if ((mHiChapterNum > 2) || (mHighRegion > 1) || bChapterComplete)
						{
							mAnimStyle4 = mChapter2_2;
							if ((mHiChapterNum > 2) || (mHighRegion > 2) || bChapterComplete)
							{
								mAnimStyle5 = mChapter2_3;
							}
							else
							{
								mAnimStyle5 = null;
							}
						}
						else
						{
							mAnimStyle4 = null;
							mAnimStyle5 = null;
						}
						break;
					case 2:
						mAnimStyle1 = mChapter1_3;
						mAnimStyle2 = mChapter2_1;
						mAnimStyle3 = mChapter2_2;
						if ((mHiChapterNum > 2) || (mHighRegion > 2) || bChapterComplete)
						{
							mAnimStyle4 = mChapter2_3;
							if ((mHiChapterNum > 2) || (mHighRegion > 3) || bChapterComplete)
							{
								mAnimStyle5 = mChapter2_4;
							}
							else
							{
								mAnimStyle5 = null;
							}
						}
						else
						{
							mAnimStyle4 = null;
							mAnimStyle5 = null;
						}
						break;
					case 3:
						mAnimStyle1 = mChapter2_1;
						mAnimStyle2 = mChapter2_2;
						mAnimStyle3 = mChapter2_3;
						if ((mHiChapterNum > 2) || (mHighRegion > 3) || bChapterComplete)
						{
							mAnimStyle4 = mChapter2_4;
							if ((mHiChapterNum > 2) || bChapterComplete)
							{
								mAnimStyle5 = mChapter3_1;
							}
							else
							{
								mAnimStyle5 = null;
							}
						}
						else
						{
							mAnimStyle4 = null;
							mAnimStyle5 = null;
						}
						break;
                    case 4:
                        mAnimStyle1 = mChapter2_2;
                        mAnimStyle2 = mChapter2_3;
                        mAnimStyle3 = mChapter2_4;
                        if ((mHiChapterNum > 2) || bChapterComplete)
                        {
                            mAnimStyle4 = mChapter3_1;
							if (((mHiChapterNum > 2) && (mHighRegion > 1)) || (mHiChapterNum > 3))
                            {
                                mAnimStyle5 = mChapter3_2;
                            }
                            else
                            {
                                mAnimStyle5 = null;
                            }
                        }
                        else
                        {
                            mAnimStyle4 = null;
                            mAnimStyle5 = null;
                        }
                        break;
					default:
						Debug.LogError("Invalid region " + mRegionNum + " in chapter 2 select");
						break;
				}
				break;
			}
			case 3:
			{
				switch (mRegionNum)
				{
					case 1:
						mAnimStyle1 = mChapter2_3;
						mAnimStyle2 = mChapter2_4;
						mAnimStyle3 = mChapter3_1;
						if ((mHiChapterNum > 3) || (mHighRegion > 1) || bChapterComplete)
						{
							mAnimStyle4 = mChapter3_2;
							if ((mHiChapterNum > 3) || (mHighRegion > 2) || bChapterComplete)
							{
								mAnimStyle5 = mChapter3_3;
							}
							else
							{
								mAnimStyle5 = null;
							}
						}
						else
						{
							mAnimStyle4 = null;
							mAnimStyle5 = null;
						}
						break;
					case 2:
						mAnimStyle1 = mChapter2_4;
						mAnimStyle2 = mChapter3_1;
						mAnimStyle3 = mChapter3_2;
						if ((mHiChapterNum > 3) || (mHighRegion > 2) || bChapterComplete)
						{
							mAnimStyle4 = mChapter3_3;
							if ((mHiChapterNum > 3) || bChapterComplete)
							{
								mAnimStyle5 = mChapter4_1;
							}
							else
							{
								mAnimStyle5 = null;
							}
						}
						else
						{
							mAnimStyle4 = null;
							mAnimStyle5 = null;
						}
						break;
					case 3:
						mAnimStyle1 = mChapter3_1;
						mAnimStyle2 = mChapter3_2;
						mAnimStyle3 = mChapter3_3;
						if ((mHiChapterNum > 3) || bChapterComplete)
						{
							mAnimStyle4 = mChapter4_1;
							if (((mHiChapterNum > 3) && (mHighRegion > 1)) || (mHiChapterNum > 4))
							{
								mAnimStyle5 = mChapter4_2;
							}
							else
							{
								mAnimStyle5 = null;
							}
						}
						else
						{
							mAnimStyle4 = null;
							mAnimStyle5 = null;
						}
						break;
					default:
						Debug.LogError("Invalid region " + mRegionNum + " in chapter 3 select");
						break;
				}
				break;
			}
			case 4:
			{
				switch (mRegionNum)
				{
					case 1:
						mAnimStyle1 = mChapter3_2;
						mAnimStyle2 = mChapter3_3;
						mAnimStyle3 = mChapter4_1;
						if ((mHiChapterNum > 4) || (mHighRegion > 1) || bChapterComplete)
						{
							mAnimStyle4 = mChapter4_2;
							if ((mHiChapterNum > 4) || (mHighRegion > 2) || bChapterComplete)
							{
								mAnimStyle5 = mChapter4_3;
							}
							else
							{
								mAnimStyle5 = null;
							}
						}
						else
						{
							mAnimStyle4 = null;
							mAnimStyle5 = null;
						}
						break;
					case 2:
						mAnimStyle1 = mChapter3_3;
						mAnimStyle2 = mChapter4_1;
						mAnimStyle3 = mChapter4_2;
						if ((mHiChapterNum > 4) || (mHighRegion > 2) || bChapterComplete)
						{
							mAnimStyle4 = mChapter4_3;
							if ((mHiChapterNum > 4) || bChapterComplete)
							{
								mAnimStyle5 = mChapter5_1;
							}
							else
							{
								mAnimStyle5 = null;
							}
						}
						else
						{
							mAnimStyle4 = null;
							mAnimStyle5 = null;
						}
						break;
					case 3:
						mAnimStyle1 = mChapter4_1;
						mAnimStyle2 = mChapter4_2;
						mAnimStyle3 = mChapter4_3;
						if ((mHiChapterNum > 4) || bChapterComplete)
						{
							mAnimStyle4 = mChapter5_1;
							if (((mHiChapterNum > 4) && (mHighRegion > 1)) || bChapter5Complete)
							{
								mAnimStyle5 = mChapter5_2;
							}
							else
							{
								mAnimStyle5 = null;
							}
						}
						else
						{
							mAnimStyle4 = null;
							mAnimStyle5 = null;
						}
						break;
					default:
						Debug.LogError("Invalid region " + mRegionNum + " in chapter 4 select");
						break;
				}
				break;
			}
			case 5:
			{
				switch (mRegionNum)
				{
					case 1:
						mAnimStyle1 = mChapter4_2;
						mAnimStyle2 = mChapter4_3;
						mAnimStyle3 = mChapter5_1;
						if ((mHighRegion > 1) || bChapterComplete)
						{
							mAnimStyle4 = mChapter5_2;
							mAnimStyle5 = null;
						}
						else
						{
							mAnimStyle4 = null;
							mAnimStyle5 = null;
						}
						break;
					case 2:
						mAnimStyle1 = mChapter4_3;
						mAnimStyle2 = mChapter5_1;
						mAnimStyle3 = mChapter5_2;
						mAnimStyle4 = null;
						mAnimStyle5 = null;
						break;
					default:
						Debug.LogError("Invalid region " + mRegionNum + " in chapter 5 select");
						break;
				}
				break;
			}
			default:
				Debug.LogError("Invalid chapter " + mChapterNum);
				break;
		}
		
		// Puts every slot back at rest so the new strip is not drawn at stale slide positions.
		mAnimRect1 = mDestRect1;
		mAnimRect2 = mDestRect2;
		mAnimRect3 = mDestRect3;
		mAnimRect4 = mDestRect4;
		mAnimRect5 = mDestRect5;
	}
	
	void StartAnimation()
	{
		// A call during a running slide keeps the elapsed time instead of restarting it.
		if (!mbAnimate)
		{
			mCurrAnimTime = 0f;
			// Real time is used so the slide runs even when Time.timeScale is zero.
			mCurrentTime = Time.realtimeSinceStartup;
		}
		
		mbAnimate = true;
	}
	
	void UpdateAnimation()
	{
		float newTime = Time.realtimeSinceStartup;
		// Adds the real time since the previous frame.
		mCurrAnimTime += (newTime - mCurrentTime);
		
		// The last frame clamps to the full duration, so every slot lands exactly on its target,
		// and clears mbAnimate.
		if (mCurrAnimTime >= mAnimTime)
		{
			mCurrAnimTime = mAnimTime;
			mbAnimate = false;
		}
		
		// Example: 0.05 s into a 0.2 s slide gives t1 0.25 and t2 0.75, so a moving slot is a
		// quarter of the way from its start rectangle to its target.
		float t1 = Mathf.Clamp(mCurrAnimTime/mAnimTime, 0f, 1f);
		float t2 = 1f - t1;
		
		if (mAnimType == 1)	// Animation from left to right.
		{
			// For a Prev step, each slot moves from its own resting rectangle to the one on its
			// right, so the previous region slides into the middle. Slot 5 already rests at the
			// right edge and stays there.
			float newX = mDestRect2.x*t1 + mDestRect1.x*t2;
			float newY = mDestRect2.y*t1 + mDestRect1.y*t2;
			float newW = mDestRect2.width*t1 + mDestRect1.width*t2;
			float newH = mDestRect2.height*t1 + mDestRect1.height*t2;
			mAnimRect1 = new Rect(newX, newY, newW, newH);

			newX = mDestRect3.x*t1 + mDestRect2.x*t2;
			newY = mDestRect3.y*t1 + mDestRect2.y*t2;
			newW = mDestRect3.width*t1 + mDestRect2.width*t2;
			newH = mDestRect3.height*t1 + mDestRect2.height*t2;
			mAnimRect2 = new Rect(newX, newY, newW, newH);
			
			newX = mDestRect4.x*t1 + mDestRect3.x*t2;
			newY = mDestRect4.y*t1 + mDestRect3.y*t2;
			newW = mDestRect4.width*t1 + mDestRect3.width*t2;
			newH = mDestRect4.height*t1 + mDestRect3.height*t2;
			mAnimRect3 = new Rect(newX, newY, newW, newH);
			
			newX = mDestRect5.x*t1 + mDestRect4.x*t2;
			newY = mDestRect5.y*t1 + mDestRect4.y*t2;
			newW = mDestRect5.width*t1 + mDestRect4.width*t2;
			newH = mDestRect5.height*t1 + mDestRect4.height*t2;
			mAnimRect4 = new Rect(newX, newY, newW, newH);
			
			mAnimRect5 = mDestRect5;
		}
		else	// Animation from right to left.
		{
			// For a Next step, each slot moves to the resting rectangle on its left, and slot 1
			// stays off the left edge.
			mAnimRect1 = mDestRect1;

			float newX = mDestRect1.x*t1 + mDestRect2.x*t2;
			float newY = mDestRect1.y*t1 + mDestRect2.y*t2;
			float newW = mDestRect1.width*t1 + mDestRect2.width*t2;
			float newH = mDestRect1.height*t1 + mDestRect2.height*t2;
			mAnimRect2 = new Rect(newX, newY, newW, newH);
			
			newX = mDestRect2.x*t1 + mDestRect3.x*t2;
			newY = mDestRect2.y*t1 + mDestRect3.y*t2;
			newW = mDestRect2.width*t1 + mDestRect3.width*t2;
			newH = mDestRect2.height*t1 + mDestRect3.height*t2;
			mAnimRect3 = new Rect(newX, newY, newW, newH);

			newX = mDestRect3.x*t1 + mDestRect4.x*t2;
			newY = mDestRect3.y*t1 + mDestRect4.y*t2;
			newW = mDestRect3.width*t1 + mDestRect4.width*t2;
			newH = mDestRect3.height*t1 + mDestRect4.height*t2;
			mAnimRect4 = new Rect(newX, newY, newW, newH);
			
			newX = mDestRect4.x*t1 + mDestRect5.x*t2;
			newY = mDestRect4.y*t1 + mDestRect5.y*t2;
			newW = mDestRect4.width*t1 + mDestRect5.width*t2;
			newH = mDestRect4.height*t1 + mDestRect5.height*t2;
			mAnimRect5 = new Rect(newX, newY, newW, newH);
		}
		
		// Once the slide finishes, the textures shift one slot, so at rest each texture sits where
		// it slid to.
		if (!mbAnimate)
		{
			UpdateAnimPointers();
		}
		
		// Stamps this frame's time for the next frame's delta.
		mCurrentTime = Time.realtimeSinceStartup;
	}
	
	void UpdateAnimPointers()
	{
		// After a Prev slide, the textures move one slot right and slot 1 gets the region two
		// before the new selection. After a Next slide, they move left and slot 5 gets the region
		// two after it. OnControlPressed has already changed the selection, so GetPrevOrNext works
		// from the new position.
		if (mAnimType == 1)
		{
			mAnimStyle5 = mAnimStyle4;
			mAnimStyle4 = mAnimStyle3;
			mAnimStyle3 = mAnimStyle2;
			mAnimStyle2 = mAnimStyle1;
			mAnimStyle1 = GetPrevOrNext(false);
		}
		else
		{
			mAnimStyle1 = mAnimStyle2;
			mAnimStyle2 = mAnimStyle3;
			mAnimStyle3 = mAnimStyle4;
			mAnimStyle4 = mAnimStyle5;
			mAnimStyle5 = GetPrevOrNext(true);
		}
		
		// The rectangles return to rest in the same call, so the shifted textures appear in place
		// with no jump.
		mAnimRect1 = mDestRect1;
		mAnimRect2 = mDestRect2;
		mAnimRect3 = mDestRect3;
		mAnimRect4 = mDestRect4;
		mAnimRect5 = mDestRect5;
	}

	// Called by UpdateAnimPointers.
	Texture2D GetPrevOrNext(bool bNext)
	{
		// Returns the texture two places after the shown region when bNext is true, or two places
		// before it when false, and null when that region does not exist or is locked. Example: at
		// chapter 2 region 1, false gives chapter1_2, and true gives chapter2_3 when it is
		// unlocked.
		Texture2D NewString = null;
		LoadSavePersistentData data = Onslaught.Instance.PersistentData;
		int slot = Onslaught.Instance.Options.SaveSlot;
        bool bChapterComplete = (data.GetChapterCompleteCount(slot, mChapterNum-1)>=1) ? true : false;
        bool bChapter5Complete = (data.GetChapterCompleteCount(slot, 4)>=1) ? true : false;
		switch (mChapterNum)
		{
			case 1:
			{
				switch (mRegionNum)
				{
					// Nothing lies two places before chapter 1 regions 1 and 2, so both return
					// null when bNext is false.
					case 1:
						if (bNext)
						{
							if ((mHiChapterNum>1) || (mHighRegion > 2) || bChapterComplete)
							{
								NewString = mChapter1_3;
							}
						}
					break;
					case 2:
						if (bNext)
						{
							if ((mHiChapterNum>1) || bChapterComplete)
							{
								NewString = mChapter2_1;
							}
						}
					break;
					case 3:
						if (bNext)
						{
							// Chapter2_Region2 needs chapter 2 reachable with mHighRegion above 1,
							// or chapter 3 reachable.
							if (((mHiChapterNum>1) && (mHighRegion > 1)) || (mHiChapterNum>2))
							{
								NewString = mChapter2_2;
							}
						}
						else
						{
							NewString = mChapter1_1;
						}
					break;
					default:
						Debug.LogError("Invalid region " + mRegionNum + " in chapter 1 select");
					break;
				}
				break;
			}
			case 2:
			{
				switch (mRegionNum)
				{
					case 1:
						if (bNext)
						{
							if ((mHiChapterNum>2) || (mHighRegion > 2) || bChapterComplete)
							{
								NewString = mChapter2_3;
							}
						}
						else
						{
							NewString = mChapter1_2;
						}
					break;
					case 2:
						if (bNext)
						{
							if ((mHiChapterNum > 2) || (mHighRegion > 3) || bChapterComplete)
							{
								NewString = mChapter2_4;
							}
						}
						else
						{
							NewString = mChapter1_3;
						}
					break;
					case 3:
						if (bNext)
						{
							if ((mHiChapterNum > 2) || bChapterComplete)
							{
								NewString = mChapter3_1;
							}
						}
						else
						{
							NewString = mChapter2_1;
						}
					break;
                    case 4:
                        if (bNext)
                        {
							if (((mHiChapterNum > 2) && (mHighRegion > 1)) || (mHiChapterNum > 3))
                            {
                                NewString = mChapter3_2;
                            }
                        }
                        else
                        {
                            NewString = mChapter2_2;
                        }
                        break;
					default:
						Debug.LogError("Invalid region " + mRegionNum + " in chapter 2 select");
					break;
				}
				break;
			}
			case 3:
			{
				switch (mRegionNum)
				{
					case 1:
						if (bNext)
						{
							if ((mHiChapterNum > 3) || (mHighRegion > 2) || bChapterComplete)
							{
								NewString = mChapter3_3;
							}
						}
						else
						{
							NewString = mChapter2_3;
						}
					break;
					case 2:
						if (bNext)
						{
							if ((mHiChapterNum > 3) || bChapterComplete)
							{
								NewString = mChapter4_1;
							}
						}
						else
						{
							NewString = mChapter2_4;
						}
					break;
					case 3:
						if (bNext)
						{							
							if (((mHiChapterNum > 3) && (mHighRegion > 1)) || (mHiChapterNum > 4))
							{
								NewString = mChapter4_2;
							}
						}
						else
						{
							NewString = mChapter3_1;
						}
					break;
					default:
						Debug.LogError("Invalid region " + mRegionNum + " in chapter 3 select");
					break;
				}
				break;
			}
			case 4:
			{
				switch (mRegionNum)
				{
					case 1:
						if (bNext)
						{
							if ((mHiChapterNum > 4) || (mHighRegion > 2) || bChapterComplete)
							{
								NewString = mChapter4_3;
							}
						}
						else
						{
							NewString = mChapter3_2;
						}
					break;
					case 2:
						if (bNext)
						{
							if ((mHiChapterNum > 4) || bChapterComplete)
							{
								NewString = mChapter5_1;
							}
						}
						else
						{
							NewString = mChapter3_3;
						}
					break;
					case 3:
						if (bNext)
						{
							// Chapter5_Region2 also unlocks when chapter 5 has been completed.
							if (((mHiChapterNum > 4) && (mHighRegion > 1)) || bChapter5Complete)
							{
								NewString = mChapter5_2;
							}
						}
						else
						{
							NewString = mChapter4_1;
						}
					break;
					default:
						Debug.LogError("Invalid region " + mRegionNum + " in chapter 4 select");
					break;
				}
				break;
			}
			case 5:
			{
				switch (mRegionNum)
				{
					// Chapter 5 has nothing two places ahead, so bNext returns null.
					case 1:
						if (bNext)
						{
							// Nothing
						}
						else
						{
							NewString = mChapter4_2;
						}
						break;
					case 2:
						if (bNext)
						{
							// Nothing
						}
						else
						{
							NewString = mChapter4_3;
						}
					break;
					default:
						Debug.LogError("Invalid region " + mRegionNum + " in chapter 5 select");
					break;
				}
				break;
			}
			default:
				Debug.LogError("Invalid chapter " + mChapterNum);
			break;
		}
		
		return NewString;
	}
}
