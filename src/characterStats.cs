/*
 * Holds a character's health, mana and experience, clamping health and mana into the range zero to
 * their maximum whenever they are set. Through ICheckPointSupport, OnCheckPointSave copies the
 * current values into a private snapshot and OnCheckPointRestore copies them back, but only once a
 * snapshot has been taken.
 */
using UnityEngine;
//-------------------------------------------
//-------------------------------------------
public class characterStats : MonoBehaviour, ICheckPointSupport
{
	/// <summary>
	/// mSaved tells a real snapshot apart from the default all-zero struct, so a restore before any
	/// save leaves the stats untouched.
	/// </summary>
	struct CheckPointData
	{
		public float	mHealth;
		public float	mMana;
		public int		mExperience;
		public bool     mSaved;
	}

	protected float	mHealth;
	protected float	mMana;
	protected int	mExperience;
	protected int	mMaxExperience;
	protected int	mMinExperience;

	protected float	mMaxHealth				= 10000.0f;
	protected float	mMaxMana				= 100.0f;

	protected bool 	mbInitialized			= false;

	private CheckPointData mCheckPointData;

	//-------------------------------------------
	//-------------------------------------------
	public float Health
	{
		get	{ return mHealth; }

		// Clamped against the current maximum only; lowering MaxHealth afterwards does not reduce
		// a stored value. For example setting 12000 with the default maximum stores 10000.
		set	{ mHealth = Mathf.Clamp(value, 0.0f, mMaxHealth); }
	}

	//-------------------------------------------
	public float MaxHealth
	{
		get	{ return mMaxHealth; }

		set	{ mMaxHealth = value; }
	}

	//-------------------------------------------
	public float Mana
	{
		get	{ return mMana; }
		
		set	{ mMana = Mathf.Clamp(value, 0.0f, mMaxMana); }
	}

	//-------------------------------------------
	public float MaxMana
	{
		get	{ return mMaxMana; }
		
		set	{ mMaxMana = value; }
	}

	//-------------------------------------------
	public int Experience
	{
		get	{ return mExperience; }
		
		set	{ mExperience = value; }
	}

	//-------------------------------------------
	public int MinExperience
	{
		get	{ return mMinExperience; }
		
		set	{ mMinExperience = value; }
	}

	//-------------------------------------------
	public int MaxExperience
	{
		get	{ return mMaxExperience; }
		
		set	{ mMaxExperience = value; }
	}

	//-------------------------------------------
	public bool Initialized
	{
		get { return mbInitialized; }
		set { mbInitialized = value; }
	}
	//-------------------------------------------
	#region ICheckPointSupport
	//-------------------------------------------
	public void OnCheckPointRestore()
	{
		if(mCheckPointData.mSaved)
		{
			// Restored values are written to the fields directly, skipping the setters' clamps;
			// maximums and experience bounds are not part of the snapshot.
			mExperience = mCheckPointData.mExperience;
			mHealth = mCheckPointData.mHealth;
			mMana = mCheckPointData.mMana;
		}
	}

	public void OnCheckPointSave()
	{
		mCheckPointData.mSaved = true;
		mCheckPointData.mExperience = mExperience;
		mCheckPointData.mHealth = mHealth;
		mCheckPointData.mMana = mMana;
	}
	#endregion
}
