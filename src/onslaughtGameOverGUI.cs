/*
 * Runs the game-over screen. On enable it records the real time, then slows the world to a stop
 * while the GUI fades in, and finally offers a single main-menu button. Timing uses
 * Time.realtimeSinceStartup because the scaled clock stops once the time scale reaches zero.
 * Clicking the button, or pressing select or back once it shows, brings back camera follow and
 * normal time, disables this screen, opens the chapter select menu and turns pausing back on for
 * the active chapter.
 */
using UnityEngine;

public class onslaughtGameOverGUI : OnslaughtBaseGUI {

    private enum eControlIds
    {
        kStart,                 // Dummy control -- must alwasy exist
        kMainMenu,
        kEnd,                   // Dummy control -- must alwasy exist
    };

    private const float mEndTime = 5f;

    public GUIStyle comingSoonTextStyle;

    private GUIStyle buttonStyle;
    private Rect buttonRect;
    private float mStartTime;

    bool fadeOutDone = false;

    protected override void Awake()
    {
        base.Awake();
        mBackgroundTextureName = "ComingSoonScreen_03";
		mClearBackground = true;
    }

	protected override void Start ()
    {
        base.Start();

        buttonStyle = mFrontEndSkin.GetStyle("Main Menu");

        mControlRects = new Rect[2];
        mControlRects[(int)eControlIds.kStart] = new Rect();
        // The only real control sits 10 pixels from the left with its bottom edge at y 758, sized
        // to its style's background texture. The kStart slot is an empty placeholder.
        mControlRects[(int)eControlIds.kMainMenu] = new Rect(10, 758 - buttonStyle.normal.background.height, buttonStyle.normal.background.width, buttonStyle.normal.background.height); 
	}

	override protected void Update()
    {
        base.Update();

        // The scale falls linearly from 1 at enable to 0 after 2.5 real seconds: 1.25 s in gives
        // 0.5, and Clamp holds it at 0 after that.
        Time.timeScale = Mathf.Clamp(1 - ((Time.realtimeSinceStartup - mStartTime) / 2.5f), 0, 1); //this is when the time of the world slows to a standstill

        // t turns positive 5 real seconds after enable. fadeOutDone then stays true until
        // Initialize resets it, and from then on the scale is forced back to 1 every frame.
        float t = Time.realtimeSinceStartup - mStartTime - mEndTime;

        if (t > 0 && fadeOutDone == false)
        {
            fadeOutDone = true;
        }

        if(fadeOutDone)
        {
            Time.timeScale = 1; //after fade out, resume time

            if (IsButtonPressed(OnslaughtBaseGUI.eButtons.kSelect) ||
                IsButtonPressed(OnslaughtBaseGUI.eButtons.kBack))
            {
                OnControlPressed((int)eControlIds.kMainMenu);
            }
        }
	}

	protected override void OnGUI()
	{
        // Alpha grows linearly from 0 at enable to 1 at five seconds, e.g. 0.5 after 2.5 s. It is
        // set before the base draws, so the background and the button both fade.
        float t = (Time.realtimeSinceStartup - mStartTime) / mEndTime;
        Color c = new Color(GUI.color.r, GUI.color.g, GUI.color.b, t);
        GUI.color = c;

        base.OnGUI();

        if (fadeOutDone)
        {
            GUI.SetNextControlName(((int)eControlIds.kMainMenu).ToString());
            if(GUI.Button(mControlRects[(int)eControlIds.kMainMenu], string.Empty, buttonStyle))
            {
                OnControlPressed((int)eControlIds.kMainMenu);
            }
        }
	}

    protected override void OnEnable()
    {
        // Set before the base enable logic runs, so the value is already in place there.
        mShowBackButton = false;
        base.OnEnable();

        Initialize();
    }

    private void Initialize()
    {
        mSelectedControlIndex = (int)eControlIds.kMainMenu;

        fadeOutDone = false;

        mStartTime = Time.realtimeSinceStartup; 
    }

	protected override void OnControlPressed (int ctrlId)
	{
        base.OnControlPressed(ctrlId);

        eControlIds ctrl_id = (eControlIds)ctrlId;
		switch(ctrl_id)
		{
            case eControlIds.kMainMenu:
            {
                GameObject camera_go = Onslaught.Instance.GetMainCameraGO();
                if (camera_go != null)
                {
                    CameraFollow camera_follow = camera_go.GetComponent<CameraFollow>();
                    if (camera_follow != null)
                    {
                        camera_follow.enabled = true;   	// reenable camera follow
                    }
                    else
                        Debug.LogError("GameOverGUI: ERROR getting CameraFollow!");
                }
                else
                    Debug.LogError("GameOverGUI: ERROR getting CameraGo!");

                // The screen stops updating and time runs normally again before the chapter select
                // menu is opened.
                enabled = false;	// Disable self
                Time.timeScale = 1f;

                em.ActivateChapterSelectMenu(false, false);
                chapterBase activeChapter = Onslaught.Instance.ActiveChapter;
                if (activeChapter != null)
				{
                    activeChapter.PauseEnabled = true;
				}
            }
            break;
		}
	}
}
