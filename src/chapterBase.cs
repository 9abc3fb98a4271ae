/*
 * Serves as the base component for a chapter, holding the player, boss, dragonfly and turret
 * objects and the start pose. It survives scene loads, finds the pool manager in Awake, and opens
 * the pause GUI from Update while pausing is enabled. PauseGame, the first-run help path and
 * OnGuiEndListener share the saved time scale, the saved HUD state and the pause flag: the first
 * two save them and the listener restores them. Reset forwards to every other IMustReset component
 * in the scene, and ChapterComplete records progress and then runs a coroutine that ends in the
 * chapter-complete menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class chapterBase : MonoBehaviour, IMustReset
{
    protected GameObject		mChapterGo;
    protected GameObject		mPlayerGo;
    protected GameObject		mBossGo;
    protected GameObject		mDragonFlyGo;
    protected GameObject        mDragonTurretGo;

    /// <summary>
    /// Forwards to the singleton on every access; nothing is cached here.
    /// </summary>
    public OnslaughtResourceManager ResourceManager
    {
        get { return Onslaught.Instance.ResourceManager; }
    }

    protected Vector3           mStartingPos;
    protected Quaternion        mStartingRot;	
    protected bool              mCompleted;
    // since mCompleted is read only, a property wrapper is needed if any controllers require this var
    public bool Completed
    {
        get { return mCompleted; }
    }

    protected bool              mPauseEnabled = true;
    public bool PauseEnabled
    {
        get { return mPauseEnabled;  }
        set { mPauseEnabled = value;  }
    }

    /// <summary>
    /// Time scale in force when a pause began; OnGuiEndListener restores it.
    /// </summary>
    float						mOnPauseTimeScale;
    /// <summary>
    /// Whether the active chapter GUI was enabled when the pause began, so OnGuiEndListener can put
    /// it back.
    /// </summary>
    bool						mOnPauseGuiState;
    /// <summary>
    /// Blocks PauseGame from running again; set by PauseGame and ActivateHelpGuiOnFirstRunMessage
    /// and cleared only in OnGuiEndListener.
    /// </summary>
    bool						mPauseActivated;
    private PoolManager         poolMgr;
    private float               mActivateCompleteScreenInSec = 3f;
    /// <summary>
    /// Looks up the HUD-tagged object on every read and returns null if it or its chapterBaseGUI is
    /// missing.
    /// </summary>
    public PlayerStatsCtrl PlayerStats
    {
        get
        {
            GameObject playerStatsGo = GameObject.FindGameObjectWithTag("HUD");
            if (playerStatsGo)
            {
                chapterBaseGUI chapGui = playerStatsGo.GetComponent<chapterBaseGUI>();
                if (chapGui)
                {
                    return chapGui.PlayerStats;
                }
            }

            return null;
        }
    }

    // check the status of GUI visibility
    public bool IsGUIActive
    {
        get{
            GameObject obj = GameObject.FindGameObjectWithTag("HUD");
            if (obj) {
                chapterBaseGUI	gui= obj.GetComponent<chapterBaseGUI>();
                if( gui ){
                    return gui.enabled;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Uses the same lookup pattern as IsGUIActive, but against the "DRAGON HUD" tag.
    /// </summary>
    public bool IsDragonMiniGame
    {
        get{
            GameObject uiObj = GameObject.FindGameObjectWithTag("DRAGON HUD");
            if (uiObj){
                DragonMiniGameGUI dragonMiniGameGui = uiObj.GetComponent<DragonMiniGameGUI>();
                if (dragonMiniGameGui){
                    return dragonMiniGameGui.enabled;
                }
            }
            return false;
        }
    }

    public GameObject Chapter
    {
        get { return mChapterGo; }
    }

    private checkPointManager mCheckPointManager;
    public checkPointManager CheckPointManager
    {
        get { return mCheckPointManager; }
        set { mCheckPointManager  = value; }
    }

    public GameObject Player
    {
        get { return mPlayerGo; }
        set { mPlayerGo = value; }
    }

    public GameObject DragonFly
    {
        get { return mDragonFlyGo; }
        set { mDragonFlyGo = value; }
    }

    public GameObject Boss
    {
        get { return mBossGo; }
        set { mBossGo = value; }
    }
    public GameObject DragonTurret
    {
        get { return mDragonTurretGo; }
        set { mDragonTurretGo = value; }
    }

    public Vector3 StartingPos
    {
        get { return mStartingPos; }
        set { mStartingPos = value; }
    }

    public Quaternion StartingRot
    {
        get { return mStartingRot; }
        set { mStartingRot = value; }
    }


    /// <summary>
    /// Calls Reset on each IMustReset component of every object found, skipping this one so the
    /// call does not recurse into itself, then re-targets the camera at the player's attach point.
    /// </summary>
    public virtual void Reset()
    {
        // FindObjectsOfType returns only active objects, so components on inactive objects are not
        // reset.
        GameObject[] gos = (GameObject[])FindObjectsOfType(typeof(GameObject));
        foreach (GameObject go in gos)
        {
            // A destroyed GameObject compares equal to null in Unity, so objects removed by an
            // earlier Reset in this loop are skipped.
            if( go != null )
            {
                Component[] components = go.GetComponents<Component>();
                foreach( Component c in components )
                {
                    IMustReset v = c as IMustReset;
                    if( v != null && v != this )
                    {
                        v.Reset();
                    }
                }
            }
        }

        // Update the camera to print correct position
        if (mPlayerGo != null)
        {
            // Camera.main finds only an enabled camera tagged MainCamera; this branch still
            // reaches the tagged object when its camera is disabled.
            if (Camera.main == null)
            {
                CameraFollow cf = GameObject.FindWithTag("MainCamera").GetComponent<CameraFollow>();
                // The path is resolved below the player's transform, so the player must have a
                // child carrying its own name that holds "A:PelvisCamAttach".
                cf.Target = mPlayerGo.transform.FindChild(mPlayerGo.name + "/A:PelvisCamAttach");
            }
            else
            {
                CameraFollow cameraFollow = Camera.main.GetComponent<CameraFollow>();
                if (cameraFollow != null)
                {
                    cameraFollow.Target = mPlayerGo.transform.FindChild(mPlayerGo.name + "/A:PelvisCamAttach");
                }
            }
        }
    }

    /// <summary>
    /// With a valid save, re-acquires the items stored for the current slot into the player's
    /// inventory, adding to whatever it already holds. It then has the last active checkpoint
    /// restore and shows the restart GUI. CheckPointManager must have been assigned first.
    /// </summary>
    public void RestartFromCheckPoint()
    {
        // get the last checkpoints inventory
        if (Onslaught.Instance.HasValidPersistFile)
        {
            int slot = Onslaught.Instance.PersistentData.mCurrentSlot;

            InventoryManager inventoryManager = mPlayerGo.GetComponent<InventoryManager>();
            // mItems is the count of stored entries, and each entry of mItemList is cast to an
            // inventory item.
            for (int t = 0; t < Onslaught.Instance.PersistentData.mCharacters[slot].mItems; ++t)
            {
                InventoryManager.Item item = (InventoryManager.Item)Onslaught.Instance.PersistentData.mCharacters[slot].mItemList[t];
            
                // should never be null
                if (inventoryManager != null)
                {
                    inventoryManager.Acquire(item);
                }
            }
        }

        checkPoint checkpoint = mCheckPointManager.GetLastActiveCheckPoint();
        // tell the checkpoint we're restoring.
        if( checkpoint != null )
        {
            checkpoint.TriggerRestore();
        }

        // tell the gui we're restarting
        Onslaught.Instance.ActivatePlayerRestartGUI();
    }

    public PoolManager GetPoolManager()
    {
        return poolMgr;
    }

    /// <summary>
    /// DontDestroyOnLoad keeps the chapter alive across scene loads. A missing pool manager is only
    /// logged, and not at all for the object named "CharacterCustomization".
    /// </summary>
    protected virtual void Awake()
    {
        DontDestroyOnLoad(this);
        if (GameObject.FindGameObjectWithTag("PoolManager"))
        {
            poolMgr = GameObject.FindGameObjectWithTag("PoolManager").GetComponent<PoolManager>();
        }
        else if (this.name != "CharacterCustomization")
        {
            Debug.Log("Unable to find Chapter Pool Manager");
        }

        //turn on camera follow for the main camera
        // the root camera holds the camera follow script anyway
        if (Camera.main != null)
        {
            CameraFollow cameraFollow = Camera.main.GetComponent<CameraFollow>();

            if (cameraFollow != null)
            {
                cameraFollow.enabled = true;
            }
        }

        Onslaught.Instance.Options.InGameOptions = true;
        // Time scale is global, so a zero left by an unfinished pause would otherwise carry into
        // this chapter.
        Time.timeScale  = 1.0f;
    }

    void OnDestroy()
    {

        if (Camera.main != null)
        {
            CameraFollow cameraFollow = Camera.main.GetComponent<CameraFollow>();
            
            if (cameraFollow != null)
            {
                cameraFollow.Reset();
            }
        }
    }
    protected virtual void	Start()	
    {
    }

    /// <summary>
    /// Subclasses that override Update must call this base version, or the pause keys stop working.
    /// </summary>
    protected virtual void Update()
    {
        if (mPauseEnabled)
        {
            if (Input.GetKeyDown(KeyCode.Menu) ||
                Input.GetKeyDown(KeyCode.Escape) ||
                Input.GetButtonDown("Start"))
            {
                // pause the Game!
                PauseGame();
            }
        }
    }

    /// <summary>
    /// Requires an onslaughtPauseGUI on this same object.
    /// </summary>
    public bool IsPauseActive()
    {
        onslaughtPauseGUI pauseGui = GetComponent<onslaughtPauseGUI>();
        return pauseGui.enabled;
    }

    public bool IsMsgGUIActive()
    {
        bool result = false;
        OnslaughtMessageGUI messageGUI = GetComponent<OnslaughtMessageGUI>();
        if (messageGUI != null)
        {
            result = messageGUI.enabled;
        }
        return result;
    }

    /// <summary>
    /// Saves the time scale and the chapter GUI state, stops time, hides the chapter GUI and hands
    /// OnGuiEndListener to the pause GUI so that closing it restores both. The flag turns repeated
    /// calls into no-ops until then.
    /// </summary>
    public void PauseGame()
    {
        if (!mPauseActivated)
        {

            mPauseActivated = true;

            // pause the Game!
            mOnPauseTimeScale = Time.timeScale;
            // Update and OnGUI keep running at time scale 0, so GUIs stay responsive; FixedUpdate
            // stops, and Time.deltaTime becomes 0.
            Time.timeScale = 0.0f;

            // cache the state the gui is in on pause
            if (Onslaught.Instance.ActiveChapterGUI != null)
            {
                // If there is no active chapter GUI, the saved state keeps its old value, but the
                // restore skips the GUI in that case too.
                mOnPauseGuiState = Onslaught.Instance.ActiveChapterGUI.enabled;
            
                // deactivate the chapter GUI
                Onslaught.Instance.ActiveChapterGUI.enabled = false;
            }

            // activate the pause gui
            onslaughtPauseGUI pauseGui = GetComponent<onslaughtPauseGUI>();
            pauseGui.mOnEndListener = OnGuiEndListener;
            pauseGui.enabled = true;
        }
    }

    /// <summary>
    /// Handles the end of the pause or help GUI. If the pause began while time was already stopped,
    /// the saved scale is 0 and 1 is used instead. For example, DisplayMessage sets 0, PauseGame
    /// saves that 0, and closing the pause GUI restores 1.0 rather than leaving the game frozen.
    /// </summary>
    private void OnGuiEndListener()
    {
        // restore time scale or set to safe value if the value is zero
        Time.timeScale = (mOnPauseTimeScale > float.Epsilon) ? mOnPauseTimeScale : 1.0f;

        // reset flag
        mPauseActivated = false;

        // restore the chapter gui to the state it was in before we paused
        if (Onslaught.Instance.ActiveChapterGUI != null)
        {
            Onslaught.Instance.ActiveChapterGUI.enabled = mOnPauseGuiState;
        }
    }

    /// <summary>
    /// Both this and DeactivateChapterGUI require a HUD-tagged object carrying a chapterBaseGUI.
    /// </summary>
    public void ActivateChapterGUI()
    {
        GameObject chapterUI = GameObject.FindGameObjectWithTag("HUD");
        chapterUI.GetComponent<chapterBaseGUI>().enabled = true;
    }

    public void DeactivateChapterGUI()
    {
        GameObject chapterUI = GameObject.FindGameObjectWithTag("HUD");
        chapterUI.GetComponent<chapterBaseGUI>().enabled = false;
    }

    /// <summary>
    /// Does nothing when no "DRAGON HUD" object exists.
    /// </summary>
    public void PlayShadowBishopHandHitReactionInDragonMiniGame()
    {
        GameObject dragonMiniGameUI = GameObject.FindGameObjectWithTag("DRAGON HUD");
        if (dragonMiniGameUI != null)
        {
            dragonMiniGameUI.GetComponent<DragonMiniGameGUI>().TriggerHandHitReaction();
        }
    }

    public void ActivateDragonMiniGameGUI()
    {
        GameObject chapterUI = GameObject.FindGameObjectWithTag("DRAGON HUD");
        chapterUI.GetComponent<DragonMiniGameGUI>().enabled = true;
    }

    public void DeactivateDragonMiniGameGUI()
    {
        GameObject chapterUI = GameObject.FindGameObjectWithTag("DRAGON HUD");
        chapterUI.GetComponent<DragonMiniGameGUI>().enabled = false;
    }

    /// <summary>
    /// Acts only on a region's first run. It pauses the same way PauseGame does but without
    /// checking the flag or hiding the chapter GUI, then hands OnGuiEndListener to the help GUI for
    /// the restore.
    /// </summary>
    public void ActivateHelpGuiOnFirstRunMessage()
    {
        GameObject regionGo = GameObject.FindWithTag("Region");
        if (regionGo != null)
        {
            region regionComponent = regionGo.GetComponent<region>();
            if (regionComponent.FirstRun)
            {
                // pause the Game!
                mOnPauseTimeScale = Time.timeScale;
                // Unlike PauseGame, this reads the active chapter GUI with no null check, so one
                // must exist.
                mOnPauseGuiState = Onslaught.Instance.ActiveChapterGUI.enabled;
                mPauseActivated = true;
                Time.timeScale = 0.0f;

                // activate the help gui
                Onslaught.Instance.ActivateHelpGUI(OnGuiEndListener);
            }
        }
    }

    /// <summary>
    /// Stops time without recording the previous scale or setting the pause flag, so PauseGame can
    /// still open over the message.
    /// </summary>
    public void DisplayMessage(List<string> message)
    {
        // pause the Game!
        Time.timeScale = 0.0f;

        // activate the message gui
        OnslaughtMessageGUI messageGUI = GetComponent<OnslaughtMessageGUI>();
        messageGUI.enabled = true;
        messageGUI.ShowMessage(message);
    }

    /// <summary>
    /// Points the main camera's CameraFollow back at the player's attach point, logging an error if
    /// either the attach point or CameraFollow is missing.
    /// </summary>
    public void StopBossBattleMode()
    {
        // Reset our camera
        CameraFollow cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraFollow>();
        Transform camAttachPoint = mPlayerGo.transform.Find(mPlayerGo.name + "/A:PelvisCamAttach");
        if (camAttachPoint == null)
        {
            Debug.LogError(string.Format("Failed to find camera attach locator at '{0}/{1}'",
                mPlayerGo.name, "A:PelvisCamAttach"));

        } else if (cam != null)
        {
            cam.SetFollowTarget(camAttachPoint, null);
        }
        else
        {
            Debug.LogError("Failed to find CameraFollow!");
        }
    }

    public void StopDragonMiniGame()
    {
        GameObject dragonMiniGameGO = GameObject.FindGameObjectWithTag("DRAGON HUD");
        if (dragonMiniGameGO != null)
        {
            DragonMiniGameGUI mini = dragonMiniGameGO.GetComponent<DragonMiniGameGUI>();
            mini.ExitMiniGame(false);
        }
    }

    /// <summary>
    /// A false result from RecordChapterCompletion leads straight to the next region. Otherwise the
    /// completion counts before and after are compared: an unchanged count means the maximum was
    /// already reached, so no special is awarded. For example, a count going from 2 to 3 goes on to
    /// award level kLevel2.
    /// </summary>
    public void ChapterComplete()
    {
        int prevCompleteCount = Onslaught.Instance.GetChapterCompleteCount();

        mCompleted = false;
        bool maxCompletionsReached = true;

        if (Onslaught.Instance.RecordChapterCompletion())
        {
            // At this chapter index, the named item is unlocked for the current save slot only
            // once, and Options is updated to match.
            if (Onslaught.Instance.CurrentChapter == 4)
            {
                // Unlock Cragmore's Rage
                UnlockItemInfo cRageUnlockInfo = Onslaught.Instance.GameSettings.GetUnlockItemInfo("Cragmore's Rage");
                if (cRageUnlockInfo != null)
                {
                    if (!cRageUnlockInfo.IsItemUnlocked(Onslaught.Instance.Options.SaveSlot))
                    {
                        int saveSlot = Onslaught.Instance.Options.SaveSlot;
                        cRageUnlockInfo.Unlock(saveSlot);

                        // Ensure the Options unlocks match the PersistentGameData.
                        Onslaught.Instance.Options.SetUnlockedItem(cRageUnlockInfo.mName, 1);
                    }
                }
                else
                {
                    Debug.LogError("Failed to get Cragmore's Rage Unlock Item!");
                }
            }

            // the completion count is unchanged once the max completions are reached
            maxCompletionsReached = Onslaught.Instance.GetChapterCompleteCount() == prevCompleteCount;

            mCompleted = true;

            StartCoroutine(
                ProcessChapterComplete(
                    maxCompletionsReached));
        }
        // If we're already done with the chapter, just load up the next region.
        else
        {
            Onslaught.Instance.LoadNextRegion();
        }
    }

    /// <summary>
    /// Saves character data, then maps the completion count 1 to 4 onto a special level and the
    /// chapter index onto a special before triggering the popup. It waits out the popups, disables
    /// this component (which also stops pause input) and opens the chapter-complete menu.
    /// </summary>
    private IEnumerator ProcessChapterComplete(bool maxCompletionsReached)
    {
        if (mCompleted)
        {
            // set up defaults
            PopUpManager.eSpecialLevel level = PopUpManager.eSpecialLevel.kUnlocked;
            PopUpManager.eSpecial special = PopUpManager.eSpecial.kBaron;

            int currentslot = Onslaught.Instance.Options.SaveSlot;

            Onslaught.Instance.SaveCharacterData(currentslot, true, false);

            // WaitForSeconds runs on scaled time, so a pause here stretches the delay.
            yield return new WaitForSeconds(0.5f);

            // trigger the popup manager to unlock a bonus as long as we haven't gone beyong the max specials (LVL4 -> LVL1 again)
            if (!maxCompletionsReached)
            {
                // we should always have at least one completion when this is called
                switch (Onslaught.Instance.GetChapterCompleteCount())
                {
                    case 1: level = PopUpManager.eSpecialLevel.kUnlocked; break;
                    case 2: level = PopUpManager.eSpecialLevel.kLevel1; break;
                    case 3: level = PopUpManager.eSpecialLevel.kLevel2; break;
                    case 4: level = PopUpManager.eSpecialLevel.kLevel3; break;
                    default:
                        // Any other count leaves the level at its kUnlocked default.
                        Debug.LogError("Special level is invalid");            
                        break;
                }

                switch (Onslaught.Instance.CurrentChapter)
                {
                    case 0: special = PopUpManager.eSpecial.kBaron; break;
                    case 1: special = PopUpManager.eSpecial.kBishop; break;
                    case 2: special = PopUpManager.eSpecial.kTombre; break;
                    case 3: special = PopUpManager.eSpecial.kFrore; break;
                    // kNumSpecials marks "no special" and suppresses the trigger below.
                    case 4: special = PopUpManager.eSpecial.kNumSpecials; break; // cannot get special for this chapter
                    default:
                        // Any other chapter index leaves the special at its kBaron default, which
                        // is still triggered.
                        Debug.LogError("Chapter special is invalid");                    
                        break;
                }

                // general error check
                if (special != PopUpManager.eSpecial.kNumSpecials)
                {
                    // really unlock the special only
                    Onslaught.Instance.PopUpManager.TriggerSpecial(special, level);
                }
            }
        }

        // Now show all the bonuses and return the results.
        yield return new WaitForSeconds(0.06666667f);
        // TimeToFinish is read after the short wait, once the popups have been queued.
        yield return new WaitForSeconds(Onslaught.Instance.PopUpManager.TimeToFinish);

        // deactivate chapter
        enabled = false;

        // transition to the chapter complete GUI
        Onslaught.Instance.ActivateChapterCompleteMenu();
    }
}
