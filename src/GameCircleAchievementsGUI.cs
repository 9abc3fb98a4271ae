/*
 * Runs a menu screen whose only working control is Back: Awake sets a cleared background texture,
 * and Start and OnEnable put the selection on Back each time the screen appears. Pressing the back
 * button in Update, or choosing Back, disables this component and hands control to the main menu.
 */
using UnityEngine;

public class GameCircleAchievementsGUI : OnslaughtBaseGUI
{
    enum eControlIds
    {
        kStart,
        kBack,
        kEnd
    }

    #region Unity Functions
    protected override void Awake()
		{
				base.Awake();
		
				mBackgroundTextureName = "MainScreen_02";
				mClearBackground = true;
    }
    protected override void Start()
    {
        base.Start();
        mBackgroundMusic = null;
        mSelectedControlIndex = (int)eControlIds.kBack;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        mSelectedControlIndex = (int)eControlIds.kBack;
    }

    protected override void Update()
    {
        base.Update();

        if (IsButtonPressed(eButtons.kBack))
        {
            OnControlPressed( (int)eControlIds.kBack );
        }
    }
    #endregion

    #region Implemented Virtual Functions
    protected override void OnControlPressed(int ctrlId)
    {
        eControlIds eControlId = (eControlIds)(ctrlId);

        switch (eControlId)
        {
            case eControlIds.kBack:
                // Disabling the component stops its Update, so the back press is not handled again
                // on later frames.
                this.enabled = false;
                Onslaught.Instance.ActivateMainMenu();
                break;
        }
    }
    #endregion
}
