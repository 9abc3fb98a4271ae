using UnityEngine;


using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A data model of all persistent character data (not including options and PlayerPrefs).
/// The fields here are loaded from and saved to an encrypted key=value save file.
/// </summary>
public class CharacterPersistentData {
  public float mMaxHealth = 100;
  public float mMaxMana = 100;
  public float mHealth = 100;
  public float mMana = 0;
  public float mLevel = 0;
  public int mExperience = 0;
  public int mCheckpoint = -1;
  public string mCostume;
  public string mWeapon;
  public string mChapter;
  public string mRegion;
  public byte[] mCompleted = null;


  public int mItems = 0;
  public ArrayList mItemList = new ArrayList();
  public int mTotalKills = 0;
  public int mCurrKills = 0;


  public List<string> mUnlockedItems = new List<string>();

  public string mHighestRegion;
  public bool[] mbEntireChapter = null;
  public int mVersion = 0;
  public bool[] mbViewed = null;
  Dictionary<string, bool> mRegionsViewed = new Dictionary<string, bool>();
  public Dictionary<string, bool> RegionsViewedDictionary { get { return mRegionsViewed; } }

  /// <summary>
  /// List of unlocked items that are not previously known
  /// </summary>
  public List<string> mUnlocksNotSeen = new List<string>();

  // temporary storage for lines loaded from, or to be saved to, a save file
  private List<string> mLineList = new List<string>();

  // stats
  public int mUnlockedCount = 0;


  // new stats
  public int mSoldierKills = 0;
  public int mVasesBroken = 0;
  public float mPlayingTime = 0;
  public int mHazardHits = 0;


  /// <summary>
  /// Convert String to Float
  /// </summary>
  /// <param name="s">string</param>
  /// <param name="line">line being processed</param>
  /// <returns>Float value of the string, or 0 if it cannot be converted.</returns>
  float ConfigStringToFloat(string s, string line) {
    // Parsing uses the current culture, so a value written under one decimal separator may fail
    // here and come back as 0.
    float ff = 0.0f;
    try {
      ff = float.Parse(s);
    }
    catch (Exception) {
      Debug.Log("CharacterData: " + line + " Unable to convert to float:" + s + " in line " + line);
    }
    return ff;
  }


  /// <summary>
  /// Convert string to Integer.
  /// </summary>
  /// <param name="s">string</param>
  /// <param name="line">line being processed</param>
  /// <returns>Integer value of the string, or 0 if it cannot be converted.</returns>
  int ConfigStringToInt(string s, string line) {
    int dd = 0;
    try {
      dd = int.Parse(s);
    }
    catch (Exception) {
      Debug.Log("CharacterData: Unable to convert to int:" + s + " in line " + line);
    }
    return dd;
  }


  /// <summary>
  /// Convert String to Bool
  /// </summary>
  /// <param name="s">string</param>
  /// <param name="line">line being processed</param>
  /// <returns>True if the string is "True", otherwise false.</returns>
  bool ConfigStringToBool(string s, string line) {
    bool ff = false;
    try {
      // Matches only the exact text "True", which is how bool.ToString writes true; any other
      // text, including "true", reads as false.
      ff = (s == "True") ? true : false;
    }
    catch (Exception) {
      Debug.Log("CharacterData: Unable to convert to bool:" + s + " in line " + line);
    }
    return ff;
  }


