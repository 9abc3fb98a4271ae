/*
 * Pause menu with four buttons in one row: Resume, Main Menu, Options and Help. Update turns left
 * and right input into StepGUISelection, and select or back into OnControlPressed.
 * OnControlPressed disables this component while another menu or the confirmation dialog is shown,
 * and hands that menu a listener that turns it back on when it ends. The backplate texture is
 * loaded in OnEnable and unloaded in OnDisable, and Start reads its size, relying on Unity calling
 * OnEnable before Start. While a cinematic plays, the Main Menu button is drawn greyed, skipped by
 * navigation and ignored when pressed.
 */
using UnityEngine;

public class onslaughtPauseGUI : OnslaughtBaseGUI
{
    public delegate void OnEndCallBack();
	/// <summary>
	/// Called once when Resume is pressed and then cleared, so a caller must set it again for each
	/// pause.
	/// </summary>
	public	  OnEndCallBack	mOnEndListener;
	
	const	int		mNumButtons = 4;							// 4 buttons (Resume, MainMenu, Options, Help)

	
	private	Texture BackgroundTexture;							// internal bg

	private GUIStyle mResumeStyle;								// gui.skin reference
	private GUIStyle mHomeStyle;								// gui.skin reference
	private GUIStyle mOptionsStyle;								// gui.skin reference
	private GUIStyle mHelpStyle;								// gui.skin reference

	/// <summary>
	/// Button top-left corners, 128 apart in x on one row; each button's size comes from its
	/// style's background texture in Start.
	/// </summary>
	private Vector2 mResumePosition = new Vector2(434.0f, 285.0f);
	private Vector2 mMainMenuPosition = new Vector2(562.0f, 285.0f);
	private Vector2 mOptionsMenuPosition = new Vector2(690.0f, 285.0f);
	private Vector2 mHelpPosition = new Vector2(818.0f, 285.0f);

	/// <summary>
	/// Top-left corner of the backplate rectangle drawn behind the buttons.
	/// </summary>
	const float topX = 393.0f;
	const float topY = 245.0f;

	private Rect	mMenuRect;
	
	/// <summary>
	/// kStart and kEnd are not buttons; they bound the ids 1 to 4, serve as the wrap limits for
	/// selection, and the ids index mControlRects directly.
	/// </summary>
	private enum eControlIds
    {
        kStart = 0,
        kResume = 1,
		kMainMenu,
		kOptionsMenu,
		kHelp,
        kEnd,
    }
	
	protected override void StepGUISelection(int offset)					// traverse the gui
	{
		base.StepGUISelection(offset);

		// If the index lands on Main Menu during a cinematic, step once more in the same
		// direction: moving right from Resume (1) reaches 2, then 3 (Options).
		if(mSelectedControlIndex == (int)eControlIds.kMainMenu && CinemaManager.IsCinemaPlaying)
		{// skip the main menu button if cinematic is playing
			mSelectedControlIndex += offset;
		}

        // Wrap at both ends: an index of 0 or less becomes 4 (Help), and 5 or more becomes 1
        // (Resume).
        if (mSelectedControlIndex <= 0)
		{
            mSelectedControlIndex = (int)eControlIds.kEnd - 1;
        }
        else if(mSelectedControlIndex >= (int)eControlIds.kEnd)
		{
            mSelectedControlIndex = (int)eControlIds.kStart + 1;
        }
	}
	
	protected override void OnControlPressed(int ctrlId)					// a control got pressed
	{
		base.OnControlPressed(ctrlId);

        eControlIds id = (eControlIds)ctrlId;

        switch(id)
		{
		case eControlIds.kResume:
            enabled = false;

            // Clearing after the call keeps a second Resume from calling the same listener again.
            if (mOnEndListener != null)
            {
                mOnEndListener();
                mOnEndListener = null;
            }

			break;
		case eControlIds.kMainMenu:
			// Matches the greyed, unclickable label that OnPauseWindow draws during a cinematic.
			if (CinemaManager.IsCinemaPlaying) return;

            enabled = false;

            Onslaught.Instance.Options.InGameOptions = true;
		    // The player's answer arrives in OnConfirmationListener.
		    Onslaught.Instance.ActivateConfirmationMenu(ConfirmationGUI.eType.kLoseProgress, OnConfirmationListener);
            Onslaught.Instance.Options.IgnorePersistentData = false;
			break;
        case eControlIds.kOptionsMenu:
            enabled = false;

            Onslaught.Instance.Options.InGameOptions = true;
		    Onslaught.Instance.ActivateOptionsMenu(OnGuiEndListener);
			break;
        case eControlIds.kHelp:
            enabled = false;

		    Onslaught.Instance.ActivateHelpGUI(OnGuiEndListener);
			break;
		default:
			break;
		}
	}

    private void OnConfirmationListener(bool result)
    {
        // Confirming resets the kill count, experience and level, and relocks items before going
        // to the main menu; declining just turns the pause menu back on.
        if (result)
        {
            Onslaught.Instance.ResetChapterKillCount(0);
            Onslaught.Instance.ResetExperienceAndLevel();
            Onslaught.Instance.RelockUnlockedItems(false);

            Onslaught.Instance.ActivateMainMenu();
        }
        else
        {
            enabled = true;
        }
    }

