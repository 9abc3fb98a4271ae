/*
 * Holds the character's view of its target and its own combat state as plain settable flags and
 * values. Setting Hit or StrongHit to true also feeds a hit counter. Each hit adds to the count if
 * it lands within mHitCountValidMaxTime of the previous hit; otherwise the count restarts from
 * that hit. Reaching six hits sets FatiqueHit and clears the count. Nothing in this class clears
 * Hit or FatiqueHit, so callers must reset them through the setters.
 */
using UnityEngine;

//------------------------------------------------------------------
//  Stores the current state of the character
//  This state is used by the condition functions in BehaviorTreeController
//------------------------------------------------------------------

public class KnowledgeController
{
    //------------------------------------------------------------------
    // Increments the hit counter
    //------------------------------------------------------------------
    private void IncrementHit(uint numHits)
    {
        // Reset out hit counter if we haven't gotten a hit in a while.
        mHitCount = (Time.time - mHitCountStartTime) < mHitCountValidMaxTime ? mHitCount + numHits : numHits;

        // Are we fatiqued?
        if (mHitCount >= kNumHitsToFatique)
        {
            // Example: with hits 0.5 s apart, five normal hits give a count of 5. A strong hit
            // then adds 2 to reach 7, which is at least 6, so fatigue triggers. The count is
            // zeroed rather than carrying the extra hit forward.
            FatiqueHit = true;
            mHitCount = 0;
        }

        // The window is measured from the latest hit, not the first one. A steady stream of hits
        // less than 0.7 s apart therefore keeps accumulating.
        mHitCountStartTime = Time.time;
    }

    // -- Accessors --

    public Vector3 TargetPosition { get { return mTargetPosition; } set { mTargetPosition = value; } } 
    public Vector3 TargetDirection { get { return mTargetDirection; } set { mTargetDirection = value; } }
    public float TargetSpeed { get { return mTargetSpeed; } set { mTargetSpeed = value; } }

    public bool TargetAttacking { get { return mTargetAttacking; } set { mTargetAttacking = value; } }

    public bool TargetMoving { get { return mTargetMoving; } set { mTargetMoving = value; } }
    public Vector3 TargetMovingDirection { get { return mTargetMovingDirection; } set { mTargetMovingDirection = value; } }
    public bool TargetIdle { get { return mTargetIdle; } set { mTargetIdle = value; } }

    public bool TargetHit { get { return mTargetHit; } set { mTargetHit = value; } }
    public bool TargetKnockdowned { get { return mTargetKnockdowned; } set { mTargetKnockdowned = value; } }
    public bool TargetDead { get { return mTargetDead; } set { mTargetDead = value; } }

    public bool TargetVisible { get { return mTargetVisible; } set { mTargetVisible = value; } }
    public bool TargetFacing { get { return mTargetFacing; } set { mTargetFacing = value; } }

    public float TargetDistance { get { return mTargetDistance; } set { mTargetDistance = value; } }

    public Vector3 DefendPosition { get { return mDefendPosition; } set { mDefendPosition = value; } }

    public bool Dead { get { return mDead; } set { mDead = value; } }
    public bool StrongHit { 
        get { return mStrongHit; } 
        set {
            mStrongHit = value;  
            // A strong hit counts as two hits and also sets Hit directly, bypassing the Hit
            // setter, so it is not counted a third time. mStrongHit is cleared at once, so reading
            // StrongHit after assigning true gives false.
            if (mStrongHit) 
            { 
                IncrementHit(2); 
                mHit = value; 
                mStrongHit = false;
            }
        }
    }
    public bool Hit 
    { 
        get { return mHit; } 
        set {
            mHit = value;
            // Assigning false only clears the flag and leaves the counter untouched. Assigning
            // true while the flag is already true still counts another hit.
            if (mHit)
            {
                IncrementHit(1); 
            }
        }
    }

    public bool FatiqueHit { get { return mFatiqueHit; } set { mFatiqueHit = value; } }

    public bool Stun { get { return mStun; } set { mStun = value; } }

    public bool Attack { get { return mAttack; } set { mAttack = value; } }

    public bool Retreat { get { return mRetreat; } set { mRetreat = value; } }

    // -- Members --

    private const uint kNumHitsToFatique = 6;
    private uint mHitCount = 0;
    /// <summary>
    /// Seconds allowed between consecutive hits for the count to keep accumulating. It is
    /// protected, so a subclass can change it.
    /// </summary>
    protected float mHitCountValidMaxTime = 0.7f;

    private Vector3 mTargetPosition = Vector3.zero;
    private Vector3 mTargetDirection = Vector3.zero;
    private Vector3 mTargetMovingDirection = Vector3.zero;
    private float mTargetSpeed;

    private bool mTargetAttacking;
    private bool mTargetHit;
    private bool mTargetKnockdowned;
    private bool mTargetDead;
    private bool mTargetIdle;
    private bool mTargetMoving;

    private bool mTargetVisible;
    private bool mTargetFacing;

    /// <summary>
    /// Starts at a large value rather than zero, so before the first update the target reads as far
    /// away rather than adjacent.
    /// </summary>
    private float mTargetDistance = 99999f;

    private Vector3 mDefendPosition = Vector3.zero;

    private bool mDead;
    private bool mHit;
    private bool mStrongHit;
    private bool mFatiqueHit;
    private bool mStun;
    private bool mAttack;
    private bool mRetreat;

    /// <summary>
    /// Starts at zero and is compared against Time.time, so a first hit arriving after 0.7 s of
    /// play starts a fresh count.
    /// </summary>
    private float mHitCountStartTime;
}