  /// <summary>
  /// Loads data from one of the six PersistentData files.
  /// </summary>
  /// <param name="path">Path to folder containing one of the 6 data save item files</param>
  /// <param name="index">index of file to more specifically lookup.</param>
  /// <returns>true if the file was found and read.</returns>
  public bool LoadCharacterData(string path, int index) {

    // The slot file name is path/CharData<index>.txt, e.g. index 2 gives CharData2.txt; the save
    // method builds the same name.
    string fileName = path + "/" + "CharData" + index + ".txt";
    if ( !File.Exists(fileName)) {
      return false;
    }
    FileStream fileStream = File.OpenRead(fileName);
    if (fileStream == null) {
      Debug.LogWarning(fileName + " Save Data file not found ERROR!");
      return false;
    }
    byte[] data = new byte[fileStream.Length];
    fileStream.Read(data, 0, (int)fileStream.Length);
    fileStream.Close();

    // The file on disk is encrypted, so it is decrypted in memory before it is read as lines.
    byte[] aEncrFile = Onslaught.Instance.PersistentData.DecryptFile(data);
    MemoryStream memoryStream = new MemoryStream(aEncrFile);
    StreamReader srLines = new StreamReader(memoryStream);

    if (srLines != null) {
      this.mLineList.Clear();
      string fileLine = srLines.ReadLine();
      while (fileLine != null) {
        // Lines are appended to mLineList, which is cleared first so only this file's lines are
        // walked.
        mLineList.Add(fileLine);
        fileLine = srLines.ReadLine();
      }
      Debug.Log("File: " + fileName + " - Found: " + mLineList.Count + " lines");
      // These lists are cleared because the loop below only adds to them; other fields keep their
      // current values when their key is absent.
      mItemList.Clear();
      mUnlockedItems.Clear();
      mUnlocksNotSeen.Clear();

      int i = 0;
      foreach (string line in this.mLineList) {
        if (string.IsNullOrEmpty(line)) continue;
        if (line.StartsWith("//")) continue;
        // A line with no '=' or more than one '=' is skipped, so a value that contains '=' cannot
        // be stored.
        string[] temp = line.Split(new char[] { '=' });
        if (temp.Length != 2) continue;
        temp[0] = temp[0].Trim();
        temp[1] = temp[1].Trim();
        // Quotes are removed so that quoted values read the same as unquoted ones.
        temp[1] = temp[1].Replace("\"", string.Empty);
        if (temp[0] == "LEVEL") {
          this.mLevel = ConfigStringToFloat(temp[1], line);
        }

        if (temp[0] == "MAXHEALTH") {
          this.mMaxHealth = ConfigStringToFloat(temp[1], line);
        }
        if (temp[0] == "MAXMANA") {
          this.mMaxMana = ConfigStringToFloat(temp[1], line);
        }
        if (temp[0] == "EXPERIENCE") {
          this.mExperience = ConfigStringToInt(temp[1], line);
        }
        if (temp[0] == "CHECKPOINT") {
          this.mCheckpoint = ConfigStringToInt(temp[1], line);
        }
        if (temp[0] == "COSTUME") {
          this.mCostume = temp[1];
        }
        if (temp[0] == "WEAPON") {
          this.mWeapon = temp[1];
        }
        if (temp[0] == "CHAPTER") {
          this.mChapter = temp[1];
        }
        if (temp[0] == "REGION") {
          this.mRegion = temp[1];
        }
        if (temp[0] == "TOTALKILLS") {
          this.mTotalKills = ConfigStringToInt(temp[1], line);
        }
        if (temp[0] == "CURRKILLS") {
          this.mCurrKills = ConfigStringToInt(temp[1], line);
        }
        if (temp[0] == "COMPLETED_0") {
          // The array is not created here; mCompleted must already hold at least five entries
          // before loading.
          this.mCompleted[0] = (byte)ConfigStringToInt(temp[1], line);
        }
        if (temp[0] == "COMPLETED_1") {
          this.mCompleted[1] = (byte)ConfigStringToInt(temp[1], line);
        }
        if (temp[0] == "COMPLETED_2") {
          this.mCompleted[2] = (byte)ConfigStringToInt(temp[1], line);
        }
        if (temp[0] == "COMPLETED_3") {
          this.mCompleted[3] = (byte)ConfigStringToInt(temp[1], line);
        }
        if (temp[0] == "COMPLETED_4") {
          this.mCompleted[4] = (byte)ConfigStringToInt(temp[1], line);
        }
        if (temp[0] == "ITEMS") {
          this.mItems = ConfigStringToInt(temp[1], line);
        }
        if (temp[0] == "ITEMLIST") {
          // ITEMS must come before the ITEMLIST lines, because i counts against mItems; the save
          // writes them in that order.
          if (i < this.mItems) {
            int itemList = ConfigStringToInt(temp[1], line);
            this.mItemList.Add(itemList);
            i++;
          } else {
            Debug.LogError("Found more mItems than were originally saved!");
          }
        }
        if (temp[0] == "HIGHESTREGION") {
          this.mHighestRegion = temp[1];
        }
        if (temp[0] == "ENTIRE_CHAP_0") {
          // mbEntireChapter, like mbViewed, must already hold five entries before loading.
          this.mbEntireChapter[0] = ConfigStringToBool(temp[1], line);
        }
        if (temp[0] == "ENTIRE_CHAP_1") {
          this.mbEntireChapter[1] = ConfigStringToBool(temp[1], line);
        }
        if (temp[0] == "ENTIRE_CHAP_2") {
          this.mbEntireChapter[2] = ConfigStringToBool(temp[1], line);
        }
        if (temp[0] == "ENTIRE_CHAP_3") {
          this.mbEntireChapter[3] = ConfigStringToBool(temp[1], line);
        }
        if (temp[0] == "ENTIRE_CHAP_4") {
          this.mbEntireChapter[4] = ConfigStringToBool(temp[1], line);
        }
        if (temp[0] == "VERSION") {
          this.mVersion = ConfigStringToInt(temp[1], line);
        }
        if (temp[0] == "UNLOCKITEM") {
          this.mUnlockedItems.Add(temp[1]);
        }
        if (temp[0] == "VIEWED_0") {
          this.mbViewed[0] = ConfigStringToBool(temp[1], line);
        }
        if (temp[0] == "VIEWED_1") {
          this.mbViewed[1] = ConfigStringToBool(temp[1], line);
        }
        if (temp[0] == "VIEWED_2") {
          this.mbViewed[2] = ConfigStringToBool(temp[1], line);
        }
        if (temp[0] == "VIEWED_3") {
          this.mbViewed[3] = ConfigStringToBool(temp[1], line);
        }
        if (temp[0] == "VIEWED_4") {
          this.mbViewed[4] = ConfigStringToBool(temp[1], line);
        }
        if (temp[0] == "UNLOCKCOUNT") {
          this.mUnlockedCount = ConfigStringToInt(temp[1], line);
        }
        if (temp[0] == "STONE_SOLDIERS") {
          this.mSoldierKills = ConfigStringToInt(temp[1], line);
        }
        if (temp[0] == "VASES_BROKEN") {
          this.mVasesBroken = ConfigStringToInt(temp[1], line);
        }
        if (temp[0] == "PLAYING_TIME") {
          this.mPlayingTime = ConfigStringToFloat(temp[1], line);
        }
        if (temp[0] == "HAZARD_HITS") {
          this.mHazardHits = ConfigStringToInt(temp[1], line);
        }
        // Any key containing CHAPTER, REGION and VIEWED is kept as a region-viewed flag; a repeated
        // key keeps the last value read.
        if (temp[0].Contains("CHAPTER") && temp[0].Contains("REGION") && temp[0].Contains("VIEWED")) {
          //this is to handle the Region_Viewed_Star notifications
          mRegionsViewed[temp[0]] = ConfigStringToBool(temp[1], line);
        }

        if (temp[0] == "UNLOCKNOTSEEN") {
          mUnlocksNotSeen.Add(temp[1]);
        }
      }
      srLines.Close();
      // The counts are only logged against the settings' unlock total; the loaded lists are kept
      // as they are.
      if (mUnlockedItems.Count > Onslaught.Instance.GameSettings.UnlockItemInfoCount) {
        Debug.LogError("Unlocked Item Count " + mUnlockedItems.Count + " mismatch with GameSettings' UnlockItemInfoCount " + Onslaught.Instance.GameSettings.UnlockItemInfoCount + " in Save File " +  fileName);
        Debug.LogError("Possible duplicates in save file or cheat detected!");
      }
      if (mUnlocksNotSeen.Count > Onslaught.Instance.GameSettings.UnlockItemInfoCount) {
        Debug.LogError("Unlocked Item Count " + mUnlocksNotSeen.Count + " mismatch with GameSettings' UnlockItemInfoCount " + Onslaught.Instance.GameSettings.UnlockItemInfoCount + " in Save File " + fileName);
        Debug.LogError("Possible duplicates in save file or cheat detected!");
      }
    } else {
      Debug.LogError("ERROR opening Character Save File " + fileName);
      return false;
    }
    return true;
  }


