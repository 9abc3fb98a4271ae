/*
 * Loads game balance settings from a text resource of KEY = VALUE lines grouped into named
 * BEGIN/END blocks, and serves them through lookup methods. InitializeSettings reads every line
 * into mLinesList and skips blanks and // comments. It hands each block header to a Parse method
 * that fills one record, drops duplicates through a CheckDuplicate method, and returns the index
 * of the END line so the outer loop resumes after it. After parsing, unlock items are sorted by
 * experience and chapter defaults are applied, and UnlockedItemIndex and UnlockedItemName depend
 * on that sort. Initialization runs once, and later calls return immediately.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

/// <summary>
/// Holds one parsed copy of the settings. Every list starts empty and is filled only by
/// InitializeSettings, so getters called earlier return null, zero counts or -1.
/// </summary>
public class GamePlaySettings
{
	/// <summary>
	/// Raw lines of the settings text in file order. Block parsers take an index into this list and
	/// return the index of the END line they stopped on.
	/// </summary>
	List<string> mLinesList = new List<string>();
	
	/// <summary>
	/// Record lists, one per block type. Weapon, armor, chapter, enemy and unlock lists reject
	/// duplicates while parsing. The dragon, gamepad and level-max lists are meant to hold one
	/// entry, and their getters return only the first.
	/// </summary>
	List<WeaponStat> mWeaponStats = new List<WeaponStat>();
	List<ArmorStat> mArmorStats = new List<ArmorStat>();
	List<ChapterInfo> mChapterInfo = new List<ChapterInfo>();
	List<EnemyInfo> mEnemyInfo = new List<EnemyInfo>();
	List<UnlockItemInfo> mUnlockItemInfo = new List<UnlockItemInfo>();
	List<DragonMiniGameInfo> mDragonMiniGameInfo = new List<DragonMiniGameInfo>();
	List<GamePadInfo> mGamePadInfo = new List<GamePadInfo>();
	List<LevelMaxInfo> mLevelMaxInfo = new List<LevelMaxInfo>();
	
	int mNumWeaponStats = 0;
	int mNumArmorStats = 0;
	
	/// <summary>
	/// Set only after a successful parse, so a failed resource lookup leaves it false and a later
	/// call tries again.
	/// </summary>
	private bool mbInitialized = false;

    /// <summary>
    /// Resolves a gamesettings.txt path on disk, or null if none exists. On Android two fixed
    /// locations are tried in order: external storage first, then the app's private files folder.
    /// Elsewhere the /Assets part of Application.dataPath is replaced by the file name, so a data
    /// path ending in MyGame/Assets yields MyGame/gamesettings.txt beside the project folder.
    /// </summary>
    public static string ConfigFileName
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (File.Exists("/mnt/sdcard/onslaught/gamesettings.txt"))
                {
                    return "/mnt/sdcard/onslaught/gamesettings.txt";
                }
				else if (File.Exists("/data/data/com.talvavan.onslaught/files/gamesettings.txt"))
				{
					return "/data/data/com.talvavan.onslaught/files/gamesettings.txt";
				}
                return null;
            }
            string filename = Application.dataPath;
            filename = filename.Replace("/Assets", "/gamesettings.txt");
            if (File.Exists(filename))
            {
                return filename;
            }
            return null;
        }
    }
	
   public int WeaponStatCount
	{
		get { return mWeaponStats.Count; }
	}
	
	public int ArmorStatCount
	{
		get { return mArmorStats.Count; }	
	}
	
	public int ChapterInfoCount
	{
		get { return mChapterInfo.Count; }
	}
	
	public int EnemyInfoCount
	{
		get { return mEnemyInfo.Count; }
	}
	
	public int UnlockItemInfoCount
	{
		get { return mUnlockItemInfo.Count; }	
	}
	
	/// <summary>
	/// Only the upper bound is checked. An index at or past the end returns null, while a negative
	/// index makes the List indexer throw.
	/// </summary>
	public WeaponStat GetWeaponStat(int index)
	{
		if(index < mWeaponStats.Count)
		{
			return mWeaponStats[index];
		}
		
		return null;
	}
	
	/// <summary>
	/// Linear search by exact, case-sensitive mName, returning the first match or null. Duplicate
	/// names were already dropped at parse time.
	/// </summary>
	public WeaponStat GetWeaponStat(string name)
	{
		for(int i=0;i<WeaponStatCount;++i)
		{
			WeaponStat weapon = mWeaponStats[i];
			if(name == weapon.mName)
			{
				return weapon;	
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Same search keyed on mAssetName. Asset names are not checked for duplicates, so the first
	/// weapon in file order with that asset name wins.
	/// </summary>
	public WeaponStat GetWeaponStatByAssetName(string name)
	{
		for(int i=0;i<WeaponStatCount;++i)
		{
			WeaponStat weapon = mWeaponStats[i];
			if(name == weapon.mAssetName)
			{
				return weapon;	
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Same bounds rule as GetWeaponStat(int): null past the end, and an exception for a negative
	/// index.
	/// </summary>
	public ArmorStat GetArmorStat(int index)
	{
		if(index < mArmorStats.Count)
		{
			return mArmorStats[index];
		}
		
		return null;
	}
	
	public ArmorStat GetArmorStat(string name)
	{
		for(int i=0;i<ArmorStatCount;++i)
		{
			ArmorStat armor = mArmorStats[i];
			if(name == armor.mName)
			{
				return armor;	
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Matches mAssetName exactly. Armor asset names are not deduplicated, so the earliest armor in
	/// file order wins.
	/// </summary>
	public ArmorStat GetArmorStatByAssetName(string name)
	{
		for(int i=0;i<ArmorStatCount;++i)
		{
			ArmorStat armor = mArmorStats[i];
			if(name == armor.mAssetName)
			{
				return armor;	
			}
		}
		
		return null;
	}
	
	public ChapterInfo GetChapterInfo(int index)
	{
		if(index < mChapterInfo.Count)
		{
			return mChapterInfo[index];
		}
		
		return null;
	}
	
	/// <summary>
	/// Unlike the other name lookups, this one is case-insensitive because both sides are lowered,
	/// so chapter1 finds Chapter1. name must be non-null whenever the list is non-empty.
	/// </summary>
	public ChapterInfo GetChapterInfo(string name)
	{
		for(int i=0;i<mChapterInfo.Count;++i)
		{
			if(name.ToLower() == mChapterInfo[i].mName.ToLower())
			{
				return mChapterInfo[i];	
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Parsing keeps at most one entry per enemy type, so this returns that entry, or null if the
	/// type had no ENEMYINFO block.
	/// </summary>
	public EnemyInfo GetEnemyInfo(enemyController.EnemyType type)
	{
		for(int i=0;i<mEnemyInfo.Count;++i)
		{
			if(type == mEnemyInfo[i].mType)
			{
				return mEnemyInfo[i];
			}
		}
		
		return null;
	}
	
	public UnlockItemInfo GetUnlockItemInfo(int index)
	{
		if(index < mUnlockItemInfo.Count)
		{
			return mUnlockItemInfo[index];	
		}
		
		return null;
	}
	
	public UnlockItemInfo GetUnlockItemInfo(string name)
	{
		for(int i=0;i<mUnlockItemInfo.Count;++i)
		{
			if(name == mUnlockItemInfo[i].mName)
			{
				return mUnlockItemInfo[i];	
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the position in the list sorted by unlock experience, not the file order, or -1 if
	/// no item has that name.
	/// </summary>
	public int GetUnlockItemsIndex(string name)
	{
		for(int i=0;i<mUnlockItemInfo.Count;++i)
		{
			if(name == mUnlockItemInfo[i].mName)
			{
				return i;	
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Returns the first DRAGONMINIGAMEINFO block parsed. Extra blocks are stored but never
	/// returned here.
	/// </summary>
	public DragonMiniGameInfo GetDragonMiniGameInfo()
	{
		if(mDragonMiniGameInfo.Count > 0)
		{
			return mDragonMiniGameInfo[0];
		}
		else
		{
			return null;
		}
	}
	
	/// <summary>
	/// Same first-entry rule as GetDragonMiniGameInfo. Returns null if no GAMEPADINFO block was
	/// parsed.
	/// </summary>
	public GamePadInfo GetGamePadInfo()
	{
		if(mGamePadInfo.Count > 0)
		{
			return mGamePadInfo[0];
		}
		else
		{
			return null;
		}	
	}
	
	/// <summary>
	/// Same first-entry rule. Returns null if no LEVELMAXINFO block was parsed.
	/// </summary>
	public LevelMaxInfo GetLevelMaxInfo()
	{
		if(mLevelMaxInfo.Count > 0)
		{
			return mLevelMaxInfo[0];
		}
		else
		{
			return null;
		}
	}
	
	/// <summary>
	/// Returns 0 and logs if s is not a valid float for the invariant culture, so a bad value
	/// silently becomes zero.
	/// </summary>
	private float ConfigStringToFloat(string s, string line)
	{
		float result = 0;
		
		try
		{
			// The invariant culture means a dot is the decimal separator on every device locale,
			// so 1.5 always parses as one and a half.
			result = float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
		}
		catch(Exception ex)
		{
			Debug.Log("GamePlaySettings: "+line+" Unable to convert to float:" +s +" in line "+line);
		}
		
		return result;
	}
	
	/// <summary>
	/// Parses with the current culture's integer rules. On failure it logs and yields 0, so a typo
	/// such as 1O becomes 0 and loading continues.
	/// </summary>
	private int ConfigStringToInt(string s, string line)
	{
		int result = 0;
		
		try
		{
			result = int.Parse(s);
		}
		catch(Exception ex)
		{
			Debug.Log("GamePlaySettings: Unable to convert to int:" +s +" in line "+line);
		}
		
		return result;
	}
	
	/// <summary>
	/// Only the exact text True yields true. Values such as true, TRUE, 1 or yes all give false
	/// without any log message.
	/// </summary>
	private bool ConfigStringToBool(string s, string line)
	{
		bool result = false;

		try
		{
			result = s == "True" ? true : false;
		}
		catch(Exception ex)
		{
			Debug.Log("GamePlaySettings: Unable to convert to bool:" +s +" in line "+line);
		}
		
		return result;
	}
	
	/// <summary>
	/// Parses the settings text once. Keys and block names are compared exactly as written, so they
	/// must be upper case in the file, while values keep their case. A missing resource logs an
	/// error and returns before anything is parsed.
	/// </summary>
	public void InitializeSettings()
	{
        if(mbInitialized)
        {
            return;
        }
        // The text comes from the gamesettings TextAsset supplied by the resource manager.
        TextAsset asset = Onslaught.Instance.ResourceManager.GetResource<TextAsset>("gamesettings") as TextAsset;
        if(asset == null)
        {
            Debug.LogError("GameSettings file was not found!");
            return;
        }

        StringReader file = new StringReader(asset.text);
		
		if(file != null)
		{
			int numLines = 0;
			
			// All lines are read up front so block parsers can jump ahead by index and report
			// where they stopped.
			string line = file.ReadLine();
			while(line != null)
			{
				mLinesList.Add(line);
				numLines++;
				line = file.ReadLine();
			}
						
			Debug.Log("GameSettings: Found "+numLines+" lines");
			
			for(int i=0;i<mLinesList.Count;++i)
			{
				string currLine = mLinesList[i];
				currLine.ToUpper();
				
				if(currLine == null) continue;
				if(currLine.Length == 0) continue;
				if(currLine.StartsWith("//")) continue;
				
				// A line must contain exactly one '='. A header such as WEAPONSTAT = BEGIN splits
				// into two parts, while a line with no '=' or a value containing '=' is skipped.
				string[] parts = currLine.Split('=');
				if(parts.Length != 2) continue;
				
				parts[0] = parts[0].Trim();
				parts[1] = parts[1].Trim();
				// Quotes are stripped from values, so NAME = "Sword" stores Sword.
				parts[1] = parts[1].Replace("\"", string.Empty);
				
				// A trailing // comment is cut from the value, so DEFENSE = 5 // tank yields 5. A
				// value that is only a comment makes the whole line ignored.
				int index2 = parts[1].IndexOf("//");
				if(index2 == 0) continue;
				else if(index2 >= 1)
				{
					parts[1] = parts[1].Substring(0, index2);
					parts[1] = parts[1].Trim();
				}
				
				// Each parser returns the index of its END line. Assigning it to i makes the
				// loop's ++i resume on the line after the block. On -1 (no BEGIN, or END never
				// found) the loop moves to the next line, so the block's inner lines are rescanned
				// at top level, where only block headers have any effect. The parser does not
				// change this parts array, so the later header checks in this iteration do not
				// fire.
				if(parts[0] == "WEAPONSTAT")
				{
					int newIndex = ParseWeaponStats(mLinesList, parts, i);
					if(newIndex < 0)
                    {
                        continue;
                    }
					else
					{
						i = newIndex;
					}
				}
				
                if (parts[0] == "ARMORSTAT")
                {
					int newIndex = ParseArmorStats(mLinesList, parts, i);
					if(newIndex < 0)
                    {
                        continue;
                    }
					else
					{
						i = newIndex;
					}
				}
				
                if (parts[0] == "CHAPTERINFO")
                {
					int newIndex = ParseChapterInfo(mLinesList, parts, i);
					if(newIndex < 0)
                    {
                        continue;
                    }
					else
					{
						i = newIndex;
					}
				}         
				
                if (parts[0] == "ENEMYINFO")
				{
					int newIndex = ParseEnemyInfo(mLinesList, parts, i);
					if(newIndex < 0)
                    {
                        continue;
                    }
					else
					{
						i = newIndex;
					}
				}
				
                if (parts[0] == "UNLOCKITEMINFO")
				{
					int newIndex = ParseUnlockItemInfo(mLinesList, parts, i);
					if(newIndex < 0)
                    {
                        continue;
                    }
					else
					{
						i = newIndex;
					}
				}
				
                if (parts[0] == "DRAGONMINIGAMEINFO")
				{
					int newIndex = ParseDragonMiniGameInfo(mLinesList, parts, i);
					if(newIndex < 0)
                    {
                        continue;
                    }
					else
					{
						i = newIndex;
					}
				}
				
				if (parts[0] == "GAMEPADINFO")
				{
					int newIndex = ParseGamePadInfo(mLinesList, parts, i);
					if(newIndex < 0)
                    {
                        continue;
                    }
					else
					{
						i = newIndex;
					}
				}
				
                if (parts[0] == "LEVELMAXINFO")
				{
					int newIndex = ParseLevelMaxInfo(mLinesList, parts, i);
					if(newIndex < 0)
                    {
                        continue;
                    }
					else
					{
						i = newIndex;
					}
				}
			}
			
			// sort the item unlock list, from smallest experience to largest
			mUnlockItemInfo.Sort(delegate(UnlockItemInfo x, UnlockItemInfo y)
			{
				// CheckDuplicateUnlockItemInfo rejects repeated experience values, so this order
				// is strict. GetUnlockItemsIndex, UnlockedItemIndex and UnlockedItemName all rely
				// on it.
				return x.mUnlockExp.CompareTo(y.mUnlockExp);
			});
		}
        // ensure chapter 1 and 2 are available for default
        for (int i = 0; i < mChapterInfo.Count; i++)
        {
            ChapterInfo chapter = mChapterInfo[i];
            if (chapter != null)
            {
                // Names are matched exactly here, so a chapter written as chapter1 is not forced
                // available.
                if (chapter.mName == "Chapter1" && !chapter.mbAvailable)
	            {
                    chapter.mbAvailable = true;
	            }
                if (chapter.mName == "Chapter2" && !chapter.mbAvailable)
	            {
                    chapter.mbAvailable = true;
	            }
                // Any region count below 1 is raised to 1, including an unparsable REGION_COUNT,
                // which ConfigStringToInt turns into 0.
                if (chapter.mNumRegions < 1)
                {
					chapter.mNumRegions = 1;
                }
            }
        }
		Debug.Log("Added "+mWeaponStats.Count+ " Weapon Stats and "+mArmorStats.Count+" Armor Stats");
		Debug.Log("Added "+mChapterInfo.Count+" Chapter Info Entries and " +mEnemyInfo.Count+" Enemy Infos");
		Debug.Log("Added "+mUnlockItemInfo.Count+" Unlock Item Info and "+mDragonMiniGameInfo.Count+ " DragonMiniGame Entries");
		Debug.Log("Added "+mGamePadInfo.Count+" GamePad Info Entries");
		Debug.Log("Added "+mLevelMaxInfo.Count+" Level Max Info Entries");
        // The flag is set before SetupUnlockedItems runs, so parsing, sorting and the chapter
        // defaults are all done and marked complete when that call begins.
        mbInitialized = true;
        Onslaught.Instance.Options.SetupUnlockedItems();
	}
	
	/// <summary>
	/// Parses one WEAPONSTAT block from its header index. If parts[1] is not BEGIN, it returns -1
	/// at once. Keys are read until WEAPONSTAT = END, which adds the weapon unless its name is
	/// taken, and returns the END index even when a duplicate is rejected. Unknown keys and a
	/// WEAPONSTAT line whose value is not END are logged and skipped. Running off the last line
	/// returns -1 and discards the partial weapon.
	/// </summary>
	private int ParseWeaponStats(List<string> LinesList, string[] parts, int curr_index)
	{
		WeaponStat weapon = new WeaponStat();
		if(parts[1] == "BEGIN")
		{
			curr_index++;
			
			for(;curr_index<LinesList.Count;++curr_index)
			{
				string line = LinesList[curr_index];
				if(!GetParts(LinesList, ref parts, line))
                {
                    continue;
                }
					
				if(parts[0] == "WEAPONNAME")
				{
					weapon.mName = parts[1];
				}
				else if(parts[0] == "GUINAME")
				{
					weapon.mGUIName = parts[1];
				}
				else if(parts[0] == "ASSETNAME")
				{
					weapon.mAssetName = parts[1];
				}
				else if(parts[0] == "BASE_DAMAGE")
				{
					weapon.mBaseDamage = ConfigStringToFloat(parts[1], line);
				}
				else if(parts[0] == "CRITICAL_DAMAGE")
				{
					weapon.mCritChance = ConfigStringToFloat(parts[1], line);
				}
				else if(parts[0] == "LOCKED")
				{
					// LOCKED applies one value to all three slots 0 to 2 of mbLocked.
					// GetChapterItemStats later reads one of them by slotID.
					weapon.mbLocked[0] = ConfigStringToBool(parts[1], line);
					weapon.mbLocked[1] = ConfigStringToBool(parts[1], line);
					weapon.mbLocked[2] = ConfigStringToBool(parts[1], line);
				}
				else if(parts[0] == "WEAPONSTAT")
				{
					if(parts[1] == "END")
					{
						if(!CheckDuplicateWeaponStats(weapon))
						{
							mWeaponStats.Add(weapon);	
						}
						return curr_index;
					}
					else
					{
						Debug.LogError("END of previous WeaponStats not found at line  " + line);
					}
				}
				else
				{
					Debug.LogError("ParseWeaponStats ERROR! Unsupported command '" + parts[0] +"' found in WEAPONSTAT block!");	
				}
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Duplicates are detected by mName alone, so asset and GUI names may repeat.
	/// </summary>
	private bool CheckDuplicateWeaponStats(WeaponStat weapon)
	{
		for(int i=0;i<mWeaponStats.Count;++i)
		{
			if(weapon.mName == mWeaponStats[i].mName)
			{
				Debug.LogError("Duplicate WEAPONSTAT " + weapon.mName + " detected in gamesettings.txt!");
				Debug.LogError("Please fix this error before attempting to run the game!");
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Same block structure as ParseWeaponStats, for ARMORSTAT, with EVASION and DEFENSE as the
	/// float fields.
	/// </summary>
	private int ParseArmorStats(List<string> LinesList, string[] parts, int curr_index)
	{
		ArmorStat armor = new ArmorStat();
		if(parts[1] == "BEGIN")
		{
			curr_index++;
			
			for(;curr_index<LinesList.Count;++curr_index)
			{
				string line = LinesList[curr_index];
				if(!GetParts(LinesList, ref parts, line))
                {
                    continue;
                }
					
				if(parts[0] == "ARMORNAME")
				{
					armor.mName = parts[1];
				}
				else if(parts[0] == "GUINAME")
				{
					armor.mGUIName = parts[1];
				}
				else if(parts[0] == "ASSETNAME")
				{
					armor.mAssetName = parts[1];
				}
				else if(parts[0] == "EVASION")
				{
					armor.mEvasion = ConfigStringToFloat(parts[1], line);
				}
				else if(parts[0] == "DEFENSE")
				{
					armor.mDefense = ConfigStringToFloat(parts[1], line);
				}
				else if(parts[0] == "LOCKED")
				{
					armor.mbLocked[0] = ConfigStringToBool(parts[1], line);
					armor.mbLocked[1] = ConfigStringToBool(parts[1], line);
					armor.mbLocked[2] = ConfigStringToBool(parts[1], line);
				}
				else if(parts[0] == "ARMORSTAT")
				{
					if(parts[1] == "END")
					{
						if(!CheckDuplicateArmorStats(armor))
						{
							mArmorStats.Add(armor);	
						}
						return curr_index;
					}
					else
					{
						Debug.LogError("END of previous ArmorStats not found at line  " + line);
					}
				}
				else
				{
					Debug.LogError("ParseArmorStats ERROR! Unsupported command '" + parts[0] +"' found in ARMORSTAT block!");	
				}
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Keyed on mName, like the weapon check.
	/// </summary>
	private bool CheckDuplicateArmorStats(ArmorStat armor)
	{
		for(int i=0;i<mArmorStats.Count;++i)
		{
			if(armor.mName == mArmorStats[i].mName)
			{
				Debug.LogError("Duplicate ARMORSTAT " + armor.mName + " detected in gamesettings.txt!");
				Debug.LogError("Please fix this error before attempting to run the game!");
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Parses a CHAPTERINFO block with the same BEGIN/END rules. InitializeSettings may later
	/// override AVAILABLE and REGION_COUNT in its defaults pass.
	/// </summary>
	private int ParseChapterInfo(List<string> LinesList, string[] parts, int curr_index)
    {
		ChapterInfo chapter = new ChapterInfo();
		if(parts[1] == "BEGIN")
		{
			curr_index++;
			
			for(;curr_index<LinesList.Count;++curr_index)
			{
				string line = LinesList[curr_index];
				if(!GetParts(LinesList, ref parts, line))
                {
                    continue;
                }
					
				if(parts[0] == "CHAPTER")
				{
					chapter.mName = parts[1];
				}
				else if(parts[0] == "LEVEL_MAX")
				{
					chapter.mLevelMax = ConfigStringToInt(parts[1], line);
				}
                else if(parts[0] == "SPECIAL")
				{
					chapter.mSpecial = parts[1];
				}
				else if(parts[0] == "CREST")
				{
					chapter.mCrest = parts[1];
				}
				else if(parts[0] == "AVAILABLE")
				{
					chapter.mbAvailable = ConfigStringToBool(parts[1], line);
				}
				else if(parts[0] == "REGION_COUNT")
				{
					chapter.mNumRegions = ConfigStringToInt(parts[1], line);
				}
				else if(parts[0] == "CHAPTERINFO")
				{
					if(parts[1] == "END")
					{
						if(!CheckDuplicateChapterInfo(chapter))
						{
							mChapterInfo.Add(chapter);	
						}
						return curr_index;
					}
					else
					{
						Debug.LogError("END of previous ChapterInfo not found at line  " + line);
					}
				}
				else
				{
					Debug.LogError("ParseChapterInfo ERROR! Unsupported command '" + parts[0] +"' found in CHAPTERINFO block!");	
				}
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// The name match is exact and case-sensitive, so Chapter1 and CHAPTER1 would both be kept,
	/// even though GetChapterInfo(string) treats them as equal and returns the first.
	/// </summary>
	private bool CheckDuplicateChapterInfo(ChapterInfo chapter)
	{
		for(int i=0;i<mChapterInfo.Count;++i)
		{
			if(chapter.mName == mChapterInfo[i].mName)
			{
				Debug.LogError("Duplicate CHAPTERINFO " + chapter.mName + " detected in gamesettings.txt!");
				Debug.LogError("Please fix this error before attempting to run the game!");
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Parses an UNLOCKITEMINFO block. TYPE values are compared with their original case, unlike
	/// the keys.
	/// </summary>
	private int ParseUnlockItemInfo(List<string> LinesList, string[] parts, int curr_index)
	{
		UnlockItemInfo unlockItem = new UnlockItemInfo();
		if(parts[1] == "BEGIN")
		{
			curr_index++;
			
			for(;curr_index<LinesList.Count;++curr_index)
			{
				string line = LinesList[curr_index];
				if(!GetParts(LinesList, ref parts, line))
                {
                    continue;
                }
					
				if(parts[0] == "ITEMNAME")
				{
					unlockItem.mName = parts[1];
				}
				else if(parts[0] == "UNLOCK_EXP")
				{
					unlockItem.mUnlockExp = ConfigStringToInt(parts[1], line);
				}
				else if(parts[0] == "TYPE")
				{
					// Any TYPE other than exactly "Weapon" or "Armor" becomes kInvalid, including
					// misspellings.
					unlockItem.mType = parts[1] == "Weapon" ? 
						UnlockItemInfo.eType.kWeapon 
						: (parts[1] == "Armor" ? UnlockItemInfo.eType.kArmor : UnlockItemInfo.eType.kInvalid);
				}
                else if(parts[0] == "UNLOCK_ON_BOSS_DEATH")
				{
					unlockItem.mUnlockOnBossDeath = ConfigStringToBool(parts[1], line);
				}
				else if(parts[0] == "UNLOCKITEMINFO")
				{
					if(parts[1] == "END")
					{
						if(!CheckDuplicateUnlockItemInfo(unlockItem))
						{
							mUnlockItemInfo.Add(unlockItem);	
						}
						return curr_index;
					}
					else
					{
						Debug.LogError("END of previous UnlockItemInfo not found at line  " + line);
					}
				}
				else
				{
					Debug.LogError("ParseUnlockItemInfo ERROR! Unsupported command '" + parts[0] +"' found in UNLOCKITEMINFO block!");	
				}
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Rejects an item that repeats either a name or an unlock experience value. Unique values keep
	/// the later sort strict, so two items never share a threshold in UnlockedItemIndex.
	/// </summary>
	private bool CheckDuplicateUnlockItemInfo(UnlockItemInfo item)
	{
		for(int i=0;i<mUnlockItemInfo.Count;++i)
		{
			if(item.mName == mUnlockItemInfo[i].mName)
			{
				Debug.LogError("Duplicate UNLOCKITEMINFO " + item.mName + " detected in gamesettings.txt!");
				Debug.LogError("Please fix this error before attempting to run the game!");
				return true;
			}	
			
			if(item.mUnlockExp == mUnlockItemInfo[i].mUnlockExp)
			{
				Debug.LogError("UNLOCKITEMINFO " + item.mName +" and item " + mUnlockItemInfo[i].mName + " cannot have the same EXP in gamesettings.txt!");
				Debug.LogError("Please fix this error before attempting to run the game!");
				return true;	
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Parses an ENEMYINFO block. TYPE must be WEAK, STRONG, COMMANDER or BOSS in upper case. Any
	/// other value is logged and leaves mType at its default, which still counts toward the
	/// one-entry-per-type duplicate check.
	/// </summary>
	private int ParseEnemyInfo(List<string> LinesList, string[] parts, int curr_index)
	{	
		EnemyInfo enemy = new EnemyInfo();
		if(parts[1] == "BEGIN")
		{
			curr_index++;
			
			for(;curr_index<LinesList.Count;++curr_index)
			{
				string line = LinesList[curr_index];
				if(!GetParts(LinesList, ref parts, line))
                {
                    continue;
                }
					
				if(parts[0] == "TYPE")
				{
					if(parts[1] == "WEAK")
					{
						enemy.mType = enemyController.EnemyType.Weak;	
					}
					else if(parts[1] == "STRONG")
					{
						enemy.mType = enemyController.EnemyType.Strong;	
					}
					else if(parts[1] == "COMMANDER")
					{
						enemy.mType = enemyController.EnemyType.Commander;	
					}
					else if(parts[1] == "BOSS")
					{
						enemy.mType = enemyController.EnemyType.Boss;	
					}
					else
					{
						Debug.LogError("Enemy type " + parts[1] + " not supported!");
					}
				}
				else if(parts[0] == "EXPERIENCE")
				{
					enemy.mExperience = ConfigStringToFloat(parts[1], line);
				}
				else if(parts[0] == "ENEMYINFO")
				{
					if(parts[1] == "END")
					{
						if(!CheckDuplicateEnemyInfo(enemy))
						{
							mEnemyInfo.Add(enemy);
						}
						return curr_index;
					}
					else
					{
						Debug.LogError("END of previous EnemyInfo not found at line  " + line);
					}
				}
				else
				{
					Debug.LogError("ParseEnemyInfo ERROR! Unsupported command '" + parts[0] +"' found in ENEMYINFO block!");	
				}
			}
		}
		
		return -1;
	}
	
	private bool CheckDuplicateEnemyInfo(EnemyInfo enemy)
	{
		for(int i=0;i<mEnemyInfo.Count;++i)
		{
			// Keeps one entry per enemy type, which matches GetEnemyInfo returning the first match
			// by type.
			if(enemy.mType == mEnemyInfo[i].mType)
			{
				Debug.LogError("Duplicate ENEMYINFO " + enemy.mType + " detected in gamesettings.txt!");
				Debug.LogError("Please fix this error before attempting to run the game!");
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Parses the DRAGONMINIGAMEINFO block of tuning values, which mixes int and float fields.
	/// There is no duplicate check: a second block is still added and an error logged, but
	/// GetDragonMiniGameInfo returns only the first.
	/// </summary>
	private int ParseDragonMiniGameInfo(List<string> LinesList, string[] parts, int curr_index)
	{
		DragonMiniGameInfo dgInfo = new DragonMiniGameInfo();
		if(parts[1] == "BEGIN")
		{
			curr_index++;
			
			for(;curr_index<LinesList.Count;++curr_index)
			{
				string line = LinesList[curr_index];
				if(!GetParts(LinesList, ref parts, line))
                {
                    continue;
                }
					
				if(parts[0] == "COLUMNS")
				{
					dgInfo.mNumScreenCols = ConfigStringToInt(parts[1], line);
				}
				else if(parts[0] == "ROWS")
				{
					dgInfo.mNumScreenRows = ConfigStringToInt(parts[1], line);
				}
				else if(parts[0] == "ENEMYSPAWNRATE")
				{
					dgInfo.mEnemySpawnRate = ConfigStringToFloat(parts[1], line);
				}
				else if(parts[0] == "DRAGON_DELAY")
				{
					dgInfo.mDragonDelay = ConfigStringToFloat(parts[1], line);	
				}
				else if(parts[0] == "DRAGON_BURST")
				{
					dgInfo.mDragonBurst = ConfigStringToFloat(parts[1], line);	
				}
				else if(parts[0] == "DRAGON_MAX_LVL")
				{
					dgInfo.mDragonMaxLevel = ConfigStringToFloat(parts[1], line);	
				}
				else if(parts[0] == "DRAGON_OVERHEAT")
				{
					dgInfo.mDragonOverheat = ConfigStringToFloat(parts[1], line);	
				}
				else if(parts[0] == "DRAGON_INC_TIME")
				{
					dgInfo.mDragonFlameTimeInc = ConfigStringToFloat(parts[1], line);	
				}
				else if(parts[0] == "FIREBALL_SPEED")
				{
					dgInfo.mFireballSpeed = ConfigStringToFloat(parts[1], line);	
				}
				else if(parts[0] == "FIREBALL_DESTRUCT_TIME")
				{
					dgInfo.mFireballDestructTime = ConfigStringToFloat(parts[1], line);	
				}
				else if(parts[0] == "FIREBALL_DAMAGE")
				{
					dgInfo.mFireballDamage = ConfigStringToFloat(parts[1], line);	
				}
				else if(parts[0] == "DUD_SPEED")
				{
					dgInfo.mDudSpeed = ConfigStringToFloat(parts[1], line);	
				}
				else if(parts[0] == "DUD_DESTRUCT_TIME")
				{
					dgInfo.mDudDestructTime = ConfigStringToFloat(parts[1], line);	
				}
				else if(parts[0] == "SPLASH_DESTRUCT_TIME")
				{
					dgInfo.mSplashDestructTime = ConfigStringToFloat(parts[1], line);	
				}
				else if(parts[0] == "ENEMY_KILLS_TO_PROGRESS")
				{
					dgInfo.mEnemyKillsToProgress = ConfigStringToInt(parts[1], line);	
				}
				else if(parts[0] == "CROSSHAIR_SPEED")
				{
					dgInfo.mCrosshairSpeed = ConfigStringToFloat(parts[1], line);	
				}
				else if(parts[0] == "CROSSHAIR_OFFSET")
				{
					dgInfo.mCrosshairOffset = ConfigStringToFloat(parts[1], line);	
				}
				else if(parts[0] == "CROSSHAIR_COL")
				{
					dgInfo.mCrosshairCol = ConfigStringToInt(parts[1], line);	
				}
				else if(parts[0] == "CROSSHAIR_ROW")
				{
					dgInfo.mCrosshairRow = ConfigStringToInt(parts[1], line);	
				}
				else if(parts[0] == "DRAGONMINIGAMEINFO")
				{
					if(parts[1] == "END")
					{
						mDragonMiniGameInfo.Add(dgInfo);
						if(mDragonMiniGameInfo.Count > 1)
						{
							Debug.LogError("ParseDragonMiniGameInfo ERROR! There should be only 1 DragonMiniGameInfo entry!");
						}
						return curr_index;
					}
					else
					{
						Debug.LogError("END of previous DragonMiniGameInfo not found at line  " + line);
					}
				}
				else
				{
					Debug.LogError("ParseDragonMiniGameInfo ERROR! Unsupported command '" + parts[0] +"' found in DRAGONMINIGAMEINFO block!");	
				}
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Parses GAMEPADINFO, whose only key is DEFAULT_ON. As with the dragon block, extra blocks are
	/// added and an error is logged.
	/// </summary>
	private int ParseGamePadInfo(List<string> LinesList, string[] parts, int curr_index)
	{
		GamePadInfo gamePad = new GamePadInfo();
		if(parts[1] == "BEGIN")
		{
			curr_index++;
			
			for(;curr_index<LinesList.Count;++curr_index)
			{
				string line = LinesList[curr_index];
				if(!GetParts(LinesList, ref parts, line))
                {
                    continue;
                }
					
				if(parts[0] == "DEFAULT_ON")
				{
					gamePad.mDefaultOn = ConfigStringToBool(parts[1], line);
				}
				else if(parts[0] == "GAMEPADINFO")
				{
					if(parts[1] == "END")
					{
						mGamePadInfo.Add(gamePad);
						if(mGamePadInfo.Count > 1)
						{
							Debug.LogError("ParseGamePadInfo ERROR! There should be only 1 GamePadInfo entry!");
						}
						return curr_index;
					}
					else
					{
						Debug.LogError("END of previous GamePadInfo not found at line  " + line);
					}
				}
				else
				{
					Debug.LogError("ParseGamePadInfo ERROR! Unsupported command '" + parts[0] +"' found in GAMEPADINFO block!");	
				}
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Parses LEVELMAXINFO, which holds a single LEVEL_MAX value. The same one-entry rule as the
	/// other single-entry blocks applies.
	/// </summary>
	private int ParseLevelMaxInfo(List<string> LinesList, string[] parts, int curr_index)
	{
		LevelMaxInfo levelInfo = new LevelMaxInfo();
		if(parts[1] == "BEGIN")
		{
			curr_index++;
			
			for(;curr_index<LinesList.Count;++curr_index)
			{
				string line = LinesList[curr_index];
				if(!GetParts(LinesList, ref parts, line))
                {
                    continue;
                }
					
				if(parts[0] == "LEVEL_MAX")
				{
					levelInfo.mLevelMax = ConfigStringToInt(parts[1], line);
				}
				else if(parts[0] == "LEVELMAXINFO")
				{
					if(parts[1] == "END")
					{
						mLevelMaxInfo.Add(levelInfo);
						if(mLevelMaxInfo.Count > 1)
						{
							Debug.LogError("ParseLevelMaxInfo ERROR! There should be only 1 LevelMaxInfo entry!");
						}
						return curr_index;
					}
					else
					{
						Debug.LogError("END of previous LevelMaxInfo not found at line  " + line);
					}
				}
				else
				{
					Debug.LogError("ParseLevelMaxInfo ERROR! Unsupported command '" + parts[0] +"' found in LEVELMAXINFO block!");	
				}
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Splits one line inside a block into key and value using the header pass's rules. It skips
	/// empty lines, // lines and lines without exactly one '=', trims both sides, and strips quotes
	/// and trailing comments. parts is replaced by the split result before the length check, and
	/// callers use it only when the method returns true.
	/// </summary>
	public bool GetParts(List<string> LinesList, ref string[] parts, string line)
	{
		line.ToUpper();
		
		if(line == null) return false;
		if(line.Length == 0) return false;
		if(line.StartsWith("//")) return false;
		
		parts = line.Split('=');
		if(parts.Length != 2) return false;
		
		parts[0] = parts[0].Trim();
		parts[1] = parts[1].Trim();
		parts[1] = parts[1].Replace("\"", string.Empty);
		
		int index2 = parts[1].IndexOf("//");
		if(index2 == 0)
        {
            return false;
        }
		else if(index2 >= 1)
		{
			parts[1] = parts[1].Substring(0, index2);
			parts[1] = parts[1].Trim();
		}
		
		return true;
	}
	/// <summary>
	/// Looks an item up by name, weapons first and then armor. Returns 0 for a weapon, 1 for armor
	/// or -1 for neither. For a weapon, stat1 and stat2 receive base damage and crit chance; for
	/// armor, evasion and defense. The ref outputs are left untouched on -1. A locked item only
	/// logs a warning and still returns its stats.
	/// </summary>
	public int GetChapterItemStats(string name, int slotID, ref string guiName, ref float stat1, ref float stat2)
	{
		int cntr = -1;
		for(int i=0; i<mWeaponStats.Count; ++i)
		{
			if(name == mWeaponStats[i].mName)
			{
				cntr = 0;
				// slotID indexes mbLocked, which LOCKED fills at positions 0 to 2.
				if(mWeaponStats[i].mbLocked[slotID])
				{
					Debug.LogWarning("GetChapterItemStats: Item " + name + " is locked!");
				}
				guiName = mWeaponStats[i].mGUIName;
				stat1 = mWeaponStats[i].mBaseDamage;
				stat2 = mWeaponStats[i].mCritChance;
				break;
			}
		}
		// A name present in both lists resolves to the weapon, because armor is searched only when
		// no weapon matched.
		if(cntr < 0)
		{
			for(int i=0; i<mArmorStats.Count; ++i)
			{
				if(name == mArmorStats[i].mName)
				{
					cntr = 1;
					if(mArmorStats[i].mbLocked[slotID])
					{
						Debug.LogWarning("GetChapterItemStats: Item " + name + " is locked!");
					}
					guiName = mArmorStats[i].mGUIName;
					stat1 = mArmorStats[i].mEvasion;
					stat2 = mArmorStats[i].mDefense;
					break;
				}
			}
		}
		if(cntr < 0)
		{
			Debug.LogWarning("GetChapterItemStats: Item '" + name + "' Not Found!");
		}

		return cntr;
	}
	/// <summary>
	/// Finds the item with the highest threshold that exp has reached and that is not yet unlocked
	/// for slotID. It relies on the ascending sort from InitializeSettings. The first loop stops at
	/// the first threshold above exp, and the second walks down from there. With thresholds 100,
	/// 200 and 300 and exp 250, limit becomes 2 and index 2 is passed over because 300 &gt; 250.
	/// Index 1 is returned unless already unlocked; otherwise index 0 is tried.
	/// </summary>
	public int UnlockedItemIndex(int slotID, float exp)
	{
		// If every threshold is at or below exp, the downward search starts from the last item. An
		// empty list gives -1 here, so both loops are skipped.
		int limit = mUnlockItemInfo.Count - 1;
		for(int i=0; i<mUnlockItemInfo.Count; ++i)
		{
			if(mUnlockItemInfo[i].mUnlockExp > exp)
			{
				limit = i;
				break;
			}
		}
		for(int i=limit; i>=0; --i)
		{
			if(mUnlockItemInfo[i].mUnlockExp <= exp)
			{
				if(mUnlockItemInfo[i].IsItemUnlocked(slotID))
				{
					continue;
				}
				else
				{
					return i;
				}
			}
		}
		// Reached when every item within reach is already unlocked for this slot, or when exp is
		// below the smallest threshold.
		return -1;
	}
	/// <summary>
	/// Runs the same two-loop search as UnlockedItemIndex but returns the item's name, or None
	/// where that method would return -1.
	/// </summary>
	public string UnlockedItemName(int slotID, float exp)
	{
		int limit = mUnlockItemInfo.Count - 1;
		for(int i=0; i<mUnlockItemInfo.Count; ++i)
		{
			if(mUnlockItemInfo[i].mUnlockExp > exp)
			{
				limit = i;
				break;
			}
		}
		for(int i=limit; i>=0; --i)
		{
			if(mUnlockItemInfo[i].mUnlockExp <= exp)
			{
				if(mUnlockItemInfo[i].IsItemUnlocked(slotID))
				{
					continue;
				}
				else
				{
					return mUnlockItemInfo[i].mName;
				}
			}
		}
		return "None";
	}
	public void DestroySettings()
	{
		
	}

	private void SetDefaultSettings()
	{
			
	}
}
