/*
 * Keeps the player's options and unlock states in PlayerPrefs, and caches most of them in fields
 * so reads don't touch storage. Awake calls Initialize, which runs once: it gives any missing keys
 * a default value and then fills the cache. Each persisted property setter updates its field,
 * writes its key and saves at once. A second cache, an int array indexed like the game settings'
 * unlock item list, holds a copy of each item's stored state and is built on first use by
 * SetupUnlockedItems. SetupGamepad reads the user override flag, so it should run after Initialize
 * has loaded it.
 */
using UnityEngine;

public class gameOptions : MonoBehaviour 
{
	public enum eHandedness
	{
		kLeft,
		kRight,
	}
	
	/// <summary>
	/// Unlike the other persisted options, this one has no cached field: every get reads
	/// PlayerPrefs and casts the stored int. Initialize defaults that int to 1, so a new player
	/// gets kRight.
	/// </summary>
	public eHandedness Handedness
	{
		get { return (eHandedness)PlayerPrefs.GetInt("handedness"); }
		set { PlayerPrefs.SetInt("handedness", (int)value); PlayerPrefs.Save(); }
	}
	
	public int MusicVolume
	{
		get
		{ 
			return mMusicVolume; 
		}
		set 
		{ 
			mMusicVolume = value; 
			PlayerPrefs.SetInt("musicvolume", value);
			PlayerPrefs.Save();
		}
	}
	
	public int SoundFxVolume
	{
		get
		{ 
			return mSoundFxVolume; 
		}
		set 
		{ 
			mSoundFxVolume = value; 
			PlayerPrefs.SetInt("soundfxvolume", value);
			PlayerPrefs.Save();
			// Maps the 0–100 setting to the listener's 0–1 range, so 30 becomes 0.3. The value
			// isn't clamped here.
			AudioListener.volume = mSoundFxVolume/100.0f;
		}
	}
	
	public int SaveSlot
	{
		get { return mSaveSlot; }
		set { mSaveSlot = value; PlayerPrefs.SetInt("saveslot", value); PlayerPrefs.Save(); }
	}
	
	public int ValidSaveSlot
	{
		get { return mValidSaveSlot; }
		set { mValidSaveSlot = value; PlayerPrefs.SetInt("validsaveslot", value); PlayerPrefs.Save(); }
	}
	
	public bool SaveFileExists
	{
		get { return mSaveFileExists; }
		set { mSaveFileExists = value; PlayerPrefs.SetInt("savefileexists", value ? 1 : 0); PlayerPrefs.Save(); }
	}
	
	/// <summary>
	/// This property and the four after it live only in memory: Initialize resets them to false or
	/// zero, and nothing here writes them to PlayerPrefs.
	/// </summary>
	public bool InGameOptions
	{
		get { return mInGameOptions; }
		set { mInGameOptions = value; }
	}
	
	public bool IgnorePersistentData
	{
		get { return mIgnorePersistentData; }
		set { mIgnorePersistentData = value; }
	}
	
	public int StartExperience
	{
		get { return mStartExperience; }
		set { mStartExperience = value; }
	}
	
	public int StartMinExperience
	{
		get { return mStartMinExperience; }
		set { mStartMinExperience = value; }
	}
	
	public int StartMaxExperience
	{
		get { return mStartMaxExperience; }
		set { mStartMaxExperience = value; }
	}
	
	/// <summary>
	/// Read-only; only SetupGamepad changes it.
	/// </summary>
	public bool GamepadDetected
	{
		get { return mGamepadDetected; }
	}

	public bool UseGamepad
	{
		get { return mUseGamepad; }
		set { mUseGamepad = value; PlayerPrefs.SetInt("usegamepad", value ? 1 : 0); PlayerPrefs.Save(); }
	}
	
	public bool UserGamepadOverride
	{
		get { return mUserGamepadOverride; }
		set { mUserGamepadOverride = value; PlayerPrefs.SetInt("usergamepadoverride", value ? 1 : 0); PlayerPrefs.Save(); }
	}
	
