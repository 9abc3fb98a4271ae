using UnityEngine;
using System;

/// <summary>
/// Wrapper class for pseudo random number generator.  
/// This class was created to manage different random number streams (generators) for Game and AI.
/// The requirement is that Game and AI play the same game, so two different pseudo numbers need to
/// be used.
/// An additional requirement is that during replays, a particular seed is set each time, so the
/// game's random numbers are consistent between replays.
/// </summary>
public class RandomGenerator
{
    public RandomGenerator()
    {
        // Unseeded generators only get seeds 0 to 999, so two of them can end up producing the
        // same sequence.
        var newSeed = (int)(1000 * UnityEngine.Random.value);
        InitRandom(newSeed);
    }

    public RandomGenerator(int seed)
    {
        InitRandom(seed);
    }

    /// <summary>
    /// Setting the seed rebuilds the generator, so the sequence starts over from that seed.
    /// </summary>
    public int Seed
    {
        get { return mSeed; }
        set { InitRandom(value); }
    }

    public void Reset()
    {
    }

    /// <summary>
    /// Returns an random whole number in the range [min, max)
    /// </summary>
    public int Range(int min, int max)
    {
        // System.Random excludes max; it throws if min is greater than max.
        int value = mRandom.Next(min, max);

        return value;
    }

    public float Range(float min, float max)
    {
        float range = max - min;

        // Next double will return a value in the range [0.0, 1.0)
        float randomZeroToOne = (float) mRandom.NextDouble();

        // Example: min 2 and max 5 with a roll of 0.5 gives 3.5; the result never reaches max.
        float value = (min + (randomZeroToOne * range));

        return value;
    }

    private void InitRandom(int seed)
    {
        mSeed = seed;
        mRandom = new System.Random(seed);
    }

    private int mSeed;
    private System.Random mRandom;
}
