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
	static int sLevelsBuilt, sRegions;

	// The first scene to its main menu, then Campaign with no save: chapter 1 (of as many regions as asked; each chapter
	// loaded then has as many) is asked for and played to its first region.
	public static void Start(int regions)
	{
		TestGame.Start();
		sLevelsBuilt = 0;
		sRegions = regions;
		TestGame.Press("Select");
		Run(30);
	}

	public static void Press(params KeyCode[] keys) { foreach (KeyCode key in keys) { Input.PressKey(key); Run(3); } }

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
		GameObject chapter = ChapterRoot(name, sRegions);
		chapterBase chapterScript = chapter.GetComponent<chapterBase>();
		chapter.AddComponent<onslaughtPauseGUI>().enabled = false;
		chapter.AddComponent<OnslaughtMessageGUI>().enabled = false;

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

	// The player, made once the chapter has woken as its instantiator makes her (ActorInstantiatorController), as her
	// prefab holds her: the model child named as she is, with the pelvis and camera attach points and an Animation holding
	// a clip for each of her animation ids.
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

	// A region's scene: its root (tag Region) with region and regionLoader, the checkpoint manager with a save point where
	// the region starts and a checkpoint ahead, a locked gate behind, the barrier to the next region and the end of the game.
	static void Region(string name)
	{
		int number = int.Parse(name.Substring(name.LastIndexOf('n') + 1));
		GameObject region = Engine.CreateInactive(name);
		region.tag = "Region";
		region.AddComponent<region>();
		region.AddComponent<regionLoader>();
		GameObject checkPoints = Child("CheckPoints", region);
		checkPoints.tag = "Check Point Manager";
		checkPoints.AddComponent<checkPointManager>();
		Child("CheckPoint1", checkPoints).AddComponent<checkPoint>().mSavePoint = true;
		Trigger("CheckPoint2", checkPoints, new Vector3(0, 0, 15)).AddComponent<checkPoint>();
		FortGateController gate = Trigger("FortGate", region, new Vector3(0, 0, -15)).AddComponent<FortGateController>();
		gate.requiredInventoryItem = InventoryManager.Item.kGateKeyC2R3;
		gate.promptForKey = true;
		gate.affectedObjects = new AnimatableObject[0];
		Trigger("RegionBarrier", region, new Vector3(0, 0, 30 * number)).AddComponent<loadRegionBarrier>();
		Trigger("EndGame", region, new Vector3(0, 0, -30)).AddComponent<endGameTrigger>();
		region.SetActive(true);
	}

	static GameObject Trigger(string name, GameObject parent, Vector3 at)
	{
		GameObject go = Child(name, parent);
		go.transform.position = at;
		go.AddComponent<BoxCollider>().isTrigger = true;
		return go;
	}

}

public class ChapterFlowTests
{
	static readonly string[] Pause = { "Resume", "Main Menu", "Pause Options", "Help" };

	[Fact]
	public void PauseOpensResumeOptionsHelpAndMainMenuAfterItsConfirmation()
	{
		ChapterWorld.Start(1);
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
	public void RegionAndChapterCompletionMoveOnAndTheEndTriggerEndsTheGame()
	{
		ChapterWorld.Start(2);
		onslaughtMain main = Onslaught.Instance;
		GameObject player = main.ActiveChapter.Player;
		player.transform.position = new Vector3(0, 0, 30); // into the first region's barrier
		ChapterWorld.Run(30);
		Assert.Equal("chapter1_Region2", Application.LevelsRequested.Last());
		Assert.Equal("chapter1_Region2", main.PersistentData.mCharacters[0].mRegion);
		Assert.True(main.ActiveChapterGUI.enabled);

		// The boss dies: its experience goes to the player, then the chapter completes (enemyController.cs:817-825).
		player.GetComponent<amiraController>().ModifyExperience(150);
		main.ActiveChapter.ChapterComplete();
		ChapterWorld.Run(300);
		Assert.Equal(new[] { "Continue" }, Buttons());
		Assert.True(Shows("m_backplate_horizontal"));
		Assert.Contains(GUI.LastFrameControls, c => c.StyleName == "LastSaveText" && c.Text == "2"); // the level reached
		Assert.Contains(GUI.LastFrameControls, c => c.StyleName == "Crest Amira");
		Assert.Equal(1, main.GetChapterCompleteCount());
		ChapterWorld.Press(KeyCode.A); // Continue
		Assert.Equal(new[] { "chapter2", "chapter2_Region1" }, Application.LevelsRequested.Skip(3));
		Assert.Equal("chapter2_Region1", main.PersistentData.mCharacters[0].mRegion);

		main.ActiveChapter.Player.transform.position = new Vector3(0, 0, -30); // into the end of the game
		ChapterWorld.Run(10);
		Assert.True(Shows("ComingSoonScreen_03"));
		Assert.False(main.ActiveChapterGUI.enabled);
		ChapterWorld.Run(250);
		Assert.Equal(new[] { "Main Menu" }, Buttons());
		ChapterWorld.Press(KeyCode.A);
		Assert.True(Shows("m_chapter_2_1_slot"));
		Assert.Empty(Engine.Exceptions);

		// The last chapter unlocks Cragmore's Rage (chapterBase.cs:454-469): its screen shows it, Continue goes to the credits.
		ChapterWorld.Start(1);
		main = Onslaught.Instance;
		main.StartCoroutine(main.LoadChapter("chapter5"));
		ChapterWorld.Run(30);
		main.ActiveChapter.ChapterComplete();
		ChapterWorld.Run(300);
		Assert.Equal(new[] { "Continue", "View Unlocked Items", "Equip" }, Buttons());
		Assert.True(Shows("gui_cragmores_rage"));
		ChapterWorld.Press(KeyCode.A);
		Assert.True(Shows("CreditsScreen"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PopUpsAndMessagesShowAndPopUpsLowerTheMusic()
	{
		ChapterWorld.Start(1);
		GameObject player = Onslaught.Instance.ActiveChapter.Player;
		AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
		float volume = music.volume;
		player.transform.position = new Vector3(0, 0, 15); // the checkpoint ahead
		ChapterWorld.Run(10);
		Assert.True(Shows("popup_CheckPoint"));
		Assert.Equal(0.4f * volume, music.volume, 4);
		ChapterWorld.Run(100);
		Assert.False(Shows("popup_CheckPoint"));
		Assert.Equal(volume, music.volume, 4);

		player.transform.position = new Vector3(0, 0, -15); // the gate, with no key
		ChapterWorld.Run(3);
		Assert.True(Shows("Message_box"));
		Assert.Contains(GUI.LastFrameControls, c => c.Text == "Collect the key to gain access");
		Assert.Equal(0f, Time.timeScale);
		ChapterWorld.Press(KeyCode.A);
		Assert.False(Shows("Message_box"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Engine.Exceptions);
	}
}
