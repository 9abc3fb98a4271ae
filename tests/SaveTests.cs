/*
 * Tests that progress and options outlive a restart of the start program. Each test takes a fresh
 * folder from NewDataFolder and drives the game with Start and Press. It saves through TriggerSave
 * or the menus, then calls Start again on the same folder and checks the Story screen,
 * PersistentData or PlayerPrefs. SaveChapterOneProgress is the shared first run: it leaves slot 0
 * in chapter 1 with 300 experience. State is carried between runs only by the files under
 * SaveFileBasePath and by PlayerPrefs, so every check comes after a second Start.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;
using static TestGame;

// Progress in the save files and options in PlayerPrefs survive a restart of the start program.
public class SaveTests
{
	/// <summary>
	/// Recomputed on every read, so it uses SaveFileBasePath as it stands at that moment.
	/// </summary>
	static string CharData0 { get { return Path.Combine(onslaughtMain.SaveFileBasePath, "CharData0.txt"); } }

	// A first run that plays into chapter 1: Campaign with no save starts it, its first region saves.
	static void SaveChapterOneProgress(string data)
	{
		onslaughtMain main = Start(data);
		Press("Select");
		// The 300 set here, before the save, is the experience the later tests expect to read back
		// from slot 0.
		ChapterScene("chapter1", 3).Experience = 300;
		main.TriggerSave(null);
	}

	[Fact]
	public void ProgressSavedInChaptersShowsOnTheStoryScreenAfterARestart()
	{
		string data = NewDataFolder();
		onslaughtMain main = Start(data);
		Press("Select");                       // Campaign with no save: Story starts chapter1
		characterStats stats = ChapterScene("chapter1", 1);
		stats.Experience = (int)main.GetLevelUpValueForNextLevel(main.GameSettings.GetLevelMaxInfo().mLevelMax - 1); // the most experience reaches
		// This unlock, driven by the experience and its level, is what lets the final assert find
		// "Cragmore's Rage" unlocked.
		main.UnlockItemFromExperienceGain(stats.Experience, main.GetLevelFromExperience(stats.Experience));
		main.ActiveChapter.Player.AddComponent<InventoryManager>().Acquire(InventoryManager.Item.kGateKey);
		main.TriggerSave(null);                // the region's checkpoint save (region.cs)
		main.ActiveChapter.ChapterComplete();  // the boss dies: completion recorded and saved
		Engine.Run(100);
		main.LoadNextRegion();                 // Continue on the chapter complete screen: UpdateSavedRegion("chapter2", 1)
		Engine.Run(3);
		ChapterScene("chapter2", 4).Experience = stats.Experience;
		main.TriggerSave(null);                // chapter2's first region saves: UpdateHighestRegion

		// A second Start on the same folder, so only what reached disk or PlayerPrefs can show up.
		main = Start(data);
		Press("Select");
		Assert.True(Shows("m_chapter_2_1_slot"));
		Assert.Contains(GUI.LastFrameControls, c => c.StyleName == "LastSaveText" && c.Text == File.GetLastWriteTime(CharData0).ToString());
		Assert.Equal(new[] { "Game Options", "Continue", "Chapter Select", "Character Customize", "Delete Game" }, Buttons());
		CharacterPersistentData slot = main.PersistentData.mCharacters[0];
		// All four values sit in one assert, so a failure shows them side by side.
		Assert.Equal(new object[] { stats.Experience, 1, "chapter2_Region1", (int)InventoryManager.Item.kGateKey },
			new object[] { slot.mExperience, (int)slot.mCompleted[0], slot.mHighestRegion, slot.mItemList[0] });
		Assert.True(main.GameSettings.GetUnlockItemInfo("Cragmore's Rage").IsItemUnlocked(0));
	}

	[Fact]
	public void SlotOfAnOlderVersionLoadsWithItsPlayingTimeAndHazardHitsReset()
	{
		string data = NewDataFolder();
		SaveChapterOneProgress(data);
		LoadSavePersistentData persist = Onslaught.Instance.PersistentData;
		// The file is decrypted, edited as text, then encrypted again with the game's own routine,
		// so the next Start still reads it.
		string text = Encoding.UTF8.GetString(persist.DecryptFile(File.ReadAllBytes(CharData0)));
		File.WriteAllText(CharData0, text.Replace("VERSION=4116", "VERSION=4000").Replace("HAZARD_HITS=0", "HAZARD_HITS=7"));
		persist.EncryptFile(CharData0);

		onslaughtMain main = Start(data);
		Press("Select");
		Assert.True(Shows("m_chapter_1_1_slot"));
		// The older version number is kept and the hazard hits are set back to 0, while the 300
		// experience shows the rest of the slot survived.
		Assert.Equal(new[] { 4000, 0, 300 }, new[] { main.PersistentData.mCharacters[0].mVersion, main.PersistentData.mCharacters[0].mHazardHits, main.PersistentData.mCharacters[0].mExperience });
	}

	[Fact]
	public void SaveFileNotEncryptedByTheGameStopsTheStoryScreenButNotTheStart()
	{
		string data = NewDataFolder();
		Start(data);
		Directory.CreateDirectory(onslaughtMain.SaveFileBasePath);
		// Written as plain text, not through EncryptFile; the start menu still appears because
		// nothing reads the slot until Campaign is chosen.
		File.WriteAllText(Path.Combine(onslaughtMain.SaveFileBasePath, "SavData.txt"), "CURRENTSLOT=0\nVALIDSLOTS=1\nVERSION=4116\n");

		Start(data);
		Assert.Equal(new[] { "Campaign", "Options", "Credits" }, Buttons());
		Press("Select");
		// First() throws when Engine recorded no exception, so this also fails if the read
		// succeeds.
		Assert.IsAssignableFrom<CryptographicException>(Engine.Exceptions.First());
		Press("Back");
		Assert.Equal(new[] { "Campaign", "Options", "Credits" }, Buttons());
	}

	[Fact]
	public void DeletingTheGameOnTheStoryScreenClearsTheSlotOnDisk()
	{
		string data = NewDataFolder();
		SaveChapterOneProgress(data);
		onslaughtMain main = Start(data);
		Press("Select");
		Press(KeyCode.UpArrow);                // from Continue up to Delete Game
		Press("Select");
		Press(KeyCode.LeftArrow);              // No is preselected
		Press("Select");
		Assert.Equal(new[] { "Campaign", "Options", "Credits" }, Buttons());

		main = Start(data);
		Press("Select");                       // the slot read from disk holds no progress: a new game starts
		// Chapter "chapter0" with 0 experience is the blank slot, and Campaign then asks for
		// chapter1 as a new game.
		Assert.Equal(new object[] { "chapter0", 0 }, new object[] { main.PersistentData.mCharacters[0].mChapter, main.PersistentData.mCharacters[0].mExperience });
		Assert.Contains("chapter1", Application.LevelsRequested);
	}

	[Fact]
	public void OptionsChangedOnTheOptionsScreenAreAppliedAtTheNextStart()
	{
		string data = NewDataFolder();
		Start(data, "Gamepad"); onslaughtMain main = Onslaught.Instance;
		Assert.True(main.Options.UseGamepad);  // gamesettings: the pad is on by default
		Press(KeyCode.DownArrow);
		Press("Select");                       // Options
		Press(KeyCode.RightArrow);             // music 30 -> 40
		Press(KeyCode.DownArrow);
		Press(KeyCode.LeftArrow);              // effects 100 -> 90
		Press(KeyCode.DownArrow);
		Press("Select");                       // gamepad off
		Press("Back");

		Start(data, "Gamepad"); main = Onslaught.Instance;
		// The volumes are stored on a 0 to 100 scale and applied as fractions: 40 gives the Music
		// source 0.4 and 90 gives the listener 0.9.
		Assert.Equal(new[] { 40, 90, 1 }, new[] { PlayerPrefs.GetInt("musicvolume"), PlayerPrefs.GetInt("soundfxvolume"), PlayerPrefs.GetInt("usergamepadoverride") });
		Assert.Equal(0.4f, GameObject.Find("Music").GetComponent<AudioSource>().volume, 3);
		Assert.Equal(0.9f, AudioListener.volume, 3);
		Assert.False(main.Options.UseGamepad);
	}

	[Fact]
	public void ArenaLeavesTheSaveFilesAsTheyWere()
	{
		string data = NewDataFolder();
		SaveChapterOneProgress(data);
		byte[] saved = File.ReadAllBytes(CharData0);

		onslaughtMain main = Start(data);
		// The arena is loaded directly, and its save and region update must leave slot 0's bytes
		// unchanged.
		main.StartCoroutine(main.LoadChapter("arena1"));
		Engine.Run(3);
		ChapterScene("arena1", 1).Experience = 5000;
		main.TriggerSave(null);
		main.UpdateSavedRegion("chapter3", 2);
		Assert.Equal(saved, File.ReadAllBytes(CharData0));

		main = Start(data);
		Press("Select");
		Assert.True(Shows("m_chapter_1_1_slot"));
		Assert.Equal(300, main.PersistentData.mCharacters[0].mExperience);
	}
}
