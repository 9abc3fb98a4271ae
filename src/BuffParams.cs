/*
 * Groups the data shapes for buffs: a serializable Health class holding an amount, a color, a
 * duration and an interval, and three structs holding a multiplier or a duration in seconds.
 */
using System;
using UnityEngine;

public class BuffParams 
{
    [Serializable]
    public class Health
    {
        public  int     mAmount;
        public  Color   mColor          = Color.red;
        public  int     mDurationInSec;
        public  float   mIntervalInSec;
    }

    public struct AttackDamageMultiplier
    {
        public float    mMultiplierAmount;
        public float    mDurationInSec;
    }

    public struct Invulnerable
    {
        public float    mDurationInSec;
    }

    public struct UnlimitedSpecials
    {
        public float    mDurationInSec;
    }
}
