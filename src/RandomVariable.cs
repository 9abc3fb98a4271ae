/*
 * Weighted random choice. A RandomVariable holds buckets, each with a probability, and Pick walks
 * their running total against one roll in [0, 1). DamageAmount builds on the float-range form. It
 * first chooses a bucket, then picks a uniform factor inside that bucket's range, scales its base
 * value by that factor and keeps the bucket's tag. Each RandomVariable and each FloatRangeBucket
 * draws from its own RandomGenerator.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DamageAmount
{
    public float mBaseValue;
    public RandomFloatRangeVariable mRandomVariable;

    private float mCurrentValue;
    private string mCurrentTag;

    public string Tag
    {
        get { return mCurrentTag; }
    }

    public float Amount
    {
        get { return mCurrentValue; }
    }

    public void Clear()
    {
        if (mRandomVariable != null)
        {
            mRandomVariable.Clear();
        }
    }

    public void Add(string tag, float probability, float rangeMin, float rangeMax)
    {
        if (mRandomVariable == null)
        {
            mRandomVariable = new RandomFloatRangeVariable();
        }
        mRandomVariable.Add(new FloatRangeBucket(tag, probability, rangeMin, rangeMax));
    }

    /// <summary>
    /// Picks a new damage amount scaled from the base value.
    /// </summary>
    public float Update()
    {
        // A null bucket means the roll fell past the summed probabilities; the damage then stays
        // at the base value with an empty tag.
        FloatRangeBucket bucket = mRandomVariable.Pick();
        if (bucket != null)
        {
            mCurrentValue = mBaseValue * bucket.Pick();
            mCurrentTag = bucket.mTag;
        }
        else
        {
            mCurrentValue = mBaseValue;
            mCurrentTag = string.Empty;
        }
        return mCurrentValue;
    }
}

[System.Serializable]
public class FloatRangeBucket : Bucket
{
    public float mMinValue;
    public float mMaxValue;
    public string mTag;

    private RandomGenerator mGenerator;

    public FloatRangeBucket(string tag, float probability, float rangeMin, float rangeMax)
    {
        mMinValue = rangeMin;
        mMaxValue = rangeMax;
        mTag = tag;
        mProbability = probability;
    }

    /// <summary>
    /// The generator is created on first use, so a bucket gets one whether or not it passed through
    /// the constructor; with min below max the result lies in [mMinValue, mMaxValue).
    /// </summary>
    public float Pick()
    {
        if (mGenerator == null)
        {
            mGenerator = new RandomGenerator();
        }
        return mGenerator.Range(mMinValue, mMaxValue);
    }
}

[System.Serializable]
public class IntBucket : Bucket
{
    public int value;
}

[System.Serializable]
public class PickupTypeBucket : Bucket
{
    public Pickup.ePickupType value;
}

[System.Serializable]
public abstract class Bucket
{
    public float mProbability;

    public float Probability
    {
        get { return mProbability; }
    }
}

[System.Serializable]
public class RandomVariable<T> where T : Bucket
{
    public List<T> mProbabilityDistribution;

    private RandomGenerator mGenerator = new RandomGenerator();

    /// <summary>
    /// Picks a bucket according to the probability distribution, or null if none was hit.
    /// </summary>
    public T Pick()
    {
        // Example: with probabilities 0.2 and 0.5, a roll of 0.6 skips the first bucket (0.6 is
        // not below 0.2) and takes the second (0.6 < 0.7). A roll of 0.8 passes both and returns
        // null. Probabilities that sum to one or more always hit a bucket.
        float roll = mGenerator.Range(0.0f, 1.0f);
        float accumulated = 0.0f;
        T picked = null;

        for (int i = 0; i < mProbabilityDistribution.Count; i++)
        {
            float probability = mProbabilityDistribution[i].Probability;
            if (roll < accumulated + probability)
            {
                picked = mProbabilityDistribution[i];
                break;
            }
            accumulated += probability;
        }

        return picked;
    }

    public void Clear()
    {
        if (mProbabilityDistribution != null)
        {
            mProbabilityDistribution.Clear();
        }
    }

    /// <summary>
    /// The list is created on the first Add. Buckets are tried in insertion order, so that order
    /// decides which bucket owns each slice of the roll.
    /// </summary>
    public void Add(T bucket)
    {
        if (mProbabilityDistribution == null)
        {
            mProbabilityDistribution = new List<T>();
        }
        mProbabilityDistribution.Add(bucket);
    }
}

[System.Serializable]
public class RandomFloatRangeVariable : RandomVariable<FloatRangeBucket>
{
}

[System.Serializable]
public class RandomIntegerVariable : RandomVariable<IntBucket>
{
}

[System.Serializable]
public class RandomPickupTypeVariable : RandomVariable<PickupTypeBucket>
{
}