    private void OnGuiEndListener()
    {
        enabled = true;
    }
	
	protected override void Start()										// initialize stuff
	{
        base.Start();

		mClearBackground = false;
		
		mResumeStyle = mFrontEndSkin.GetStyle("Resume");
		mHomeStyle = mFrontEndSkin.GetStyle("Main Menu");
		mOptionsStyle = mFrontEndSkin.GetStyle("Pause Options");
		mHelpStyle = mFrontEndSkin.GetStyle("Help");
			
		// BackgroundTexture is already loaded here because OnEnable runs before Start.
		mMenuRect = new Rect(topX, topY, BackgroundTexture.width, BackgroundTexture.height);
		
		// One extra slot so each enum value indexes its own rect; slot 0 (kStart) holds an empty
		// placeholder.
		mControlRects = new Rect[mNumButtons + 1];
		mControlRects[0] = new Rect();
		mControlRects[(int)eControlIds.kResume] = new Rect(mResumePosition.x, mResumePosition.y, mResumeStyle.normal.background.width, mResumeStyle.normal.background.height);
		mControlRects[(int)eControlIds.kMainMenu] = new Rect(mMainMenuPosition.x, mMainMenuPosition.y, mHomeStyle.normal.background.width, mHomeStyle.normal.background.height);
		mControlRects[(int)eControlIds.kOptionsMenu] = new Rect(mOptionsMenuPosition.x, mOptionsMenuPosition.y, mOptionsStyle.normal.background.width, mOptionsStyle.normal.background.height);
		mControlRects[(int)eControlIds.kHelp] = new Rect(mHelpPosition.x, mHelpPosition.y, mHelpStyle.normal.background.width, mHelpStyle.normal.background.height);
	}
	
	protected override void Update()										// update them routines
	{
		base.Update();

		// The else-if chain handles at most one input per frame, and Back does the same as
		// pressing Resume.
		if( IsButtonPressed(eButtons.kRight) )
		{
			StepGUISelection(1);
		}
		else if( IsButtonPressed(eButtons.kLeft) )
		{
			StepGUISelection(-1);
		}
		else if( IsButtonPressed(eButtons.kSelect) )
		{
			OnControlPressed(mSelectedControlIndex);
		}
		else if( IsButtonPressed(eButtons.kBack) )
		{
			OnControlPressed((int)eControlIds.kResume);
		}
        // Forces a full garbage collection on every 15th frame while the menu is enabled.
        if (Time.frameCount % 15 == 0)
        {
            System.GC.Collect();
        }
	}

    protected override void OnGUI()										// draw
    {
        base.OnGUI();

        // Save the current GUI color so the buttons drawn afterwards are not tinted by the
        // backplate's color.
        Color c = GUI.color;
        Color cAlpha = c;
        cAlpha.a = 0x80;

        GUI.color = cAlpha;
        GUI.DrawTexture(mMenuRect, BackgroundTexture);
        GUI.color = c;

        OnPauseWindow(0);
    }
	
	void OnPauseWindow(int windowId)									// render menus
    {
		// Resume button
        GUI.SetNextControlName(((int)eControlIds.kResume).ToString());
        GUI.Button(mControlRects[(int)eControlIds.kResume], string.Empty, mResumeStyle);

		// Main menu button
        GUI.SetNextControlName(((int)eControlIds.kMainMenu).ToString());
		// During a cinematic the button is drawn as a grey Label, so it cannot be clicked, and the
		// color is then set to opaque white.
		if(!CinemaManager.IsCinemaPlaying)
		{
	        GUI.Button(mControlRects[(int)eControlIds.kMainMenu], string.Empty, mHomeStyle);
		}
		else
		{
			GUI.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
			GUI.Label(mControlRects[(int)eControlIds.kMainMenu], string.Empty, mHomeStyle);
			GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}

		// Options button
        GUI.SetNextControlName(((int)eControlIds.kOptionsMenu).ToString());
        GUI.Button(mControlRects[(int)eControlIds.kOptionsMenu], string.Empty, mOptionsStyle);

		// Help button
        GUI.SetNextControlName(((int)eControlIds.kHelp).ToString());
        GUI.Button(mControlRects[(int)eControlIds.kHelp], string.Empty, mHelpStyle);
    }
	
	protected override void OnEnable()									// on enable
	{
        base.OnEnable();

		mShowBackButton = false;

		BackgroundTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("p_backplate");

		// Each time the menu opens, the selection starts on Resume.
		mSelectedControlIndex = (int)eControlIds.kResume;
	}
	
	
	protected override void OnDisable()									// on disable
	{       	
        base.OnDisable();

		// Pairs with the load in OnEnable, so each open and close of the menu loads and frees the
		// backplate once.
		Resources.UnloadAsset(BackgroundTexture);
		BackgroundTexture = null;
	}
}	
