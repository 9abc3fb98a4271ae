using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestGame;

// A chapter's scenes as the game asks for them (scenes are not written): the chapter's root when LoadChapter asks for
// "chapterN", a region when the chapter's loader asks for "chapterN_RegionM"; each is built when asked for, as the
// engine would load it, on top of the first scene.
public static class ChapterWorld
{
	public static readonly List<string> Log = new List<string>();
	static int sLevelsBuilt;

	// The first scene to its main menu, then Campaign with no save: chapter 1 is asked for and played to its first region.
	public static void Start(int regions = 2)
	{
		TestGame.Start();
		Log.Clear();
		sLevelsBuilt = 0;
		sRegions = regions;
		Application.RegisterLogCallback((text, stack, type) => Log.Add(type + ": " + text));
		Press("Select");
		Run(30);
	}

	static int sRegions;

	// Runs frames, building each scene the game asked for at the end of the frame that asked.
	public static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			Engine.Step();
			while (sLevelsBuilt < Application.LevelsRequested.Count)
				Build(Application.LevelsRequested[sLevelsBuilt++]);
		}
	}

	static void Build(string level)
	{
		if (level.Contains("_Region")) Region(level);
		else if (level.StartsWith("chapter")) Chapter(level);
	}

	// The chapter's root: chapterBase with its loader, pause and message screens; the HUD, the pools, the player.
	static void Chapter(string name)
	{
		GameObject chapter = Engine.CreateInactive(name);
		chapter.tag = "Chapter";
		chapterBase chapterScript = chapter.AddComponent<chapterBase>();
		chapterBaseLoader loader = chapter.AddComponent<chapterBaseLoader>();
		loader.mRegionDesc = Enumerable.Range(0, sRegions).Select(r => new chapterBaseLoader.RegionDesc()).ToList();
		loader.mScriptsToEnableAfterLoad = new MonoBehaviour[0];
		chapter.AddComponent<onslaughtPauseGUI>().enabled = false;
		chapter.AddComponent<OnslaughtMessageGUI>().enabled = false;

		GameObject hud = Child("HUD", chapter);
		hud.tag = "HUD";
		chapterBaseGUI gui = hud.AddComponent<chapterBaseGUI>();
		gui.mParent = chapterScript;
		gui.enabled = false;

		GameObject text = Child("OnScreenText", chapter);
		text.SetActive(false);
		text.AddComponent<TextMesh>();
		text.AddComponent<MeshRenderer>();
		text.AddComponent<OnScreenFont>();
		GameObject pools = Child("PoolManager", chapter);
		pools.tag = "PoolManager";
		pools.AddComponent<PoolManager>().poolRecords = new List<PoolManager.PoolRecord> { new PoolManager.PoolRecord { prefab = text, maxCount = 4 } };

		chapter.SetActive(true);
		chapterScript.Player = Player(chapter);
	}

	// The player as the chapter's instantiator makes her once the chapter is loaded, as her prefab holds her: the model child named as she is, with the pelvis and camera attach points and
	// an Animation holding a clip for each of her animation ids.
	static GameObject Player(GameObject chapter)
	{
		GameObject player = Child("Amira", chapter);
		player.tag = "Player";
		GameObject model = Child("Amira", player);
		Child("A:PelvisCamAttach", model);
		Child("Pelvis", model);
		Animation animation = model.AddComponent<Animation>();
		foreach (FieldInfo f in typeof(amiraController.AnimationIds).GetFields().Where(f => f.FieldType == typeof(string)))
		{
			string id = (string)f.GetValue(null);
			animation.AddClip(new AnimationClip(id, 1f), id);
		}
		model.AddComponent<AnimationController>();
		player.AddComponent<CharacterController>();
		player.AddComponent<AudioSource>();
		player.AddComponent<AudioManager>();
		player.AddComponent<EffectManager>();
		player.AddComponent<characterStats>();
		player.AddComponent<InventoryManager>();
		player.AddComponent<amiraController>().mPelvisAttachPointName = "Pelvis";
		return player;
	}

	// A region's scene: its root (tag Region) with region and regionLoader, and the checkpoint manager with one checkpoint.
	static void Region(string name)
	{
		GameObject region = Engine.CreateInactive(name);
		region.tag = "Region";
		region.AddComponent<region>();
		region.AddComponent<regionLoader>();
		GameObject checkPoints = Child("CheckPoints", region);
		checkPoints.tag = "Check Point Manager";
		checkPoints.AddComponent<checkPointManager>();
		Child("CheckPoint1", checkPoints).AddComponent<checkPoint>().mSavePoint = true;
		region.SetActive(true);
	}

	public static GameObject Child(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}
}

