using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class FrontEndTests
{
	static string[] Buttons() { return GUI.LastFrameControls.Where(c => c.Kind == "Button").Select(c => c.StyleName).ToArray(); }
	static bool Shows(string texture) { return GUI.LastFrameControls.Any(c => c.TextureName == texture); }

	static string NewDataFolder() { return Path.Combine(Path.GetTempPath(), "onslaught-test-" + System.Guid.NewGuid().ToString("N")); }

	// One run of the start program on a data folder; a run is a new process, so the save path the game caches is not yet read.
	static void Start(string data = null)
	{
		Engine.Reset();
		typeof(onslaughtMain).GetField("mSaveFileBasePath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		Application.SetDataFolder(data ?? NewDataFolder());
		FirstScene.Build();
		Engine.Run(100);
	}

	static void Press(string button, int frames = 3) { Input.PressButton(button); Engine.Run(frames); }
	static void Press(KeyCode key, int frames = 3) { Input.PressKey(key); Engine.Run(frames); }

	// A chapter played up to a checkpoint, as its scene does it: the chapter root (tag Chapter) with its loader and player,
	// the loader asking for its first region, then the save a region's checkpoint triggers (region.cs:264).
	static void PlayToCheckpoint(string chapter)
	{
		GameObject root = Engine.CreateInactive(chapter);
		root.tag = "Chapter";
		chapterBaseLoader loader = root.AddComponent<chapterBaseLoader>();
		loader.mRegionDesc = new System.Collections.Generic.List<chapterBaseLoader.RegionDesc> { new chapterBaseLoader.RegionDesc() };
		loader.mScriptsToEnableAfterLoad = new MonoBehaviour[0];
		root.GetComponent<chapterBase>().Player = new GameObject("Amira", typeof(characterStats));
		root.SetActive(true);
		Engine.Run(3);
		Onslaught.Instance.TriggerSave(null);
	}

	// A saved game made by the game's own path: Campaign with no save asks for chapter1, whose first checkpoint saves.
	static string SavedGame()
	{
		string data = NewDataFolder();
		Start(data);
		Press("Select");
		PlayToCheckpoint("chapter1");
		PlayerPrefs.Save();
		return data;
	}

	[Fact]
	public void StartReachesMainMenuWithItsMusic()
	{
		Start();
		Assert.Equal(new[] { "Campaign", "Options", "Credits" }, Buttons());
		Assert.Equal("Amira_MainTheme", GameObject.Find("Music").GetComponent<AudioSource>().clip.name);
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
	public void CampaignWithSaveOpensStory()
	{
		string data = SavedGame();
		Start(data);
		Press("Select");
		foreach (var c in GUI.LastFrameControls) System.Console.WriteLine(c);
		foreach (var e in Engine.Exceptions) System.Console.WriteLine(e);
		Assert.Equal(new[] { "Game Options", "Continue", "Chapter Select", "Character Customize", "Delete Game" }, Buttons());
	}
}