	private int mMusicVolume;
	private int mSoundFxVolume;
	private int mSaveSlot;
	private int mValidSaveSlot;
	private bool mSaveFileExists;
	private bool mInGameOptions;
	private bool mIgnorePersistentData;
	private int mStartExperience;
	private int mStartMinExperience;
	private int mStartMaxExperience;
	private bool mUseGamepad;
	private bool mUserGamepadOverride;
	private bool mGamepadDetected;
	private bool mIsInitialized;

	public void SetupGamepad()
	{
		// Detection runs only until a joystick is found. After that, calls return without checking
		// again.
		if(!mGamepadDetected)
		{
			string[] names = Input.GetJoystickNames ();
		
			if(names.Length > 0)
			{
				// Only the first reported joystick is used, and only for its name in the log
				// messages.
				string name = names[0];
				mGamepadDetected = true;
				// always first time detetecting so set the default settings
				GamePadInfo gamepad_info = Onslaught.Instance.GameSettings.GetGamePadInfo();
				if(gamepad_info != null)
				{
					// These lines write the field, not the UseGamepad property, so the result
					// isn't saved to PlayerPrefs. The user override then wins over the settings
					// default.
					mUseGamepad = gamepad_info.mDefaultOn;
					if(gamepad_info.mDefaultOn)
					{
						Debug.Log ("GamePadInfo default gamepads on!");
					}
					else
					{
						Debug.Log ("GamePadInfo default gamepads off!");
					}
					if(mUserGamepadOverride)
					{
						Debug.Log("Disabling Gamepad due to UserOverride");
						mUseGamepad = false;
					}
				}
				else
				{
					// With no gamepad info, mUseGamepad keeps whatever Initialize loaded from
					// PlayerPrefs.
					Debug.Log("GamePadInfo was null!");
				}
				if(mUseGamepad)
				{
					Debug.Log(name + " Gamepad detected. Currently enabled");
				}
				else
				{
					Debug.Log(name + " Gamepad detected. Currently disabled");
				}
			}
			else // no gamepads
			{
				mGamepadDetected = false;
				mUseGamepad = false;
				Debug.LogWarning("Gamepad was not detected!");
			}
		}
	}

	// Unlocked Items
	public int GetUnlockedItemState(string name)
	{
		// The stored PlayerPrefs value is what gets returned; the cached array only serves as a
		// check. Items the settings don't list (index -1) skip the check, and a missing key reads
		// as 0.
		int item_state = PlayerPrefs.GetInt(name);
		
		int item_index = Onslaught.Instance.GameSettings.GetUnlockItemsIndex(name);
		if(item_index != -1 && item_state != mUnlockedItems[item_index])
			Debug.LogWarning("State Mismatch in GetUnlockedItemState!");
		
		return item_state;
	}
	
	public void SetUnlockedItem(string name, int value)
	{
		// Storage is written first and the cache second, so GetUnlockedItemState sees matching
		// values afterwards.
		PlayerPrefs.SetInt(name, value);
		
		// Update the cache
		int item_index = Onslaught.Instance.GameSettings.GetUnlockItemsIndex(name);
		if(item_index != -1)
			mUnlockedItems[item_index] = value;
		
		PlayerPrefs.Save();
	}
	
	public void ClearUnlockedItems()
	{
		// Makes sure the cache array exists before entries are written below.
		SetupUnlockedItems();
		
		int count = Onslaught.Instance.GameSettings.UnlockItemInfoCount;
		
		int save_slot = Onslaught.Instance.Options.SaveSlot;
		float exp = Onslaught.Instance.PersistentData.mCharacters[save_slot].mExperience;
		
		for(int i = 0; i < count; ++i)
		{
			UnlockItemInfo unlock_info = Onslaught.Instance.GameSettings.GetUnlockItemInfo(i);
			if(unlock_info != null)
			{
				string item_name = unlock_info.mName;
				// Items needing more experience than the current slot has get locked. With 500
				// experience, an item needing 1000 is locked and one needing 200 is left alone.
				// The one item named below is spared if the slot already lists it as unlocked or
				// unseen.
				if(unlock_info.mUnlockExp > exp)
				{
					if(item_name == "Cragmore's Rage" && 
					   (Onslaught.Instance.PersistentData.mCharacters[save_slot].mUnlockedItems.Contains(item_name) || 
					Onslaught.Instance.PersistentData.mCharacters[save_slot].mUnlocksNotSeen.Contains(item_name)))
					{
						// Dont lock because you have already unlocked it
					}
					else
					{
						unlock_info.Lock(Onslaught.Instance.Options.SaveSlot);
					}
				}
				
				// Whether or not the item was locked, every listed item's stored and cached state
				// goes back to 0.
				mUnlockedItems[i] = 0;
				PlayerPrefs.SetInt(item_name, 0);
			}
		}
		PlayerPrefs.Save();
	}
	