public class ChapterFlowTests
{
	static void Dump(string file)
	{
		System.IO.File.WriteAllLines(file, ChapterWorld.Log.Concat(Application.LevelsRequested).Concat(Engine.Exceptions.Select(e => e.ToString())));
	}

	static string[] Controls() { return GUI.LastFrameControls.Select(c => c.Kind + ":" + c.StyleName + ":" + c.TextureName + (c.Focused ? "*" : "")).ToArray(); }

	static readonly string[] Pause = { "Resume", "Main Menu", "Pause Options", "Help" };

	[Fact]
	public void PauseOpensResumeOptionsHelpAndMainMenuAfterItsConfirmation()
	{
		ChapterWorld.Start();
		chapterBaseGUI hud = Onslaught.Instance.ActiveChapterGUI;
		Assert.True(hud.enabled);
		Press(KeyCode.Escape);
		Assert.Equal(Pause, Buttons());
		Assert.Equal(0f, Time.timeScale);
		Assert.False(hud.enabled);
		Press(KeyCode.A); // Resume
		Assert.Empty(Buttons());
		Assert.Equal(1f, Time.timeScale);
		Assert.True(hud.enabled);

		Press("Start");
		Press(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.A); // Options
		Assert.Contains(GUI.LastFrameControls, c => c.Kind == "HorizontalSlider");
		Press("Back");
		Press(KeyCode.LeftArrow, KeyCode.A); // Help, from Resume to the left
		Assert.True(Shows("HelpScreen1"));
		Press("Back");
		Assert.Equal(Pause, Buttons());
		Press(KeyCode.RightArrow, KeyCode.A); // Main Menu asks first; No keeps the game
		Assert.True(Shows("m_game_areyousure"));
		Press("Back");
		Assert.Equal(Pause, Buttons());
		Press(KeyCode.RightArrow, KeyCode.A, KeyCode.RightArrow, KeyCode.A);
		Assert.Equal(new[] { "Campaign", "Options", "Credits" }, Buttons());
		Assert.Null(Onslaught.Instance.ActiveChapter);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Explore()
	{
		ChapterWorld.Start();
		ChapterWorld.Run(100);
		var o = new List<string>();
		o.Add("HUD " + Onslaught.Instance.ActiveChapterGUI.enabled + " ts " + Time.timeScale);
		Input.PressKey(KeyCode.Escape); ChapterWorld.Run(3);
		o.Add("after esc ts " + Time.timeScale + " " + string.Join(",", Controls()));
		Input.PressKey(KeyCode.RightArrow); ChapterWorld.Run(3);
		Input.PressKey(KeyCode.RightArrow); ChapterWorld.Run(3);
		o.Add("right2 " + string.Join(",", Controls()));
		Input.PressKey(KeyCode.A); ChapterWorld.Run(3);
		o.Add("options " + string.Join(",", Controls()));
		Input.PressButton("Back"); ChapterWorld.Run(3);
		o.Add("back " + string.Join(",", Controls()));
		Input.PressKey(KeyCode.RightArrow); ChapterWorld.Run(3);
		Input.PressKey(KeyCode.A); ChapterWorld.Run(3);
		o.Add("help " + string.Join(",", Controls()));
		Input.PressButton("Back"); ChapterWorld.Run(3);
		o.Add("back " + string.Join(",", Controls()));
		Input.PressKey(KeyCode.LeftArrow); ChapterWorld.Run(3);
		Input.PressKey(KeyCode.LeftArrow); ChapterWorld.Run(3);
		Input.PressKey(KeyCode.A); ChapterWorld.Run(3);
		o.Add("mainmenu " + string.Join(",", Controls()));
		Input.PressButton("Back"); ChapterWorld.Run(3);
		o.Add("no " + string.Join(",", Controls()));
		Input.PressKey(KeyCode.A); ChapterWorld.Run(3);
		Input.PressKey(KeyCode.RightArrow); ChapterWorld.Run(3);
		Input.PressKey(KeyCode.A); ChapterWorld.Run(3);
		o.Add("yes " + string.Join(",", Controls()) + " chapter " + (Onslaught.Instance.ActiveChapter != null));
		Input.PressButton("Start"); ChapterWorld.Run(3);
		o.Add("start " + string.Join(",", Controls()));
		System.IO.File.WriteAllLines("/tmp/pause.txt", o);
		Dump("/tmp/flow.log");
	}
}
