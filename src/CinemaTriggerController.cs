using UnityEngine;

/// <summary>
/// This class allows a user to trigger a cinema.
/// </summary>
public class CinemaTriggerController : MonoBehaviour, IMustReset, ICheckPointSupport {

    // Public Member Data
    public CinemaController mCinematic = null;
    public bool mTriggerOnAllWeakEnemiesDead = false;
    public bool mTriggerOnAllStrongEnemiesDead = false;
    public bool mTriggerOnAllCommandersEnemiesDead = false;
    public bool mTriggerOnAllEnemiesDead = false;

    public enemySpawn mSpawnArea = null;

    //Save/Load
    struct CheckPointData
    {
        public bool mTriggered;
        public bool mSaved;
    };

    // Private Member Data
    private bool mTriggered = false;

    /// <summary>
    /// Holds the values taken at the last checkpoint save; mSaved tells whether any save happened
    /// since the last reset.
    /// </summary>
    private CheckPointData mCheckPointData;

    /// <summary>
    /// Called on the first active frame of the object.
    /// </summary>
    private void Start() {


        // Enemy-death triggers need a spawn area to subscribe to; any flags that are set with no
        // area are only logged.
        if (mSpawnArea != null)
        {

            if (mTriggerOnAllWeakEnemiesDead)
            {
                mSpawnArea.mAllWeakDeadEvent.Add(OnDeadTrigger);
            }

            if (mTriggerOnAllStrongEnemiesDead)
            {
                mSpawnArea.mAllStrongDeadEvent.Add(OnDeadTrigger);
            }

            if (mTriggerOnAllCommandersEnemiesDead)
            {
                mSpawnArea.mAllCommandersDeadEvent.Add(OnDeadTrigger);
            }

            if (mTriggerOnAllEnemiesDead)
            {
                mSpawnArea.mAllDeadEvent.Add(OnDeadTrigger);
            }
        }
        else if(mTriggerOnAllWeakEnemiesDead || mTriggerOnAllStrongEnemiesDead || mTriggerOnAllCommandersEnemiesDead || mTriggerOnAllEnemiesDead)
        {
            Debug.LogError("One of the enemies flag is active but a spawn area object was never set");
        }
    }

    public void OnDeadTrigger(System.EventArgs args)
    {
        // Several subscribed death events may fire, but the cinema plays only once.
        if (mTriggered == false)
        {
            mTriggered = true;
            Onslaught.Instance.HandleAllEnemiesKilledTrigger();
            mCinematic.PlayCinema();
        }
    }
   
    /// <summary>
    /// Called when a collider triggers this object's collider
    /// </summary>
    private void OnTriggerEnter() {
        // A trigger set to wait for all enemies dead ignores entry, so walking in cannot start it
        // early.
        if ((mTriggered == false) && (mTriggerOnAllEnemiesDead == false)) {
            mTriggered = true;
            mCinematic.PlayCinema();
        }
    }

    /// <summary>
    /// Called after Restoring to current checkpoint from file
    /// </summary>
    public void OnCheckPointRestore()
    {
        // Saved state is not restored in the dragon mini-game chapter, so there the current
        // triggered value is kept.
        if (mCheckPointData.mSaved && !Onslaught.Instance.ActiveChapter.IsDragonMiniGame)
        {
            mTriggered = mCheckPointData.mTriggered;
        }

        // An untriggered cinema is reset so that it can play again after the restore.
        if (mTriggered == false)
        {
            mCinematic.Reset();
        }
    }

    /// <summary>
    /// Called before saving checkpoint to file
    /// </summary>
    public void OnCheckPointSave()
    {
        mCheckPointData.mSaved = true;
        mCheckPointData.mTriggered = mTriggered;
    }

    /// <summary>
    /// Called before IMustReset objects are reset back to their original state.
    /// </summary>
    public void Reset()
    {
        // Clearing mSaved stops an old checkpoint from restoring the triggered state after a
        // reset.
        mCheckPointData.mSaved = false;
        mTriggered = false;
    }


}
