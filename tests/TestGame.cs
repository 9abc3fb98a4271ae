using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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

	public static GameObject Child(string name, GameObject parent, Vector3 localPosition = default(Vector3))
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		return go;
	}

	// The root of a chapter's scene as LoadChapter asks for it (scenes are not written), still inactive: chapterBase with
	// its loader (which picks the region to load) and the HUD (disabled until the chapter turns it on).
	public static GameObject ChapterRoot(string name, int regions, int startAtRegion = 0)
	{
		GameObject chapter = Engine.CreateInactive(name);
		chapter.tag = "Chapter";
		chapterBase chapterScript = chapter.AddComponent<chapterBase>();
		chapterBaseLoader loader = chapter.AddComponent<chapterBaseLoader>();
		loader.mRegionDesc = Enumerable.Range(0, regions).Select(r => new chapterBaseLoader.RegionDesc()).ToList();
		if (startAtRegion > 0) loader.mStartAtRegion = startAtRegion;
		loader.mScriptsToEnableAfterLoad = new MonoBehaviour[0];
		GameObject hud = Child("HUD", chapter);
		hud.tag = "HUD";
		chapterBaseGUI gui = hud.AddComponent<chapterBaseGUI>();
		gui.mParent = chapterScript;
		gui.enabled = false;
		return chapter;
	}

	// A chapter's root with a plain player, woken and run a few frames; returns the player's stats.
	public static characterStats ChapterScene(string name, int regions, int startAtRegion = 0)
	{
		GameObject chapter = ChapterRoot(name, regions, startAtRegion);
		chapter.GetComponent<chapterBase>().Player = new GameObject("Amira");
		characterStats stats = chapter.GetComponent<chapterBase>().Player.AddComponent<characterStats>();
		chapter.SetActive(true);
		Engine.Run(5);
		return stats;
	}

	// The clip names a controller plays: its name constants and the strings its methods load (ldstr).
	public static IEnumerable<string> ClipNames(Type type)
	{
		const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly;
		var names = new List<string>();
		foreach (Type t in new[] { type }.Concat(type.GetNestedTypes(all)))
		{
			foreach (FieldInfo f in t.GetFields(all).Where(f => f.IsStatic))
			{
				if (f.FieldType == typeof(string)) names.Add((string)f.GetValue(null));
				else if (f.FieldType == typeof(string[])) names.AddRange((string[])f.GetValue(null));
			}
			foreach (MethodBase m in t.GetMethods(all).Cast<MethodBase>().Concat(t.GetConstructors(all)))
			{
				MethodBody body = m.GetMethodBody();
				byte[] il = body == null ? new byte[0] : body.GetILAsByteArray();
				for (int i = 0; i + 4 < il.Length; i++)
					if (il[i] == 0x72 && il[i + 4] == 0x70)
						try { names.Add(t.Module.ResolveString(BitConverter.ToInt32(il, i + 1))); } catch (ArgumentException) { }
			}
		}
		return names.Where(n => !string.IsNullOrEmpty(n)).Distinct();
	}

	// An enemy prefab's serialized values: its head and pelvis bones, 100 health, 5 attack damage, no armor.
	public static void PrefabValues(enemyController enemy)
	{
		enemy.mHeadLocation = "Head";
		enemy.mPelvisAttachPointName = "Pelvis";
		enemy.mMaxHealth = 100f;
		enemy.mArmor = new DamageAmount();
		enemy.mArmor.Add("none", 1f, 0f, 0f);
		enemy.mAttackDamage = new DamageAmount { mBaseValue = 5f };
		enemy.mAttackDamage.Add("hit", 1f, 1f, 1f);
	}

	// An enemy's weapon as its prefab holds it: the model's attack clips open and close its damage window, and a trigger
	// (named as the weapon, under the enemy) reaches in front of it.
	public static void Weapon(GameObject enemy, GameObject model, string name, Vector3 center, Vector3 size, string attachPoint)
	{
		foreach (AnimationState state in model.GetComponent<Animation>())
			if (state.name.StartsWith("ATTACK"))
			{
				state.clip.AddEvent(new AnimationEvent { time = 0.3f, functionName = "OnDamageStartEvent" });
				state.clip.AddEvent(new AnimationEvent { time = 0.6f, functionName = "OnDamageEndEvent" });
			}
		BoxCollider blade = Child(name, enemy).AddComponent<BoxCollider>();
		blade.isTrigger = true;
		blade.center = center;
		blade.size = size;
		WeaponController weapon = blade.gameObject.AddComponent<WeaponController>();
		weapon.mOwnerTransform = enemy.transform;
		weapon.mAttachPointName = attachPoint;
	}

	// The chapter's pool of damage numbers (tag "PoolManager"), where a hit takes its text from.
	public static void DamageTextPool()
	{
		GameObject text = Engine.CreateInactive("OnScreenText");
		text.AddComponent<TextMesh>();
		text.AddComponent<MeshRenderer>();
		text.AddComponent<OnScreenFont>();
		GameObject pools = Engine.CreateInactive("PoolManager");
		pools.tag = "PoolManager";
		pools.AddComponent<PoolManager>().poolRecords = new List<PoolManager.PoolRecord> { new PoolManager.PoolRecord { prefab = text, maxCount = 8 } };
		pools.SetActive(true);
	}

	// Level ground on the "Floor" layer, its top at y = 0.
	public static void Floor()
	{
		GameObject floor = new GameObject("Floor");
		floor.layer = LayerMask.NameToLayer("Floor");
		floor.transform.position = new Vector3(0, -0.5f, 0);
		floor.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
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
