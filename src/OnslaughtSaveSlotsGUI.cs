/*
 * Shows the three save slots. The player picks one to start a new game in or to continue. Start
 * caches styles from the front-end skin and lays out fixed rectangles, then refreshes through
 * DisplayFileInfo, SetupChapterSlots and ResetCurrentSlot, in that order. OnEnable repeats that
 * refresh on every later activation. DisplayFileInfo writes mNewGameSlot and mLastSelectableSlot
 * and clears stale bits in em.Options.ValidSaveSlot, and the other two steps read those results.
 * Update turns left, right, select and back presses into selection steps and OnControlPressed. A
 * picked slot goes through NewOrContinueGame, which updates em's slot and persist state before
 * leaving this screen.
 */
using UnityEngine;
using System;

public class OnslaughtSaveSlotsGUI : OnslaughtBaseGUI
{
    #region CONSTANTS
    /// <summary>
    /// Values are used as indices into mControlRects and as GUI control names: kStart is 0, the
    /// three slots are 1 to 3, kBack is 4, and kEnd (5) sizes the array. kStart and kBack bound the
    /// wraparound in StepGUISelection.
    /// </summary>
    private enum eControlIds
    {
        kStart,
        kSaveSlot1,
        kSaveSlot2,
        kSaveSlot3,
        kBack,
        kEnd,
    }
    #endregion

    #region MEMBERS

    private GUIStyle mGame1Style;
    private GUIStyle mGame2Style;
    private GUIStyle mGame3Style;
    private GUIStyle mChapter1_1Style;
    private GUIStyle mChapter1_2Style;
    private GUIStyle mChapter1_3Style;
    private GUIStyle mChapter2_1Style;
    private GUIStyle mChapter2_2Style;
    private GUIStyle mChapter2_3Style;
    private GUIStyle mChapter2_4Style;
    private GUIStyle mChapter3_1Style;
    private GUIStyle mChapter3_2Style;
    private GUIStyle mChapter3_3Style;
    private GUIStyle mChapter3_4Style;
    private GUIStyle mChapter4_1Style;
    private GUIStyle mChapter4_2Style;
    private GUIStyle mChapter4_3Style;
    private GUIStyle mChapter4_4Style;
    private GUIStyle mChapter5_1Style;
    private GUIStyle mChapter5_2Style;
    private GUIStyle mChapter5_3Style;
    private GUIStyle mChapter5_4Style;
    private GUIStyle mLastSaveStyle;
    private GUIStyle mBlankStyle;
    private GUIStyle mNewGameStyle;
    private GUIStyle mEmptyStyle;
    private GUIStyle mSelectStyle;
    private GUIStyle mSlot1Style;
    private GUIStyle mSlot2Style;
    private GUIStyle mSlot3Style;
    private GUIStyle mBackButtonStyle;

    /// <summary>
    /// Unity calls OnEnable before the first Start, when no styles are cached yet, so OnEnable
    /// skips its refresh until Start has set this.
    /// </summary>
    private bool mStarted = false;
    private GUIStyle mButtonStyle;

    private Rect mGame1Rect;
    private Rect mGame2Rect;
    private Rect mGame3Rect;

    private Rect mSlot1Rect;
    private Rect mSlot2Rect;
    private Rect mSlot3Rect;

    private Rect mSelectRect;
    private Rect mEmpty1Rect;
    private Rect mEmpty2Rect;
    private Rect mEmpty3Rect;

    /// <summary>
    /// "None" is a marker meaning the slot has no usable save; OnGUI compares against it to choose
    /// between the last-save text and the empty-slot box.
    /// </summary>
    private string mGame1Time = "None";
    private string mGame2Time = "None";
    private string mGame3Time = "None";

    /// <summary>
    /// Control id of the first empty slot, which gets the new-game art; it stays kStart when all
    /// three slots hold saves.
    /// </summary>
    private int mNewGameSlot;
    /// <summary>
    /// Highest control id ResetCurrentSlot may select: one past the last filled slot, so the first
    /// empty slot stays reachable. Example: slot 1 filled and slot 2 empty gives kSaveSlot2.
    /// </summary>
    private int mLastSelectableSlot;
    #endregion

