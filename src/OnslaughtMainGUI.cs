/*
 * Main menu with three image buttons laid out diagonally; Up and Down move the selection with
 * wraparound, and Select acts on the current selection. Campaign and credits swap this menu for
 * another screen through em. Options instead disables this menu and re-enables it through a
 * listener when the options screen ends. Start also initialises level-up data, game settings and
 * the gamepad.
 */
using UnityEngine;

public class OnslaughtMainGUI : OnslaughtBaseGUI {

    /// <summary>
    /// kStart and kEnd are sentinels around the selectable ids 1 to 3, and kEnd also sizes the rect
    /// array.
    /// </summary>
    private enum eControlIds {
        kStart=0,
        kCampaign,
        kOptions,
        kCredits,
        kEnd,
    }

    // #1 Case Exclusive Control Styles
    private GUIStyle mCampaignStyle;
    private GUIStyle mArenaStyle;
    private GUIStyle mOptionsStyle;
    private GUIStyle mCreditsStyle;
	private GUIStyle mQuitStyle;
    private GUIStyle mButtonStyle;

    protected override void Awake() {
        base.Awake();
        mBackgroundTextureName = "MainScreen_01";
        mBackgroundMusicName = "Amira_MainTheme";
        mClearBackground = true;
		mShowBackButton = false;
    }

    protected override void Start() {
        base.Start();
		mSelectedControlIndex = (int)eControlIds.kCampaign;
        mCampaignStyle = mFrontEndSkin.GetStyle("Campaign");
        mOptionsStyle = mFrontEndSkin.GetStyle("Options");
        mCreditsStyle = mFrontEndSkin.GetStyle("Credits");
		mQuitStyle = mFrontEndSkin.GetStyle("Quit");
        mControlRects = new Rect[(int)eControlIds.kEnd];
        mControlRects[(int)eControlIds.kStart] = new Rect();
        // Each button sits 85 pixels below and 40 to the right of the previous one, giving
        // campaign at (115, 300), options at (155, 385) and credits at (195, 470), each sized to
        // its style's background texture.
        int curY = 300, offsetY = 85; int curX = 115, offsetX=40;
        mControlRects[(int)eControlIds.kCampaign] = new Rect(curX, curY, mCampaignStyle.normal.background.width, mCampaignStyle.normal.background.height);
        curY += offsetY; curX += offsetX;
        mControlRects[(int)eControlIds.kOptions] = new Rect(curX, curY, mOptionsStyle.normal.background.width, mOptionsStyle.normal.background.height);
        curY += offsetY; curX += offsetX;
        mControlRects[(int)eControlIds.kCredits] = new Rect(curX, curY, mCreditsStyle.normal.background.width, mCreditsStyle.normal.background.height);
        curY += offsetY; curX += offsetX;
		
		Onslaught.Instance.InitLevelup();
        Onslaught.Instance.InitGameSettings();
        Onslaught.Instance.SetupGamepad();
    }

    /// <summary>
    /// Any index the base step leaves at or below kStart wraps to credits, and any index at or
    /// above kEnd wraps to campaign, e.g. moving down from credits (3) to 4 returns to campaign
    /// (1).
    /// </summary>
    protected override void StepGUISelection(int offset) {
        base.StepGUISelection(offset);
		if (mSelectedControlIndex <= (int)eControlIds.kStart) {
			mSelectedControlIndex = (int)eControlIds.kCredits;
		} else if (mSelectedControlIndex >= (int)eControlIds.kEnd) {
			mSelectedControlIndex = (int)eControlIds.kCampaign;
		}		
    }

    private eControlIds NameToControlId(string name)
    {
        // Returns the matching id only for a defined member name, otherwise kEnd as a no-match
        // value.
        if (System.Enum.IsDefined(typeof(eControlIds), name))
            return (eControlIds)System.Enum.Parse(typeof(eControlIds), name, true);
        else
            return eControlIds.kEnd;
    }

    protected override void OnControlPressed(int ctrlId) {
		// The sound plays for every id, including ids the switch ignores.
		PlayPickedSound();
        switch ((eControlIds)ctrlId) {
            case eControlIds.kCampaign :
                em.DeactivateMainMenu();
                em.ActivateStoryMenu();
                break;
            case eControlIds.kOptions :
                Onslaught.Instance.Options.InGameOptions = false;
                this.enabled = false;
                em.ActivateOptionsMenu(OnOptionsGuiEndListener);
                break;
            case eControlIds.kCredits :
                em.DeactivateMainMenu();
                em.ActivateCreditsMenu();
                break;
            default :
                break;
        }

    }
	
    private void OnConfirmationListener(bool result) {
        if (result) {
            // A true result runs em's Quit coroutine; any other result reactivates the main menu.
            em.StartCoroutine(em.Quit());
        } else {
            em.ActivateMainMenu();
        }
    }
    
    private void OnOptionsGuiEndListener() {
        enabled = true;
    }

    protected override void Update() {
        base.Update();
        // Up takes priority over Down within a frame; Select is checked afterwards, so a frame
        // with both Down and Select acts on the newly selected control.
        if (IsButtonPressed(eButtons.kUp)) {
            StepGUISelection(-1);
        } else if (IsButtonPressed(eButtons.kDown)) {
            StepGUISelection(1);
        } 
         if (IsButtonPressed(eButtons.kSelect)) {
            OnControlPressed(mSelectedControlIndex);
         }
    }
    
    protected override void OnGUI() {
        base.OnGUI();
        // Changes the focused text colour of the shared skin's Button style on every OnGUI call.
        mButtonStyle = GUI.skin.GetStyle("Button");
        mButtonStyle.focused.textColor = Color.red;
        GUI.SetNextControlName(((int)eControlIds.kCampaign).ToString())    ;
        GUI.Button(mControlRects[(int)eControlIds.kCampaign], string.Empty, mCampaignStyle);
        GUI.SetNextControlName(((int)eControlIds.kOptions).ToString());
        GUI.Button(mControlRects[(int)eControlIds.kOptions], string.Empty, mOptionsStyle);
        GUI.SetNextControlName(((int)eControlIds.kCredits).ToString());
        GUI.Button(mControlRects[(int)eControlIds.kCredits], string.Empty, mCreditsStyle);
    }
}
