/*
 * Holds debug switches as public fields and applies them to gameplay values; each Apply method
 * returns its input unchanged unless its switch is set.
 */
using UnityEngine;

public class GameDebugSettings
{
	public bool bShowFPS;
	public bool bInfiniteDamage;
	public bool bInfiniteArmor;
	public bool b5xFaster;
	public bool bEasyExperience;
	public bool bDisableEnemies;
	public bool bInfiniteSpecials;
	public bool bEnableDebugGUI;

	public GameDebugSettings()
	{

	}

	public bool EnableDebugGUI
	{
		get { return bEnableDebugGUI; }
		set { bEnableDebugGUI = value; }
	}

	public bool DisableEnemies
	{
		get { return bDisableEnemies; }
	}

	public bool InfiniteSpecials
	{
		get { return bInfiniteSpecials; }
	}

	public float ApplySpeedModifier( float speed )
	{
		float scalar = 1.0f;
		// Example: a speed of 2 becomes 10 when the switch is on.
		if( b5xFaster == true )
		{
			scalar = 5.0f;
		}

		return speed * scalar;
	}

	public float ApplyArmorModifier( float damage )
	{
		float applied = damage;
		if( bInfiniteArmor )
		{
			applied = 0.0f;
		}

		return applied;
	}

	public float ApplyExperienceModifier( float points )
	{
		float applied = points;
		if( bEasyExperience )
		{
			// Replaces the points with a fixed 1500 instead of scaling them, so both 10 and 500
			// points become 1500.
			applied = 1500.0f;
		}

		return applied;
	}

	public damageParams ApplyDamageModifier( damageParams damage )
	{
		if( bInfiniteDamage )
		{
			// Adds the flag value with +=, so if the critical bit is already set the result is not
			// the same as setting it with OR.
			damage.mDamageFlags += damageParams.kDamageFlagCriticalAttack;
			// Example: 12 damage becomes 12000.
			damage.mDamageAmount *= 1000.0f;
		}
		return damage;
	}
}