  /// <summary>
  /// Saves data to one of the six PersistentData files.
  /// </summary>
  /// <param name="path">Path to the folder holding the save files.</param>
  /// <param name="index">file being saved to.</param>
  /// <returns>void</returns>
  public void SaveCharacterData(string path, int index, bool bCopyUnseenUnlocks = false) {

    string fileName = path + "/" + "CharData" + index + ".txt";
    // FileMode.Create truncates an existing slot file before any data is written.
    FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
    if (fileStream == null) {
      Debug.LogError("CharacterData: Fatal Error creating file " + fileStream);
      return;
    }

    // Each save stamps the current file version, whatever version was loaded.
    mVersion = Onslaught.Instance.CurrentPersistFileVersion;

    StreamWriter streamWriter = new StreamWriter(fileStream);
    if (streamWriter != null) {

      // When the flag is set, unseen unlocks are merged into the unlocked list without duplicates
      // and are then dropped from the file.
      if (bCopyUnseenUnlocks) {
        //copy the unseen to the unlocked, then clear the list
        for (int i = 0; i < mUnlocksNotSeen.Count; ++i) {
          if (!mUnlockedItems.Contains(mUnlocksNotSeen[i])) {
            mUnlockedItems.Add(mUnlocksNotSeen[i]);
          }
        }
        mUnlocksNotSeen.Clear();
      }

      this.mLineList.Clear();

      // append all of the lines we want to save into the array
      this.mLineList.Add("LEVEL=" + this.mLevel);
      this.mLineList.Add("MAXHEALTH=" + this.mMaxHealth);
      this.mLineList.Add("MAXMANA=" + this.mMaxMana);
      this.mLineList.Add("EXPERIENCE=" + this.mExperience);
      this.mLineList.Add("CHECKPOINT=" + this.mCheckpoint);
      this.mLineList.Add("COSTUME=" + this.mCostume);
      this.mLineList.Add("WEAPON=" + this.mWeapon);
      this.mLineList.Add("CHAPTER=" + this.mChapter);
      this.mLineList.Add("REGION=" + this.mRegion);
      this.mLineList.Add("TOTALKILLS=" + this.mTotalKills);
      this.mLineList.Add("CURRKILLS=" + this.mCurrKills);
      this.mLineList.Add("COMPLETED_0=" + this.mCompleted[0]);
      this.mLineList.Add("COMPLETED_1=" + this.mCompleted[1]);
      this.mLineList.Add("COMPLETED_2=" + this.mCompleted[2]);
      this.mLineList.Add("COMPLETED_3=" + this.mCompleted[3]);
      this.mLineList.Add("COMPLETED_4=" + this.mCompleted[4]);
      this.mLineList.Add("HIGHESTREGION=" + this.mHighestRegion);
      this.mLineList.Add("VERSION=" + this.mVersion);
      this.mLineList.Add("ENTIRE_CHAP_0=" + this.mbEntireChapter[0]);
      this.mLineList.Add("ENTIRE_CHAP_1=" + this.mbEntireChapter[1]);
      this.mLineList.Add("ENTIRE_CHAP_2=" + this.mbEntireChapter[2]);
      this.mLineList.Add("ENTIRE_CHAP_3=" + this.mbEntireChapter[3]);
      this.mLineList.Add("ENTIRE_CHAP_4=" + this.mbEntireChapter[4]);
      this.mLineList.Add("VIEWED_0=" + this.mbViewed[0]);
      this.mLineList.Add("VIEWED_1=" + this.mbViewed[1]);
      this.mLineList.Add("VIEWED_2=" + this.mbViewed[2]);
      this.mLineList.Add("VIEWED_3=" + this.mbViewed[3]);
      this.mLineList.Add("VIEWED_4=" + this.mbViewed[4]);

      this.mLineList.Add("ITEMS=" + this.mItems);
      // Writes exactly mItems entries; mItemList must hold at least that many or indexing throws.
      for (int i = 0; i < this.mItems; ++i) {
        this.mLineList.Add("ITEMLIST=" + this.mItemList[i]);
      }
      for (int i = 0; i < this.mUnlockedItems.Count; ++i) {
        this.mLineList.Add("UNLOCKITEM=" + this.mUnlockedItems[i]);
      }
      this.mLineList.Add("UNLOCKCOUNT=" + mUnlockedCount);


      this.mLineList.Add("STONE_SOLDIERS=" + mSoldierKills);
      this.mLineList.Add("VASES_BROKEN=" + mVasesBroken);
      // N4 writes four decimals with group separators, e.g. 1234.5 becomes "1,234.5000" in a
      // culture that uses commas.
      this.mLineList.Add("PLAYING_TIME=" + mPlayingTime.ToString("N4"));
      this.mLineList.Add("HAZARD_HITS=" + mHazardHits);

      foreach (KeyValuePair<string, bool> keyVal in mRegionsViewed) {
        mLineList.Add(keyVal.Key + "=" + keyVal.Value);
      }

      if (!bCopyUnseenUnlocks) {
        //this is a normal save, so store off the ones we haven't seen yet
        for (int i = 0; i < this.mUnlocksNotSeen.Count; ++i) {
          this.mLineList.Add("UNLOCKNOTSEEN=" + this.mUnlocksNotSeen[i]);
        }
      }

      foreach (string line in this.mLineList) {
        streamWriter.WriteLine(line);
      }
      // The writer must be closed so the plain text is flushed to disk before EncryptFile reads
      // the file back by name.
      streamWriter.Close();

      Onslaught.Instance.PersistentData.EncryptFile(fileName);

    } else {
      Debug.LogError("CharacterData: Error opening Save File for write!");
    }
  }


