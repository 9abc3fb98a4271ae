using System.IO;
using System.Linq;
using UnityEngine;

// The start program's runs as the tests make them.
public static class TestGame
{
	public static string NewDataFolder() { return Path.Combine(Path.GetTempPath(), "onslaught-test-" + System.Guid.NewGuid().ToString("N")); }

	// One run of the start program on a data folder (a new one unless given), run to its main menu. A run is a new
	// process, so the save path the game caches on first use is not read yet.
	public static onslaughtMain Start(string data = null, params string[] gamepads)
	{
		Engine.Reset();
		typeof(onslaughtMain).GetField("mSaveFileBasePath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		Application.SetDataFolder(data ?? NewDataFolder());
		Input.SetJoystickNames(gamepads);
		FirstScene.Build();
		Engine.Run(100);
		return Onslaught.Instance;
	}

	// The root of a chapter's scene as LoadChapter asks for it (scenes are not written): chapterBase with its loader
	// (which picks the region to load) and HUD, and the player, whose stats it returns.
	public static characterStats ChapterScene(string name, int regions, int startAtRegion = 0)
	{
		GameObject chapter = Engine.CreateInactive(name);
		chapter.tag = "Chapter";
		chapterBase chapterScript = chapter.AddComponent<chapterBase>();
		chapterBaseLoader loader = chapter.AddComponent<chapterBaseLoader>();
		loader.mRegionDesc = Enumerable.Range(0, regions).Select(r => new chapterBaseLoader.RegionDesc()).ToList();
		if (startAtRegion > 0) loader.mStartAtRegion = startAtRegion;
		loader.mScriptsToEnableAfterLoad = new MonoBehaviour[0];
		GameObject hud = Engine.CreateInactive("HUD");
		hud.tag = "HUD";
		hud.transform.parent = chapter.transform;
		hud.AddComponent<chapterBaseGUI>().enabled = false;
		chapterScript.Player = new GameObject("Amira");
		characterStats stats = chapterScript.Player.AddComponent<characterStats>();
		chapter.SetActive(true);
		Engine.Run(5);
		return stats;
	}

	public static string[] Buttons() { return GUI.LastFrameControls.Where(c => c.Kind == "Button").Select(c => c.StyleName).ToArray(); }
	public static bool Shows(string texture) { return GUI.LastFrameControls.Any(c => c.TextureName == texture); }
	public static void Press(string button) { Input.PressButton(button); Engine.Run(3); }
	public static void Press(params KeyCode[] keys) { foreach (KeyCode key in keys) { Input.PressKey(key); Engine.Run(3); } }
}

// The player as the enemies observe her: standing idle.
public class StandingPlayer : MonoBehaviour, IObservableTarget
{
	public bool IsMoving { get { return false; } }
	public bool IsRunning { get { return false; } }
	public bool IsAttacking { get { return false; } }
	public bool IsHit { get { return false; } }
	public bool IsKnockdowned { get { return false; } }
	public bool IsIdle { get { return true; } }
	public bool IsDead { get { return false; } }
	public Vector3 FacingDirection { get { return transform.forward; } }
}
