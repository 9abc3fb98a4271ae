/*
 * Defines data classes for weapon and armor stats, chapters, unlockable items, enemies, the dragon
 * mini-game, gamepad and level caps, plus a replay recorder and a replay player. Unlock items find
 * a weapon or armor stat in GameSettings by name and read or change its per-save-slot lock flag.
 * The recorder captures the random seed and start time, then maps each Time.time to a frame at
 * mInputFps and pads its input, player and enemy lists together so that frame indices stay aligned
 * before each write. SaveReplayToFile writes those lists as one value per line. The player
 * restores the seed, finds enemies by their recorded names, takes transform control of the
 * characters, and applies the stored state of the frame just before the current one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

///////////////////////////////////////////////////////////////////////////////
///
///     Helper Classes, Structs, And Enums
///
///////////////////////////////////////////////////////////////////////////////

public class WeaponStat
{
    public string mName;
    public string mGUIName;
    public string mAssetName;
    public float mBaseDamage;
    public float mCritChance;
    /// <summary>
    /// One lock flag per save slot, indexed by slotID. The size comes from Onslaught.Instance,
    /// which must exist when a stat object is created.
    /// </summary>
    public bool[] mbLocked = new bool[ Onslaught.Instance.PersistentData.kNumSlots];
}

public class ArmorStat
{
    public string mName;    
    public string mGUIName;
    public string mAssetName;
    public float mEvasion;
    public float mDefense;
    public bool[] mbLocked = new bool[ Onslaught.Instance.PersistentData.kNumSlots];
}

public class ChapterInfo
{
    public string mName;    // NOTE: Assuming this will be a unique identifier.  Simplest to use for now.
    public int mLevelMax;
    public int mNumRegions;
    public string mSpecial;
    public string mCrest;
	public bool mbAvailable;
}

public class UnlockItemInfo
{
    public enum eType
    {
        kInvalid = 0,

        kWeapon,
        kArmor
    }

    public string mName;
    public int mUnlockExp;
    public eType mType;
    public bool mUnlockOnBossDeath;

    /// <summary>
    /// Searches the stats of the item's type linearly by name and returns the opposite of the lock
    /// flag for the first match. An empty name, an unsupported type or no match logs a warning and
    /// returns false. slotID must be below kNumSlots.
    /// </summary>
    public bool IsItemUnlocked(int slotID)
    {
        if (mName != null && mName != string.Empty)
        { 
		 	switch (mType)
		    {
		        case eType.kWeapon:
				{
				    for (int wx = 0; wx < Onslaught.Instance.GameSettings.WeaponStatCount; ++wx)
				    {
				        WeaponStat pStat = Onslaught.Instance.GameSettings.GetWeaponStat(wx);
				        if (mName == pStat.mName)
				        {
				            return !(pStat.mbLocked[slotID]);
				        }
				    }
				    break;				
				}
				
		        case eType.kArmor:
				{
				    for (int ax = 0; ax < Onslaught.Instance.GameSettings.ArmorStatCount; ++ax)
				    {
				        ArmorStat pStat = Onslaught.Instance.GameSettings.GetArmorStat(ax);
				        if (mName == pStat.mName)
				        {
				            return !(pStat.mbLocked[slotID]);
				        }
				    }
				    break;				
				}

		        default:
				    Debug.LogWarning("IsItemUnlocked: Unsupported item type " + mType);
				    break;
				    
		    }
		}
		 	
		Debug.LogWarning("IsItemUnlocked: " + mName + " not found!");
		return false;
    }

    /// <summary>
    /// Clears the lock flag of the first stat with a matching name and stops there, warning if it
    /// was already clear. If no stat matches, a not-found warning is logged.
    /// </summary>
    public void Unlock(int slotID)
    {
        if (mName != null && mName != string.Empty)
        { 
			switch (mType)
		    {
		        case eType.kWeapon:
				{
				    for (int wx = 0; wx < Onslaught.Instance.GameSettings.WeaponStatCount; ++wx)
				    {
				        WeaponStat pStat = Onslaught.Instance.GameSettings.GetWeaponStat(wx);
				        if (mName == pStat.mName)
				        {
				            if (pStat.mbLocked[slotID])
				            {
				                pStat.mbLocked[slotID] = false;
				            }
				            else
				            {
				                Debug.LogWarning("UnlockItem: Item " + mName + " was already unlocked!");
				            }
				            return;
				        }
				    }				
				    break;
				}
				
		        case eType.kArmor:
				{
				    for (int ax = 0; ax < Onslaught.Instance.GameSettings.ArmorStatCount; ++ax)
				    {
				        ArmorStat pStat = Onslaught.Instance.GameSettings.GetArmorStat(ax);
				        if (mName == pStat.mName)
				        {
				            if (pStat.mbLocked[slotID])
				            {
				                pStat.mbLocked[slotID] = false;
				            }
				            else
				            {
				                Debug.LogWarning("UnlockItem: Item " + mName + " was already unlocked!");
				            }
				            return;
				        }
				    }
				    break;				
				}
		        
		        default:
				    Debug.LogWarning("UnlockItem: Unsupported item type " + mType);
				    break;
				    
		    }
		}
		
		Debug.LogWarning("UnlockItem: " + mName + " not found!");
    }

    /// <summary>
    /// Mirror of Unlock. It sets the flag on the first matching stat and warns if it was already
    /// set.
    /// </summary>
    public void Lock(int slotID)
    {
        if (mName != null && mName != string.Empty)
        { 
			switch (mType)
		    {
		        case eType.kWeapon:
				{
				    for (int wx = 0; wx < Onslaught.Instance.GameSettings.WeaponStatCount; ++wx)
				    {
				        WeaponStat pStat = Onslaught.Instance.GameSettings.GetWeaponStat(wx);
				        if (mName == pStat.mName)
				        {
				            if (!pStat.mbLocked[slotID])
				            {
				                pStat.mbLocked[slotID] = true;
				            }
				            else
				            {
				                Debug.LogWarning("LockItem: Item " + mName + " was already locked!");
				            }
				            return;
				        }
				    }
				    break;
				}
				
		        case eType.kArmor:
				{
				    for (int ax = 0; ax < Onslaught.Instance.GameSettings.ArmorStatCount; ++ax)
				    {
				        ArmorStat pStat = Onslaught.Instance.GameSettings.GetArmorStat(ax);
				        if (mName == pStat.mName)
				        {
				            if (!pStat.mbLocked[slotID])
				            {
				                pStat.mbLocked[slotID] = true;
				            }
				            else
				            {
				                Debug.LogWarning("LockItem: Item " + mName + " was already locked!");
				            }
				            return;
				        }
				    }
				    break;
				}

		        default:
				    Debug.LogWarning("IsItemUnlocked: Unsupported item type " + mType);
				    break;
				    
		    }
		}
		 	
		Debug.LogWarning("IsItemUnlocked: " + mName + " not found!");
    }
}

public class EnemyInfo
{
    public enemyController.EnemyType mType; 
    public float mExperience;
}

public class DragonMiniGameInfo
{
    public int mNumScreenRows;
    public int mNumScreenCols;

    public float mEnemySpawnRate;

    public float mDragonDelay;
    public float mDragonBurst;
    public float mDragonMaxLevel;
    public float mDragonOverheat;
    public float mDragonFlameTimeInc;

    public float mFireballSpeed;
    public float mFireballDestructTime;
    public float mFireballDamage;

    public float mDudSpeed;
    public float mDudDestructTime;

    public float mSplashDestructTime;

    public int mEnemyKillsToProgress;

    public float mCrosshairSpeed;
    public float mCrosshairOffset;
    public int mCrosshairRow;
    public int mCrosshairCol;
}

public class GamePadInfo
{
    public bool mDefaultOn;
}

public class LevelMaxInfo
{
    public int mLevelMax;
}

public class GameReplayRecorder
{
    /// <summary>
    /// The Name is the value written to the file, and GameReplayPlayer later uses it with
    /// GameObject.Find to match enemies.
    /// </summary>
    private class EnemyRecord
    {
        public enemyController Controller;
        public string Name;
        public List<GameReplayEnemyState> States = new List<GameReplayEnemyState>();
    }

    private bool mActive = false;
    private int mRandomSeed;
    private float mStartTime;
    /// <summary>
    /// -1 means no frame has been written yet. ResizeFrames pads up to each new frame index from
    /// this value.
    /// </summary>
    private int mLastFrame = -1;
    private int mInputFps = 30;
    private GameObject mPlayer;
    private amiraController mPlayerController;
    private List<GameReplayInput> mInputs = new List<GameReplayInput>();
    private List<GameReplayPlayerState> mPlayerStates = new List<GameReplayPlayerState>();
    private List<EnemyRecord> mEnemies = new List<EnemyRecord>();

    public bool Active
    {
        get { return mActive; }
    }

    public int InputFps
    {
        get { return mInputFps; }
    }

    public void Start()
    {
        // Reset leaves the recorder inactive, so activation must come after it.
        Reset();
        mActive = true;
    }

    public void Stop()
    {
        mActive = false;
    }

    public void Reset()
    {
        mActive = false;
        // The seed is saved so that playback can restore Unity's random sequence from the same
        // point.
        mRandomSeed = Random.seed;
        mStartTime = Time.time;
        mLastFrame = -1;
        mPlayer = GameObject.FindGameObjectWithTag("Player");
        mPlayerController = null;
        mInputs = new List<GameReplayInput>();
        mPlayerStates = new List<GameReplayPlayerState>();
        mEnemies = new List<EnemyRecord>();
        if (mPlayer != null)
        {
            mPlayerController = mPlayer.GetComponent<amiraController>();
        }
        // Only enemies already spawned at Reset are tracked. Enemies spawned later are not
        // recorded.
        InitEnemies();
    }

    public void AddInput( GameReplayInput input )
    {
        if (mActive)
        {
            int frame = GetRecordFrame();
            ResizeFrames( frame );
            // Several calls in the same frame write to one entry: the latest touch value replaces
            // the earlier one, and each input's buttons are passed to AddPressedButtons on that
            // entry.
            mInputs[frame].MoveGuiTouch = input.MoveGuiTouch;
            mInputs[frame].AddPressedButtons( input );
            mLastFrame = frame;
        }
    }

    public void RecordCharacterStates()
    {
        RecordPlayerState();
        RecordEnemyStates();
    }

    public void SaveReplayToFile( string filename )
    {
        // The file is placed in the user's application-data folder and is overwritten if it
        // already exists.
        string folder = System.Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData );
        string path = folder + "/" + filename;
        using ( StreamWriter writer = File.CreateText( path ) )
        {
            // Header of seed, fps, frame count and enemy count, then one name per enemy, then for
            // each frame the input, the player state and each enemy's state in list order.
            WriteToFile( writer, mRandomSeed );
            WriteToFile( writer, mInputFps );
            // The input count is used for all three lists because ResizeFrames adds the same
            // number of frames to the inputs, the player states and every enemy's state list.
            int numFrames = mInputs.Count;
            WriteToFile( writer, numFrames );
            int numEnemies = mEnemies.Count;
            WriteToFile( writer, numEnemies );

            // Write out list of enemies.
            foreach (EnemyRecord enemy in mEnemies)
            {
                WriteToFile( writer, enemy );
            }

            // Write out input and state frames.
            for (int i = 0; i < numFrames; ++i)
            {
                WriteToFile( writer, mInputs[i] );
                WriteToFile( writer, mPlayerStates[i] );
                foreach (EnemyRecord enemy in mEnemies)
                {
                    WriteToFile( writer, enemy.States[i] );
                }
            }

            writer.Close();
            Debug.Log( "Replay Saved: " + path );
        }
    }

    private void InitEnemies()
    {
        mEnemies = new List<EnemyRecord>();
        GameObject go = GameObject.FindWithTag( "Enemy Spawn Manager" );
        if (go != null)
        {
            enemySpawnManager spawnManager = go.GetComponent<enemySpawnManager>();
            if (spawnManager != null)
            {
                List<enemyController> controllers = new List<enemyController>();
                // This order (Weak, Strong, Commander) fixes each enemy's position in the file,
                // which playback relies on to pair names with states.
                AddEnemyControllersToList( controllers, spawnManager, enemyController.EnemyType.Weak );
                AddEnemyControllersToList( controllers, spawnManager, enemyController.EnemyType.Strong );
                AddEnemyControllersToList( controllers, spawnManager, enemyController.EnemyType.Commander );
                foreach (enemyController controller in controllers)
                {
                    EnemyRecord record = new EnemyRecord();
                    record.Controller = controller;
                    record.Name = controller.gameObject.name;
                    mEnemies.Add( record );
                }
            }
        }
    }

    private void AddEnemyControllersToList(
        List<enemyController> controllers,
        enemySpawnManager spawnManager,
        enemyController.EnemyType type )
    {
        List <enemyController> enemies = spawnManager.GetSpawnedEnemies( type );
        for (int i = 0; i < enemies.Count; ++i)
        {
            enemyController controller = enemies[i];
            if (controller != null)
            {
                controllers.Add( controller );
            }
        }
    }

    private void RecordPlayerState()
    {
        if (mActive)
        {
            int frame = GetRecordFrame();
            ResizeFrames( frame );
            GameReplayPlayerState state = GetPlayerState();
            mPlayerStates[frame] = state;
            mLastFrame = frame;
        }
    }

    private void RecordEnemyStates()
    {
        if (mActive)
        {
            int frame = GetRecordFrame();
            ResizeFrames( frame );
            foreach (EnemyRecord enemy in mEnemies)
            {
                GameReplayEnemyState state = GetEnemyState( enemy.Controller );
                enemy.States[frame] = state;
            }
            mLastFrame = frame;
        }
    }

    private GameReplayPlayerState GetPlayerState()
    {
        GameReplayPlayerState state = new GameReplayPlayerState();
        if (mPlayer != null)
        {
            if (mPlayerController != null)
            {
                state.Health = mPlayerController.Health;
                state.Mana = mPlayerController.Mana;
            }
            ActionManager actionManager = (mPlayerController != null) ? mPlayerController.ActionManager : null;
            if (actionManager != null)
            {
                state.AiStateId = actionManager.CurrentActionId;
            }
            state.Position = mPlayer.transform.position;
            state.Rotation = mPlayer.transform.rotation;
        }
        return state;
    }

    private GameReplayEnemyState GetEnemyState( enemyController controller )
    {
        GameReplayEnemyState state = new GameReplayEnemyState();
        if (controller != null)
        {
            state.Health = controller.Health;
            state.Position = controller.transform.position;
            state.Rotation = controller.transform.rotation;
        }
        return state;
    }

    private int GetRecordFrame()
    {
        float now = Time.time;
        float timeElapsed = now - mStartTime;
        // Example: started at 10.0 s, now 10.5 s, at 30 fps gives floor(15.0) = frame 15.
        int recordFrame = Mathf.FloorToInt( timeElapsed * mInputFps );
        return recordFrame;
    }

    private void ResizeFrames( int recordFrame )
    {
        // Lists only grow. With last frame 3 and record frame 7, four entries are added (indices 4
        // to 7), and a repeat call for frame 7 adds none.
        if (recordFrame > mLastFrame)
        {
            int numNewFrames = recordFrame - mLastFrame;
            AddInputFrames( numNewFrames );
            AddPlayerStateFrames( numNewFrames );
            AddEnemyFrames( numNewFrames );
        }
    }

    private void AddInputFrames( int numNewFrames )
    {
        // Padded frames carry over the last touch value, but button state starts fresh in each new
        // frame.
        GameReplayInput lastInput = new GameReplayInput();
        if (mLastFrame >= 0)
        {
            lastInput = mInputs[mLastFrame];
        }
        for (int i = 0; i < numNewFrames; ++i)
        {
            GameReplayInput input = new GameReplayInput();
            input.MoveGuiTouch = lastInput.MoveGuiTouch;
            mInputs.Add( input );
        }
    }

    private void AddPlayerStateFrames( int numNewFrames )
    {
        GameReplayPlayerState lastState = new GameReplayPlayerState();
        if (mLastFrame >= 0)
        {
            lastState = mPlayerStates[mLastFrame];
        }
        for (int i = 0; i < numNewFrames; ++i)
        {
            // Each padded frame gets its own object from CreateCopy instead of sharing lastState,
            // so a later write to one frame leaves the others unchanged.
            GameReplayPlayerState state = lastState.CreateCopy();
            mPlayerStates.Add( state );
        }
    }

    private void AddEnemyFrames( int numNewFrames )
    {
        foreach (EnemyRecord enemy in mEnemies)
        {
            GameReplayEnemyState lastState = new GameReplayEnemyState();
            if (mLastFrame >= 0)
            {
                lastState = enemy.States[mLastFrame];
            }
            for (int i = 0; i < numNewFrames; ++i)
            {
                GameReplayEnemyState state = lastState.CreateCopy();
                enemy.States.Add( state );
            }
        }
    }

    private void WriteToFile( StreamWriter writer, string value )
    {
        writer.WriteLine( value );
    }

    private void WriteToFile( StreamWriter writer, bool value )
    {
        string valueString = value.ToString();
        writer.WriteLine( valueString );
    }

    private void WriteToFile( StreamWriter writer, float value )
    {
        string valueString = value.ToString();
        writer.WriteLine( valueString );
    }

    private void WriteToFile( StreamWriter writer, int value )
    {
        string valueString = value.ToString();
        writer.WriteLine( valueString );
    }

    private void WriteToFile( StreamWriter writer, Vector2 value )
    {
        string valueString = value.x.ToString() + " " +
                             value.y.ToString();
        writer.WriteLine( valueString );
    }

    private void WriteToFile( StreamWriter writer, Vector3 value )
    {
        string valueString = value.x.ToString() + " " +
                             value.y.ToString() + " " +
                             value.z.ToString();
        writer.WriteLine( valueString );
    }

    private void WriteToFile( StreamWriter writer, Quaternion value )
    {
        string valueString = value.x.ToString() + " " +
                             value.y.ToString() + " " +
                             value.z.ToString() + " " +
                             value.w.ToString();
        writer.WriteLine( valueString );
    }

    private void WriteToFile( StreamWriter writer, GameReplayInput value )
    {
        WriteToFile( writer, value.MoveGuiTouch );
        WriteToFile( writer, value.AttackHold );
        WriteToFile( writer, value.StrongAttackHold );
        WriteToFile( writer, value.MoveHold );
        // No count precedes these values, so the number of lines per input depends on the length
        // of SpecialHold.
        for (int i = 0; i < value.SpecialHold.Length; ++i)
        {
            WriteToFile( writer, value.SpecialHold[i] );
        }
    }

    private void WriteToFile( StreamWriter writer, GameReplayPlayerState value )
    {
        WriteToFile( writer, value.Health );
        WriteToFile( writer, value.Mana );
        WriteToFile( writer, value.AiStateId );
        WriteToFile( writer, value.Position );
        WriteToFile( writer, value.Rotation );
    }

    private void WriteToFile( StreamWriter writer, EnemyRecord value )
    {
        WriteToFile( writer, value.Name );
    }

    /// <summary>
    /// Lines are written in the order health, AI state, position, rotation.
    /// </summary>
    private void WriteToFile( StreamWriter writer, GameReplayEnemyState value )
    {
        WriteToFile( writer, value.Health );
        WriteToFile( writer, value.AiStateId );
        WriteToFile( writer, value.Position );
        WriteToFile( writer, value.Rotation );
    }
}

public class GameReplayPlayer
{
    private bool mActive = false;
    private float mStartTime;
    private GameReplay mReplay = null;
    private amiraController mPlayerController = null;
    private List<enemyController> mEnemyControllers = new List<enemyController>();

    public bool Active
    {
        get { return mActive; }
    }

    public int InputFps
    {
        get
        {
            // Falls back to 30 fps when no replay has been set.
            return ( mReplay != null ) ? mReplay.InputFps : 30;
        }
    }

    public bool IsFinished
    {
        get
        {
            // The replay counts as finished when it is inactive, or when elapsed time maps to a
            // frame at or beyond the recorded count.
            bool isFinished = !mActive;
            if (mActive && (mReplay != null))
            {
                int frame = GetUnclampedReplayFrame();
                if (frame >= mReplay.NumFrames)
                {
                    isFinished = true;
                }
            }
            return isFinished;
        }
    }

    public void SetReplay( GameReplay replay )
    {
        mReplay = replay;
        // Names are resolved again here and in Reset, so objects created after SetReplay are
        // picked up when Start is called.
        InitEnemies();
    }

    public void Start()
    {
        Reset();
        // Reset releases control first, and control is then taken over the freshly found
        // characters.
        AquireCharacterTransformControl();
        mActive = true;
    }

    public void Stop()
    {
        ReleaseCharacterTransformControl();
        mActive = false;
    }

    public void Reset()
    {
        mActive = false;
        mStartTime = Time.time;
        if (mReplay != null)
        {
            // Restoring the seed lets random rolls during playback follow the recorded sequence.
            Random.seed = mReplay.RandomSeed;
        }
        GameObject player = GameObject.FindGameObjectWithTag( "Player" );
        if (player != null)
        {
            mPlayerController = player.GetComponent<amiraController>();
        }
        else
        {
            mPlayerController = null;
        }
        InitEnemies();
        ReleaseCharacterTransformControl();
    }

    public GameReplayInput GetInput()
    {
        GameReplayInput input = new GameReplayInput();
        if (mActive && (mReplay != null))
        {
            int frame = GetCurrentReplayFrame();
            // The stored input object for the clamped current frame is returned directly. When
            // playback is inactive, an empty input is returned.
            input = mReplay.Inputs[frame];
        }
        return input;
    }

    public void UpdateCharacters()
    {
        UpdatePlayer();
        UpdateEnemies();
    }

    private void InitEnemies()
    {
        mEnemyControllers = new List<enemyController>();
        if (mReplay != null)
        {
            foreach (GameReplayEnemy enemy in mReplay.Enemies)
            {
                enemyController controller = null;
                // Each recorded enemy adds exactly one entry, null if no object has that name, so
                // indices match mReplay.Enemies.
                GameObject go = GameObject.Find( enemy.Name );
                if (go != null)
                {
                    controller = go.GetComponent<enemyController>();
                }
                mEnemyControllers.Add( controller );
            }
        }
    }

    private void AquireCharacterTransformControl()
    {
        if (mPlayerController != null)
        {
            mPlayerController.TransformedExternally = true;
        }
        foreach (enemyController enemy in mEnemyControllers)
        {
            if (enemy != null)
            {
                enemy.TransformedExternally = true;
            }
        }
    }

    private void ReleaseCharacterTransformControl()
    {
        if (mPlayerController != null)
        {
            mPlayerController.TransformedExternally = false;
        }
        foreach (enemyController enemy in mEnemyControllers)
        {
            if (enemy != null)
            {
                enemy.TransformedExternally = false;
            }
        }
    }

    private void UpdatePlayer()
    {
        if (mReplay != null)
        {
            // States are applied from the frame before the current one, clamped to 0. At 30 fps
            // and 0.5 s elapsed, the current frame is 15 and state 14 is applied.
            int frame = GetPreviousReplayFrame();
            if (mPlayerController != null)
            {
                GameReplayPlayerState state = mReplay.PlayerStates[frame];
                Transform transform = mPlayerController.transform;
                mPlayerController.Health = state.Health;
                // Mana is only raised to the recorded value and is never lowered here.
                if (state.Mana > mPlayerController.Mana)
                {
                    mPlayerController.Mana = state.Mana;
                }
                ActionManager actionManager = mPlayerController.ActionManager;
                // An action runs only when the recorded action differs from the current one. The
                // special ability goes through SpecialAbilityMessage with kBladeStorm instead of
                // Execute.
                if (actionManager != null && state.AiStateId != actionManager.CurrentActionId)
                {
                    if (state.AiStateId == ActionManager.ActionIds.SpecialAbility)
                    {
                        mPlayerController.SpecialAbilityMessage( amiraController.eSpecialAbilityType.kBladeStorm );
                    }
                    else
                    {
                        actionManager.Execute( state.AiStateId );
                    }
                }
                transform.position = state.Position;
                transform.rotation = state.Rotation;
            }
        }
    }

    private void UpdateEnemies()
    {
        if (mReplay != null)
        {
            int frame = GetPreviousReplayFrame();

            int numEnemies = mReplay.NumEnemies;
            for (int i = 0; i < numEnemies; ++i)
            {
                // mEnemyControllers is indexed in step with mReplay.Enemies. Entries for enemies
                // that were not found are skipped.
                enemyController controller = mEnemyControllers[i];
                if (controller != null)
                {
                    GameReplayEnemy enemy = mReplay.Enemies[i];
                    GameReplayEnemyState state = enemy.States[frame];
                    Transform transform = controller.transform;
                    controller.Health = state.Health;
                    transform.position = state.Position;
                    transform.rotation = state.Rotation;
                }
            }
        }
    }

    private int GetPreviousReplayFrame()
    {
        int frame = GetCurrentReplayFrame();
        frame--;
        if (frame < 0)
        {
            frame = 0;
        }
        return frame;
    }

    /// <summary>
    /// Clamps into the recorded range. With 100 frames, an unclamped 120 becomes 99 and a negative
    /// value becomes 0.
    /// </summary>
    private int GetCurrentReplayFrame()
    {
        int frame = GetUnclampedReplayFrame();
        if (frame < 0)
        {
            frame = 0;
        }
        int numFrames = mReplay.NumFrames;
        if (frame >= numFrames)
        {
            frame = numFrames - 1;
        }
        return frame;
    }

    private int GetUnclampedReplayFrame()
    {
        float now = Time.time;
        float timeElapsed = now - mStartTime;
        // mReplay must be set. IsFinished checks this before calling.
        int frame = Mathf.FloorToInt( timeElapsed * mReplay.InputFps );
        return frame;
    }
}
