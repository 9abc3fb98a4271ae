using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class FrontEndTests
{
	static readonly string[] MainMenu = { "Campaign", "Options", "Credits" };

	static GUIControl Focused() { return GUI.LastFrameControls.Single(c => c.Focused); }
	static string LastLevel() { return Application.LevelsRequested.Last(); }

	// A click at a point of the 1366x768 GUI space, as the start program's `click X Y`.
	static void Click(float x, float y)
	{
		Input.SetMouse(new Vector2(x * Screen.width / 1366f, Screen.height - y * Screen.height / 768f), false);
		Input.PressKey(KeyCode.Mouse0);
		Engine.Run(3);
	}

	// A saved game made the game's way: Campaign with no save asks for chapter1 (then for the chapter to play), and the
	// chapter's scene plays to a checkpoint in its region: its root (tag Chapter) with loader and player, the loader asking
	// for the region, the checkpoint's TriggerSave (region.cs:264); a completed chapter then records and saves it as
	// chapterBase.ChapterComplete does.
	static string SavedGame(string chapter = "chapter1", int region = 1, bool complete = false)
	{
		string data = NewDataFolder();
		Start(data);
		Press("Select");
		onslaughtMain main = Onslaught.Instance;
		if (chapter != "chapter1") { main.StartCoroutine(main.LoadChapter(chapter)); Engine.Run(3); }
		ChapterScene(chapter, region, region);
		main.TriggerSave(null);
		if (complete && main.RecordChapterCompletion()) main.SaveCharacterData(main.Options.SaveSlot, true, false);
		return data;
	}

	[Fact]
	public void StartReachesMainMenuWithItsMusicAndSounds()
	{
		Start();
		Assert.Equal(MainMenu, Buttons());
		Assert.Equal("Amira_MainTheme", GameObject.Find("Music").GetComponent<AudioSource>().clip.name);
		AudioSource sounds = GameObject.Find("GUIAudio").GetComponent<AudioSource>();
		Assert.False(sounds.isPlaying);
		Press(KeyCode.DownArrow);              // the move sound
		Assert.True(sounds.isPlaying);
	}

	[Fact]
	public void CampaignWithNoSaveOpensLoadingAndAsksForChapterOne()
	{
		Start();
		Input.PressButton("Select");
		Engine.Run(3);
		Assert.Contains("chapter1", Application.LevelsRequested);
		Assert.Contains(GUI.LastFrameControls, c => c.TextureName == "Loading_Text");
	}

	[Fact]
	public void CampaignWithSaveOpensStoryWhoseChoicesLeadOn()
	{
		string data = SavedGame();
		Start(data);
		Press("Select");
		Assert.Equal(new[] { "Game Options", "Continue", "Chapter Select", "Character Customize", "Delete Game" }, Buttons());
		Press("Back");
		Assert.Equal(MainMenu, Buttons());
		Press("Select");
		Press(KeyCode.A);
		Assert.Equal("chapter1", LastLevel());

		Start(data);
		Press("Select");
		Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.A);
		Assert.Equal("characterCustomization", LastLevel());

		Start(data);
		Press("Select");
		Click(875, 557); // Delete Game
		Assert.True(Shows("m_game_delete_conf"));
		Click(584, 411); // Yes
		Assert.Equal(MainMenu, Buttons());
		Press("Select");
		Assert.True(Shows("Loading_Text"));
		Assert.Equal(new[] { "chapter1" }, Application.LevelsRequested);
	}

	[Fact]
	public void ChapterSelectMovesBetweenRegionsReachedAndLoadsOne()
	{
		string data = SavedGame("chapter1", 2);
		Start(data);
		Press("Select");
		Press(KeyCode.DownArrow, KeyCode.A);
		Assert.Equal("m_chapter_1_2_slot", Focused().TextureName);
		Press(KeyCode.RightArrow, KeyCode.LeftArrow);
		Engine.Run(20);
		Assert.Equal("m_chapter_1_1_slot", Focused().TextureName);
		Press(KeyCode.A);
		Assert.Equal("chapter1", LastLevel());

		// Region 1 is now the saved one: going on to region 2 (reached before) loses that progress, so it asks first.
		Start(data);
		Press("Select");
		Press(KeyCode.DownArrow, KeyCode.A, KeyCode.RightArrow);
		Engine.Run(20);
		Press(KeyCode.A);
		Assert.True(Shows("m_game_areyousure"));
		Press(KeyCode.LeftArrow, KeyCode.A);
		Assert.Equal(new[] { "chapter1" }, Application.LevelsRequested);
	}

	[Fact]
	public void OptionsChangeVolumesTheGamepadAndOpenTheEula()
	{
		Start(null, "Gamepad");
		Press(KeyCode.DownArrow, KeyCode.A);
		Press(KeyCode.RightArrow);
		Assert.Equal(40, Onslaught.Instance.Options.MusicVolume);
		Assert.Equal(0.4f, GameObject.Find("Music").GetComponent<AudioSource>().volume, 3);
		Press(KeyCode.DownArrow, KeyCode.LeftArrow);
		Assert.Equal(90, Onslaught.Instance.Options.SoundFxVolume);
		Assert.True(Onslaught.Instance.Options.UseGamepad);
		Press(KeyCode.DownArrow, KeyCode.A);
		Assert.False(Onslaught.Instance.Options.UseGamepad);
		Press(KeyCode.DownArrow, KeyCode.A);
		Assert.Contains("showEULADialog(UnityPlayerActivity)", Device.Calls);
		Click(800, 285); // on the music slider
		Assert.Equal(0.48f, GameObject.Find("Music").GetComponent<AudioSource>().volume, 3);
		Press("Back");
		Assert.Equal(MainMenu, Buttons());
	}

	[Fact]
	public void CreditsReturnByThemselvesOrOnBackAndOpenConceptArtWhenComplete()
	{
		Start();
		Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.A);
		Assert.True(Shows("CreditsScreen"));
		Engine.Run(3000);
		Assert.Equal(MainMenu, Buttons());
		Press(KeyCode.A); // Credits keep the focus: open them again
		Press("Back");
		Assert.Equal(MainMenu, Buttons());

		Start(SavedGame("chapter5", 1, true));
		Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.A);
		Press(KeyCode.A);
		Engine.Run(10);
		Assert.True(Shows("Concepts_01"));
		Press(KeyCode.RightArrow);
		Assert.True(Shows("Concepts_02"));
		Press("Back");
		Assert.True(Shows("CreditsScreen"));
	}

	[Fact]
	public void HelpAndConfirmationAnswerLeftRightSelectAndBack()
	{
		Start();
		bool ended = false;
		Onslaught.Instance.DeactivateMainMenu(); // as a chapter's loader does, then its pause menu opens the help
		Onslaught.Instance.ActivateHelpGUI(() => ended = true);
		Engine.Run(3);
		Assert.True(Shows("HelpScreen1"));
		Press(KeyCode.A); // the first showing too starts on Next
		Assert.True(Shows("HelpScreen2"));
		Press(KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		Assert.True(Shows("HelpScreen3"));
		Press(KeyCode.LeftArrow);
		Assert.True(Shows("HelpScreen2"));
		Press("Back");
		Assert.True(ended);
		Onslaught.Instance.ActivateHelpGUI(() => { }); // opened again: from the first page, A steps on
		Engine.Run(3);
		Press(KeyCode.A);
		Assert.True(Shows("HelpScreen2"));

		Start(SavedGame());
		Press("Select");
		Press(KeyCode.UpArrow, KeyCode.A);
		Assert.Equal("No", Focused().StyleName);
		Press(KeyCode.RightArrow);
		Assert.Equal("Yes", Focused().StyleName);
		Press("Back"); // No: the Story again, the save kept
		Assert.Equal("Continue", Focused().StyleName);
		Press(KeyCode.UpArrow, KeyCode.A, KeyCode.A);
		Assert.Equal("Continue", Focused().StyleName);
	}
}
