using UnityEngine;

/// <summary>
/// Value type, so each assignment or argument pass copies the amount, flags, direction and ID.
/// </summary>
public struct damageParams
{
    public enum eDamageFlag
    {
        kNormal,
        kStrong,
        kCritical,

        kGround,
        kAerial,

        kUp,
        kDown,
        kLeft,
        kRight,
        kFront,
        kBack,
        kSpecial,

        kFire,
        kStorm,
        kElectricity,
        kEchoWake,
        kPetriFreeze,
        kNotDodgeable,

        /// <summary>
        /// Each value above is a bit position in a uint, so this count is 18. Keep it at 31 or
        /// less, because 1 &lt;&lt; 31 as an int constant cannot be assigned to a const uint.
        /// Inserting a value shifts every later bit.
        /// </summary>
        kNumAttackTypes,
    }

    // the damage amount
    public float mDamageAmount;

    // the attack attribute flags of this damage
    public uint mDamageFlags;
    
    // attack attribute data 
    public const uint kDamageFlagNormalAttack = 1 << (int)eDamageFlag.kNormal;
    /// <summary>
    /// Examples: kStrong is 1, giving 2; kFire is 12, giving 4096.
    /// </summary>
    public const uint kDamageFlagStrongAttack = 1 << (int)eDamageFlag.kStrong;
    public const uint kDamageFlagCriticalAttack = 1 << (int)eDamageFlag.kCritical;

    public const uint kDamageFlagGroundAttack = 1 << (int)eDamageFlag.kGround;
    public const uint kDamageFlagAerialAttack = 1 << (int)eDamageFlag.kAerial;

    public const uint kDamageFlagUpAttack      = 1 << (int)eDamageFlag.kUp;
    public const uint kDamageFlagDownAttack    = 1 << (int)eDamageFlag.kDown;
    public const uint kDamageFlagLeftAttack    = 1 << (int)eDamageFlag.kLeft;
    public const uint kDamageFlagRightAttack   = 1 << (int)eDamageFlag.kRight;
    public const uint kDamageFlagFrontAttack   = 1 << (int)eDamageFlag.kFront;
    public const uint kDamageFlagBackAttack    = 1 << (int)eDamageFlag.kBack;
    public const uint kDamageFlagSpecialAttack = 1 << (int)eDamageFlag.kSpecial;

    // elemental types
    // Fire
    // Storms
    // Electricity
    public const uint kDamageFlagFireAttack = 1 << (int)eDamageFlag.kFire;
    public const uint kDamageFlagStormAttack = 1 << (int)eDamageFlag.kStorm;
    public const uint kDamageFlagElectricityAttack = 1 << (int)eDamageFlag.kElectricity;

    // Damage type for Echo Wake attacks
    public const uint kDamageFlagEchoWakeAttack = 1 << (int)eDamageFlag.kEchoWake;

    // Damage type for Petri freeze attacks
    public const uint kDamageFlagPetriFreezeAttack = 1 << (int)eDamageFlag.kPetriFreeze;

    // Special attack that cannot be dodged.
    public const uint kDamageFlagNotDodgeableAttack = 1 << (int)eDamageFlag.kNotDodgeable;
    
    // direction of attack used by AI to avoid this damage
    public Vector3 mDamageDirection;

    // used to track damage to multiple objects when attack only collider is on, so that
    // damageHandlers do not have to check the hash code.  Using AttackHit Handlers to process
    // A single hit... I tried this other hways but this was most effient
    public uint mAttackID;

    /// <summary>
    /// Bits are added rather than ORed, so each flag must appear once. {kStrong, kStrong} gives 4,
    /// which is the kCritical bit. An empty array gives 0.
    /// </summary>
    public static uint Flatten(eDamageFlag[] damageFlags)
    {
        uint flatDmgFlag = 0;

        for (int i = 0; i < damageFlags.Length; i++)
            flatDmgFlag += (uint)(1 << (int)(damageFlags[i]));

        return flatDmgFlag;
    }
}