  /// <summary>
  /// Unlocks every saved item for the given index, then trims unseen notices that are already
  /// unlocked in the current save slot.
  /// </summary>
  public void RestoreUnlockedItems(int index) {
    //restore the items that are actually unlocked
    for (int i = 0; i < mUnlockedItems.Count; ++i) {
      if (mUnlockedItems[i] != string.Empty && mUnlockedItems[i] != "None") {
        UnlockItemInfo info = Onslaught.Instance.GameSettings.GetUnlockItemInfo(mUnlockedItems[i]);
        if (info != null) {
          info.Unlock(index);
        }
      }
    }

    int slot = Onslaught.Instance.Options.SaveSlot;

    //remove any items from our unseen notifications that have already been unlocked in this profile
    for (int i = mUnlocksNotSeen.Count - 1; i >= 0; --i) {
      if (i < mUnlocksNotSeen.Count && mUnlocksNotSeen[i] != string.Empty && mUnlocksNotSeen[i] != "None") {
        UnlockItemInfo info = Onslaught.Instance.GameSettings.GetUnlockItemInfo(mUnlocksNotSeen[i]);
        if (info != null) {
          if (info.IsItemUnlocked(slot)) {
            // Remove deletes the first equal string, which may sit at an earlier index than i if
            // the list holds duplicates.
            mUnlocksNotSeen.Remove(mUnlocksNotSeen[i]);
          } else {
            //set this item unseen in the active profile (normally happens already as we copy from wherever into the profile)
            info.Unlock(index);
          }
        }
      }
    }
  }
}
