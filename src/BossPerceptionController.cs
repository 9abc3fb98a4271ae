/*
 * Extends perception for bosses with a QTE flag in its knowledge and a QteEvent. It sorts the
 * target into short, mid and long attack bands by squared distance. The bands overlap: the short
 * and mid upper bounds are scaled by 1.25 and the mid and long lower bounds by 0.75.
 */
using UnityEngine;

public class BossPerceptionController : PerceptionController
{
    public bool mTriggerQteOnDamage = false;
    public bool mTriggerDeathOnDamage = false;
    public float mTriggerQteOnHealth = 50.0f;
    public float mReplenishHealthOnQteFail = 500.0f;
    public float mShortAttackDistance = 5.0f;
    public float mMidAttackDistance = 15.0f;

    public new BossKnowledgeData Knowledge
    {
        get
        {
            return base.Knowledge as BossKnowledgeData;
        }

        private set
        {
            base.Knowledge = value;
        }
    }


    public class BossKnowledgeData : KnowledgeData
    {
        private bool mQte = false;

        public bool Qte
        {
            get
            {
                return mQte;
            }

            set
            {
                mQte = value;
            }
        }
    }

    protected override void OnAwake()
    {
        // Replaces the base knowledge so that the Knowledge getter's cast succeeds and IsQte can
        // read Qte.
        Knowledge = new BossKnowledgeData();

        mEventsDictionary[BossEventIds.QteEvent] = new PerceptionEvent();
    }

    public static class BossEventIds
    {
        public const string QteEvent = "QteEvent";
    }

    public bool IsQte()
    {
        return Knowledge.Qte;
    }

    public bool IsTargetWithinShortAttackDistance()
    {
        // Example with short 5 and mid 15: short covers squared distances up to 31.25, about 5.6
        // units. Mid covers 18.75 to 281.25, about 4.3 to 16.8 units, so a target 5 units away is
        // in both.
        return Knowledge.TargetDistanceSqrd <= (mShortAttackDistance * mShortAttackDistance * 1.25f);
    }

    public bool IsTargetWithinMidAttackDistance()
    {
        if (mMidAttackDistance <= mShortAttackDistance)
        {
            // The check only logs; the distance test still runs with the misordered values.
            Debug.LogError("Error: mMidAttackDistance <= mShortAttackDistance!");
        }

        return Knowledge.TargetDistanceSqrd > (mShortAttackDistance * mShortAttackDistance * 0.75f) &&
            Knowledge.TargetDistanceSqrd <= (mMidAttackDistance * mMidAttackDistance * 1.25f);
    }

    public bool IsTargetWithinLongAttackDistance()
    {
        if (mAttackDistance <= mMidAttackDistance || mAttackDistance <= mShortAttackDistance)
        {
            Debug.LogError("Error: Attack distance must be bigger or equal to short and mid attack distance!");
        }

        // Long starts above 0.75 of mid squared, about 13 units with mid at 15, and ends at
        // mAttackDistance with no widening.
        return Knowledge.TargetDistanceSqrd > (mMidAttackDistance * mMidAttackDistance * 0.75f) &&
            Knowledge.TargetDistanceSqrd <= (mAttackDistance * mAttackDistance);
    }
}