	public void SetupUnlockedItems()
	{
		// Builds the cache only once; later calls return at once.
		if(mUnlockedItemsSetup)
			return;
		
		int count = Onslaught.Instance.GameSettings.UnlockItemInfoCount;
		// The ready flag is set only when the settings list items, so with a count of zero the
		// next call tries again.
		if(count > 0)
		{
			mUnlockedItems = new int[count];
			
			for(int i = 0; i < count; ++i)
			{
				UnlockItemInfo unlock_info = Onslaught.Instance.GameSettings.GetUnlockItemInfo(i);
				if(unlock_info != null)
				{
					string item_name = unlock_info.mName;
					// Missing keys get 0 first, so the cache and storage start out matching.
					if(!PlayerPrefs.HasKey(item_name))
						PlayerPrefs.SetInt(item_name, 0);
					
					mUnlockedItems[i] = PlayerPrefs.GetInt(item_name);
				}
			}
			
			mUnlockedItemsSetup = true;
			PlayerPrefs.Save();
		}
	}
	
	private bool mUnlockedItemsSetup;
	private int[] mUnlockedItems;
	
	// Set up the default values.
	private void Awake()
	{
		Initialize();
	}
	
	private void Start()
	{
	}
	
	public void Initialize()
	{
		if(!mIsInitialized)
		{
			Debug.Log("GameOptions Initialize called!");
			// Defaults are written only for missing keys, so saved choices survive. validsaveslot
			// gets no default and reads as 0 until it is set.
			if (!PlayerPrefs.HasKey("handedness"))
				PlayerPrefs.SetInt("handedness", 1);
			if (!PlayerPrefs.HasKey("musicvolume"))
				PlayerPrefs.SetInt("musicvolume", 30);
			if (!PlayerPrefs.HasKey("soundfxvolume"))
				PlayerPrefs.SetInt("soundfxvolume", 100);
			if (!PlayerPrefs.HasKey("saveslot"))
				PlayerPrefs.SetInt("saveslot", 0);
			if (!PlayerPrefs.HasKey("savefileexists"))
				PlayerPrefs.SetInt ("savefileexists", 0);
			if (!PlayerPrefs.HasKey("usegamepad"))
				PlayerPrefs.SetInt("usegamepad", 0);
			if (!PlayerPrefs.HasKey("usergamepadoverride"))
				PlayerPrefs.SetInt("usergamepadoverride", 0);
			
			mMusicVolume = PlayerPrefs.GetInt("musicvolume");
			mSoundFxVolume = PlayerPrefs.GetInt("soundfxvolume");
			mSaveSlot = PlayerPrefs.GetInt("saveslot");
			mValidSaveSlot = PlayerPrefs.GetInt("validsaveslot");
			mUseGamepad = (PlayerPrefs.GetInt("usegamepad") == 1) ? true : false;
			mUserGamepadOverride = (PlayerPrefs.GetInt("usergamepadoverride") == 1) ? true : false;
			
			mInGameOptions = false;
			mIgnorePersistentData = false;
			
			mStartExperience = 0;
			mStartMinExperience = 0;
			mStartMaxExperience = 0;
			
			SetupUnlockedItems();
			
			PlayerPrefs.Save();
			mIsInitialized =true;
		}
	}
}
