/*
 * Stages a scripted opening sequence as a forward-only state machine that OnUpdate advances one
 * step per call. Setup spawns the squad at the spawn point nearest PlayerStart, poses the baron
 * and enemies facing that point, and takes the camera away from CameraFollow. Later states play
 * CameraActor clips whose pose the main camera copies, fade the screen in, run taunts and the
 * baron's signal, and walk the enemies. The camera then slerps back to the follow pose, and
 * CleanUp hands control back. Every state shares mState, mStateProcessed and mStateTimeStarted,
 * which OnMoveToNextState sets, and OnUpdate relies on the fields filled by both Initialize
 * methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class benchmarkCinematicController : MonoBehaviour, IMustReset
{
    /// <summary>
    /// Static switch read in CleanUp: when true, every spawned enemy's position is logged before
    /// the squad is warped to the player start.
    /// </summary>
    public static class DebugOptions
    {
        public static bool ShowEnemyPositions = false;
    }

    /// <summary>
    /// Clip names played or cross-faded on the CameraActor's Animation component; most camera
    /// states wait for their clip to stop before moving on.
    /// </summary>
    public static class AnimationIds
    {
        public const string AmiraCloseUp = "CinematicChapter1CameraAmiraCloseUp";
        public const string PanOverEnemies = "CinematicChapter1CameraPanOverEnemies";
        public const string EnemiesCloseUp = "CinematicChapter1CameraEnemiesCloseUp";
        public const string EnemiesAttack = "CinematicChapter1CameraEnemiesAttack";
    }

    /// <summary>
    /// The declared order is the playback order: OnUpdate compares states with &lt; and &gt;, and
    /// OnMoveToNextState accepts only a later state, so reordering members changes the sequence.
    /// NumStates is a count marker and is never entered.
    /// </summary>
    public enum CinematicState
    {
        Setup,
        Start,
        FadeInScreen,
        AmiraCloseUp,
        CameraPanOverEnemies,
        EnemiesCloseUp,
        BaronSignalsToAttack,
        EnemiesAttack,
        TransitionToGameCamera,
        CleanUp,
        End,
        NumStates
    }

    /// <summary>
    /// Only this many weak enemies, counted from index 0, get timed voice lines; the schedule array
    /// below is sized from it.
    /// </summary>
    private const int mWeakEnemiesSoundPlaybackMax = 4;
    private const int mStrongEnemiesSoundPlaybackMax = 1;

    /// <summary>
    /// Unit vector from the baron's anchor position to the player start, set in SetupEnemyActors;
    /// used to face every actor and as the walk direction in MoveEnemies.
    /// </summary>
    private Vector3 mEnemiesLookAtDirection = Vector3.zero;
    /// <summary>
    /// Seconds EnemiesCloseUp lasts, measured from mStateTimeStarted.
    /// </summary>
    private float mEnemyCloseUpTimeDuration = 7.0f;
    /// <summary>
    /// Seconds that must pass since entering BaronSignalsToAttack, with ATTACK_POWER still playing,
    /// before EnemiesAttack begins.
    /// </summary>
    private float mBaronSignalsToAttackTimeDuration = 2.15f;
    public GUIStyle SkipButtonStyle;

    private GameObject mBaronGo;
    private GameObject mChapterGo;
    private GameObject mCameraActorGo;
    private List<enemyController> mWeakEnemiesList = null;
    private List<enemyController> mStrongEnemiesList = null;

    private chapterBase mChapter;
    private enemySpawnManager mEnemySpawnManager;
    private CameraFollow mCameraFollow;
    private Camera mMainCamera;
    private GUITexture mFadeInOutTexture;

    /// <summary>
    /// Per weak enemy, the state-relative time (seconds since mStateTimeStarted) after which its
    /// next voice clip may start.
    /// </summary>
    private float[] mWeakEnemiesSoundPlaybackStartTime = new float[mWeakEnemiesSoundPlaybackMax];
    /// <summary>
    /// Blend target for TransitionToGameCamera: the CameraFollow pose captured when that state is
    /// entered.
    /// </summary>
    private Vector3 mCameraFollowPosition = Vector3.zero;
    private Quaternion mCameraFollowRotation = Quaternion.identity;

    private CinematicState mState = CinematicState.Setup;
    /// <summary>
    /// False on a state's first OnUpdate pass and true afterwards; states use it to run their entry
    /// work once.
    /// </summary>
    private bool mStateProcessed = false;
    /// <summary>
    /// Time.time at state entry; every per-state timer in OnUpdate subtracts it.
    /// </summary>
    private float mStateTimeStarted = 0.0f;
    /// <summary>
    /// Per-enemy factors from GetGroupRandom, used both as the WALK clip speed and to scale each
    /// weak enemy's move step.
    /// </summary>
    private float[] mWeakEnemiesRunAnimationSpeed;
    private float[] mStrongEnemiesRunAnimationSpeed;
    private Transform thisTransform;

    // Baron actions
    bool mPlayBaronTauntAnimation = false;

    /// <summary>
    /// When set, the next OnUpdate jumps straight to CleanUp from any earlier state, so the restore
    /// steps run in that same call.
    /// </summary>
    private bool mSkipCinematic = false;
    private Rect mSkipButtonRect;
    private Matrix4x4 mGUIMatrix;
    /// <summary>
    /// ScreenSpaceToGui maps points through this matrix.
    /// </summary>
    private Matrix4x4 mGUIMatrixInverse;
    /// <summary>
    /// Position of the PlayerStart object: it picks the closest spawn point, sets the facing
    /// direction and is where the squad is warped at CleanUp.
    /// </summary>
    private Vector3 mPlayerStartPosition = new Vector3();

    // Getters, Setters
    public bool SkipCinematic
    {
        set { mSkipCinematic = value; }
        get { return mSkipCinematic; }
    }

    /// <summary>
    /// Read-only; the state changes only through OnMoveToNextState, Reset or SkipCinematic.
    /// </summary>
    public CinematicState State
    {
       get { return mState; }
    }

    // Start
    void Start()
    {
        Debug.Log("BenchmarkCinematicController start");
	}

    /// <summary>
    /// Only logs; no state is changed.
    /// </summary>
    public void SetState0()
    {
        Debug.Log("Set State0");
        
    }

    public void SetState1()
    {
        Debug.Log("Set State1");

    }

    public void SetState2()
    {

        Debug.Log("Set State2");
    }

    // Initializes components that are not child of the cinematic manager object
    bool InitializeGlobalComponents()
    {
        // Camera
        if (mMainCamera == null)
        {
            // The camera lookup runs only while mMainCamera is unset, so repeated calls keep the
            // first camera; the lookups after it run on every call.
            GameObject cameraGo = GameObject.FindGameObjectWithTag("MainCamera");

            if (cameraGo == null)
            {
                Debug.LogError("Camera object not found!");
                return false;
            }

            mMainCamera = cameraGo.GetComponent<Camera>();

            if (mMainCamera == null)
            {
                Debug.LogError("Camera Component not found!");
                return false;
            }
        }

        // Game start location
        mPlayerStartPosition = GameObject.Find("PlayerStart").transform.position;

        // Camera target actor
        mCameraActorGo = thisTransform.FindChild("CameraActor").gameObject;

        // Each check returns false at the first missing piece, so the fields after it stay unset.
        if (mCameraActorGo == null)
        {
            Debug.LogError("Camera target not found!");
            return false;
        }

        mFadeInOutTexture = thisTransform.FindChild("FadeInOutTexture").GetComponent<GUITexture>();

        if (mFadeInOutTexture == null)
        {
            Debug.LogError("GUITexture not found!");
            return false;
        }

        // Starts as opaque black so FadeInScreen can fade it out from alpha 1.
        mFadeInOutTexture.color = new Color(0f, 0f, 0f, 1.0f);

        return true;
    }

    // Initializes components inside the chapter child object
    bool InitializeChapterComponents()
    {
        // Get chapter for baron object
        mChapterGo = GameObject.FindWithTag("Chapter");

        if (mChapterGo == null)
        {
            Debug.LogError("Chapter game object not found!");
            return false;
        }

        mChapter = mChapterGo.GetComponent<chapterBase>();

        if (mChapter == null)
        {
            Debug.LogError("ChapterBase script not found!");
            return false;
        }

        // Enemy spawn manager
        mEnemySpawnManager = GameObject.FindWithTag("Enemy Spawn Manager").GetComponent<enemySpawnManager>();

        if (mEnemySpawnManager == null)
        {
            Debug.LogError("EnemySpawnManager object not found!");
            return false;
        }

        // The chapter's Boss object acts as the baron; later states move it, animate it and
        // finally deactivate it.
        mBaronGo = mChapter.Boss;
        // Uses mMainCamera, so InitializeGlobalComponents must have succeeded first. The captured
        // position is only an initial value: Start's exit and TransitionToGameCamera's entry
        // overwrite it.
        mCameraFollow = mMainCamera.gameObject.GetComponent<CameraFollow>();
        mCameraFollowPosition = mCameraFollow.transform.position;

        return true;
    }

    // Reset game state
    public void Reset()
    {
        // Returns to Setup with entry work pending; the enemy lists, mStateTimeStarted and
        // mSkipCinematic keep their values.
        mState = CinematicState.Setup;
        mStateProcessed = false;
        mCameraFollowPosition = Vector3.zero;
        mCameraFollowRotation = Quaternion.identity;
        mPlayBaronTauntAnimation = false;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Flips y because screen space counts up from the bottom and GUI space down from the top, then
    /// applies the inverse GUI matrix. Example: on a 600-pixel-high screen, (100, 50) becomes (100,
    /// 550) before the matrix.
    /// </summary>
    Vector3 ScreenSpaceToGui(Vector3 screenPt)
    {
        Vector3 guiPt = new Vector3(screenPt.x,
                        Screen.height - screenPt.y, 0.0f);
        Vector3 newGuiPt = mGUIMatrixInverse.MultiplyPoint(guiPt);
        return newGuiPt;
    }

    void OnGUI()
    {
    }

    // Activate main camera
    bool ActivateMainCamera(bool enable)
    {
        // The return value tells whether the camera existed, not the new enabled state; the other
        // Activate helpers follow the same pattern.
        if (mMainCamera)
        {
            mMainCamera.enabled = enable;
            return true;
        }

        return false;
    }

    // Activate chapter GUI
    bool ActivateChapterGUI(bool enable)
    {
        if (mChapterGo)
        {
            // Only the chapter object is checked; its chapterBaseGUI component is assumed present.
            chapterBaseGUI chapterGui = mChapterGo.GetComponent<chapterBaseGUI>();
            chapterGui.enabled = enable;
            return true;
        }

        return false;
    }

    // Activates/deactivates camera follow script
    bool ActivateCameraFollowScript(bool enable)
    {
        if (mCameraFollow)
        {
            mCameraFollow.enabled = enable;
            return true;
        }

        return false;
    }

    // Activate current enemy squad
    void ActivateEnemySquad(bool enable)
    {
        // Uses the spawn point chosen in Setup; toggling the squad controller's enabled flag stops
        // or resumes its Unity update callbacks while the cinematic moves members directly.
        enemySpawn spawnPoint = mEnemySpawnManager.ActiveSpawnPoint.GetComponent<enemySpawn>();

        if (spawnPoint.Squad != null)
        {
            // Activate squad
            enemySquadController squad = spawnPoint.Squad.GetComponent<enemySquadController>();

            squad.enabled = enable;
        }
    }

    void MoveEnemySquadToPlayer()
    {
        enemySpawn spawnPoint = mEnemySpawnManager.ActiveSpawnPoint;

        if (spawnPoint.Squad != null)
        {
            enemySquadController squad = spawnPoint.Squad.GetComponent<enemySquadController>();
            // The target is the player start with y forced to 0, so the squad lands at height 0
            // whatever the marker's height.
            Vector3 squadTargetPos = mPlayerStartPosition;
            squadTargetPos.y = 0.0f;
            squad.WarpToPosition(squadTargetPos);
        }
    }

    void SetupEnemyActors()
    {
        // The baron is placed on the BaronActor anchor, and the shared facing direction is derived
        // from there to the player start; both enemy setups below take this direction.
        Transform anchor = thisTransform.FindChild("BaronActor");
        mBaronGo.transform.position = anchor.position;
        mEnemiesLookAtDirection = (mPlayerStartPosition - mBaronGo.transform.position);
        mEnemiesLookAtDirection.Normalize();

        // Baron
        Quaternion baronFromToRotation = Quaternion.FromToRotation(mBaronGo.transform.forward, mEnemiesLookAtDirection);
        // Turns the baron by the world-space rotation from its current forward to the player
        // direction, applied as Euler angles through Rotate.
        mBaronGo.transform.Rotate(baronFromToRotation.eulerAngles);

        // Weak enemies
        SetupWeakEnemyActors(mEnemiesLookAtDirection);

        // Strong enemies
        SetupStrongEnemyActors(mEnemiesLookAtDirection);
    }

    void SetupWeakEnemyActors(Vector3 lookAtDirection)
    {
        // Two formation anchors sit one unit behind the BaronActor and one unit to either side;
        // Cross(look, up) points to the left of the look direction.
        Transform anchor = thisTransform.FindChild("BaronActor");
        float anchorMagnitude = 1.0f;
        Vector3 behindTheBaron = -lookAtDirection * anchorMagnitude;
        Vector3 leftAnchor = Vector3.Cross(lookAtDirection, Vector3.up) * anchorMagnitude;
        Vector3 leftPosition = anchor.transform.position + behindTheBaron + leftAnchor;
        Vector3 rightPosition = anchor.transform.position + behindTheBaron - leftAnchor;

        // Indices below the middle go to the left anchor, the rest to the right. Example: 5
        // enemies give mid 2, so indices 0 and 1 go left and 2 to 4 go right.
        int midSquadMember = (int)(mWeakEnemiesList.Count * 0.5f);

        for (int i = 0; i < mWeakEnemiesList.Count; i++)
        {
            Quaternion fromToRotation = Quaternion.FromToRotation(mWeakEnemiesList[i].transform.forward, lookAtDirection);

            mWeakEnemiesList[i].transform.Rotate(fromToRotation.eulerAngles, Space.Self);

            Vector3 offsetDir = Vector3.zero;
            // On the left, h = i - mid is negative; each enemy is pushed back 4 units when |h| is
            // odd and 2 when even, and |h| units further left, which staggers the rows. With mid
            // 2: i = 0 sits 2 back and 2 left, i = 1 sits 4 back and 1 left.
            float enemyIndexHead = i - midSquadMember;

            if (enemyIndexHead < 0)
            {
                offsetDir = -mWeakEnemiesList[i].transform.forward * (Mathf.Abs(enemyIndexHead) % 2 * 2 + 2);
                offsetDir += -mWeakEnemiesList[i].transform.right * Mathf.Abs(enemyIndexHead);

                mWeakEnemiesList[i].transform.position = leftPosition + offsetDir;
            }
            else
            {
                // The right side uses |mid - h|, so the sideways offset shrinks as the index
                // grows. With mid 2: i = 2 sits 2 back and 2 right, i = 3 sits 4 back and 1 right,
                // i = 4 sits 2 back on the anchor line.
                offsetDir = -mWeakEnemiesList[i].transform.forward * (Mathf.Abs(midSquadMember - enemyIndexHead) % 2 * 2 + 2);
                offsetDir += mWeakEnemiesList[i].transform.right * Mathf.Abs(midSquadMember - enemyIndexHead);

                mWeakEnemiesList[i].transform.position = rightPosition + offsetDir;
            }
          
        }

        // Rebuilt on each setup so its length matches the current list. Example in the 0.7–0.9
        // range with 5 enemies: index 0 gets 0.8, and index 2 gets 0.8 + sin(0.4π)·0.1 ≈ 0.895.
        mWeakEnemiesRunAnimationSpeed = new float[mWeakEnemiesList.Count];

        // Number of enemies in sin(n / count * 180)
        for (int j = 0; j < mWeakEnemiesList.Count; j++ )
        {
            // Set up animation speed
            mWeakEnemiesRunAnimationSpeed[j] = GetGroupRandom(j, mWeakEnemiesList.Count, 0.7f, 0.9f);
        }
    }

    void SetupStrongEnemyActors(Vector3 lookAtDirection)
    {
        Transform anchor = thisTransform.FindChild("BaronActor");
        // Strong enemies use two fixed points four units to either side and one unit behind the
        // anchor, without spreading, so several enemies on one side share the same position.
        float anchorMagnitude = 4.0f;
        Vector3 leftAnchor = Vector3.Cross(lookAtDirection, Vector3.up) * anchorMagnitude;
        Vector3 behindTheBaron = -lookAtDirection * 1.0f;
        Vector3 leftPosition = anchor.transform.position + leftAnchor + behindTheBaron;
        Vector3 rightPosition = anchor.transform.position - leftAnchor + behindTheBaron;

        // With 2 strong enemies mid is 1: index 0 goes left and index 1 goes right. With a single
        // enemy mid is 0, so it goes right.
        int midSquadMember = (int)(mStrongEnemiesList.Count * 0.5f);

        for (int i = 0; i < mStrongEnemiesList.Count; i++)
        {
            Quaternion fromToRotation = Quaternion.FromToRotation(mStrongEnemiesList[i].transform.forward, lookAtDirection);
            mStrongEnemiesList[i].transform.Rotate(fromToRotation.eulerAngles);

            float enemyIndexHead = i - midSquadMember;

            if (enemyIndexHead < 0)    // head enemy
            {
                mStrongEnemiesList[i].transform.position = leftPosition;
            }
            else    // rear enemy
            {
                mStrongEnemiesList[i].transform.position = rightPosition;
            }
        }

        // Same group curve as the weak enemies, over 1.0–1.3; with one enemy the sine term is 0,
        // giving 1.15.
        mStrongEnemiesRunAnimationSpeed = new float[mStrongEnemiesList.Count];

        // Number of enemies in sin(n / count * 180)
        for (int j = 0; j < mStrongEnemiesList.Count; j++)
        {
            // Set up animation speed
            mStrongEnemiesRunAnimationSpeed[j] = GetGroupRandom(j, mStrongEnemiesList.Count, 1.0f, 1.3f);
        }
    }

    /// <summary>
    /// Runs on every pass of EnemiesAttack and TransitionToGameCamera. WALK is restarted whenever
    /// it is not playing, and each enemy is moved along direction every pass. Weak steps scale by
    /// the stored factor, strong steps by the WALK clip's current speed.
    /// </summary>
    void MoveEnemies(enemyController.EnemyType type, Vector3 direction)
    {
        Animation animation = null;
        string childEnemyName = null;

        if (type == enemyController.EnemyType.Weak)
        {
            for (int i = 0; i < mWeakEnemiesList.Count; i++)
            {
                // Play Animation
                childEnemyName = GetEnemyChildName(mWeakEnemiesList[i]);
                // The animated model is a child named after the enemy with its digits removed (see
                // GetEnemyChildName).
                animation = mWeakEnemiesList[i].transform.FindChild(childEnemyName).animation;

                if (!animation.IsPlaying("WALK"))
                {
                    // The speed is assigned only on a state's first pass; a WALK restart later
                    // keeps whatever speed the clip state already holds.
                    if (!mStateProcessed)
                        animation["WALK"].speed = mWeakEnemiesRunAnimationSpeed[i];

                    animation.Play("WALK");
                    mWeakEnemiesList[i].GetComponent<enemyController>().SetMovementType(enemyController.MovementType.Walk);
                }

                mWeakEnemiesList[i].GetComponent<enemyWeakAController>().Move(direction*mWeakEnemiesRunAnimationSpeed[i]);
            }
        }
        else if (type == enemyController.EnemyType.Strong)
        {
            for (int i = 0; i < mStrongEnemiesList.Count; i++)
            {
                // Play Animation
                childEnemyName = GetEnemyChildName(mStrongEnemiesList[i]);
                animation = mStrongEnemiesList[i].transform.FindChild(childEnemyName).animation;

                if (!animation.IsPlaying("WALK"))
                {
                    if (!mStateProcessed)
                        animation["WALK"].speed = mStrongEnemiesRunAnimationSpeed[i];

                    animation.Play("WALK");
                    mStrongEnemiesList[i].GetComponent<enemyStrongAController>().SetMovementType(enemyController.MovementType.Walk);
                }

                // Unlike the weak branch, this step reads the live clip speed, so any change to
                // WALK speed also changes the distance covered.
                mStrongEnemiesList[i].GetComponent<enemyStrongAController>().Move(direction*animation["WALK"].speed);
            }
        }
    }

    /// <summary>
    /// Each branch handles one state. A branch that switches state returns before the flag at the
    /// end, so the new state's entry pass happens on the next call.
    /// </summary>
    void OnUpdate()
    {
        // Move to main camera if we have one
        if (mState > CinematicState.Start && mState < CinematicState.TransitionToGameCamera)
        {
            // During the animated shots the main camera copies CameraActor's pose; from
            // TransitionToGameCamera on, the camera is blended instead.
            mMainCamera.transform.position = mCameraActorGo.transform.position;
            mMainCamera.transform.rotation = mCameraActorGo.transform.rotation;
        }

        if (mSkipCinematic && mState < CinematicState.CleanUp)
            mState = CinematicState.CleanUp;
            
        /*
         * Setup
         */
        if (mState == CinematicState.Setup)
        {
            // Setup's entry pass; the call after it only hands over to Start.
            if (!mStateProcessed)
            {
                mBaronGo.GetComponent<enemyBaronController>().EnableAI = false;

                // Queue baron spawn
                mBaronGo.SetActiveRecursively(true);

                // Earlier enemies are killed first so the lists fetched below hold only the squad
                // spawned here.
                mEnemySpawnManager.KillSpawnedEnemies();

                // Get closest spawn point
                enemySpawn closestSpawnPoint = mEnemySpawnManager.GetClosestSpawnPoint(mPlayerStartPosition);

                // Returning here skips setting mStateProcessed, so Setup retries the whole entry
                // pass on the next call.
                if (closestSpawnPoint == null)
                {
                    Debug.LogError("Closest spawn point not found!");
                    return;
                }

                // Set active spawn point
                mEnemySpawnManager.ActiveSpawnPoint = closestSpawnPoint;

                // Spawn enemies with AI disabled
                mEnemySpawnManager.SpawnEnemies();

                // Deactivate current squad
                ActivateEnemySquad(false);

                // Get all enemies spawned
                mWeakEnemiesList = mEnemySpawnManager.GetSpawnedEnemies(enemyController.EnemyType.Weak);
                // Both lists must be filled before SetupEnemyActors, which iterates them.
                mStrongEnemiesList = mEnemySpawnManager.GetSpawnedEnemies(enemyController.EnemyType.Strong);

                // Set spawned enemies at the correct place
                SetupEnemyActors();

                // Setup main camera
                ActivateCameraFollowScript(false);

                // Stop showing chapter
                ActivateChapterGUI(false);
            }
            else
            {
                // Setup lasts two calls: the entry pass, then this hand-off.
                OnMoveToNextState(CinematicState.Start);
                return;
            }
        }
            /*
         * Start
         */
        else if (mState == CinematicState.Start)
        {
            if (!mStateProcessed)
            {
                // Start camera animation
                mCameraActorGo.animation.Stop();
                // Plays for only one call: the next pass stops it, so only the clip's first frame
                // is shown.
                mCameraActorGo.animation.Play(AnimationIds.AmiraCloseUp);

                ActivateEnemySquad(false);
                // Shows the opaque overlay so the shots start hidden until FadeInScreen.
                mFadeInOutTexture.enabled = true;
            }
            else
            {
                // Stop camera animation we dont wanna show whole animation, only camera pan
                mCameraActorGo.animation.Stop();
                // Refreshes the blend target while CameraFollow is disabled.
                mCameraFollowPosition = mCameraFollow.transform.position;
                OnMoveToNextState(CinematicState.FadeInScreen);
                return;
            }
        }
        /*
         * FadeInScreen
         */
        else if (mState == CinematicState.FadeInScreen)
        {
            // Alpha rises by 0.5 per second, so the fade takes two seconds: at 1 s the overlay is
            // half transparent, and the state ends once more than 2 s have passed.
            float timeElapsed = Time.time - mStateTimeStarted;
            float alpha = timeElapsed * 0.5f;
            mFadeInOutTexture.color = new Color(0f, 0f, 0f, 1.0f - alpha);

            if (alpha > 1.0f)
            {
                mFadeInOutTexture.enabled = false;
                OnMoveToNextState(CinematicState.AmiraCloseUp);
                return;
            }
        }
        /*
         * AmiraCloseUp
         */
        else if (mState == CinematicState.AmiraCloseUp)
        {
            // The entry pass replays the shot; on later calls, a stopped clip ends the state.
            if (!mCameraActorGo.animation.IsPlaying(AnimationIds.AmiraCloseUp))
            {
                if (!mStateProcessed)
                    mCameraActorGo.animation.Play(AnimationIds.AmiraCloseUp);
                else
                {
                    OnMoveToNextState(CinematicState.CameraPanOverEnemies);
                    return;
                }
            }
        }
        /*
         * CameraPanOverEnemies
         */
        else if (mState == CinematicState.CameraPanOverEnemies)
        {
            // Start camera animation
            if (!mCameraActorGo.animation.IsPlaying(AnimationIds.PanOverEnemies))
            {
                if (!mStateProcessed)
                    mCameraActorGo.animation.CrossFade(AnimationIds.PanOverEnemies);
                else
                {
                    OnMoveToNextState(CinematicState.EnemiesCloseUp);
                    return;
                }
            }

            // Taunts start once less than 0.3 s of the pan clip's length remains, counted from
            // state entry, and are retriggered on each pass after that.
            if (mCameraActorGo.animation[AnimationIds.PanOverEnemies].length - (Time.time - mStateTimeStarted) < 0.3f)
            {
                PlayBaronTauntAnimation();
                PlayEnemiesTauntAnimation();
            }
        }
        /*
         * EnemiesCloseUp
         */
        else if (mState == CinematicState.EnemiesCloseUp)
        {
            // Keeps the close-up running for the whole state; both taunt routines run on every
            // pass and restart only the clips that have stopped.
            if (!mCameraActorGo.animation.IsPlaying(AnimationIds.EnemiesCloseUp))
                mCameraActorGo.animation.CrossFade(AnimationIds.EnemiesCloseUp);

            PlayBaronTauntAnimation();
            PlayEnemiesTauntAnimation();

            // Leaves after 7 seconds regardless of the camera clip.
            if (Time.time - mStateTimeStarted > mEnemyCloseUpTimeDuration)
            {
                OnMoveToNextState(CinematicState.BaronSignalsToAttack);
                return;
            }
        }
        /*
         * BaronSignalsToAttack
         */
        else if (mState == CinematicState.BaronSignalsToAttack)
        {
            // The baron's animated child has exactly the baron object's name, unlike enemy
            // children, whose digits are stripped.
            string childBaronName = mBaronGo.name;
            Animation animation = mBaronGo.transform.FindChild(childBaronName).animation;

            // Play Animation
            if (!animation.IsPlaying("ATTACK_POWER"))
            {
                if (!mStateProcessed)
                    animation.CrossFade("ATTACK_POWER");
            }
            else
            {
                // The state ends only while ATTACK_POWER is playing and more than 2.15 s have
                // passed since entry.
                if (Time.time - mStateTimeStarted > mBaronSignalsToAttackTimeDuration)
                {
                    OnMoveToNextState(CinematicState.EnemiesAttack);
                    return;
                }
            }
        }
        /*
         * EnemiesAttack
         */
        else if (mState == CinematicState.EnemiesAttack)
        {
            // Start camera animation
            if (!mCameraActorGo.animation.IsPlaying(AnimationIds.EnemiesAttack))
            {
                // Same pattern as the pan: cross-fade on entry, then leave once the clip stops.
                if (!mStateProcessed)
                    mCameraActorGo.animation.CrossFade(AnimationIds.EnemiesAttack);
                else
                {
                    OnMoveToNextState(CinematicState.TransitionToGameCamera);
                    return;
                }
            }

            // The enemies walk toward the player while the attack shot plays.
            MoveEnemies(enemyController.EnemyType.Weak, mEnemiesLookAtDirection);
            MoveEnemies(enemyController.EnemyType.Strong, mEnemiesLookAtDirection);
        }
        else if (mState == CinematicState.TransitionToGameCamera)
        {
            // Captures CameraFollow's pose on entry, with the script disabled, so the target stays
            // fixed during the blend.
            if (!mStateProcessed)
            {
                mCameraFollowPosition = mCameraFollow.transform.position;
                mCameraFollowRotation = mCameraFollow.transform.rotation;
                ActivateCameraFollowScript(false);
            }

            MoveEnemies(enemyController.EnemyType.Weak, mEnemiesLookAtDirection);
            MoveEnemies(enemyController.EnemyType.Strong, mEnemiesLookAtDirection);

            // Transition to game camera
            float alpha = Mathf.Sin(Mathf.Min(Time.time - mStateTimeStarted, Mathf.PI * 0.5f));
            // alpha = sin(min(t, π/2)) eases from 0 to 1 over about 1.57 s (t = 0.5 gives ≈ 0.48)
            // and then stays at 1. The start pose is CameraActor's current pose, read on every
            // call.
            mMainCamera.transform.position = Vector3.Slerp(mCameraActorGo.transform.position, mCameraFollowPosition, alpha);
            mMainCamera.transform.rotation = Quaternion.Slerp(mCameraActorGo.transform.rotation, mCameraFollowRotation, alpha);

            // Ends once the camera is within 0.01 units and 0.01 degrees of the captured follow
            // pose.
            if (Vector3.Distance(mMainCamera.transform.position, mCameraFollowPosition) <= 0.01f &&
                Quaternion.Angle(mMainCamera.transform.rotation, mCameraFollowRotation) <= 0.01f)
            {
                OnMoveToNextState(CinematicState.CleanUp);
                return;
            }
        }
        else if (mState == CinematicState.CleanUp)
        {
            // CleanUp runs in a single pass; it does not return, so End is entered with
            // mStateProcessed already true.
            if (DebugOptions.ShowEnemyPositions)
                DisplayEnemyPositions();

            // Move enemy squad at player's location
            MoveEnemySquadToPlayer();

            // The squad is warped before its controller is re-enabled, so it resumes from the
            // player start.
            ActivateEnemySquad(true);
            ActivateChapterGUI(true);
            ActivateCameraFollowScript(true);

            // Remove baron object
            mBaronGo.SetActiveRecursively(false);
            mFadeInOutTexture.enabled = false;

            // Move to next state
            OnMoveToNextState(CinematicState.End);
        }

        // Reached only by branches that did not switch state and return.
        mStateProcessed = true;
    }

    void DisplayEnemyPositions()
    {
        for (int i = 0; i < mWeakEnemiesList.Count; i++)
        {
            Transform weakEnemy = mWeakEnemiesList[i].transform;
            Debug.Log(weakEnemy.name + " - " + "Position: " + weakEnemy.position.ToString());
        }

        for (int j = 0; j < mStrongEnemiesList.Count; j++)
        {
            Transform strongEnemy = mStrongEnemiesList[j].transform;
            Debug.Log(strongEnemy.name + " - " + "Position: " + strongEnemy.position.ToString());
        }
    }

    /// <summary>
    /// Alternates AGRO_IDLE and TAUNT and starts a clip only when neither is playing; WrapMode.Once
    /// lets each clip end on its own, so repeated calls give AGRO_IDLE, TAUNT, AGRO_IDLE and so on.
    /// </summary>
    void PlayBaronTauntAnimation()
    {
        string childBaronName = mBaronGo.name;
        Animation animation = mBaronGo.transform.FindChild(childBaronName).animation;

        if (!animation.IsPlaying("TAUNT") && !animation.IsPlaying("AGRO_IDLE"))
        {
            if (mPlayBaronTauntAnimation)
            {
                animation.wrapMode = WrapMode.Once;
                animation.CrossFade("TAUNT");
                mPlayBaronTauntAnimation = false;
            }
            else
            {
                animation.wrapMode = WrapMode.Once;
                animation.CrossFade("AGRO_IDLE");
                mPlayBaronTauntAnimation = true;
            }
        }
    }

    /// <summary>
    /// For each enemy, TAUNT is restarted whenever it has stopped, at a group-curve speed between
    /// 0.5 and 1.5. For the first four weak enemies, scheduled voice lines play while TAUNT runs.
    /// </summary>
    void PlayEnemiesTauntAnimation()
    {
        Animation animation = null;
        string childEnemyName = null;

        // Weak Enemies
        for (int i = 0; i < mWeakEnemiesList.Count; i++)
        {
            childEnemyName = GetEnemyChildName(mWeakEnemiesList[i]);
            animation = mWeakEnemiesList[i].transform.FindChild(childEnemyName).animation;

            if (!animation.IsPlaying("TAUNT"))
            {
                animation.CrossFade("TAUNT");
                animation["TAUNT"].speed = GetGroupRandom(i, mWeakEnemiesList.Count, 0.5f, 1.5f);

                // First voice time is the elapsed state time plus index plus taunt speed; for
                // example, index 2 at speed 1.4 becomes due 3.4 s after this point.
                if (i < mWeakEnemiesSoundPlaybackStartTime.Length)
                    mWeakEnemiesSoundPlaybackStartTime[i] = Time.time - mStateTimeStarted + (i + animation["TAUNT"].speed);
            }
            else
            {
                if (i < mWeakEnemiesSoundPlaybackStartTime.Length)
                {
                    AudioSource currentSource = mWeakEnemiesList[i].GetComponent<AudioSource>();

                    if (!currentSource.isPlaying && Time.time - mStateTimeStarted > mWeakEnemiesSoundPlaybackStartTime[i])
                    {
                        mWeakEnemiesSoundPlaybackStartTime[i] = Time.time - mStateTimeStarted + GetGroupRandom(i, mWeakEnemiesList.Count, 1.0f, 1.7f);
                        string soundEffectName = null;

                        // The first three slots use the Attack entry matching their index; the
                        // last slot uses the first Taunt entry.
                        if (i < mWeakEnemiesSoundPlaybackStartTime.Length - 1)
                        {
                            soundEffectName = enemyWeakAController.SoundEffectBags.Attack[i];
                        }
                        else
                        {
                            soundEffectName = enemyWeakAController.SoundEffectBags.Taunt[0];
                        }

                        // The AudioManager indexer result is cast to AudioClip, giving null if it
                        // holds anything else.
                        currentSource.clip = mWeakEnemiesList[i].GetComponent<AudioManager>()[soundEffectName] as AudioClip;
                        currentSource.Play();
                    }
                }
            }
        }

        // Strong Enemy
        for (int i = 0; i < mStrongEnemiesList.Count; i++)
        {
            childEnemyName = GetEnemyChildName(mStrongEnemiesList[i]);
            animation = mStrongEnemiesList[i].transform.FindChild(childEnemyName).animation;

            if (!animation.IsPlaying("TAUNT"))
            {
                animation.CrossFade("TAUNT");
                animation["TAUNT"].speed = GetGroupRandom(i, mStrongEnemiesList.Count, 0.5f, 1.5f);

                // Only the first strong enemy plays the taunt sound, as a one-shot each time its
                // TAUNT restarts.
                if (i < 1)
                    mStrongEnemiesList[i].GetComponent<AudioManager>().PlayOneShot(enemyStrongAController.SoundEffectBags.Taunt[0]);
            }
        }
    }

    /// <summary>
    /// Strips every digit from the enemy's name to get its model child's name, e.g. "EnemyA3" gives
    /// "EnemyA"; a null enemy gives an empty string.
    /// </summary>
    string GetEnemyChildName(enemyController enemy)
    {
        string enemyChildName = string.Empty;

        if (enemy != null)
        {
            string enemyName = enemy.name;
            enemyChildName = Regex.Replace(enemyName, @"\d", string.Empty);
        }

        return enemyChildName;
    }

    // State
    public void OnMoveToNextState(CinematicState state)
    {
        // Only forward moves are accepted: a request for the current or an earlier state is
        // ignored, so no state is re-entered without Reset; NumStates is ignored as well.
        if (state <= mState)
            return;

        if (state != CinematicState.NumStates)
        {
            mState = state;
            mStateProcessed = false;
            // Every OnUpdate timer counts from this moment.
            mStateTimeStarted = Time.time;
        }
    }

    // Calculate random number based on group min-max range, centering around an
    // axis that is sin(pi * n / count), n being the current index 
    public float GetGroupRandom(int index, int groupCount, float min, float max)
    {
        // The result is deterministic: the range midpoint plus sin(π·index/count) times half the
        // range, never below the midpoint for indices 0 to count-1. Example: min 0.5, max 1.5 and
        // 4 members give 1.0, ≈1.354, 1.5 and ≈1.354.
        float range = max - min;
        float rangeHalf = range * 0.5f;
        float axis = min + rangeHalf;
        float value = axis + Mathf.Sin(((index) / (float)(groupCount)) * Mathf.PI) * rangeHalf;
        return value;
    }
}
