/**
 * LoadSavePersistentData.cs
 * 
 *  Holds the persistent data for all save file slots
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;

/// <summary>
/// Keeps the in-memory save state for every slot: a small header (current slot, bitmask of valid
/// slots, version) kept in SavData.txt, plus one CharacterPersistentData per slot that loads its
/// own file. Most accessors index mCharacters by slot and log a warning instead of throwing when
/// the array or the slot entry is null. Initialize or LoadPersistentData must run before the
/// accessors return real data, and UnloadPersistentData drops everything again.
/// </summary>
public class LoadSavePersistentData {

    /// <summary>
    /// Starting values that ResetCharacterData gives a fresh character; health starts full at 100
    /// while current mana starts at zero.
    /// </summary>
    public const float kMaxHealth    = 100.0f;
    public const float kMaxMana      = 100.0f;
    /// <summary>
    /// Ceiling for a chapter's completion counter; IncrementChapterCompletion stops at this value
    /// and GetChapterCompleteFactor divides by it.
    /// </summary>
    public const int   kMaxCompletions = 4;

    /// <summary>
    /// These size mCharacters and the per-chapter arrays, but they are plain fields, so changing
    /// them after the arrays are built leaves the arrays at their old length.
    /// </summary>
    public int kNumSlots   = 3;
    public int kNumChapters   = 5;

    /// <summary>
    /// Set by Initialize so a second call does nothing; UnloadPersistentData clears it so a later
    /// Initialize rebuilds the slots.
    /// </summary>
    public bool                  mValid;
    public int                   mCurrentSlot;
    /// <summary>
    /// Bitmask with bit i set when slot i holds saved data, e.g. 5 (binary 101) marks slots 0 and
    /// 2; LoadPersistentData loads character files only for set bits.
    /// </summary>
    public int                   mValidSlots;

    public CharacterPersistentData[] mCharacters;
    /// <summary>
    /// Header version written to and read from SavData.txt; each slot also carries its own
    /// mVersion, which is what LoadPersistentData compares with currVersion.
    /// </summary>
    public int                       mVersion;

    /// <summary>
    /// Scratch buffer shared by LoadPersistentData and SavePersistentData; each clears it before
    /// use, so it holds only the lines of the latest load or save.
    /// </summary>
    List<string> mLineList = new List<string>();

    //----------------------------------------------------------------------
    public LoadSavePersistentData()
    {

    }

    //----------------------------------------------------------------------
    public void Initialize( int curr_version )
    {
        // Builds one reset character per slot and seeds the slot values from the game options;
        // mValid makes repeat calls no-ops until UnloadPersistentData runs.
        if( mValid ) return;
        
        mCharacters = new CharacterPersistentData[ kNumSlots ];

        for(int i = 0; i < kNumSlots; ++i)
        {
            // The entry must exist before ResetCharacterData, because that method returns early
            // for a null slot and would otherwise leave it empty.
            mCharacters[ i ] = new CharacterPersistentData();
            ResetCharacterData( i ); 
        }


        // These come from the game options here; LoadPersistentData later overwrites them with the
        // values stored in SavData.txt.
        mCurrentSlot = Onslaught.Instance.Options.SaveSlot;
        mValidSlots  = Onslaught.Instance.Options.ValidSaveSlot;

        mVersion = curr_version;

        mValid = true;
    }

    //----------------------------------------------------------------------
    public void IncrementChapterCompletion( int ichar, int index )
    {
        // Bumps the play count for one chapter, saturating at kMaxCompletions, e.g. 3 becomes 4
        // and 4 stays 4.
        if( index < kNumChapters )
        {
            if( mCharacters != null && mCharacters[ ichar ] != null )
            {
                // increment, limit to four
                mCharacters[ ichar ].mCompleted[ index ] = mCharacters[ ichar ].mCompleted[ index ] < kMaxCompletions ? ( byte ) (mCharacters[ ichar ].mCompleted[ index ] + 1) : mCharacters[ ichar ].mCompleted[ index ];
                // Every counted completion clears the entire-chapter flag, so a caller that wants
                // it set must call SetEntireChapterFlag after this.
                mCharacters[ ichar ].mbEntireChapter[ index ] = false;
            }
            else
            {
                Debug.LogWarning( "Character persistent data not found! Failed to increment chapter completion." );
            }
        } else
        {
            Debug.LogError ( "LoadSavePersistentData ERROR: Invalid index of " + index + " passed into 'IncrementChapterCompletion'!" );
        }
    }

    //----------------------------------------------------------------------
    public float GetChapterCompleteFactor( int ichar, int index )
    {
        // Reads the count stored at index-1, so the caller's index is one above the array
        // position; a count of 2 gives 2 / 4 = 0.5 and a count of 4 gives 1.0.
        float factor_to_return = (GetChapterCompleteCount( ichar, index-1 ) / (float)kMaxCompletions);

        factor_to_return = factor_to_return > 1.0f ? 1.0f : factor_to_return; //Clamp this to 1.0, so as to not mess others up if we ever allow more than double access

        return factor_to_return;
    }

    //----------------------------------------------------------------------
    public int GetChapterCompleteCount( int ichar, int index )
    {
        // An out-of-range index and missing slot data both give 0, so a zero return does not tell
        // "never completed" apart from a failed lookup.
        if(index < kNumChapters)
        {
            if( mCharacters != null && mCharacters[ ichar ] != null )
            {
                return mCharacters[ ichar ].mCompleted[ index ];
            }
            else
            {
                Debug.LogWarning( "Character persistent data not found! Returning chapter complete as zero" );
                return 0;
            }
        }
        
        Debug.LogError ( "LoadSavePersistentData ERROR: Invalid index of " + index + " passed into 'IncrementChapterCompletion'!" );
        return 0;
    }
    
    //----------------------------------------------------------------------
    public bool SetChapterRegionViewed( int ichar, string chapterXRegionYFormatCaseIgnored )
    {
        bool r = false;        
        // Keys are uppercased and suffixed, so "chapter1_Region2" and "CHAPTER1_region2" both
        // become "CHAPTER1_REGION2_VIEWED"; IsChapterRegionAlreadyViewed builds the same key.
        string caseUpperKey = chapterXRegionYFormatCaseIgnored.ToUpper()+"_VIEWED";

        if( mCharacters == null || mCharacters[ ichar ] == null)
        {
            Debug.LogWarning( "Character persistent data not found! Failed to set chapter region viewed flag." );
            return r;
        }

        if( mCharacters[ ichar ].RegionsViewedDictionary == null )
        {
            Debug.LogError( "Regions Viewed Dictionary doesn't exist!" );
            return r;
        }

        //Set this region as being viewed.
        if( !mCharacters[ ichar ].RegionsViewedDictionary.ContainsKey( caseUpperKey ) )
        {
            // The ContainsKey check keeps a repeat call from throwing on a duplicate key; once
            // added, the entry stays true until ResetCharacterData clears the dictionary.
            mCharacters[ ichar ].RegionsViewedDictionary.Add( caseUpperKey, true );
        }

        return r;
    }

    //----------------------------------------------------------------------
    public bool IsChapterRegionAlreadyViewed( int ichar, string chapterX_regionY_format_case_ignored )
    {
        bool r = false;

        if( mCharacters != null && mCharacters[ ichar ] != null)
        {
            // TryGetValue leaves r false when the key is absent, so a region never marked reads as
            // not viewed.
            mCharacters[ ichar ].RegionsViewedDictionary.TryGetValue( chapterX_regionY_format_case_ignored.ToUpper() + "_VIEWED", out r );
        }
        else
        {
            Debug.LogWarning( "Character persistent data not found! Failed to retrieve chapter region viewed flag." );
        }

        return r;
    }

    //----------------------------------------------------------------------
    public void SetEntireChapterFlag( int ichar, int index, bool value)
    {
        // Same guards as IncrementChapterCompletion; the flag is kept per slot and per chapter
        // index and is cleared again by the next completion increment.
        if( index < kNumChapters )
        {
            if( mCharacters != null && mCharacters[ ichar ] != null )
            {
                mCharacters[ ichar ].mbEntireChapter[ index ] = value;
            }
            else
            {
                Debug.LogWarning( "Character persistent data not found! Failed to set the entire chapter flag." );
            }
        }
        else
        {
            Debug.LogError ( "LoadSavePersistentData ERROR: Invalid index of " + index + " passed into 'SetEntireChapterFlag'!" );
        }
    }

    //----------------------------------------------------------------------
    public bool GetEntireChapterFlag( int ichar, int index)
    {
        // Every failed guard returns false, the same value as an unset flag.
        if( index < kNumChapters )
        {
            if( mCharacters != null && mCharacters[ ichar ] != null )
            {
                return mCharacters[ ichar ].mbEntireChapter[ index ];
            }
            else
            {
                Debug.LogWarning( "Character persistent data not found! Failed to get the entire chapter flag." );
            }
        }
        else
        {
            Debug.LogError ( "LoadSavePersistentData ERROR: Invalid index of " + index + " passed into 'GetEntireChapterFlag'!" );
        }
        return false;
    }

    //----------------------------------------------------------------------
    public int GetKillCount(int ichar)
    {
        // Returns mCurrKills, the running count since the last ResetKillCount, not the lifetime
        // total held in mTotalKills.
        if( mCharacters == null || mCharacters[ ichar ] == null)
        {
            Debug.LogWarning( "Character persistent data not found! Returning kills count as 0." );
			return 0;			
        }
		return mCharacters[ ichar ].mCurrKills;
    }

    //----------------------------------------------------------------------
    public void IncrementKillCount(int ichar)
    {
        if( mCharacters == null || mCharacters[ ichar ] == null)
        {
            Debug.LogWarning( "Character persistent data not found! Failed to increment kills count." );
            return;
        }
		mCharacters[ ichar ].mCurrKills++;
    }

    //----------------------------------------------------------------------
    public void ResetKillCount(int ichar, int count)
    {
        if( mCharacters == null || mCharacters[ ichar ] == null)
        {
            Debug.LogWarning( "Character persistent data not found! Failed to reset kill count." );
            return;
        }
		// A negative count folds the current kills into the lifetime total before zeroing, e.g.
		// current 7 and total 20 give total 27; zero or a positive count discards the current
		// kills without adding them.
		if(count < 0)
            mCharacters[ ichar ].mTotalKills += mCharacters[ ichar ].mCurrKills;
        
        mCharacters[ ichar ].mCurrKills = 0;
    }

    //----------------------------------------------------------------------
    public void ResetTotalKillCount(int ichar)
    {
        if( mCharacters == null || mCharacters[ ichar ] == null)
        {
            Debug.LogWarning( "Character persistent data not found! Failed to reset kill count." );
            return;
        }
        // Only the lifetime total is cleared; mCurrKills keeps its value.
        mCharacters[ ichar ].mTotalKills = 0;
    }

    //----------------------------------------------------------------------
    public void ResetCharacterData(int slot)
    {
        // Needs an existing entry at the slot, which is why Initialize creates one first; the
        // entry is then replaced by a new object, so any reference still held to the old object no
        // longer reflects this slot.
        if( mCharacters == null || mCharacters[ slot ] == null)
        {
            Debug.LogWarning( "Character persistent data not found! Failed to reset character data." );
            return;
        }
        mCharacters[ slot ] = new CharacterPersistentData();
        
        mCharacters[ slot ].mLevel          = 0;                            // Character's level (and amount of powerups)
        mCharacters[ slot ].mMaxHealth      = kMaxHealth;                   // Character's maximum health
        mCharacters[ slot ].mMaxMana        = kMaxMana;                     // Character's maximum mana
        mCharacters[ slot ].mHealth         = kMaxHealth;                   // Character's current health
        mCharacters[ slot ].mMana           = 0;                            // Character's current mana
        mCharacters[ slot ].mExperience     = 0;                            // Character's current experience
        mCharacters[ slot ].mCheckpoint     = 0;                            // Character's last checkpoint reached 
        mCharacters[ slot ].mCostume        = "Amira_Costume2";             // Character's current costume/armor
        mCharacters[ slot ].mWeapon         = "Amira_Sword_02";             // Character's current weapon
        mCharacters[ slot ].mChapter        = "chapter0";                   // Chapter the player is currently playing
        mCharacters[ slot ].mRegion         = "chapter1_Region1";           // The region in the chapter where the player is located
        mCharacters[ slot ].mItems          = 0;                            // Character's collected items

        // The null checks allocate the chapter arrays only when the new object has none; either
        // way the loops below zero every entry, so the reset does not depend on how the object was
        // built.
        if( mCharacters[ slot ].mCompleted == null )
        {
            mCharacters[ slot ].mCompleted = new byte[ kNumChapters ];  // Holds the number of times a certain chapter was played, index into array is chapters number, starting from zero
        }
        for( int i = 0; i < kNumChapters; ++i )
        {
            mCharacters[ slot ].mCompleted[ i ]  = 0;
        }
        if( mCharacters[ slot ].mbEntireChapter == null )
        {
            mCharacters[ slot ].mbEntireChapter  = new bool[ kNumChapters ];        // Holds whether the entire chapter has been completed at once
        }
        for( int i = 0; i < kNumChapters; ++i )
        {
            mCharacters[ slot ].mbEntireChapter[ i ] = false;
        }
        
        mCharacters[ slot ].mHighestRegion          = "chapter1_Region1";   // Holds the highest region reached to version-control upgrades like the striped vase
        // Stamps the slot with the game's current persist file version; after a load,
        // LoadPersistentData compares the slot's stored version with currVersion to decide whether
        // to zero timing stats.
        mCharacters[ slot ].mVersion                = Onslaught.Instance.CurrentPersistFileVersion;   // current file version

        mCharacters[ slot ].mUnlockedItems.Clear();                            // Holds the list of item names that have been seen by player
        if( mCharacters[ slot ].mbViewed == null )
        {
            mCharacters[ slot ].mbViewed             = new bool[ kNumChapters ];     // Holds whether player has visited the chapter selection page
        }
        mCharacters[ slot ].mUnlockedCount          = 0;                    // Amount of unlocked items
        
        mCharacters[ slot ].mSoldierKills           = 0;                    // Amount of soldiers killed by player in chapter 1
        mCharacters[ slot ].mVasesBroken            = 0;                    // Amount of vases broken by player in chapter 1
        mCharacters[ slot ].mHazardHits             = 0;                    // Amount of hazards hit
        mCharacters[ slot ].RegionsViewedDictionary.Clear();                //Regions Viewed
    }

    //----------------------------------------------------------------------
    public void SetViewedFlag( int slotID, int index, bool value )
    {
        if( mCharacters == null || mCharacters[ slotID ] == null )
        {
            Debug.LogWarning( "Character persistent data not found! Failed to set viewed flag." );
            return;
        }
        // The index must lie in 0 to kNumChapters - 1, the length ResetCharacterData gives
        // mbViewed; only the slot is checked before indexing.
        mCharacters[ slotID ].mbViewed[ index ] = value;
    }

    //----------------------------------------------------------------------
    public bool GetViewedFlag( int slotID, int index )
    {
        if( mCharacters == null || mCharacters[ slotID ] == null )
        {
            Debug.LogWarning( "Character persistent data not found! Failed to set viewed flag." );
            return false;
        }
        return mCharacters[ slotID ].mbViewed[ index ];
    }

    //----------------------------------------------------------------------
    public int GetTotalUnlockedItems( int slotID )
    {
        if( mCharacters == null || mCharacters[ slotID ] == null )
        {
            Debug.LogWarning( "Character persistent data not found! Failed to get total unlocked items." );
            return 0;
        }
        // Counts the names in mUnlockedItems, while GetUnlockedItemCount returns the separately
        // stored mUnlockedCount, which is set by SetUnlockedItemCount and zeroed by
        // ResetCharacterData, so the two numbers can differ.
        return mCharacters[ slotID ].mUnlockedItems.Count;
    }

    //----------------------------------------------------------------------
    public int GetUnlockedItemCount( int slotID )
    {
        if( mCharacters == null || mCharacters[ slotID ] == null )
        {
            Debug.LogWarning( "Character persistent data not found! Failed to get total unlocked item count." );
            return 0;
        }
        return mCharacters[ slotID ].mUnlockedCount;
    }

    //----------------------------------------------------------------------
    public int GetNewlyUnlockedItemCount( int slotID )
    {
        if( mCharacters == null || mCharacters[ slotID ] == null )
        {
            Debug.LogWarning( "Character persistent data not found! Failed to get newly unlocked item count." );
            return 0;
        }
        // Pairs with GetNewUnlockName, whose valid indices run from 0 to this count minus one.
        return mCharacters[ slotID ].mUnlocksNotSeen.Count;
    }

    //----------------------------------------------------------------------
    public string GetNewUnlockName( int slotID, int index )
    {
        // "None" is returned both when slot data is missing and when index is at or past the
        // count, e.g. index 3 with three unseen unlocks.
        string name = "None";
        if( mCharacters == null || mCharacters[ slotID ] == null )
        {
            Debug.LogWarning( "Character persistent data not found! Failed to get newly unlocked item name." );
            return name;
        }
        int count = mCharacters[ slotID ].mUnlocksNotSeen.Count;

        if( index < count )
        {
            name = mCharacters[ slotID ].mUnlocksNotSeen[ index ];
        } else
        { 
            Debug.LogWarning ( "Index " + index.ToString() + " passed to GetNewUnlockName larger than unlock count " + count.ToString() );
        }
        return name;
    }

    //----------------------------------------------------------------------
    public void SetUnlockedItemCount( int slotID, int value )
    {
        if( mCharacters == null || mCharacters[ slotID ] == null )
        {
            Debug.LogWarning( "Character persistent data not found! Failed to set total unlocked item count." );
            return;
        }
        mCharacters[ slotID ].mUnlockedCount = value;
    }

    //----------------------------------------------------------------------
    public void SetWeaponAsset( int slotID, string assetName )
    {
        if( mCharacters == null || mCharacters[ slotID ] == null )
        {
            Debug.LogWarning( "Character persistent data not found! Failed to set weapon asset." );
            return;
        }
        mCharacters[ slotID ].mWeapon = assetName;
        // Changing the weapon saves this slot at once through the game's SaveCharacterData, unlike
        // most setters here, which only change memory.
        Onslaught.Instance.SaveCharacterData(slotID, true, false);
    }

    //----------------------------------------------------------------------
    public void SetArmorAsset( int slotID, string assetName )
    {
        if( mCharacters == null || mCharacters[ slotID ] == null )
        {
            Debug.LogWarning( "Character persistent data not found! Failed to set armor asset" );
            return;
        }
        mCharacters[ slotID ].mCostume = assetName;
        // Saves the slot immediately, as SetWeaponAsset does.
        Onslaught.Instance.SaveCharacterData(slotID, true, false);
    }

    //----------------------------------------------------------------------
    public int GetStoneSoldierKills( int slotID )
    {
        if( mCharacters == null || mCharacters[ slotID ] == null )
        {
            Debug.LogWarning( "Character persistent data not found! Failed to get total stone soldier count." );
            return 0;
        }
        return mCharacters[ slotID ].mSoldierKills;
    }

    //----------------------------------------------------------------------
    public int GetVasesBroken( int slotID )
    {
        if( mCharacters == null || mCharacters[ slotID ] == null )
        {
            Debug.LogWarning( "Character persistent data not found! Failed to get total vase broken count." );
            return 0;
        }
        return mCharacters[ slotID ].mVasesBroken;
    }

    //----------------------------------------------------------------------
    public float GetPlayingTime( int slotID )
    {
        if( mCharacters == null || mCharacters[ slotID ] == null )
        {
            Debug.LogWarning( "Character persistent data not found! Failed to get playing time." );
            return 0.0f;
        }
        return mCharacters[ slotID ].mPlayingTime;
    }

    //----------------------------------------------------------------------
    public int GetHazardHits( int slotID )
    {
        if( mCharacters == null || mCharacters[ slotID ] == null )
        {
            Debug.LogWarning( "Character persistent data not found! Failed to get total hazard hit count." );
            return 0;
        }
        return mCharacters[ slotID ].mHazardHits;
    }

    //----------------------------------------------------------------------
    int ConfigStringToInt(string s, string line)
    {
        // Used for the SavData.txt header values, so a bad CURRENTSLOT value selects slot 0 and a
        // bad VALIDSLOTS value marks no slot as valid, which resets every slot during the load.
        int value = 0;

            try
            {
                // Int32.Parse throws on text such as "" or "abc" and on numbers outside the int
                // range; the catch turns every such case into 0 and logs the offending line.
                value = System.Int32.Parse (s); 
            }
            catch (System.Exception) 
            {
                Debug.Log ("PersistentData: Unable to convert to int:"+s+" in line "+line);
            }
            
            return value;
    }

    //----------------------------------------------------------------------
    public void SetStoneSoldierKills( int slotID, int value )
    {
        if( mCharacters == null || mCharacters[ slotID ] == null )
        {
            Debug.LogWarning( "Character persistent data not found! Failed to set total stone soldier count." );
            return;
        }
        mCharacters[ slotID ].mSoldierKills = value;
    }

    //----------------------------------------------------------------------
    public void SetVasesBroken( int slotID, int value )
    {
        if( mCharacters == null || mCharacters[ slotID ] == null )
        {
            Debug.LogWarning( "Character persistent data not found! Failed to set total vases broken count." );
            return;
        }
        mCharacters[ slotID ].mVasesBroken = value;
    }

    //----------------------------------------------------------------------
    public void SetPlayingTime( int slotID, float value )
    {
        if( mCharacters == null || mCharacters[ slotID ] == null )
        {
            Debug.LogWarning( "Character persistent data not found! Failed to get playing time." );
            return;
        }
        mCharacters[ slotID ].mPlayingTime = value;
    }

    //----------------------------------------------------------------------
    public void SetHazardHits( int slotID, int value )
    {
        if( mCharacters == null || mCharacters[ slotID ] == null )
        {
            Debug.LogWarning( "Character persistent data not found! Failed to set hazard count." );
            return;
        }
        mCharacters[ slotID ].mHazardHits = value;
    }

    //----------------------------------------------------------------------
    public bool LoadPersistentData( string path, int currVersion )
    {
        // Open the resource we need to load
        string fullPath = path + "/SavData.txt";
        // Reads SavData.txt under path, decrypts it, parses the CURRENTSLOT, VALIDSLOTS and
        // VERSION header lines, then loads or resets each character slot according to the
        // VALIDSLOTS bitmask.
        FileStream fs = File.OpenRead(fullPath);
        if( fs == null)
        {
            Debug.LogWarning ( fullPath + " Save Data file not found ERROR!");
            return false;
        }

        // Load data from the stream
        byte[] encryptedData = new byte[fs.Length];
        fs.Read(encryptedData, 0, (int)fs.Length);	
        fs.Close ();

        // Decryption must use the same key and IV as EncryptFile in SavePersistentData; an
        // exception thrown by it is not caught here and reaches the caller.
        byte[] unEncryptedData = DecryptFile(encryptedData);

        MemoryStream ms = new MemoryStream(unEncryptedData);

        // Read the config file and create a line list
        StreamReader sr = new StreamReader( ms );
        if( sr != null)
        {
            // Cleared first so lines left from an earlier load or save do not mix into this parse.
            mLineList.Clear();
            string contentsLine = sr.ReadLine ();
			
            while ( contentsLine != null )
            {
                mLineList.Add ( contentsLine );
                contentsLine = sr.ReadLine ();
            }
			
            Debug.Log("Persistent Save Data: Found "+mLineList.Count.ToString()+" lines");
			
            foreach ( string line in mLineList )
            {
                if( line == null) 
                    continue;
			
                if( line.Length == 0 )
                    continue;
			
                // Lines starting with "//" are treated as comments and skipped.
                if (line.StartsWith("//"))
                    continue;
			
                // Convert the split strings into persistent data settings 
                string[] strings = line.Split(new char[] {'='});
                // Only lines with exactly one '=' are used: "VERSION=3" splits into "VERSION" and
                // "3", while "A=B=C" or a line with no '=' is skipped.
                if(strings.Length != 2)
                    continue;
			
                // Trim the strings to clean them up
                strings[0] = strings[0].Trim();
                strings[1] = strings[1].Trim();
                // Double quotes are stripped from the value, so CURRENTSLOT="1" parses as 1; keys
                // are matched case-sensitively after trimming, and any other key is ignored.
                strings[1] = strings[1].Replace("\"", string.Empty);
                
                if(strings[0]== "CURRENTSLOT")
                {
                    mCurrentSlot = ConfigStringToInt(strings[1], line );
                }
			
                if(strings[0]== "VALIDSLOTS")
                { 
                    mValidSlots = ConfigStringToInt(strings[1], line );
                }

                if(strings[0]== "VERSION")
                { 
                    mVersion = ConfigStringToInt(strings[1], line );
                }

            } // end foreach config line
			
			
            sr.Close ();
        } else {
            Debug.LogError ( "ERROR opening Persistent Save Data File " + fullPath );
            return false;
        }
        
        // now load our individual character data
        if( mCharacters == null )
        {
            // Covers a load without a prior Initialize: each slot gets a reset character before
            // the per-slot load below.
            mCharacters = new CharacterPersistentData[kNumSlots];

            for(int i = 0; i < kNumSlots; ++i)
            {
                mCharacters[ i ] = new CharacterPersistentData();
                mCharacters[ i ].mCompleted       = new byte[kNumChapters];           // Holds the number of times a certain chapter was played, index into array is chapters number, starting from zero
                mCharacters[ i ].mbEntireChapter  = new bool[kNumChapters];        // Holds whether the entire chapter has been completed at once
                ResetCharacterData( i ); 
            }
        }
        
        for( int i = 0; i < kNumSlots; ++i )
        {
            // Bit i of mValidSlots selects slot i, so with VALIDSLOTS=5 (binary 101) slots 0 and 2
            // load their files and slot 1 is reset; a slot whose file fails to load is reset as
            // well.
            if((mValidSlots & ( 1 << i ) ) == ( 1 << i ))
            {
                    // if the file fails to load then reset the character data in this slot
                    if( mCharacters[ i ].LoadCharacterData(path, i) == false )
                    {
                        ResetCharacterData( i );
                    } else 
                    {
                        // j is the one-based slot number and appears only in the log text.
                        int j = i + 1;
                        // A slot saved under a different version keeps its progress but has
                        // playing time and hazard hits set to zero.
                        if( mCharacters[ i ].mVersion != currVersion ) 
                        {
                            Debug.LogWarning ( "***** SAVE FILE WARNING! SLOT:" + j.ToString() + " Current File Version " + mCharacters[ i ].mVersion.ToString() + " is outdated! The MOST RECENT version is " + currVersion.ToString() + " ******");
                            Debug.LogWarning ( "***** SAVE FILE WARNING! Your playing time will be reset in new Save File!! *****"); 
                            Debug.LogWarning ( "***** SAVE FILE WARNING! Your hazard hits will be reset in new Save File!! *****");
                            mCharacters[ i ].mPlayingTime=0.0f;
                            mCharacters[ i ].mHazardHits=0;
                        } else
                        {
                            Debug.Log ( "***** SAVE FILE SLOT: " + j.ToString() + " IS AT CURRENT VERSION " + currVersion.ToString() + " CONGRATULATIONS! *****" );
                        }
						// Replaces the stored weapon name "Amira_Sword_Costume2" with
						// "Amira_Sword_02", the default weapon ResetCharacterData assigns.
						if (mCharacters [i].mWeapon == "Amira_Sword_Costume2")
						{
							mCharacters [i].mWeapon = "Amira_Sword_02";
						}
                    }
            } else 
            {   // reset invalid slots
                ResetCharacterData(i);
            }
        }

        // True is returned once the header is parsed, even if every slot ended up reset.
        return true;
    }

    //----------------------------------------------------------------------
    public void UnloadPersistentData()
    {
        // Drops all slot data and clears mValid so the next Initialize rebuilds; mValidSlots and
        // mVersion keep their values.
        mCharacters = null;
        mCurrentSlot = 0;
        mValid = false;
    }

    //----------------------------------------------------------------------
    public void SavePersistentData( string path )
    {
        string fullPath = path + "/SavData.txt";
        // Writes the three header lines as plain text, then has EncryptFile read the file back and
        // overwrite it with ciphertext; character slots are saved elsewhere, not here.
        FileStream fs = new FileStream(fullPath, FileMode.Create, FileAccess.Write);
        if(fs == null)
        {
            Debug.LogError ( "CharacterData: Fatal Error creating file " + fullPath );
            return;
        }
        StreamWriter sw = new StreamWriter(fs);
        if(sw != null)
        {
            mLineList.Clear();
            mLineList.Add( "CURRENTSLOT=" + mCurrentSlot.ToString() );
            mLineList.Add( "VALIDSLOTS=" + mValidSlots.ToString()   );
            mLineList.Add( "VERSION=" + mVersion.ToString()         );

            // write lines into savedata.txt file
            foreach ( string line in mLineList )
            {
                sw.WriteLine (line);
            }

            // The writer must be closed before EncryptFile runs, because closing flushes the text
            // to disk and releases the file that EncryptFile reopens.
            sw.Close ();

            EncryptFile(fullPath);
        } else
        {
            Debug.LogError ( "PersistentData: Error opening Save File for write!" );
        }
    }
    /// <summary>
	/// EncryptFile is used to encrypt a file.
	/// </summary>
	/// <returns>No return value</returns>
	/// <param name="Path">A string variable, which would contain the path of the file to be encrypted</param>
	public void EncryptFile(string Path)
	{
		// Open the stream
		FileStream fs = File.OpenRead(Path);
		// Reads the whole file into memory, encrypts it with Rijndael using the shared key and IV,
		// and rewrites the same path with the result; DecryptFile reverses this on load.
		byte[] Data = new byte[fs.Length];
		
		// Read the data
		fs.Read(Data, 0, (int)fs.Length);
		fs.Close();
		
		// Open crypto stream
		using(Rijndael RijndaelCipher = Rijndael.Create())
		{
			RijndaelCipher.Key = OnslaughtResourceManager.RijndaelKey;
			RijndaelCipher.IV  = OnslaughtResourceManager.RijndaelIV;
			
			// The Key and IV set above and the arguments passed here hold the same values; the
			// transform uses the ones passed to it.
			ICryptoTransform Encryptor = RijndaelCipher.CreateEncryptor(OnslaughtResourceManager.RijndaelKey,OnslaughtResourceManager.RijndaelIV);
			using(MemoryStream msEncrypt = new MemoryStream())
			{
			    using(CryptoStream csEncrypt = new CryptoStream(msEncrypt, Encryptor, CryptoStreamMode.Write))
			    {
				    csEncrypt.Write(Data, 0, Data.Length);
				    // FlushFinalBlock writes the padded last block; without it the ciphertext
				    // would be cut short and could not be decrypted.
				    csEncrypt.FlushFinalBlock();
			    }
			    //Encrypt data
			    byte[] encryptBytes = msEncrypt.ToArray();
			    // FileMode.Create truncates the file, so the ciphertext replaces the plaintext
			    // instead of being appended to it.
			    FileStream fileWriteStream = File.Open(Path, FileMode.Create, FileAccess.Write, FileShare.Write);
			    fileWriteStream.Write(encryptBytes, 0, encryptBytes.Length);
			    fileWriteStream.Close();
			}
		}
	}
	/// <summary>
	/// DecryptFile is used to decrypt a encrypted file.
	/// </summary>
	/// <returns>A byte array containing data of the decrypted file</returns>
	/// <param name="encryptedData">A byte array containing encrypted data</param>
	public byte[] DecryptFile(byte[] encryptedData)
	{
		
		// This array is replaced by msDecrypt.ToArray below; the returned length is the plaintext
		// length after padding is removed, not the length of encryptedData.
		byte[] decryptedData = new byte[encryptedData.LongLength];
		using(Rijndael RijndaelCipher = Rijndael.Create())
		{
			
			RijndaelCipher.Key = OnslaughtResourceManager.RijndaelKey;
			RijndaelCipher.IV  = OnslaughtResourceManager.RijndaelIV;
			ICryptoTransform Decryptor = RijndaelCipher.CreateDecryptor(OnslaughtResourceManager.RijndaelKey,OnslaughtResourceManager.RijndaelIV);
			
		    using(MemoryStream msDecrypt = new MemoryStream())
		    {
		        using(CryptoStream csDecrypt = new CryptoStream(msDecrypt, Decryptor, CryptoStreamMode.Write))
		        {
			       // Disposing the CryptoStream at the end of this block writes the final block
			       // and strips padding, so msDecrypt is read only afterwards; a wrong key or IV
			       // or damaged data normally throws here on invalid padding.
			       csDecrypt.Write(encryptedData,0,encryptedData.Length);
		        }
		    decryptedData = msDecrypt.ToArray();
		    }
		}
		return(decryptedData);
	}
}