    #region MEMBER_FUNCTIONS

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
        mBackgroundTextureName = "MainScreen_02";
        mClearBackground = true;
    }
	
    protected override void Start()
    {
        base.Start();

        //load all of our requested game info
        em.InitPersistentData();   //have to do this to access the save game info              

        //cache off styles
        mGame1Style = mFrontEndSkin.GetStyle("Game1");
        mGame2Style = mFrontEndSkin.GetStyle("Game2");
        mGame3Style = mFrontEndSkin.GetStyle("Game3");

        mChapter1_1Style = mFrontEndSkin.GetStyle("Chapter 1_1");
        mChapter1_2Style = mFrontEndSkin.GetStyle("Chapter 1_2");
        mChapter1_3Style = mFrontEndSkin.GetStyle("Chapter 1_3");
        mChapter2_1Style = mFrontEndSkin.GetStyle("Chapter 2_1");
        mChapter2_2Style = mFrontEndSkin.GetStyle("Chapter 2_2");
        mChapter2_3Style = mFrontEndSkin.GetStyle("Chapter 2_3");
        mChapter2_4Style = mFrontEndSkin.GetStyle("Chapter 2_4");
        mChapter3_1Style = mFrontEndSkin.GetStyle("Chapter 3_1");
        mChapter3_2Style = mFrontEndSkin.GetStyle("Chapter 3_2");
        mChapter3_3Style = mFrontEndSkin.GetStyle("Chapter 3_3");

        mChapter3_4Style = mFrontEndSkin.GetStyle("Chapter 3_4");
        mChapter4_1Style = mFrontEndSkin.GetStyle("Chapter 4_1");
        mChapter4_2Style = mFrontEndSkin.GetStyle("Chapter 4_2");
        mChapter4_3Style = mFrontEndSkin.GetStyle("Chapter 4_3");
        mChapter4_4Style = mFrontEndSkin.GetStyle("Chapter 4_4");

        mChapter5_1Style = mFrontEndSkin.GetStyle("Chapter 5_1");
        mChapter5_2Style = mFrontEndSkin.GetStyle("Chapter 5_2");
        mChapter5_3Style = mFrontEndSkin.GetStyle("Chapter 5_3");
        mChapter5_4Style = mFrontEndSkin.GetStyle("Chapter 5_4");

        mBlankStyle = mFrontEndSkin.GetStyle("Blank");
        mLastSaveStyle = mFrontEndSkin.GetStyle("LastSaveText");
        mSelectStyle = mFrontEndSkin.GetStyle("Select Save");
        mNewGameStyle = mFrontEndSkin.GetStyle("New");
        mEmptyStyle = mFrontEndSkin.GetStyle("Empty Slot");

        // The kBack entry is left as a default zero rectangle, since back is reached only through
        // the back button in Update.
        mControlRects = new Rect[(int)eControlIds.kEnd];

        //so the game doesn't know where the start button is
        mControlRects[(int)eControlIds.kStart] = new Rect();      
		
        //game 1		
        mControlRects[(int)eControlIds.kSaveSlot1] = new Rect(151f, 115f, (float)mGame1Style.normal.background.width, (float)mGame1Style.normal.background.height);
        // Last-save time text sits below slot 1 at a fixed 250 by 76 size, while the empty box in
        // the same spot takes its texture's size.
        mGame1Rect = new Rect(214f, 604, 250f, 76f);        
        mEmpty1Rect = new Rect(214f, 604, (float)mEmptyStyle.normal.background.width, (float)mEmptyStyle.normal.background.height);
			
        //game 2
        mControlRects[(int)eControlIds.kSaveSlot2] = new Rect(548f, 115f, (float)mGame2Style.normal.background.width, (float)mGame2Style.normal.background.height);
        mGame2Rect = new Rect(610f, 604, 250f, 76f);        
        mEmpty2Rect = new Rect(610f, 604, (float)mEmptyStyle.normal.background.width, (float)mEmptyStyle.normal.background.height);

        //game 3
        mControlRects[(int)eControlIds.kSaveSlot3] = new Rect(944f, 115f, (float)mGame3Style.normal.background.width, (float)mGame3Style.normal.background.height);
        mGame3Rect = new Rect(1007f, 604, 250f, 76f);      
        mEmpty3Rect = new Rect(1007f, 604, (float)mEmptyStyle.normal.background.width, (float)mEmptyStyle.normal.background.height);

        //select savegame
        mSelectRect = new Rect(446f, 26, (float)mSelectStyle.normal.background.width, (float)mSelectStyle.normal.background.height);

        // Order matters: DisplayFileInfo sets the new-game and last-selectable slots and clears
        // invalid bits, which the next two calls read.
        DisplayFileInfo();
        SetupChapterSlots();
        ResetCurrentSlot();

        mStarted = true;
        
    }
    protected override void OnEnable()
    {
        base.OnEnable();

        if (!mStarted)
        {
            return;
        }

        //each time we are activated refresh the display and selection
        em.InitPersistentData();  	//have to do this to access the save game info

        DisplayFileInfo();      
        SetupChapterSlots();

        ResetCurrentSlot();

        // Restarts the base class's selection timer at its maximum on each reactivation.
        mSelectionTimer = mkMaxSelectionTime;
    }
    protected override void Update()
    {
        base.Update();

        // Left and right are exclusive within a frame, but select and back are checked separately,
        // so both can fire in the same frame.
        if (IsButtonPressed(eButtons.kRight))
        {
            StepGUISelection(1);
        }
        else if (IsButtonPressed(eButtons.kLeft))
        {
            StepGUISelection(-1);
        }

        if (IsButtonPressed(eButtons.kSelect))
        {
            OnControlPressed(mSelectedControlIndex);

        }

        if (IsButtonPressed(eButtons.kBack))
        {
            OnControlPressed((int)eControlIds.kBack);
        }
    }

    /// <summary>
    /// Lets the base class move the selection, then wraps it within the three slots. Below
    /// kSaveSlot1 it goes to kSaveSlot3, and kBack or beyond goes to kSaveSlot1.
    /// mLastSelectableSlot is not consulted here, so a blank slot can be selected; pressing it does
    /// nothing.
    /// </summary>
    protected override void StepGUISelection(int offset)
    {
        base.StepGUISelection(offset);

        //check for selection wraparound
        if (mSelectedControlIndex <= (int)eControlIds.kStart)
        {
            mSelectedControlIndex = (int)eControlIds.kSaveSlot3; 
        }
        else if (mSelectedControlIndex >= (int)eControlIds.kBack)
        {
            mSelectedControlIndex = (int)eControlIds.kSaveSlot1;
        }
    }

    /// <summary>
    /// The sound plays for every id, including unhandled ones. Slot controls pass a zero-based slot
    /// index, one less than their control id.
    /// </summary>
    protected override void OnControlPressed(int ctrlId)
    {
        PlayPickedSound();

        switch ((eControlIds)ctrlId)
        {           
            case eControlIds.kSaveSlot1:
                NewOrContinueGame(mSlot1Style, 0);
                break;
            case eControlIds.kSaveSlot2:  
                NewOrContinueGame(mSlot2Style, 1);
				break;
            case eControlIds.kSaveSlot3:
                NewOrContinueGame(mSlot3Style, 2);
                break;		
            case eControlIds.kBack:
                // UnloadPersistentData undoes the InitPersistentData call made in Start or
                // OnEnable before control goes back to the main menu.
                enabled = false;
                em.UnloadPersistentData();
                em.ActivateMainMenu();
                break;
            default:
                break;        
        }
    }

    protected override void OnGUI()
    {
        base.OnGUI();

        // Each slot draws three layers: its frame button, its chapter or new-game art, then either
        // the last-save time or the empty box. The button results are ignored, so choices come
        // only through Update.
        GUI.Button(mSelectRect, string.Empty, mSelectStyle);
        GUI.SetNextControlName(((int)eControlIds.kSaveSlot1).ToString());
        GUI.Button(mControlRects[(int)eControlIds.kSaveSlot1], string.Empty, mGame1Style);
        GUI.Button(mSlot1Rect, string.Empty, mSlot1Style);
        // A slot counts as filled when its text is not the "None" marker.
        if (mGame1Time != "None")
		{
		    GUI.Box(mGame1Rect, mGame1Time, mLastSaveStyle);
		}
		else
		{
		    GUI.Box(mEmpty1Rect,string.Empty, mEmptyStyle);
		}
		
        GUI.SetNextControlName(((int)eControlIds.kSaveSlot2).ToString());
        GUI.Button(mControlRects[(int)eControlIds.kSaveSlot2], string.Empty, mGame2Style);
        GUI.Button(mSlot2Rect, string.Empty, mSlot2Style);
        if (mGame2Time != "None")
		{    
             GUI.Box(mGame2Rect, mGame2Time, mLastSaveStyle);
		}
		else
		{
		     GUI.Box(mEmpty2Rect,string.Empty, mEmptyStyle);
		}
		
        GUI.SetNextControlName(((int)eControlIds.kSaveSlot3).ToString());
        GUI.Button(mControlRects[(int)eControlIds.kSaveSlot3], string.Empty, mGame3Style);
        GUI.Button(mSlot3Rect, string.Empty, mSlot3Style);
        if (mGame3Time != "None")
		{
		    GUI.Box(mGame3Rect, mGame3Time, mLastSaveStyle);
		}
		else
		{
		    GUI.Box(mEmpty3Rect,string.Empty, mEmptyStyle);
		}
    }

    /// <summary>
    /// A slot counts as filled only when its bit in ValidSaveSlot is set, CharData&lt;n&gt;.txt
    /// exists under SaveFileBasePath, and that character's mChapter is not "chapter0". A filled
    /// slot shows the file's last-write time formatted by DateTime.ToString. An empty one gets
    /// "None", has its bit cleared, and may become the new-game slot.
    /// </summary>
    private void DisplayFileInfo()
    {
        LoadSavePersistentData data = em.PersistentData;
        // kStart here means no empty slot has been found yet.
        mNewGameSlot = (int)eControlIds.kStart;
        // With no saves at all, only the first slot is selectable.
        mLastSelectableSlot = (int)eControlIds.kSaveSlot1;        
        string dir = onslaughtMain.SaveFileBasePath;

        //have to explicitly set each string so there aren't any lag issues
        bool tFileExists = ((em.Options.ValidSaveSlot & 1) == 1);
                
        //game 1
        if (tFileExists && System.IO.File.Exists(dir + "/CharData0.txt") && data.mCharacters[0].mChapter != "chapter0")
        {
            DateTime datetime = System.IO.File.GetLastWriteTime(dir + "/CharData0.txt");
            mGame1Time = datetime.ToString();
            // Each filled slot moves the limit one past itself, and a later filled slot overwrites
            // an earlier one. Slot 3 filled gives kSaveSlot3 + 1, which equals kBack.
            mLastSelectableSlot = (int)eControlIds.kSaveSlot2;
        }
        else
        {
           mGame1Time = "None";
           mNewGameSlot = (int)eControlIds.kSaveSlot1;
           // XOR runs only when the bit is set, so it always clears it. Example: ValidSaveSlot 5
           // with slot 1 missing becomes 5 ^ 1 = 4.
           em.Options.ValidSaveSlot = ((em.Options.ValidSaveSlot & 1) == 1) ? em.Options.ValidSaveSlot ^ (1 << 0) : em.Options.ValidSaveSlot;         
        }

        tFileExists = ((em.Options.ValidSaveSlot & 2) == 2);

        //game 2
        if (tFileExists && System.IO.File.Exists(dir+ "/CharData1.txt") && data.mCharacters[1].mChapter != "chapter0")
        {
            DateTime datetime = System.IO.File.GetLastWriteTime(dir + "/CharData1.txt");
            mGame2Time = datetime.ToString();
            mLastSelectableSlot = (int)eControlIds.kSaveSlot3;
        }
        else
        {
            mGame2Time = "None";            
            em.Options.ValidSaveSlot = ((em.Options.ValidSaveSlot & 2) == 2) ? em.Options.ValidSaveSlot ^ (1 << 1) : em.Options.ValidSaveSlot;
            // Only the first empty slot, counting from slot 1, becomes the new-game slot.
            if (mNewGameSlot == (int)eControlIds.kStart)
            {
                mNewGameSlot = (int)eControlIds.kSaveSlot2;
            }
        }


        tFileExists = ((em.Options.ValidSaveSlot & 4) == 4);
        //game 3
        if (tFileExists && System.IO.File.Exists(dir + "/CharData2.txt") && data.mCharacters[2].mChapter != "chapter0")
        {
            DateTime datetime = System.IO.File.GetLastWriteTime(dir + "/CharData2.txt");
            mGame3Time = datetime.ToString();
            mLastSelectableSlot = (int)eControlIds.kSaveSlot3 + 1;
        }
        else
        {
            mGame3Time = "None";      
            em.Options.ValidSaveSlot = ((em.Options.ValidSaveSlot & 4) == 4) ?  em.Options.ValidSaveSlot ^ (1 << 2) : em.Options.ValidSaveSlot;
            if (mNewGameSlot == (int)eControlIds.kStart)
            {
                mNewGameSlot = (int)eControlIds.kSaveSlot3;
            }            
        }
    }  

    /// <summary>
    /// Picks art for a chapter and region. Chapter 1 has regions 1 to 3, and chapters 2 to 5 have
    /// regions 1 to 4. Any other pair gives mBlankStyle; for example (2, 4) gives mChapter2_4Style,
    /// but (1, 4) gives blank.
    /// </summary>
    private GUIStyle GetSlotStyle(int chapter, int currRegion)
    {
        GUIStyle tStyle = mBlankStyle;
        switch (chapter)
        {
            case 1:
                switch(currRegion)
                {
                    case 1:
                        tStyle = mChapter1_1Style;
                        break;
					case 2:
                        tStyle = mChapter1_2Style;
                        break;
					case 3:
                        tStyle = mChapter1_3Style;
                        break;
					default:
						break;
                }
				break;
			case 2:
                switch(currRegion)
                {
                    case 1:
                        tStyle = mChapter2_1Style;
                        break;
					case 2:
                        tStyle = mChapter2_2Style;
                        break;
					case 3:
                        tStyle = mChapter2_3Style;
                        break;
					case 4:
                        tStyle = mChapter2_4Style;
                        break;
					default:
						break;
                }
				break;
			case 3:
                switch(currRegion)
                {
                    case 1:
                        tStyle = mChapter3_1Style;
                        break;
					case 2:
                        tStyle = mChapter3_2Style;
                        break;
					case 3:
                        tStyle = mChapter3_3Style;
                        break;
					case 4:
                        tStyle = mChapter3_4Style;
                        break;
					default:
						break;
                }
				break;
			case 4:
                switch(currRegion)
                {
                    case 1:
                        tStyle = mChapter4_1Style;
                        break;
					case 2:
                        tStyle = mChapter4_2Style;
                        break;
					case 3:
                        tStyle = mChapter4_3Style;
                        break;
					case 4:
                        tStyle = mChapter4_4Style;
                        break;
					default:
						break;
                }
				break;
			case 5:
                switch(currRegion)
                {
                    case 1:
                        tStyle = mChapter5_1Style;
                        break;
					case 2:
                        tStyle = mChapter5_2Style;
                        break;
					case 3:
                        tStyle = mChapter5_3Style;
                        break;
					case 4:
                        tStyle = mChapter5_4Style;
                        break;
					default:
						break;
                }
				break;
            default:
                break;
        }
        return tStyle;      
    }

    /// <summary>
    /// Every slot starts blank, and slots whose valid bit survived DisplayFileInfo get chapter art
    /// from Onslaught.Instance. Then the single new-game slot is overwritten with the new-game art.
    /// </summary>
    private void SetupChapterSlots()
    {
        mSlot1Style = mBlankStyle;
        mSlot2Style = mBlankStyle;
        mSlot3Style = mBlankStyle;

        if ((em.Options.ValidSaveSlot & 1) == 1)
        {
            int tChapter = Onslaught.Instance.GetChapterForSlot(0);
            int tRegion = Onslaught.Instance.GetRegionForSlot(0);
            mSlot1Style = GetSlotStyle(tChapter, tRegion);
        }
        if ((em.Options.ValidSaveSlot & 2) == 2)
        {
            int tChapter = Onslaught.Instance.GetChapterForSlot(1);
            int tRegion = Onslaught.Instance.GetRegionForSlot(1);
            mSlot2Style = GetSlotStyle(tChapter, tRegion);
        }
        if ((em.Options.ValidSaveSlot & 4) == 4)
        {
            int tChapter = Onslaught.Instance.GetChapterForSlot(2);
            int tRegion = Onslaught.Instance.GetRegionForSlot(2);
            mSlot3Style = GetSlotStyle(tChapter, tRegion);
        }
        
        // The new-game slot's bit was already cleared, so this replaces the blank style, never
        // chapter art.
        if (mNewGameSlot == (int)eControlIds.kSaveSlot3)
        {
            mSlot3Style = mNewGameStyle;
        }
        else if (mNewGameSlot == (int)eControlIds.kSaveSlot2)
        {
            mSlot2Style = mNewGameStyle;
        }
        else if (mNewGameSlot == (int)eControlIds.kSaveSlot1)
        {
            mSlot1Style = mNewGameStyle;
        }
        
        //center
        mSlot1Rect = new Rect(117f, 165f, (float)mSlot1Style.normal.background.width, (float)mSlot1Style.normal.background.height);     
        mSlot2Rect = new Rect(514f, 165f, (float)mSlot2Style.normal.background.width, (float)mSlot2Style.normal.background.height);
        mSlot3Rect = new Rect(910f, 165f, (float)mSlot3Style.normal.background.width, (float)mSlot3Style.normal.background.height);
    }

    //set the current selection to so the user can move aroudn with the keyboard or gamepad
    private void ResetCurrentSlot()
    {
        // SaveSlot is zero-based: 1 maps to kSaveSlot2, 2 maps to kSaveSlot3, and any other value,
        // including 0, maps to kSaveSlot1.
        int tCurrSlot = em.Options.SaveSlot;
        switch (tCurrSlot)
        {
            case 1:
                mSelectedControlIndex = (int)eControlIds.kSaveSlot2;
                break;
            case 2:
                mSelectedControlIndex = (int)eControlIds.kSaveSlot3;
                break;
            default:
                mSelectedControlIndex = (int)eControlIds.kSaveSlot1;
                break;
        }

        // Clamps the selection so it cannot pass the first empty slot. Example: SaveSlot 2 with
        // only slot 1 filled gives kSaveSlot3, which is clamped to kSaveSlot2.
        mSelectedControlIndex = (mSelectedControlIndex > mLastSelectableSlot) ? mLastSelectableSlot : mSelectedControlIndex;
    }

    private void NewOrContinueGame(GUIStyle slotStyle, int slot)
    {
        // The blank style has nothing to start or continue, so the menu stays as it is.
        if (slotStyle == mBlankStyle)
        {
            return;
        }

        //for anyone listening to the save slot events
        em.Options.SaveSlot = slot;

        //don't mess around on a saved game
        int tBitMask = (1 << slot);

        // Disables this screen before handing off, so Update and OnGUI stop handling input here.
        enabled = false;

        //if we are creating a new savegame we should overwrite whatever is already there
        if (em.SavePersistFile || em.PersistentData.mCurrentSlot != em.Options.SaveSlot || (em.Options.ValidSaveSlot & tBitMask) != tBitMask)
        {
            // The flag ends up true if it already was, if the persistent data was on another slot,
            // or if this slot's valid bit is not set. The else branch is reached only when it was
            // already false.
            em.SavePersistFile = true;
        }
        else
        {
            em.SavePersistFile = false;
        }

        // Assigned after the comparison above, which needs the previous slot value.
        em.PersistentData.mCurrentSlot = slot;

        // A new game turns off attract mode and skips saved progress. It shows the chapter-load
        // screen, relocks unlocked items, and loads chapter1 through a coroutine on Parent.
        if (slotStyle == mNewGameStyle)
        {
            em.AttractMode = false;
            em.SkipSavedProgress = true;
            em.ActivateChapterLoadGUI();
            em.RelockUnlockedItems(false);
            StartCoroutine(Parent.LoadChapter("chapter1"));
        }
        else if (slotStyle != mBlankStyle)
        {
            // Continuing restores the unlocked items for this slot's character before opening the
            // story menu.
            em.PersistentData.mCharacters[slot].RestoreUnlockedItems(slot);
            em.ActivateStoryMenu();
      }
    }

    #endregion
}
