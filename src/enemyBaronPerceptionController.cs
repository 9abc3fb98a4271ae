/*
 * Gives the baron a BaronKnowledgeController, applies its distance and interval tuning after
 * base.Awake, and reports the knowledge's Qte flag as SUCCEEDED or FAILED.
 */
using Vector3 = UnityEngine.Vector3;
using Time = UnityEngine.Time;
using Mathf = UnityEngine.Mathf;
using Talvavan.AI;

public class enemyBaronPerceptionController : PerceptionController
{
	public BaronKnowledgeController Knowledge
    {
        // The as cast yields null if base knowledge holds another type.
        get { return base.Knowledge as BaronKnowledgeController; }
        protected set { base.Knowledge = value; }
    }

    protected override void Awake()
    {
        base.Awake();
        Knowledge = new BaronKnowledgeController();

        mSafeFromTargetDistance = 10.0f;
        mPerceptionUpdateInterval = 0.2f;
        mShortAttackDistanceMax = 3.0f;
        mMidAttackDistanceMax = 8.0f;
        mLongAttackDistanceMax = 18.0f;
    }

    public eResult IsQte()
    {
        return Knowledge.Qte == true ? eResult.SUCCEEDED : eResult.FAILED;
    }
}
